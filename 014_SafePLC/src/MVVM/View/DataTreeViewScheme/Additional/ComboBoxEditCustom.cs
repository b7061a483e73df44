/*
 * A ComboBoxEdit that drops Up and Down keys while its popup is closed, so the base editor does
 * not handle them; all other keys pass through as usual.
 */
using DevExpress.Xpf.Editors;
using System.Windows.Input;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Additional
{
    public class ComboBoxEditCustom : ComboBoxEdit
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                if (IsPopupOpen == false)
                    return;
            }

            base.OnPreviewKeyDown(e);
        }
    }
}
