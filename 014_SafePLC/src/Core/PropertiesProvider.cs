/*
 * Gives the rest of the application one static facade over stored settings. Most properties read
 * and write members of AppInfo.SettingFile or AppInfo.PathSettings directly, a few return fixed
 * values, and SaveSettings is what calls Save on the setting file. The three library path setters
 * store null to mean the default and reload library objects through a view model only when the
 * stored value actually changed. DeviceId and DeviceConfigId instead read a dynamic property from
 * the single real master device of the current document, answering "N/A" otherwise.
 */
using System.Linq;
using SafePLC.Core.Utilities;

namespace SafePLC.Core
{
	public static class PropertiesProvider
	{
		/// <summary>
		/// Hands persistence to AppInfo.SettingFile.Save; none of the setters in this class call it
		/// themselves, so changes made through them reach Save only when this method is called.
		/// </summary>
		public static void SaveSettings()
		{
			AppInfo.SettingFile.Save();
		}

		#region Canvas

		/// <summary>
		/// Fixed at 60 and not read from settings, so it always equals CanvasDefaultSquareSize.
		/// </summary>
		public static double CanvasCurrentSquareSize
		{
			get { return 60; }
		}
		public static double CanvasDefaultSquareSize
		{
			get { return 60; }
		}

		/// <summary>
		/// Passes straight through to MainSettings.CurrentGridMult with no range check, so any
		/// double, including zero or a negative value, is stored as given.
		/// </summary>
		public static double CanvasCurrentGridMultiplier
		{
			get { return AppInfo.SettingFile.MainSettings.CurrentGridMult; }
			set { AppInfo.SettingFile.MainSettings.CurrentGridMult = value; }
		}

		public static double CanvasMargin
		{
			get { return AppInfo.SettingFile.CanvasSettings.CanvasMargin; }
			set { AppInfo.SettingFile.CanvasSettings.CanvasMargin = value; }
		}

		#endregion

		#region UserSettings

		public static bool SaveCompilationOutputToLogFile
		{
			get { return AppInfo.SettingFile.UserSettings.SaveCompilationOutputToLogFile; }
			set { AppInfo.SettingFile.UserSettings.SaveCompilationOutputToLogFile = value; }
		}

		public static bool CheckForUpdates
		{
			get { return AppInfo.SettingFile.UserSettings.CheckForUpdates; }
			set { AppInfo.SettingFile.UserSettings.CheckForUpdates = value; }
		}

		public static int CurrentUpdateVersion
		{
			get { return AppInfo.SettingFile.UserSettings.CurrentUpdateVersion; }
			set { AppInfo.SettingFile.UserSettings.CurrentUpdateVersion = value; }
		}

		public static string ProxyServerAddress
		{
			get { return AppInfo.SettingFile.UserSettings.ProxyServerAddress; }
			set { AppInfo.SettingFile.UserSettings.ProxyServerAddress = value; }
		}

		public static string ProxyServerPort
		{
			get { return AppInfo.SettingFile.UserSettings.ProxyServerPort; }
			set { AppInfo.SettingFile.UserSettings.ProxyServerPort = value; }
		}

		public static string ProxyUsername
		{
			get { return AppInfo.SettingFile.UserSettings.ProxyUsername; }
			set { AppInfo.SettingFile.UserSettings.ProxyUsername = value; }
		}

		public static string ProxyPasswordNew
		{
			get { return AppInfo.SettingFile.UserSettings.ProxyPassword; }
			set { AppInfo.SettingFile.UserSettings.ProxyPassword = value; }
		}

		/// <summary>
		/// Held only in this static field and starting as an empty string; unlike ProxyPasswordNew
		/// it is not a member of UserSettings, so SaveSettings does not store it and it is empty
		/// again whenever the process starts.
		/// </summary>
		private static string _oldProxyPassword = "";
		public static string ProxyPasswordOld
		{
			get { return _oldProxyPassword; }
			set { _oldProxyPassword = value; }
		}

		public static string UpdateAddress
		{
			get { return AppInfo.SettingFile.UserSettings.UpdateAddress; }
			set { AppInfo.SettingFile.UserSettings.UpdateAddress = value; }
		}

