using System;
using System.Windows.Forms;

namespace LORRITORMergeTool
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Passes a null localization, which the shown form code only stores.
            Application.Run(new LORRITORForm(null));
        }
    }
}
