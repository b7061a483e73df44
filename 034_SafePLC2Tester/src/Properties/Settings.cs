using System.Configuration;

namespace SafePLC2_Tester.Properties
    {
    /// <summary>
    /// The test project path kept between sessions: restored by the MainForm constructor and saved
    /// when the form closes.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
        {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
            {
            get { return defaultInstance; }
            }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SamplePath
            {
            get { return (string)this["SamplePath"]; }
            set { this["SamplePath"] = value; }
            }
        }
    }
