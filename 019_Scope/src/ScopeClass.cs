/*
 * Wraps the scope window (ScopeForm) over a device connection for COM clients or a stand-alone
 * run. Passing null to the constructor makes it create its own monitoring connection, and
 * SelfCreate lets Dispose close only a connection it created. StartDialog creates the form or
 * reuses one that is not disposed, sets the top row height and the language, then shows it
 * modeless and topmost when Monitoring is set, or modal otherwise. Main loads the definitions
 * first, runs a modal dialog with the tool row shown, and then disposes.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ConnectionClassLibrary;
using System.Reflection;

namespace Scope
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("648C840F-C968-4433-80D2-97BA8201D04E")]
    [ComVisible(true)]
    public class ScopeClass :IDisposable
    {
        public bool SelfCreate = false;
        /// <summary>
        /// These three tables are indexed in parallel, so one index gives the position, speed and
        /// acceleration unit of the same kind.
        /// </summary>
        public static string[] Einheit_S = { "mm", "m", "degr", "rounds", "rounds" };
        public static string[] Einheit_V = { "mm/s", "m/s", "degr/s", "rnd/sec", "r/min" };
        public static string[] Einheit_A = { "(mm/s)/s", "(m/s)/s", "(degr/s)/s", "(rnd/sec)/s", "r/min/s" };

        public int AxisCount
        { get; set; }

        public void Dispose()
        {
            if (SelfCreate)
            {
                ConnectClass.Dispose();
            }
        }


        public static string GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Copied to the form each time StartDialog runs.
        /// </summary>
        public int LanguageID = 2; // English

        public ConnectClass ConnectClass;
        public ScopeClass(ConnectionClassLibrary.ConnectClass InputConnectClass)
        {
            ConnectClass = InputConnectClass;
            AxisCount = 1;
            if (ConnectClass == null)
            {
                // On this path InputConnectClass is null, so the device ID passed here is null.
                ConnectClass = new ConnectClass(InputConnectClass?.DeviceId, true);
                ConnectClass.Monitoring = true;
                SelfCreate = true;
            }
        }

        public bool Monitoring = false;

        ScopeForm FMain;

        /// <summary>
        /// False when no form has been created yet; otherwise reports the form's Visible state.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                if (FMain == null)
                {
                    return false;
                }
                return FMain.Visible;

            }
        }
        public void EndDialog()
        {

            // A later StartDialog replaces a disposed form with a new one.
            if ((FMain == null) || FMain.IsDisposed)
            {
                return;
            }
            FMain.Dispose();
        }

        public void StartDialog(bool Tools=false)
        {

            if ((FMain == null) || FMain.IsDisposed)
            {
                FMain = new ScopeForm(this);
            }

            if (Tools)
            {
                // Tools mode gives the top row a fixed height of 45 pixels; otherwise a height of
                // 0 collapses it.
                FMain.MaintableLayoutPanel.RowStyles[0].SizeType = SizeType.Absolute;
                FMain.MaintableLayoutPanel.RowStyles[0].Height = 45;
            }
            else
            {
                FMain.MaintableLayoutPanel.RowStyles[0].Height = 0;
            }
            FMain.LanguageID = LanguageID;
            // Show returns at once and leaves the form open; ShowDialog blocks until the form
            // closes.
            if (Monitoring)
            {
                FMain.TopMost = true;
                FMain.Show();
                FMain.Focus();
            }
            else
            {
                FMain.ShowDialog();
            }
        }

        [STAThread]
        static void Main(string[] args)
        {
            // An empty string means success; any other text is shown and the program exits.
            string error = ConnectClass.LoadDynDefinitions();
            if (error != "")
            {
                AlneZo.DiMessageHelper.ShowMessage(error);
                return;
            }
            ScopeClass cls = new ScopeClass(null);
            cls.Monitoring = false;
            cls.StartDialog(true);
            // Disposes the connection, since the constructor created it when given null.
            cls.Dispose();
        }

    }




}
