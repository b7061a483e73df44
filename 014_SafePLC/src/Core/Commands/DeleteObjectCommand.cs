/*
 * Deletes one object view-model from the active document as an undoable step. The command
 * parameter carries the ObjectVM. Before execution, the undo label is rebuilt with the object's
 * name. Activation then checks that the object can be deleted and asks the user to confirm.
 * Execution hands the object's deletable part to ObjectVM.DeleteObjects. CanExecute requires a
 * writable active document and an object the user may delete.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model.Document.Base;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.Model.Document;

namespace SafePLC.Core.Commands
{
    class DeleteObjectCommand : UndoBaseCommand
    {
        #region Constructors

        public DeleteObjectCommand()
            : base("IDS_Undo_Delete_Object")
        {
            // Binds the Delete key without modifiers, with a localized display text for the key.
            this.Gesture = new KeyGesture(Key.Delete, ModifierKeys.None, LocalizationMgr.GetString("IDS_Key_Del"));
        }

        #endregion

        protected override bool OnPreExecute(object parameter)
        {
            var deleteObj = parameter as ObjectVM;
            if (deleteObj == null)
                return false;

            // Replaces the generic undo name from the constructor so the undo entry names the
            // object being deleted.
            this.UndoName = LocalizationMgr.GetStringFormat("IDS_Undo_Delete_Object", deleteObj.ObjectToDelete.Name);
            return base.OnPreExecute(parameter);
        }

        protected override bool OnActivate(object parameter)
        {
            var deleteObj = parameter as ObjectVM;
            if (deleteObj == null)
                return false;

            string mes;
            // Checked again at activation so the user is shown why nothing happens. Returning
            // false stops the command before any change is made.
            if (!deleteObj.CanBeDeletedByUser)
            {
                mes = LocalizationMgr.GetString("IDS_Item_Cannot_Delete") + "\n\n" + deleteObj.ObjectToDelete.Name;
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(mes, "IDS_Delete", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            mes = LocalizationMgr.GetString("IDS_Sure_About_Delete") + "\n\n" + deleteObj.ObjectToDelete.Name;
            // Any result other than OK, including closing the dialog, cancels the deletion before
            // base activation runs.
            if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(mes, "IDS_Delete", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) != MessageBoxResult.OK)
                return false;

            return base.OnActivate(parameter);
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            if (ActiveDocument == null)
                return false;

            if (!ActiveDocument.CanWrite)
                return false;

            var obj = parameter as ObjectVM;

            if (obj == null)
                return false;

            return obj.CanBeDeletedByUser;
        }

        protected override bool OnExecute(object parameter)
        {
            var objVm = parameter as ObjectVM;
            if (objVm == null)
                return false;

            // The single object is wrapped in a list because DeleteObjects takes a collection. Its
            // result becomes the command's result.
            return ObjectVM.DeleteObjects(new List<IDeletableObj> { objVm.ObjectToDelete }, ActiveDocument);
        }
    }
}