		public static bool SaveConfigurationToBinaryFiles
		{
			get { return AppInfo.SettingFile.UserSettings.SaveConfigurationToBinaryFiles; }
			set { AppInfo.SettingFile.UserSettings.SaveConfigurationToBinaryFiles = value; }
		}

		public static string DefaultPathUserGroups
		{
			get { return AppInfo.Paths.DefaultUserGroupsDir; }
		}

		/// <summary>
		/// Returns the user-chosen folder when one is stored and falls back to
		/// DefaultPathUserGroups when the stored value is null or empty.
		/// </summary>
		public static string PathUserGroups
		{
			get
			{
				string userDefinedPath = AppInfo.PathSettings.UserGroupsPath;
				if (!string.IsNullOrEmpty(userDefinedPath)) return userDefinedPath;

				return DefaultPathUserGroups;
			}
			set
			{
				// changedPath stays false unless the stored value really differs, so setting the
				// same path twice triggers no library reload.
				bool changedPath = false;
				// An empty value or the default path is stored as null, so the getter keeps
				// following DefaultPathUserGroups; for example, setting the default while the
				// stored value is already null changes nothing and reloads nothing.
				if (string.IsNullOrEmpty(value) || (value == DefaultPathUserGroups))
				{
					// The user resets the path to default
					if (AppInfo.PathSettings.UserGroupsPath != null)
					{
						AppInfo.PathSettings.UserGroupsPath = null;
						changedPath = true;
					}
				}
				else
				{
					if (AppInfo.PathSettings.UserGroupsPath != value)
					{
						AppInfo.PathSettings.UserGroupsPath = value;
						changedPath = true;
					}
				}

				// On a real change, LibraryStoredGroup objects are reloaded and the library view
				// refreshed; MainVM is reached through a freshly created ViewModelLocator, and the
				// reload is skipped when MainVM or its LibraryVM is null.
				if (changedPath)
				{
					var mainVM = new MVVM.ViewModel.ViewModelLocator().MainVM;
					if (mainVM != null)
					{
						if (mainVM.LibraryVM != null)
						{
							mainVM.LibraryVM.ReloadUserStoredObjects(typeof(MVVM.Model.LibraryStoredGroup));
							mainVM.DocVM.UpdateLibraryView();
						}
					}
				}
			}
		}

        public static string DefaultPathExampleGroups
        {
            get { return AppInfo.Paths.DefaultExampleGroupsDir; }
        }

        /// <summary>
        /// Same null-means-default scheme as PathUserGroups, over ExampleGroupsPath and
        /// DefaultExampleGroupsDir; a change reloads LibraryStoredGroup objects, the same type the
        /// user groups path reloads.
        /// </summary>
        public static string PathExampleGroups
        {
            get
            {
                string userDefinedPath = AppInfo.PathSettings.ExampleGroupsPath;
                if (!string.IsNullOrEmpty(userDefinedPath)) return userDefinedPath;

                return DefaultPathExampleGroups;
            }
            set
            {
                bool changedPath = false;
                if (string.IsNullOrEmpty(value) || (value == DefaultPathExampleGroups))
                {
                    // The user resets the path to default
                    if (AppInfo.PathSettings.ExampleGroupsPath != null)
                    {
                        AppInfo.PathSettings.ExampleGroupsPath = null;
                        changedPath = true;
                    }
                }
                else
                {
                    if (AppInfo.PathSettings.ExampleGroupsPath != value)
                    {
                        AppInfo.PathSettings.ExampleGroupsPath = value;
                        changedPath = true;
                    }
                }

                if (changedPath)
                {
                    var mainVM = new MVVM.ViewModel.ViewModelLocator().MainVM;
                    if (mainVM != null)
                    {
                        if (mainVM.LibraryVM != null)
                        {
                            mainVM.LibraryVM.ReloadUserStoredObjects(typeof(MVVM.Model.LibraryStoredGroup));
                            mainVM.DocVM.UpdateLibraryView();
                        }
                    }
                }
            }
        }

		public static string DefaultPathUserComplexProfiles
		{
			get { return AppInfo.Paths.DefaultUserComplexProfilesDir; }
		}

