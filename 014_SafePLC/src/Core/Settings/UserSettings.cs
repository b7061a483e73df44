/*
 * Per-user preferences saved in the settings XML: many on/off flags, a report type, an
 * auto-recovery interval, a message-window output type, update and proxy details, and visibility
 * switches for diagnosis views. Initialize sets most flags to true and a few members to fixed
 * strings or numbers, and leaves the rest at their type defaults. It runs in the constructor and
 * again before deserialization, so any member missing from a saved file keeps that starting value.
 * The properties are direct field accessors without checks or change notification.
 */
using System.Runtime.Serialization;

namespace SafePLC.Core.Settings
{
    [DataContract]
    public class UserSettings
    {
        /// <summary>
        /// Each field name below becomes an XML element name, so renaming a field drops its saved
        /// value from existing files, which then falls back to the Initialize default.
        /// </summary>
        [DataMember]
        private bool _isAutoArrange;

        [DataMember]
        private bool _isDiagnosticsPaneVisible;

        [DataMember]
        private bool _useLargeLibraryIcons;

        [DataMember]
        private bool _isValidationEnabled;

        [DataMember]
        private bool _saveCompilationOutputToLogFile;

        [DataMember]
        private bool _saveConfigurationToBinaryFiles;

        /// <summary>
        /// Initialize does not set this flag, so it starts false for new objects and for files that
        /// lack it.
        /// </summary>
        [DataMember]
        private bool _isGenerateTocStructureFile;

        /// <summary>
        /// Stored as plain text; the default is "Pdf", and no list of allowed values is checked
        /// here.
        /// </summary>
        [DataMember]
        private string _reportFileType;

        /// <summary>
        /// An int with default 5; the setter accepts any value, including zero or negative.
        /// </summary>
        [DataMember]
        private int _autoRecoveryInterval;

        /// <summary>
        /// Serialized independently of the interval above; the class does not tie the two together.
        /// </summary>
        [DataMember]
        private bool _isAutoRecovery;

        [DataMember]
        private bool _isAutoscrollInMesssageWindow;

        /// <summary>
        /// Enum values are written by member name. A saved name that no longer exists in
        /// MessageWindowOutputType makes reading fail, and SettingFile.GetNewInstance then falls
        /// back to defaults for every group.
        /// </summary>
        [DataMember]
        private MessageWindowOutputType _messageWindowOutputType;

        /// <summary>
        /// Initialize sets this to false explicitly, while the update error flag, the check flag
        /// and the version number are left at their defaults of false and 0.
        /// </summary>
        [DataMember]
        private bool _isUpdateAvailable;

        [DataMember]
        private bool _isUpdateCheckerError;

        [DataMember]
        private bool _checkForUpdates;

        [DataMember]
        private int _currentUpdateVersion;

        /// <summary>
        /// The proxy and update address strings are not set by Initialize, so they are null until
        /// assigned or read from the file.
        /// </summary>
        [DataMember]
        private string _proxyServerAddress;

        [DataMember]
        private string _proxyServerPort;

        [DataMember]
        private string _proxyUsername;

        [DataMember]
        private string _proxyPassword;

        [DataMember]
        private string _updateAddress;

        [DataMember]
        private bool _isNormalDisplay;

        /// <summary>
        /// All eleven diagnosis visibility flags default to true in Initialize.
        /// </summary>
        [DataMember]
        private bool _diagnosisProzessabbildVisible;

        [DataMember]
        private bool _diagnosisFunktionsbausteinVisible;

        [DataMember]
        private bool _diagnosisSysteminfoVisible;

        [DataMember]
        private bool _diagnosisSDDCInfoVisible;

        [DataMember]
        private bool _diagnosisAlarmstummschaltungVisible;

        /// <summary>
        /// The field name contains a non-ASCII letter, which also appears in the XML element name.
        /// </summary>
        [DataMember]
        private bool _diagnosisBlinkendesGerätVisible;

        [DataMember]
        private bool _diagnosisGeberpositionVisible;

