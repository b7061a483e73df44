/*
 * Integer library property. Default, minimum, maximum and adaptation are IntFunctions, unit and
 * complex are StringFunctions, and migration functions are kept per source version. Each getter
 * returns this object's function when set, or else the same field on _definition cast to
 * LibraryPropertyInt. Notification registration is forwarded to the base functions and then to
 * default, limits, unit and complex. Migration lookup checks the local map and then recurses into
 * the definition.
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
    internal class LibraryPropertyInt : LibraryBaseProperty {
        private IntFunction _defaultValueFunction;
        public IntFunction DefaultValueFunction {
            get {
                if (_defaultValueFunction != null)
                    return _defaultValueFunction;
                // Only one level of fallback: the definition's raw field is read, not its getter.
                return DefinitionAsLibraryPropertyInt._defaultValueFunction;
            }
            set {
                _defaultValueFunction = value;
            }
        }

        /// <summary>
        /// Like every function here, a null value falls back to the definition's minimum.
        /// </summary>
        private IntFunction _minimumFunction;
        public IntFunction MinimumFunction {
            get {
                if (_minimumFunction != null)
                    return _minimumFunction;
                return DefinitionAsLibraryPropertyInt._minimumFunction;
            }
            set {
                _minimumFunction = value;
            }
        }

        private IntFunction _maximumFunction;
        public IntFunction MaximumFunction {
            get {
                if (_maximumFunction != null)
                    return _maximumFunction;
                return DefinitionAsLibraryPropertyInt._maximumFunction;
            }
            set {
                _maximumFunction = value;
            }
        }

        private StringFunction _unitFunction;
        public StringFunction UnitFunction {
            get {
                if (_unitFunction != null)
                    return _unitFunction;
                return DefinitionAsLibraryPropertyInt._unitFunction;
            }
            set {
                _unitFunction = value;
            }
        }

        private StringFunction _complexFunction;
        public StringFunction ComplexFunction {
            get {
                if (_complexFunction != null)
                    return _complexFunction;
                return DefinitionAsLibraryPropertyInt._complexFunction;
            }
            set {
                _complexFunction = value;
            }
        }

        private IntFunction _adaptationFunction;
        public IntFunction AdaptationFunction {
            get {
                if (_adaptationFunction != null)
                    return _adaptationFunction;
                return DefinitionAsLibraryPropertyInt._adaptationFunction;
            }
            set {
                _adaptationFunction = value;
            }
        }

        /// <summary>
        /// Throws InvalidCastException if _definition was set to another property type.
        /// </summary>
        LibraryPropertyInt DefinitionAsLibraryPropertyInt {
            get { return (LibraryPropertyInt)_definition; }
        }

        /// <summary>
        /// Keyed by the version migrated from. It stays null until assigned, and the lookup below
        /// allows that.
        /// </summary>
        private Dictionary<int, IntFunction> _migrationFunctions;
        public Dictionary<int, IntFunction> MigrationFunctions {
            get {
                return _migrationFunctions;
            }
            set {
                _migrationFunctions = value;
            }
        }

        /// <summary>
        /// Base functions are notified first, then each non-null function below.
        /// </summary>
        public override void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty) {
            base.UpdateNofitications(destinationObjectVM, destinationProperty);

            if(DefaultValueFunction != null) 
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
        /// Example: an instance without a map whose definition maps 5 to g returns g for 5. For 6,
        /// the chain ends at the self-referencing definition and returns null.
        /// </summary>
        public override BaseFunction GetMigrationFunction(int fromVersion) {
            if (_migrationFunctions != null && _migrationFunctions.ContainsKey(fromVersion)) {
                return _migrationFunctions[fromVersion];
            } else if (this != _definition) {
                return ((LibraryPropertyInt)_definition).GetMigrationFunction(fromVersion);
            } else {
                return null;
            }
        }
    }
}
