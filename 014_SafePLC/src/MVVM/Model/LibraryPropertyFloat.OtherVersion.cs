/*
 * Floating-point library property. Default, minimum, maximum and adaptation are FloatFunctions,
 * unit and complex are StringFunctions, and migration functions are kept per source version. Each
 * getter returns this object's function if set and otherwise reads the same field on _definition,
 * cast to LibraryPropertyFloat. UpdateNofitications registers the target with the base functions,
 * then with default, limits, unit and complex. GetMigrationFunction searches this object's map,
 * then recurses into the definition.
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
    internal class LibraryPropertyFloat : LibraryBaseProperty {
        private FloatFunction _defaultValueFunction;
        public FloatFunction DefaultValueFunction {
            get {
                // Example: an instance that sets only MinimumFunction keeps its own minimum, while
                // the default, maximum and the rest come from the definition.
                if (_defaultValueFunction != null)
                    return _defaultValueFunction;
                return DefinitionAsLibraryPropertyFloat._defaultValueFunction;
            }
            set {
                _defaultValueFunction = value;
            }
        }

        private FloatFunction _minimumFunction;
        public FloatFunction MinimumFunction {
            get {
                if (_minimumFunction != null)
                    return _minimumFunction;
                return DefinitionAsLibraryPropertyFloat._minimumFunction;
            }
            set {
                _minimumFunction = value;
            }
        }

        private FloatFunction _maximumFunction;
        public FloatFunction MaximumFunction {
            get {
                if (_maximumFunction != null)
                    return _maximumFunction;
                return DefinitionAsLibraryPropertyFloat._maximumFunction;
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
                return DefinitionAsLibraryPropertyFloat._unitFunction;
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
                return DefinitionAsLibraryPropertyFloat._complexFunction;
            }
            set {
                _complexFunction = value;
            }
        }

        private FloatFunction _adaptationFunction;
        public FloatFunction AdaptationFunction {
            get {
                if (_adaptationFunction != null)
                    return _adaptationFunction;
                return DefinitionAsLibraryPropertyFloat._adaptationFunction;
            }
            set {
                _adaptationFunction = value;
            }
        }

        /// <summary>
        /// Throws InvalidCastException if _definition was set to another property type.
        /// </summary>
        LibraryPropertyFloat DefinitionAsLibraryPropertyFloat {
            get { return (LibraryPropertyFloat)_definition; }
        }

        /// <summary>
        /// Keyed by the version migrated from. It stays null until assigned, and the lookup below
        /// allows that.
        /// </summary>
        private Dictionary<int, FloatFunction> _migrationFunctions;
        public Dictionary<int, FloatFunction> MigrationFunctions {
            get {
                return _migrationFunctions;
            }
            set {
                _migrationFunctions = value;
            }
        }

        /// <summary>
        /// The base functions are notified first, then each non-null function below.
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
        /// Example: a map {13: f} on the definition and no map on the instance returns f for
        /// version 13. An unmapped version returns null once the lookup reaches the definition that
        /// refers to itself.
        /// </summary>
        public override BaseFunction GetMigrationFunction(int fromVersion) {
            if (_migrationFunctions != null && _migrationFunctions.ContainsKey(fromVersion)) {
                return _migrationFunctions[fromVersion];
            } else if (this != _definition) {
                return ((LibraryPropertyFloat)_definition).GetMigrationFunction(fromVersion);
            } else {
                return null;
            }
        }
    }
}
