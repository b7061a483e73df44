/*
 * Computes and caches the file-system locations the application uses. Per-user folders sit under
 * LocalApplicationData, then the branding name, then the assembly name, and most scratch folders
 * sit under its "Temp" child. Each property builds its path on first read, creates the folder
 * through CreateDirIfNotExist and stores the result in a backing field for later calls.
 * Auto-recovery names combine the current document's name with the running instance's short GUID.
 */
using System;
using System.IO;
using System.Reflection;
using SafePLC.MVVM.ViewModel;
using SafePLCBase.Core;

namespace SafePLC.Core
{
    public class AppPaths
    {
        #region Variables

        /// <summary>
        /// Each field stays null until its property is first read. Only AutoRecoveryFileName can be
        /// assigned from outside; nothing resets the others.
        /// </summary>
        private string _executingDir;
        private string _applicationDataDir;
        private string _applicationDataTempDir;
        private string _userSettingsXmlFilePath;
        private string _userAppSettingsXmlFilePath;
        private string _libraryViewSettingsXmlFilePath;
        private string _layoutDir;
        private string _openedDocumentTempDir;
        private string _dispatchTempDir;
        private string _reportTempDir;
        private string _rangeCheckerTempDir;
        private string _defaultUserGroupsDir;
        private string _defaultUserComplexProfilesDir;
        private string _defaultExampleGroupsDir;
        private string _groupImportTempDir;
        private string _defaultLibraryFullPathDir;
        private string _autoRecoveryFileName;
        private string _autoRecoveryTempDir;
        private string _compiledScriptsTempDir;
        private string _recordedScriptsTempDir;

        #endregion

        #region Properties

        public string ExecutingDir
        {
            get
            {
                // This is the folder of the assembly file, not the process's current working
                // directory.
                if (_executingDir == null)
                    _executingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                return _executingDir;
            }
        }

        public string ApplicationDataDir
        {
            get
            {
                if (_applicationDataDir == null)
                {
                    var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    var branding = AppInfo.BrandingNameOrDefault;
                    var assemblyName = AppInfo.AssemblyName;
                    // Every dependent property reads this one, so the first call to any of them
                    // creates the whole chain of folders. Creation errors other than IOException,
                    // such as missing access rights, propagate to the caller.
                    _applicationDataDir = CreateDirIfNotExist(Path.Combine(appData, branding, assemblyName));
                }
                return _applicationDataDir;
            }
        }

        public string ApplicationDataTempDir
        {
            get
            {
                if (_applicationDataTempDir == null)
                {
                    // Parent of the DispatchTemp, ReportTemp, RangeChecker, AutoRecovery, script
                    // and GroupImport folders.
                    _applicationDataTempDir = CreateDirIfNotExist(Path.Combine(ApplicationDataDir, "Temp"));
                }
                return _applicationDataTempDir;
            }
        }
      
        public string UserSettingsXmlFilePath
        {
            get
            {
                // Only the Settings folder is created here; the XML file itself is left to whoever
                // writes it.
                if (_userSettingsXmlFilePath == null)
                    _userSettingsXmlFilePath = Path.Combine(CreateDirIfNotExist(Path.Combine(ApplicationDataDir, "Settings")), "Settings.xml");

                return _userSettingsXmlFilePath;
            }
        }

        public string UserAppSettingsXmlFilePath
        {
            get
            {
                if (_userAppSettingsXmlFilePath == null)
                    _userAppSettingsXmlFilePath = Path.Combine(CreateDirIfNotExist(Path.Combine(ApplicationDataDir, "Settings")), "AppSettings.xml");

                return _userAppSettingsXmlFilePath;
            }
        }

        public string LibraryViewSettingsXmlFilePath
        {
            get
            {
                // Shares the Settings folder with the two settings files above.
                return _libraryViewSettingsXmlFilePath ?? (_libraryViewSettingsXmlFilePath = Path.Combine(CreateDirIfNotExist(Path.Combine(ApplicationDataDir, "Settings")), "LibraryViewSettings.xml"));
            }
        }

        public string LayoutDir
        {
            get
            {
                return _layoutDir ?? (_layoutDir = CreateDirIfNotExist(Path.Combine(ApplicationDataDir, "Layout")));
            }
        }

        public string DispatchTempDir
        {
            get
            {
                return _dispatchTempDir ?? (_dispatchTempDir = CreateDirIfNotExist(Path.Combine(ApplicationDataTempDir, "DispatchTemp")));
            }
        }

        public string ReportTempDir
        {
            get
            {
                return _reportTempDir ?? (_reportTempDir = CreateDirIfNotExist(Path.Combine(ApplicationDataTempDir, "ReportTemp")));
            }
        }

        public string OpenedDocumentTempDir
        {
            get
            {
                // Unlike the other scratch folders, this one sits directly under the per-user
                // folder rather than under Temp.
                return _openedDocumentTempDir ?? (_openedDocumentTempDir = CreateDirIfNotExist(Path.Combine(ApplicationDataDir, "OpenedDocumentTemp")));
            }
        }

        public string RangeCheckerTempDir
        {
            get
            {
                return _rangeCheckerTempDir ?? (_rangeCheckerTempDir = CreateDirIfNotExist(Path.Combine(ApplicationDataTempDir, "RangeCheckerTemp")));
            }
        }

