namespace SafePLC.Core
{
	using SafePLC.Core.Utilities;
	using SafePLC.MVVM.Model;
	using SafePLC.MVVM.ViewModel;
	using SafePLCBase.Core.Utilities;
	using System;
	using System.Linq;

	/// <summary>
	/// The class represents provider of setting contained in the setting file.
	/// </summary>
	public static class PropertiesProvider
	{
		#region Global methods

		/// <summary>
		/// Saves settings from AppInfo.SettingFile to hard drive.
		/// </summary>
		public static void SaveSettings()
		{
			// Everything set through this class stays in memory until this call writes the setting
			// file to disk.
			AppInfo.SettingFile.Save();
		}

		#endregion // Global methods

		#region Canvas

		/// <summary>
		/// Gets the square size of the canvas.
		/// </summary>
		public static double CanvasCurrentSquareSize
		{
			// Always 60, whatever the setting file holds; the grid multiplier is the only stored
			// canvas scale.
			get { return 60; }
		}

		/// <summary>
		/// Gets the default Square size.
		/// </summary>
		public static double CanvasDefaultSquareSize
		{
			get { return 60; }
		}

		/// <summary>
		/// Gets or sets the current multiplier of the grid size.
		/// </summary>
		public static double CanvasCurrentGridMultiplier
		{
			// Reads and writes go straight through to the setting file's main section; nothing is
			// saved until SaveSettings runs.
			get { return AppInfo.SettingFile.MainSettings.CurrentGridMult; }
			set { AppInfo.SettingFile.MainSettings.CurrentGridMult = value; }
		}

		/// <summary>
		/// Gets or sets the margin between canvas and the scroll viewer.
		/// </summary>
		public static double CanvasMargin
		{
			get { return AppInfo.SettingFile.CanvasSettings.CanvasMargin; }
			set { AppInfo.SettingFile.CanvasSettings.CanvasMargin = value; }
		}

		#endregion // Canvas

		#region OptionsDialog

		/// <summary>
		/// Gets or sets the val which determines if the setting for saving compilation report to the hard drive is set.
		/// </summary>
		public static bool SaveCompilationOutputToLogFile
		{
			get
			{
				return AppInfo.SettingFile.UserSettings.SaveCompilationOutputToLogFile;
			}
			set
			{
				AppInfo.SettingFile.UserSettings.SaveCompilationOutputToLogFile = value;
			}
		}

		/// <summary>
		/// Gets or sets the val which determines if the setting for saving configuration to binary files is set.
		/// </summary>
		public static bool SaveConfigurationToBinaryFiles
		{
			get
			{
				return AppInfo.SettingFile.UserSettings.SaveConfigurationToBinaryFiles;
			}
			set
			{
				AppInfo.SettingFile.UserSettings.SaveConfigurationToBinaryFiles = value;
			}
		}

		#endregion // OptionsDialog

		#region Paths

		/// <summary>
		/// Gets the path for user groups. (read-only)
		/// </summary>
		public static string DefaultPathUserGroups
		{
			get { return AppInfo.Paths.DefaultUserGroupsDir; }
		}

		/// <summary>
		/// Gets or sets the path for user groups. (in option dialog)
		/// </summary>
		public static string PathUserGroups
		{
			get
			{
				string pathUserGroups = AppInfo.PathSettings.UserGroupsPath;
				if (!string.IsNullOrEmpty(pathUserGroups))
					return pathUserGroups;

				return DefaultPathUserGroups;
			}
			set
			{
				bool isPathChanged = false;

				// A null, empty or default-equal path is stored as null, so the setting file never
				// holds a copy of the default. A later change to the default then reaches every
				// user who had not picked a folder.
				if (string.IsNullOrEmpty(value) || value == DefaultPathUserGroups)
				{
					if (AppInfo.PathSettings.UserGroupsPath != null)
					{
						AppInfo.PathSettings.UserGroupsPath = null;
						// Only a real change of the stored value sets the flag, so setting the
						// same path twice does not reload the library.
						isPathChanged = true;
					}
				}
				else if (AppInfo.PathSettings.UserGroupsPath != value)
				{
					AppInfo.PathSettings.UserGroupsPath = value;
					isPathChanged = true;
				}

				if (isPathChanged)
				{
					// The library reloads only when a main view model with a library view model
					// exists. During startup the value is just stored.
					var mainVM = (new ViewModelLocator()).MainVM;
					if (mainVM != null && mainVM.LibraryVM != null)
					{
						// Reload the user groups from this folder
						mainVM.LibraryVM.ReloadUserStoredObjects(typeof(LibraryStoredGroup));
						// This runs after the reload so the library view shows the newly loaded
						// groups and not the old ones.
						mainVM.DocVM.UpdateLibraryView();
					}
				}
			}
		}

