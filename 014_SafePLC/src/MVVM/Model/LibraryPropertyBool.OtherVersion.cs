/*
 * Boolean library property that adds default-value, adaptation and per-version migration functions
 * to the base property. Each getter prefers the function set on this object and otherwise reads
 * the field of _definition, which must itself be a LibraryPropertyBool or the cast throws.
 * Migration lookups walk up through the definitions until one of them has an entry.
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
    internal class LibraryPropertyBool : LibraryBaseProperty {
        private BoolFunction _defaultValueFunction;
        public BoolFunction DefaultValueFunction {
            get {
                if (_defaultValueFunction != null)
                    return _defaultValueFunction;
                // There is only one level of fallback: the definition's field is read directly,
                // not through its getter.
                return ((LibraryPropertyBool)_definition)._defaultValueFunction;
            }
            set {
                _defaultValueFunction = value;
            }
        }

        private BoolFunction _adaptationFunction;
        public BoolFunction AdaptationFunction {
            get {
                if (_adaptationFunction != null)
                    return _adaptationFunction;
                return DefinitionAsLibraryPropertyBool._adaptationFunction;
            }
            set {
                _adaptationFunction = value;
            }
        }

        LibraryPropertyBool DefinitionAsLibraryPropertyBool {
            get { return (LibraryPropertyBool)_definition; }
        }

        /// <summary>
        /// Keys are the versions being migrated from. The map stays null until assigned, and the
        /// lookup below allows that.
        /// </summary>
        private Dictionary<int, BoolFunction> _migrationFunctions;
        public Dictionary<int, BoolFunction> MigrationFunctions {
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

            if (DefaultValueFunction != null)
                DefaultValueFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
        }

        /// <summary>
        /// Example: an instance with no map whose definition maps 13 to f returns f for 13. For 14,
        /// the definition is its own definition, so the search ends with null.
        /// </summary>
        public override BaseFunction GetMigrationFunction(int fromVersion) {
            if (_migrationFunctions != null &&_migrationFunctions.ContainsKey(fromVersion)) {
                return _migrationFunctions[fromVersion];
            } else if(this != _definition) {
                return ((LibraryPropertyBool)_definition).GetMigrationFunction(fromVersion);
            } else {
                return null;
            }
        }
    }
}
