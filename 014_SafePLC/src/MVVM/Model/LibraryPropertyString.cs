/*
 * String library property with default-value, adaptation and migration functions typed as
 * StringFunction. Each getter prefers this object's function and otherwise reads the matching
 * field of _definition, which must be a LibraryPropertyString. Migration lookups recurse through
 * definitions until one has an entry or one refers to itself.
 */
using System.Collections.Generic;
using SafePLC.Core;
using SafePLC;

using SafePLC.MVVM.ViewModel.Document.Base;

using GalaSoft.MvvmLight.Command;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.View;

namespace SafePLC.MVVM.Model {
    /// <summary>
    /// Holds string property configuration data.
    /// </summary>
    internal class LibraryPropertyString: LibraryBaseProperty {
        private StringFunction _defaultValueFunction;
        public StringFunction DefaultValueFunction {
            get {
                if (_defaultValueFunction != null)
                    return _defaultValueFunction;
                // Only one level of fallback: the definition's field is read directly.
                return ((LibraryPropertyString)_definition)._defaultValueFunction;
            }
            set {
                _defaultValueFunction = value;
            }
        }

        private StringFunction _adaptationFunction;
        public StringFunction AdaptationFunction {
            get {
                if (_adaptationFunction != null)
                    return _adaptationFunction;
                return DefinitionAsLibraryPropertyString._adaptationFunction;
            }
            set {
                _adaptationFunction = value;
            }
        }

        /// <summary>
        /// Throws InvalidCastException if _definition holds a different property type.
        /// </summary>
        LibraryPropertyString DefinitionAsLibraryPropertyString {
            get { return (LibraryPropertyString)_definition; }
        }

        /// <summary>
        /// Keyed by the version migrated from; null until assigned.
        /// </summary>
        private Dictionary<int, StringFunction> _migrationFunctions;
        public Dictionary<int, StringFunction> MigrationFunctions {
            get {
                return _migrationFunctions;
            }
            set {
                _migrationFunctions = value;
            }
        }

        /// <summary>
        /// Extends the base notifications with the default-value function.
        /// </summary>
        public override void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty) {
            base.UpdateNofitications(destinationObjectVM, destinationProperty);

            if(DefaultValueFunction != null) 
                DefaultValueFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
        }

        /// <summary>
        /// Example: an instance with no map whose definition maps 2 to h returns h for 2 and null
        /// for any other version.
        /// </summary>
        public override BaseFunction GetMigrationFunction(int fromVersion) {
            if (_migrationFunctions != null && _migrationFunctions.ContainsKey(fromVersion)) {
                return _migrationFunctions[fromVersion];
            } else if(this != _definition) {
                return ((LibraryPropertyString)_definition).GetMigrationFunction(fromVersion);
            } else {
                return null;
            }
        }
    }
}
