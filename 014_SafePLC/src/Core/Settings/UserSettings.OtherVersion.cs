/*
 * Holds user preferences as private fields marked as data members, with plain public properties
 * wrapped around them. The constructor and the OnDeserializing callback both call Initialize, so
 * every field starts with its default whether the object is created in code or read from stored
 * data. Members found in the stored data then overwrite those defaults, and members absent from
 * older files keep them. IsReference is false, so the object is written by value without reference
 * ids.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace SafePLC.Core.Settings
{
    /// <summary>
    /// This class stores user settings.
    /// This class is serializable to .xml-file.
    /// </summary>
    [DataContractAttribute(IsReference = false)]
    public class UserSettings
    {
        #region Private Fields
        /// <summary>
        /// The serializer reads and writes the fields, not the properties, so each field name is
        /// the stored member name and renaming one orphans values already saved.
        /// </summary>
        [DataMemberAttribute]
        private bool _isAutoArrange;
        [DataMemberAttribute]
        private bool _isDiagnosticsPaneVisible;
        [DataMemberAttribute]
        private bool _useLargeLibraryIcons;
        [DataMemberAttribute]
        private bool _isValidationEnabled;
        [DataMemberAttribute]
        private bool _saveCompilationOutputToLogFile;
        [DataMemberAttribute]
        private bool _saveConfigurationToBinaryFiles;
        [DataMemberAttribute]
        private bool _showDeleteDialog;
        [DataMemberAttribute]
        private string _reportFileType;

        /// <summary>
        /// Stored without a unit here; see where it is consumed.
        /// </summary>
        [DataMemberAttribute]
        private int _autoRecoveryInterval;
        [DataMemberAttribute]
        private bool _isAutoRecovery;

        [DataMemberAttribute]
        private bool _isAutoscrollInMesssageWindow;

        [DataMemberAttribute]
        private SafePLC.Core.MessageWindowOutputType _messageWindowOutputType;
        #endregion

        /// <summary>
        /// Constructor. Initialize values by default.
        /// </summary>
        public UserSettings()
        {
            // Code-created instances get the same defaults as deserialized ones.
            Initialize();
        }

        /// <summary>
        /// Initializes default values.
        /// </summary>
        private void Initialize()
        {
            // Every field has a default here, and the deserialization callback relies on this to
            // fill members missing from a file.
            _isAutoArrange = true;
            _isDiagnosticsPaneVisible = true;
            _useLargeLibraryIcons = true;
            _isValidationEnabled = true;
            _saveCompilationOutputToLogFile = true;
            _saveConfigurationToBinaryFiles = true;
            _showDeleteDialog = true;
            // Kept as free text, so any string can be stored and read back; no check against known
            // report types happens here.
            _reportFileType = "Pdf";

            _autoRecoveryInterval = 5;
            _isAutoRecovery = true;

            _isAutoscrollInMesssageWindow = true;

            // Enum values are stored by name, so renaming an enum member breaks reading files that
            // used the old name.
            _messageWindowOutputType = MessageWindowOutputType.Application;
        }

        /// <summary>
        /// DataContractSerializer does not run the constructor, so without this callback fields
        /// missing from the stored data would stay false, 0 or null.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            // This runs before stored values are applied, so the defaults never overwrite loaded
            // data.
            Initialize();
        }

        public bool IsAutoArrange
        {
            get { return _isAutoArrange; }
            set { _isAutoArrange = value; }
        }
        public bool IsDiagnosticsPaneVisible
        {
            get { return _isDiagnosticsPaneVisible; }
            set { _isDiagnosticsPaneVisible = value; }
        }
        public bool UseLargeLibraryIcons
        {
            get { return _useLargeLibraryIcons; }
            set { _useLargeLibraryIcons = value; }
        }
        public bool IsValidationEnabled
        {
            get { return _isValidationEnabled; }
            set { _isValidationEnabled = value; }
        }
        public bool SaveCompilationOutputToLogFile
        {
            get { return _saveCompilationOutputToLogFile; }
            set { _saveCompilationOutputToLogFile = value; }
        }
        public bool SaveConfigurationToBinaryFiles
        {
            get { return _saveConfigurationToBinaryFiles; }
            set { _saveConfigurationToBinaryFiles = value; }
        }
        public bool ShowDeleteDialog
        {
            get { return _showDeleteDialog; }
            set { _showDeleteDialog = value; }
        }
        public string ReportFileType
        {
            get { return _reportFileType; }
            set { _reportFileType = value; }
        }

        /// <summary>
        /// Any int is accepted, including zero or negative values; range checks, if any, belong to
        /// the consumer.
        /// </summary>
        public int AutoRecoveryInterval
        {
            get { return _autoRecoveryInterval; }
            set { _autoRecoveryInterval = value; }
        }
        public bool IsAutoRecovery
        {
            get { return _isAutoRecovery; }
            set { _isAutoRecovery = value; }
        }

        public bool IsAutoscrollInMesssageWindow
        {
            get { return _isAutoscrollInMesssageWindow; }
            set { _isAutoscrollInMesssageWindow = value; }
        }

        public MessageWindowOutputType MessageWindowOutputType
        {
            get { return _messageWindowOutputType; }
            set { _messageWindowOutputType = value; }
        }
    }
}
