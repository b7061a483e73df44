using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SEW_emulator_project;
using Xunit;

/// <summary>
/// The emulator program the device-layer tests read from (also compiled into the Scope,
/// ConnectionClassLibrary and SMXDeviceInterface tests).
/// </summary>
static class EmulatorProcess
{
    /// <summary>Lets the controls' own timers run until the condition holds (30 s at most).</summary>
    public static void WaitFor(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(30);
        while (!done() && DateTime.Now < end)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Starts Emulator.exe on the test port from an empty working folder, as a user would, and
    /// waits until its link answers; it then waits for its configuration.
    /// </summary>
    public static Process Launch()
    {
        string exe = Path.Combine(Path.GetDirectoryName(typeof(EmulatorProcess).Assembly.Location), "Emulator.exe");
        string port = ConfigurationManager.AppSettings["EmulatorPort"];
        File.WriteAllText(exe + ".config", "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"EmulatorPort\" value=\""
            + port + "\" /></appSettings></configuration>");
        string folder = Path.Combine(Path.GetTempPath(), "emulator-" + port);
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
        Directory.CreateDirectory(folder);
        bool mono = Type.GetType("Mono.Runtime") != null;
        Process process = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\"" : "")
            { UseShellExecute = false, WorkingDirectory = folder, RedirectStandardOutput = true });
        process.BeginOutputReadLine();
        EmulatorClient client = new EmulatorClient();
        WaitFor(() => client._CheckConnection());
        client.Close();
        return process;
    }

    /// <summary>
    /// Launches the emulator and hands it a compact configuration; fill may set values in it (the
    /// bytes after the "cfg:" prefix).
    /// </summary>
    public static Process Start(Action<byte[]> fill = null)
    {
        Process process = Launch();
        EmulatorClient client = new EmulatorClient();
        byte[] cfg = Encoding.ASCII.GetBytes("cfg:");
        Array.Resize(ref cfg, cfg.Length + 5464);
        fill?.Invoke(cfg);
        Assert.Equal(1, client._ReadData(1, cfg)[0]);
        WaitFor(() => client._ReadData(32, Encoding.ASCII.GetBytes("info"))[0] == 0xC3);
        client.Close();
        return process;
    }
}
