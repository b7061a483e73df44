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
    class LibraryPropertyEnum : LibraryBaseProperty
    {
        /// <summary>
        /// Unlike the function fields, this dictionary is never assigned from outside and is filled
        /// through AddEnum.
        /// </summary>
        private Dictionary<string, string> _valueToDisplayValue; // [value] = displayValue
        private StringFunction _defaultValueFunction;
        private StringFunction _adaptationFunction;
        private Dictionary<int, StringFunction> _migrationFunctions = null; //dictionary value -> function how to convert value in fromVersion to the current value


        public Dictionary<string, string> ValueToDisplayValue
        {
            get
            {
                if (_valueToDisplayValue != null)
                    return _valueToDisplayValue;
                // An instance with no own map shares the definition's dictionary, so AddEnum on
                // such an instance adds to the definition's map.
                if (DefinitionAsLibraryPropertyEnum._valueToDisplayValue != null)
                    return DefinitionAsLibraryPropertyEnum._valueToDisplayValue;
                // Created lazily only when neither this instance nor its definition has a map; a
                // later call returns this same dictionary.
                _valueToDisplayValue = new Dictionary<string, string>();
                return _valueToDisplayValue;
            }
        }

        public StringFunction DefaultValueFunction
        {
            get { return _defaultValueFunction != null ? _defaultValueFunction : DefinitionAsLibraryPropertyEnum._defaultValueFunction; }
            set { _defaultValueFunction = value; }
        }
        public StringFunction AdaptationFunction
        {
            get { return _adaptationFunction != null ? _adaptationFunction : DefinitionAsLibraryPropertyEnum._adaptationFunction; }
            set { _adaptationFunction = value; }
        }

        /// <summary>
        /// Definition as LibraryPropertyEnum
        /// </summary>
        LibraryPropertyEnum DefinitionAsLibraryPropertyEnum { get { return (LibraryPropertyEnum)_definition; } }
        /// <summary>
        /// Keyed by the version a stored value comes from; a null dictionary means no own
        /// migrations.
        /// </summary>
        public Dictionary<int, StringFunction> MigrationFunctions
        {
            get { return _migrationFunctions; }
            set { _migrationFunctions = value; }
        }
        
        /// <summary>
        /// Adds item to the enum value 
        /// </summary>
        /// <param name="value">value in enum</param>
        /// <param name="displayValue">displayedName</param>
        public void AddEnum(string value, string displayValue)
        {
            // Dictionary.Add throws on a duplicate value key, so every enum value can be added
            // only once.
            ValueToDisplayValue.Add(value, displayValue);
        }

        /// <summary>
        /// Updates notifications in functions
        /// </summary>
        /// <param name="destinationObjectVM"></param>
        /// <param name="destinationProperty"></param>
        public override void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty)
        {
            base.UpdateNofitications(destinationObjectVM, destinationProperty);

            if (DefaultValueFunction != null)
                DefaultValueFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
        }       

        /// <summary>
        /// Returns migration function from previous version upto the current one
        /// </summary>
        /// <param name="fromVersion">version from which to convert</param>
        /// <returns></returns>
        public override BaseFunction GetMigrationFunction(int fromVersion)
        {            
            // Own migration for this exact fromVersion wins; otherwise lookup moves to the
            // definition, and a standalone property returns null.
            if (_migrationFunctions != null && _migrationFunctions.ContainsKey(fromVersion))
                return _migrationFunctions[fromVersion];
            if (this != _definition)
                return ((LibraryPropertyEnum)_definition).GetMigrationFunction(fromVersion);
            return null;
        }
    }
}
