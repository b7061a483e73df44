/*
 * Enumerated library property: a map from stored values to display texts, plus default-value,
 * adaptation and migration functions that are all string-valued. Getters fall back from this
 * object to the fields of _definition, which must be a LibraryPropertyEnum. Migration lookups
 * recurse through the definitions. When this object has no value map of its own, it uses the
 * definition's map.
 */
using System.Collections.Generic;
using SafePLC.Core;
using SafePLC;

using SafePLC.MVVM.ViewModel.Document.Base;

using GalaSoft.MvvmLight.Command;
using SafePLC.MVVM.Model.Compilation.Code;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.View;

namespace SafePLC.MVVM.Model {
    internal class LibraryPropertyEnum : LibraryBaseProperty {
       
        private Dictionary<string, string> _valueToDisplayValue;
        /// <summary>
        /// Dictionary of select item values as the keys and the displayed values as the values.
        /// Display values are automatically converted to their locally preferred language.
        /// </summary>
        public Dictionary<string, string> ValueToDisplayValue {
            // Example: an instance with no map whose definition holds {"A":"Alpha"} returns that
            // same dictionary, so AddEnum on the instance writes into the definition's map. Only
            // when neither object has a map is an empty one created and kept on this object.
            get {
                if (_valueToDisplayValue != null) {
                    return _valueToDisplayValue;
                }
                if (DefinitionAsLibraryPropertyEnum._valueToDisplayValue != null) {
                    return DefinitionAsLibraryPropertyEnum._valueToDisplayValue;
                }
                _valueToDisplayValue = new Dictionary<string, string>();
                return _valueToDisplayValue;
            }
        }

        private StringFunction _defaultValueFunction;
        public StringFunction DefaultValueFunction {
            get {
                if (_defaultValueFunction != null)
                    return _defaultValueFunction;
                // Read straight from the definition's field, so only one level of fallback
                // applies.
                return DefinitionAsLibraryPropertyEnum._defaultValueFunction;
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
                return DefinitionAsLibraryPropertyEnum._adaptationFunction;
            }
            set {
                _adaptationFunction = value;
            }
        }

        /// <summary>
        /// Throws InvalidCastException if _definition was set to a different property type.
        /// </summary>
        LibraryPropertyEnum DefinitionAsLibraryPropertyEnum {
            get { return (LibraryPropertyEnum)_definition; }
        }

        /// <summary>
        /// Keyed by the version migrated from. It stays null until assigned, and the lookup below
        /// allows that.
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
        /// Uses Dictionary.Add, so a value that is already present throws ArgumentException.
        /// </summary>
        public void AddEnum(string value, string displayValue) {
            ValueToDisplayValue.Add(value, displayValue);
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
        /// Checks the local map first, then the definition's chain. Returns null when the chain
        /// reaches a definition that refers to itself.
        /// </summary>
        public override BaseFunction GetMigrationFunction(int fromVersion) {
            if (_migrationFunctions != null && _migrationFunctions.ContainsKey(fromVersion)) {
                return _migrationFunctions[fromVersion];
            } else if (this != _definition) {
                return ((LibraryPropertyEnum)_definition).GetMigrationFunction(fromVersion);
            } else {
                return null;
            }
        }

    }
}
