using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using SafePLC;
using SafePLC.Core;
using SafePLC.Core.Commands;
using Xunit;

namespace SafePLCApp.Tests
{
    // ApplicationLoadedCommand (run when the main window has rendered) opens the project named on
    // the command line; it reads the project, recording and RPC arguments through
    // SafePlcApi.getCommandLineArg.
    public class CommandLineTests
    {
        // The process's arguments, as Environment.GetCommandLineArgs returns them (Mono's runtime).
        [DllImport("__Internal")]
        private static extern int mono_runtime_set_main_args(int argc, string[] argv);

        public CommandLineTests()
        {
            // The core is started before a test method naming the command registry is compiled.
            AppSession.Main.ToString();
        }

        // "SafePLCApp.exe Plant.spl2": the project is open once the window has rendered.
        [Fact]
        public void AProjectNamedOnTheCommandLineIsOpened()
        {
            string path = Path.Combine(AppSession.DataDir, "Plant.spl2");
            AppSession.Main.Document.DeveloperName = "Ada";
            // Saving is refused without the dongle; the file is written behind that check.
            MethodInfo save = Commands.SaveDocumentAsCommand.GetType().GetMethod("OnExecute", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)save.Invoke(Commands.SaveDocumentAsCommand, new object[] { path }));
            AppSession.Main.Document.DeveloperName = "Grace";

            string[] saved = Environment.GetCommandLineArgs();
            string[] args = { "SafePLCApp.exe", path };
            mono_runtime_set_main_args(args.Length, args);
            try
            {
                Assert.True(Commands.ApplicationLoadedCommand.TryExecute(null));
            }
            finally
            {
                mono_runtime_set_main_args(saved.Length, saved);
            }

            Assert.Equal("Ada", AppSession.Main.Document.DeveloperName);
            Assert.False(AppSession.Main.Document.IsDocumentDirty);
        }

        [Fact]
        public void ArgumentsAreFoundInEachOfTheirForms()
        {
            string[] saved = Environment.GetCommandLineArgs();
            string[] args = { "SafePLCApp.exe", "spl2Path=/data/Plant.spl2", "--recording=/data/rec.spl2", "--axis All", "/com=COM3" };
            mono_runtime_set_main_args(args.Length, args);
            try
            {
                SafePlcApi api = SafePlcApi.Current;
                Assert.Equal("/data/Plant.spl2", api.getCommandLineArg(Constants.CommandLineArgSPL));
                Assert.Equal("/data/rec.spl2", api.getCommandLineArg(Constants.CommandLineRecording));
                Assert.Equal("All", api.getCommandLineArg(Constants.CommandLineAxis));
                Assert.Equal("COM3", api.getCommandLineArg(Constants.CommandLineRPCcom));
                Assert.Null(api.getCommandLineArg(Constants.CommandLineSchema));
            }
            finally
            {
                mono_runtime_set_main_args(saved.Length, saved);
            }
        }
    }
}
