using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLC.Core;
using GalaSoft.MvvmLight.Command;

namespace SafePLC.MVVM.ViewModel.Document {
    /// <summary>
    /// View model of a logical group: owns a sheet of its own, can be locked with a password,
    /// republishes chosen child properties as group properties and maps group interfaces to
    /// connectors on its visual group.
    /// </summary>
    internal class LogicalGroupVM : LogicalItemVM, ISheetOwnerVM, ILockableObjectVM {

        #region Fields

        /// <summary>
        /// SheetVM of this logical group
        /// </summary>
        private readonly SheetVM _sheet;

        /// <summary>
        /// Holds the old password of this logical group
        /// </summary>
        private string _oldPassword;

        /// <summary>
        /// Holds pairs of names and id of childrens
        /// </summary>
        private Dictionary<String, String> _nameIdPairs;
        #endregion


        #region Constructor

        /// <summary>
        /// For creating new object from model when reading the file, populating the Childrens
        /// </summary>
        /// <param name="model">Model of this LogicalGroup</param>
        /// <param name="modelToViewModelMap">Current ModelToViewModelMap</param>
        /// <param name="isPreview">True if this is a preview object (dragTemplate)</param>
        public LogicalGroupVM(LogicalGroupM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview)
            : base(model, modelToViewModelMap, isPreview)
        {
            // Previews (drag templates) get no sheet, no name map and no group properties, so
            // Sheet stays null for them and every member below must tolerate that.
            if (!isPreview)
            {
                //only one Sheet for group can exists, create if it isn't in mapper
                IObjectVM sheetVm = modelToViewModelMap != null && modelToViewModelMap.ContainsKey(model.SheetM) ? modelToViewModelMap[model.SheetM] : (SheetVM)ObjectVM.CreateInstance(model.SheetM, this, modelToViewModelMap, false);
                // Reusing the mapped sheet keeps one SheetVM per SheetM; creating a second one
                // while reading a file would split children between two view models.
                _sheet = (SheetVM)sheetVm;
                //resolve group connectors first
                foreach (var item in ChildrenVMReadOnly.OfType<LogicalGroupInterfaceVM>())
                {
                    // Group connectors are resolved before anything reads GroupVisualConnector, so
                    // later lookups by connector can find their interface.
                    item.ResolveVMReferencesForGroupVisConnector(modelToViewModelMap);
                }
                // Keys always end in " <DefaultNameNumber>", e.g. a child "Input" with number 3
                // gives "Input 3", while "Input 3" stays "Input 3". Two children with the same key
                // make Add throw.
                _nameIdPairs = new Dictionary<string, string>();
                foreach (ObjectVM childVM in ChildrenVM)
                {
                    if (childVM is LogicalItemVM)
                    {
                        if (childVM.Name.EndsWith(" "+((LogicalItemVM)childVM).DefaultNameNumber.ToString()))
                        {
                            _nameIdPairs.Add(childVM.Name, childVM.Id.ToString());

                        }
                        else
                        {
                            _nameIdPairs.Add(childVM.Name + " " + ((LogicalItemVM)childVM).DefaultNameNumber.ToString(), childVM.Id.ToString());
                        }
                    }
                }
                // Group properties are restored from the model only after the name map exists,
                // because AddProperties reads it through getCurrentChildrenName.
                AddProperties(this.ModelAsLogicalGroupM.GetDictionaryOfGroupProperties());
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returns SheetVM of this logical group
        /// </summary>
        public SheetVM Sheet
        {
            get
            {
                return _sheet;
            }
        }

        /// <summary>
        /// Holds the old password of this log group
        /// </summary>
        public string OldPassword
        {
            get { return _oldPassword; }
            private set
            {
                if (_oldPassword == value)
                    return;

                // The change is recorded before the field is assigned so undo gets the old value;
                // the property name is raised afterwards.
                Undo.OnChangingField(this, "_oldPassword", _oldPassword, value, true, true);
                _oldPassword = value;
                RaisePropertyChanged("OldPassword");
            }
        }

        /// <summary>
        /// Returns readonly collection of all children, descendants of children, Sheet if exists and Sheet's children
        /// </summary>
        public override List<ObjectVM> DirectAndIndirectDescendants
        {
            get
            {
                // The sheet is not a child, so it is appended here; callers walking descendants
                // would otherwise miss it.
                List<ObjectVM> fullList = base.DirectAndIndirectDescendants;
                if (Sheet != null)
                    fullList.Add(Sheet);
                return fullList;
            }
        }

        /// <summary>
        /// Returns whether this logical group is locked
        /// </summary>
        public bool IsLocked
        {
            // A null hash means unlocked; an empty string still counts as locked.
            get { return ModelAsLogicalGroupM.HashedPassword != null; }
        }

        /// <summary>
        /// Returns the locked date in string format
        /// </summary>
        public string LockedTime
        {
            // An unset DateTime shows as null, not as a date, so the view can hide the field.
            get { return ModelAsLogicalGroupM.LockedTime == default(DateTime) ? null : ModelAsLogicalGroupM.LockedTime.ToString("d.M.yyyy HH:mm:ss"); }
        }

        /// <summary>
        /// Returns username which locked this log. group
        /// </summary>
        public string LockedBy
        {
            get { return ModelAsLogicalGroupM.LockedBy; }
        }

        /// <summary>
        /// Returns whether this logical group is locked for custom user
        /// </summary>
        public bool LockedForCustomUser
        {
            get { return ModelAsLogicalGroupM.LockedForCustomUser; }
        }

        /// <summary>
        /// Returns whether locking of this logical group is supported
        /// </summary>
        public bool IsSupportedLockingForInstance
        {
            get { return true; }
        }

        public override string DefaultNameIDS
        {
            get { return "IDS_Group"; }
        }

        /// <summary>
        /// Returns LogicalGroupM
        /// </summary>
        public LogicalGroupM ModelAsLogicalGroupM
        {
            get { return (LogicalGroupM)Model; }
        }

        public VisualGroupVM VisualGroupVM
        {
            get
            {
                // Null when the group has no visual group item yet; Lock, UnLock and setHide skip it then.
                return VisualItemsVM.OfType<VisualGroupVM>().FirstOrDefault();
            }
        }

        #endregion

        #region Children and parent constraints

        public override Type[] SupportedChildTypes
        {
            get { return new Type[] { typeof(LogicalElementVM) }; }
        }

        #endregion

        #region Overrides

        public override void ResolveViewModelReferences(Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
        {
            // The group forwards to its sheet only while the sheet has no parent; a parented sheet
            // is reached through its parent instead, which avoids handling it twice.
            if (Sheet != null && Sheet.ParentVM == null)
            {
                Sheet.ResolveViewModelReferences(modelToViewModelMap);
            }
            base.ResolveViewModelReferences(modelToViewModelMap);
        }

        public override void OnLoaded()
        {
            if (Sheet != null && Sheet.ParentVM == null)
            {
                Sheet.OnLoaded();
            }
            base.OnLoaded();
        }

        public override void OnLanguageChanged()
        {
            if (Sheet != null && Sheet.ParentVM == null)
            {
                Sheet.OnLanguageChanged();
            }
            base.OnLanguageChanged();
        }

        public override ObjectVM GetDescendantByModel(ObjectM model)
        {
            var vm = base.GetDescendantByModel(model);
            // Items drawn on the group's sheet are not children of the group, so the sheet is
            // searched when the usual tree gives nothing.
            if (vm == null && Sheet != null)
                vm = Sheet.GetDescendantByModel(model);
            return vm;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Shows group's sheet if not locked
        /// </summary>
        public void ShowMySheet()
        {
            // A group locked for a custom user keeps its sheet hidden.
            if (Sheet != null && !LockedForCustomUser)
                Sheet.BringToView();
        }

        /// <summary>
        /// Searches in LogicalGroupInterfaceVMs for the one whose group connector is the given VisualConnectorVM and returns VisualConnectorVM of that LogicalGroupInterfaceVM. If it doesn't find anything then returns null.
        /// </summary>
        /// <param name="visualGroupConnector">VisualConnectorVM of this LogicalGroupInterface (if it has any) should be bound to</param>
        /// <returns>VisualConnectorVM that belongs to LogicalGroupInterface if his VisualConnectorVM equals to visualGroupConnector</returns>
        public VisualConnectorVM GetGroupInterfaceConnector(VisualConnectorVM visualGroupConnector)
        {
            LogicalGroupInterfaceVM inter = ChildrenVMReadOnly.OfType<LogicalGroupInterfaceVM>().FirstOrDefault(delegate(LogicalGroupInterfaceVM intf)
            {
                return intf.GroupVisualConnector == visualGroupConnector;
            });
            return inter != null ? inter.GetVisualConnector() : null;
        }

        public override void UpdateProperties(bool withChildrenArrayChildNumberFix = false)
        {
            base.UpdateProperties(withChildrenArrayChildNumberFix);

            //update also children in sheet:
            if (Sheet == null)
                return;

            // Sheet items are outside the child tree that base.UpdateProperties walks, so they are
            // updated here.
            foreach (ElementObjectVM child in Sheet.ChildrenVMReadOnly.OfType<ElementObjectVM>())
            {
                child.UpdateProperties(withChildrenArrayChildNumberFix);
            }
        }

        /// <summary>
        /// Data is dropped on LogicalGroup (item was dopped into this instance)
        /// </summary>
        /// <param name="customParams">Custom parameters from Drag&drop action</param>
        /// <returns>True if the drop was accepted and processed</returns>
        public override bool OnDropped(IDictionary<String, object> customParams, bool autoConnectLogConnectors)
        {
            var res = base.OnDropped(customParams, autoConnectLogConnectors);
            // Dropping into the group can change which connections cross its boundary, so
            // connection managers on this sheet and on nested group sheets are synchronized.
            SynchronizeConnections();
            return res;
        }

        /// <summary>
        /// Data is pasted on LogicalGroup 
        /// </summary>
        public override void OnPasted()
        {
            base.OnPasted();
            if (Sheet != null)
            {
                foreach (VisualCanvasItemVM child in Sheet.ChildrenVMReadOnly.OfType<VisualCanvasItemVM>())
                {
                    child.OnPasted();
                }
            }
        }

        private void SynchronizeConnections()
        {
            if (Sheet == null)
                return;
            foreach (var item in Sheet.ChildrenVMReadOnly.OfType<ConnectionManagerVM>())
                item.Synchronize();
            // Recursion covers nested groups, whose connection managers are on their own sheets.
            foreach (var item in this.ChildrenVMReadOnly.OfType<LogicalGroupVM>())
                item.SynchronizeConnections();
        }

        public void Lock(string password, string lockedBy)
        {
            Lock(password, lockedBy, false);
        }

        public void Lock(string password, string lockedBy, bool lockedForCustom)
        {
            // The plain password is kept in OldPassword until the current user changes.
            OldPassword = password;
            ModelAsLogicalGroupM.SetPassword(password, lockedBy, lockedForCustom);
            RaisePropertyChanged("IsLocked");
            RaisePropertyChanged("LockedTime");
            RaisePropertyChanged("LockedBy");
            RaisePropertyChanged("LockedForCustomUser");
            // Skipped when the group has no visual group item.
            VisualGroupVM?.OnLockedChanged();
        }

        public void setHide(bool val)
        {
            ModelAsLogicalGroupM.SetHide(val);
            VisualGroupVM?.OnLockedChanged();
        }

        public bool UnLock(string password)
        {
            // A wrong password leaves the lock and every raised property untouched.
            if (!ModelAsLogicalGroupM.ValidatePassword(password))
                return false;

            ModelAsLogicalGroupM.ResetPassword();
            RaisePropertyChanged("IsLocked");
            RaisePropertyChanged("LockedTime");
            RaisePropertyChanged("LockedBy");
            RaisePropertyChanged("LockedForCustomUser");
            VisualGroupVM?.OnLockedChanged();
            return true;
        }

        /// <summary>
        /// Only bool, enum, float, int and string properties can be shown on the group; the keys
        /// are child BrowserNames, and two children with the same BrowserName make Add throw.
        /// </summary>
        public Dictionary<String, List<IBaseProperty>> GetDictionaryOfProperties()
        {
            Dictionary<String, List<IBaseProperty>> dict = new Dictionary<string, List<IBaseProperty>>();
            foreach (var child in this.ChildrenVM)
            {
                if (child is LogicalItemVM)
                {
                    List<IBaseProperty> props = new List<IBaseProperty>();

                    //check for all the properties whether they are of type that can be presented to the groups
                    foreach (var id in ((LogicalItemVM)child).ElementData.Properties.Keys)
                    {
                        BaseProperty baseProp = ((LogicalItemVM)child).ElementData.Properties[id];
                        if (baseProp.LibraryProperty is LibraryPropertyBool || baseProp.LibraryProperty is LibraryPropertyEnum || baseProp.LibraryProperty is LibraryPropertyFloat || baseProp.LibraryProperty is LibraryPropertyInt || baseProp.LibraryProperty is LibraryPropertyString)
                            props.Add(baseProp);
                    }

                    dict.Add(child.BrowserName, props);

                }
            }
            return dict;
        }

        /// <summary>
        /// Sets up the properties that tell if certain group has properties activated. If a property is added, it is given an ID according to name template <childName>_<groupName>.
        /// don't use this this function to reset left-over properties in the group after a deletion! rather use ResetProperties()
        /// </summary>
        /// <param name="props">Dictionary of group names and IBaseProperties that store the presenting info. The key of this dictionary are children names.</param>
        public List<string> AddProperties(Dictionary<String, List<IBaseProperty>> props)
        {
            Dictionary<String, List<IBaseProperty>> baseProps = new Dictionary<string, List<IBaseProperty>>();

            List<string> newPropIds = new List<string>();

            foreach (var key in props.Keys)
            {
                List<BaseProperty> newProperties = new List<BaseProperty>();

                baseProps.Add(key, new List<IBaseProperty>());
                foreach (var prop in props[key])
                {
                    // The group-level id comes from the child key, so the same child property
                    // always maps to the same group property id.
                    var newId = ((BaseProperty)prop).getNewGroupId(key);
                    //if a property is active, add it under its predefined ID (for the group child)
                    if (prop.IsActive())
                    {
                        //first remove the old one from the properties
                        if (this.ModelAsElementObjectM.ElementData.Properties.ContainsKey(newId))
                            this.ModelAsElementObjectM.ElementData.Properties.Remove(newId);

                        //gets the new property and changes its ID, then adds it to current element's properties
                        newPropIds.Add(newId);
                        BaseProperty newProp = (BaseProperty)prop.GetPropertyForGroup(key);
                        newProp.SetGroupID(Utils.StringToId(key));
                        newProp.OriginalChildName = key;
                        // Stored group overrides (name, limits, enum values) are applied to the
                        // copy before it is added, so the grid shows them from the start.
                        if (this.ModelAsLogicalGroupM.GetGroupPropertyName(newProp.Id) != null)
                        {
                            String Name = this.ModelAsLogicalGroupM.GetGroupPropertyName(newProp.Id);
                            newProp.SetPropertGroupName(Name);
                            newProp.LibraryProperty.PropertyGroupName = Name;
                            newProp.LibraryProperty.DisplayName = Name;
                        }

                        if (newProp is PropertyInt)
                        {
                            if (this.ModelAsLogicalGroupM.GetGroupPropertyMax(newProp.Id) != null)
                                ((PropertyInt)newProp).MaximumCache = int.Parse(this.ModelAsLogicalGroupM.GetGroupPropertyMax(newProp.Id));
                            if (this.ModelAsLogicalGroupM.GetGroupPropertyMin(newProp.Id) != null)
                                ((PropertyInt)newProp).MinimumCache = int.Parse(this.ModelAsLogicalGroupM.GetGroupPropertyMin(newProp.Id));
                        }
                        else if (newProp is PropertyFloat)
                        {
                            if (this.ModelAsLogicalGroupM.GetGroupPropertyMax(newProp.Id) != null)
                                ((PropertyFloat)newProp).MaximumCache = (float)float.Parse(this.ModelAsLogicalGroupM.GetGroupPropertyMax(newProp.Id));
                            if (this.ModelAsLogicalGroupM.GetGroupPropertyMin(newProp.Id) != null)
                                ((PropertyFloat)newProp).MinimumCache = (float)float.Parse(this.ModelAsLogicalGroupM.GetGroupPropertyMin(newProp.Id));
                        }
                        else if (newProp is PropertyEnum)
                        {
                            if (this.ModelAsLogicalGroupM.GetGroupPropertyEnumValue(newProp.Id) != null)
                                ((PropertyEnum)newProp).DefaultValueCache = this.ModelAsLogicalGroupM.GetGroupPropertyEnumValue(newProp.Id);
                            if (this.ModelAsLogicalGroupM.GetGroupPropertyEnumAllValues(newProp.Id) != null)
                            {
                                foreach (KeyValuePair<String, String> kvp in this.ModelAsLogicalGroupM.GetGroupPropertyEnumAllValues(newProp.Id))
                                {
                                    // Enum values already in the library map are kept, so the
                                    // library display texts win over stored ones.
                                    if(!((LibraryPropertyEnum)((PropertyEnum)newProp).LibraryProperty).ValueToDisplayValue.ContainsKey(kvp.Key))
                                    ((LibraryPropertyEnum)((PropertyEnum)newProp).LibraryProperty).ValueToDisplayValue.Add(kvp.Key, kvp.Value);
                                }
                            }
                        }

                        this.ModelAsElementObjectM.ElementData.AddProperty(newProp);
                        newProperties.Add(newProp);

                        // The default is read after AddProperty, because this[newId] only resolves
                        // once the property exists on the element.
                        if (newProp is PropertyInt)
                        {
                            ((PropertyInt)newProp).DefaultValueCache = (int?)this[newId];
                        }

                        baseProps[key].Add(newProp);
                    }
                }
                // A category is created only for children that gave at least one active property,
                // so empty categories never appear.
                if (newProperties.Count > 0)
                {
                    // The category caption is the child's current name, so a renamed child still
                    // shows under its new name.
                    PublicUtils.CreatePropertyGridCategory((LibraryElement)this.GetLibraryObjectVM().LibObject, getCurrentChildrenName(key), newProperties);
                }
            }
            // Evaluation comes before the model stores the list and the grid refreshes, so both
            // see the evaluated values.
            EvaluateProperties();
            ModelAsLogicalGroupM.AddProperties(baseProps);
            UpdateMyPropertyGrid();
            return newPropIds;
        }

        /// <summary>
        /// Maps a name key back to the child's current name through its Id; an unknown key is
        /// returned unchanged.
        /// </summary>
        internal string getCurrentChildrenName(string id)
        {
            foreach (var child in ChildrenVM)
            {
                if (_nameIdPairs.ContainsKey(id))
                {
                    if (child.Id.ToString().Equals(_nameIdPairs[id]))
                    {
                        return child.Name;
                    }
                }
            }
            return id;
        }

        public void ResetProperties()
        {
            // ToList takes a copy, because the dictionary is changed inside the loop.
            foreach (String key in ModelAsElementObjectM.ElementData.Properties.Keys.ToList())
            {
                if (ModelAsElementObjectM.ElementData.Properties[key].GetIsGroupProperty())
                {
                    // The property is removed from both element and library so the grid category
                    // does not keep a stale entry.
                    ModelAsElementObjectM.ElementData.RemoveProperty(key);
                    ((LibraryElement)GetLibraryObjectVM().LibObject).LibraryElementData.LibraryProperties.Remove(key);
                }
            }
            EvaluateProperties();
            UpdateMyPropertyGrid();
        }


        public bool ValidatePassword(string password)
        {
            return ModelAsLogicalGroupM.ValidatePassword(password);
        }

        public override string CheckChildForAttach(ObjectVM childVM)
        {
            string error = base.CheckChildForAttach(childVM);
            if (error != null)
                return error;

            LogicalElementVM lgel = childVM as LogicalElementVM;
            if (lgel != null)
            {
                //is at least one visual item from lgel.LibrarySchemeTypesM acceptable for us
                bool isAcceptableItem = lgel.VisualItemsVM.Any(delegate(VisualItemVM visCh)
                {
                    // A visual item with no drop schemes counts as acceptable anywhere.
                    return (visCh.LibraryDropSchemes == null || visCh.LibraryDropSchemes.Contains(SchemeTypeM.Groups));
                });
                if (!isAcceptableItem)
                    return LocalizationMgr.GetStringFormat("IDS_Error_Is_Not_Possible_To_Attach_To", childVM.Name, Name);
            }
            return null;
        }

        public override void OnCurrentUserChanged(SafePLC.Core.Utilities.UserRights.User newUser)
        {
            base.OnCurrentUserChanged(newUser);
            // A new user must not inherit the plain password kept from the previous session.
            OldPassword = null;
        }

        internal override string GetValidationResults(bool iterateOverChildren = true)
        {
            StringBuilder sb = new StringBuilder(base.GetValidationResults(false));
            // The '*' marks where the group's own results end and the names of descendants in a
            // bad state begin; only a bare '*' means nothing was found.
            sb.Append('*');

            IEnumerable<ElementObjectVM> illElements = from t in this.GetAllDescendantsAs<ElementObjectVM>() where t.IsInBadState select t;
            string foundErrors = string.Join(Environment.NewLine, (from t in illElements select t.Name));
            if (!string.IsNullOrWhiteSpace(foundErrors))
            {
                sb.AppendLine(foundErrors);
            }

            if (sb.ToString() == '*'.ToString())
                return string.Empty;
            return sb.ToString();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Deletes sheet if parent != null (root).
        /// </summary>
        protected override void BeforeDelete()
        {
            base.BeforeDelete();

            // A sheet without a parent is left in place; only a parented sheet is deleted along
            // with the group.
            if (Sheet != null && Sheet.ParentVM != null)
                Sheet.DoDelete();
        }

        protected override void OnChildAttached(ObjectVM attachedChild)
        {
            base.OnChildAttached(attachedChild);

            // While a file opens, connectors come from the file and are resolved in the
            // constructor; making new ones here would duplicate them.
            if (DocumentVM.IsOpening)
                return;

            if (attachedChild is LogicalGroupInterfaceVM && VisualGroupVM != null)
            {
                // Each new interface gets a matching connector on the group's visual item; no
                // connector is made when the group has none.
                VisualConnectorVM groupConnector = VisualGroupVM.AddNewConnector(((LogicalGroupInterfaceVM)attachedChild).IsInput, ((LogicalGroupInterfaceVM)attachedChild).ConnectorType);
                if (groupConnector != null)
                    ((LogicalGroupInterfaceVM)attachedChild).GroupVisualConnector = groupConnector;
            }
        }

        protected override void OnChildDetached(ObjectVM detachedChild)
        {
            base.OnChildDetached(detachedChild);

            if (DocumentVM.IsOpening)
                return;

            if (detachedChild is LogicalGroupInterfaceVM && ((LogicalGroupInterfaceVM)detachedChild).GroupVisualConnector != null)
            {
                ((LogicalGroupInterfaceVM)detachedChild).GroupVisualConnector.Disconnect();
                ((LogicalGroupInterfaceVM)detachedChild).GroupVisualConnector.DoDelete();
            }

        }

        /// <summary>
        /// Handles property changes of this logical group
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Undo and redo restore the sheet state themselves, so side effects here would be
            // applied twice.
            if (UndoRoot.Current.IsUndoingOrRedoing)
                return;

            if (propertyName == "Name" && Sheet != null)
            {
                Sheet.OnOwnerNameChanged();
                return;
            }

            if (propertyName == "IsSelected")
            {
                // A preview group has no sheet, so there is nothing to deselect then.
                if (!IsSelected && Sheet != null)
                    Sheet.IsSelected = false;
            }
            else if (propertyName == "IsLocked")
            {
                RaisePropertyChanged("CanWrite");
            }
        }

        /// <summary>
        /// Adds a new group terminal element (input or output) to sheet in <paramref name="startXSquares"/> (2 for inputs, 6 for outputs in default). The row will be set automatically to first found free position.
        /// </summary>
        /// <param name="definition">Description of group terminal (from library)</param>
        /// <param name="selectIt">The new element will be selected if this is true (this is used also while loading, should be false then!)</param>
        /// <param name="startXSquares">Column number from which the first free position will be searched</param>
        /// <returns>New added LGInterface or null if error occured or object can't be attached into this parent.</returns>
        public LogicalGroupInterfaceVM AddGroupInterface(LibraryObject definition, bool selectIt = true, int? startXSquares = null)
        {
            // Only library objects with a GroupInput or GroupOutput logical type are accepted.
            if (definition == null || !(definition.ContainsAnyLogicalType("GroupInput") || definition.ContainsAnyLogicalType("GroupOutput")))
                return null;
            if (!startXSquares.HasValue)
                startXSquares = definition.ContainsAnyLogicalType("GroupInput") ? 2 : 6;

            Point position = Sheet.FindFirstFreePosition(startXSquares.Value);

            // The drop is one undo step. The active sheet is saved and shown again, so the user's
            // view does not stay on the group sheet.
            Undo.BeginCommandBatch("IDS_Undo_Add_Group_Interface_Into_Group");
            SheetVM currentSheet = RootDocument.ActiveSchemeVM.ActiveSheetVM;
            Sheet.BringToView();
            var res = Sheet.DoLibraryDrop(definition.Id, position, selectIt);
            currentSheet.BringToView();
            Undo.EndCommandBatch();

            // Null when the drop produced nothing or the item is not a group interface.
            return (res.FirstOrDefault() as VisualItemVM)?.LogicalElementVM as LogicalGroupInterfaceVM;
        }
        #endregion
    }
}
