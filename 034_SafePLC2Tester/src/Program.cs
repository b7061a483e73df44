using System;
using System.Windows.Forms;

namespace SafePLC2_Tester
    {
    static class Program
        {
        /// <summary>
        /// Starts the tester window. The library it hosts is a WPF application, so the thread is STA.
        /// </summary>
        [STAThread]
        static void Main()
            {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
            }
        }
    }
