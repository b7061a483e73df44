using System.IO;
using System.Windows;
using SafePLC;
using SafePLC.Core;
using SafePLCApp.Core.Settings;
using Xunit;

// The settings file and the process's command line are one for the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SafePLCApp.Tests
{
    public class AppSettingFileTests
    {
        // The program's data folder comes from its entry assembly, which WPF names
        // (Application.ResourceAssembly) and a test run has not: it is the session's temp folder.
        private static readonly string DataDir = AppSession.DataDir;

        private static string SettingsPath => AppInfo.Paths.UserAppSettingsXmlFilePath;

        // A start with no file: the defaults are used and written out at once.
        private static AppSettingFile FirstStart()
        {
            File.Delete(SettingsPath);
            AppSettingFile._current = null;
            return AppSettingFile.Current;
        }

        // The main window writes its place on close (EventMainWindowClosed) and the next start
        // reads it back in its constructor.
        [Fact]
        public void WindowPlaceSavedOnCloseIsReadAtTheNextStart()
        {
            MainWindowStateSettings closing = FirstStart().MainWindowStateSettings;
            Assert.True(File.Exists(SettingsPath));
            Assert.Equal(new double[] { 0, 0, 1000, 700 }, new[] { closing.Left, closing.Top, closing.Width, closing.Height });

            closing.Left = 120;
            closing.Top = -8.5;
            closing.Width = 1600;
            closing.Height = 900;
            closing.WindowState = WindowState.Maximized;
            AppSettingFile.Current.Save();

            AppSettingFile._current = null;
            MainWindowStateSettings next = AppSettingFile.Current.MainWindowStateSettings;
            Assert.Equal(new double[] { 120, -8.5, 1600, 900 }, new[] { next.Left, next.Top, next.Width, next.Height });
            Assert.Equal(WindowState.Maximized, next.WindowState);
        }

        // The serializer skips constructors: what a file (of an older version) lacks keeps its default.
        [Fact]
        public void ValuesMissingFromTheFileKeepTheirDefaults()
        {
            FirstStart();
            File.WriteAllText(SettingsPath, "<AppSettingFile xmlns='http://schemas.datacontract.org/2004/07/SafePLCApp.Core.Settings'>"
                + "<_mainWindowStateSettings><_width>1200</_width></_mainWindowStateSettings></AppSettingFile>");

            AppSettingFile._current = null;
            MainWindowStateSettings state = AppSettingFile.Current.MainWindowStateSettings;

            Assert.Equal(new double[] { 0, 0, 1200, 700 }, new[] { state.Left, state.Top, state.Width, state.Height });
        }

        // A file that cannot be read gives the defaults and stays as it is.
        [Fact]
        public void UnreadableFileGivesTheDefaultsAndIsKept()
        {
            FirstStart();
            File.WriteAllText(SettingsPath, "<AppSettingFile>");

            AppSettingFile._current = null;
            MainWindowStateSettings state = AppSettingFile.Current.MainWindowStateSettings;

            Assert.Equal(new double[] { 0, 0, 1000, 700 }, new[] { state.Left, state.Top, state.Width, state.Height });
            Assert.Equal(WindowState.Normal, state.WindowState);
            Assert.Equal("<AppSettingFile>", File.ReadAllText(SettingsPath));
        }
    }
}
