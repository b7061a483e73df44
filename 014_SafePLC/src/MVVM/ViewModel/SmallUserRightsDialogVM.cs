/*
 * Backs a small user-rights dialog that shows the selected visual elements alongside the users of
 * the open document. It reads the current document through SafePlcApi and the active user through
 * MainVM.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel
{
    internal class SmallUserRightsDialogVM : ViewModelBase
    {
        private ObservableCollection<Core.Utilities.UserRights.User> _userList;

        public SmallUserRightsDialogVM(IEnumerable<VisualElementVM> selectionSet)
        {
            // The selection is copied, so later changes to the source sequence are not reflected
            // in Elements.
            this.Elements = new ObservableCollection<ObjectVM>(selectionSet);
        }

        public ObservableCollection<Core.Utilities.UserRights.User> UserList
        {
            get
            {
                if (_userList == null)
                {
                    // Flattens the user lists of every user group into one list. This happens
                    // once, on the first read, so users added later are not included.
                    var result = this.DocumentModel.UserGroups.SelectMany(t => t.UserList);
                    _userList = new ObservableCollection<Core.Utilities.UserRights.User>(result);
                }

                return _userList;
            }

            set
            {
                // Replaces the cached list without raising a property-change notification.
                _userList = value;
            }
        }

        public Core.Utilities.UserRights.User CurrentUser
        {
            get { return MainVM.CurrentUser; }

            set
            {
                // A null assignment is ignored, so clearing the selection in the dialog leaves the
                // current user unchanged.
                if (value != null)
                {
                    MainVM.CurrentUser = value;
                }
            }
        }

        public ObservableCollection<ObjectVM> Elements { get; private set; }

        private Model.DocumentM DocumentModel
        {
            get 
            {
                // Uses whatever document is current at each read, seen as a DocumentVM.
                return ((SafePlcApi.Current.Main.Document as DocumentVM).ModelAsDocumentM);
            }
        }
    }
}
