/*
 * Launches the desktop interface: visual styles and text rendering are set first, then the main
 * form runs on the STA thread.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using SharpPcap;

namespace IPAddressAdministrator
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Run blocks here until the form closes; only then does Main return.
            Application.Run(new PSC1_IP_Administrator_Form());
        }
    }
}