		/// <summary>
		/// Same null-means-default scheme as PathUserGroups, over UserComplexProfilesPath.
		/// </summary>
		public static string PathUserComplexProfiles
		{
			get
			{
				string userDefinedPath = AppInfo.PathSettings.UserComplexProfilesPath;
				if (!string.IsNullOrEmpty(userDefinedPath)) return userDefinedPath;

				return DefaultPathUserComplexProfiles;
			}
			set
			{
				bool changedPath = false;
				if (string.IsNullOrEmpty(value) || (value == DefaultPathUserComplexProfiles))
				{
					// The user resets the path to default
					if (AppInfo.PathSettings.UserComplexProfilesPath != null)
					{
						AppInfo.PathSettings.UserComplexProfilesPath = null;
						changedPath = true;
					}
				}
				else
				{
					if (AppInfo.PathSettings.UserComplexProfilesPath != value)
					{
						AppInfo.PathSettings.UserComplexProfilesPath = value;
						changedPath = true;
					}
				}

				if (changedPath)
				{
					var mainVM = new MVVM.ViewModel.ViewModelLocator().MainVM;
					if (mainVM != null)
					{
						if (mainVM.LibraryVM != null)
						{
							// The profiles folder changed, so LibraryStoredProfile objects are
							// reloaded rather than groups.
							mainVM.LibraryVM.ReloadUserStoredObjects(typeof (MVVM.Model.LibraryStoredProfile));
							mainVM.DocVM.UpdateLibraryView();
						}
					}
				}
			}
		}

		/// <summary>
		/// The getter falls back to DefaultLibraryFullPathDir on null or empty, but the setter
		/// stores whatever it is given, without the default-to-null step or any library reload used
		/// by the path properties above.
		/// </summary>
		public static string LibraryNewDocumentFullPath
		{
			get
			{
				string userDefinedPath = AppInfo.PathSettings.LibraryNewDocumentFullPath;
				if (!string.IsNullOrEmpty(userDefinedPath)) return userDefinedPath;

				return AppInfo.Paths.DefaultLibraryFullPathDir;
			}
			set { AppInfo.PathSettings.LibraryNewDocumentFullPath = value; }
		}

        /// <summary>
        /// Fixed relative name, not read from settings.
        /// </summary>
        public static string LibraryDefaultRelativePath
        {
            get
            {
                return "Library";
            }
        }

		public static SafePLCBase.Core.Utilities.SaveDocumentSetting SaveDocumentSetting
		{
			get { return AppInfo.SettingFile.MainSettings.SaveDocumentSetting; }
			set { AppInfo.SettingFile.MainSettings.SaveDocumentSetting = value; }
		}

		public static string DeviceGroupSetting
		{
			get { return AppInfo.SettingFile.MainSettings.DeviceGroupSetting; }
			set { AppInfo.SettingFile.MainSettings.DeviceGroupSetting = value; }
		}

		/// <summary>
		/// Returns "N/A" when there is no real master or more than one; for example, two real
		/// masters give "N/A" even if both carry an id. Otherwise it takes the single master and
		/// returns its IDP_Device_Id as an invariant string, or "N/A" if that property is absent or
		/// null.
		/// </summary>
		public static string DeviceId
		{
            get
            {
                var mainVM = SafePlcApi.Current.MainVM;
                if (!mainVM.IsAnyRealMaster() || mainVM.DocVM.LogicalTreeVM.RealMasterDevicesVM.Count() > 1)
                {
                    return "N/A";
                }

                var masterDevice = mainVM.DocVM.LogicalTreeVM.RealMasterDevicesVM.FirstOrDefault();
                if (masterDevice == null) return "N/A";
                // HasDynamicProperty is checked first so the indexer is read only for a property
                // the device has.
                if (masterDevice.HasDynamicProperty("IDP_Device_Id") && masterDevice["IDP_Device_Id"] != null)
                {
                    return masterDevice["IDP_Device_Id"].ToStringInvariant();
                }

                return "N/A";
            }
		}

