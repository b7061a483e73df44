// Stand-in for the NBug crash reporter: the settings the application sets and the two handlers it
// calls. A crash is written as a text report into the storage folder (at most MaxQueuedReports kept)
// and shown as the UI settings say; nothing is ever sent anywhere, whatever Destination1 holds.
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;

namespace NBug.Enums
{
    public enum UIMode { None, Minimal, Normal, Full }

    public enum UIProvider { Auto, Console, WinForms, WPF }

    public enum MiniDumpType { None, Tiny, Normal, Full }

    public enum StoragePath { WindowsTemp, CurrentDirectory, IsolatedStorage, Custom }
}

namespace NBug
{
    using NBug.Enums;

    public static class Settings
    {
        public static UIMode UIMode { get; set; } = UIMode.Normal;

        public static UIProvider UIProvider { get; set; } = UIProvider.Auto;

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

            if (Settings.UIMode != UIMode.None)
            {
                var text = Settings.UIMode == UIMode.Minimal ? exception.Message : exception.ToString();
                switch (Settings.UIProvider)
                {
                    case UIProvider.Console: Console.Error.WriteLine(text); break;
                    case UIProvider.WinForms: System.Windows.Forms.MessageBox.Show(text, "Error"); break;
                    default: System.Windows.MessageBox.Show(text, "Error"); break;
                }
            }

            if (Settings.ExitApplicationImmediately)
                Environment.Exit(1);
            return file;
        }
    }
}
