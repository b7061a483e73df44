/*
 * Feeds the user rights dialog from the current document's user groups: a flat user list, one
 * UserGroupVM per group, and the current user stored on MainVM. Both lists are built on first read
 * and then kept, so later changes to the document's groups do not appear unless a new collection
 * is assigned.
 */
using SafePLC.Core.Utilities.UserRights;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;

namespace SafePLC.MVVM.ViewModel
{
    internal class UserRightsDialogVM : ViewModelBase
    {
        private ObservableCollection<User> _userList;
        private ObservableCollection<ViewModel.UserRights.UserGroupVM> _groupList;

        public ObservableCollection<User> UserList
        {
            get
            {
                if(_userList == null)
                {
                    // Users are flattened in group order; a user listed in two groups appears
                    // twice.
                    IEnumerable<User> users = DocumentModel.UserGroups.SelectMany((t)=>t.UserList);
                    _userList = new ObservableCollection<User>(users);
                }

                return _userList;
            }
            set
            {
                _userList = value;
            }
        }

        public ObservableCollection<ViewModel.UserRights.UserGroupVM> GroupList
        {
            get
            {
                if (_groupList == null)
                {
                    // Each UserGroupVM wraps the model's own UserGroup, so permission edits in the
                    // dialog go straight into the document.
                    List<ViewModel.UserRights.UserGroupVM> groups = DocumentModel.UserGroups.ConvertAll<ViewModel.UserRights.UserGroupVM>((t) => new ViewModel.UserRights.UserGroupVM(t));

                    _groupList = new ObservableCollection<ViewModel.UserRights.UserGroupVM>();
                    groups.ForEach((t) => { _groupList.Add(t); });
                }
                return _groupList;
            }
            set
            {
                _groupList = value;
            }
        }

        public User CurrentUser
        {
            get
            {
                return MainVM.CurrentUser;
            }
            set
            {
                // A null selection is ignored, so clearing the selection in the dialog keeps the
                // current user.
                if(value != null)
                {
                    MainVM.CurrentUser = value;
                }
            }
        }

        private Model.DocumentM DocumentModel
        {
            // The current document must be a DocumentVM; the 'as' cast yields null otherwise and
            // the member access throws.
            get { return (SafePlcApi.Current.Main.Document as ViewModel.Document.DocumentVM).ModelAsDocumentM; }
        }
    }
}
