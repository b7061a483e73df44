/*
 * Supplies the log folder, log settings file path, log level and library provider mode;
 * LibraryProviderMode fixes None, Local and Remote at 0, 1 and 2.
 */
using SafePLC.Common.Logger.Interfaces;

namespace SafePLC.Common.Settings.Interfaces
{
    public interface ISettingsService
    {
        string GetLogDirectoryPath();

        string GetLogSettingsFilePath();

        LogLevels GetLogLevel();

        LibraryProviderMode GetLibraryProviderMode();
    }

    public enum LibraryProviderMode
    {
        None = 0,
        Local = 1,
        Remote = 2
    }
}
