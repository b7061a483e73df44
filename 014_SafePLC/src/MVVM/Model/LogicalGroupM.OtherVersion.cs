/*
 * Models a group of logical items that owns its own sheet, can be locked with a password, and can
 * be exported to the library as a stored group. Each lock field changes through the undo framework
 * before the field is assigned. When the group is cloned, the sheet goes through the clone manager
 * and each group interface clone is pointed at the clone of its visual connector. Loading restores
 * library references for the group, its icon, and a sheet that has no parent.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    class LogicalGroupM : LogicalItemM, ILockableObjectM, ILibExportableObjectM, ICloneableObj
    {
        /// <summary>
        /// Each new group gets a fresh sheet whose Owner is this group.
        /// </summary>
        public LogicalGroupM(int version, ElementData elementData, string instanceLogicalType)
            : base(version, elementData, instanceLogicalType)
        {
            _sheet = new SheetM { Owner = this };
        }

        /// <summary>
        /// After the base clone, the sheet is cloned through the same manager; then, for every
        /// group interface child, the cloned interface's GroupVisualConnectorM is set to the clone
        /// of the original's connector, both found with mgr.CloneOf, so the copy does not point
        /// back at the original's connector.
        /// </summary>
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            LogicalGroupM res = (LogicalGroupM)base.Clone(mgr);
            res._sheet = (SheetM)mgr.Clone(_sheet);

            var myInterfaces = from element in ChildrenM
                               where element is LogicalGroupInterfaceM
                               select element;
            foreach(LogicalGroupInterfaceM interf in myInterfaces)
            {
                LogicalGroupInterfaceM clone = (LogicalGroupInterfaceM)mgr.CloneOf(interf);
                clone.GroupVisualConnectorM = (VisualConnectorM)mgr.CloneOf(interf.GroupVisualConnectorM);
            }

            return res;
        }

        public SheetM SheetM
        {
            get
            {
                return _sheet;
            }
        }

        /// <summary>
        /// Null means unlocked; IsLocked and ValidatePassword both read it.
        /// </summary>
        public string HashedPassword
        {
            get
            {
                return _hashedPassword;
            }
            private set
            {
                // Equal values skip the undo call; the same check guards the other lock setters.
                if(_hashedPassword == value)
                    return;
                Undo.OnChangingField(this, "_hashedPassword", _hashedPassword, value);
                _hashedPassword = value;
            }
        }

        public DateTime LockedTime
        {
            get
            {
                return _lockedTime;
            }
            private set
            {
                if(_lockedTime == value)
                    return;
                Undo.OnChangingField(this, "_lockedTime", _lockedTime, value);
                _lockedTime = value;
            }
        }

        public string LockedBy
        {
            get
            {
                return _lockedBy;
            }
            private set
            {
                if(_lockedBy == value)
                    return;
                Undo.OnChangingField(this, "_lockedBy", _lockedBy, value);
                _lockedBy = value;
            }
        }
        
        public string CreatedFromLibStoredObjectId
        {
            get
            {
                return _createdFromLibStoredObjectId;
            }
            set
            {
                if(_createdFromLibStoredObjectId == value)
                    return;
                Undo.OnChangingField(this, "_createdFromLibStoredObjectId", _createdFromLibStoredObjectId, value);
                _createdFromLibStoredObjectId = value;
            }
        }

        /// <summary>
        /// Unlike a device, a group can always be exported.
        /// </summary>
        public bool CanExportToLibrary
        {
            get
            {
                return true;
            }
        }

        public string CustomIconName { get; set; }

        public void MigrateExportableObjectByLibrary()
        {
        }

        public bool IsLocked()
        {
            return HashedPassword != null;
        }

        public bool IsHide()
        {
            return _isHide;
        }

        /// <summary>
        /// Hash first, then the lock time and the user, each through its undoable setter.
        /// </summary>
        public void SetPassword(string newPassword, string lockedBy)
        {
            HashedPassword = PasswordHash.CreateHash(newPassword);
            LockedTime = DateTime.Now;
            LockedBy = lockedBy;
        }

        public void SetHide(bool val)
        {
            _isHide = val;
        }

        /// <summary>
        /// An unlocked group rejects every password.
        /// </summary>
        public bool ValidatePassword(string password)
        {
            if(HashedPassword == null)
                return false;
            return PasswordHash.ValidatePassword(password, HashedPassword);
        }

        /// <summary>
        /// Clears all three lock fields, leaving the same state as a group never locked.
        /// </summary>
        public void ResetPassword()
        {
            HashedPassword = null;
            LockedTime = default(DateTime);
            LockedBy = null;
        }

        /// <summary>
        /// The exported type is set to LibraryStoredGroup before the export runs, so it is set even
        /// when the export returns false.
        /// </summary>
        public bool ExportToLibrary(out Type exportedLibraryType, bool forceToOverrideExisting = false)
        {
            exportedLibraryType = typeof(LibraryStoredGroup);
            return LibraryStoredGroup.ExportToLibrary(this, forceToOverrideExisting);
        }

        /// <summary>
        /// Unlike a device, every visual element with an IDP_Icon property gets the icon, not only
        /// the first.
        /// </summary>
        public void SetCustomIconForVisuals(string pathToFolder, string nameWithExt)
        {
            foreach(VisualElementM item in VisualElementsM)
            {
                PropertyIcon icon = item.Property("IDP_Icon") as PropertyIcon;
                if(icon != null)
                {
                    icon.PathToFolder = pathToFolder;
                    icon.Value = nameWithExt;
                }
            }
        }

        public override void SetReferencesToLibraryObjects()
        {
            base.SetReferencesToLibraryObjects();

            // set path to my custom icon
            if(CreatedFromLibStoredObjectId != null)
            {
                string logError = null;
                LibraryStoredObject libraryGroup = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(CreatedFromLibStoredObjectId, ref logError) as LibraryStoredObject;
                // A library object that cannot be found leaves the icons unchanged.
                if(libraryGroup != null)
                    SetCustomIconForVisuals(libraryGroup.PathToFolder, libraryGroup.LibraryIcon);
            }
            
            // set reference for Sheet contained in this group
            // it is needed for load document
            if(this.SheetM != null && this.SheetM.ParentM == null)
                this.SheetM.SetReferencesToLibraryObjects();
        }

        [DataMember]
        private SheetM _sheet;

        [DataMember]
        private string _hashedPassword;

        [DataMember]
        private string _createdFromLibStoredObjectId;

        [DataMember]
        private DateTime _lockedTime;

        [DataMember]
        private string _lockedBy;

        /// <summary>
        /// Serialized hide flag that IsHide and SetHide read and write directly, without undo.
        /// </summary>
        [DataMember]
        private bool _isHide;
    }
}
