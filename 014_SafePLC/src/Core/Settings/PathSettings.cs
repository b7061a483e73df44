/*
 * Locations for the library, user groups, complex profiles, the profile library, scripts and
 * message-window output, along with constant file and folder names. The private fields marked as
 * data members form the XML contract; the constants, being const, are never serialized. Every
 * serialized field but one gets its default in Initialize, which runs both on construction and
 * before deserialization.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SafePLC.Core.Utilities;

namespace SafePLC.Core.Settings
{
    [DataContractAttribute(IsReference = false)]
    public class PathSettings
    {
        #region Const

        public const string HelpFilePrefix = "SafePLC2.";
        public const string HelpFileExt = ".chm";
        /// <summary>
        /// Verbatim strings keep the backslash literal, so this is the two-segment relative path
        /// Resources\Branding.
        /// </summary>
        public const string BrandingsFolderPath = @"Resources\Branding";
        public const string LibraryDefinition = @"def_folder_library.xml";
		public const string GroupStorePath = @"Groups\Group Store";
        public const string LibraryDescriptionFolderPath = @"Desc";
        public const string LibraryDescriptionXamlFileBaseName = @"desc";
        public const string LibraryDefaultRelativePath = @"Library";
        public const string UserManagementServiceFolderName = @"UserManagementService";
        public const string UserManagementServiceFileName = @"UserManagementService.dll";
        public const string HelpFolderName = @"Help";
        public const string LibraryInfoPath = @"library_info.xml";
        public const string DevIntRibbonXmlPath = @"dev_int_ribbon.xml";
        public const string MessageWindowOutputFileName = @"output.txt";

        #endregion
        #region Private Fields
        /// <summary>
        /// Without explicit Order values, the data contract serializer writes these members
        /// alphabetically, so the order of the declarations here does not change the XML. Field
        /// names are the element names, so renaming one loses stored values.
        /// </summary>
        [DataMemberAttribute]
        private string _libraryPath;
        [DataMemberAttribute]
        private string _userGroupsPath;
        [DataMemberAttribute]
        private string _userComplexProfilesPath;
        [DataMemberAttribute]
        private string _profilesLibraryPath;
        [DataMemberAttribute]
        private string _complexProfilesStorePath;
        [DataMemberAttribute]
        private string _libraryNewDocumentFullPath;
        [DataMemberAttribute]
        private string _libraryCurrentFullPath;
        [DataMemberAttribute]
        private string _scriptsFolderName;
        [DataMemberAttribute]
        private string _messageWindowFilePath;
        #endregion

        public PathSettings()
        {
            Initialize();
        }

        private void Initialize()
        {
            _libraryPath = LibraryDefaultRelativePath;
            // The user and full-path settings default to empty strings, not null.
            _userGroupsPath = "";
            _userComplexProfilesPath = "";
            _complexProfilesStorePath = @"Complex Profiles Store";
            // Like the other defaults, this is a relative two-segment path; nothing here checks
            // that the folder exists.
            _profilesLibraryPath = @"Networks\SDC Profiles";
            _libraryNewDocumentFullPath = "";
            _libraryCurrentFullPath = "";
            _scriptsFolderName = "Scripts";
            _messageWindowFilePath = MessageWindowOutputFileName;
        }

        /// <summary>
        /// Needed because deserialization skips the constructor; members absent from the XML then
        /// keep these defaults instead of null.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Relative path from current working folder to library
        /// </summary>
        public string LibraryPath
        {
            get { return _libraryPath; }
            set { _libraryPath = value; }
        }

        /// <summary>
        /// These properties are plain pass-throughs with no validation, so any string, including
        /// null, is stored and later serialized.
        /// </summary>
        public string UserGroupsPath
        {
            get { return _userGroupsPath; }
            set { _userGroupsPath = value; }
        }

        public string UserComplexProfilesPath
        {
            get { return _userComplexProfilesPath; }
            set { _userComplexProfilesPath = value; }
        }

        public string ProfilesLibraryPath
        {
            get { return _profilesLibraryPath; }
            set { _profilesLibraryPath = value; }
        }

        public string ComplexProfilesStorePath
        {
            get { return _complexProfilesStorePath; }
            set { _complexProfilesStorePath = value; }
        }
        public string LibraryNewDocumentFullPath
        {
            get { return _libraryNewDocumentFullPath; }
            set { _libraryNewDocumentFullPath = value; }
        }
        public string LibraryCurrentFullPath
        {
            get { return _libraryCurrentFullPath; }
            set { _libraryCurrentFullPath = value; }
        }

        public string ScriptsFolderName
        {
            get { return _scriptsFolderName; }
            set { _scriptsFolderName = value; }
        }
        public string MessageWindowFilePath
        {
            get { return _messageWindowFilePath; }
            set { _messageWindowFilePath = value; }
        }

		/// <summary>
		/// Declared after the properties but serialized like the others. Initialize does not assign
		/// it, so it is null unless the XML supplies a value.
		/// </summary>
		[DataMember]
		private string _exampleGroupsPath;

		public string ExampleGroupsPath
		{
			get { return _exampleGroupsPath; }
			set { _exampleGroupsPath = value; }
		}
    }
}
