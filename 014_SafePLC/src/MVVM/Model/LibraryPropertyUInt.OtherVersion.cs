/*
 * Library-side description of an unsigned integer property. It holds the functions that compute
 * the property's default, bounds, unit, complex text and adaptation, plus migration functions for
 * each version. Each function getter returns the value set on this object and otherwise falls back
 * to the field of the object in _definition, so a property can override only some of the
 * functions. UpdateNofitications passes the notification target to the base and then to each
 * effective function. GetMigrationFunction searches this object's map before delegating along the
 * definition chain.
 */
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Collections.Generic;

namespace SafePLC.MVVM.Model
{
    internal class LibraryPropertyUInt:LibraryBaseProperty
    {
        private UIntFunction _defaultValueFunction;
        private UIntFunction _minimumFunction;
        private UIntFunction _maximumFunction;
        private StringFunction _unitFunction;
        private StringFunction _complexFunction;
        private UIntFunction _adaptationFunction;
        private Dictionary<int, UIntFunction> _migrationFunctions;

        public UIntFunction DefaultValueFunction
        {
            get
            {
                // The fallback reads the definition's field, not its property, so lookup goes only
                // one level deep: if both fields are null the result is null.
                if (_defaultValueFunction != null)
                    return _defaultValueFunction;
                else
                    return DefinitionAsLibraryPropertyUInt._defaultValueFunction;
            }
            set
            {
                _defaultValueFunction = value;
            }
        }

        public UIntFunction MinimumFunction
        {
            get
            {
                if (_minimumFunction != null)
                    return _minimumFunction;
                else
                    return DefinitionAsLibraryPropertyUInt._minimumFunction;
            }
            set
            {
                _minimumFunction = value;
            }
        }

        public UIntFunction MaximumFunction
        {
            get
            {
                if (_maximumFunction != null)
                    return _maximumFunction;
                else
                    return DefinitionAsLibraryPropertyUInt._maximumFunction;
            }
            set
            {
                _maximumFunction = value;
            }
        }

        public StringFunction UnitFunction
        {
            get
            {
                if (_unitFunction != null)
                    return _unitFunction;
                else
                    return DefinitionAsLibraryPropertyUInt._unitFunction;
            }
            set
            {
                _unitFunction = value;
            }
        }

        public StringFunction ComplexFunction
        {
            get
            {
                if (_complexFunction != null)
                    return _complexFunction;
                else
                    return DefinitionAsLibraryPropertyUInt._complexFunction;
            }
            set
            {
                _complexFunction = value;
            }
        }

        public UIntFunction AdaptationFunction
        {
            get
            {
                if (_adaptationFunction != null)
                    return _adaptationFunction;
                else
                    return DefinitionAsLibraryPropertyUInt._adaptationFunction;
            }
            set
            {
                _adaptationFunction = value;
            }
        }

        /// <summary>
        /// Requires _definition to be a LibraryPropertyUInt whenever a function field is null; for
        /// another type the cast throws InvalidCastException, and a null definition fails on the
        /// field access.
        /// </summary>
        private LibraryPropertyUInt DefinitionAsLibraryPropertyUInt
        {
            get
            {
                return ((LibraryPropertyUInt)_definition);
            }
        }

        /// <summary>
        /// Maps a source document version to the function that migrates a value from that version.
        /// The map may be null, which GetMigrationFunction treats as empty.
        /// </summary>
        public Dictionary<int, UIntFunction> MigrationFunctions
        {
            get { return _migrationFunctions; }
            set { _migrationFunctions = value; }
        }

        #region Functions

        /// <summary>
        /// Uses the effective functions, so a function inherited from the definition is also given
        /// destinationObjectVM and destinationProperty; null functions are skipped.
        /// </summary>
        public override void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty)
        {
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

        public override BaseFunction GetMigrationFunction(int fromVersion)
        {
            // Example: with an own map {2: f}, fromVersion 2 returns f, while fromVersion 1 is not
            // found and the lookup moves to the definition.
            if (_migrationFunctions != null && _migrationFunctions.ContainsKey(fromVersion))
            {
                return _migrationFunctions[fromVersion];
            }
            else if (this != _definition)
            {
                // A property that is its own definition ends the chain and yields null, so the
                // recursion stops at the root definition.
                return ((LibraryPropertyUInt)_definition).GetMigrationFunction(fromVersion);
            }
            return null;
        }

        #endregion

    }
}