		/// <summary>
		/// Gets the path for the Complex Profiles. (read-only)
		/// </summary>
		public static string DefaultPathUserComplexProfiles
		{
			get { return AppInfo.Paths.DefaultUserComplexProfilesDir; }
		}

		/// <summary>
		/// Gets or sets the path for Complex Profiles. (in options dialog)
		/// </summary>
		public static string PathUserComplexProfiles
		{
			get
			{
				string pathUserComplexProfiles = AppInfo.PathSettings.UserComplexProfilesPath;
				if (!string.IsNullOrEmpty(pathUserComplexProfiles))
					return pathUserComplexProfiles;

				return DefaultPathUserComplexProfiles;
			}
			set
			{
				bool isPathChanged = false;

				// Same rule as for user groups: null, empty or default-equal values are all stored
				// as null.
				if (string.IsNullOrEmpty(value) || value == DefaultPathUserComplexProfiles)
				{
					if (AppInfo.PathSettings.UserComplexProfilesPath != null)
					{
						AppInfo.PathSettings.UserComplexProfilesPath = null;
						isPathChanged = true;
					}
				}
				else if (AppInfo.PathSettings.UserComplexProfilesPath != value)
				{
					AppInfo.PathSettings.UserComplexProfilesPath = value;
					isPathChanged = true;
				}

				if (isPathChanged)
				{
					var mainVM = (new ViewModelLocator()).MainVM;
					if (mainVM != null && mainVM.LibraryVM != null)
					{
						// Reload the complex profiles from this folder
						mainVM.LibraryVM.ReloadUserStoredObjects(typeof(LibraryStoredProfile));
						// This refreshes the view after the complex profiles have been reloaded
						// from the new folder.
						mainVM.DocVM.UpdateLibraryView();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the path where the Library is stored.
		/// </summary>
		public static string LibraryNewDocumentFullPath
		{
			get
			{
				string libraryFullPath = AppInfo.PathSettings.LibraryNewDocumentFullPath;
				if (!string.IsNullOrEmpty(libraryFullPath))
					return libraryFullPath;

				// An empty or missing stored path falls back to the default library directory.
				// Unlike the user paths, the setter stores any value as given.
				return AppInfo.Paths.DefaultLibraryFullPathDir;
			}
			set
			{
				AppInfo.PathSettings.LibraryNewDocumentFullPath = value;
			}
		}

		/// <summary>
		/// Gets the relative path where the Library is stored.
		/// </summary>
		public static string LibraryDefaultRelativePath
		{
			get { return "Library"; }
		}

		/// <summary>
		/// Gets or sets the setting object for saving the new document
		/// </summary>
		public static SaveDocumentSetting SaveDocumentSetting
		{
			get { return AppInfo.SettingFile.MainSettings.SaveDocumentSetting; }
			set { AppInfo.SettingFile.MainSettings.SaveDocumentSetting = value; }
		}

		#endregion // Paths

		#region Property Range Checker

		/// <summary>
		/// Gets or sets the device group (look in AppInfo.SettingFile)
		/// </summary>
		public static string DeviceGroupSetting
		{
			get { return AppInfo.SettingFile.MainSettings.DeviceGroupSetting; }
			set { AppInfo.SettingFile.MainSettings.DeviceGroupSetting = value; }
		}

		/// <summary>
		/// Returns the device ID of the only master in the current configuration or N/A if such does not exist.
		/// If the document contains more than one master it returns N/A too.
		/// </summary>
		public static string DeviceId
		{
			get
			{
				// Check for Master.
				if (!SafePlcApi.Current.MainVM.IsAnyRealMaster() || SafePlcApi.Current.MainVM.DocVM.LogicalTreeVM.RealMasterDevicesVM.Count() > 1)
					return "N/A";

				var realMaster = SafePlcApi.Current.MainVM.DocVM.LogicalTreeVM.RealMasterDevicesVM.FirstOrDefault();
				// This repeats the count check as a guard, in case the list is empty even though
				// IsAnyRealMaster returned true.
				if (realMaster == null)
					return "N/A";

				// The property has to exist and hold a non-null value. Otherwise indexing could
				// fail or give a null that cannot be turned into a string.
				if (realMaster.HasDynamicProperty("IDP_Device_Id") && realMaster["IDP_Device_Id"] != null)
					return realMaster["IDP_Device_Id"].ToStringInvariant();

				return "N/A";
			}
		}

		/// <summary>
		/// Returns the config ID of the only master in the current configuration or N/A if such does not exist.
		/// If the document contains more than one master it returns N/A too.
		/// </summary>
		public static string DeviceConfigId
		{
			get
			{
				// Check for Master.
				if (!SafePlcApi.Current.MainVM.IsAnyRealMaster() || SafePlcApi.Current.MainVM.DocVM.LogicalTreeVM.RealMasterDevicesVM.Count() > 1)
					return "N/A";

				var realMaster = SafePlcApi.Current.MainVM.DocVM.LogicalTreeVM.RealMasterDevicesVM.FirstOrDefault();
				if (realMaster == null)
					return "N/A";

				if (realMaster.HasDynamicProperty("IDP_DeviceConfigId") && realMaster["IDP_DeviceConfigId"] != null)
					return realMaster["IDP_DeviceConfigId"].ToStringInvariant();

				return "N/A";
			}
		}

		#endregion // Property Range Checker

		#region Library

		/// <summary>
		/// Gets the file name of the library info
		/// </summary>
		public static string LibraryInfoPath
		{
			get { return "library_info.xml"; }
		}

		#endregion // Library

		#region Auto Recovery

		/// <summary>
		/// Gets the maximal number of the recent files that can be stored in AppInfo.SettingFile.
		/// </summary>
		public static int MaxNumberOfRecentFiles
		{
			get
			{
				return AppInfo.SettingFile.RecentFilesSettings.MaxNumberOfFiles;
			}
		}

		/// <summary>
		/// Gets or sets the time interval of the auto saving action
		/// </summary>
		public static int AutoRecoveryInterval
		{
			get
			{
				return AppInfo.SettingFile.UserSettings.AutoRecoveryInterval;
			}
			set
			{
				AppInfo.SettingFile.UserSettings.AutoRecoveryInterval = value;
				// The running timer is changed at once as well as the stored value, so the new
				// interval applies without a restart.
				MainVM.Singleton.ChangeAutoRecoveryInterval(value);
			}
		}

		/// <summary>
		/// Gets or sets the setting for enable/disable the auto recovery
		/// </summary>
		public static bool IsAutoRecovery
		{
			get { return AppInfo.SettingFile.UserSettings.IsAutoRecovery; }
			set { AppInfo.SettingFile.UserSettings.IsAutoRecovery = value; }
		}

		/// <summary>
		/// Gets or sets if the autorecovery is enabled
		/// </summary>
		public static bool IsAutoRecoveryEnabled
		{
			// This reads and writes the same stored flag as IsAutoRecovery; the two properties are
			// interchangeable.
			get { return AppInfo.SettingFile.UserSettings.IsAutoRecovery; }
			set
			{
				AppInfo.SettingFile.UserSettings.IsAutoRecovery = value;
			}
		}

		/// <summary>
		/// Gets or sets the value which determinates if the message window has autoscroll active
		/// </summary>
		public static bool IsAutoscrollInMessageWindow
		{
			get { return AppInfo.SettingFile.UserSettings.IsAutoscrollInMesssageWindow; }
			set { AppInfo.SettingFile.UserSettings.IsAutoscrollInMesssageWindow = value; }
		}

		/// <summary>
		/// Gets and sets the setting for output type of validation results in Message Window.
		/// </summary>
		public static MessageWindowOutputType MessageWindowOutputType
		{
			get { return AppInfo.SettingFile.UserSettings.MessageWindowOutputType; }
			set { AppInfo.SettingFile.UserSettings.MessageWindowOutputType = value; }
		}

		#endregion // Auto Recovery

		#region Debugger

		/// <summary>
		/// Gets or sets a configuration setting of report file type.
		/// </summary>
		internal static AlneZo.SharedEnums.ReportFileType ReportFileType
		{
			get
			{
				// default value is CRD
				if (string.IsNullOrEmpty(AppInfo.SettingFile.UserSettings.ReportFileType))
					AppInfo.SettingFile.UserSettings.ReportFileType = (AlneZo.SharedEnums.ReportFileType.CRD).ToStringInvariant();

				return Utils.StringToEnum<AlneZo.SharedEnums.ReportFileType>(AppInfo.SettingFile.UserSettings.ReportFileType);
			}
			set
			{
				// The enum is stored by its invariant name, which the getter parses back with
				// StringToEnum.
				AppInfo.SettingFile.UserSettings.ReportFileType = value.ToStringInvariant();
			}
		}

		#endregion // Debugger

		#region Ribbon

		/// <summary>
		/// Gets the file name of device integration ribbon xml
		/// </summary>
		internal static string DiRibbonXmlPath
		{
			get { return "dev_int_ribbon.xml"; }
		}

		#endregion // Ribbon

		#region Profile manager

		/// <summary>
		/// Gets path of complex profiles
		/// </summary>
		public static string ProfilesLibraryPath
		{
			get
			{
                string retPath = AppInfo.PathSettings.ProfilesLibraryPath;
                // An empty stored value falls back to the user complex profiles default directory.
                return !string.IsNullOrEmpty(retPath) ? retPath : DefaultPathUserComplexProfiles;
			}
		}

		#endregion
	}
}
