/*
 * Models a device in the logical tree and classifies it as master, slave or complex from
 * substrings of its instance logical type. It holds encoder combinations, folder names, a resource
 * checker and an optional configuration, and carries password locking whose fields change through
 * the undo framework. A master answers encoder queries by asking its device children, and a slave
 * registers its library entry and encoder profiles with the main view model before saving. Only
 * complex devices export to the library, through a ComplexProfileM built from the root document's
 * visual tree. Cloning copies or re-clones the collections and drops the configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Document.Base;
using SafePLC.MVVM.Model.Document.Jalsanor;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class LogicalDeviceM : LogicalElementM, ILibExportableObjectM, ILockableObjectM
    {
        #region Fields

        /// <summary>
        /// Null until AddEncoderCombinations runs; GetEncoderProperties and BeforeSave both allow
        /// for that.
        /// </summary>
        [DataMember] private List<EncoderCombinationM> _encoderCombinations;
        /// <summary>
        /// Replaced together with the encoder combinations in AddEncoderCombinations.
        /// </summary>
        [DataMember] private List<string> _propertiesForReloadEncoderCombs;

        /// <summary>
        /// Changed without undo and set to null in every clone.
        /// </summary>
        [DataMember] private DeviceConfigurationM _deviceConfiguration = null;

        /// <summary>
        /// Set only from PasswordHash.CreateHash in SetPassword or to null in ResetPassword; null
        /// means unlocked, as IsLocked reads it.
        /// </summary>
        [DataMember] private string _hashedPassword;

        [DataMember] private string _createdFromLibStoredObjectId;

        [DataMember]
        private string _lockedBy;

        /// <summary>
        /// Holds default(DateTime) while the device is unlocked.
        /// </summary>
        [DataMember]
        private DateTime _lockedTime;

        [DataMember] private string _jalsanorUniqueIdentifier = null;

        [DataMember] private JalsanorDeviceM _jalsanorDeviceM = null;

        #endregion Fields
        #region Methods

        /// <summary>
        /// DevType is derived after the base constructor has run, from InstanceLogicalType.
        /// </summary>
        public LogicalDeviceM(int version, ElementData elementData, string instanceLogicalType)
            : base(version, elementData, instanceLogicalType)
        {
            SetDevTypeByInstanceLogicalType();
        }

        /// <summary>
        /// DevType is not a data member, so it is not restored by deserialization, and the data
        /// contract serializer does not run the constructor; this hook recomputes it from the
        /// restored state.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            SetDevTypeByInstanceLogicalType();
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Set only by SetDevTypeByInstanceLogicalType; stays at its default when no known
        /// substring matches.
        /// </summary>
        public LogicalDeviceTypeM DevType { get; private set; }

        /// <summary>
        /// Serialized; Clone copies its entries into a new dictionary, so a clone's changes do not
        /// reach this one.
        /// </summary>
        [DataMember] private UndoObservableDictionary<string, string> _foldersNames = new UndoObservableDictionary<string, string>();
        public UndoObservableDictionary<string, string> FoldersNames
        { get { return _foldersNames; } }

        public string CustomIconName { get; set; }

        [DataMember]
        private ResourceCheckerM _resourceChecker = new ResourceCheckerM();
        public ResourceCheckerM ResourceChecker
        {
            get { return _resourceChecker; }
        }

        public string HashedPassword
        {
            get { return _hashedPassword; }
            private set
            {
                // Each lock setter skips the undo call when the value is unchanged, so repeated
                // SetPassword or ResetPassword calls add no steps for equal values.
                if (_hashedPassword == value) return;
                Undo.OnChangingField(this, "_hashedPassword", _hashedPassword, value, true, true);
                _hashedPassword = value;
            }
        }

        public string LockedBy
        {
            get { return _lockedBy; }
            private set
            {
                if (_lockedBy == value) return;

                Undo.OnChangingField(this, "_lockedBy", _lockedBy, value, true, true);
                _lockedBy = value;
            }
        }

        public DateTime LockedTime
        {
            get { return _lockedTime; }
            private set
            {
                if (_lockedTime == value) return;

                Undo.OnChangingField(this, "_lockedTime", _lockedTime, value, true, true);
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
                if (_createdFromLibStoredObjectId == value) return;
                Undo.OnChangingField(this, "_createdFromLibStoredObjectId", _createdFromLibStoredObjectId, value, true, true);
                _createdFromLibStoredObjectId = value;
            }
        }

        public string JalsanorUniqueIdentifier
        {
            get { return _jalsanorUniqueIdentifier; }
            set
            {
                if (_jalsanorUniqueIdentifier == value) return;

                Undo.OnChangingField(this, "_jalsanorUniqueIdentifier", _jalsanorUniqueIdentifier, value, true, true);
                _jalsanorUniqueIdentifier = value;
            }
        }

        public JalsanorDeviceM JalsanorDeviceM
        {
            get { return _jalsanorDeviceM; }
            // Unlike the other setters this one records no undo step, so an undo never restores
            // the previous JalsanorDeviceM.
            set
            {
                if (_jalsanorDeviceM == value) return;
                _jalsanorDeviceM = value;
            }
        }

        /// <summary>
        /// The private setter has no equality check, so every assignment, even of the same list,
        /// goes through the undo call.
        /// </summary>
        public List<EncoderCombinationM> EncoderCombinations
        {
            get { return _encoderCombinations; }
            private set
            {
                Undo.OnChangingField(this, "_encoderCombinations", _encoderCombinations, value, true, true);
                _encoderCombinations = value;
            }
        }

        /// <summary>
        /// For a master, searches its device children in order and returns the first non-null
        /// answer; otherwise returns the Properties of the first own combination whose Id equals
        /// the given id. Null when nothing matches or the list was never set.
        /// </summary>
        public IEnumerable<Tuple<string, string>> GetEncoderProperties(string encoredId)
        {
            if (IsMaster)
            {
                IEnumerable<Tuple<string, string>> resultValues = null;
                // Only LogicalDeviceM children are asked, and each may recurse if it is itself a
                // master.
                foreach (LogicalDeviceM slave in ChildrenM.Where(p => p is LogicalDeviceM))
                {
                    resultValues = slave.GetEncoderProperties(encoredId);
                    if (resultValues != null) return resultValues;
                }
                return null;
            }

            if (_encoderCombinations == null) return null;
            foreach (EncoderCombinationM encoderCombination in _encoderCombinations)
            {
                if (encoderCombination.Id.Equals(encoredId)) return encoderCombination.Properties;
            }
            return null;
        }

        public LogicalEncoderCombItemM EncoderCombination
        {
            get
            {
                // The value "None" in ENCODER_COMBINATIONS_AXIS_1 means no combination is chosen.
                if (this["ENCODER_COMBINATIONS_AXIS_1"].Equals("None")) return null;
                // Searches the siblings under ParentM for an encoder combination item whose
                // library element id equals the chosen value; null when none matches.
                foreach (ObjectM obj in ParentM.ChildrenM)
                {
                    LogicalEncoderCombItemM encComb = obj as LogicalEncoderCombItemM;
                    if (encComb != null && encComb.LibraryLogElement.Id.Equals(this["ENCODER_COMBINATIONS_AXIS_1"])) return encComb;
                }
                return null;
            }
        }

        public List<string> PropertiesForReloadEncoderCombs
        {
            get { return _propertiesForReloadEncoderCombs; }
            private set
            {
                Undo.OnChangingField(this, "_propertiesForReloadEncoderCombs", _propertiesForReloadEncoderCombs, value, true, true);
                _propertiesForReloadEncoderCombs = value;
            }
        }

        /// <summary>
        /// No equality check and no undo call.
        /// </summary>
        public DeviceConfigurationM DeviceConfiguration
        {
            get { return _deviceConfiguration; }
            set
            {
                _deviceConfiguration = value;
            }
        }

        /// <summary>Enumerable of VisualItemM from VisualElementsM.</summary>
        public IEnumerable<VisualItemM> VisualItemsM
        {
            get { return VisualElementsM.OfType<VisualItemM>(); }
        }

        public bool IsDummyDevice
        {
            // A missing definition counts as a dummy device; otherwise only the definition id
            // ID_Dev_Dummy does.
            get { return GetDefinition() == null || GetDefinition().Id == "ID_Dev_Dummy"; }
        }

        public bool IsMaster
        {
            get { return DevType == LogicalDeviceTypeM.Master; }
        }

        public bool IsSlave
        {
            get { return DevType == LogicalDeviceTypeM.Slave; }
        }

        public bool IsComplex
        {
            get { return DevType == LogicalDeviceTypeM.Complex; }
        }

        /// <summary>
        /// For example "SlaveDeviceDecentralIO" first matches "SlaveDevice", giving DevType Slave,
        /// and then also matches the decentral IO substring, so this is true.
        /// </summary>
        public bool IsDecentralSlave
        {
            get { return DevType == LogicalDeviceTypeM.Slave && 
                        (
                            InstanceLogicalType.Contains("SlaveDeviceDecentralAxis")
                            || InstanceLogicalType.Contains("SlaveDeviceDecentralIO")
                        ); }
        }

        /// <summary>
        /// Only complex devices can be exported; ExportToLibrary checks this first.
        /// </summary>
        public bool CanExportToLibrary
        {
            get
            {
                return DevType == LogicalDeviceTypeM.Complex;
            }
        }

        public ComplexProfileM ComplexProfileCache { get; set; }

        public ExportTreeM ExportTreeM
        {
            get { return ChildrenM.OfType<ExportTreeM>().FirstOrDefault(); }
        }

        /// <summary>
        /// Checks run in order, so a type containing both "MasterDevice" and "SlaveDevice" becomes
        /// Master. A type with none of the three substrings leaves DevType unchanged.
        /// </summary>
        private void SetDevTypeByInstanceLogicalType()
        {
            if (InstanceLogicalType.Contains("MasterDevice"))
                DevType = LogicalDeviceTypeM.Master;
            else if (InstanceLogicalType.Contains("SlaveDevice"))
                DevType = LogicalDeviceTypeM.Slave;
            else if (InstanceLogicalType.Contains("ComplexDevice"))
                DevType = LogicalDeviceTypeM.Complex;
        }
        #endregion Properties

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            LogicalDeviceM theClone = (LogicalDeviceM)base.Clone(mgr);
            // The resource checker goes through the clone manager instead of being shared with the
            // original.
            theClone._resourceChecker = (ResourceCheckerM)mgr.Clone(_resourceChecker);
            theClone._foldersNames = new UndoObservableDictionary<string, string>();
            if (_foldersNames != null)
            {
                foreach (var sheetFolderName in _foldersNames)
                    theClone._foldersNames.Add(sheetFolderName.Key, sheetFolderName.Value);
            }
            if(_encoderCombinations != null)
                theClone._encoderCombinations = _encoderCombinations.ToList();
            // The final list holds the manager's clones of each combination; items for which
            // mgr.Clone returns null are left out, so the clone's list can be shorter.
            if(_encoderCombinations != null)
            {
                var encoderCombinationsClone = new List<EncoderCombinationM>(_encoderCombinations.Count());
                foreach (var item in _encoderCombinations.AsEnumerable())
                {
                    var clonedItem = (EncoderCombinationM)mgr.Clone(item);
                    if (clonedItem != null)
                        encoderCombinationsClone.Add(clonedItem);
                }

                theClone._encoderCombinations = encoderCombinationsClone;
            }
            // A plain copy of the id list, so the clone and the original do not share it.
            if(_propertiesForReloadEncoderCombs != null)
                theClone._propertiesForReloadEncoderCombs = PropertiesForReloadEncoderCombs.ToList();
            // The clone always starts without a device configuration.
            theClone._deviceConfiguration = null;


            return theClone;
        }
        /// <summary>
        /// Runs the base preparation first, then only for a slave records its library element id
        /// and path, and the id of each encoder combination under that path, in the main view model
        /// singleton.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();

            if (IsSlave)
            {
                MainVM.Singleton.AddToSlavesLibrary(LibraryLogElement.Id, LibraryLogElement.Path);
                // A slave whose list was never filled adds no profiles.
                foreach (var encoderCombination in EncoderCombinations ?? Enumerable.Empty<EncoderCombinationM>())
                {
                    MainVM.Singleton.AddProfileToDictionary(LibraryLogElement.Path, encoderCombination.Id); 
                }
            }
        }

        public void MigrateExportableObjectByLibrary()
        {
        }

        /// <summary>
        /// Copies both inputs into new lists and assigns them through the private setters, so both
        /// changes go through the undo framework; a null argument makes the List constructor throw
        /// ArgumentNullException.
        /// </summary>
        public void AddEncoderCombinations(IEnumerable<EncoderCombinationM> encoderCombinations, IEnumerable<string> propertiesForReloadEncoderCombs)
        {
            EncoderCombinations = new List<EncoderCombinationM>(encoderCombinations);
            PropertiesForReloadEncoderCombs = new List<string>(propertiesForReloadEncoderCombs);
        }

        public bool IsLocked()
        {
            return HashedPassword != null;
        }

        /// <summary>
        /// Stores the hash, then the lock time and the user; each step goes through its undoable
        /// setter.
        /// </summary>
        public void SetPassword(string newPassword, string lockedBy)
        {
            HashedPassword = PasswordHash.CreateHash(newPassword);
            LockedTime = DateTime.Now;
            LockedBy = lockedBy;
        }

        /// <summary>
        /// An unlocked device rejects every password.
        /// </summary>
        public bool ValidatePassword(string password)
        {
            if (HashedPassword == null) return false;
            return PasswordHash.ValidatePassword(password, HashedPassword);
        }

        /// <summary>
        /// Clears all three lock fields; new DateTime() equals default(DateTime), the value an
        /// unlocked device holds.
        /// </summary>
        public void ResetPassword()
        {
            HashedPassword = null;
            LockedTime = new DateTime();
            LockedBy = null;
        }
        
        #region IExportableObjectM

        /// <summary>
        /// Returns false with a null type when the device is not complex or has no root document;
        /// otherwise the result and the exported type come from a ComplexProfileM built from this
        /// device and the root document's visual tree.
        /// </summary>
        public bool ExportToLibrary(out Type exportedLibraryType, bool forceToOverrideExisting = false)
        {
            exportedLibraryType = null;
            if (!CanExportToLibrary)
            {
                return false;
            }

            var rootDoc = RootDocument;
            if (rootDoc == null)
            {
                return false;
            }

            var complexProfile = new ComplexProfileM(this, rootDoc.VisualTreeM);
            return complexProfile.ExportToLibrary(out exportedLibraryType, forceToOverrideExisting);
        }

        /// <summary>
        /// Only the first visual item whose drop target is the wiring scheme gets the icon; the
        /// folder is set before the file name on its IDP_Icon property.
        /// </summary>
        public void SetCustomIconForVisuals(string pathToFolder, string nameWithExt)
        {
            VisualItemM visItem = VisualItemsM.FirstOrDefault(visItem_ => visItem_.DropTarget == SchemeTypeM.Wiring);
            if (visItem != null)
            {
                PropertyIcon propIcon = visItem.Property("IDP_Icon") as PropertyIcon;
                if (propIcon != null)
                {
                    propIcon.PathToFolder = pathToFolder;
                    propIcon.Value = nameWithExt;
                }
            }
        }


        /// <summary>
        /// A failure in the base stops here with false; a library object that cannot be found only
        /// leaves the icon unchanged and still returns true.
        /// </summary>
        public override bool SetReferencesToLibraryObjects()
        {
            if (!base.SetReferencesToLibraryObjects())
            {
                return false;
            }

            if (CreatedFromLibStoredObjectId != null)
            {
                string id = null;
                LibraryStoredObject libStoredObj = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(CreatedFromLibStoredObjectId, ref id) as LibraryStoredObject;
                if (libStoredObj != null)
                {
                    SetCustomIconForVisuals(libStoredObj.PathToFolder, libStoredObj.LibraryIcon);
                }
            }

            return true;
        }
        #endregion IExportableObjectM

        #region Other network support
        public bool IsNetworkSupported(string networkKind)
        {
            //If a particular property is defined for this device, the network of this type is supported
            string propName = SafePLC.MVVM.ViewModel.Document.NetworkVM.GetNetworkPropertyName(networkKind);
            return HasDynamicProperty(propName);
        }
        #endregion Other network support

        #region Utilities

        /// <summary>
        /// A lazy iterator: it yields the sheets owned by this device among the direct sheet
        /// children of each scheme in the root document's visual tree, and nothing when there is no
        /// root document.
        /// </summary>
        public IEnumerable<SheetM> GetAllMySheets()
        {
            DocumentM rootDoc = RootDocument;
            if (rootDoc == null) yield break;
            foreach (var scheme in rootDoc.VisualTreeM.ChildrenM.OfType<SchemeM>())
            {
                foreach (var sheetM in scheme.ChildrenM.OfType<SheetM>())
                {
                    // Owner is compared by reference, so only sheets whose owner is this exact
                    // instance are yielded.
                    if (sheetM.Owner != this) continue;
                    yield return sheetM;
                }
            }
        }

        #endregion Utilities

        #region Dynamics properties support

        /// <summary>
        /// Always null for a device, as is the result of AddProperties below.
        /// </summary>
        public Dictionary<string, List<IBaseProperty>> GetDictionaryOfProperties()
        {
            return null;
        }

        public List<string> AddProperties(Dictionary<string, List<IBaseProperty>> props)
        {
            return null;
        }

        public void ResetProperties()
        {
            
        }
        #endregion Dynamics properties support

        public bool IsHide()
        {
            return false;   // устройства нельзя скрывать
        }

        /// <summary>
        /// The argument is ignored, so IsHide stays false.
        /// </summary>
        public void SetHide(bool val)
        {
        }
    }
}
