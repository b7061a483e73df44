using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using System.Xml;


using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities.UserRights;
using SafePLC.Core.Settings;
using SafePLC.Core.Utilities;
using SafePLC.Core.Interfaces;


namespace SafePLC.MVVM.Model
{

    /// <summary>
    /// Project document root. Child 0 is always the visual tree and child 1 the logical tree. The
    /// typed accessors below depend on that order.
    /// </summary>
    [DataContract(IsReference = false)]
    class DocumentM : ObjectM, ILockableObjectM
    {
        [DataMember]
        string _savedOnDateAsString;
        [DataMember]
        string _savedToFileFullPath;
        [DataMember]
        string _tempFileFullPath;
        [DataMember]
        Guid? _activeSchemeId;
        [DataMember]
        bool _isGlobalNetworkMode;
        [DataMember]
        List<UserGroup> _userGroups = new List<UserGroup>();
        [DataMember]
        string _libraryBranding;
        [DataMember]
        string _libraryVersion;
        [DataMember]
        string _developerName;
        [DataMember]
        string _comment;
        [DataMember]
        bool _isCompilationDirty = true;
        [DataMember]
        string _deviceGroupId;
        [DataMember]
        string _hashedPassword;
        [DataMember]
        DateTime _lockedTime;
        [DataMember]
        string _lockedBy;
        [DataMember]
        bool _isBrowserFiltered;
        [DataMember]
        LibraryViewSettings _libraryViewSettings;
        [DataMember]
        string _Import;
        [DataMember]
        Dictionary<string, byte[]> _packedDocuments;
        [DataMember]
        Dictionary<string, string> _configurationMappingTocMap;

        public DocumentM(string libraryBranding, string libraryVersion, String deviceGroupId)
        {
            // The attach order is fixed because VisualTreeM and LogicalTreeM read children by
            // index 0 and 1. Attaching in another order would make those casts throw.
            AttachChild(new VisualTreeM(), 0);
            AttachChild(new LogicalTreeM(), 1);

            // A new document starts with a copy of every database group. The false flag is passed
            // on to each copied group.
            List<UserGroup> databaseGroups = SafePlcApi.Current.UserRightsManager.GetUserGroupsFromDatabase();
            UserGroups = databaseGroups.ConvertAll(t => new UserGroup(t, false));

            // The check comes after the trees and groups are built, so a null branding still
            // throws, but only once that work is done.
            if (libraryBranding == null)
                throw new ArgumentNullException("libraryBranding");
            _libraryBranding = libraryBranding;
            _libraryVersion = libraryVersion;
            _deviceGroupId = deviceGroupId;
        }

        public VisualTreeM VisualTreeM
        {
            get { return (VisualTreeM)ChildrenM.ElementAt(0); }
        }

        public LogicalTreeM LogicalTreeM
        {
            get { return (LogicalTreeM)ChildrenM.ElementAt(1); }
        }

        public string SavedOnDateAsString
        {
            get { return _savedOnDateAsString; }
            set
            {
                if (value == _savedOnDateAsString)
                    return;
                Undo.OnChangingField(this, "_savedOnDateAsString", _savedOnDateAsString, value);
                _savedOnDateAsString = value;
            }
        }

        public string SavedToFileFullPath
        {
            get { return _savedToFileFullPath; }
            set
            {
                if (value == _savedToFileFullPath)
                    return;
                Undo.OnChangingField(this, "_savedToFileFullPath", _savedToFileFullPath, value);
                _savedToFileFullPath = value;
            }
        }

        public string TempFileFullPath
        {
            get { return _tempFileFullPath; }
            set
            {
                if (value == _tempFileFullPath)
                    return;
                Undo.OnChangingField(this, "_tempFileFullPath", _tempFileFullPath, value);
                _tempFileFullPath = value;
            }
        }

        /// <summary>
        /// Unlike the neighbouring properties, this setter bypasses undo tracking. Changing the
        /// active scheme is therefore not undoable and does not mark the document dirty.
        /// </summary>
        public Guid? ActiveSchemeId
        {
            get { return _activeSchemeId; }
            set { _activeSchemeId = value; }
        }