        [DataMember]
        private bool _diagnosisSMMCInfoVisible;

        [DataMember]
        private bool _diagnosisNetzwerkStatusInfoVisible;

        [DataMember]
        private bool _diagnosisGeberschnittstelleVisible;

        [DataMember]
        private bool _diagnosisLogBookVisible;

        public UserSettings()
        {
            Initialize();
        }

        /// <summary>
        /// Fields not assigned here stay false, 0 or null, both for new objects and for objects
        /// being deserialized, because the serializer creates them with zeroed fields.
        /// </summary>
        private void Initialize()
        {
            _isAutoArrange = true;
            _isDiagnosticsPaneVisible = true;
            _useLargeLibraryIcons = true;
            _isValidationEnabled = true;
            _saveCompilationOutputToLogFile = true;
            _saveConfigurationToBinaryFiles = true;
            _reportFileType = "Pdf";
            _autoRecoveryInterval = 5;
            _isAutoRecovery = true;
            _isAutoscrollInMesssageWindow = true;
            _messageWindowOutputType = MessageWindowOutputType.Application;
            _isUpdateAvailable = false;
            _isNormalDisplay = true;
            _diagnosisProzessabbildVisible = true;
            _diagnosisFunktionsbausteinVisible = true;
            _diagnosisSysteminfoVisible = true;
            _diagnosisSDDCInfoVisible = true;
            _diagnosisAlarmstummschaltungVisible = true;
            _diagnosisBlinkendesGerätVisible = true;
            _diagnosisGeberpositionVisible = true;
            _diagnosisSMMCInfoVisible = true;
            _diagnosisNetzwerkStatusInfoVisible = true;
            _diagnosisGeberschnittstelleVisible = true;
            _diagnosisLogBookVisible = true;
        }
        
        /// <summary>
        /// Runs before the file's values are applied, so members present in the XML override these
        /// defaults and absent ones keep them.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        public bool IsAutoArrange
        {
            get { return _isAutoArrange;  }
            set { _isAutoArrange = value; }
        }

        public bool IsDiagnosticsPaneVisible
        {
            get { return _isDiagnosticsPaneVisible;  }
            set { _isDiagnosticsPaneVisible = value; }
        }

        public bool UseLargeLibraryIcons
        {
            get { return _useLargeLibraryIcons;  }
            set { _useLargeLibraryIcons = value; }
        }

        public bool IsValidationEnabled
        {
            get { return _isValidationEnabled;  }
            set { _isValidationEnabled = value; }
        }

        public bool SaveCompilationOutputToLogFile
        {
            get { return _saveCompilationOutputToLogFile;  }
            set { _saveCompilationOutputToLogFile = value; }
        }

        public bool IsGenerateTocStructureFile
        {
            get { return _isGenerateTocStructureFile; }
            set { _isGenerateTocStructureFile = value; }
        }

        public bool CheckForUpdates
        {
            get { return _checkForUpdates; }
            set { _checkForUpdates = value; }
        }

        /// <summary>
        /// An int defaulting to 0; nothing in this class compares or updates it.
        /// </summary>
        public int CurrentUpdateVersion
        {
            get { return _currentUpdateVersion; }
            set { _currentUpdateVersion = value; }
        }

        public bool SaveConfigurationToBinaryFiles
        {
            get { return _saveConfigurationToBinaryFiles;  }
            set { _saveConfigurationToBinaryFiles = value; }
        }

        public string ReportFileType
        {
            get { return _reportFileType;  }
            set { _reportFileType = value; }
        }

        public int AutoRecoveryInterval
        {
            get { return _autoRecoveryInterval;  }
            set { _autoRecoveryInterval = value; }
        }

        public bool IsAutoRecovery
        {
            get { return _isAutoRecovery;  }
            set { _isAutoRecovery = value; }
        }

        public bool IsAutoscrollInMesssageWindow
        {
            get { return _isAutoscrollInMesssageWindow;  }
            set { _isAutoscrollInMesssageWindow = value; }
        }

