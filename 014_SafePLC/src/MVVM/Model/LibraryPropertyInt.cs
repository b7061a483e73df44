/*
 * Library property for integer values. It carries default, limit, adaptation, unit, complex and
 * migration functions, each of which an instance may leave null to inherit from _definition. The
 * inheritance goes one level for the functions, but migration lookup recurses until a definition
 * that refers to itself. _definition must be a LibraryPropertyInt, or the casts throw.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;


namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Describes compilation property
    /// </summary>
    class LibraryPropertyInt : LibraryBaseProperty
    {
        /// <summary>
        /// Each of these, when non-null, overrides the definition's function with the same role.
        /// </summary>
        private IntFunction _defaultValueFunction;
        private IntFunction _minimumFunction;
        private IntFunction _maximumFunction;
        private StringFunction _unitFunction;
        private StringFunction _complexFunction;

        private IntFunction _adaptationFunction;

        //a dictionary of migration functions:
        //in case we changed the final value, say multiplying it by 100
        //after migration the function of previous version 13 (_migrationFunctions[13]) is applied to (100*current value) causing the correct value is returned
        //important limitation: the value has to be integer
        private Dictionary<int, IntFunction> _migrationFunctions;

        /// <summary>
        /// Example: an instance that only sets MaximumFunction gets its own maximum, while the
        /// default and minimum come from the definition.
        /// </summary>
        public IntFunction DefaultValueFunction
        {
            get { return _defaultValueFunction != null ? _defaultValueFunction : DefinitionAsLibraryPropertyInt._defaultValueFunction; }
            set { _defaultValueFunction = value; }
        }
        public IntFunction MinimumFunction
        {
            get { return _minimumFunction != null ? _minimumFunction : DefinitionAsLibraryPropertyInt._minimumFunction; }
            set { _minimumFunction = value; }
        }
        public IntFunction MaximumFunction
        {
            get { return _maximumFunction != null ? _maximumFunction : DefinitionAsLibraryPropertyInt._maximumFunction; }
            set { _maximumFunction = value; }
        }
        public StringFunction UnitFunction
        {
            get { return _unitFunction != null ? _unitFunction : DefinitionAsLibraryPropertyInt._unitFunction; }
            set { _unitFunction = value; }
        }
        public StringFunction ComplexFunction
        {
            get { return _complexFunction != null ? _complexFunction : DefinitionAsLibraryPropertyInt._complexFunction; }
            set { _complexFunction = value; }
        }
        public IntFunction AdaptationFunction
        {
            get { return _adaptationFunction != null ? _adaptationFunction : DefinitionAsLibraryPropertyInt._adaptationFunction; }
            set { _adaptationFunction = value; }
        }

        /// <summary>
        /// Definition as LibraryPropertyInt
        /// </summary>
        LibraryPropertyInt DefinitionAsLibraryPropertyInt { get { return (LibraryPropertyInt)_definition; } }

        /// <summary>
        /// Replacing the whole map hides the definition's entries for every version the new map
        /// contains.
        /// </summary>
        public Dictionary<int, IntFunction> MigrationFunctions
        {
            get { return _migrationFunctions; }
            set { _migrationFunctions = value; }
        }


        /// <summary>
        /// Updates notifications in functions
        /// </summary>
        /// <param name="destinationObjectVM"></param>
        /// <param name="destinationProperty"></param>
        public override void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty)
        {
            // The base hooks are registered before the default, limit, unit and complex functions.
            base.UpdateNofitications(destinationObjectVM, destinationProperty);

            if (DefaultValueFunction != null)
                DefaultValueFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
            if (MinimumFunction != null)
                MinimumFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
            if (MaximumFunction != null)
                MaximumFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
            if (UnitFunction != null)
                UnitFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
            if (ComplexFunction != null)
                ComplexFunction.UpdateNofitications(destinationObjectVM, destinationProperty);

        }       

        /// <summary>
        /// Returns migration function from previous version upto the current one
        /// </summary>
        /// <param name="fromVersion">version from which to convert</param>
        /// <returns></returns>
        public override BaseFunction GetMigrationFunction(int fromVersion)
        {
            // Local entry first; otherwise delegate to the definition, which applies the same rule
            // to its own map and definition.
            if (_migrationFunctions != null && _migrationFunctions.ContainsKey(fromVersion))
                return _migrationFunctions[fromVersion];
            if (this != _definition)
                return ((LibraryPropertyInt)_definition).GetMigrationFunction(fromVersion);
            return null;
        }
    }
}
