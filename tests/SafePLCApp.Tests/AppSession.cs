using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using SafePLC;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLCBase.Interfaces;

namespace SafePLCApp.Tests
{
    /// <summary>
    /// The core started as the program's App starts it (SafePlcApi.Initialize, then the main
    /// window's command registry), once per test run, over the WPF stand-in.
    /// </summary>
    internal static class AppSession
    {
        /// <summary>The program's user data folder (named after the program) is a temporary one here.</summary>
        public static readonly string DataDir = UseTempDataDir();

        public static readonly RecordingDialog Dialog = new RecordingDialog();

        private static readonly Lazy<IMainVM> Session = new Lazy<IMainVM>(Start);

        public static IMainVM Main => Session.Value;

        private static string UseTempDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "SafePLCApp.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => Directory.Delete(dir, true);
            typeof(AppPaths).GetField("_applicationDataDir", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AppInfo.Paths, dir);
            return dir;
        }

        private static IMainVM Start()
        {
            SafePlcApi.Current.Initialize(new Application(), Dialog);
            Dialog.OnAppLaunched();
            RuntimeHelpers.RunClassConstructor(typeof(SafePLC.Core.Commands.Commands).TypeHandle);
            return SafePlcApi.Current.Main;
        }
    }

    /// <summary>The user's side of the message boxes: each message is kept, the answer is given.</summary>
    internal class RecordingDialog : BaseSimpleDialog, ISimpleDialogPublic
    {
        public readonly List<string> Messages = new List<string>();
        public MessageBoxResult Answer = MessageBoxResult.No;

        protected override MessageBoxResult DoShowMessageBoxInternal(string message, string title, MessageBoxButton button, MessageBoxImage icon)
        {
            // The stand-in holds no translations; the lookup's own complaint is not a message of the job.
            if (message == null || !message.StartsWith("Translation for "))
                Messages.Add(message);
            return Answer;
        }

        // The core shows a warning later, through its dispatcher (Dispatcher.BeginInvoke(Delegate,
        // object[]), which Mono's WindowsBase does not implement): here it is kept at once.
        void ISimpleDialogPublic.ShowWarning(string idsMessage, bool writeToLogAndOutput)
        {
            Messages.Add(idsMessage);
        }
    }
}
