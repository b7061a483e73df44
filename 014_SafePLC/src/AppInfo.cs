/*
 * Static holder of application-wide values, each created on first read and cached in a private
 * static field so later reads reuse it. The branding, k2s, PDF and help-URL properties share one
 * AppConfig instance, created by whichever of them is read first. The version comes from the entry
 * assembly. The paths, the setting file and a per-process GUID are built the same lazy way.
 * PathSettings reads through SettingFile, so it also triggers creation of the setting file.
 */
using System;
using System.Reflection;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.Settings;
using SafePLCBase.Core.Utilities;
using SafePLC.Core.Utilities.UserRights;
using Utils = SafePLC.Core.Utilities.Utils;

namespace SafePLC
{
    public static class AppInfo
    {
        #region Fields

        private static Version _appVersion;
        private static AppConfig _configInstance;
        private static AppPaths _pathsInstance;
        private static Guid? _instanceGuid;
        private static SettingFile _settingFile;

        #endregion

        #region Properties

        public static Version AppVersion
        {
            get
            {
                // The entry assembly's version is read once; a null result would be read again on
                // the next access, since `??` only caches non-null values.
                return _appVersion ?? (_appVersion = Assembly.GetEntryAssembly().GetName().Version);
            }
        }

        public static string AppVersionAsString => AppVersion.ToString();

        /// <summary>
        /// Revision suffix of the release (e.g. "_rev81"), set at start-up and shown after the version.
        /// </summary>
        public static string AppRevision { get; set; } = string.Empty;

        public static string BrandingName
        {
            get
            {
                // The same null-check-then-create step appears in each config-backed getter, so
                // reading any of them first creates the shared AppConfig.
                if (_configInstance == null)
                {
                    _configInstance = AppConfig.GetNewInstance();
                }
                return _configInstance.Branding;
            }
        }

        /// <summary>
        /// Returns current Branding Name or Default if no Name is set
        /// </summary>
        public static string BrandingNameOrDefault
        {
            get
            {
                // A null or empty branding falls back to "Default". BrandingName is evaluated
                // twice here, but it reads the cached config each time.
                if (!string.IsNullOrEmpty(BrandingName))
                {
                    return BrandingName;
                }

                return "Default";
            }
        }

        public static bool Allowk2s
        {
            get
            {
                if (_configInstance == null)
                {
                    _configInstance = AppConfig.GetNewInstance();
                }
                return _configInstance.Allowk2s;
            }
        }

        public static bool NoSaveAsPDF
        {
            get
            {
                if (_configInstance == null)
                {
                    _configInstance = AppConfig.GetNewInstance();
                }
                return _configInstance.NoSaveAsPDF;
            }
        }

        public static string HelpUrl
        {
            get
            {
                if (_configInstance == null)
                {
                    _configInstance = AppConfig.GetNewInstance();
                }
                return _configInstance.HelpUrl;
            }
        }

        public static string AssemblyName
        {
            get
            {
                return Utils.GetAssemblyName();
            }
        }

        public static AppPaths Paths
        {
            get { return _pathsInstance ?? (_pathsInstance = new AppPaths()); }
        }

        public static Guid InstanceGuid
        {
            // The cast is needed because the assignment expression has type Guid?. The GUID is
            // generated once and then stays fixed for the lifetime of the process.
            get { return _instanceGuid ?? (Guid) (_instanceGuid = Guid.NewGuid()); }
        }

        public static SettingFile SettingFile
        {
            get { return _settingFile ?? (_settingFile = SettingFile.GetNewInstance()); }
        }

        public static PathSettings PathSettings
        {
            // Going through the SettingFile property ensures the setting file is created before
            // its PathSettings is returned.
            get { return SettingFile.PathSettings; }
        }

        /// <summary>
        /// Substring(0, 13) assumes the invariant string has at least 13 characters; it keeps only
        /// that prefix.
        /// </summary>
        public static string InstanceGuidShort =>
               InstanceGuid.ToStringInvariant().Substring(0, 13);

        #endregion
    }
}
