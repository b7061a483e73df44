using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel;
using SafePLC.Core.Utilities.XmlParse;
using SafePLC.Core.Settings;
using System.Collections.ObjectModel;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.View.Dialogs;
using MsgBox = SafePLC.MVVM.ViewModel.MessageBoxVM;
using MsgRes = SafePLC.MVVM.View.Dialogs.MessageResult;
using SafePLC.Core.Utilities.UserRights;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Project document: the visual and logical trees, user groups with per-object rights, the
    /// password lock and save details, serialized through the DataMember fields.
    /// </summary>
    [DataContract]
    internal class DocumentM : ObjectM, ILockableObjectM
    {
        #region Serialized

        [DataMember]
        private string _savedOnDateAsString;

        [DataMember]
        private string _savedToFileFullPath;

        [DataMember]
        private bool _isCompilationDirty = true;

        [DataMember]
        private bool _isAutoArrangeActivated = true;

        [DataMember]
        private Guid? _activeSchemeId;

        [DataMember]
        private bool _isGlobalNetworkMode = false;

        /// <summary>
        /// List of User Groups in the page. Contains inforamtion about corresponding users.
        /// </summary>
        [DataMember]
        private List<UserGroup> _userGroups = new List<UserGroup>();

        [DataMember]
        private string _libraryBranding;

        [DataMember]
        private string _libraryVersion;

        [DataMember]
        private string _developerName;

        [DataMember]
        private string _comment;

        [DataMember]
        private string _deviceGroupId;

        [DataMember]
        private string _hashedPassword;

        [DataMember]
        private DateTime _lockedTime;

        [DataMember]
        private string _lockedBy;

        [DataMember]
        private bool _isBrowserFiltered;

        [DataMember]
        private LibraryViewSettings _libraryViewSettings;

        [DataMember]
        private string _creationDateAsString;

        [DataMember]
        private string _licenceID;

        #endregion Serialized

        #region Public Props
        public VisualTreeM VisualTreeM
        {
            get
            {
                // Relies on the constructor attaching the visual tree at index 0 and the logical
                // tree at index 1.
                return (VisualTreeM)this.ChildrenM.ElementAt<ObjectM>(0);
            }
        }

        public LogicalTreeM LogicalTreeM
        {
            get
            {
                return (LogicalTreeM)this.ChildrenM.ElementAt<ObjectM>(1);
            }
        }

        public string SavedOnDateAsString
        {
            get { return this._savedOnDateAsString; }
            set
            {
                if (value == this._savedOnDateAsString) return;
                // Undo receives the field by name; keep the string in step with the field if it is
                // renamed. Properties set without Undo, such as ActiveSchemeId, are not recorded.
                Undo.OnChangingField(this, "_savedOnDateAsString", this._savedOnDateAsString, value, true, false);
                this._savedOnDateAsString = value;
            }
        }

        public string CreationDateAsString
        {
            get { return this._creationDateAsString; }
            set
            {
                if (value == this._creationDateAsString) return;
                Undo.OnChangingField(this, "_creationDateAsString", this._creationDateAsString, value, true, false);
                this._creationDateAsString = value;
            }
        }

        public string SavedToFileFullPath
        {
            get { return this._savedToFileFullPath; }
            set
            {
                if (value == this._savedToFileFullPath) return;
                Undo.OnChangingField(this, "_savedToFileFullPath", this._savedToFileFullPath, value, true, false);
                this._savedToFileFullPath = value;
            }
        }

        public string LicenceID
        {
            get { return this._licenceID; }
            set
            {
                if (value == this._licenceID) return;
                Undo.OnChangingField(this, "_licenceID", this._licenceID, value, true, false);
                this._licenceID = value;
            }
        }

        public Guid? ActiveSchemeId
        {
            get { return _activeSchemeId; }
            set { _activeSchemeId = value; }
        }

        /// <summary>
        /// If true, global network mode for page is activated
        /// </summary>
        public bool IsGlobalNetworkMode
        {
            get { return _isGlobalNetworkMode; }
            set
            {
                if (value == _isGlobalNetworkMode) return;

                Undo.OnChangingField(this, "_isGlobalNetworkMode", this._isGlobalNetworkMode, value, true, true);
                _isGlobalNetworkMode = value;
            }
        }

        /// <summary>
        /// List of User Groups in the page. Contains inforamtion about corresponding users.
        /// </summary>
        public List<UserGroup> UserGroups
        {
            get { return this._userGroups; }
            set { this._userGroups = value; }
        }

        public string LibraryBranding { get { return _libraryBranding; } }

        public string LibraryVersion
        {
            get { return this._libraryVersion; }
            set { this._libraryVersion = value; }
        }

        public string DeveloperName
        {
            get { return this._developerName; }
            set { this._developerName = value; }
        }

        public string  Comment
        {
            get { return this._comment; }
            set { this._comment = value; }
        }

        public bool IsCompilationDirty
        {
            get { return this._isCompilationDirty; }
            set { this._isCompilationDirty = value; }
        }

        public bool IsAutoArrangeActivated
        {
            get { return this._isAutoArrangeActivated; }
            set { this._isAutoArrangeActivated = value; }
        }

        public string DeviceGroupId
        {
            get { return this._deviceGroupId; }
            set
            {
                if (value == this._deviceGroupId) return;
                Undo.OnChangingField(this, "_deviceGroupId", this._deviceGroupId, value, true, true);
                this._deviceGroupId = value;
            }
        }

        public string HashedPassword
        {
            get { return this._hashedPassword; }
            private set
            {
                if (this._hashedPassword == value) return;
                Undo.OnChangingField(this, "_hashedPassword", this._hashedPassword, value, true, true);
                this._hashedPassword = value;
            }
        }

        public DateTime LockedTime
        {
            get { return this._lockedTime; }
            private set
            {
                if (this._lockedTime == value) return;
                Undo.OnChangingField(this, "_lockedTime", this._lockedTime, value, true, true);
                this._lockedTime = value;
            }
        }

        public string LockedBy
        {
            get { return this._lockedBy; }
            private set
            {
                if (this._lockedBy == value) return;
                Undo.OnChangingField(this, "_lockedBy", this._lockedBy, value, true, true);
                this._lockedBy = value;
            }
        }

        public bool IsBrowserFiltered
        {
            get { return this._isBrowserFiltered; }
            set
            {
                if (value == this._isBrowserFiltered) return;
                Undo.OnChangingField(this, "_isBrowserFiltered", this._isBrowserFiltered, value, true, false);
                this._isBrowserFiltered = value;
            }
        }

        public LibraryViewSettings LibraryViewSettings
        {
            get { return this._libraryViewSettings; }
            set { this._libraryViewSettings = value; }
        } 

        #endregion Public Props

        #region Public Methods

        public DocumentM(string libraryBranding, string libraryVersion, string deviceGroupId)
        {
            // Order matters: VisualTreeM and LogicalTreeM read the children by these indexes.
            this.AttachChild(new VisualTreeM(), 0);
            this.AttachChild(new LogicalTreeM(), 1);
            // Groups are copied from the user database before the branding check, so a null
            // branding throws only after that query.
            this.UserGroups = SafePlcApi.Current.UserRightsManager.GetUserGroupsFromDatabase().ConvertAll<UserGroup>(t => new UserGroup(t, false));
            if (libraryBranding == null)
            {
                throw new ArgumentNullException("libraryBranding");
            }
            _libraryBranding = libraryBranding;
            this._libraryVersion = libraryVersion;
            _deviceGroupId = deviceGroupId;
        }

        /// <summary>
        /// Method which Save some information before serialization is done.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();

            // Rights for objects no longer in either tree are dropped before serialization, and
            // view settings are captured anew on every save.
            this.RemoveUserRightsNullReferences();
            this.LibraryViewSettings = LibraryViewSettings.SaveForDocument();
        }

        /// <summary>
        /// Brings the document's groups and their users in line with the database. Matching uses
        /// UserGroup equality, and the list is changed in place, so references to UserGroups stay
        /// valid.
        /// </summary>
        public void UpdateGroupList()
        {
            // gets database group list
            List<UserGroup> databaseGroup = SafePlcApi.Current.UserRightsManager.GetUserGroupsFromDatabase();
            // gets document group list
            List<UserGroup> documentGroup = this.UserGroups;

            // create reciprocal lists
            // groups that are present in database but absent in document
            UserGroup[] intoDocsList = databaseGroup.Except(documentGroup).ToArray();

            // groups that are absent in database but present in document
            UserGroup[] delFromDocsList = documentGroup.Except(databaseGroup).ToArray();

            // add groups to document
            foreach (UserGroup group in intoDocsList)
            {
                // Both difference sets are taken with ToArray before either loop, so documentGroup
                // is not changed while Except still reads it. New groups are added as copies.
                documentGroup.Add(new UserGroup(group, false));
            }

            // del groups from document
            foreach (UserGroup group in delFromDocsList)
            {
                documentGroup.Remove(group);
            }

            // Runs after additions and removals, so newly added groups also get their users merged
            // from the database group.
            for (int i = 0; i < documentGroup.Count; ++i)
            {
                UserGroup matchingGroup = databaseGroup.FirstOrDefault(g => g.Equals(documentGroup[i]));
                if (matchingGroup != null)
                {
                    UpdateUserList(documentGroup[i], matchingGroup);
                }
            }
        }

        /// <summary>
        /// Locked state is only the presence of a hash; ResetPassword clears it together with the
        /// lock time and owner.
        /// </summary>
        public bool IsLocked()
        {
            return this.HashedPassword != null;
        }

        public void SetPassword(string newPassword, string lockedBy)
        {
            this.HashedPassword = PasswordHash.CreateHash(newPassword);
            // Local time of the machine that sets the lock.
            this.LockedTime = DateTime.Now;
            this.LockedBy = lockedBy;
        }

        public bool ValidatePassword(string password)
        {
            // An unlocked document accepts no password, not even an empty one.
            return this.HashedPassword != null && PasswordHash.ValidatePassword(password, this.HashedPassword);
        }

        public void ResetPassword()
        {
            this.HashedPassword = null;
            this.LockedTime = default(DateTime);
            this.LockedBy = null;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Users are matched by User equality; added users are new objects owned by the document
        /// group, not the database ones.
        /// </summary>
        private void UpdateUserList(UserGroup documentGroup, UserGroup databaseGroup)
        {
            // gets database user list
            List<User> databaseUser = databaseGroup.UserList;
            // gets document user list
            List<User> documentUser = documentGroup.UserList;

            // create reciprocal lists
            // users that are present in database but absent in document
            User[] intoDocsList = databaseUser.Except(documentUser).ToArray();
            // users that are absent in database but present in document
            User[] delFromDocsList = documentUser.Except(databaseUser).ToArray();

            // add users to document
            foreach (User user in intoDocsList)
            {
                documentUser.Add(new User(user.Name, documentGroup));
            }
            // del users from document
            foreach (User user in delFromDocsList)
            {
                documentUser.Remove(user);
            }
        }

        /// <summary>
        /// Keeps saved rights only for objects still in the visual or logical tree. Each id costs a
        /// walk of both trees, so the work grows with the number of rights times the tree size.
        /// </summary>
        private void RemoveUserRightsNullReferences()
        {
            foreach (UserGroup group in this.UserGroups)
            {
                foreach (User user in group.UserList)
                {
                    //id to delete from user rights
                    List<Guid> toRemove = new List<Guid>();
                    
                    foreach (Guid id in user.UserRights.Select(t => t.Key))
                    {
                        bool isObjectPresent = IsObjectPresnetInTree(id, this.VisualTreeM) || IsObjectPresnetInTree(id, this.LogicalTreeM);
                        if (!isObjectPresent)
                        {
                            toRemove.Add(id);
                        }
                    }

                    // Removal waits until the keys have been read, so UserRights is not changed
                    // while it is being enumerated.
                    toRemove.ForEach(t =>
                    {
                        user.UserRights.Remove(t);
                    });
                }
            }
        }

        /// <summary>
        /// Depth-first search with an explicit stack, so deep trees need no recursion; the root
        /// itself is not compared, only its descendants.
        /// </summary>
        private bool IsObjectPresnetInTree(Guid id, ObjectM tree)
        {
            ObservableCollection<ObjectM> children = tree.ChildrenM;
            Stack<ObjectM> objectsForSearch = new Stack<ObjectM>();
            foreach (ObjectM child in children)
            {
                objectsForSearch.Push(child);
            }
            while (objectsForSearch.Count > 0)
            {
                ObjectM temp = objectsForSearch.Pop();
                if (temp.Id.Equals(id))
                {
                    return true;
                }
                else
                {
                    foreach (ObjectM child in temp.ChildrenM)
                    {
                        objectsForSearch.Push(child);
                    }
                }
            }
            return false;
        }

        #endregion Private Methods
    }
}
