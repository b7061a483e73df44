/*
 * Folder and file locations the application keeps as relative names or full paths, plus constant
 * folder and file names. Only the private fields marked as data members reach the settings XML;
 * the constants are compiled in and never saved. Initialize fills the defaults from the
 * constructor and again before deserialization, so a path missing from the file falls back to its
 * default.
 */
using System.Runtime.Serialization;

namespace SafePLC.Core.Settings
{
    [DataContract]
    public class PathSettings
    {
        /// <summary>
        /// The serializer uses these field names as XML element names, so renaming a field makes
        /// existing files lose that value, which then stays at its Initialize default.
        /// </summary>
        [DataMember]
        private string _libraryPath;

        [DataMember]
        private string _userGroupsPath;

        [DataMember]
        private string _userComplexProfilesPath;

        [DataMember]
        private string _complexProfilesStorePath;

        [DataMember]
        private string _libraryNewDocumentFullPath;

        [DataMember]
        private string _libraryCurrentFullPath;

        [DataMember]
        private string _scriptsFolderName;

        [DataMember]
        private string _messageWindowFilePath;

        /// <summary>
        /// Initialize does not set this field, so it is null in a new instance and after loading a
        /// file that lacks it.
        /// </summary>
        [DataMember]
        private string _exampleGroupsPath;

        public const string HelpFilePrefix = "SafePLC2.";
        public const string HelpFileExt = ".chm";

        /// <summary>
        /// These names contain Windows backslash separators and no drive or root, so they are
        /// relative paths.
        /// </summary>
        public const string BrandingsFolderPath = "Resources\\Branding";

        public const string LibraryDefinition = "def_folder_library.xml";
        public const string GroupStorePath = "Groups\\Group Store";
        public const string LibraryDescriptionFolderPath = "Desc";
        public const string LibraryDescriptionXamlFileBaseName = "desc";
        public const string LibraryDefaultRelativePath = "Library";
        public const string UserManagementServiceFolderName = "UserManagementService";
        public const string UserManagementServiceFileName = "UserManagementService.dll";
        public const string HelpFolderName = "Help";
        public const string LibraryInfoPath = "library_info.xml";
        public const string DevIntRibbonXmlPath = "dev_int_ribbon.xml";
        public const string MessageWindowOutputFileName = "output.txt";

        public PathSettings()
        {
            Initialize();
        }

        private void Initialize()
        {
            _libraryPath = LibraryDefaultRelativePath;
            _userGroupsPath = "";
            _userComplexProfilesPath = "";
            _complexProfilesStorePath = "Complex Profiles Store";
            _libraryNewDocumentFullPath = "";
            _libraryCurrentFullPath = "";
            _scriptsFolderName = "Scripts";
            // The message-window default is the bare output file name, with no folder.
            _messageWindowFilePath = MessageWindowOutputFileName;
        }
        
        /// <summary>
        /// The serializer creates the object without calling the constructor, so this hook is what
        /// gives unset members their defaults.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// The properties read and write the fields directly with no checks, so null, empty or
        /// non-existent paths are stored and later saved as given.
        /// </summary>
        public string LibraryPath
        {
            get { return _libraryPath;  }
            set { _libraryPath = value; }
        }

        public string UserGroupsPath
        {
            get { return _userGroupsPath;  }
            set { _userGroupsPath = value; }
        }

        public string ExampleGroupsPath
        {
            get { return _exampleGroupsPath; }
            set { _exampleGroupsPath = value; }
        }

        public string UserComplexProfilesPath
        {
            get { return _userComplexProfilesPath;  }
            set { _userComplexProfilesPath = value; }
        }

        public string ComplexProfilesStorePath
        {
            get { return _complexProfilesStorePath;  }
            set { _complexProfilesStorePath = value; }
        }

        public string LibraryNewDocumentFullPath
        {
            get { return _libraryNewDocumentFullPath;  }
            set { _libraryNewDocumentFullPath = value; }
        }

        public string LibraryCurrentFullPath
        {
            get { return _libraryCurrentFullPath;  }
            set { _libraryCurrentFullPath = value; }
        }

        public string ScriptsFolderName
        {
            get { return _scriptsFolderName; }
            set { _scriptsFolderName = value; }
        }

        public string MessageWindowFilePath
        {
            get { return _messageWindowFilePath;  }
            set { _messageWindowFilePath = value; }
        }
    }
    
}
