using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model.Document.Base;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Device that is a master, slave or complex device, depending on its instance logical type. It
    /// can be password-locked, is never hidden, and can be exported to the library only when
    /// complex.
    /// </summary>
    [DataContract]
    class LogicalDeviceM : LogicalElementM, ILibExportableObjectM, ICloneableObj, ILockableObjectM
    {
        public LogicalDeviceM(int version, ElementData elementData, string instanceLogicalType)
            : base(version, elementData, instanceLogicalType)
        {
            // DevType is not a DataMember, so it is derived here for new devices and again after
            // deserialization.
            SetDevTypeByInstanceLogicalType();
        }

        /// <summary>
        /// Deserialization does not run the constructor, so DevType must be recomputed here or it
        /// would stay at its default.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            SetDevTypeByInstanceLogicalType();
        }

        public ResourceCheckerM ResourceChecker
        {
            get
            {
                return _resourceChecker;
            }
        }

        public UndoObservableDictionary<string, string> FoldersNames
        {
            get
            {
                return _foldersNames;
            }
        }

        public string HashedPassword
        {
            get
            {
                return _hashedPassword;
            }
            private set
            {
                if(_hashedPassword == value)
                    return;
                Undo.OnChangingField(this, "_hashedPassword", _hashedPassword, value);
                _hashedPassword = value;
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
        /// DevType keeps its default when the instance type contains none of the three markers.
        /// </summary>
        public LogicalDeviceTypeM DevType { get; private set; }
        public string CustomIconName { get; set; }

        public List<EncoderCombinationM> EncoderCombinations
        {
            get
            {
                return _encoderCombinations;
            }
            private set
            {
                Undo.OnChangingField(this, "_encoderCombinations", _encoderCombinations, value);
                _encoderCombinations = value;
            }
        }
        
        public List<string> PropertiesForReloadEncoderCombs
        {
            get
            {
                return _propertiesForReloadEncoderCombs;
            }
            private set
            {
                Undo.OnChangingField(this, "_propertiesForReloadEncoderCombs", _propertiesForReloadEncoderCombs, value);
                _propertiesForReloadEncoderCombs = value;
            }
        }

        public DeviceConfigurationM DeviceConfiguration
        {
            get
            {
                return _deviceConfiguration;
            }
            set
            {
                _deviceConfiguration = value;
            }
        }

        public IEnumerable<VisualItemM> VisualItemsM
        {
            get
            {
                return VisualElementsM.OfType<VisualItemM>();
            }
        }

        public bool IsDummyDevice
        {
            get
            {
                // This requires the device to have a definition, since the result of GetDefinition
                // is read directly.
                return (GetDefinition().Id == "ID_Dev_Dummy");
            }
        }

        public bool IsMaster
        {
            get
            {
                return DevType == LogicalDeviceTypeM.Master;
            }
        }

        public bool IsSlave
        {
            get
            {
                return DevType == LogicalDeviceTypeM.Slave;
            }
        }

        public bool IsComplex
        {
            get
            {
                return DevType == LogicalDeviceTypeM.Complex;
            }
        }

        public bool IsDecentralSlave
        {
            get
            {
                // A slave whose instance type contains either of the two decentral markers.
                return (this.DevType == LogicalDeviceTypeM.Slave) && (this.InstanceLogicalType.Contains("SlaveDeviceDecentralAxis") || this.InstanceLogicalType.Contains("SlaveDeviceDecentralIO"));
            }
        }

        public bool CanExportToLibrary
        {
            get
            {
                // ExportToLibrary checks this first, so only complex devices are ever exported.
                return DevType == LogicalDeviceTypeM.Complex;
            }
        }

        public ComplexProfileM ComplexProfileCache { get; set; }

        public ExportTreeM ExportTreeM
        {
            get
            {
                // The first ExportTreeM child, or null when there is none.
                return ChildrenM.OfType<ExportTreeM>().FirstOrDefault();
            }
        }

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            LogicalDeviceM res = (LogicalDeviceM)base.Clone(mgr);
            res._resourceChecker = (ResourceCheckerM)mgr.Clone(_resourceChecker);
            // Folder names are copied into a new dictionary, so editing the clone does not change
            // the source.
            res._foldersNames = new UndoObservableDictionary<string, string>();
            if(_foldersNames != null)
                foreach(var item in _foldersNames)
                    res._foldersNames.Add(item.Key, item.Value);

            if(_encoderCombinations != null)
                res._encoderCombinations = _encoderCombinations.ToList();

            // Each combination is cloned through mgr. A null clone is dropped, so the clone's list
            // can be shorter than the source list.
            if(_encoderCombinations != null)
            {
                List<EncoderCombinationM> clones =
                    new List<EncoderCombinationM>(_encoderCombinations.Count());
                foreach(EncoderCombinationM item in _encoderCombinations)
                {
                    EncoderCombinationM clone = (EncoderCombinationM)mgr.Clone(item);
                    if(clone != null)
                        clones.Add(clone);
                }

                res._encoderCombinations = clones;
            }

            // A fresh list, so the source and the clone do not share reload property names.
            if(_propertiesForReloadEncoderCombs != null)
                res._propertiesForReloadEncoderCombs =
                    new List<string>(PropertiesForReloadEncoderCombs);

            // A cloned device starts without a device configuration.
            res._deviceConfiguration = null;
            return res;
        }

        public void MigrateExportableObjectByLibrary()
        {
        }

        public void AddEncoderCombinations(
            IEnumerable<EncoderCombinationM> encoderCombinations,
            IEnumerable<string> propertiesForReloadEncoderCombs)
        {
            // Both sequences are copied into new lists, so later changes by the caller do not
            // reach the device. A null argument throws from the List constructor.
            EncoderCombinations = new List<EncoderCombinationM>(encoderCombinations);
            PropertiesForReloadEncoderCombs = new List<string>(propertiesForReloadEncoderCombs);
        }

        public bool IsLocked()
        {
            return HashedPassword != null;
        }

        public bool IsHided()
        {
            return false;
        }

        public void SetPassword(string newPassword, string lockedBy)
        {
            // Same lock scheme as groups: only the hash is kept, and each field change goes
            // through Undo.
            HashedPassword = PasswordHash.CreateHash(newPassword);
            LockedTime = DateTime.Now;
            LockedBy = lockedBy;
        }

        public bool ValidatePassword(string password)
        {
            // A device that is not locked rejects every password.
            if(HashedPassword == null)
                return false;
            return PasswordHash.ValidatePassword(password, HashedPassword);
        }

        public void ResetPassword()
        {
            HashedPassword = null;
            LockedTime = default(DateTime);
            LockedBy = null;
        }

        /// <summary>
        /// export device to Library
        /// </summary>
        public bool ExportToLibrary(out Type exportedLibraryType, bool forceToOverrideExisting = false)
        {
            // The out type stays null whenever the export is refused before a profile is built.
            exportedLibraryType = null;

            if(! CanExportToLibrary)
                return false;

            // A root document is needed because the profile is built from its visual tree.
            DocumentM doc = RootDocument;
            if(doc == null)
                return false;

            ComplexProfileM profile = new ComplexProfileM(this, doc.VisualTreeM);
            return profile.ExportToLibrary(out exportedLibraryType, forceToOverrideExisting);
        }

        public void SetCustomIconForVisuals(string pathToFolder, string nameWithExt)
        {
            // Unlike a group, a device puts the icon only on its first visual item whose
            // DropTarget is Wiring.
            VisualItemM visItem = VisualItemsM.FirstOrDefault(visItem2 => visItem2.DropTarget == SchemeTypeM.Wiring);
            if(visItem != null)
            {
                PropertyIcon icon = visItem.Property("IDP_Icon") as PropertyIcon;
                if(icon != null)
                {
                    icon.PathToFolder = pathToFolder;
                    icon.Value = nameWithExt;
                }
            }
        }

        /// <summary>
        /// after the model is deserialized it needs to find shared data from Library by unique id
        /// (example, LibraryItem_Data). this method sets references to these data.
        /// </summary>
        public override void SetReferencesToLibraryObjects()
        {
            base.SetReferencesToLibraryObjects();

            // set path to my custom icon
            if(CreatedFromLibStoredObjectId != null)
            {
                string logError = null;
                LibraryStoredObject libraryGroup = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(CreatedFromLibStoredObjectId, ref logError) as LibraryStoredObject;
                if(libraryGroup != null)
                    SetCustomIconForVisuals(libraryGroup.PathToFolder, libraryGroup.LibraryIcon);
            }
        }

        public bool IsNetworkSupported(string networkKind)
        {
            // A device supports a network kind exactly when it has the dynamic property that
            // NetworkVM names for that kind.
            string propName = NetworkVM.GetNetworkPropertyName(networkKind);
            return HasDynamicProperty(propName);
        }

        /// <summary>
        /// Lazily yields the sheets owned by this device that sit directly under schemes of the
        /// root visual tree. The sequence is empty when the device has no root document.
        /// </summary>
        public IEnumerable<SheetM> GetAllMySheets()
        {
            DocumentM root = RootDocument;
            if (root == null)
                yield break;

            foreach (var scheme in root.VisualTreeM.ChildrenM.OfType<SchemeM>())
            {
                foreach (var sheet in scheme.ChildrenM.OfType<SheetM>())
                {
                    if (sheet.Owner != this)
                        continue;

                    yield return sheet;
                }
            }
        }

        /// <summary>
        /// Order matters: "MasterDevice" is tested first, then "SlaveDevice", then "ComplexDevice".
        /// A type containing several markers takes the first match, and the test is case-sensitive.
        /// </summary>
        private void SetDevTypeByInstanceLogicalType()
        {
            if(this.InstanceLogicalType.Contains("MasterDevice"))
            {
                DevType = LogicalDeviceTypeM.Master;
                return;
            }

            if (this.InstanceLogicalType.Contains("SlaveDevice"))
            {
                DevType = LogicalDeviceTypeM.Slave;
                return;
            }

            if(this.InstanceLogicalType.Contains("ComplexDevice"))
            {
                DevType = LogicalDeviceTypeM.Complex;
            }
        }

        /// <summary>
        /// The initializer runs only for new devices. A deserialized device gets the stored value,
        /// or null if none was stored, which Clone allows for.
        /// </summary>
        [DataMember]
        private UndoObservableDictionary<string, string> _foldersNames =
            new UndoObservableDictionary<string, string>();

        [DataMember]
        private List<EncoderCombinationM> _encoderCombinations;

        [DataMember]
        private List<string> _propertiesForReloadEncoderCombs;

        [DataMember]
        private DeviceConfigurationM _deviceConfiguration;

        [DataMember]
        private string _hashedPassword;

        [DataMember]
        private string _createdFromLibStoredObjectId;

        [DataMember]
        private string _lockedBy;

        [DataMember]
        private DateTime _lockedTime;

        /// <summary>
        /// The initializer applies only to new devices. Deserialized ones take the stored checker.
        /// </summary>
        [DataMember]
        private ResourceCheckerM _resourceChecker = new ResourceCheckerM();
    }
}
