/*
 * Holds the computation functions of a library unsigned integer property (default value, minimum,
 * maximum, unit, complex text and value adaptation) and its migration functions for each version.
 * Getters prefer the function stored here and otherwise take the matching field of the definition
 * in _definition, which lets a derived property override only some entries. Migration lookup
 * checks the local map first and then walks up the definition chain until it reaches a property
 * that is its own definition.
 */
using System.Collections.Generic;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;


namespace SafePLC.MVVM.Model
{
    class LibraryPropertyUInt : LibraryBaseProperty
    {
        /// <summary>
        /// Functions which are used to get values from the arguments.
        /// </summary>
        private UIntFunction _defaultValueFunction;
        private UIntFunction _minimumFunction;
        private UIntFunction _maximumFunction;
        private StringFunction _unitFunction;
        private StringFunction _complexFunction;
        private UIntFunction _adaptationFunction;
        private Dictionary<int,UIntFunction> _migrationFunctions;

        public UIntFunction DefaultValueFunction
        {
            // When _defaultValueFunction is null, the definition's field is returned as it is and
            // is not resolved further, so a null there means no function.
            get { return _defaultValueFunction ?? DefinitionAsLibraryPropertyUInt._defaultValueFunction; }
            set { _defaultValueFunction = value; }
        }        

        public UIntFunction MinimumFunction
        {
            get { return _minimumFunction ?? DefinitionAsLibraryPropertyUInt._minimumFunction; }
            set { _minimumFunction = value; }
        }

        public UIntFunction MaximumFunction
        {
            get { return _maximumFunction ?? DefinitionAsLibraryPropertyUInt._maximumFunction; }
            set { _maximumFunction = value; }
        }

        public StringFunction UnitFunction
        {
            get { return _unitFunction ?? DefinitionAsLibraryPropertyUInt._unitFunction; }
            set { _unitFunction = value; }
        }

        public StringFunction ComplexFunction
        {
            get { return _complexFunction ?? DefinitionAsLibraryPropertyUInt._complexFunction; }
            set { _complexFunction = value; }
        }

        public UIntFunction AdaptationFunction
        {
            get { return _adaptationFunction ?? DefinitionAsLibraryPropertyUInt._adaptationFunction; }
            set { _adaptationFunction = value; }
        }

        /// <summary>
        /// Casts _definition; any getter that reaches a fallback needs it to be a non-null
        /// LibraryPropertyUInt.
        /// </summary>
        private LibraryPropertyUInt DefinitionAsLibraryPropertyUInt { get { return (LibraryPropertyUInt)_definition; } }

        /// <summary>
        /// Keys are source versions; a null map counts as having no entries.
        /// </summary>
        public Dictionary<int,UIntFunction> MigrationFunctions
        {
            get { return _migrationFunctions; }
            set { _migrationFunctions = value; }
        }

        /// <summary>
        /// Initializes functions
        /// </summary>
        /// <param name="destinationObjectVM">Destination object containing this property.</param>
        /// <param name="destinationProperty">Destination property</param>
        public override void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty)
        {
            // Base notifications are set up first, then each effective function that is present,
            // including functions taken from the definition.
            base.UpdateNofitications(destinationObjectVM, destinationProperty);

            if(DefaultValueFunction != null)
            {
                DefaultValueFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
            }

            if (MinimumFunction != null)
            {
                MinimumFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
            }            

            if (MaximumFunction != null)
            {
                MaximumFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
            }

            if(UnitFunction != null)
            {
                UnitFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
            }

            if(ComplexFunction != null)
            {
                ComplexFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
            }
        }

        public override BaseFunction GetMigrationFunction(int fromVersion)
        {
            // For fromVersion 3 with a local map {3: f}, f is returned without consulting the
            // definition.
            if(_migrationFunctions != null && _migrationFunctions.ContainsKey(fromVersion))
            {
                return _migrationFunctions[fromVersion];
            }
            else if(this != (LibraryPropertyUInt) _definition)
            {
                // The recursion ends at a property that is its own definition, which returns null.
                return ((LibraryPropertyUInt)_definition).GetMigrationFunction(fromVersion);
            }
            else
            {
                return null;
            }
        }
    }
}
