/*
 * Models a group of logical items that owns a sheet, can be locked with a password, can be
 * exported to the library, and can expose chosen properties of its child items as group
 * properties. AddProperties records the chosen properties under a "name number" label per child,
 * caches their display names, min/max limits and enum data, and adds a group copy of each to the
 * group's ElementData. GetDictionaryOfGroupProperties later rebuilds those caches after children
 * are renamed or renumbered, but only while LockedBy is set; when LockedBy is null it empties
 * them. The GetGroupProperty accessors read the caches, and ResetProperties removes the group
 * copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using System.Runtime.Serialization;
using System.CodeDom.Compiler;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class LogicalGroupM : LogicalItemM, ILockableObjectM, ILibExportableObjectM, ICloneableObj
    {
        /// <summary>
        /// The group's own sheet; the constructor creates it with this group as Owner.
        /// </summary>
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
        /// Set by the three-argument SetPassword and cleared by ResetPassword.
        /// </summary>
        [DataMember]
        private bool _lockedForCustomUser;
        /// <summary>
        /// Child label ("name number") mapped to the ids of that child's chosen properties; the
        /// order of its keys is used by GetDictionaryOfGroupProperties to pair entries with
        /// children.
        /// </summary>
        [DataMember]
        private Dictionary<string, List<string>> _groupPropertiesDict;
        [DataMember]
        private List<string> _groupElements;
        /// <summary>
        /// Ids of the properties chosen for the group; AddProperties uses it to add each group copy
        /// to ElementData at most once.
        /// </summary>
        [DataMember]
        private List<string> _groupProperties;
        /// <summary>
        /// Property id mapped to display name; the mins, maxs, enum value and enum map caches below
        /// use the same ids and are read back through the GetGroupProperty accessors.
        /// </summary>
        [DataMember]
        private Dictionary<string, string> _groupPropertiesNamesDict;
        [DataMember]
        private Dictionary<string, string> _groupPropertiesMinsDict;
        [DataMember]
        private Dictionary<string, string> _groupPropertiesMaxsDict;
        [DataMember]
        private Dictionary<string, string> _groupPropertiesEnumValuesDict;
        [DataMember]
        private Dictionary<string, IDictionary<string, string>> _groupPropertiesEnumAllValuesDict;
        /// <summary>
        /// Not a data member.
        /// </summary>
        private bool _groupInitialized;
        /// <summary>
        /// The caches are created here, but the data contract serializer does not run constructors,
        /// so after loading they can be null; that is why each method below checks for null before
        /// use.
        /// </summary>
        public LogicalGroupM(int version, ElementData elementData, string instanceLogicalType)
            : base(version, elementData, instanceLogicalType)
        {
            _sheet = new SheetM() { Owner = this };
            _groupProperties = new List<string>();
            _groupPropertiesDict = new Dictionary<string, List<string>>();
            _groupInitialized = false;
            _groupPropertiesNamesDict = new Dictionary<string, string>();
            _groupPropertiesMinsDict = new Dictionary<string, string>();
            _groupPropertiesMaxsDict = new Dictionary<string, string>();
            _groupPropertiesEnumValuesDict = new Dictionary<string, string>();
            _groupPropertiesEnumAllValuesDict = new Dictionary<string, IDictionary<string, string>>();
        }

        internal void RepairPropertyNames(IEnumerable<string> enumerable)
        {

        }

        /// <summary>
        /// After the base clone, the sheet is cloned through the same manager, and each cloned
        /// group interface is pointed at the clone of its original's visual connector, both looked
        /// up with mgr.CloneOf, so the copy does not share the original's connector.
        /// </summary>
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            var cw = (LogicalGroupM)base.Clone(mgr);
            cw._sheet = (SheetM)mgr.Clone(_sheet);
            foreach (var logGroupInterfaceM in ChildrenM.OfType<LogicalGroupInterfaceM>())
            {
                ((LogicalGroupInterfaceM)mgr.CloneOf(logGroupInterfaceM)).GroupVisualConnectorM = (VisualConnectorM)mgr.CloneOf(logGroupInterfaceM.GroupVisualConnectorM);
            }
            return cw;
        }
        public SheetM SheetM { get { return _sheet; } }

        public string HashedPassword
        {
            get { return _hashedPassword; }
            private set
            {
                if (_hashedPassword == value) return;
                Undo.OnChangingField(this, "_hashedPassword", _hashedPassword, value, undoAndSave: true);
                _hashedPassword = value;
            }
        }

        public DateTime LockedTime
        {
            get { return _lockedTime; }
            private set
            {
                if (_lockedTime == value) return;
                Undo.OnChangingField(this, "_lockedTime", _lockedTime, value, undoAndSave: true);
                _lockedTime = value;
            }
        }

        public string LockedBy
        {
            get { return _lockedBy; }
            private set
            {
                if (_lockedBy == value) return;
                Undo.OnChangingField(this, "_lockedBy", _lockedBy, value, undoAndSave: true);
                _lockedBy = value;
            }
        }
        /// <summary>
        /// Stored with the other lock fields and changed through the undo framework like them.
        /// </summary>
        public bool LockedForCustomUser
        {
            get { return _lockedForCustomUser; }
            private set
            {
                if (_lockedForCustomUser == value) return;
                Undo.OnChangingField(this, "_lockedForCustomUser", _lockedForCustomUser, value, undoAndSave: true);
                _lockedForCustomUser = value;
            }
        }

        public string CreatedFromLibStoredObjectId
        {
            get { return _createdFromLibStoredObjectId; }
            set
            {
                if (_createdFromLibStoredObjectId == value) return;
                Undo.OnChangingField(this, "_createdFromLibStoredObjectId", _createdFromLibStoredObjectId, value, undoAndSave: true);
                _createdFromLibStoredObjectId = value;
            }
        }

        public bool CanExportToLibrary
        {
            get { return true; }
        }
        public string CustomIconName { get; set; }
        public void MigrateExportableObjectByLibrary()
        {
        }

        public bool IsLocked()
        {
            return HashedPassword != null;
        }

        /// <summary>
        /// Locks without the custom-user flag.
        /// </summary>
        public void SetPassword(string newPassword, string lockedBy)
        {
            SetPassword(newPassword, lockedBy, false);
        }

        /// <summary>
        /// Hash, time, user and flag are set in that order, each through its undoable setter.
        /// </summary>
        public void SetPassword(string newPassword, string lockedBy, bool lockedForCustomUser)
        {
            HashedPassword = PasswordHash.CreateHash(newPassword);
            LockedTime = DateTime.Now;
            LockedBy = lockedBy;
            LockedForCustomUser = lockedForCustomUser;
        }

        public bool ValidatePassword(string password)
        {
            if (HashedPassword == null) return false;
            return PasswordHash.ValidatePassword(password, HashedPassword);
        }

        /// <summary>
        /// Clears all four lock fields, including the custom-user flag.
        /// </summary>
        public void ResetPassword()
        {
            HashedPassword = null;
            LockedTime = default(DateTime);
            LockedBy = null;
            LockedForCustomUser = false;
        }

        /// <summary>
        /// Every LogicalItemM child adds one entry keyed by its name and number ("name number").
        /// Two children with the same name and number make Add throw ArgumentException.
        /// </summary>
        public Dictionary<string, List<IBaseProperty>> GetDictionaryOfProperties()
        {
            // Collects every property of each LogicalItemM child, whether or not it was chosen for
            // the group; children of other types are skipped.
            Dictionary<string, List<IBaseProperty>> propToShowOnSettings = new Dictionary<string, List<IBaseProperty>>();
            foreach (ObjectM item in this.ChildrenM)
            {
                if (item is LogicalItemM)
                {
                    List<IBaseProperty> bps = new List<IBaseProperty>();

                    // Properties are copied into a new list in the order of
                    // ElementData.Properties' keys.
                    foreach (string key in ((LogicalItemM)item).ElementData.Properties.Keys)
                    {
                        bps.Add(((LogicalItemM)item).ElementData.Properties[key]);
                    }

                    propToShowOnSettings.Add(((LogicalItemM)item).NameOrLibraryName + " " + ((LogicalItemM)item).DefaultNameNumber.ToString(), bps);
                }
            }
            return propToShowOnSettings;
        }
        public Dictionary<string, List<IBaseProperty>> GetDictionaryOfGroupProperties()
        {
            // With LockedBy null, every cache is emptied, or created if null after loading, and an
            // empty result is returned, so any earlier selection is discarded.
            if (LockedBy == null)
            {
                if (_groupPropertiesNamesDict != null)
                {
                    _groupPropertiesNamesDict.Clear();
                }
                else
                {
                    _groupPropertiesNamesDict = new Dictionary<string, string>();
                }
                if (_groupPropertiesDict != null)
                {
                    _groupPropertiesDict.Clear();
                }
                else
                {
                    _groupPropertiesDict = new Dictionary<string, List<string>>();
                }
                if (_groupProperties != null)
                {
                    _groupProperties.Clear();
                }
                else
                {
                    _groupProperties = new List<string>();
                }
                if (_groupPropertiesMinsDict != null)
                {
                    _groupPropertiesMinsDict.Clear();
                }
                else
                {
                    _groupPropertiesMinsDict = new Dictionary<string, string>();
                }
                if (_groupPropertiesMaxsDict != null)
                {
                    _groupPropertiesMaxsDict.Clear();
                }
                else
                {
                    _groupPropertiesMaxsDict = new Dictionary<string, string>();
                }
                if (_groupPropertiesEnumValuesDict != null)
                {
                    _groupPropertiesEnumValuesDict.Clear();
                }
                else
                {
                    _groupPropertiesEnumValuesDict = new Dictionary<string, string>();
                }
                if (_groupPropertiesEnumAllValuesDict != null)
                {
                    _groupPropertiesEnumAllValuesDict.Clear();
                }
                else
                {
                    _groupPropertiesEnumAllValuesDict = new Dictionary<string, IDictionary<string, string>>();
                }
                return new Dictionary<string, List<IBaseProperty>>();
            }
            // The new state is built in temporary collections and copied into the caches only
            // after the loop, so the lookups inside the loop still see the old ids.
            Dictionary<string, List<IBaseProperty>> propToShowOnSettings = new Dictionary<string, List<IBaseProperty>>();
            _groupElements = new List<string>();
            // Counts only LogicalItemM children, so it tracks the position in the stored key list
            // rather than in ChildrenM.
            int i = 0;
            Dictionary<string, string> _groupPropertiesNamesDict_tmp = new Dictionary<string, string>();
            Dictionary<string, List<string>> _groupPropertiesDict_tmp = new Dictionary<string, List<string>>();
            List<string> _groupProperties_tmp = new List<string>();
            Dictionary<string, string> _groupPropertiesMinsDict_tmp = new Dictionary<string, string>();
            Dictionary<string, string> _groupPropertiesMaxsDict_tmp = new Dictionary<string, string>();
            Dictionary<string, string> _groupPropertiesEnumValuesDict_tmp = new Dictionary<string, string>();
            Dictionary<string, IDictionary<string, string>> _groupPropertiesEnumAllValuesDict_tmp = new Dictionary<string, IDictionary<string, string>>();
            bool initialized = false;
            // Children are paired by position with the stored keys: the i-th LogicalItemM child is
            // taken to be the one stored under the i-th key in the dictionary's enumeration order.
            // The loop stops when the children run past the stored keys.
            foreach (ObjectM item in this.ChildrenM)
            {
                if (_groupPropertiesDict == null)
                {
                    break;
                }
                else if (_groupPropertiesDict.Keys.Count <= i)
                {
                    break;
                }
                // Read before the type test; the test after it then skips children that have no
                // stored key.
                string oldKey = _groupPropertiesDict.Keys.ElementAt(i);
                // A child of any other type has no stored key and is skipped.
                if (!(item is LogicalItemM))
                {
                    continue;
                }
                // The label the child has now, for example "Valve 2" for a child named "Valve"
                // with DefaultNameNumber 2.
                string key = ((LogicalItemM)item).NameOrLibraryName + " " + ((LogicalItemM)item).DefaultNameNumber.ToString();
                // A current label missing from the stored keys means a child was renamed or
                // renumbered; that is what triggers the replacement of the name cache after the
                // loop.
                if (!_groupPropertiesDict.ContainsKey(key))
                {
                    initialized = true;
                }
                // Two children with the same current label make this Add throw ArgumentException.
                _groupPropertiesDict_tmp.Add(key, new List<string>());
                // The type test always holds here and the cache cannot be null, so in effect this
                // checks only that the old key is still stored.
                if (item is LogicalItemM && _groupPropertiesDict != null
                    && _groupPropertiesDict.Keys.Contains(oldKey))
                {
                    List<IBaseProperty> bps = new List<IBaseProperty>();

                    foreach (String propId in ((LogicalItemM)item).ElementData.Properties.Keys)
                    {
                        // The group id is derived from the property id and the child label and
                        // normalized by Utils.StringToId: the old id locates the stored entry, the
                        // new id records it under the current label. For a label changed from
                        // "Valve 1" to "Valve 2", the stored id built from "Group_P!Valve 1" is
                        // carried over as the id built from "Group_P!Valve 2".
                        string tmpid = "Group_" + propId + "!" + oldKey;
                        string anotherid = "Group_" + propId + "!" + key;
                        tmpid = Utils.StringToId(tmpid);
                        anotherid = Utils.StringToId(anotherid);
                        // Only properties chosen for the group are carried over and returned.
                        if (_groupPropertiesDict[oldKey].Contains(tmpid))
                        {
                            _groupPropertiesDict_tmp[key].Add(anotherid);
                            _groupProperties_tmp.Add(anotherid);
                            // Limits and enum data are carried over only for properties whose
                            // display name is cached.
                            if (_groupPropertiesNamesDict.ContainsKey(tmpid))
                            {
                                _groupPropertiesNamesDict_tmp.Add(anotherid, _groupPropertiesNamesDict[tmpid]);
                                if (_groupPropertiesMinsDict.ContainsKey(tmpid))
                                {
                                    _groupPropertiesMinsDict_tmp.Add(anotherid, _groupPropertiesMinsDict[tmpid]);
                                }
                                if (_groupPropertiesMaxsDict.ContainsKey(tmpid))
                                {
                                    _groupPropertiesMaxsDict_tmp.Add(anotherid, _groupPropertiesMaxsDict[tmpid]);
                                }
                                if (_groupPropertiesEnumValuesDict.ContainsKey(tmpid))
                                {
                                    _groupPropertiesEnumValuesDict_tmp.Add(anotherid, _groupPropertiesEnumValuesDict[tmpid]);
                                }
                                if (_groupPropertiesEnumAllValuesDict.ContainsKey(tmpid))
                                {
                                    _groupPropertiesEnumAllValuesDict_tmp.Add(anotherid, _groupPropertiesEnumAllValuesDict[tmpid]);
                                }
                            }
                            IBaseProperty baseProp = ((LogicalItemM)item).ElementData.Properties[propId];
                            // The child's own property is marked active before it is returned, so
                            // the settings list shows it as chosen.
                            baseProp.SetIsActive(true);
                            bps.Add(baseProp);
                        }
                    }
                    propToShowOnSettings.Add(key, bps);
                }
                i++;
            }
            // The name cache is rebuilt only when some label changed; otherwise it keeps its old
            // entries.
            if (initialized)
            {

                _groupPropertiesNamesDict.Clear();
                foreach (KeyValuePair<string, string> propName in _groupPropertiesNamesDict_tmp)
                {
                    _groupPropertiesNamesDict.Add(propName.Key, propName.Value);
                }
            }
            // The remaining caches are always replaced by the rebuilt ones, so entries of children
            // past the stored keys, or of properties no longer chosen, are dropped.
            if (_groupProperties != null)
            {
                _groupProperties.Clear();
            }
            else
            {
                _groupProperties = new List<string>();
            }
            _groupProperties.AddRange(_groupProperties_tmp);
            if (_groupPropertiesMinsDict != null)
            {
                _groupPropertiesMinsDict.Clear();
            }
            else
            {
                _groupPropertiesMinsDict = new Dictionary<string, string>();
            }
            foreach (KeyValuePair<string, string> propName in _groupPropertiesMinsDict_tmp)
            {
                _groupPropertiesMinsDict.Add(propName.Key, propName.Value);
            }
            if (_groupPropertiesMaxsDict != null)
            {
                _groupPropertiesMaxsDict.Clear();
            }
            else
            {
                _groupPropertiesMaxsDict = new Dictionary<string, string>();
            }
            foreach (KeyValuePair<string, string> propName in _groupPropertiesMaxsDict_tmp)
            {
                _groupPropertiesMaxsDict.Add(propName.Key, propName.Value);
            }
            if (_groupPropertiesEnumValuesDict != null)
            {
                _groupPropertiesEnumValuesDict.Clear();
            }
            else
            {
                _groupPropertiesEnumValuesDict = new Dictionary<string, string>();
            }
            foreach (KeyValuePair<string, string> propName in _groupPropertiesEnumValuesDict_tmp)
            {
                _groupPropertiesEnumValuesDict.Add(propName.Key, propName.Value);
            }
            if (_groupPropertiesDict != null)
            {
                _groupPropertiesDict.Clear();
            }
            else
            {
                _groupPropertiesDict = new Dictionary<string, List<string>>();
            }
            foreach (KeyValuePair<string, List<string>> propName in _groupPropertiesDict_tmp)
            {
                _groupPropertiesDict.Add(propName.Key, propName.Value);
            }
            if (_groupPropertiesEnumAllValuesDict != null)
            {
                _groupPropertiesEnumAllValuesDict.Clear();
            }
            else
            {
                _groupPropertiesEnumAllValuesDict = new Dictionary<string, IDictionary<string, string>>();
            }
            foreach (KeyValuePair<string, IDictionary<string, string>> propName in _groupPropertiesEnumAllValuesDict_tmp)
            {
                _groupPropertiesEnumAllValuesDict.Add(propName.Key, propName.Value);
            }
            return propToShowOnSettings;
        }
        /// <summary>
        /// For every active property in the input, records its id under the child label, caches its
        /// display name, min/max for PropertyFloat and PropertyInt, and current value and display
        /// map for PropertyEnum, each only if not yet present. It then adds the group copy returned
        /// by GetPropertyForGroup to ElementData once per copy id.
        /// </summary>
        public List<string> AddProperties(Dictionary<string, List<IBaseProperty>> props)
        {
            // Null after loading, so each cache is created on demand before use.
            if (_groupPropertiesDict == null)
            {
                _groupPropertiesDict = new Dictionary<string, List<string>>();
            }
            if (_groupProperties == null)
            {
                _groupProperties = new List<string>();
            }
            
            if (_groupPropertiesNamesDict == null)
            {
                _groupPropertiesNamesDict = new Dictionary<string, string>();
            }
            if (_groupPropertiesMinsDict == null)
            {
                _groupPropertiesMinsDict = new Dictionary<string, string>();
            }
            if (_groupPropertiesMaxsDict == null)
            {
                _groupPropertiesMaxsDict = new Dictionary<string, string>();
            }
            if (_groupPropertiesEnumValuesDict == null)
            {
                _groupPropertiesEnumValuesDict = new Dictionary<string, string>();
            }
            if (_groupPropertiesEnumAllValuesDict == null)
            {
                _groupPropertiesEnumAllValuesDict = new Dictionary<string, IDictionary<string, string>>();
            }
            List<String> keys = new List<string>();
            foreach (string key in props.Keys)
            {
                // A new label gets an empty id list; an existing one keeps its ids and only gains
                // new ones.
                if (!_groupPropertiesDict.ContainsKey(key))
                {
                    _groupPropertiesDict.Add(key, new List<string>());
                }
                foreach (IBaseProperty bp in props[key])
                {
                    if (bp.IsActive())
                    {
                        string propId = ((BaseProperty)bp).Id;
                        if (!_groupPropertiesDict[key].Contains(propId))
                        {
                            _groupPropertiesDict[key].Add(propId);
                        }
                        if (!_groupPropertiesNamesDict.ContainsKey(propId))
                        {
                            _groupPropertiesNamesDict.Add(propId, ((BaseProperty)bp).GetPropertGroupName());
                        }

                        if (bp is PropertyFloat || bp is PropertyInt)
                        {
                            if (!_groupPropertiesMinsDict.ContainsKey(propId))
                            {
                                _groupPropertiesMinsDict.Add(propId, ((BaseProperty)bp).GetMinimumCache());
                            }
                        }
                        if (bp is PropertyFloat || bp is PropertyInt)
                        {
                            if (!_groupPropertiesMaxsDict.ContainsKey(propId))
                            {
                                _groupPropertiesMaxsDict.Add(propId, ((BaseProperty)bp).GetMaximumCache());
                            }
                        }
                        if (bp is PropertyEnum)
                        {
                            if (!_groupPropertiesEnumValuesDict.ContainsKey(propId))
                            {
                                _groupPropertiesEnumValuesDict.Add(propId, ((PropertyEnum)bp).Value.ToString());
                            }
                            if (!_groupPropertiesEnumAllValuesDict.ContainsKey(propId))
                            {
                                _groupPropertiesEnumAllValuesDict.Add(propId, ((PropertyEnum)bp).ValueToDisplayValue);
                            }
                        }
                        // One entry per active property, so a label repeats; for example "Motor 1"
                        // with two active properties out of three yields ["Motor 1", "Motor 1"].
                        keys.Add(key);
                        BaseProperty baseProp = (BaseProperty)bp.GetPropertyForGroup(key);
                        // A copy already added to the group is not added to ElementData again.
                        if (!_groupProperties.Contains(baseProp.Id))
                        {
                            this.ElementData.AddProperty(baseProp);
                            _groupProperties.Add(baseProp.Id);
                        }

                    }
                }
            }
            return keys;
        }
        /// <summary>
        /// Removes every property flagged as a group property from ElementData and from the library
        /// element's property table; the caches are left as they are.
        /// </summary>
        public void ResetProperties()
        {
            // The keys are copied with ToArray first because the loop removes entries from the
            // same collection it walks.
            foreach (string key in this.ElementData.Properties.Keys.ToArray())
            {
                if (this.ElementData.Properties[key].GetIsGroupProperty())
                {
                    this.ElementData.RemoveProperty(key);
                    LibraryLogElement.LibraryElementData.LibraryProperties.Remove(key);
                }
            }
        }
        /// <summary>
        /// Uses "IDS_Export_To_Library" as the title and drops the name returned by the export; the
        /// type is set to LibraryStoredGroup even when the export fails.
        /// </summary>
        public bool ExportToLibrary(out Type exportedLibraryType, bool forceToOverrideExisting = false)
        {
            exportedLibraryType = typeof(LibraryStoredGroup);
            string name;
            return LibraryStoredGroup.ExportToLibrary(this, out name, forceToOverrideExisting, "IDS_Export_To_Library");
        }

        public bool ExportToLibrary(string title, out string name, bool forceToOverrideExisting = false)
        {
            return LibraryStoredGroup.ExportToLibrary(this, out name, forceToOverrideExisting, title);
        }

        /// <summary>
        /// Every visual element with an IDP_Icon property gets the folder and file name; the others
        /// are skipped.
        /// </summary>
        public void SetCustomIconForVisuals(string pathToFolder, string nameWithExt)
        {
            foreach (VisualElementM visEl in VisualElementsM)
            {
                PropertyIcon pi = visEl.Property("IDP_Icon") as PropertyIcon;
                if (pi == null) continue;

                pi.PathToFolder = pathToFolder;
                pi.Value = nameWithExt;
            }
        }

        /// <summary>
        /// Returns false when the base or the sheet fails; a library object that cannot be found
        /// only leaves the icons unchanged.
        /// </summary>
        public override bool SetReferencesToLibraryObjects()
        {
            if (!base.SetReferencesToLibraryObjects())
                return false;

            if (CreatedFromLibStoredObjectId != null)
            {
                string typeInUserLib = null;
                var objDef = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(CreatedFromLibStoredObjectId, ref typeInUserLib);
                var groupDef = objDef as LibraryStoredObject;
                if (groupDef != null)
                {
                    SetCustomIconForVisuals(groupDef.PathToFolder, groupDef.LibraryIcon);
                }
            }
            // Only a sheet without a parent is handled here.
            if (this.SheetM != null && this.SheetM.ParentM == null)
            {
                if (!this.SheetM.SetReferencesToLibraryObjects())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// This accessor and the four after it return null when their cache is null, as after
        /// loading, or has no entry for the id.
        /// </summary>
        internal string GetGroupPropertyName(string key)
        {
            if (_groupPropertiesNamesDict == null || !_groupPropertiesNamesDict.ContainsKey(key))
            {
                return null;
            }
            else
            {
                return _groupPropertiesNamesDict[key];
            }
        }

        internal string GetGroupPropertyMax(string key)
        {
            if (_groupPropertiesMaxsDict == null || !_groupPropertiesMaxsDict.ContainsKey(key))
            {
                return null;
            }
            else
            {
                return _groupPropertiesMaxsDict[key];
            }
        }

        internal string GetGroupPropertyMin(string key)
        {
            if (_groupPropertiesMinsDict == null || !_groupPropertiesMinsDict.ContainsKey(key))
            {
                return null;
            }
            else
            {
                return _groupPropertiesMinsDict[key];
            }
        }

        internal string GetGroupPropertyEnumValue(string key)
        {
            if (_groupPropertiesEnumValuesDict == null || !_groupPropertiesEnumValuesDict.ContainsKey(key))
            {
                return null;
            }
            else
            {
                return _groupPropertiesEnumValuesDict[key];
            }
        }

        internal IDictionary<string, string> GetGroupPropertyEnumAllValues(string key)
        {
            if (_groupPropertiesEnumAllValuesDict == null || !_groupPropertiesEnumAllValuesDict.ContainsKey(key))
            {
                return null;
            }
            else
            {
                return _groupPropertiesEnumAllValuesDict[key];
            }
        }

        public bool IsHide()
        {
            return _isHide;
        }

        /// <summary>
        /// Sets the serialized hide flag directly, without undo.
        /// </summary>
        public void SetHide(bool val)
        {
            _isHide = val;
        }

        [DataMember]
        private bool _isHide;
    }
}
