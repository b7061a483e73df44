using System;
using System.Runtime.InteropServices;
using SafePLC;
using SafePLC.Core;
using Xunit;

namespace SafePLCApp.Tests
{
    // ApplicationLoadedCommand (run when the main window has rendered) reads the project, recording
    // and RPC arguments through SafePlcApi.getCommandLineArg.
    public class CommandLineTests
    {
        // The process's arguments, as Environment.GetCommandLineArgs returns them (Mono's runtime).
        [DllImport("__Internal")]
        private static extern int mono_runtime_set_main_args(int argc, string[] argv);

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
