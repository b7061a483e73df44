/*
 * Acts as the view model at the root of the logical tree: it holds the master devices and networks
 * as children, decides how a dropped library element enters the tree, and keeps resource checking
 * in step with changes. AddLogicalElement is the entry point for drops. By element kind it either
 * attaches a new child or, after asking the user, hands off to one of the Replace methods. Each
 * replace first captures the old device's connections and resource slots, attaches the new device
 * at the old one's index, moves sheets and children over and deletes the old device. It then
 * restores connections and resource users from the captured maps. Detach, child-change and
 * resource-checker events keep a dummy master present outside global network mode and refresh the
 * derived device lists and scheme visibility.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// Root of the logical tree; its own checker is the one the code names global, while each real
    /// master carries a local checker, and GetObjectsWithResourceChecker lists exactly these
    /// holders.
    /// </summary>
    internal class LogicalTreeVM : ObjectVM, IHasResourceCheckerVM, ILogicalTree
    {
        #region Constructor.

        /// <summary>
        /// The resource-checker handler is hooked only if the model already has a checker when this
        /// view model is built; a checker set on the model later gets no subscription from here.
        /// </summary>
        public LogicalTreeVM(LogicalTreeM logicalTreeM, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
            : base(logicalTreeM, modelToViewModelMap, false)
        {
            if (ResourceChecker != null)
                ResourceChecker.ResourceCheckerChangedEvent += ResourceCheckerWasModifiedEvent;
        }

        #endregion

        #region Public.

        public LogicalTreeM ModelAsLogicalTreeM { get { return (LogicalTreeM) Model; } }

        /// <summary>
        /// Backing flag for IsInPmtStructureMode; a change is the only thing that clears the cached
        /// provider below.
        /// </summary>
        private bool _isInPmtStructureMode;
        /// <summary>
        /// Built lazily by ChildrenForBrowser and dropped on every mode change, so the next read
        /// after a change always builds a fresh one.
        /// </summary>
        private Browser.BrowserStructureProvider _pmtStructureProvider;

        /// <summary>
        /// In PMT structure mode the browser shows the tree as the PMT export groups it (device
        /// folders with their exportable elements) instead of the logical tree.
        /// </summary>
        public bool IsInPmtStructureMode
        {
            get { return _isInPmtStructureMode; }
            set
            {
                if (_isInPmtStructureMode == value)
                    return;
                _isInPmtStructureMode = value;
                // Dropping the cached provider makes the next read of ChildrenForBrowser rebuild
                // the structure instead of reusing one from an earlier switch.
                _pmtStructureProvider = null;
                RaisePropertyChanged("IsInPmtStructureMode");
                // ChildrenForBrowser returns something different per mode, so bindings are told to
                // read it again.
                RaisePropertyChanged("ChildrenForBrowser");
            }
        }

        /// <summary>
        /// The PMT export structure in PMT structure mode (when the library system is at hand),
        /// else the logical tree's children.
        /// </summary>
        public override System.ComponentModel.ICollectionView ChildrenForBrowser
        {
            get
            {
                var libraryHandler = SafePlcApi.Current.LibraryHandler;
                // Without a library handler the PMT structure cannot be built, so the plain
                // logical children are returned even while the mode is on.
                if (!IsInPmtStructureMode || libraryHandler == null)
                    return base.ChildrenForBrowser;
                // The provider is bound to this tree and to the library system current when it is
                // created, and is reused by every later read until the mode flips.
                if (_pmtStructureProvider == null)
                    _pmtStructureProvider = new Browser.BrowserStructureProvider(this, libraryHandler.LibrarySystem);
                return _pmtStructureProvider.GetBrowserStructure(Browser.BrowserStructureTypes.PmtExport);
            }
        }

        /// <summary>
        /// Read through the model on every access, so it is null whenever the model has no checker;
        /// several callers here test it before use.
        /// </summary>
        public ResourceCheckerM ResourceChecker { get { return ModelAsLogicalTreeM.ResourceChecker; } }

        public override ImageSource Icon { get { return Branding.Icon_Network_32; } }

        /// <summary>
        /// The global network name is used only when a root document exists and is in global
        /// network mode; with no document the logical tree name is chosen.
        /// </summary>
        public override string DefaultNameIDS { get { DocumentVM doc = RootDocument; return doc != null && doc.IsGlobalNetworkMode ? "IDS_Global_Network" : "IDS_LogicalTree"; }}

        public IEnumerable<LogicalDeviceVM> MasterDevicesVMWithDummy
        {
            // All master devices, dummy included; like the other device lists this is a lazy query
            // run again over the current children on each enumeration.
            get { return ChildrenVMReadOnly.OfType<LogicalDeviceVM>(); }
        }

        public IEnumerable<LogicalDeviceVM> RealMasterDevicesVM
        {
            get { return ChildrenVMReadOnly.OfType<LogicalDeviceVM>().Where(dev => !dev.IsDummyDevice); }
        }

        public IEnumerable<LogicalDeviceVM> DummyXorMasterDevicesVM
        {
            get
            {
                IEnumerable<LogicalDeviceVM> realDevices = RealMasterDevicesVM;
                // Real masters when at least one exists, otherwise every master, which can then
                // only be dummy devices. Example: children [dummy] gives [dummy]; children [dummy,
                // A] gives [A].
                return realDevices.Any() ? realDevices : MasterDevicesVMWithDummy;
            }
        }

        public NetworkVM MasterToMasterNetwork
        {
            // First network child whose kind string equals MasterToMaster, or null when none is
            // attached.
            get { return ChildrenVMReadOnly.OfType<NetworkVM>().FirstOrDefault(net => net.NetworkKind == "MasterToMaster"); }
        }

        public override bool CanBeDeletedByUser { get { return false; } }

        public override bool IsDocSelSetFriendly { get { return true; } }

        /// <summary>
        /// Only these two view-model types are offered as children of the tree.
        /// </summary>
        public override Type[] SupportedChildTypes { get { return new[] {typeof (LogicalDeviceVM), typeof (NetworkVM)}; } }

        /// <summary>
        /// Copied with ToArray, so each read is a snapshot of this tree followed by the real
        /// masters present at that moment.
        /// </summary>
        public IEnumerable<IHasResourceCheckerVM> ObjectsWithResourceChecker { get { return GetObjectsWithResourceChecker().ToArray(); } }

        /// <summary>
        /// Same choice as DummyXorMasterDevicesVM, copied into an array so later child changes do
        /// not alter a result already handed out.
        /// </summary>
        public ILogicalDeviceVM[] LogicalDevices { get { return DummyXorMasterDevicesVM.Cast<ILogicalDeviceVM>().ToArray(); }}

        #region Overrides.

        public override string CheckChildForAttach(ObjectVM childVM)
        {
            // Base checks run first and their error wins; a null result from this method means the
            // child may be attached.
            string errorMessage = base.CheckChildForAttach(childVM);
            if (errorMessage != null)
                return errorMessage;

            LogicalDeviceVM deviceVM = childVM as LogicalDeviceVM;
            // Only master devices may sit directly under the tree; slave and complex devices are
            // refused with a message naming the tree and the master type.
            if(deviceVM != null && deviceVM.DevType != LogicalDeviceTypeM.Master)
                return LocalizationMgr.GetStringFormat("IDS_Error_Object_Can_Have_Types_Of_Children", Name, LocalizationMgr.GetString("IDS_Master_Device", true));

            LogicalElementVM logElementVM = childVM as LogicalElementVM;
            if (logElementVM != null)
            {
                string resError;
                // The requirement check only runs when the document's logical tree has a resource
                // checker; without one a logical element passes.
                if (RootDocument != null && RootDocument.LogicalTreeVM != null && RootDocument.LogicalTreeVM.ResourceChecker != null && 
                    !LogicalElementVM.CheckRequirements(RootDocument.LogicalTreeVM, logElementVM, out resError, true))
                    return resError;
            }

            return null;
        }

        public LogicalDeviceVM GetDummyDevice()
        {
            // First dummy among the master children, or null when there is none.
            return MasterDevicesVMWithDummy.FirstOrDefault(dev => dev.IsDummyDevice);
        }

        /// <summary>
        /// Returns true only when the element ended up attached; a dismissed dialog, a missing
        /// owner or master, or an element kind not handled below gives false.
        /// </summary>
        public bool AddLogicalElement(LogicalElementM childM, IEnumerable<VisualItemVM> visualChildrenVM)
        {
            // A null model trips the debug assertion and then falls through to return false.
            Debug.Assert(childM != null);
            if (childM != null)
            {
                IEnumerable<LogicalDeviceVM> allMasters = MasterDevicesVMWithDummy;

                //visual childs are in the DevicesLibrary.
                Dictionary<ICloneableObj, IObjectVM> dicVisChildren = new Dictionary<ICloneableObj, IObjectVM>();
                // Each visual model and every descendant model is mapped to its existing view
                // model, and the map is handed to the constructors below; Dictionary.Add throws if
                // the same model appears twice.
                foreach (VisualItemVM visChildVM in visualChildrenVM)
                {
                    dicVisChildren.Add((ICloneableObj)visChildVM.Model, visChildVM);
                    foreach (ObjectVM visChildChild in visChildVM.GetAllDescendantsAs<ObjectVM>())
                        dicVisChildren.Add((ICloneableObj)visChildChild.Model, visChildChild);
                }

                LogicalDeviceM logDeviceM = childM as LogicalDeviceM;

                //Master devices.
                if (logDeviceM != null && logDeviceM.DevType == LogicalDeviceTypeM.Master)
                {
                    // Master device drop: decide between replacing an existing master and adding a
                    // new one.
                    LogicalDeviceM masterDevM = (LogicalDeviceM)childM;
                    LogicalDeviceVM dropDevVM = null;

                    // During a device-group change the device being replaced comes from the
                    // command, not from the drop position.
                    if (Commands.ChangeDevGroupCommand.IsExecuting)
                    {
                        ChangeDevGroupCommand changeGroup = (ChangeDevGroupCommand)Commands.ChangeDevGroupCommand;
                        if (changeGroup.JustReplacingDevice != null)
                            dropDevVM = changeGroup.JustReplacingDevice;
                    }
                    else
                        dropDevVM = FindDeviceOnDropPosition(visualChildrenVM, LogicalDeviceTypeM.Master);

                    // Records whether a device really lay under the drop before the non-global
                    // rule below can overwrite dropDevVM; it only sets the default choice in the
                    // action dialog.
                    bool replaceDeviceByMouseDropped = dropDevVM != null;
                    
                    // Outside global network mode the first master child, dummy or real, becomes
                    // the replace target whenever one exists, whatever lay under the drop.
                    if (!RootDocument.IsGlobalNetworkMode)
                    {
                        LogicalDeviceVM dummy = allMasters.FirstOrDefault();
                        if (dummy != null)
                            dropDevVM = dummy;
                    }
                    
                    bool replaceDevice = false;
                    if (dropDevVM != null)
                    {
                        // No question is asked while a replace or device-group command runs, or
                        // when the target is a dummy device.
                        replaceDevice = Commands.ReplaceDeviceCommand.IsExecuting || dropDevVM.IsDummyDevice || Commands.ChangeDevGroupCommand.IsExecuting;
                        if (!replaceDevice)
                        {
                            //If just there is only one real master device and one device supports the network, offers enable the global network.
                            if (RealMasterDevicesVM.Count() == 1 && RealMasterDevicesVM.First().IsNetworkSupported("MasterToMaster") && masterDevM.IsNetworkSupported("MasterToMaster"))
                            {
                                // Choice 0 replaces the target; choice 1 asks the document to
                                // switch on global network mode.
                                string[] actionsStrings = {LocalizationMgr.GetString("IDS_Replace", true) + " " + dropDevVM.Name, LocalizationMgr.GetString("IDS_Enable_Global_Network", true)};
                                // Replace is preselected when the drop landed on a device,
                                // otherwise enabling the global network; a null result means the
                                // dialog was dismissed and nothing is added.
                                int? action = SafePlcApi.Current.SimpleDialogProvider.ShowSingleSelectionListBox("IDS_Select_The_Action", "IDS_Select_The_Action_You_Want_Perform", actionsStrings, replaceDeviceByMouseDropped ? 0 : 1);
                                if (!action.HasValue)
                                    return false;
                                // Choice 1 leaves replaceDevice false, so when the mode switch
                                // succeeds the element falls through to the add step below; a
                                // failed switch ends the drop with false.
                                if (action.GetValueOrDefault() == 0)
                                    replaceDevice = true;
                                else if (action.GetValueOrDefault() == 1 && !RootDocument.SetGlobalNetworkMode(true))
                                    return false;
                            }
                            else
                            {
                                // Otherwise a plain Yes/No confirmation is shown: Yes or OK
                                // replaces, Cancel aborts, and any other answer leaves
                                // replaceDevice false, so only a dummy, or a master in global
                                // mode, is then added.
                                string questionMessage = LocalizationMgr.GetString("IDS_Sure_About_Replace", true) + "\n\n" + dropDevVM.Name;
                                MessageBoxResult result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(questionMessage, "IDS_Replace", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                if(result == MessageBoxResult.Yes || result == MessageBoxResult.OK)
                                    replaceDevice = true;
                                else if (result == MessageBoxResult.Cancel)
                                    return false;
                            }
                        }
                    }
                    
                    // The replace path returns the result of its own attach.
                    if (replaceDevice)
                        return ReplaceMasterDevice(masterDevM, dicVisChildren, dropDevVM);

                    // Without replacement a master is added only in global network mode or when it
                    // is a dummy; any other master drop falls out of the branch and the method
                    // returns false.
                    if (RootDocument.IsGlobalNetworkMode || masterDevM.IsDummyDevice)
                        return AddMasterDevice(masterDevM, dicVisChildren);
                }
                    //Slave devices.
                else if (logDeviceM != null && logDeviceM.DevType == LogicalDeviceTypeM.Slave)
                {
                    // Slaves need at least one master in the tree; with none the drop adds nothing
                    // and returns false.
                    if (allMasters.Any())
                    {
                        LogicalDeviceVM rootDev = null;
                        LogicalDeviceVM dropDevVM = null;

                        // In a device-group change the slave goes under the master that roots the
                        // device being replaced.
                        if (Commands.ChangeDevGroupCommand.IsExecuting)
                        {
                            ChangeDevGroupCommand changeGroup = (ChangeDevGroupCommand) Commands.ChangeDevGroupCommand;
                            if (changeGroup.JustReplacingDevice != null)
                            {
                                dropDevVM = changeGroup.JustReplacingDevice;
                                rootDev = dropDevVM.RootAsMasterDevice;
                            }
                        }
                        else
                        {
                            // Otherwise the parent master is the root master of the active sheet's
                            // owner, and the replace target is whatever slave lies under the drop.
                            ISheetOwnerVM owner = RootDocument.ActiveSchemeVM.ActiveSheetVM.Owner;
                            if (owner != null)
                                rootDev = owner.RootAsMasterDevice;
                            dropDevVM = FindDeviceOnDropPosition(visualChildrenVM, LogicalDeviceTypeM.Slave);
                        }

                        bool replaceDevice = false;
                        if (dropDevVM != null)
                        {
                            // No question is asked while a replace or device-group command runs.
                            replaceDevice = Commands.ReplaceDeviceCommand.IsExecuting || Commands.ChangeDevGroupCommand.IsExecuting;
                            if (!replaceDevice)
                            {
                                string questionMessage = LocalizationMgr.GetString("IDS_Sure_About_Replace", true) + "\n\n" + dropDevVM.Name;
                                // Yes replaces, Cancel aborts the drop, and No goes on to add the
                                // slave as an extra child of the master.
                                MessageBoxResult result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(questionMessage, "IDS_Replace", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                                if(result == MessageBoxResult.Yes)
                                    replaceDevice = true;
                                else if (result == MessageBoxResult.Cancel)
                                    return false;
                            }
                        }
                        LogicalDeviceM slaveDevM = childM as LogicalDeviceM;
                        if (replaceDevice)
                            return ReplaceSlaveDevice(rootDev, slaveDevM, dicVisChildren, dropDevVM);

                        // With no owning master there is nowhere to attach a new slave.
                        if (rootDev == null)
                            return false;
                        // A fresh slave view model is built from the model and attached to the
                        // master found above; the attach result is the return value.
                        LogicalDeviceVM deviceVM = new LogicalDeviceVM(RootDocument, slaveDevM, dicVisChildren, false);
                        if (!rootDev.AttachChild(deviceVM, true))
                            return false;
                        return true;
                    }
                }
                    //Complex devices.
                else if (logDeviceM != null && logDeviceM.DevType == LogicalDeviceTypeM.Complex)
                {
                    // Complex devices also need a master in the tree and an owner of the active
                    // sheet, whose root master becomes the parent.
                    if (allMasters.Any())
                    {
                        ISheetOwnerVM owner = RootDocument.ActiveSchemeVM.ActiveSheetVM.Owner;
                        if (owner != null)
                        {
                            LogicalDeviceVM rootDev = owner.RootAsMasterDevice;
                            LogicalDeviceM complexDevM = childM as LogicalDeviceM;

                            LogicalDeviceVM dropDevVM = FindDeviceOnDropPosition(visualChildrenVM, LogicalDeviceTypeM.Complex);
                            bool replaceDevice = false;
                            // A complex model that carries a ComplexProfileCache is never offered
                            // as a replacement, even when dropped onto a complex device; it is
                            // added instead.
                            if (dropDevVM != null && complexDevM.ComplexProfileCache == null)
                            {
                                // Only the replace command skips the question here; a device-group
                                // change still asks.
                                replaceDevice = Commands.ReplaceDeviceCommand.IsExecuting;
                                if (!replaceDevice)
                                {
                                    string questionMessage = LocalizationMgr.GetString("IDS_Sure_About_Replace", true) + "\n\n" + dropDevVM.Name;
                                    MessageBoxResult result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(questionMessage, "IDS_Replace", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                                    if (result == MessageBoxResult.Yes)
                                        replaceDevice = true;
                                    else if (result == MessageBoxResult.Cancel)
                                        return false;
                                }
                            }
                            if (replaceDevice)
                                return ReplaceComplexDevice(rootDev, complexDevM, dicVisChildren, dropDevVM);

                            // Reached on No, or when no replacement applies: the complex device is
                            // attached as a new child of the master.
                            LogicalDeviceVM deviceVM = new LogicalDeviceVM(RootDocument, complexDevM, dicVisChildren, true);
                            if (!rootDev.AttachChild(deviceVM, true))
                                return false;
                            return true;
                        }
                    }
                }
                    //Logical items.
                else if (childM is LogicalItemM)
                {
                    // Logical items need an active scheme and an owner to hold them.
                    SchemeVM schemeVM = RootDocument.ActiveSchemeVM;
                    if (schemeVM == null)
                        return false;

                    //The owner for the char.
                    IObjectVM owner = null;
                    // The active sheet's owner is preferred; on a global network scheme with no
                    // sheet owner the document's active master device is used.
                    if (schemeVM.ActiveSheetVM != null)
                        owner = RootDocument.ActiveSchemeVM.ActiveSheetVM.Owner;

                    if (owner == null && schemeVM.SchemeType == SchemeTypeM.GlobalNetwork)
                        owner = RootDocument.ActiveMasterDevice;

                    if (owner == null)
                        return false;

                    // The item view model is created with the visual map built above, and element
                    // items refresh their properties before any attach.
                    ObjectVM itemVM = CreateInstance(childM, modelToViewModelMap: dicVisChildren);
                    if (itemVM is ElementObjectVM)
                        ((ElementObjectVM) itemVM).UpdateProperties(true);

                    LogicalTerminalOutVM terminalOut = itemVM as LogicalTerminalOutVM;
                    // The terminal shortcuts apply only when exactly one object is selected.
                    if (terminalOut != null && RootDocument.SelectionSet.Count == 1)
                    {
                        //If a terminal out is dropped over terminal in of the same type, add the off as child of in.
                        LogicalTerminalInVM singleSelectedTerminalIn = RootDocument.SelectionSet.First() as LogicalTerminalInVM;
                        // The new output goes under the selected input terminal only when the
                        // types match and the input accepts one more child; otherwise the next
                        // rule is tried.
                        if (singleSelectedTerminalIn != null && singleSelectedTerminalIn.Type == terminalOut.Type && singleSelectedTerminalIn.CanAttachNextChild())
                            return singleSelectedTerminalIn.AttachChild(terminalOut, true);

                        //If a terminal out is dropped over terminal out of the same type, add the off as child of the terminal in of the single selected terminal out.
                        LogicalTerminalOutVM singleSelectedTerminalOut = RootDocument.SelectionSet.First() as LogicalTerminalOutVM;
                        if (singleSelectedTerminalOut != null && singleSelectedTerminalOut.Type == terminalOut.Type)
                        {
                            // A selected output of the same type redirects the new output to that
                            // output's parent, if that parent is an input terminal with room;
                            // failing that, normal attachment to the owner follows.
                            LogicalTerminalInVM terminalInParent = singleSelectedTerminalOut.ParentVM as LogicalTerminalInVM;
                            if (terminalInParent != null && terminalInParent.CanAttachNextChild())
                                return terminalInParent.AttachChild(terminalOut, true);
                        }
                    }

                    // Resource counts are refreshed after the attach whatever it returned; the
                    // caller gets the attach result.
                    bool add = owner.AttachChild(itemVM, true);
                    if (itemVM is LogicalElementVM)
                        ((LogicalElementVM)itemVM).UpdateAllResourcesCountsByDynamicProperties();

                    return add;
                }
                    //Logical title.
                else if (childM is LogicalTitleM)
                {
                    // Titles go under the document itself, not under this tree.
                    ObjectVM titleVM = CreateInstance(childM, modelToViewModelMap: dicVisChildren);
                    return RootDocument.AttachChild(titleVM, true);
                }
            }

            return false;
        }

        public void AddDummyMasterDevice()
        {
            // Does nothing unless the library has the dummy device entry.
            if (!SafePlcApi.Current.LibraryProvider.ContainsLibraryObjectId("ID_Dev_Dummy"))
                return;
            // The dummy is created through the visual element factory at a fixed point on the
            // network scheme; the result is not taken from this call but looked up among the
            // master children afterwards.
            VisualElementVM.CreateItemViewModel("ID_Dev_Dummy", new Point(60, 60), SchemeTypeM.Network, RootDocument);
            LogicalDeviceVM dummyDev = MasterDevicesVMWithDummy.FirstOrDefault(dev => dev.IsDummyDevice);
            if (dummyDev != null)
            {
                // A found dummy gets its properties refreshed and becomes the document's active
                // device.
                dummyDev.UpdateProperties(true);
                DocumentVM doc = RootDocument;
                if (doc != null)
                    doc.SetActiveDevices(dummyDev);
            }
        }

        public override void BringToView()
        {
            DocumentVM doc = RootDocument;
            // Acts only in global network mode, and only when the global network scheme exists and
            // is visible.
            if (doc.IsGlobalNetworkMode)
            {
                SchemeVM schemeVM = doc.GetSchemeChildByType(SchemeTypeM.GlobalNetwork);
                if (schemeVM != null && schemeVM.IsVisible)
                    schemeVM.BringToView();
            }
        }

        public void OnGlobalNetworkModeChanged()
        {
            // Names depend on IsGlobalNetworkMode through DefaultNameIDS, so every name property
            // is raised again.
            RaiseAllNamesProperties();
        }

        #endregion

        #endregion

        #region Protected.

        protected override void OnChildrenChanged()
        {
            base.OnChildrenChanged();

            // Scheme visibility and the device lists all rest on the current children, so each is
            // refreshed after the base handling.
            RefreshNetworkSchemeVisibility();
            RefreshFastChannelSchemeVisibility();

            // The device lists are lazy queries with no backing field, so their change
            // notifications are raised here by name.
            RaisePropertyChanged("RealMasterDevicesVM");
            RaisePropertyChanged("DummyXorMasterDevicesVM");
            RaisePropertyChanged("MasterDevicesVMWithDummy");
            RaisePropertyChanged("ObjectsWithResourceChecker");
        }

        protected override void OnChildDetached(ObjectVM deletedChild)
        {
            // Cleanup after a child leaves the tree: release its resources, keep a master present,
            // and leave global mode when only one real master remains.
            base.OnChildDetached(deletedChild);

            LogicalElementVM deletedLogChild = deletedChild as LogicalElementVM;
            if (deletedLogChild != null)
            {
                //Disconnect its resource users.
                List<string> changedResNames = new List<string>();
                // Both calls pass false and gather the affected resource names into one list; a
                // single OnChanged then reports both change kinds with that list.
                ResourceChecker.DisconnectUser(deletedLogChild.Model, false, changedResNames);
                ResourceChecker.DeleteResourcesFor(deletedLogChild.Model, false, changedResNames);
                ResourceChecker.OnChanged(new[] {ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser, ResourceCheckerM.ResourceCheckerChangeType.RemovedResources}, changedResNames);
            }

            DocumentVM doc = RootDocument;
            Debug.Assert(doc != null);
            // Outside global network mode the tree is not left without a master, so a dummy is
            // added when the last master goes.
            if(doc != null && !doc.IsGlobalNetworkMode && !MasterDevicesVMWithDummy.Any())
                AddDummyMasterDevice();

            // When the dummy is the only master and owns no sheet, it is given one sheet in each
            // scheme.
            if (MasterDevicesVMWithDummy.Count() == 1 && MasterDevicesVMWithDummy.First().IsDummyDevice)
            {
                LogicalDeviceVM dumDev = MasterDevicesVMWithDummy.First();
                if (!dumDev.GetAllMySheets().Any())
                    dumDev.AddOneSheetToEachScheme(RootDocument);
            }

            //Fix the global network mode.
            if (doc != null && doc.IsGlobalNetworkMode && RealMasterDevicesVM.Count() == 1)
                doc.SetGlobalNetworkMode(false, RealMasterDevicesVM.First());
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Nothing below runs while undo or redo is replaying changes.
            if (UndoRoot.Current.IsUndoingOrRedoing)
                return;

            //When the devgroup is selected, no master device can be selected.
            if (propertyName == "IsSelected" && IsSelected)
            {
                // Selecting the tree itself clears the document's active devices.
                DocumentVM doc = RootDocument;
                if (doc != null)
                    doc.SetActiveDevices(null);
            }
        }

        protected override void OnChildrenMoved(IEnumerable<ObjectVM> newItems)
        {
            base.OnChildrenMoved(newItems);
            DocumentVM doc = RootDocument;
            // Moving children changes their order, and the document's SMMC addresses are
            // recomputed after every such move.
            if (doc != null)
                doc.UpdateSMMCAddresses();
        }

        #endregion

        #region Private.

        private bool AddMasterDevice(LogicalDeviceM childM, Dictionary<ICloneableObj, IObjectVM> dicVisChildren)
        {
            // Adds a master beside the existing ones; when a dummy is the only master its sheets
            // are handed to the new device.
            if (childM == null)
                return false;

            LogicalDeviceVM dummyDev = null;
            // dummyDev is set only when the dummy is the sole master; with any real master present
            // it stays null.
            if (MasterDevicesVMWithDummy.Count() == 1 && MasterDevicesVMWithDummy.First().IsDummyDevice)
                dummyDev = MasterDevicesVMWithDummy.First();

            // The last constructor argument is true only when no sole dummy is taken over and the
            // model is not a dummy added while real masters exist. Example: the first real master
            // after a dummy gives false; a second real master gives true.
            bool hasAnotherMasterDev = childM.IsDummyDevice && RealMasterDevicesVM.Any();
            LogicalDeviceVM deviceVM = new LogicalDeviceVM(RootDocument, childM, dicVisChildren, dummyDev == null && !hasAnotherMasterDev);
            if (dummyDev != null)
            {
                //Without any device sheet, to give to the new device.
                foreach (SchemeVM schemeVM in RootDocument.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
                    foreach (SheetVM sheetVM in schemeVM.ChildrenVMReadOnly.OfType<SheetVM>())
                        if(sheetVM.Owner == dummyDev)
                            sheetVM.Owner = deviceVM;
            }

            // A dummy is inserted at index 0; any other master is appended.
            if (deviceVM.IsDummyDevice)
            {
                if (!AttachChild(deviceVM, true, 0))
                    return false;
            }
            else
            {
                if (!AttachChild(deviceVM, true))
                    return false;
            }
            return true;
        }

        private bool ReplaceMasterDevice(LogicalDeviceM newMasterDeviceM, Dictionary<ICloneableObj, IObjectVM> dicVisChildren, LogicalDeviceVM oldMasterDeviceVM)
        {
            // The wait cursor covers the whole replace and is cleared at the end whether or not
            // the attach succeeds.
            Mouse.OverrideCursor = Cursors.Wait;

            // Connection and resource maps are read from the old master before anything changes,
            // since the steps below move its children and delete it.
            Dictionary<string, LogicalConnectorVM> connectionMap = GetConnectionMap(oldMasterDeviceVM);
            List<Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>> resourcesMap = GetResourcesMap(oldMasterDeviceVM);

            LogicalDeviceVM newMasterDeviceVM = new LogicalDeviceVM(RootDocument, newMasterDeviceM, dicVisChildren, false);

            //Without any device sheet, to give to the new device.
            foreach (SchemeVM schemeVM in RootDocument.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
                foreach (SheetVM sheetVM in schemeVM.ChildrenVMReadOnly.OfType<SheetVM>())
                    if (sheetVM.Owner == oldMasterDeviceVM)
                        sheetVM.Owner = newMasterDeviceVM;

            // Inserted at the old master's index so the order of masters is kept; every later step
            // runs only when this attach succeeds.
            bool attached = AttachChild(newMasterDeviceVM, true, ChildrenVM.IndexOf(oldMasterDeviceVM), true);
            if (attached)
            {
                CopyProperties(newMasterDeviceVM, oldMasterDeviceVM);
                newMasterDeviceVM.UpdateProperties();

                // Networks are reconciled before children are captured, so old networks that
                // survive move over without the new device keeping one of the same kind.
                HandleNetworks(newMasterDeviceVM, oldMasterDeviceVM);

                // The new device's free connectors are updated for the resource checker before any
                // children are moved in.
                newMasterDeviceVM.UpdateFreeConnectorsForResourceChecker();
                IList<LogicalConnectorVM> connectedSlavesPeripherals;
                // Moves slaves and items the new master accepts and collects the peer connectors
                // of slaves it could not take, for auto-connection later.
                CaptureDeviceChildren(newMasterDeviceVM, oldMasterDeviceVM, out connectedSlavesPeripherals);

                DocumentVM doc = RootDocument;
                if(doc.ActiveMasterDevice == oldMasterDeviceVM)
                    doc.SetActiveDevices(newMasterDeviceVM);

                // The old master is deleted before connectors are matched; SetPreferredConnectors
                // only accepts a same-id peer whose LinkedConnectorVM is null.
                oldMasterDeviceVM.DoDelete();

                SetPreferredConnectors(connectionMap, newMasterDeviceVM, newMasterDeviceVM, connectedSlavesPeripherals);
                // Users recorded against the old master's slots are reconnected through the new
                // master's checkers, then each direct logical element refreshes its state.
                ResolveResources(newMasterDeviceVM, resourcesMap, newMasterDeviceVM, oldMasterDeviceVM);

                foreach (LogicalElementVM logElemVM in newMasterDeviceVM.ChildrenVMReadOnly.OfType<LogicalElementVM>())
                    logElemVM.RefreshState(true);
            }

            Mouse.OverrideCursor = null;
            return attached;
        }

        private bool ReplaceComplexDevice(LogicalDeviceVM masterDev, LogicalDeviceM newComplexDeviceM, Dictionary<ICloneableObj, IObjectVM> dicVisChildren, LogicalDeviceVM oldComplexDeviceVM)
        {
            // Same sequence as ReplaceMasterDevice for a complex device under masterDev, without
            // network reconciliation; a null master ends it at once with false.
            if (masterDev == null)
                return false;

            Mouse.OverrideCursor = Cursors.Wait;
            
            Dictionary<string, LogicalConnectorVM> connectionMap = GetConnectionMap(oldComplexDeviceVM);
            List<Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>> resourcesMap = GetResourcesMap(oldComplexDeviceVM);

            // The old complex device is disconnected as a user of the master's checker before the
            // new one is attached beside it.
            masterDev.ResourceChecker.DisconnectUser(oldComplexDeviceVM.Model,true);

            LogicalDeviceVM newComplexDeviceVM = new LogicalDeviceVM(RootDocument, newComplexDeviceM, dicVisChildren, false);

            //Without any device sheet, to give to the new device.
            foreach (SchemeVM schemeVM in RootDocument.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
                foreach (SheetVM sheetVM in schemeVM.ChildrenVMReadOnly.OfType<SheetVM>())
                    if (sheetVM.Owner == oldComplexDeviceVM)
                        sheetVM.Owner = newComplexDeviceVM;

            // Inserted under the master at the old device's index so the child order is kept.
            bool attached = masterDev.AttachChild(newComplexDeviceVM, true, masterDev.ChildrenVM.IndexOf(oldComplexDeviceVM), true);
            if (attached)
            {
                CopyProperties(newComplexDeviceVM, oldComplexDeviceVM);
                newComplexDeviceVM.UpdateProperties();

                newComplexDeviceVM.UpdateFreeConnectorsForResourceChecker();
                IList<LogicalConnectorVM> connectedSlavesPeripherals;
                CaptureDeviceChildren(newComplexDeviceVM, oldComplexDeviceVM, out connectedSlavesPeripherals);

                DocumentVM doc = RootDocument;
                // The active complex device is switched only if it was the one being replaced.
                if(doc != null && doc.ActiveComplexDevice == oldComplexDeviceVM)
                    doc.SetActiveDevices(newComplexDeviceVM);

                oldComplexDeviceVM.DoDelete();

                SetPreferredConnectors(connectionMap, newComplexDeviceVM, newComplexDeviceVM, connectedSlavesPeripherals);
                ResolveResources(newComplexDeviceVM, resourcesMap, newComplexDeviceVM, oldComplexDeviceVM);

                foreach (LogicalElementVM logElemVM in newComplexDeviceVM.ChildrenVMReadOnly.OfType<LogicalElementVM>())
                    logElemVM.RefreshState(true);
            }

            Mouse.OverrideCursor = null;
            return attached;
        }

        private bool ReplaceSlaveDevice(LogicalDeviceVM masterDev, LogicalDeviceM newSlaveDeviceM, Dictionary<ICloneableObj, IObjectVM> dicVisChildren, LogicalDeviceVM oldSlaveDeviceVM)
        {
            // Replaces a slave under masterDev; a null master ends it at once with false.
            if (masterDev == null)
                return false;

            Mouse.OverrideCursor = Cursors.Wait;

            Dictionary<string, LogicalConnectorVM> connectionMap = GetConnectionMap(oldSlaveDeviceVM);
            // The resource map is read from the master's local checker and this tree's global
            // checker, keeping only slots owned by the old slave.
            List<Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>> resourcesMap = GetResourcesMap(masterDev, oldSlaveDeviceVM.Model);

            // No sheets are handed over and no children are captured on this path; only the slave
            // itself is swapped.
            LogicalDeviceVM newSlaveDeviceVM = new LogicalDeviceVM(RootDocument, newSlaveDeviceM, dicVisChildren, false);

            bool attached = masterDev.AttachChild(newSlaveDeviceVM, true, masterDev.ChildrenVM.IndexOf(oldSlaveDeviceVM), true);
            if (attached)
            {
                CopyProperties(newSlaveDeviceVM, oldSlaveDeviceVM);
                newSlaveDeviceVM.UpdateProperties();

                // IsReplacing is true only for the duration of the old slave's DoDelete and is
                // cleared straight after.
                oldSlaveDeviceVM.IsReplacing = true;
                oldSlaveDeviceVM.DoDelete();
                oldSlaveDeviceVM.IsReplacing = false;

                // Peers are matched first against the new slave's same-id connectors, then against
                // free connectors on the master; no captured connectors are passed for
                // auto-connection.
                SetPreferredConnectors(connectionMap, newSlaveDeviceVM, masterDev, null);

                //Ensure to delete all free connectors of slaveVM that doesn't connect any peripheral.
                foreach (KeyValuePair<string, LogicalConnectorVM> keyAndConVM in connectionMap)
                {
                    // connectionMap now holds only peers that found no new partner, because
                    // SetPreferredConnectors removes every entry it matched.
                    LogicalConnectorVM logConVM = keyAndConVM.Value;
                    if(logConVM.LinkedConnectorVM == null)
                    {
                        LogicalItemVM logItemVM = logConVM.ParentVM as LogicalItemVM;
                        // A peer that is still unlinked is deleted together with its item, unless
                        // the master can hold that item type directly.
                        if(logItemVM != null && !masterDev.CanAttachChildTyType(logItemVM))
                            logItemVM.DoDelete();
                    }
                }

                // The new slave's property grid is refreshed once its connections and neighbours
                // have settled.
                newSlaveDeviceVM.UpdateMyPropertyGrid();

                // Resolution runs against masterDev, whose checkers hold the slots; entries owned
                // by the old slave's model are redirected to the new slave's model.
                ResolveResources(masterDev, resourcesMap, newSlaveDeviceVM, oldSlaveDeviceVM);

                // State is refreshed on every logical element of the master, not only on the new
                // slave.
                foreach (LogicalElementVM logElemVM in masterDev.ChildrenVMReadOnly.OfType<LogicalElementVM>())
                    logElemVM.RefreshState(true);
            }

            Mouse.OverrideCursor = null;
            return attached;
        }

        private LogicalDeviceVM FindDeviceOnDropPosition(IEnumerable<VisualItemVM> visualChildrenVM, LogicalDeviceTypeM deviceType)
        {
            // No document or active scheme means no drop target.
            if(RootDocument == null || RootDocument.ActiveSchemeVM == null)
                return null;

            SheetVM activeSheet = RootDocument.ActiveSchemeVM.ActiveSheetVM;

            // The drop point is the absolute top-left corner of the first visual whose drop target
            // matches the active scheme's type.
            VisualItemVM child = visualChildrenVM.FirstOrDefault(vis => vis.ModelAsVisualItem.DropTarget == RootDocument.ActiveSchemeVM.SchemeType);
            if (child != null && activeSheet != null)
            {
                Point pos = new Point(child.AbsLeft, child.AbsTop);

                // The first visual item on the active sheet whose logical element is a device of
                // the wanted type and whose bounding box contains the point wins. Example: a drop
                // at (100, 40) matches a device box spanning 80 to 200 across and 20 to 90 down.
                VisualItemVM foundDevice = activeSheet.ChildrenVMReadOnly.OfType<VisualItemVM>().FirstOrDefault(obj => obj.LogicalElementVM is LogicalDeviceVM && ((LogicalDeviceVM)obj.LogicalElementVM).DevType == deviceType && obj.BoundingBox.Contains(pos));
                if (foundDevice != null)
                    return (LogicalDeviceVM)foundDevice.LogicalElementVM;
            }
            return null;
        }

        public void RefreshNetworkSchemeVisibility()
        {
            // Nothing happens without a document or a network scheme.
            if(RootDocument == null)
                return;

            SchemeVM schemeVM = RootDocument.GetSchemeChildByType(SchemeTypeM.Network);
            if(schemeVM != null)
                schemeVM.OnNetworkModeChanged();
        }

        public void RefreshFastChannelSchemeVisibility()
        {
            if(RootDocument == null)
                return;

            // Besides the mode refresh, every visual item on every fast channel sheet has its
            // logical element's state refreshed.
            SchemeVM schemeVM = RootDocument.GetSchemeChildByType(SchemeTypeM.FastChannel);
            if (schemeVM != null)
            {
                schemeVM.OnNetworkModeChanged();
                foreach (ObjectVM visSheetVM in schemeVM.ChildrenVM)
                    foreach (VisualItemVM visItemVM in visSheetVM.ChildrenVM.OfType<VisualItemVM>())
                        visItemVM.LogicalElementVM.RefreshState(true);
            }
        }

        /// <summary>
        /// Maps the LibraryId of each linked connector to the connector it is linked to; unlinked
        /// connectors are left out, on duplicate ids the first one wins, and a null device gives
        /// null.
        /// </summary>
        private static Dictionary<string, LogicalConnectorVM> GetConnectionMap(LogicalDeviceVM device)
        {
            if (device == null)
                return null;

            //Save a map of <ConName, LinkedConVM> to report connections when device is replaced.
            Dictionary<string, LogicalConnectorVM> connectionMap = new Dictionary<string, LogicalConnectorVM>(device.LogicalConnectorsVM.Count());
            // The capacity is the full connector count, an upper bound on the entries.
            foreach (LogicalConnectorVM conVM in device.LogicalConnectorsVM.Where(con => con.LinkedConnectorVM != null))
            {
                if (!connectionMap.ContainsKey(conVM.LibraryId))
                    connectionMap.Add(conVM.LibraryId, conVM.LinkedConnectorVM);
            }
            return connectionMap;
        }

        /// <summary>
        /// Lists each occupied slot of the device's local checker, then of this tree's global
        /// checker, as tuples of resource name, global flag, owner, users, position among the
        /// owner's slots and multi-user flag; a given ownerFilter keeps only slots of that owner.
        /// </summary>
        private List<Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>> GetResourcesMap(LogicalDeviceVM device, ObjectM ownerFilter = null)
        {
            if (device == null)
                return null;

            List<Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>> resourcesMap = new List<Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>>();
            //For local resources.
            foreach (ResourceCheckerM.Resource res in device.ResourceChecker.Resources)
            {
                foreach (ResourceCheckerM.ResourceSlot slot in res.OwnerUserSlots)
                {
                    if (slot.HasAnyUser())
                    {
                        if (ownerFilter == null || slot.Owner == ownerFilter)
                        {
                            // Position counts only slots of the same owner, so it can be looked up
                            // again in another checker. Example: an owner holding slots at
                            // resource indexes 1, 3 and 6 gives the slot at 6 position 2.
                            int slotPosition = res.OwnerUserSlots.Where(s => s.Owner == slot.Owner).ToList().IndexOf(slot);
                            resourcesMap.Add(new Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>(res.Name, false, slot.Owner, slot.GetAllUsers(), slotPosition, res.IsMultiUser)); 
                        }
                    }
                }
            }

            // The global part is skipped when this tree has no checker.
            if (ResourceChecker != null)
            {
                //For global resources.
                foreach (ResourceCheckerM.Resource res in ResourceChecker.Resources)
                {
                    foreach (ResourceCheckerM.ResourceSlot slot in res.OwnerUserSlots)
                    {
                        if (slot.HasAnyUser())
                        {
                            if (ownerFilter == null || slot.Owner == ownerFilter)
                            {
                                int slotPosition = res.OwnerUserSlots.Where(s => s.Owner == slot.Owner).ToList().IndexOf(slot);
                                resourcesMap.Add(new Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>(res.Name, true, slot.Owner, slot.GetAllUsers(), slotPosition, res.IsMultiUser));

                            }
                        }
                    }
                }
            }

            return resourcesMap;
        }

        /// <summary>
        /// Moves the old device's children, connectors excepted, to the new device; the out list is
        /// always created, and stays empty when either device is null.
        /// </summary>
        private static void CaptureDeviceChildren(LogicalDeviceVM newDevice, LogicalDeviceVM oldDevice, out IList<LogicalConnectorVM> connectedPeripheralsConnectorsOnNotCapturedSlaves)
        {
            connectedPeripheralsConnectorsOnNotCapturedSlaves = new List<LogicalConnectorVM>();

            if (newDevice == null || oldDevice == null)
                return;

            //Get all children except logical connectors.
            IEnumerable<ObjectVM> children = oldDevice.ChildrenVMReadOnly.Where(child => !(child is LogicalConnectorVM));

            //Sort items by resource dependencies.
            List<ObjectVM> sortedChildren = LogicalElementVM.SortObjectsByResourceDependencies(newDevice, children).ToList(); 

            //First, slaves.
            foreach (LogicalDeviceVM slaveChild in sortedChildren.OfType<LogicalDeviceVM>().ToArray())
            {
                // A slave the new device cannot take stays under the old one; it is removed from
                // the work list either way, so the item pass below never sees it.
                if (newDevice.CanAttachChild(slaveChild))
                {
                    oldDevice.DetachChild(slaveChild);
                    newDevice.AttachChild(slaveChild, false);
                }
                sortedChildren.Remove(slaveChild);
            }

            //Save the connectors on peripherals of old slaves.
            foreach (LogicalDeviceVM slave in oldDevice.SlaveChildren)
                foreach (LogicalConnectorVM conVM in slave.LogicalConnectorsVM.Where(con => con.LinkedConnectorVM != null))
                    connectedPeripheralsConnectorsOnNotCapturedSlaves.Add(conVM.LinkedConnectorVM);

            //Then, logical items.
            foreach (ObjectVM childVM in sortedChildren.ToArray())
            {
                // Items follow the same rule: only those the new device accepts move over, in the
                // dependency order, and each moved item is told it was captured.
                if (newDevice.CanAttachChild(childVM))
                {
                    //Networkit expenders aren't detached when the devgroup belongs to, it stay as they are after devgroup replacing.
                    if (!(childVM is NetworkVM && !oldDevice.NetworkChildren.Contains(childVM)))
                        oldDevice.DetachChild(childVM);

                    newDevice.AttachChild(childVM, false);
                    childVM.OnCapturedByNewDevice();
                }
                sortedChildren.Remove(childVM);
            }
        }

        /// <summary>
        /// Sets PreferredConnectorToAutoConnect on connectors of forDevice or masterDevice and
        /// links nothing itself; every entry it matches is removed from connectionMap, which the
        /// caller may read afterwards.
        /// </summary>
        private static void SetPreferredConnectors(Dictionary<string, LogicalConnectorVM> connectionMap, LogicalDeviceVM forDevice, LogicalDeviceVM masterDevice, IEnumerable<LogicalConnectorVM> connectorsToAutoConnect)
        {
            //Remove elements that aren't in the circuit.
            foreach (KeyValuePair<string, LogicalConnectorVM> keyAndConVM in connectionMap.ToArray())
                if (keyAndConVM.Value.ParentVM == null)
                    connectionMap.Remove(keyAndConVM.Key);

            //First restore the connections of the connectors with the same id.
            foreach (LogicalConnectorVM conVM in forDevice.LogicalConnectorsVM)
            {
                LogicalConnectorVM linkedConVM;
                connectionMap.TryGetValue(conVM.LibraryId, out linkedConVM);
                // A same-id match needs the peer to be unlinked and compatible with the new
                // connector.
                if (linkedConVM != null && linkedConVM.LinkedConnectorVM == null && linkedConVM.CanConnectWith(conVM, false))
                {
                    conVM.PreferredConnectorToAutoConnect = linkedConVM;
                    connectionMap.Remove(conVM.LibraryId);
                }
            }

            //Then try to find connection between any slave connectors and the master.
            foreach (KeyValuePair<string, LogicalConnectorVM> keyAndConVM in connectionMap.ToArray())
            {
                LogicalConnectorVM sourceConVM = keyAndConVM.Value;

                // Each remaining peer takes the first free master connector that no other peer has
                // claimed in this call, so no master connector is given two preferred peers.
                IEnumerable<LogicalConnectorVM> availableCons = masterDevice.GetFreeDeviceConnectors(sourceConVM).Where(devCon => devCon.PreferredConnectorToAutoConnect == null);
                if (availableCons.Any())
                {
                    availableCons.First().PreferredConnectorToAutoConnect = sourceConVM;
                    connectionMap.Remove(keyAndConVM.Key);
                }
            }

            //For elements that should be auto connect together.
            if (connectorsToAutoConnect != null)
            {
                //Then try to find connection between any slave connectors and the master.
                foreach (LogicalConnectorVM sourceConVM in connectorsToAutoConnect)
                {
                    // Captured peer connectors that have since been detached are skipped.
                    if (sourceConVM.ParentVM != null)
                    {
                        IEnumerable<LogicalConnectorVM> availableCons = masterDevice.GetFreeDeviceConnectors(sourceConVM).Where(devCon => devCon.PreferredConnectorToAutoConnect == null);
                        if (availableCons.Any())
                            availableCons.First().PreferredConnectorToAutoConnect = sourceConVM;
                    }
                }
            }
        }

        /// <summary>
        /// Reconnects users from the resource map to the same-position slot in the new checkers;
        /// users that cannot keep such a slot become orphans placed in any free slot, and users of
        /// a resource that no longer exists are deleted.
        /// </summary>
        private void ResolveResources(LogicalDeviceVM masterDevice, IEnumerable<Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>> resourcesMap, LogicalDeviceVM newDevice, LogicalDeviceVM oldDevice)
        {
            if (masterDevice == null)
                return;

            //Connect old users on any enabled and avaiable requirement.
            ResourceCheckerM localResourceChecker = masterDevice.ResourceChecker;
            ResourceCheckerM globalResourceChecker = ResourceChecker;
            // purgeZombieElements gathers users whose resource is gone; orphanElements gathers
            // users whose recorded slot position is absent or taken.
            List<ObjectM> purgeZombieElements = new List<ObjectM>();
            List<Tuple<string, ResourceCheckerM, ObjectM>> orphanElements = new List<Tuple<string, ResourceCheckerM, ObjectM>>();
            List<string> connectChangedLocRes = new List<string>();
            List<string> connectChangedGloRes = new List<string>();
            foreach (Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool> resMapItem in resourcesMap.ToArray())
            {
                string resName = resMapItem.Item1;
                bool isGlobalResource = resMapItem.Item2;
                ObjectM ownerM = resMapItem.Item3;
                IEnumerable<ObjectM> usersM = resMapItem.Item4;
                int slotPosition = resMapItem.Item5;

                // Slots the old device owned are looked up under the new device's model; every
                // other owner is kept.
                ObjectM ownerFinalM = ownerM == oldDevice.Model ? newDevice.Model : ownerM;

                // Item2 chooses the checker: global entries use this tree's checker, local ones
                // masterDevice's.
                ResourceCheckerM resChecker = isGlobalResource ? globalResourceChecker : localResourceChecker;

                if (resChecker.ContainsResource(resName))
                {
                    ResourceCheckerM.Resource res = resChecker.GetResource(resName);
                    List<ResourceCheckerM.ResourceSlot> slotsFromMasterDevice = res.OwnerUserSlots.Where(s => s.Owner == ownerFinalM).ToList();
                    // The same position among the owner's slots is reused when it exists. Example:
                    // position 1 with owner slots at resource indexes 0 and 4 connects the users
                    // at index 4.
                    if (slotPosition < slotsFromMasterDevice.Count && slotPosition >= 0)
                    {
                        ResourceCheckerM.ResourceSlot sameTypeSlot = slotsFromMasterDevice[slotPosition];
                        int slotIndexInRes = res.OwnerUserSlots.IndexOf(sameTypeSlot);
                        // Users whose parent model is null are no longer in the tree and are
                        // skipped on every path.
                        foreach (ObjectM user in usersM.Where(u => u.ParentM != null))
                        {
                            // Users already in the slot are left alone; a slot that cannot take a
                            // user sends that user to the orphans.
                            if (!sameTypeSlot.HasUser(user))
                            {
                                if (sameTypeSlot.IsSlotFree(user))
                                {
                                    res.ConnectUser(user, slotIndexInRes);
                                    if (resChecker == localResourceChecker)
                                        connectChangedLocRes.Add(resName);
                                    else
                                        connectChangedGloRes.Add(resName);
                                }
                                else
                                    orphanElements.Add(new Tuple<string, ResourceCheckerM, ObjectM>(resName, resChecker, user));
                            }
                        }
                    }
                    else
                    {
                        // With fewer owner slots than the recorded position, every user of the
                        // entry becomes an orphan.
                        foreach (ObjectM user in usersM.Where(u => u.ParentM != null))
                            orphanElements.Add(new Tuple<string, ResourceCheckerM, ObjectM>(resName, resChecker, user));
                    }
                }
                else
                {
                    foreach (ObjectM user in usersM.Where(u => u.ParentM != null))
                    {
                        //Let's check if the replace is happening due to a devGroup.
                        if (Commands.ChangeDevGroupCommand.IsExecuting)
                        {
                            LogicalElementM user_xlogElem = user as LogicalElementM;
                            if (user_xlogElem != null)
                            {
                                LibraryRequirement devGroupReq = user_xlogElem.Requirements.FirstOrDefault(req => req.ResourceName == resName);
                                if (devGroupReq != null && devGroupReq.IsDevGroupRequirement)
                                    continue;
                            }
                        }

                        purgeZombieElements.Add(user);
                    }
                }                               
            }

            //Purge zombie elements. It can't stay alone in any device or sheet.
            foreach (ObjectM zombieM in purgeZombieElements)
            {
                // Zombies are searched for under masterDevice only; one not found there is left as
                // it is.
                ObjectVM zombieVM = masterDevice.GetDescendantByModel(zombieM);
                if (zombieVM != null)
                    zombieVM.DoDelete();
            }

            //Connect a free slot for each orphan.
            foreach (Tuple<string, ResourceCheckerM, ObjectM> orphanTuple in orphanElements)
            {
                string res_name = orphanTuple.Item1;
                ResourceCheckerM res_checker = orphanTuple.Item2;
                ObjectM res_user = orphanTuple.Item3;

                //Check if there are any available slot in the checker.
                if (res_checker.ContainsResource(res_name))
                {
                    ResourceCheckerM.Resource res = res_checker.GetResource(res_name);
                    // The first free position for this user is taken; an orphan with no free slot
                    // stays unconnected.
                    int[] freeSlotPositions = res.GetFreeSlotsPositions(res_user);
                    if (freeSlotPositions.Any())
                    {
                        //Orphan get a free slot.
                        res.ConnectUser(res_user, freeSlotPositions.First());
                        if (res_checker == localResourceChecker)
                            connectChangedLocRes.Add(res_name);
                        else
                            connectChangedGloRes.Add(res_name);
                    }
                }
            }

            //Raise check events to update the checker's property dialog.
            if (connectChangedLocRes.Any())
                localResourceChecker.OnChanged(new[] { ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser }, connectChangedLocRes);
            // Names are gathered per checker, and each checker sends one ConnectedUser event only
            // when it had a connection.
            if (connectChangedGloRes.Any())
                globalResourceChecker.OnChanged(new[] { ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser }, connectChangedGloRes);


            //Check elements to see it they keep with enough resources to stay.
            foreach (LogicalItemVM itemVM in masterDevice.ChildrenVMReadOnly.OfType<LogicalItemVM>().ToArray())
            {
                // Each direct logical item of masterDevice is tested against its requirements once
                // reconnection is done.
                IEnumerable<LibraryRequirement> itemReqs = itemVM.ModelAsLogicalItemM.Requirements;

                //Get if any resource isn't present at all to see if the element should be kept alive here.
                bool itemShouldBeKept = false;
                foreach (LibraryRequirement req in itemReqs)
                {
                    ResourceCheckerM resChecker = req.CheckOnRootLogicalTree ? globalResourceChecker : localResourceChecker;
                    //Detect if the req isn't always enabled, it has at least one "not previewed if there isn't a resource" config, and there isn't any resource with the same name.
                    if (itemVM.GetNeededResourceSlotsCountFromRequirement(req.ResourceName) > 0 && !req.OnlyIfResourceExists && !resChecker.ContainsResource(req.ResourceName))
                        itemShouldBeKept = true;
                }
                // The flag turns true when a requirement needs at least one slot, does not depend
                // on the resource existing, and names a resource absent from its checker; an item
                // with such a requirement is deleted.
                if (itemShouldBeKept)
                    itemVM.DoDelete();
            }
        }

        private static void CopyProperties(LogicalDeviceVM newDev, LogicalDeviceVM oldDev)
        {
            // Copies properties flagged CopyAtReplacingDevice from the old device onto properties
            // with the same id on the new one; a null device on either side copies nothing.
            if (newDev == null || oldDev == null)
                return;

            foreach (BaseProperty commonProp in oldDev.ModelAsLogicalDeviceM.ElementData.Properties.Where(prop => prop.Value.LibraryProperty != null && prop.Value.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.CopyAtReplacingDevice)).Select(prop => prop.Value))
            {
                object oldPropValue = oldDev[commonProp.Id];

                //Common properties between both devices.
                BaseProperty newProp = newDev.ModelAsElementObjectM.Property(commonProp.Id);
                if (newProp != null)
                {
                    //Don't overwrite value if the new device lacks of the value (i.e.: old value is IDS_Enabled, but the master only have the "Equal to three" value, this prop would set blank and the dev wouldn't be granted to be saved)
                    PropertyEnum propEnum = newProp as PropertyEnum;
                    // Non-enum properties always take the old value; enum properties take it only
                    // when it is a string the new enum offers.
                    if (propEnum == null || (oldPropValue is string && propEnum.HasValue((string) oldPropValue)))
                        newProp.Value = oldDev[commonProp.Id];
                }
            }

            //Refresh the network visibility since some change on a property.
            if(newDev.IsMaster)
                newDev.RootDocument.GetSchemeChildByType(SchemeTypeM.Network).UpdateVisibility();
        }

        private static void HandleNetworks(LogicalDeviceVM newDev, LogicalDeviceVM oldDev)
        {
            // Keeps an old network only when the new device has its kind enabled and the matching
            // property, when it is an enum, offers the old network's LibraryId; every other old
            // network is deleted.
            if (newDev == null || oldDev == null)
                return;

            //First disable networks that not exist in the new device.
            foreach (NetworkVM networkKindOldSelVM in oldDev.NetworkChildren.ToArray())
            {
                if (newDev.IsNetworkEnabled(networkKindOldSelVM.NetworkKind))
                {
                    PropertyEnum networkKindProp = newDev.GetProperty(NetworkVM.GetNetworkPropertyName(networkKindOldSelVM.NetworkKind)) as PropertyEnum;
                    if(networkKindProp == null || networkKindProp.HasValue(networkKindOldSelVM.LibraryId))
                        continue;
                }
                networkKindOldSelVM.DoDelete();
            }

            //Then delete any network that is on new dev and old dev, to not overlay them.
            foreach (NetworkVM commonNetwork in oldDev.NetworkChildren.SelectMany(oldNetwork => newDev.NetworkChildren.Where(net => net.NetworkKind == oldNetwork.NetworkKind).ToArray()))
                commonNetwork.DoDelete();
        }

        private IEnumerable<IHasResourceCheckerVM> GetObjectsWithResourceChecker()
        {
            // Yields this tree first, then each real master, anew on every enumeration.
            yield return this;
            foreach (LogicalDeviceVM dev in RealMasterDevicesVM)
                yield return dev;
        }

        /// <summary>
        /// Raised by the tree's checker: on added or removed resources, a condition turning true,
        /// or a disconnected user, the direct logical elements retry connecting their requirements
        /// for the changed names.
        /// </summary>
        private void ResourceCheckerWasModifiedEvent(object sender, ResourceCheckerM.ResourceEventArgs e)
        {
            //Connect orphan elements.
            if (e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.AddedResources) || e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.ConditionChangedToTrue) ||
                e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.RemovedResources) || e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser))
            {
                foreach (LogicalElementVM child in ChildrenVMReadOnly.OfType<LogicalElementVM>())
                    child.AutoConnectRequirements(true, e.ChangedResourcesNames, false, true);
            }

            //Update the library, devices that don't have enough resource aren't displayed.
            DocumentVM doc = RootDocument;
            // The library view is refreshed after any checker change, whatever its kind.
            if(doc != null)
                doc.UpdateLibraryView();            
        }

        #endregion
    }
}
