using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.IO;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Windows.Controls;



namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Describes compilation property
    /// </summary>
    class LibraryPropertyString : LibraryBaseProperty
    {
        /// <summary>
        /// Both functions fall back to the definition's function when the own field is null.
        /// </summary>
        private StringFunction _defaultValueFunction;
        private StringFunction _adaptationFunction;

        //a dictionary of migration functions:
        //in case we changed the final value, say multiplying it by 100
        //after migration the function of previous version 13 (_migrationFunctions[13]) is applied to (100*current value) causing the correct value is returned
        //important limitation: the value has to be integer
        private Dictionary<int, StringFunction> _migrationFunctions;

        public StringFunction DefaultValueFunction
        {
            get { return _defaultValueFunction !=null ? _defaultValueFunction : DefinitionAsLibraryPropertyString._defaultValueFunction; }
            set { _defaultValueFunction = value; }
        }

        public StringFunction AdaptationFunction
        {
            get { return _adaptationFunction != null ? _adaptationFunction : DefinitionAsLibraryPropertyString._adaptationFunction; }
            set { _adaptationFunction = value; }
        }

        /// <summary>
        /// Definition as LibraryPropertyString
        /// </summary>
        LibraryPropertyString DefinitionAsLibraryPropertyString { get { return (LibraryPropertyString)_definition; } }

        /// <summary>
        /// Keys are source versions; a null dictionary means only the definition's migrations are
        /// consulted.
        /// </summary>
        public Dictionary<int, StringFunction> MigrationFunctions
        {
            get { return _migrationFunctions; }
            set { _migrationFunctions = value; }
        }

        /// <summary>
        /// Updates notifications in functions
        /// </summary>
        /// <param name="destinationObjectVM"></param>
        /// <param name="destinationProperty"></param>
        public override void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty)
        {
            base.UpdateNofitications(destinationObjectVM, destinationProperty);

            if(DefaultValueFunction != null)
                DefaultValueFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
        }       

        /// <summary>
        /// Returns migration function from previous version upto the current one
        /// </summary>
        /// <param name="fromVersion">version from which to convert</param>
        /// <returns></returns>
        public override BaseFunction GetMigrationFunction(int fromVersion)
        {
            // Own entry for this exact version wins, then the definition's; a standalone property
            // returns null.
            if (_migrationFunctions != null && _migrationFunctions.ContainsKey(fromVersion))
                return _migrationFunctions[fromVersion];
            if (this != _definition)
                return ((LibraryPropertyString)_definition).GetMigrationFunction(fromVersion);
            return null;
        }
    }//LibraryPropertyString
}
