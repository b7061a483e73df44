/*
 * Commands for print preview and user login, exported through MEF as non-shared IBaseCommand
 * parts. The preview command sets the sheets of previewed schemes to a fixed zoom while the
 * preview is open and restores each sheet's own zoom when it closes, so a show call must come
 * before its matching hide.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows.Controls;
using System.Windows.Input;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using SafePLCBase.Core.Utilities;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// The parameter is converted to bool: true opens the preview and false closes it. Bound to
    /// Ctrl+P.
    /// </summary>
    [Serializable]
    [Export("ShowPrintPreviewCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    sealed class ShowPrintPreviewCommand : BaseCommand
    {
        public ShowPrintPreviewCommand()
            : base()
        {
            Gesture = new KeyGesture(Key.P, ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl", true) + "+P");
        }

        /// <summary>
        /// Sheet zooms saved while the preview is open. They are restored by index onto the
        /// sheets saved with them when the preview closes.
        /// </summary>
        private double[] _zooms;

        /// <summary>
        /// The sheets whose zooms are held in _zooms. Keeping them means the restore uses the same
        /// sheets and order as the save, even if the visible set changes while the preview is open.
        /// </summary>
        private List<ObjectVM> _zoomedItems;

        protected override bool OnExecute(object parameter)
        {
            bool show = System.Convert.ToBoolean(parameter);

            // Children of visible schemes that are included in the preview; they are cast to
            // SheetVM below.
            List<ObjectVM> items = ActiveDocument.Schemes.Cast<SchemeVM>().Where(scheme => scheme.IsVisible && scheme.IsIncludedInPrintPreview).SelectMany(scheme => scheme.ChildrenVM).ToList();

            if (show)
            {
                _zooms = items.Select(t => ((SheetVM)t).Zoom).ToArray();
                _zoomedItems = items;
                // Each such sheet is set to 0.75 before the preview document is created.
                items.ForEach(t => ((SheetVM)t).Zoom = 0.75d);

                MainVM.IsPrintPreviewVisible = true;
                Commands.CreatePreviewDocumentCommand.TryExecute(null);
            }
            else
            {
                MainVM.PrintPreviewDocument = null;
                MainVM.IsPrintPreviewVisible = false;
                ActiveSheet.RefreshVisualItems();

                // _zooms is cleared after the restore, so a second close without a new open does
                // not reapply old zooms.
                if (_zooms != null)
                {
                    for (int i = 0; i < _zoomedItems.Count; i++)
                    {
                        ((SheetVM)_zoomedItems[i]).Zoom = _zooms[i];
                    }

                    _zooms = null;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Opens the login dialog without the wait cursor. Whether it is enabled depends only on the
    /// user database service allowing the user to be changed manually, not on the base check.
    /// </summary>
    [Serializable]
    [Export("ShowUserLoginDialogCommand", typeof(IBaseCommand))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    sealed class ShowUserLoginDialogCommand : BaseCommand
    {
        public ShowUserLoginDialogCommand()
        {
            UseWaitCursor = false;
        }

        #region Overrides of BaseCommand

        public override bool CanExecute(object parameter)
        {
            return SafePlcApi.Current.UserRightsManager.UserDatabaseService.CanChangeUserManually;
        }

        protected override bool OnExecute(object parameter)
        {
            SafePlcApi.Current.UserRightsManager.UserDatabaseService.ShowLoginDialog(SafePlcApi.Current.WindowProvider);

            return true;
        }

        #endregion
    }
}