        public string AutoRecoveryTempDir
        {
            get
            {
                return _autoRecoveryTempDir ?? (_autoRecoveryTempDir = CreateDirIfNotExist(Path.Combine(ApplicationDataTempDir, "AutoRecoveryTemp")));
            }
        }

        public string CompiledScriptsTempDir
        {
            get
            {
                return _compiledScriptsTempDir ?? (_compiledScriptsTempDir = CreateDirIfNotExist(Path.Combine(ApplicationDataTempDir, "CompiledScriptsTemp")));
            }
        }

        public string RecordedScriptsTempDir
        {
            get
            {
                return _recordedScriptsTempDir ?? (_recordedScriptsTempDir = CreateDirIfNotExist(Path.Combine(ApplicationDataTempDir, "RecordedScriptsTemp")));
            }
        }

        public string AutoRecoveryFilePath
        {
            get
            {
                // The name is fixed from the document's name on first read and reused afterwards,
                // even if the document is renamed, until the setter assigns another.
                // MainVM.Singleton.DocVM must exist on that first read.
                if (_autoRecoveryFileName == null)
                    _autoRecoveryFileName = GetAutoRecoveryFileName(MainVM.Singleton.DocVM.Name);
                // The folder is combined on every read, so only the file name is cached.
                return Path.Combine(AutoRecoveryTempDir, _autoRecoveryFileName);
            }
        }

        public string AutoRecoveryFileName
        {
            get { return _autoRecoveryFileName; }
            set { _autoRecoveryFileName = value; }
        }

        public string AutoRecoveryBackupFilePath
        {
            get
            {
                // The instance GUID keeps backups from instances with different GUIDs apart.
                // nameof yields the literal text "pdf", giving "backup_b_<guid>.pdf".
                return Path.Combine(AutoRecoveryTempDir, "backup_b_" + AppInfo.InstanceGuidShort + "." + 
                    nameof(SafePLCBase.Core.Utilities.DocumentFileExtension.pdf));
            }
        }

        public string DefaultUserGroupsDir
        {
            get
            {
                return _defaultUserGroupsDir ?? (_defaultUserGroupsDir = CreateDirIfNotExist(Path.Combine(ApplicationDataDir, "UserGroups")));
            }
        }

        /// <summary>
        /// Folder of the example groups copied from the program folder on first start.
        /// </summary>
        public string DefaultExampleGroupsDir
        {
            get
            {
                return _defaultExampleGroupsDir ?? (_defaultExampleGroupsDir = CreateDirIfNotExist(Path.Combine(ApplicationDataDir, "ExampleGroups")));
            }
        }

        /// <summary>
        /// Temporary folder where an imported group archive is unpacked and checked.
        /// </summary>
        public string GroupImportTempDir
        {
            get
            {
                return _groupImportTempDir ?? (_groupImportTempDir = CreateDirIfNotExist(Path.Combine(ApplicationDataTempDir, "GroupImport")));
            }
        }

        public string DefaultUserComplexProfilesDir
        {
            get
            {
                return _defaultUserComplexProfilesDir ?? (_defaultUserComplexProfilesDir = CreateDirIfNotExist(Path.Combine(ApplicationDataDir, "UserComplexProfiles")));
            }
        }

        public string DefaultLibraryFullPathDir
        {
            get
            {
                if (_defaultLibraryFullPathDir == null)
                {
                    string mid;

                    // The configured path is relative and is resolved against the program folder
                    // below.
                    mid = PropertiesProvider.LibraryDefaultRelativePath;

                    _defaultLibraryFullPathDir = Path.Combine(ExecutingDir, mid);
                    // When the default library archive exists in that folder, the cached value
                    // points at the archive file instead. Callers may therefore receive either a
                    // directory or a file path.
                    if (File.Exists(Path.Combine(_defaultLibraryFullPathDir, Constants.LibraryZipDefaultName)))
                        _defaultLibraryFullPathDir = Path.Combine(_defaultLibraryFullPathDir, Constants.LibraryZipDefaultName);
                }
                return _defaultLibraryFullPathDir;
            }
        }

        #endregion

        /// <summary>
        /// Worked example: "Plan" becomes "Plan_r_&lt;guid&gt;.pdf". A name that already contains
        /// "_r_", such as a reopened recovery file "Plan_r_x", gets no second suffix and becomes
        /// "Plan_r_x.pdf". A null name gives "_r_&lt;guid&gt;.pdf", because string.Format renders
        /// null as empty.
        /// </summary>
        public string GetAutoRecoveryFileName(string baseName)
        {
            const string s = "_r_";
            string shortGuid = string.Format("{0}{1}", s, AppInfo.InstanceGuidShort);
            if (baseName != null && baseName.Contains(s))
                shortGuid = "";
            return string.Format("{0}{1}.{2}", baseName, shortGuid, nameof(SafePLCBase.Core.Utilities.DocumentFileExtension.pdf));
        }

        /// <summary>
        /// Returns the path it was given, unchanged, so callers can create and use a folder in one
        /// expression. An invalid path throws from the DirectoryInfo constructor, before the try
        /// block.
        /// </summary>
        public static string CreateDirIfNotExist(string path)
        {
            var di = new DirectoryInfo(path);
            try
            {
                if (!di.Exists)
                    di.Create();
            }
            catch (IOException)
            {
                // Dir already exists
            }
            return path;
        }
    }
}
