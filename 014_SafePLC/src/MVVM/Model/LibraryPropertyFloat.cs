/*
 * Library property for floating-point values. Default, minimum, maximum and adaptation are
 * FloatFunctions, unit and complex are StringFunctions, and migrations are kept per earlier
 * version. Any function left null on an instance is read from the same field of _definition, one
 * level deep. The definition must be a LibraryPropertyFloat for the casts to succeed.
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
    class LibraryPropertyFloat : LibraryBaseProperty
    {

        /// <summary>
        /// Each of these, when non-null, overrides the definition's function with the same role.
        /// </summary>
        private FloatFunction _defaultValueFunction;
        private FloatFunction _minimumFunction;
        private FloatFunction _maximumFunction;
        private StringFunction _unitFunction;
        private StringFunction _complexFunction;

        private FloatFunction _adaptationFunction;

        //a dictionary of migration functions:
        //in case we changed the final value, say multiplying it by 100
        //after migration the function of previous version 13 (_migrationFunctions[13]) is applied to (100*current value) causing the correct value is returned
        private Dictionary<int, FloatFunction> _migrationFunctions;

        public FloatFunction DefaultValueFunction
        {
            // Example: with no local default, the definition's _defaultValueFunction is returned
            // even if that is null as well. No further definition is consulted.
            get { return _defaultValueFunction != null ? _defaultValueFunction : DefinitionAsLibraryPropertyFloat._defaultValueFunction; }
            set { _defaultValueFunction = value; }
        }
        public FloatFunction MinimumFunction
        {
            get { return _minimumFunction != null ? _minimumFunction : DefinitionAsLibraryPropertyFloat._minimumFunction; }
            set { _minimumFunction = value; }
        }
        public FloatFunction MaximumFunction
        {
            get { return _maximumFunction != null ? _maximumFunction : DefinitionAsLibraryPropertyFloat._maximumFunction; }
            set { _maximumFunction = value; }
        }
        public StringFunction UnitFunction
        {
            get { return _unitFunction != null ? _unitFunction : DefinitionAsLibraryPropertyFloat._unitFunction; }
            set { _unitFunction = value; }
        }
        public StringFunction ComplexFunction
        {
            get { return _complexFunction != null ? _complexFunction : DefinitionAsLibraryPropertyFloat._complexFunction; }
            set { _complexFunction = value; }
        }
        public FloatFunction AdaptationFunction
        {
            get { return _adaptationFunction != null ? _adaptationFunction : DefinitionAsLibraryPropertyFloat._adaptationFunction; }
            set { _adaptationFunction = value; }
        }

        /// <summary>
        /// Definition as LibraryPropertyFloat
        /// </summary>
        LibraryPropertyFloat DefinitionAsLibraryPropertyFloat { get { return (LibraryPropertyFloat)_definition; } }

        /// <summary>
        /// Replacing the whole map also hides every entry of the definition's map whose version
        /// appears in it.
        /// </summary>
        public Dictionary<int, FloatFunction> MigrationFunctions
        {
            get { return _migrationFunctions; }
            set { _migrationFunctions= value; }
        }       

        /// <summary>
        /// Updates notifications in functions
        /// </summary>
        /// <param name="destinationObjectVM"></param>
        /// <param name="destinationProperty"></param>
        public override void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty)
        {
            // The base hooks are registered before the numeric limits, unit and complex functions.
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
            // Example: migrating from version 13 uses the instance's own entry for 13 when
            // present; otherwise the definition's entry; otherwise null.
            if (_migrationFunctions != null && _migrationFunctions.ContainsKey(fromVersion))
                return _migrationFunctions[fromVersion];
            if (this != _definition)
                return ((LibraryPropertyFloat)_definition).GetMigrationFunction(fromVersion);
            return null;
        }
    }
}