        /// <summary>
        /// Same single-master rule as DeviceId, reading IDP_DeviceConfigId instead.
        /// </summary>
        public static string DeviceConfigId
        {
            get
            {
                var mainVM = SafePlcApi.Current.MainVM;
                if (!mainVM.IsAnyRealMaster() || mainVM.DocVM.LogicalTreeVM.RealMasterDevicesVM.Count() > 1)
                {
                    return "N/A";
                }

                var masterDevice = mainVM.DocVM.LogicalTreeVM.RealMasterDevicesVM.FirstOrDefault();
                if (masterDevice == null) return "N/A";

                if (masterDevice.HasDynamicProperty("IDP_DeviceConfigId") && masterDevice["IDP_DeviceConfigId"] != null)
                {
                    return masterDevice["IDP_DeviceConfigId"].ToStringInvariant();
                }

                return "N/A";
            }
        }

        public static string LibraryInfoPath
        {
            get
            {
                return "library_info.xml";
            }
        }

		/// <summary>
		/// Read-only here; this class offers no way to change the limit.
		/// </summary>
		public static int MaxNumberOfRecentFiles
		{
			get { return AppInfo.SettingFile.RecentFilesSettings.MaxNumberOfFiles; }
		}

		public static int AutoRecoveryInterval
		{
			get { return AppInfo.SettingFile.UserSettings.AutoRecoveryInterval; }
			// Stores the value, then passes it to MainVM.Singleton.ChangeAutoRecoveryInterval;
			// there is no range check, so zero or negative values reach both.
			set
			{
				AppInfo.SettingFile.UserSettings.AutoRecoveryInterval = value;
				MVVM.ViewModel.MainVM.Singleton.ChangeAutoRecoveryInterval(value);
			}
		}

		public static bool IsAutoRecovery
		{
			get { return AppInfo.SettingFile.UserSettings.IsAutoRecovery; }
			set { AppInfo.SettingFile.UserSettings.IsAutoRecovery = value; }
		}

		/// <summary>
		/// Reads and writes the same UserSettings.IsAutoRecovery field as IsAutoRecovery, so a
		/// change through either property is seen by both.
		/// </summary>
		public static bool IsAutoRecoveryEnabled
		{
			get { return AppInfo.SettingFile.UserSettings.IsAutoRecovery; }
			set { AppInfo.SettingFile.UserSettings.IsAutoRecovery = value; }
		}

		public static bool IsAutoscrollInMessageWindow
		{
			get { return AppInfo.SettingFile.UserSettings.IsAutoscrollInMesssageWindow; }
			set { AppInfo.SettingFile.UserSettings.IsAutoscrollInMesssageWindow = value; }
		}

		public static MessageWindowOutputType MessageWindowOutputType
		{
			get { return AppInfo.SettingFile.UserSettings.MessageWindowOutputType; }
			set { AppInfo.SettingFile.UserSettings.MessageWindowOutputType = value; }
		}

