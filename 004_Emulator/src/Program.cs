/*
 * Starts a background server, then blocks the UI thread until another thread sets the initialize
 * flag. It then stops the server, loads one Bitmap per imagesPath entry, and opens EmulatorForm.
 * That form gets the shared static dictionaries and shift flag as they stand at that point.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Emulator.Components;
using System.Threading;
using System.Drawing;

namespace Emulator
{
    static class Program
    {

        /// <summary>
        /// Polled by Main every 100 ms; the emulator window opens only after other code sets it to
        /// true.
        /// </summary>
        internal static Boolean initialize = false;

        internal static Dictionary<String, String> names = new Dictionary<String, String>();
        internal static Dictionary<String, String> imagesPath = new Dictionary<String, String>();
        internal static Dictionary<String, String> inputs = new Dictionary<String, String>();
        internal static Dictionary<String, String> relays = new Dictionary<string, string>();
        internal static Dictionary<String, int> devicesIds = new Dictionary<string, int>();
        internal static Boolean shift = true;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Emulator.Components.ServerCore server = new Emulator.Components.ServerCore();
            // Marking the thread as background keeps it from holding the process open after the
            // form closes.
            Thread serverThread = new Thread(() => { Thread.CurrentThread.IsBackground = true; server.StartServer(); });
            serverThread.Start();

            // If initialize is never set, Main waits here forever and no window appears.
            while (!initialize)
            {
                Thread.Sleep(100);
            }

            server.StopServer();
            serverThread.Abort();
            Dictionary<String, Bitmap> images = new Dictionary<string, Bitmap>();
            foreach (String k in imagesPath.Keys)
            {
                Logger.Info(imagesPath[k]);
                // An empty path gives a blank 100x100 placeholder; any other value is loaded as an
                // image file, and new Bitmap throws if that file cannot be read.
                if (imagesPath[k].Equals(""))
                {
                    images.Add(k, new Bitmap(100, 100));
                }
                else
                {
                    images.Add(k, new Bitmap(imagesPath[k]));
                }
            }
            // Application.Run blocks until the form closes.
            Application.Run(new EmulatorForm(names, images, inputs, relays, shift, devicesIds));
        }
    }
}
