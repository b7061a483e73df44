using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SafePLC.LibraryDataProvider.Tests
{
    /// <summary>
    /// The library data server program, started under Mono and ended again by the test that
    /// started it.
    /// </summary>
    public sealed class ServerProcess : IDisposable
    {
        private readonly Process _process;
        private readonly StringBuilder _output = new StringBuilder();

        public ServerProcess()
        {
            // The path is quoted so that a base directory containing spaces still reaches Mono as
            // one argument.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SafePLC.LibraryDataProvider.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            _process = Process.Start(info);
            // The output events arrive on another thread, so Output reads under the same lock.
            _process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            // Error output is read and dropped so that its redirected pipe never fills up and
            // stalls the server.
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // This waits at most 100 × 100 ms, about 10 s, for the port to accept a connection. If
            // it never does, the constructor returns anyway and the first request fails.
            for (int i = 0; i < 100 && !IsListening(); i++)
                Thread.Sleep(100);
        }

        public bool HasExited => _process.HasExited;

        public string Output
        {
            get { lock (_output) return _output.ToString(); }
        }

        private static bool IsListening()
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect("127.0.0.1", 5556);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // A server that has already ended is not killed again.
            if (!_process.HasExited)
                _process.Kill();
            // Waiting for the exit stops the next test's server from starting while this one still
            // holds the port.
            _process.WaitForExit();
        }
    }
}
