/*
 * Keeps the library panel's per-scheme trees of library object view models. It builds them from
 * library structures filtered by device group, and on request marks each object visible or not and
 * whether its resource requirements are met. The master and logical-tree resource checkers decide
 * those flags. It also tracks the selected object, the combo shown for combo folders and the
 * description pane. It rebuilds or patches the trees when the device group, library system,
 * deleted objects or user-stored objects change. All object lookups go through one lazy tree walk,
 * and callers copy its result before changing the trees.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Properties;
using static SafePLC.Core.Commands.ImportLORRITORCommand;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLCBase.Core.Utilities;

namespace SafePLC.MVVM.ViewModel.Library
{
    /// <summary>
    /// The undo-aware base class lets changes to EnabledUpdating be recorded as field changes.
    /// </summary>
    internal class LibraryVM : ViewModelUndo, ILibraryVM
    {
        #region Private data members

        /// <summary>
        /// Holds the id last passed to InitRootObjectVMs, which is null after the constructor and
        /// after a library-system change, so OnDeviceGroupChanged rebuilds for any differing id.
        /// </summary>
        private string _usedDeviceGroup;
        /// <summary>
        /// When this is a combo folder, the combo properties below read and write through it.
        /// </summary>
        private LibraryObjectVM _currentSelectedObjectVM;
        private FrameworkElement _descriptionContent;
        /// <summary>
        /// Each key is the first scheme filter of at least one built structure. The dictionary is
        /// cleared and refilled in place on rebuild, so the instance handed out by
        /// SchemesRootLibObjects never changes.
        /// </summary>
        private readonly ObservableDictionary<SchemeTypeM, ObservableCollection<LibraryObjectVM>> _schemesRootLibObjects =
            new ObservableDictionary<SchemeTypeM, ObservableCollection<LibraryObjectVM>>();

        /// <summary>
        /// While false, UpdateView does nothing and every object keeps its last visibility and
        /// requirement flags.
        /// </summary>
        private bool _enabledUpdating = true;

        #endregion

        #region Constructor

        public LibraryVM()
        {
            InitRootObjectVMs(null);
        }

        #endregion

        #region Public properties

        public bool EnabledUpdating
        {
            get { return _enabledUpdating; }
            set
            {
                if (_enabledUpdating == value)
                    return;

                // The old and new values are recorded for undo before assignment; the equality
                // check above keeps no-op sets out of the undo history.
                Undo.OnChangingField(this, "_enabledUpdating", _enabledUpdating, value);
                _enabledUpdating = value;
            }
        }

        public string UsedDeviceGroup
        {
            get { return _usedDeviceGroup; }
            set { _usedDeviceGroup = value; }
        }

        public LibraryObjectVM CurrentSelectedObjectVM
        {
            get { return _currentSelectedObjectVM; }
            set
            {
                // Reference comparison; the combo properties are notified too because they are all
                // derived from this selection.
                if (ReferenceEquals(_currentSelectedObjectVM, value))
                    return;

                _currentSelectedObjectVM = value;
                RaisePropertyChanged("CurrentComboSelectedItem");
                RaisePropertyChanged("CurrentSelectedObjectVM");
                RaisePropertyChanged("IsSelectionComboVisible");
                RaisePropertyChanged("SelectionComboTitle");
            }
        }

        public ObservableDictionary<SchemeTypeM, ObservableCollection<LibraryObjectVM>> SchemesRootLibObjects
        {
            get { return _schemesRootLibObjects; }
        }

        public FrameworkElement DescriptionContent
        {
            get { return _descriptionContent; }
            // Set only through SetDescriptionContent; ShowDescriptionContent is notified as well
            // because it is computed from this value.
            private set
            {
                _descriptionContent = value;
                RaisePropertyChanged("DescriptionContent");
                RaisePropertyChanged("ShowDescriptionContent");
            }
        }

        #endregion

        #region Public readonly properties

        public MVVM.Model.LibraryProvider LibraryProvider
        {
            // Not cached: each read goes to the current API instance, so it follows whichever
            // provider is current.
            get { return SafePlcApi.Current.LibraryProvider; }
        }

        public bool ShowDescriptionContent
        {
            get { return DescriptionContent != null; }
        }

        public string RootPath
        {
            get { return LibraryProvider.LibrarySystem.RootPath; }
        }

        #endregion

        #region Combo related properties

        public bool IsSelectionComboVisible
        {
            get { return CurrentSelectedObjectVM is LibraryComboFolderVM; }
        }

        public string SelectionComboTitle
        {
            get
            {
                var folderVm = CurrentSelectedObjectVM as LibraryComboFolderVM;
                // The placeholder text is only returned while IsSelectionComboVisible is false.
                return folderVm == null ? "Should not visible" : folderVm.ComboTitle;
            }
        }

        public LibraryObjectVM CurrentComboSelectedItem
        {
            get
            {
                var folderVm = CurrentSelectedObjectVM as LibraryComboFolderVM;
                return folderVm == null ? null : folderVm.CurrentItem;
            }

            set
            {
                var folderVm = CurrentSelectedObjectVM as LibraryComboFolderVM;
                // Writes are dropped when the selection is not a combo folder.
                if (folderVm != null)
                {
                    folderVm.CurrentItem = value;
                }
            }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Make all tree items visible or invisible, according to master device logical type
        /// </summary>
        public void UpdateView(ResourceCheckerM masterResChecker, ResourceCheckerM logTreeResChecker,
            string masterLogicalType,
            IEnumerable<string> supportedLogChildrenOfMaster)
        {
            // Nothing is filtered while updating is disabled, including when it was switched off
            // through undo.
            if (EnabledUpdating)
                FilterObjects(masterResChecker, logTreeResChecker, masterLogicalType, supportedLogChildrenOfMaster);
        }

        public void OnLanguageChanged()
        {
            RaisePropertyChanged("Name");
            // Folders are included so folder captions also follow the language change.
            foreach (LibraryObjectVM o in GetAllLibraryObjectsVMs(returnFolders: true))
            {
                o.OnLanguageChanged();
            }
        }

        private LibraryObjectVM FindSelectedObjectForScheme(SchemeTypeM schemeType)
        {
            // Searches roots and descendants, folders included, of one scheme in tree order; null
            // when nothing there is selected.
            return
                GetAllLibraryObjectsVMs(schemeType, true)
                    .FirstOrDefault(libObjVM => libObjVM.IsSelected);
        }

        private void InitRootObjectVMs(string deviceGroupId)
        {
            // A null id means the stored device group setting is used: it is first made valid,
            // then structures are filtered with a null group.
            if (deviceGroupId == null)
            {
                // Without group definitions it returns before Clear, so any existing trees stay
                // unchanged.
                if (LibraryProvider.DeviceGroupDefinitions == null)
                    return;

                DeviceGroup firstGroup = LibraryProvider.DeviceGroupDefinitions.FirstOrDefault();
                // Example: setting "B" with groups "A" and "C" becomes "A"; a setting naming an
                // existing group is left alone.
                if (!LibraryProvider.DeviceGroupDefinitions.Any(dg => dg.Id == PropertiesProvider.DeviceGroupSetting) &&
                    firstGroup != null)
                    PropertiesProvider.DeviceGroupSetting = firstGroup.Id;
            }

            // The dongle flag always comes from the group named in the setting, even when a
            // non-null id was passed.
            SafePlcApi.DongleNotRequired =
                LibraryProvider.DeviceGroupDefinitions.First(dg => dg.Id == PropertiesProvider.DeviceGroupSetting)
                    .DongleNotRequired;
            UsedDeviceGroup = deviceGroupId;

            // Also returns before Clear, keeping the previous trees when no library structures are
            // loaded.
            if (LibraryProvider.LibrarySystem == null ||
                LibraryProvider.LibrarySystem.LibraryStructures == null)
                return;

            List<LibraryStructure> filteredStructures = new List<LibraryStructure>();
            // Each scheme except NotDefined is tried in enum order; the Contains check stops a
            // structure that passes for several schemes from being added again for a later one.
            foreach (SchemeTypeM schemeType in Utils.GetValuesOfEnum<SchemeTypeM>())
            {
                if (schemeType != SchemeTypeM.NotDefined)
                    filteredStructures.AddRange(
                        LibraryProvider.LibrarySystem.LibraryStructures.Structures.Where(
                            s => s.CheckForFilter(schemeType, deviceGroupId) && !filteredStructures.Contains(s)).ToList());
            }

            _schemesRootLibObjects.Clear();
            foreach (var libStructure in filteredStructures)
            {
                // Only the first scheme in the structure's filter is used as the key, whatever
                // other schemes it passed for. The root folder's contents are built into citems.
                SchemeTypeM scheme = libStructure.SchemeFilter.First();
                ObservableCollection<LibraryObjectVM> citems = new ObservableCollection<LibraryObjectVM>();
                LibraryObjectVM.CreateFromStructure(libStructure.RootFolder, null, scheme, citems,
                    LibraryProvider.LibrarySystem.LibDictionary);

                // Structures sharing a first scheme are merged into one collection in filtered
                // order, added item by item so the existing collection raises its change events.
                if (_schemesRootLibObjects.ContainsKey(scheme))
                {
                    foreach (LibraryObjectVM ci in citems)
                    {
                        _schemesRootLibObjects[scheme].Add(ci);
                    }
                }
                else
                    _schemesRootLibObjects.Add(scheme, citems);
            }
        }

        private void FilterObjects(ResourceCheckerM masterResChecker, ResourceCheckerM logTreeResChecker,
            string masterLogicalType,
            IEnumerable<string> supportedLogChildrenOfMaster)
        {
            // With default arguments this visits non-folder objects only, in every scheme.
            foreach (LibraryObjectVM obj in GetAllLibraryObjectsVMs())
            {
                LibraryObject libObj = obj.LibObject;

                // A null list of supported children shows everything. Otherwise an object is shown
                // if it has a supported logical type, can be a master device, or is a functional
                // block or stored object. It is also shown when some supported child type contains
                // "SDBusGroupPeripheral" and the object has an "SDBusElement" logical type.
                bool isVisible = supportedLogChildrenOfMaster == null ||
                                 (libObj.HasAnyLogicalType(supportedLogChildrenOfMaster) ||
                                  libObj.CanBeMasterDevice() ||
                                  (libObj.LogicalTypes != null && libObj.LogicalTypes.Any(Constants.IsFunctionalBlock)) ||
                                  (libObj.LogicalTypes != null && libObj.LogicalTypes.Any(Constants.IsStoredObject)) ||

                                  // enable correct logical filtering of non drivers on SDBusGroup logical
                                  supportedLogChildrenOfMaster.Any(logC => logC.Contains("SDBusGroupPeripheral") && libObj.ContainsAnyLogicalType("SDBusElement")));

                bool meetRequirements = true;

                // Only visible logical elements are checked; every other object ends with
                // meetRequirements true.
                if (isVisible)
                {
                    LibraryLogicalElement libLogE = libObj as LibraryLogicalElement;
                    if (libLogE != null)
                    {
                        bool? requirementsMeet = CheckRequirements(libLogE, masterResChecker, logTreeResChecker,
                            masterLogicalType);
                        // A null result hides the object entirely, while false keeps it visible
                        // but marked as not meeting requirements.
                        if (requirementsMeet == null) // No valid resource checker. Object is dissmised.
                        {
                            isVisible = false;
                            meetRequirements = false;
                        }
                        else
                            meetRequirements = requirementsMeet.Value;
                    }
                }

                obj.IsVisible = isVisible;
                obj.MeetRequirements = meetRequirements;
            }
        }

        /// <summary>
        /// Returns true when all applicable requirements are satisfied, false when a found resource
        /// lacks free slots, and null when a needed resource is missing or not connected.
        /// </summary>
        private static bool? CheckRequirements(LibraryLogicalElement libLogE, ResourceCheckerM masterResChecker,
            ResourceCheckerM logTreeResChecker, string masterLogicalType)
        {
            if (libLogE == null)
                return false;

            // The element's own requirements and those of its children are gathered together.
            IEnumerable<LibraryRequirement> reqs = libLogE.GetAllMyAndChildrenRequirements();

            // Create filtered requirements list - add similar
            List<LibraryRequirement> filteredReqList = new List<LibraryRequirement>();
            foreach (LibraryRequirement libReq in reqs)
            {
                LibraryRequirement existingSlotReq =
                    filteredReqList.FirstOrDefault(req => req.ResourceName == libReq.ResourceName && req.Type == libReq.Type);
                // Requirements with the same resource name and type, neither tied to a number
                // property, are merged by passing the later one's Number to AddNewSlots on the
                // first clone. Clones are stored so merging never touches the library's own
                // requirement objects.
                if (existingSlotReq != null && string.IsNullOrEmpty(existingSlotReq.NumberPropertyId) &&
                    string.IsNullOrEmpty(libReq.NumberPropertyId))
                {
                    existingSlotReq.AddNewSlots(libReq.Number);
                }
                else
                    filteredReqList.Add((LibraryRequirement)libReq.Clone());
            }

            // Check requirements
            foreach (LibraryRequirement req in filteredReqList.Where(req => !req.OnlyConsume && !req.IgnoreInLibraryFiltering 
                && (!req.OnlyForMasterLogTypes.Any() || req.OnlyForMasterLogTypes.Contains(masterLogicalType)) 
                && string.IsNullOrEmpty(req.NumberPropertyId) && string.IsNullOrEmpty(req.EnabledPropertyId)))
            {
                // A requirement whose chosen checker is null is skipped, which counts as met.
                ResourceCheckerM resChecker = req.CheckOnRootLogicalTree ? logTreeResChecker : masterResChecker;
                if (resChecker != null)
                {
                    bool hasResWithoutSd = resChecker.ContainsResource(req.ResourceName, req.Type);
                    // The resource may also be registered under the type with the element's
                    // connector type in braces, e.g. type "T" and connector "C" gives "T{C}".
                    bool hasResWithSd = libLogE.ElementTypeForConnectors != null &&
                                        resChecker.ContainsResource(req.ResourceName,
                                            req.Type + "{" + libLogE.ElementTypeForConnectors + "}");

                    if (hasResWithoutSd || hasResWithSd)
                    {
                        ResourceCheckerM.Resource resource = resChecker.GetResource(req.ResourceName);
                        // A resource that must be connected at drop but has no owner user slots
                        // hides the object.
                        if (req.MustBeConnectedAtDrop && !resource.OwnerUserSlots.Any())
                            return null;

                        // Each form of the resource that exists must have enough free slots for
                        // the requirement's Number; either one failing gives false.
                        if (hasResWithoutSd &&
                            !resChecker.HasResourceFreeSlots(req.ResourceName, req.Type, req.Number, null,
                                req.OnlyIfResourceExists))
                            return false;

                        if (hasResWithSd &&
                            !resChecker.HasResourceFreeSlots(req.ResourceName,
                                req.Type + "{" + libLogE.ElementTypeForConnectors + "}", req.Number, null,
                                req.OnlyIfResourceExists))
                            return false;
                    }
                    else if (!req.OnlyIfResourceExists)
                        return null;
                }
            }
            // Also reached when no requirement applies or the list is empty.
            return true;
        }

        #endregion

        #region Queries

        /// <summary>
        /// Lazy iterator over the live trees, yielding each root and then its descendants; callers
        /// that modify the trees copy the result first, as OnLibraryObjectDeleted does with
        /// ToArray.
        /// </summary>
        public IEnumerable<LibraryObjectVM> GetAllLibraryObjectsVMs(SchemeTypeM filterSchemeType = SchemeTypeM.NotDefined,
            bool returnFolders = false, bool returnComboFolders = false)
        {
            // USing filterSchemeType value of NotDefined means to get all the possible schemes

            foreach (KeyValuePair<SchemeTypeM, ObservableCollection<LibraryObjectVM>> pair in
                SchemesRootLibObjects.Where(pair => filterSchemeType == SchemeTypeM.NotDefined || pair.Key == filterSchemeType))
            {
                foreach (LibraryObjectVM rootObject in pair.Value)
                {
                    // Non-folders are always yielded, folders only with returnFolders, combo
                    // folders also with returnComboFolders. An excluded folder's descendants are
                    // still visited.
                    if (rootObject.IsFolder && returnFolders || !rootObject.IsFolder || rootObject.IsComboFolder && returnComboFolders)
                        yield return rootObject;

                    foreach (LibraryObjectVM child in rootObject.GetDescendants())
                    {
                        if (child.IsFolder && returnFolders ||
                            !child.IsFolder || child.IsComboFolder && returnComboFolders)
                            yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// The first entry has a null Value and offers a new slave. The rest come from every
        /// top-level object with help keyword HELP_LIB_DEV_SLAVES, read through the main view
        /// model's LibraryVM, in every scheme.
        /// </summary>
        internal List<ComboboxItemSlave> getAllSlaves()
        {
            List<ComboboxItemSlave> combos = new List<ComboboxItemSlave>();
            ComboboxItemSlave comboItem = new ComboboxItemSlave();
            comboItem.Value = null;
            comboItem.Text = LocalizationMgr.GetString("IDS_New_FSoE_Slave");
            combos.Add(comboItem);
            // Shared by all recursive calls, so a display name already taken in one folder is
            // skipped in every later folder.
            List<string> slavesNames = new List<string>();
            foreach (var items in SafePlcApi.Current.MainVM.LibraryVM.SchemesRootLibObjects.Values)
                foreach (var item in items.Where(x => x.HelpKeyword.Equals("HELP_LIB_DEV_SLAVES")))
                    combos.AddRange(getAllSlaves(item.Children,slavesNames));
            return combos;
        }

        /// <summary>
        /// Folders are descended into. A non-folder that is not a combo folder becomes an entry
        /// when it allows a "ProfileBlock" child; any other object is skipped.
        /// </summary>
        private IEnumerable<ComboboxItemSlave> getAllSlaves(IEnumerable<LibraryObjectVM> libObjs,List<string> slavesNames)
        {
            List<ComboboxItemSlave> result = new List<ComboboxItemSlave>();
            if (libObjs == null || slavesNames == null) return result;
            foreach (var libObjVM in libObjs)
            {
                if (libObjVM.IsFolder)
                {
                    result.AddRange(getAllSlaves(libObjVM.Children, slavesNames));
                }
                else if (!libObjVM.IsComboFolder&&libObjVM.LibObject.AllowChildLogType("ProfileBlock"))
                {
                    ComboboxItemSlave item = new ComboboxItemSlave();
                    item.Value = libObjVM;
                    item.Text = libObjVM.ItemNameInCombo;
                    // Example: two objects shown as "X" in different folders give one entry, the
                    // first found.
                    if (!slavesNames.Contains(item.Text))
                    {
                        result.Add(item);
                        slavesNames.Add(item.Text);
                    }
                }
            }
            return result;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Null when there is no provider; empty when "ID_Titles" is unknown or not a folder;
        /// otherwise only its direct children that are library elements.
        /// </summary>
        public IEnumerable<LibraryElement> GetAllTitles()
        {
            if (LibraryProvider == null) return null;
            if (!LibraryProvider.ContainsLibraryObjectId("ID_Titles")) return Enumerable.Empty<LibraryElement>();
            LibraryFolder folder = LibraryProvider.GetLibraryObject("ID_Titles") as LibraryFolder;
            if (folder != null)
                return folder.Children.OfType<LibraryElement>();
            return Enumerable.Empty<LibraryElement>();
        }

        public Dictionary<string,string> GetAllConnectorTypes()
        {
            if (LibraryProvider == null) return null;
            // Null unless the root object is a folder defining "IDP_Connector_Type"; otherwise the
            // listed values of that enum property definition.
            if (LibraryProvider.LibrarySystem.RootObject is LibraryFolder)
            {
                if (((LibraryFolder)(LibraryProvider.LibrarySystem.RootObject)).PropertyDefinitions.ContainsKey("IDP_Connector_Type"))
                {
                    PropertyEnum prop =
                        (PropertyEnum)
                            ((LibraryFolder) (LibraryProvider.LibrarySystem.RootObject)).PropertyDefinitions[
                                "IDP_Connector_Type"];
                    return prop.GetAllListedValues();
                }
            }
            return null;
        }

        public void SetDescriptionContent(FrameworkElement content, bool clearSelSet = false)
        {
            // The document selection is cleared before the pane content changes.
            if (clearSelSet)
                SafePlcApi.Current.MainVM.DocVM.ClearSelSet();
            DescriptionContent = content;
        }

        public void OnLibraryObjectSelectionChanged(LibraryObjectVM o)
        {
            if (o != null && o.IsSelected)
            {
                // True unless the document selection holds exactly one input terminal or exactly
                // one output terminal. That single-terminal selection is kept, and any other
                // selection is cleared.
                bool doNotOpenDescription =
                    !(MainVM.Singleton.DocVM.SelectionSet.OfType<LogicalTerminalInVM>().Count() == 1
                      ||
                      MainVM.Singleton.DocVM.SelectionSet.OfType<LogicalTerminalOutVM>().Count() == 1);

                SetDescriptionContent(o.DescriptionContent, doNotOpenDescription);
                // The selection is set after the pane content; the setter returns early if the
                // same object is selected again.
                CurrentSelectedObjectVM = o;
            }
            else
                SetDescriptionContent(null, false);
        }

        /// <summary>
        /// Chooses the library object for drop by click: the object its drag preview stands for
        /// (the logical element behind a preview symbol, else the preview), whose definition the
        /// next click on a sheet drops; a folder has none.
        /// </summary>
        public void OnLibraryObjectDoubleClick(LibraryObjectVM o)
        {
            ObjectVM preview = o.PreviewObjectForDragTemplate as ObjectVM;
            // When the preview is not a visual item, or has no logical element, the preview itself
            // is used.
            MainVM.Singleton.ObjectToDropByClick = (ObjectVM)(preview as VisualItemVM)?.LogicalElementVM ?? preview;
        }

        /// <summary>
        /// Returns a new wrapper each call, not the instance held in the trees; null for an unknown
        /// id.
        /// </summary>
        public LibraryObjectVM GetLibraryObject(string id)
        {
            LibraryObject libObj = LibraryProvider.GetLibraryObject(id);
            if (libObj != null)
                return new LibraryObjectVM(libObj);

            return null;
        }

        public void OnLibraryForSchemeIsJustShowed(SchemeTypeM schemeType)
        {
            // Restores the selection from that scheme's tree flags; null when nothing in it is
            // selected.
            LibraryObjectVM selectedObj = FindSelectedObjectForScheme(schemeType);
            CurrentSelectedObjectVM = selectedObj;
        }

        public void OnDeviceGroupChanged(string newDeviceGroup)
        {
            // Because the constructor and library-system changes store null, any non-null group
            // afterwards causes a rebuild.
            if (UsedDeviceGroup != newDeviceGroup)
            {
                InitRootObjectVMs(newDeviceGroup);
                // The dictionary instance stays the same, so this notification tells bindings to
                // read its new contents.
                RaisePropertyChanged("SchemesRootLibObjects");
            }
        }

        public void OnLibrarySystemChanged()
        {
            // A null id sends the rebuild through the setting-validation path for the new library
            // system.
            InitRootObjectVMs(null);
            RaisePropertyChanged("SchemesRootLibObjects");
        }

        public void OnLibraryObjectDeleted(LibraryObject deletedLibObject)
        {
            // The matches are copied with ToArray before any VM is deleted, so the lazy walk is
            // not running while the trees change.
            foreach (LibraryObjectVM obj in GetAllLibraryObjectsVMs().Where(obj => obj.LibObject == deletedLibObject).ToArray())
            {
                // When DeleteMe returns false, every top-level entry wrapping the deleted object
                // is removed from each scheme's collection directly.
                if (!obj.DeleteMe())
                {
                    foreach (ObservableCollection<LibraryObjectVM> oc in SchemesRootLibObjects.Values.ToArray())
                    {
                        foreach (LibraryObjectVM o2 in oc.Where(obj2 => obj2.LibObject == deletedLibObject).ToArray())
                            oc.Remove(o2);
                    }
                }
            }
        }

        public IEnumerable<LibraryObjectVM> ReloadUserStoredObjects(Type forStoredObjectType)
        {
            // The library system reloads the stored objects before the matching folders' view
            // models are rebuilt.
            LibraryProvider.LibrarySystem.ReloadUserStoredObjects();

            // Update UI that objects were deleted
            IEnumerable<LibraryObjectVM> userStoredUi =
                GetAllLibraryObjectsVMs(returnFolders: true).Where(
                    libObj => libObj.UserStoredFolderType != null && libObj.UserStoredFolderType == forStoredObjectType);

            foreach (LibraryObjectVM o in userStoredUi)
            {
                // Children are copied first so the loop does not iterate a collection the
                // deletions may change.
                foreach (LibraryObjectVM c in o.Children.ToArray())
                    c.DeleteMe();

                List<LibraryObjectVM> list = new List<LibraryObjectVM>();
                // The folder is refilled with new user-object view models built from the reloaded
                // library dictionary, with the folder as parent.
                LibraryObjectVM.CreateStoredObjectsVM(o.UserStoredFolderType, LibraryProvider.LibrarySystem.LibDictionary, list,
                    isUserObject: true, parent: o);
                o.AddChildren(list.ToArray());
            }

            return userStoredUi;
        }

        #endregion
    }
}
