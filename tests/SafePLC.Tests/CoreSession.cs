using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.Observers;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Tests
{
    /// <summary>
    /// The core started as the program starts it (SafePlcApi.Initialize with the program's
    /// library, then the main view model), once per test run, over the WPF stand-in.
    /// </summary>
    internal static class CoreSession
    {
        private static readonly Lazy<MainVM> Session = new Lazy<MainVM>(Start);

        public static readonly RecordingDialog Dialog = new RecordingDialog();

        private static Application _application;

        /// <summary>The main view model, with the program's application in place for the test.</summary>
        public static MainVM Enter()
        {
            MainVM main = Session.Value;
            SetCurrentApplication(_application);
            // The program closes a document it replaces; documents other tests made are still
            // observed and would take part in each command's update: they stop being observed.
            var observers = (PropertyChangedEventHandler)typeof(VisualUpdateDispatcher).GetField("PropertyChanged", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(VisualUpdateDispatcher.Singleton);
            foreach (var observer in observers.GetInvocationList().Select(h => h.Target).OfType<VisualItemUpdaterObserver>().ToList())
                if (typeof(VisualItemUpdaterObserver).GetField("_owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(observer) != main.DocVM)
                    observer.UnregisterAll();
            return main;
        }

        /// <summary>Other tests run without an application (their texts stay unlocalized, null).</summary>
        public static void Leave()
        {
            SetCurrentApplication(null);
        }

        public static MainVM Main => Session.Value;

        public static string TempDir { get; } = Path.Combine(Path.GetTempPath(), "SafePLC.Tests." + Guid.NewGuid().ToString("N"));

        private static MainVM Start()
        {
            // The program's user data folder (named after the program) is a temporary one here.
            Directory.CreateDirectory(TempDir);
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => Directory.Delete(TempDir, true);
            typeof(AppPaths).GetField("_applicationDataDir", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AppInfo.Paths, TempDir);
            _application = new Application();
            SafePlcApi api = SafePlcApi.Current;
            api.Initialize(_application, Dialog);
            Dialog.OnAppLaunched();
            // As in the program: the main window's key bindings reach the command registry first, and
            // its commands make the main view model.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(SafePLC.Core.Commands.Commands).TypeHandle);
            return api.MainVM;
        }

        private static void SetCurrentApplication(Application application)
        {
            typeof(Application).GetField("current", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, application);
        }

        public static string TestLibraryPath => Path.Combine(AppInfo.Paths.ExecutingDir, "TestLibrary");
    }

    /// <summary>The user's side of the message boxes: each message is kept, the answer is given.</summary>
    internal class RecordingDialog : BaseSimpleDialog
    {
        public readonly List<string> Messages = new List<string>();
        public MessageBoxResult Answer = MessageBoxResult.OK;

        protected override MessageBoxResult DoShowMessageBoxInternal(string message, string title, MessageBoxButton button, MessageBoxImage icon)
        {
            // The stand-in holds no translations; the lookup's own complaint is not a message of the job.
            if (message == null || !message.StartsWith("Translation for "))
                Messages.Add(message);
            return Answer;
        }
    }
}
