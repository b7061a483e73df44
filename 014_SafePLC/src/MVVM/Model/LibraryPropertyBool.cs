/*
 * Boolean library property with its own default-value, adaptation and migration functions on top
 * of the base fields. Each getter prefers this object's value and otherwise takes the field from
 * _definition cast to LibraryPropertyBool. GetMigrationFunction checks the local map and then
 * recurses into the definition.
 */
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Collections.Generic;

namespace SafePLC.MVVM.Model
{
    
    class LibraryPropertyBool : LibraryBaseProperty
    {
        private BoolFunction _defaultValueFunction;
        public BoolFunction DefaultValueFunction
        {
            get
            {
                if (_defaultValueFunction!=null)
                    return _defaultValueFunction;
                     
                // If _definition held another property type, this cast would throw
                // InvalidCastException.
                return ((LibraryPropertyBool)_definition)._defaultValueFunction;
            }
            set
            {
                _defaultValueFunction = value;
            }
        }      

        private BoolFunction _adaptationFunction;
        public BoolFunction AdaptationFunction
        {
            get
            {
                if (_adaptationFunction != null)
                    return _adaptationFunction;

                return DefinitionAsLibraryPropertyBool._adaptationFunction;
            }
            set
            {
                _adaptationFunction = value;
            }
        }

        /// <summary>
        /// Typed view of _definition used by the fallback getters.
        /// </summary>
        LibraryPropertyBool DefinitionAsLibraryPropertyBool
        {
            get
            {
                return (LibraryPropertyBool)_definition;
            }
        }

        /// <summary>
        /// Maps each source version to its migration function. A local entry hides the definition's
        /// entry for the same version.
        /// </summary>
        Dictionary<int, BoolFunction> _migrationFunctions;
        public Dictionary<int, BoolFunction> MigrationFunctions
        {
            get { return _migrationFunctions; }
            set { _migrationFunctions = value; }
        }

        /// <summary>
        /// Notifies the base functions first, then the default-value function if one resolves.
        /// </summary>
        public override void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty)
        {
            base.UpdateNofitications(destinationObjectVM, destinationProperty);

            if (DefaultValueFunction != null)
                DefaultValueFunction.UpdateNofitications(destinationObjectVM, destinationProperty);

        }

         /// <summary>
         /// Recurses through _definition while it differs from this. A self-referencing definition
         /// ends the chain with null.
         /// </summary>
         public override BaseFunction GetMigrationFunction(int fromVersion)
        {
            if (_migrationFunctions != null && _migrationFunctions.ContainsKey(fromVersion))
                return _migrationFunctions[fromVersion];

            if (this != _definition)
                return ((LibraryPropertyBool)_definition).GetMigrationFunction(fromVersion);

            return null;
        }
    }
}
