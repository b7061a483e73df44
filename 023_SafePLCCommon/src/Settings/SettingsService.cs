/*
 * Supplies logging settings: a log folder under local application data, an optional settings file
 * beside the executing assembly, and a fixed log level and library mode.
 */
using System;
using System.IO;
using System.Reflection;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.Settings.Interfaces;

namespace SafePLC.Common.Settings
{
    public class SettingsService : ISettingsService
    {
        readonly string _logsettingFileName = "logsettings.xml";

        /// <summary>
        /// Computed on the first request and reused afterwards.
        /// </summary>
        string _logDirectoryPath;
        string _logSettingsFilePath;

        public string GetLogDirectoryPath()
        {
            if (_logDirectoryPath != null)
                return _logDirectoryPath;

            var localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // Joined with literal backslash separators onto the local application data folder.
            _logDirectoryPath = localAppDataPath + "\\DORNEZA\\SafePLC2\\Log";
            return _logDirectoryPath;
        }
        public string GetLogSettingsFilePath()
        {
            if (_logSettingsFilePath != null && File.Exists(_logSettingsFilePath))
                return _logSettingsFilePath;

            //output폴더에 로그세팅.xml이 존재한다면 사용
            //아무일도 없다면 기본세팅을 쓴다.
            var currentAssemblyPath = Assembly.GetExecutingAssembly().Location;
            var currentDirectory = Path.GetDirectoryName(currentAssemblyPath);
           
            var path = Path.Combine(currentDirectory, _logsettingFileName);

            // Returns null when the file is absent, and the existence check repeats on each call.
            if (!File.Exists(path))
                return null;
            return path;
        }
        
        public LogLevels GetLogLevel()
        {
            // Constant regardless of any settings file, so LoggerFactory always uses INFO as its
            // threshold.
            return LogLevels.INFO;
        }

        public LibraryProviderMode GetLibraryProviderMode()
        {
            return LibraryProviderMode.Local;
        }
    }
}
