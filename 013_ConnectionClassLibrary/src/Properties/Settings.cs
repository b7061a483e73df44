using System.Configuration;

namespace ConnectionClassLibrary.Properties
{
    /// <summary>
    /// The connection settings kept between sessions: read by the ConnectClass constructor and
    /// written back by Dispose.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes from several threads are
        /// serialized.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// User-scoped, so each user keeps a value of their own; the default applies until a value
        /// has been saved.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("10000")]
        public int CommandTimeout
        {
            // The indexer returns object; the cast fails if the stored value is not an int.
            get { return (int)this["CommandTimeout"]; }
            set { this["CommandTimeout"] = value; }
        }

        /// <summary>
        /// The Connect_Media value; 0 is Connect_Media.None, which makes the constructor open the
        /// setup dialog.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int ConnectOn
        {
            get { return (int)this["ConnectOn"]; }
            set { this["ConnectOn"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("COM1")]
        public string ComPort
        {
            get { return (string)this["ComPort"]; }
            set { this["ComPort"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string IP
        {
            get { return (string)this["IP"]; }
            set { this["IP"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RPC
        {
            get { return (string)this["RPC"]; }
            set { this["RPC"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RPCIP
        {
            get { return (string)this["RPCIP"]; }
            set { this["RPCIP"] = value; }
        }
    }
}