        public MessageWindowOutputType MessageWindowOutputType
        {
            get { return _messageWindowOutputType;  }
            set { _messageWindowOutputType = value; }
        }

        public bool IsUpdateAvailable
        {
            get { return _isUpdateAvailable;  }
            set { _isUpdateAvailable = value; }
        }

        public bool IsUpdateCheckerError
        {
            get { return _isUpdateCheckerError; }
            set { _isUpdateCheckerError = value; }
        }

        public string ProxyServerAddress
        {
            get { return _proxyServerAddress; }
            set { _proxyServerAddress = value; }
        }

        /// <summary>
        /// The port is kept as a string, so no numeric range is enforced here.
        /// </summary>
        public string ProxyServerPort
        {
            get { return _proxyServerPort;  }
            set { _proxyServerPort = value; }
        }

        public string ProxyUsername
        {
            get { return _proxyUsername;  }
            set { _proxyUsername = value; }
        }

        public string ProxyPassword
        {
            get { return _proxyPassword;  }
            set { _proxyPassword = value; }
        }

        public string UpdateAddress
        {
            get { return _updateAddress; }
            set { _updateAddress = value; }
        }

        public bool IsNormalDisplay
        {
            get { return _isNormalDisplay;  }
            set { _isNormalDisplay = value; }
        }
        
        /// <summary>
        /// These lower-case properties map one-to-one onto the diagnosis fields. Their names are
        /// not part of the XML, which uses the field names.
        /// </summary>
        public bool diagnosisProzessabbildVisible
        {
            get { return _diagnosisProzessabbildVisible;  }
            set { _diagnosisProzessabbildVisible = value; }
        }

        public bool diagnosisFunktionsbausteinVisible
        {
            get { return _diagnosisFunktionsbausteinVisible;  }
            set { _diagnosisFunktionsbausteinVisible = value; }
        }

        public bool diagnosisSysteminfoVisible
        {
            get { return _diagnosisSysteminfoVisible;  }
            set { _diagnosisSysteminfoVisible = value; }
        }

        public bool diagnosisSDDCInfoVisible
        {
            get { return _diagnosisSDDCInfoVisible;  }
            set { _diagnosisSDDCInfoVisible = value; }
        }

        public bool diagnosisAlarmstummschaltungVisible
        {
            get { return _diagnosisAlarmstummschaltungVisible;  }
            set { _diagnosisAlarmstummschaltungVisible = value; }
        }

        public bool diagnosisBlinkendesGerätVisible
        {
            get { return _diagnosisBlinkendesGerätVisible;  }
            set { _diagnosisBlinkendesGerätVisible = value; }
        }

        public bool diagnosisGeberpositionVisible
        {
            get { return _diagnosisGeberpositionVisible;  }
            set { _diagnosisGeberpositionVisible = value; }
        }

        public bool diagnosisSMMCInfoVisible
        {
            get { return _diagnosisSMMCInfoVisible;  }
            set { _diagnosisSMMCInfoVisible = value; }
        }

        public bool diagnosisNetzwerkStatusInfoVisible
        {
            get { return _diagnosisNetzwerkStatusInfoVisible;  }
            set { _diagnosisNetzwerkStatusInfoVisible = value; }
        }

        public bool diagnosisGeberschnittstelleVisible
        {
            get { return _diagnosisGeberschnittstelleVisible;  }
            set { _diagnosisGeberschnittstelleVisible = value; }
        }

        public bool diagnosisLogBookVisible
        {
            get { return _diagnosisLogBookVisible;  }
            set { _diagnosisLogBookVisible = value; }
        }

        /// <summary>
        /// Declared last but serialized in alphabetical position with the others;
        /// DataMemberAttribute is the same attribute as DataMember. Initialize does not set it, so
        /// it defaults to false.
        /// </summary>
        [DataMemberAttribute]
        private bool _showDeleteDialog;

        public bool ShowDeleteDialog
        {
            get { return _showDeleteDialog; }
            set { _showDeleteDialog = value; }
        }
    }
}