        public bool IsGlobalNetworkMode
        {
            get
            {
                return _isGlobalNetworkMode;
            }
            set
            {
                if (value == _isGlobalNetworkMode)
                {
                    return;
                }
                // The two trailing flags appear to map to makeDocumentDirty and forBackupOnly, as
                // spelled out in DeviceGroupId below.
                Undo.OnChangingField(this, "_isGlobalNetworkMode", _isGlobalNetworkMode, value, true, true);
                _isGlobalNetworkMode = value;
            }
        }

        public List<UserGroup> UserGroups
        {
            get { return _userGroups; }
            set { _userGroups = value; }
        }

        public string LibraryBranding
        {
            get { return _libraryBranding; }
        }

        public string LibraryVersion
        {
            get { return _libraryVersion; }
        }

        /// <summary>
        /// DeveloperName, Comment and IsCompilationDirty write the field directly, with no undo
        /// record and no equality check.
        /// </summary>
        public string DeveloperName
        {
            get { return _developerName; }
            set
            {
                _developerName = value;
            }
        }

        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
            }
        }

        public bool IsCompilationDirty
        {
            get { return _isCompilationDirty; }
            set
            {
                _isCompilationDirty = value;
            }
        }

        public string DeviceGroupId
        {
            get { return _deviceGroupId; }
            set
            {
                if (value == _deviceGroupId)
                    return;
                // This is recorded only for backup and marks the document dirty, so it is not
                // meant to appear as a normal user undo step.
                Undo.OnChangingField(this, "_deviceGroupId", _deviceGroupId, value, makeDocumentDirty : true, forBackupOnly : true);
                _deviceGroupId = value;
            }
        }

        public string HashedPassword
        {
            get { return _hashedPassword; }
            private set
            {
                if (_hashedPassword == value)
                    return;
                // The lock fields are recorded the same way as DeviceGroupId, so that locking and
                // unlocking dirty the document.
                Undo.OnChangingField(this, "_hashedPassword", _hashedPassword, value, makeDocumentDirty : true, forBackupOnly : true);
                _hashedPassword = value;
            }
        }

        public DateTime LockedTime
        {
            get { return _lockedTime; }
            private set
            {
                if (_lockedTime == value)
                    return;
                Undo.OnChangingField(this, "_lockedTime", _lockedTime, value, makeDocumentDirty: true, forBackupOnly: true);
                _lockedTime = value;
            }
        }

        public String LockedBy
        {
            get { return _lockedBy; }
            private set
            {
                if (_lockedBy == value)
                    return;
                Undo.OnChangingField(this, "_lockedBy", _lockedBy, value, makeDocumentDirty: true, forBackupOnly: true);
                _lockedBy = value;
            }
        }

        public bool IsBrowserFiltered
        {
            get { return _isBrowserFiltered; }
            set
            {
                if (value == _isBrowserFiltered)
                    return;
                Undo.OnChangingField(this, "_isBrowserFiltered", _isBrowserFiltered, value);
                _isBrowserFiltered = value;
            }
        }

        public LibraryViewSettings LibraryViewSettings
        {
            get { return _libraryViewSettings; }
            set { _libraryViewSettings = value; }
        }

        /// <summary>
        /// XML document created when a SafeP file is imported.
        /// Allows us to show differences between old and new file revisions.
        /// </summary>
        public XmlDocument Import
        {
            // A new XmlDocument is parsed from the stored string on every get, so changes to the
            // returned document are never kept. Call the setter to persist them.
            get
            {
                if (_Import == null)
                    return null;

                var doc = new XmlDocument();
                doc.LoadXml(_Import);
                return doc;
            }
            // The XML is stored as a string so it serialises as plain data. Assigning null throws
            // NullReferenceException instead of clearing the value.
            set { _Import = value.OuterXml; }
        }

        /// <summary>
        /// This is called on when the *Active Document* is saving, so we can
        /// remove objects that should not be saved off the document.
        /// For example, we have a LibraryProperty in the PDM that is a reference to
        /// the System's library.  We don't need to save that off because our system
        /// is already going to be saving it off, and it also adds to the filesize
        /// </summary>
        public override void BeforeSave()
        {
            // Tree references must be pruned before the library view settings are reduced to their
            // document form.
            base.BeforeSave();
            RemoveUserRightsNullReferences();
            LibraryViewSettings = LibraryViewSettings.SaveForDocument();
        }

        /// <summary>
        /// This method updates the current PDM going to be opened
        /// so that any updates to the users list also get updated 
        /// </summary>
        public void UpdateGroupList()
        {
            List<UserGroup> databaseGroups = SafePlcApi.Current.UserRightsManager.GetUserGroupsFromDatabase();
                        
            var pdmGroups = UserGroups;
            // Except compares with UserGroup equality, so groups match by whatever Equals defines
            // rather than by reference.
            UserGroup[] databaseOnly = databaseGroups.Except(pdmGroups).ToArray();

            UserGroup[] pdmOnly = pdmGroups.Except(databaseGroups).ToArray();

            // Groups that exist only in the database are added at the end, and groups that exist
            // only in the document are removed. After both steps the list has the same count as
            // the database list.
            foreach (UserGroup group in databaseOnly)
                pdmGroups.Add(new UserGroup(group, false));
          
            foreach (UserGroup group in pdmOnly)
                pdmGroups.Remove(group);

            // Users are paired with the database group that is equal to each document group, so
            // the order of the two lists does not matter.
            for (int i = 0; i < pdmGroups.Count; i++)
                UpdateUserList(pdmGroups[i], databaseGroups.FirstOrDefault(g => g.Equals(pdmGroups[i])));
        }

        /// <summary>
        /// Determine if the PDM has a password and therefore is locked or not.
        /// </summary>
        /// <returns></returns>
        public bool IsLocked()
        {
            // A document counts as locked exactly when a password hash is stored. ResetPassword
            // clears the hash to null.
            return HashedPassword != null;
        }

        public void SetPassword(string newPassword, string lockedBy)
        {
            HashedPassword = PasswordHash.CreateHash(newPassword);
            // The lock time uses local time, not UTC.
            LockedTime = DateTime.Now;
            LockedBy = lockedBy;
        }

        public bool ValidatePassword(string password)
        {
            // Returns false for a document with no password, so it cannot be used to check an
            // unlocked document.
            return HashedPassword != null && PasswordHash.ValidatePassword(password, HashedPassword);
        }

        /// <summary>
        /// Clears the PDM's password so that the PDM is Unlocked and no longer hidden
        /// </summary>
        public void ResetPassword()
        {
            HashedPassword = null;
            // default(DateTime) marks the document as not locked. The equality check in the setter
            // skips the undo record if the time was already the default.
            LockedTime = new DateTime();
            LockedBy = null;
        }

        public Dictionary<String, List<IBaseProperty>> GetDictionaryOfProperties()
        {
            return null;
        }

        public List<String> AddProperties(Dictionary<String, List<IBaseProperty>> props)
        {
            return null;
        }
        public void ResetProperties()
        {
            return;
        }
        /// <summary>
        /// An existing entry for the same path is replaced. Keys are compared case-sensitively, as
        /// the default dictionary comparer does.
        /// </summary>
        public void AddDocument(string path, byte[] content)
        {
            // The dictionary is created lazily, so documents without packed files serialise it as
            // null.
            if (_packedDocuments == null) _packedDocuments = new Dictionary<string, byte[]>();
            if (_packedDocuments.ContainsKey(path))
            {
                _packedDocuments.Remove(path);
            }
            _packedDocuments.Add(path, content);
        }
        public IEnumerable<string> PackedFileNames
        {
            get { return _packedDocuments != null ? _packedDocuments.Keys.ToList() : new List<string>(); }
        }

        public bool ContainsFile (string path)
        {
            return (_packedDocuments != null && _packedDocuments.ContainsKey(path));
        }

        public byte[] GetDocumentContent(string path)
        {
            if (_packedDocuments != null && _packedDocuments.ContainsKey(path))
            {
                return _packedDocuments[path];
            }
            else
            {
                // A missing file is reported to the user with a message box and then returns null.
                // Do not call this from non-UI or batch code expecting silence.
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox( 
                    LocalizationMgr.GetStringFormat("IDS_Save_SafePMT_Warning_Text", path),
                    LocalizationMgr.GetString("IDS_Save_SafePMT_Warning"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return null;
            }
        }

        internal void AddConfigurationMappingToc(string key, string configurationMappingToc)
        {
            if(_configurationMappingTocMap == null)
            {
                _configurationMappingTocMap = new Dictionary<string,string>();
            }
            if (_configurationMappingTocMap.ContainsKey(key))
            {
                _configurationMappingTocMap.Remove(key);
            }            
            _configurationMappingTocMap.Add(key, configurationMappingToc);
        }

        public Stream GetDocumentContentStream(string filePath)
        {
            var content = GetDocumentContent(filePath);
            // A null stream is returned when the content is missing. The message box has already
            // been shown by then.
            return content != null ? new MemoryStream(content) : null;
        }

        /// <summary>
        /// Writes all documents to disk, using the path specified.
        /// </summary>
        /// <example>
        /// When filename is "c:\somelib\somedoc.SafePLC", documents
        /// will be saved to "c:\somelib\included\..."
        /// </example>
        /// <param name="filename"></param>
        public void SaveDocuments(string filename)
        {
            if (filename == null || _packedDocuments == null)
                return;
            // Only the file name of each stored path is used. Two entries with the same file name
            // in different folders overwrite each other, and the last one enumerated wins.
            string folder = Path.GetDirectoryName(filename) + "\\included";
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            foreach (var path in _packedDocuments.Keys)
            {
                File.WriteAllBytes(folder
                    + "\\"
                    + Path.GetFileName(path), _packedDocuments[path]);
            }
        }

        /// <summary>
        /// This merges the slave and master UserGroup objects
        /// so that when the PDM is opened we are always using the master user list.
        /// </summary>
        /// <param name="documentGroup"></param>
        /// <param name="databaseGroup"></param>

        void UpdateUserList(UserGroup documentGroup, UserGroup databaseGroup)
        {
            // Nulls are skipped. This protects against a null group produced by the pairing
            // in UpdateGroupList.
            if (documentGroup == null || databaseGroup == null)
                return;

            var databaseU = databaseGroup.UserList;
            var documentU = documentGroup.UserList;

            // Users are compared by User equality. Missing users are recreated by name so that
            // they belong to the document group, and their rights start fresh.
            User[] databaseO = databaseU.Except(documentU).ToArray();
            User[] documentO = documentU.Except(databaseU).ToArray();

            foreach (User user in databaseO)
                documentU.Add(new User(user.Name, documentGroup));

            foreach (User user in documentO)
                documentU.Remove(user);
        }

        ///We need to remove any user rights that are applied to an object, but this object got deleted
        void RemoveUserRightsNullReferences()
        {
            foreach (var group in UserGroups)
            {
                foreach (var user in group.UserList)
                {
                    // Keys to remove are collected first. Removing them while enumerating
                    // UserRights would throw InvalidOperationException.
                    var cloneSet = new List<Guid>();

                    foreach (var userRightKey in user.UserRights.Select(t => t.Key))
                    {
                        bool isID = IsObjectPresnetInTree(userRightKey, VisualTreeM) 
                            || IsObjectPresnetInTree(userRightKey, LogicalTreeM);

                        if (!isID)
                            cloneSet.Add(userRightKey);
                    }

                    cloneSet.ForEach((t) => { user.UserRights.Remove(t); });
                }
            }
        }

        /// <summary>
        /// This method passed in the owning id and an owning tree. The tree is travere via DFS
        /// to determine if the id exists
        /// </summary>
        /// <param name="id"></param>
        /// <param name="tree"></param>
        /// <returns></returns>
        bool IsObjectPresnetInTree(Guid id, ObjectM tree)
        {
            // The root node itself is never compared. Only its descendants are searched, so an id
            // equal to a tree root counts as absent.
            if (tree == null) return false;

            var treeChildren = tree.ChildrenM;

            // An explicit stack is used instead of recursion, so deep trees cannot overflow the
            // call stack.
            var stack = new Stack<ObjectM>();

            //Push each node's children to the stack for later transversal
            foreach (var child in treeChildren)
                stack.Push(child);

            //Stack is empty meaning we have searched the whole tree
            while (stack.Count > 0)
            {
                ObjectM node = stack.Pop();

                //Node that owns this UsersRights Object is present return true
                if (node.Id.Equals(id))
                    return true;

                //Else add all the node's children
                foreach (var child in node.ChildrenM)
                    stack.Push(child);
            }

            return false;
        }

        public bool IsHide()
        {
            return false;
        }

        public void SetHide(bool val)
        {
        }
    }
}
