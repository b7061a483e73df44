/*
 * Partial ExportDialogForm adds a private initMinimumFoExport method that only assigns a new
 * TreeView to ElementstreeView.
 */
using System.Windows.Forms;
using AlneZo;

namespace SMXDeviceInterface
{
    public partial class ExportDialogForm : Form {
        private void initMinimumFoExport ()
        {
            this.ElementstreeView = new System.Windows.Forms.TreeView();
        }
   }
}
