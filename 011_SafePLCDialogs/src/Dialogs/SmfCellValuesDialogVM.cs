/*
 * Shows a cell-value table dialog whose row count cannot be changed, because both row hooks return
 * false; column handling is left to TableDialogVM. BeforeOpen requires non-null "CellValues",
 * "PositionsX" and "PositionsY" entries, and otherwise shows a message and returns false.
 */
using System.Windows;
using System.Windows.Controls;
using SafePLCBase;
using SafePLCBase.Interfaces;
using static SafePLCBase.SafePlcBaseResources;

namespace SafePLCDialogs.Dialogs
{
    class SmfCellValuesDialogVM : TableDialogVM
    {
        #region Methods


        #region Overrides of BaseDialogVM

        protected override ContentControl GetContent()
        {
            // A missing body resource throws, so the dialog never opens empty.
            var resource = SafePlcDialogsAdapter.GetResource("smf_cell_values_dialog") as FrameworkElement;

            if (resource == null)
            {
                throw new System.NullReferenceException("Element must not be null!");
            }

            return new ContentControl
            {
                Content = resource,
                Style = SafePlcDialogsAdapter.GetStyle("PropertyDialogStyle")
            };
        }

        protected override bool BeforeOpen(System.Collections.Generic.IDictionary<string, object> providedData)
        {
            if (!base.BeforeOpen(providedData))
            {
                return false;
            }

            // Each ContainsKey test precedes its indexer, so a missing key fails the check instead
            // of reaching the indexer.
            var success = ProvidedData.ContainsKey("CellValues") && ProvidedData["CellValues"] != null && ProvidedData.ContainsKey("PositionsX") && ProvidedData["PositionsX"] != null && ProvidedData.ContainsKey("PositionsY") && ProvidedData["PositionsY"] != null;

            if (!success)
            {
                SimpleDialog.ShowMessageBox(SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Not_Supported"),
                                            SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Cell_Values"));
            }

            return success;
        }

        #endregion

        #region Table helpers

        /// <summary>
        /// Rows can be neither added nor removed here, so any row commands bound in the view stay
        /// disabled.
        /// </summary>
        protected override bool CanAddRow()
        {
            return false;
        }

        protected override bool CanRemoveRow()
        {
            return false;
        }
        #endregion

        #endregion
    }
}