        /// <summary>
        /// Each diagnosis visibility flag below is a plain pass-through to the UserSettings member
        /// of the same name.
        /// </summary>
        public static bool diagnosisProzessabbildVisible
        {
            get { return AppInfo.SettingFile.UserSettings.diagnosisProzessabbildVisible; }
            set { AppInfo.SettingFile.UserSettings.diagnosisProzessabbildVisible = value; }
        }
        public static bool diagnosisFunktionsbausteinVisible
        {
            get { return AppInfo.SettingFile.UserSettings.diagnosisFunktionsbausteinVisible; }
            set { AppInfo.SettingFile.UserSettings.diagnosisFunktionsbausteinVisible = value; }
        }
        public static bool diagnosisSysteminfoVisible
        {
            get { return AppInfo.SettingFile.UserSettings.diagnosisSysteminfoVisible; }
            set { AppInfo.SettingFile.UserSettings.diagnosisSysteminfoVisible = value; }
        }
        public static bool diagnosisSDDCInfoVisible
        {
            get { return AppInfo.SettingFile.UserSettings.diagnosisSDDCInfoVisible; }
            set { AppInfo.SettingFile.UserSettings.diagnosisSDDCInfoVisible = value; }
        }
        public static bool diagnosisAlarmstummschaltungVisible
        {
            get { return AppInfo.SettingFile.UserSettings.diagnosisAlarmstummschaltungVisible; }
            set { AppInfo.SettingFile.UserSettings.diagnosisAlarmstummschaltungVisible = value; }
        }
        public static bool diagnosisBlinkendesGerätVisible
        {
            get { return AppInfo.SettingFile.UserSettings.diagnosisBlinkendesGerätVisible; }
            set { AppInfo.SettingFile.UserSettings.diagnosisBlinkendesGerätVisible = value; }
        }
        public static bool diagnosisGeberpositionVisible
        {
            get { return AppInfo.SettingFile.UserSettings.diagnosisGeberpositionVisible; }
            set { AppInfo.SettingFile.UserSettings.diagnosisGeberpositionVisible = value; }
        }
        public static bool diagnosisSMMCInfoVisible
        {
            get { return AppInfo.SettingFile.UserSettings.diagnosisSMMCInfoVisible; }
            set { AppInfo.SettingFile.UserSettings.diagnosisSMMCInfoVisible = value; }
        }
        public static bool diagnosisNetzwerkStatusInfoVisible
        {
            get { return AppInfo.SettingFile.UserSettings.diagnosisNetzwerkStatusInfoVisible; }
            set { AppInfo.SettingFile.UserSettings.diagnosisNetzwerkStatusInfoVisible = value; }
        }
        public static bool diagnosisGeberschnittstelleVisible
        {
            get { return AppInfo.SettingFile.UserSettings.diagnosisGeberschnittstelleVisible; }
            set { AppInfo.SettingFile.UserSettings.diagnosisGeberschnittstelleVisible = value; }
        }
        public static bool diagnosisLogBookVisible
        {
            get { return AppInfo.SettingFile.UserSettings.diagnosisLogBookVisible; }
            set { AppInfo.SettingFile.UserSettings.diagnosisLogBookVisible = value; }
        }

		/// <summary>
		/// Kept in settings as a string. A null or empty stored value is first replaced with the
		/// text of ReportFileType.Pdf, so even reading this property can change the settings
		/// object. The string is then parsed back with Utils.StringToEnum, giving Pdf on a first
		/// read.
		/// </summary>
		internal static AlneZo.SharedEnums.ReportFileType ReportFileType
		{
			get
			{
				if (string.IsNullOrEmpty(AppInfo.SettingFile.UserSettings.ReportFileType))
				{
					AppInfo.SettingFile.UserSettings.ReportFileType = AlneZo.SharedEnums.ReportFileType.Pdf.ToStringInvariant();
				}

				return Utilities.Utils.StringToEnum<AlneZo.SharedEnums.ReportFileType>(AppInfo.SettingFile.UserSettings.ReportFileType);
			}
			// Writes the enum's ToStringInvariant text, the same form the getter parses back.
			set { AppInfo.SettingFile.UserSettings.ReportFileType = value.ToStringInvariant(); }
		}

        internal static string DiRibbonXmlPath
        {
            get
            {
                return "dev_int_ribbon.xml";
            }
        }

		#endregion

		/// <summary>
		/// Gets path of complex profiles
		/// </summary>
		public static string ProfilesLibraryPath
		{
			// Reads ProfilesLibraryPath, a setting separate from UserComplexProfilesPath, and
			// falls back to DefaultPathUserComplexProfiles; a path set through
			// PathUserComplexProfiles is therefore not returned here.
			get
			{
				string retPath = AppInfo.PathSettings.ProfilesLibraryPath;
				return !string.IsNullOrEmpty(retPath) ? retPath : DefaultPathUserComplexProfiles;
			}
		}

		/// <summary>
		/// Shows if the Delete dialog should appear at deletion action.
		/// </summary>
		public static bool ShowDeleteDialog
		{
			// Plain pass-through to UserSettings.ShowDeleteDialog.
			get
			{
				return AppInfo.SettingFile.UserSettings.ShowDeleteDialog;
			}
			set
			{
				AppInfo.SettingFile.UserSettings.ShowDeleteDialog = value;
			}
		}
	}
}
