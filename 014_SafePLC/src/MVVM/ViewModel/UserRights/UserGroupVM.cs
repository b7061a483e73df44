/*
 * Exposes a user group's default read, write and link permissions for binding. Each setter writes
 * to the group's DefaultPermissions and then raises the same property name on the main document
 * view model through RaisePropertyChangedPublic, which also records it for undo. No change is
 * raised on this object.
 */
using SafePLC.Core.Utilities.UserRights;
using GalaSoft.MvvmLight;

namespace SafePLC.MVVM.ViewModel.UserRights
{
    class UserGroupVM : ViewModelBase
    {
        public UserGroupVM(UserGroup group)
        {
            this.Group = group;
        }

        /// <summary>
        /// Getters dereference Group.DefaultPermissions, so the group passed to the constructor
        /// must be non-null.
        /// </summary>
        public UserGroup Group
        {
            get;
            set;
        }

        public bool CanRead
        {
            get
            {
                return Group.DefaultPermissions.CanRead;
            }
            set
            {
                Group.DefaultPermissions.CanRead = value;
                SafePlcApi.Current.MainVM.DocVM.RaisePropertyChangedPublic("CanRead");
            }
        }
        public bool CanWrite
        {
            get
            {
                return Group.DefaultPermissions.CanWrite;
            }
            set
            {
                Group.DefaultPermissions.CanWrite = value;
                SafePlcApi.Current.MainVM.DocVM.RaisePropertyChangedPublic("CanWrite");
            }
        }
        public bool CanLink
        {
            get
            {
                return Group.DefaultPermissions.CanLink;
            }
            set
            {
                Group.DefaultPermissions.CanLink = value;
                SafePlcApi.Current.MainVM.DocVM.RaisePropertyChangedPublic("CanLink");
            }
        }
    }
}
