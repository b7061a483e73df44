// Stand-in for the NBug crash reporter: the settings the application sets and the two handlers it
// calls. A crash is written as a text report into the storage folder (at most MaxQueuedReports kept)
// and shown in full in a WPF message box; nothing is ever sent anywhere, whatever Destination1 holds.
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;

namespace NBug.Enums
{
    public enum UIMode { Full }

    public enum UIProvider { WPF }

    public enum MiniDumpType { Tiny }

    public enum StoragePath { WindowsTemp, CurrentDirectory }
}

namespace NBug
{
    using NBug.Enums;

    public static class Settings
    {
        public static UIMode UIMode { get; set; } = UIMode.Full;

        public static UIProvider UIProvider { get; set; } = UIProvider.WPF;

        public static MiniDumpType MiniDumpType { get; set; } = MiniDumpType.Tiny;

        public static int SleepBeforeSend { get; set; }

        public static int MaxQueuedReports { get; set; } = 5;

        public static int StopReportingAfter { get; set; } = 30;

        public static StoragePath StoragePath { get; set; } = StoragePath.WindowsTemp;

        public static bool WriteLogToDisk { get; set; }

        public static bool ExitApplicationImmediately { get; set; } = true;

        /// <summary>Where the real reporter would send reports; the stand-in sends nothing.</summary>
        public static string Destination1 { get; set; }

        public static bool ReleaseMode { get; set; }
    }

    public static class Handler
    {
        public static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Report(e.ExceptionObject as Exception ?? new Exception(Convert.ToString(e.ExceptionObject)));
        }

        public static void DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Report(e.Exception);
        }

        /// <summary>Stores the report, keeping the newest MaxQueuedReports ones, shows it, and ends the process if asked to.</summary>
        internal static string Report(Exception exception)
        {
            string file = null;
            try
            {
                var folder = Settings.StoragePath == StoragePath.CurrentDirectory ? Environment.CurrentDirectory : Path.GetTempPath();
                file = Path.Combine(folder, "Exception_" + DateTime.UtcNow.ToString("yyyyMMdd_HHmmss_fff") + ".txt");
                File.WriteAllText(file, DateTime.UtcNow.ToString("o") + Environment.NewLine + exception);
                foreach (var old in Directory.GetFiles(folder, "Exception_*.txt").OrderByDescending(f => f).Skip(Math.Max(Settings.MaxQueuedReports, 1)))
                    File.Delete(old);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

            System.Windows.MessageBox.Show(exception.ToString(), "Error");

            if (Settings.ExitApplicationImmediately)
                Environment.Exit(1);
            return file;
        }
    }
}
