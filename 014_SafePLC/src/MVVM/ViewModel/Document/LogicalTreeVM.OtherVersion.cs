using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using SafePLC.Core;
using SafePLC.Core.Interfaces;

using SafePLC.Core.Commands;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model.ScopeVariableCheck;

namespace SafePLC.MVVM.ViewModel.Document
{
    // View model of logical tree
    internal class LogicalTreeVM : ObjectVM, IHasResourceCheckerVM, ILogicalTree
    {
        /// <summary>
        /// The tree listens to its own checker so it can rerun auto-connect when resources change.
        /// </summary>
        public LogicalTreeVM(LogicalTreeM logicalTreeM, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
            : base(logicalTreeM, modelToViewModelMap)
        {
            if (ResourceChecker != null)
            {
                ResourceChecker.ResourceCheckerChangedEvent += ResourceCheckerWasModifiedEvent;
            }
        }

        /// <summary>
        /// Model object as LogicalTreeM
        /// </summary>
        public LogicalTreeM ModelAsLogicalTreeM
        {
            get { return (LogicalTreeM)Model; }
        }

        /// <summary>
        /// Used ResourceChecker 
        /// </summary>
        public ResourceCheckerM ResourceChecker
        {
            get { return ModelAsLogicalTreeM.ResourceChecker; }
        }

        /// <summary>
        /// Element icon
        /// </summary>
        public override ImageSource Icon
        {
            get { return Branding.Icon_Network_32; }
        }

        /// <summary>
        /// default name of element 
        /// </summary>
        public override string DefaultNameIDS
        {
            get
            {
                // The tree is named after the network mode, which is why the mode change raises
                // the name properties.
                if (RootDocument != null && RootDocument.IsGlobalNetworkMode)
                {
                    return "IDS_Global_Network";
                }
                return "IDS_LogicalTree";
            }
        }


        /// <summary>
        /// collection of master devices 
        /// commected to this logical tree
        /// </summary>
        public IEnumerable<LogicalDeviceVM> MasterDevicesVMWithDummy
        {
            get { return ChildrenVMReadOnly.OfType<LogicalDeviceVM>(); }
        }

        public IEnumerable<LogicalDeviceVM> RealMasterDevicesVM
        {
            get { return ChildrenVMReadOnly.OfType<LogicalDeviceVM>().Where(dev => !dev.IsDummyDevice); }
        }

        /// <summary>
        /// collection of master devices
        /// commected to this logical tree without dummy
        /// if this collection is empty return collection
        /// with dummy device
        /// </summary>
        public IEnumerable<LogicalDeviceVM> DummyXorMasterDevicesVM
        {
            get
            {
                IEnumerable<LogicalDeviceVM> realMasterDevices = RealMasterDevicesVM;
                if (realMasterDevices.Any())
                {
                    return realMasterDevices;
                }
                else
                {
                    return MasterDevicesVMWithDummy;
                }
            }
        }

        /// <summary>
        /// if logical tree containe the device to device
        /// netowrk return network, else return null
        /// </summary>
        public NetworkVM MasterToMasterNetwork
        {
            get
            {
                return ChildrenVMReadOnly.OfType<NetworkVM>().FirstOrDefault(net => net.NetworkKind == "MasterToMaster");
            }
        }

        /// <summary>
        /// return false, because this element can not be deleted from docuent by user
        /// </summary>
        public override bool CanBeDeletedByUser
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// return true, beacuse this element is friendly to DocumentVM.SeletionSet 
        /// </summary>
        public override bool IsDocSelSetFriendly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns types of objects, which can be attach to this object
        /// </summary>
        public override Type[] SupportedChildTypes
        {
            get { return new Type[] { typeof(LogicalDeviceVM), typeof(NetworkVM) }; }
        }

        /// <summary>
        /// Returns a snapshot: this tree first, then the real masters. The dummy is never included.
        /// </summary>
        public IEnumerable<IHasResourceCheckerVM> ObjectsWithResourceChecker
        {
            get { return GetObjectsWithResourceChecker().ToArray(); }
        }

        public ILogicalDeviceVM[] LogicalDevices
        {
            get { return DummyXorMasterDevicesVM.Cast<ILogicalDeviceVM>().ToArray(); }
        }

        /// <summary>
        /// Only master devices may be attached directly. Logical elements must also meet their
        /// requirements against this tree's checker.
        /// </summary>
        public override string CheckChildForAttach(ObjectVM childVM)
        {
            string ret = base.CheckChildForAttach(childVM);

            if(ret != null)
            {
                return ret;
            }

            if (childVM is LogicalDeviceVM && ((LogicalDeviceVM)childVM).DevType != LogicalDeviceTypeM.Master)
            {
                return LocalizationMgr.GetStringFormat("IDS_Error_Object_Can_Have_Types_Of_Children", 
                                                       Name,
                                                       LocalizationMgr.GetString("IDS_Master_Device", true)
                                                       );
            }

            LogicalElementVM logicalChild = childVM as LogicalElementVM;

            // The requirement check is skipped when the document or its checker is not available.
            if (logicalChild != null && RootDocument != null && RootDocument.LogicalTreeVM != null && RootDocument.LogicalTreeVM.ResourceChecker != null)
            {
                string errorMessage;
                // we need to test if all requirements are met (if some resource does't exists
                // or if some error apears)
                if (!LogicalElementVM.CheckRequirements(RootDocument.LogicalTreeVM, logicalChild, out errorMessage, true))
                {
                    return errorMessage;
                }
            }
            return null;
        }

        /// <summary>
        /// get the dummy deice from logical tree if exists
        /// if not exists retrun null
        /// </summary>
        /// <returns></returns>
        public LogicalDeviceVM GetDummyDevice()
        {
            return MasterDevicesVMWithDummy.FirstOrDefault(dev => dev.IsDummyDevice);
        }

        /// <summary>
        /// add new child to logical tree
        /// </summary>
        /// <param name="childM"></param>
        /// <param name="visualChildrenVM"></param>
        /// <returns></returns>
        public bool AddLogicalElement(LogicalElementM childM, IEnumerable<VisualItemVM> visualChildrenVM)
        {
            if (childM != null)
            {
                IEnumerable<LogicalDeviceVM> masters = MasterDevicesVMWithDummy;

                //prepare dictionary: keys = models, values = corresponding ViewModels
                Dictionary<ICloneableObj, IObjectVM> dicVisChildren = new Dictionary<ICloneableObj, IObjectVM>();

                foreach (VisualItemVM visChild in visualChildrenVM)
                {
                    dicVisChildren.Add(visChild.Model, visChild);

                    foreach (ObjectVM descendant in visChild.GetAllDescendantsAs<ObjectVM>())
                    {
                        dicVisChildren.Add(descendant.Model, descendant);
                    }
                }

                var logicalDeviceM = childM as LogicalDeviceM;
                if (logicalDeviceM != null
                    && logicalDeviceM.DevType == LogicalDeviceTypeM.Master) // child is master device
                {
                    var droppedDevModel = (LogicalDeviceM)childM; // device is in tree ...

                    LogicalDeviceVM dropMasterDevVM = null;

                    // During a device group change, the device to replace comes from the command,
                    // not from the drop position.
                    if(Commands.Commands.ChangeDevGroupCommand.IsExecuting)
                    {
                        ChangeDevGroupCommand changeDevGroupCommand = (ChangeDevGroupCommand)Commands.Commands.ChangeDevGroupCommand;

                        if(changeDevGroupCommand.JustReplacingDevice != null)
                        {
                            dropMasterDevVM = changeDevGroupCommand.JustReplacingDevice;
                        }
                    }
                    else
                    {
                        // find the master device on the drop position 
                        //and set it as device to replace
                       dropMasterDevVM = FindDeviceOnDropPosition(visualChildrenVM, LogicalDeviceTypeM.Master);
                    }

                    // Recorded before local mode redirects the target. It tells whether the user
                    // dropped onto a device, which decides the default dialog choice.
                    bool justReplacingDevice = dropMasterDevVM != null;

                    // In local mode the first master, dummy included, is always the target,
                    // whatever the drop position.
                    if (!RootDocument.IsGlobalNetworkMode) // local network allows only one master
                    {
                        LogicalDeviceVM realMaster = masters.FirstOrDefault();

                        if(realMaster != null)
                        {
                            dropMasterDevVM = realMaster;
                        }
                    }

                    bool replaceMasterDeivce = false;

                    if (dropMasterDevVM != null)
                    {
                        // No confirmation is asked when a replace or group change command is
                        // running, or when the target is the dummy.
                        replaceMasterDeivce = Commands.Commands.ReplaceDeviceCommand.IsExecuting 
                                              || dropMasterDevVM.IsDummyDevice
                                              || Commands.Commands.ChangeDevGroupCommand.IsExecuting;

                        if(!replaceMasterDeivce)
                        {
                            // The choice between replacing and switching to global network is
                            // offered only with exactly one real master and when both devices
                            // support MasterToMaster. Otherwise the user confirms the replace.
                            if(RealMasterDevicesVM.Count() == 1 
                                && RealMasterDevicesVM.First().IsNetworkSupported("MasterToMaster")
                                && droppedDevModel.IsNetworkSupported("MasterToMaster"))
                            {
                                string[] masterActions = new string[2]
                                {
                                    LocalizationMgr.GetString("IDS_Replace", true) + " " + dropMasterDevVM.Name,
                                    LocalizationMgr.GetString("IDS_Enable_Global_Network", true),
                                };

                                // Dropping onto a device preselects Replace; dropping elsewhere
                                // preselects global network.
                                int defaultSelected = justReplacingDevice ? 0 : 1;

                                int? selectedIndex = SafePlcApi.Current.SimpleDialogProvider.
                                        ShowSingleSelectionListBox("IDS_Select_The_Action",
                                                                    "IDS_Select_The_Action_You_Want_Perform",
                                                                    masterActions,
                                                                    defaultSelected);

                                // Closing the dialog without a choice aborts the drop.
                                if(selectedIndex == null)
                                {
                                    return false;
                                }
                                else if(selectedIndex == 0)
                                {
                                    replaceMasterDeivce = true;

                                    DocumentVM mainDocument = MainVM.Singleton.DocVM.RootDocument;

                                    if(mainDocument != null)
                                    {
                                        string masterDevLibrarayObjId = mainDocument.ActiveMasterDevice.LibraryId;
                                        // The core library ID is the text before the first "_FW".
                                        // Example: "ABC_FW12" gives "ABC". An ID without "_FW" is
                                        // used whole.
                                        int releaseNameIndex = masterDevLibrarayObjId.IndexOf("_FW");

                                        string masterDevCoreLibId;
                                        if (releaseNameIndex >= 0)
                                        {
                                            masterDevCoreLibId = masterDevLibrarayObjId.Remove(releaseNameIndex);
                                        }
                                        else
                                        {
                                            masterDevCoreLibId = mainDocument.ActiveMasterDevice.LibraryId;
                                        }

                                        string droppedDevLibraryObjId = droppedDevModel.ElementData.LibraryObjectId;
                                        int releaseNameIndex2 = droppedDevLibraryObjId.IndexOf("_FW");

                                        string droppedDevCoreLibId;
                                        if (releaseNameIndex2 >= 0)
                                        {
                                            droppedDevCoreLibId = droppedDevLibraryObjId.Remove(releaseNameIndex2);
                                        }
                                        else
                                        {
                                            droppedDevCoreLibId = droppedDevModel.ElementData.LibraryObjectId;
                                        }

                                        // The CRC warning is shown only for the same core device
                                        // when at least one side carries an "_FW" part. No keeps
                                        // replaceMasterDeivce false, so the drop goes on to the
                                        // add branch below.
                                        if(masterDevCoreLibId == droppedDevCoreLibId
                                                && (releaseNameIndex >= 0 || releaseNameIndex2 >= 0))
                                        {
                                            MessageBoxResult crcResult =
                                                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                                                            "IDS_CRC_Change",
                                                            "IDS_Replace",
                                                            MessageBoxButton.YesNo,
                                                            MessageBoxImage.Exclamation);

                                            if(crcResult == MessageBoxResult.No)
                                            {
                                                replaceMasterDeivce = false;
                                            }
                                        }
                                    }
                                }
                                else if(selectedIndex == 1)
                                {
                                    // If switching to global network fails, the drop is aborted.
                                    // If it succeeds, the device is added below as an extra
                                    // master.
                                    if(!RootDocument.SetGlobalNetworkMode(true, lastRealMaster: null))
                                    {
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                string[] msgText = { LocalizationMgr.GetString("IDS_Sure_About_Replace", true) + "\n\n" + dropMasterDevVM.Name };

                                MessageBoxResult answer = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msgText[0],
                                                                                                                  "IDS_Replace",
                                                                                                                  MessageBoxButton.YesNo,
                                                                                                                  MessageBoxImage.Exclamation);
                                // Yes replaces. Any other answer leaves replaceMasterDeivce false,
                                // and the device is then added only if the add branch below
                                // applies.
                                if (answer == MessageBoxResult.Yes || answer == MessageBoxResult.OK)
                                {
                                    replaceMasterDeivce = true;
                                }
                                else if (answer == MessageBoxResult.Cancel)
                                {
                                    return false;
                                }
                            }


                        }
                    }

                    if (replaceMasterDeivce) // but we must replace it
                    {
                        return ReplaceMasterDevice(droppedDevModel, dicVisChildren, dropMasterDevVM);
                    }
                    else if (RootDocument.IsGlobalNetworkMode || droppedDevModel.IsDummyDevice) // else if network is not local -> can has more master devices
                    {
                        return AddMasterDevice(droppedDevModel, dicVisChildren);
                    }
                }
                else if (logicalDeviceM != null 
                    && logicalDeviceM.DevType == LogicalDeviceTypeM.Slave) // child is slave device
                {
                    // slave device can not be dropped at logical tree, if there is no master device
                    if (masters.Any())
                    {
                        LogicalDeviceVM rootMaster = null;
                        LogicalDeviceVM dropSlaveDevVM = null;

                        if (Commands.Commands.ChangeDevGroupCommand.IsExecuting)
                        {
                            ChangeDevGroupCommand changeDevGroupCommand = (ChangeDevGroupCommand)Commands.Commands.ChangeDevGroupCommand;

                            if (changeDevGroupCommand.JustReplacingDevice != null)
                            {
                                dropSlaveDevVM = changeDevGroupCommand.JustReplacingDevice;
                                rootMaster = dropSlaveDevVM.RootAsMasterDevice;
                            }
                        }
                        else
                        {
                            // Outside a group change, the master is found from the active sheet's
                            // owner.
                            ISheetOwnerVM owner = RootDocument.ActiveSchemeVM.ActiveSheetVM.Owner;

                            if (owner != null)
                            {
                                rootMaster = owner.RootAsMasterDevice;
                            }

                            // find the device on the drop position and set it as
                            //device to replace
                            dropSlaveDevVM = FindDeviceOnDropPosition(visualChildrenVM, LogicalDeviceTypeM.Slave);
                        }

                        if (rootMaster == null)
                        {
                            return false;
                        }

                        bool replaceSlaveDevice = false;

                        // A device group change, a replace command or a library update replaces
                        // without asking.
                        if (dropSlaveDevVM != null)
                        {
                            replaceSlaveDevice = Commands.Commands.ReplaceDeviceCommand.IsExecuting
                                                    || Commands.Commands.ChangeDevGroupCommand.IsExecuting
                                                    || Commands.Commands.ReplaceDeviceCommand.ReplaceDeviceOnLibUpdate;
                            if (!replaceSlaveDevice)
                            {
                                string[] msgText = { LocalizationMgr.GetString("IDS_Sure_About_Replace", true) + "\n\n" + dropSlaveDevVM.Name };

                                MessageBoxResult answer =
                                            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msgText[0],
                                                                                                    "IDS_Replace",
                                                                                                    MessageBoxButton.YesNoCancel,
                                                                                                    MessageBoxImage.Exclamation);

                                // Yes replaces, No adds the dropped slave next to the existing
                                // one, and Cancel aborts.
                                if (answer == MessageBoxResult.Yes)
                                {
                                    replaceSlaveDevice = true;
                                }
                                else if (answer == MessageBoxResult.Cancel)
                                {
                                    return false;
                                }
                            }
                        }

                        var priorityDroppedDevModel = childM as LogicalDeviceM;
                        if (replaceSlaveDevice) // but we must replace it
                        {
                            return ReplaceSlaveDevice(rootMaster, priorityDroppedDevModel, dicVisChildren, dropSlaveDevVM);
                        }
                        // else add slave device to tree
                        LogicalDeviceVM newSlaveDevice = new LogicalDeviceVM(RootDocument, 
                                                                            priorityDroppedDevModel, 
                                                                            dicVisChildren);
                        if(!rootMaster.AttachChild(newSlaveDevice))
                        {
                            return false;
                        }

                        return true;
                    }
                }
                else if (logicalDeviceM != null 
                    && logicalDeviceM.DevType == LogicalDeviceTypeM.Complex) // child is complex device
                {
                    // slave device can not be dropped at logical tree, if there is no master device
                    if (masters.Any())
                    {
                        // complex device has some strict dependatnt devices, so it can be
                        // added only into right place
                        ISheetOwnerVM owner = RootDocument.ActiveSchemeVM.ActiveSheetVM.Owner;

                        if (owner != null)
                        {
                            LogicalDeviceVM rootMaster = owner.RootAsMasterDevice;
                            var priorityDroppedDevModel = (LogicalDeviceM)childM;

                            // find the device on the drop position and set it as
                            //device to replace
                            LogicalDeviceVM dropComplexDevVM = FindDeviceOnDropPosition(visualChildrenVM,
                                                                                         LogicalDeviceTypeM.Complex);
                            bool replaceComplexDevice = false;
                            // A replace is considered only when the dropped model has no
                            // ComplexProfileCache.
                            if (dropComplexDevVM != null && priorityDroppedDevModel.ComplexProfileCache == null)
                            {
                                replaceComplexDevice = Commands.Commands.ReplaceDeviceCommand.IsExecuting;
                                if (!replaceComplexDevice)
                                {
                                    string[] msgText = { LocalizationMgr.GetString("IDS_Sure_About_Replace", true) + "\n\n" + dropComplexDevVM.Name };

                                    MessageBoxResult answer =
                                                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msgText[0],
                                                                                                        "IDS_Replace",
                                                                                                        MessageBoxButton.YesNoCancel,
                                                                                                        MessageBoxImage.Exclamation);

                                    if (answer == MessageBoxResult.Yes)
                                    {
                                        replaceComplexDevice = true;
                                    }
                                    else if (answer == MessageBoxResult.Cancel)
                                    {
                                        return false;
                                    }
                                }
                            }
                            if (replaceComplexDevice) // but we must replace it
                            {
                                return ReplaceComplexDevice(rootMaster, priorityDroppedDevModel, dicVisChildren, dropComplexDevVM);
                            }
                            // else add slave device to tree
                            LogicalDeviceVM newSlaveDevice = new LogicalDeviceVM(RootDocument,
                                                                                priorityDroppedDevModel,
                                                                                dicVisChildren,
                                                                                true);

                            if(!rootMaster.AttachChild(newSlaveDevice))
                            {
                                return false;
                            }
                            return true;
                        }
                    }
                }
                else if(childM is LogicalItemM)
                {
                    SchemeVM activeScheme = RootDocument.ActiveSchemeVM;

                    if (activeScheme == null)
                    {
                        return false;
                    }

                    // find the best place for logical item
                    IObjectVM parentOfLogicalItem = null;

                    if (activeScheme.ActiveSheetVM != null)
                    {
                        parentOfLogicalItem = RootDocument.ActiveSchemeVM.ActiveSheetVM.Owner;
                    }

                    // Without a sheet owner, an item can still go to the active master, but only
                    // on the GlobalNetwork scheme.
                    if (parentOfLogicalItem == null)
                    {
                        if (activeScheme.SchemeType == SchemeTypeM.GlobalNetwork)
                        {
                            parentOfLogicalItem = RootDocument.ActiveMasterDevice;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    if (parentOfLogicalItem == null)
                    {
                        return false;
                    }

                    //create the viewmodel for the model
                    ObjectVM newViewModel = ObjectVM.CreateInstance(childM, null, dicVisChildren, false);
                    
                    // Properties are forced up to date before the attach.
                    if(newViewModel is ElementObjectVM)
                    {
                        ((ElementObjectVM)newViewModel).UpdateProperties(force: true);
                    }

                    // If exactly one item is selected and it is an inslot of the same type,
                    // or an outslot of the same type, we attach the new outslot to that
                    // inslot (or to the outslot's parent inslot) rather then the parent device.
                    LogicalTerminalOutVM newViewModelOut = newViewModel as LogicalTerminalOutVM;
                    if (newViewModelOut != null)
                    {
                        // The new outslot is attached to the selection only when exactly one
                        // object is selected. The selected inslot, or the selected outslot's
                        // parent inslot, must have the same Type and room for another child.
                        // Otherwise it goes to the parent found above.
                        if (RootDocument.SelectionSet.Count == 1)
                        {
                            LogicalTerminalInVM selectedIn = RootDocument.SelectionSet.First() as LogicalTerminalInVM;
                            if (selectedIn != null && selectedIn.Type == newViewModelOut.Type && selectedIn.CanAttachNextChild())
                            {
                                return selectedIn.AttachChild(newViewModelOut);
                            }

                            LogicalTerminalOutVM selectedOut = RootDocument.SelectionSet.First() as LogicalTerminalOutVM;
                            if (selectedOut != null && selectedOut.Type == newViewModelOut.Type)
                            {
                                LogicalTerminalInVM selectedInFromOut = selectedOut.ParentVM as LogicalTerminalInVM;
                                if (selectedInFromOut != null && selectedInFromOut.CanAttachNextChild())
                                {
                                    return selectedInFromOut.AttachChild(newViewModelOut);
                                }
                            }

                        }
                    }

                    bool AddLogOjectAttached = parentOfLogicalItem.AttachChild(newViewModel); // and finally attach it to correct place

                    // Resource counts are updated after the attach.
                    if (newViewModel is LogicalElementVM)
                    {
                        ((LogicalElementVM)newViewModel).UpdateAllResourcesCountsByDynamicProperties();
                    }

                    return AddLogOjectAttached;
                }
                else if (childM is LogicalTitleM)
                {
                    ObjectVM newVM = ObjectVM.CreateInstance(childM, null, dicVisChildren, false);

                    // Titles belong to the document, not to this tree.
                    return RootDocument.AttachChild(newVM);
                }
            }

            return false;
        }


        /// <summary>
        /// helper method for creating and adding
        /// the dummy device into parent scheme and into logical tree
        /// </summary>
        public void AddDummyMasterDevice()
        {
            // If the library has no dummy device, nothing is added.
            if (!SafePlcApi.Current.LibraryProvider.ContainsLibraryObjectId("ID_Dev_Dummy"))
            {
                return;
            }

            VisualElementVM.CreateItemViewModel("ID_Dev_Dummy", new Point(60, 60), SchemeTypeM.Network, RootDocument);
            // The dummy is looked up after creation because CreateItemViewModel does not return
            // it.
            LogicalDeviceVM dummyMasterDevice = MasterDevicesVMWithDummy.FirstOrDefault(dev => dev.IsDummyDevice);

            if (dummyMasterDevice != null)
            {
                dummyMasterDevice.UpdateProperties(true);

                RootDocument?.SetActiveDevices(dummyMasterDevice);
            }
        }

        public override void BringToView()
        {
            DocumentVM doc = RootDocument;

            // Only in global mode does the tree have its own scheme to show.
            if(doc.IsGlobalNetworkMode)
            {
                SchemeVM netScheme = doc.GetSchemeChildByType(SchemeTypeM.GlobalNetwork);

                if(netScheme != null && netScheme.IsVisible)
                {
                    netScheme.BringToView();
                }
            }
        }

        public void OnGlobalNetworkModeChanged()
        {
            this.RaiseAllNamesProperties();
        }

        protected override void OnChildrenChanged()
        {
            // These properties are derived from the children, so bindings must be refreshed on
            // every change.
            base.OnChildrenChanged();
            RefreshNetworkSchemeVisibility();
            this.RaisePropertyChanged("RealMasterDevicesVM");
            this.RaisePropertyChanged("DummyXorMasterDevicesVM");
            this.RaisePropertyChanged("MasterDevicesVMWithDummy");
            this.RaisePropertyChanged("ObjectsWithResourceChecker");
        }


        /// <summary>
        /// handle the detach detivce for GlobalNetwork mode
        /// </summary>
        /// <param name="deletedChild"></param>
        protected override void OnChildDetached(ObjectVM deletedChild)
        {
            base.OnChildDetached(deletedChild);

            if (deletedChild is LogicalElementVM)
            {
                //when deleting device - remove all users of deleted device ...
                LogicalElementM curChildM = ((LogicalElementVM)deletedChild).Model;

                List<string> removedResources = new List<string>();

                // ... even when user has no resource...
                ResourceChecker.DisconnectUser(curChildM, onlyThoseWithRequiredResource: false, resourceNamesList: removedResources);
                ResourceChecker.DeleteResourcesFor(curChildM, false, removedResources);
                ResourceChecker.OnChanged(new ResourceCheckerM.ResourceCheckerChangeType[] { ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser, ResourceCheckerM.ResourceCheckerChangeType.RemovedResources }, removedResources);
            }
            DocumentVM root = RootDocument;
            // In local mode the tree never stays without a master, so a dummy is created when the
            // last one goes.
            if (root != null && !root.IsGlobalNetworkMode && !MasterDevicesVMWithDummy.Any())
            {
                // in netowkr is allways dummy device
                AddDummyMasterDevice();
            }

            //if there is only dummy device in the nerwork, add one sheet for it to each scheme
            if (MasterDevicesVMWithDummy.Count() == 1)
            {
                LogicalDeviceVM thisDevice = MasterDevicesVMWithDummy.First();

                if(thisDevice.IsDummyDevice && !thisDevice.GetAllMySheets().Any())
                {
                    // if the device doesn't has any sheets, we add one to each scheme
                    // for the device
                    thisDevice.AddOneSheetToEachScheme(RootDocument);
                }
            }

            //if there is only one master device in the network, turn globale network off
            if(root != null && root.IsGlobalNetworkMode && RealMasterDevicesVM.Count() == 1)
            {
                root.SetGlobalNetworkMode(false, RealMasterDevicesVM.First());
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Undo and redo restore the active device themselves, so selection changes are ignored
            // while they run.
            if (UndoRoot.Current.IsUndoingOrRedoing)
            {
                return;
            }

            // if device is selected, set it as active
            if (propertyName == "IsSelected" && IsSelected== true)
            {
                DocumentVM doc = RootDocument;

                if (doc != null)
                {
                    doc.SetActiveDevices(null);
                }
            }
        }

        protected override void OnChildrenMoved(IEnumerable<ObjectVM> newItems)
        {
            base.OnChildrenMoved(newItems);
            if (RootDocument != null)
            {
                // Module addresses are recalculated after the children are reordered.
                RootDocument.UpdateSMMCAddresses();
            }
        }

        /// <summary>
        /// create master device and add to logical tree
        /// </summary>
        /// <param name="childM"></param>
        /// <param name="dicVisChildren"></param>
        /// <returns></returns>
        private bool AddMasterDevice(LogicalDeviceM childM, Dictionary<ICloneableObj, IObjectVM> dicVisChildren)
        {
            LogicalDeviceVM dummyMaster = null;

            // The dummy is taken over only when it is the sole master. The new device then
            // inherits the dummy's sheets.
            if (MasterDevicesVMWithDummy.Count() == 1 && MasterDevicesVMWithDummy.First().IsDummyDevice)
            {
                dummyMaster = MasterDevicesVMWithDummy.First();
            }

            // Default elements are added only when no dummy is taken over and the dropped device
            // is not a dummy added next to real masters. Those are the only two cases that pass
            // false.
            bool setAsActive = childM.IsDummyDevice && RealMasterDevicesVM.Any();
            LogicalDeviceVM newMasterDevice = new LogicalDeviceVM(RootDocument, 
                                                                    childM, 
                                                                    dicVisChildren, 
                                                                    addDefaultElements: dummyMaster != null 
                                                                                        ? false 
                                                                                        : !setAsActive);

            if (dummyMaster != null) // if we add new device to device with dummy standard nets
            {
                foreach (SchemeVM scheme in RootDocument.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
                {
                    foreach (SheetVM sheet in scheme.ChildrenVMReadOnly.OfType<SheetVM>())
                    {
                        if (sheet.Owner == dummyMaster)
                        {
                            sheet.Owner = newMasterDevice;
                        }
                    }
                }
            }
            // The dummy always goes to position 0; other masters are appended.
            if (newMasterDevice.IsDummyDevice)
            {
                if(!AttachChild(newMasterDevice, true, 0))
                {
                    return false;
                }
            }
            else if (!AttachChild(newMasterDevice))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// create and replcae masterdevice
        /// </summary>
        /// <param name="newMasterDeviceM"></param>
        /// <param name="dicVisChildren"></param>
        /// <param name="oldMasterDeviceVM"></param>
        /// <returns></returns>
        private bool ReplaceMasterDevice(LogicalDeviceM newMasterDeviceM, Dictionary<ICloneableObj, IObjectVM> dicVisChildren, LogicalDeviceVM oldMasterDeviceVM)
        {
            // Order matters here. The connection map and resource map are read from the old device
            // before anything is moved. Sheets are handed to the new device before it is attached,
            // at the old device's index. Properties are copied and networks filtered before the
            // children are captured. The active device is switched before the old device is
            // deleted. Connectors and resources are restored only after that delete.
            Mouse.OverrideCursor = Cursors.Wait;
            Dictionary<string, LogicalConnectorVM> connectionMap = GetConnectionMap(oldMasterDeviceVM);
            var resourcesMap = GetResourcesMap(oldMasterDeviceVM);

            LogicalDeviceVM newMasterDeviceVM = new LogicalDeviceVM(RootDocument, 
                                                                    newMasterDeviceM, 
                                                                    dicVisChildren);

            foreach (SchemeVM scheme in RootDocument.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
            {
                foreach (SheetVM sheet in scheme.ChildrenVMReadOnly.OfType<SheetVM>())
                {
                    if (sheet.Owner == oldMasterDeviceVM)
                    {
                        sheet.Owner = newMasterDeviceVM;
                    }
                }
            }

            // The new master takes the old one's position in the children list. The old master is
            // still attached at this point.
            bool attached = AttachChild(newMasterDeviceVM, true, ChildrenVM.IndexOf(oldMasterDeviceVM), true);

            if (attached)
            {
                CopyProperties(newMasterDeviceVM, oldMasterDeviceVM);
                newMasterDeviceVM.UpdateProperties();

                // Networks that the new master cannot use are deleted from the old master first,
                // so CaptureDeviceChildren moves only the networks that are kept.
                HandleNetworks(newMasterDeviceVM, oldMasterDeviceVM);

                newMasterDeviceVM.UpdateFreeConnectorsForResourceChecker();
                IList<LogicalConnectorVM> connectedPeripheralsConnectorsOnSlaves;
                CaptureDeviceChildren(newMasterDeviceVM, oldMasterDeviceVM, out connectedPeripheralsConnectorsOnSlaves);

                if (RootDocument.ActiveMasterDevice == oldMasterDeviceVM)
                {
                    RootDocument.SetActiveDevices(newMasterDeviceVM);
                }

                // Deleting the old master releases its resource users, via OnChildDetached, before
                // ResolveResources connects them again.
                oldMasterDeviceVM.DoDelete();

                // The connectors of slaves that were not captured are offered to the new master
                // for auto-connect.
                SetPreferredConnectors(connectionMap, newMasterDeviceVM, 
                                        newMasterDeviceVM, connectedPeripheralsConnectorsOnSlaves);
                ResolveResources(newMasterDeviceVM, resourcesMap, newMasterDeviceVM, oldMasterDeviceVM);

                foreach(LogicalElementVM childItem in
                        newMasterDeviceVM.ChildrenVMReadOnly.OfType<LogicalElementVM>())
                {
                    childItem.RefreshState(true);
                }
            }

            // The wait cursor covers the whole replacement and is cleared on both the success and
            // the failed-attach path.
            Mouse.OverrideCursor = null;

            return attached;
        }

        /// <summary>
        /// create and replcae complexdevice
        /// </summary>
        /// <param name="masterDev"></param>
        /// <param name="newComplexDeviceM"></param>
        /// <param name="dicVisChildren"></param>
        /// <param name="oldComplexDeviceVM"></param>
        /// <returns></returns>
        private bool ReplaceComplexDevice(LogicalDeviceVM masterDev, LogicalDeviceM newComplexDeviceM, Dictionary<ICloneableObj, IObjectVM> dicVisChildren, LogicalDeviceVM oldComplexDeviceVM)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            Dictionary<string, LogicalConnectorVM> connectionMap = GetConnectionMap(oldComplexDeviceVM);
            var resourcesMap = GetResourcesMap(oldComplexDeviceVM);

            //disconnect from used resources
            masterDev.ResourceChecker.DisconnectUser(oldComplexDeviceVM.Model, true, null);

            LogicalDeviceVM newComplexDeviceVM = new LogicalDeviceVM(RootDocument, 
                                                                     newComplexDeviceM, 
                                                                     dicVisChildren);

            foreach (SchemeVM scheme in RootDocument.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
            {
                foreach (SheetVM sheet in scheme.ChildrenVMReadOnly.OfType<SheetVM>())
                {
                    if (sheet.Owner == oldComplexDeviceVM)
                    {
                        sheet.Owner = newComplexDeviceVM;
                    }
                }
            }

            bool attached = masterDev.AttachChild(newComplexDeviceVM, true, masterDev.ChildrenVM.IndexOf(oldComplexDeviceVM), true);

            if (attached)
            {
                newComplexDeviceVM.UpdateProperties();
                newComplexDeviceVM.UpdateFreeConnectorsForResourceChecker();

                IList<LogicalConnectorVM> connectedPeripheralsConnectorsOnSlaves;
                CaptureDeviceChildren(newComplexDeviceVM, oldComplexDeviceVM, out connectedPeripheralsConnectorsOnSlaves);

                DocumentVM docVM = RootDocument;
                if (docVM != null && docVM.ActiveComplexDevice == oldComplexDeviceVM)
                {
                    docVM.SetActiveDevices(newComplexDeviceVM);
                }

                oldComplexDeviceVM.DoDelete();

                SetPreferredConnectors(connectionMap, newComplexDeviceVM, newComplexDeviceVM, connectedPeripheralsConnectorsOnSlaves);
                ResolveResources(newComplexDeviceVM, resourcesMap, newComplexDeviceVM, oldComplexDeviceVM);

                foreach (LogicalElementVM childItem in newComplexDeviceVM.ChildrenVMReadOnly.OfType<LogicalElementVM>())
                {
                    childItem.RefreshState(true);
                }
            }

            Mouse.OverrideCursor = null;

            return attached;
        }

        /// <summary>
        /// create and replcae slave
        /// </summary>
        /// <param name="masterDev"></param>
        /// <param name="newSlaveDeviceM"></param>
        /// <param name="dicVisChildren"></param>
        /// <param name="oldSlaveDeviceVM"></param>
        /// <returns></returns>
        private bool ReplaceSlaveDevice(LogicalDeviceVM masterDev, LogicalDeviceM newSlaveDeviceM, Dictionary<ICloneableObj, IObjectVM> dicVisChildren, LogicalDeviceVM oldSlaveDeviceVM)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            Dictionary<string, LogicalConnectorVM> connectionMap = GetConnectionMap(oldSlaveDeviceVM);
            // Only the resource slots of the master that the old slave owns are recorded.
            var resourcesMap = GetResourcesMap(masterDev, filterOwner: oldSlaveDeviceVM.Model);

            // replace the slave device
            LogicalDeviceVM newSlaveDeviceVM = new LogicalDeviceVM(RootDocument, 
                                                            newSlaveDeviceM, 
                                                            dicVisChildren);

            // The new slave is attached at the old slave's index and checked against its position
            // while the old slave is still present. The old slave is deleted only if this attach
            // succeeds.
            bool attached = masterDev.AttachChildWithPositionCheck(newSlaveDeviceVM, oldSlaveDeviceVM, true, masterDev.ChildrenVM.IndexOf(oldSlaveDeviceVM), true);

            if (attached)
            {
                newSlaveDeviceVM.UpdateProperties();
                oldSlaveDeviceVM.DoDelete();

                SetPreferredConnectors(connectionMap, 
                                        newSlaveDeviceVM, 
                                        masterDev,
                                        null);

                // clears the network 
                foreach (KeyValuePair<string, LogicalConnectorVM> item in connectionMap)
                {
                    LogicalConnectorVM oldCon = item.Value;

                    if (oldCon.LinkedConnectorVM == null)
                    {
                        LogicalItemVM itemVM = oldCon.ParentVM as LogicalItemVM;

                        if (itemVM != null && !masterDev.CanAttachChildTyType(itemVM))
                        {
                            itemVM.DoDelete();
                        }
                    }
                }

                ResolveResources(masterDev, resourcesMap, newSlaveDeviceVM, oldSlaveDeviceVM);

                foreach (LogicalElementVM childItem in masterDev.ChildrenVMReadOnly.OfType<LogicalElementVM>())
                {
                    childItem.RefreshState(true);
                }
            }

            Mouse.OverrideCursor = null;

            return attached;
        }


        /// <summary>
        /// find device on the drop position
        /// </summary>
        /// <param name="visualChildrenVM"></param>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        private LogicalDeviceVM FindDeviceOnDropPosition(IEnumerable<VisualItemVM> visualChildrenVM, 
                                                         LogicalDeviceTypeM deviceType)
        {
            if(RootDocument == null || RootDocument.ActiveSchemeVM == null)
            {
                return null;
            }

            SheetVM activeSheet = RootDocument.ActiveSchemeVM.ActiveSheetVM;
            // The drop point is the top-left of the first dropped visual that targets the active
            // scheme type. The first device of the wanted type whose bounding box contains that
            // point is returned.
            VisualItemVM dropVisual = visualChildrenVM.FirstOrDefault(vis => vis.ModelAsVisualItem.DropTarget == 
                                                                             RootDocument.ActiveSchemeVM.SchemeType);

            if (dropVisual != null && activeSheet != null)
            {
                Point pos = new Point(dropVisual.AbsLeft, dropVisual.AbsTop);

                VisualItemVM device = activeSheet.ChildrenVMReadOnly
                                        .OfType<VisualItemVM>()
                                        .FirstOrDefault(obj =>  obj.LogicalElementVM is LogicalDeviceVM 
                                                            && ((LogicalDeviceVM)obj.LogicalElementVM).DevType == deviceType
                                                            && obj.BoundingBox.Contains(pos));
                
                if (device != null)
                {
                    return (LogicalDeviceVM)device.LogicalElementVM;
                }
            }

            return null;
        }

        /// <summary>
        /// force the netow sheme visibility reresh
        /// </summary>
        public void RefreshNetworkSchemeVisibility()
        {
            if (RootDocument == null)
            {
                return;
            }

            SchemeVM networkScheme = RootDocument.GetSchemeChildByType(SchemeTypeM.Network);

            if (networkScheme != null)
            {
                networkScheme.OnNetworkModeChanged();
            }
        }

        /// <summary>
        /// collect the all connected corresponding conectors into hashmap
        /// there key is netowrk connector ID, value is corresponding connector
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private static Dictionary<string, LogicalConnectorVM> GetConnectionMap(LogicalDeviceVM device)
        {
            // collect the all connected corresponding conectors into hashmap
            // there key is netowrk connector ID,
            // value is corresponding connector
            Dictionary<string, LogicalConnectorVM> connectionMap = new Dictionary<string, LogicalConnectorVM>(device.LogicalConnectorsVM.Count());

            // Key is the device's own connector library ID and value is the peer it is linked to.
            // Unlinked connectors are skipped, and when two connectors share an ID only the first
            // is kept.
            foreach (LogicalConnectorVM con in device.LogicalConnectorsVM.Where(con => con.LinkedConnectorVM != null))
            {
                if (!connectionMap.ContainsKey(con.LibraryId))
                {
                    connectionMap.Add(con.LibraryId, con.LinkedConnectorVM);
                }
            }

            return connectionMap;
        }

        /// <summary>
        /// filter owner is filter, which filter the consumers
        /// created acordinity with filter owner
        /// </summary>
        /// <param name="ownerFilter"></param>
        /// <returns></returns>
        private List<Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>> GetResourcesMap(LogicalDeviceVM device, ObjectM ownerFilter = null)
        {
            // Tuple items: 1 resource name, 2 true when the resource lives in the global checker
            // of this tree, 3 slot owner, 4 users of the slot, 5 slot position within the same
            // owner, 6 whether the resource is multi-user.
            List<Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>> resourcesMap = new List<Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>>();

            // collect the all connected consumers ...
            foreach (ResourceCheckerM.Resource res in device.ResourceChecker.Resources)
            {

                foreach (ResourceCheckerM.ResourceSlot slot in res.OwnerUserSlots)
                {
                    if (slot.HasAnyUser())
                    {
                        if (ownerFilter == null || slot.Owner == ownerFilter)
                        {
                            // Position of this slot among the slots of the same owner, not among
                            // all slots. Example: if the owner holds slots at indices 2, 5 and 7
                            // and this is index 5, the stored position is 1. ResolveResources uses
                            // it to pick the matching slot of the new owner.
                            int slotOwnerPos = res.OwnerUserSlots.Where(s => s.Owner == slot.Owner).ToList().IndexOf(slot);
                            resourcesMap.Add(new Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>(res.Name, false, slot.Owner, slot.GetAllUsers(), slotOwnerPos, res.IsMultiUser));
                        }
                    }
                }
            }

            //... and also we need the ServiceUsers
            if (ResourceChecker != null)
            {
                foreach(ResourceCheckerM.Resource res in ResourceChecker.Resources)
                {
                    foreach (ResourceCheckerM.ResourceSlot slot in res.OwnerUserSlots)
                    {
                        if (slot.HasAnyUser())
                        {
                            if (ownerFilter == null || slot.Owner == ownerFilter)
                            {
                                int slotOwnerPos = res.OwnerUserSlots.Where(s => s.Owner == slot.Owner).ToList().IndexOf(slot);
                                resourcesMap.Add(new Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>(res.Name, true, slot.Owner, slot.GetAllUsers(), slotOwnerPos, res.IsMultiUser));
                            }
                        }
                    }
                }
            }
            return resourcesMap;
        }

        /// <summary>
        /// Moves every slave device, then every other non-connector child, from oldDevice to
        /// newDevice. Connectors stay behind. The out list gathers the peer connectors that were
        /// linked to the old device's slaves, so the caller can reconnect them to the new device.
        /// </summary>
        private static void CaptureDeviceChildren(LogicalDeviceVM newDevice, LogicalDeviceVM oldDevice, out IList<LogicalConnectorVM> connectedPeripheralsConnectorsOnNotCapturedSlaves)
        {
            bool limitedDevice = false;
            int limitDevice = 0;

            connectedPeripheralsConnectorsOnNotCapturedSlaves = new List<LogicalConnectorVM>();

            IEnumerable<ObjectVM> childrenNotConn = oldDevice.ChildrenVMReadOnly.Where(child => !(child is LogicalConnectorVM));

            List<ObjectVM> children = LogicalElementVM.SortObjectsByResourceDependencies(newDevice, childrenNotConn).ToList();

            // limitDevice ends up as the number of slave devices among the children, and
            // limitedDevice is true only when there is at least one. Slaves are removed from the
            // list before the last loop. So that loop checks the first limitDevice of the
            // remaining children with CanAttachChild and attaches the rest without a resource
            // check. Example: 2 slaves and 5 other children means 2 checked attaches and 3
            // unchecked ones. With no slaves, every child is checked.
            foreach (LogicalDeviceVM child in children.OfType<LogicalDeviceVM>().ToArray())
            {
                if(limitedDevice == false)
                {
                    limitDevice = children.OfType<LogicalDeviceVM>().ToArray().Count();
                }

                if (limitDevice > 0)
                {
                    limitedDevice = true;
                }
            }

            // Slaves that have IDP_LogDevAddr, sorted ascending by that address. The source is a
            // fixed array, so this sequence does not change while the children list is reordered
            // below.
            IOrderedEnumerable<LogicalDeviceVM> ordered = children.OfType<LogicalDeviceVM>().ToArray().Where(o => o.HasDynamicProperty("IDP_LogDevAddr")).OrderBy(o => (int)o["IDP_LogDevAddr"]);
            int childrenCount = children.Count;
            // Each addressed slave, in address order, is moved to the end of the list; it is found
            // by Name. After a move, the non-device items that slid into index j are also rotated
            // to the end until a device sits at j again. Example: addresses 3 and 1 put the slave
            // with address 1 before the slave with address 3 at the tail.
            for (int i = 0; i < ordered.Count(); i++)
            {
                for (int j = 0; j < childrenCount; j++)
                {
                    
                    if (children.ElementAt(j).GetType() == typeof(LogicalDeviceVM) && ordered.ElementAt(i).Name == children.ElementAt(j).Name)
                    {
                        ObjectVM temp = children.ElementAt(j);
                        children.RemoveAt(j);
                        children.Add(temp);
                        while (children.ElementAt(j).GetType() != typeof(LogicalDeviceVM))
                        {
                            temp = children.ElementAt(j);
                            children.RemoveAt(j);
                            children.Add(temp);
                        }
                    }
                }
            }

            bool childMoved = false;
            // Slaves are moved first and in the order above, before any other child is captured. A
            // slave the new device rejects stays on the old device and is dropped from the list
            // either way.
            foreach(LogicalDeviceVM slaveChild in children.OfType<LogicalDeviceVM>().ToArray())
            {
                childMoved = true;

                if(newDevice.CanAttachChild(slaveChild))
                {
                    oldDevice.DetachChildWithoutComment(slaveChild);
                    newDevice.AttachChild(slaveChild, false);
                }
                children.Remove(slaveChild);
            }
            // This warning is shown whenever the old device had at least one slave, even if none
            // could be attached.
            if (childMoved)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_Warning_Moduladdress_Changing"),
                    "IDS_Moduladdress_Changing",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }

            // This reads oldDevice.SlaveChildren after the move, so it holds only the slaves that
            // were not captured. Their linked peers become the list handed back to the caller.
            IEnumerable<LogicalDeviceVM> devices = oldDevice.SlaveChildren;

            // collect all peripheral's connectors connected to the slaves
            foreach (var item in devices)
            {
                foreach (var con in item.LogicalConnectorsVM.Where(con => con.LinkedConnectorVM != null))
                {
                    connectedPeripheralsConnectorsOnNotCapturedSlaves.Add(con.LinkedConnectorVM);
                }
            }

            int i1 = 0;

            foreach (ObjectVM child in children.ToArray())
            {
                if (i1 <= limitDevice - 1 || !limitedDevice)
                {
                    // If the new device refuses a child that goes through the check, the child is
                    // dropped from the list and left on the old device, so it is deleted along
                    // with it.
                    if (newDevice.CanAttachChild(child))
                    {
                        // A network that is not in oldDevice.NetworkChildren is attached to the
                        // new device without a detach from the old one.
                        bool netowrkNotAddedYet = child is NetworkVM
                                                && !oldDevice.NetworkChildren.Contains(child);

                        if (!netowrkNotAddedYet) // detach all childen except newly created networks
                        {
                            oldDevice.DetachChild(child);
                        }
                        newDevice.AttachChild(child, false);

                        // handle changed parrent events
                        child.OnCapturedByNewDevice();
                    }
                    children.Remove(child);
                }
                else
                {
                    bool netowrkNotAddedYet = child is NetworkVM
                                                && !oldDevice.NetworkChildren.Contains(child);

                    if (!netowrkNotAddedYet) // detach all childen except newly created networks
                    {
                        oldDevice.DetachChild(child);
                    }
                    newDevice.AttachChildWithoutResourcesCheck(child, false);

                    // handle changed parrent events
                    child.OnCapturedByNewDevice();

                    children.Remove(child);
                }

                i1++;
            }
        }


        /// <summary>
        /// set preferred connection for slaves with same
        /// conection point ID
        /// </summary>
        /// <param name="connectionMap"></param>
        /// <param name="forDevice"></param>
        /// <param name="masterDevice"></param>
        private static void SetPreferredConnectors(Dictionary<string, LogicalConnectorVM> connectionMap,
                                                   LogicalDeviceVM forDevice,
                                                   LogicalDeviceVM masterDevice,
                                                   IEnumerable<LogicalConnectorVM> connectorsToAutoConnect)
        {
            // delete abandoned allready detached connectors from connection map
            foreach (KeyValuePair<string, LogicalConnectorVM> item in connectionMap.ToArray())
            {
                if (item.Value.ParentVM == null)
                {
                    connectionMap.Remove(item.Key);
                }
            }

            // Pass 1: a new connector gets the old peer with the same library connector ID, if
            // that peer is now unlinked and compatible. Matched entries are removed so each peer
            // is used only once.
            foreach (LogicalConnectorVM c in forDevice.LogicalConnectorsVM)
            {
                LogicalConnectorVM oldCon;

                connectionMap.TryGetValue(c.LibraryId, out oldCon);

                if (oldCon != null && oldCon.LinkedConnectorVM == null && oldCon.CanConnectWith(c))
                {
                    c.PreferredConnectorToAutoConnect = oldCon;
                    connectionMap.Remove(c.LibraryId); //remove it so it cant be used vice versa
                }
            }

            // trying resolve not mappable connectors
            foreach (KeyValuePair<string, LogicalConnectorVM> item in connectionMap.ToArray())
            {
                LogicalConnectorVM oldCon = item.Value;

                IEnumerable<LogicalConnectorVM> similarFreeMasterConnectors = masterDevice.GetFreeDeviceConnectors(oldCon, true)
                                                        .Where(devCon => devCon.PreferredConnectorToAutoConnect == null);

                if (similarFreeMasterConnectors.Any())
                {
                    similarFreeMasterConnectors.First().PreferredConnectorToAutoConnect = oldCon;
                    connectionMap.Remove(item.Key);
                }
            }

            // Pass 3: the extra connectors are offered the same way, but only those still in the
            // logical tree. These are not taken out of any map, so one may be chosen more than
            // once.
            if (connectorsToAutoConnect != null)
            {
                foreach (LogicalConnectorVM conToConn in connectorsToAutoConnect)
                {
                    if (conToConn.ParentVM != null) // accept just conectors which are in logical tree
                    {
                        IEnumerable<LogicalConnectorVM> possibleFreeMasterCons = masterDevice.GetFreeDeviceConnectors(conToConn, true).Where(devCon => devCon.PreferredConnectorToAutoConnect == null);
                        if (possibleFreeMasterCons.Any())
                        {
                            possibleFreeMasterCons.First().PreferredConnectorToAutoConnect = conToConn;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// resolve the resource, which are mapped in resourceMap map
        /// if some resource with name resName exists, connect all consumers
        /// to first empty slots of this resource
        /// </summary>
        /// <param name="masterDevice"></param>
        /// <param name="resourcesMap"></param>
        /// <param name="newDevice"></param>
        /// <param name="oldDevice"></param>
        private void ResolveResources(LogicalDeviceVM masterDevice, 
                                      List<Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool>> resourcesMap, 
                                      LogicalDeviceVM newDevice, 
                                      LogicalDeviceVM oldDevice)
        {
            bool serviceUserConnectWarning = false;

            ResourceCheckerM localResCheck = masterDevice.ResourceChecker;
            ResourceCheckerM globalResCheck = ResourceChecker;

            List<ObjectM> modulesToDelete = new List<ObjectM>();

            List<Tuple<string, ResourceCheckerM, ObjectM>> resourcesToConnectBack = new List<Tuple<string, ResourceCheckerM, ObjectM>>(resourcesMap.Count());

            // connect all consumers and servicies to corresponding resource
            List<string> addedResNamesLocal = new List<string>();
            List<string> addedResNamesGlobal = new List<string>();

            foreach (Tuple<string, bool, ObjectM, IEnumerable<ObjectM>, int, bool> resInfo in resourcesMap.ToArray())
            {
                string resName = resInfo.Item1;
                bool isServiceUsers = resInfo.Item2;
                ObjectM ownerM = resInfo.Item3;
                IEnumerable<ObjectM> consumersM = resInfo.Item4;
                int ownerPos = resInfo.Item5;
                bool isMultiUserRes = resInfo.Item6;

                // Slots owned by the replaced device must be looked up under the new device's
                // model, because the old model no longer owns anything after the replacement.
                ownerM = ownerM == oldDevice.Model ? newDevice.Model : ownerM;

                // if need conenct to global or local resource checker
                ResourceCheckerM resCheckUsed = isServiceUsers ? globalResCheck : localResCheck;

                if (resCheckUsed.ContainsResource(resName)) // if there is resource we have to connect to
                {
                    ResourceCheckerM.Resource res = resCheckUsed.GetResource(resName);
                    List<ResourceCheckerM.ResourceSlot> slots = res.OwnerUserSlots.Where(s => s.Owner == ownerM).ToList();

                    // First choice: connect each consumer back to the new owner's slot at the same
                    // owner-relative position. Consumers whose ParentM is null are skipped because
                    // they are no longer in the tree.
                    if (ownerPos < slots.Count && ownerPos >= 0)
                    {
                        ResourceCheckerM.ResourceSlot sameOwnerSlot = slots[ownerPos];
                        int slotForConnectPos = res.OwnerUserSlots.IndexOf(sameOwnerSlot);

                        foreach (ObjectM consumer in consumersM.Where(u => u.ParentM != null))
                        {
                            if (!sameOwnerSlot.HasUser(consumer))
                            {
                                if (sameOwnerSlot.IsSlotFree(consumer))
                                {
                                    res.ConnectUser(consumer, slotForConnectPos);
                                    if (resCheckUsed == localResCheck)
                                    {
                                        addedResNamesLocal.Add(resName);
                                    }
                                    else
                                    {
                                        addedResNamesGlobal.Add(resName);
                                    }
                                }
                                else
                                {
                                    // A consumer that does not fit its original slot is kept for
                                    // the fallback pass, which takes any free slot.
                                    resourcesToConnectBack.Add(new Tuple<string, ResourceCheckerM, ObjectM>(resName, resCheckUsed, consumer));
                                }
                            }
                        }
                    }
                    else if(oldDevice.InstanceLogicalType == newDevice.InstanceLogicalType)
                    {
                        res = resCheckUsed.GetResource(resName);
                        slots = res.OwnerUserSlots.ToList();

                        // replace with master or expansion that have the same slave count (e.x. D12TN)
                        if (ownerPos >= 0 && slots.Count > 0 && ownerPos < slots.Count)
                        {
                            ResourceCheckerM.ResourceSlot sameOwnerSlot = slots[ownerPos];
                            int slotForConnectPos = res.OwnerUserSlots.IndexOf(sameOwnerSlot);

                            foreach (ObjectM consumer in consumersM.Where(u => u.ParentM != null))
                            {
                                if (!sameOwnerSlot.HasUser(consumer))
                                {
                                    if (sameOwnerSlot.IsSlotFree(consumer))
                                    {
                                        res.ConnectUser(consumer, slotForConnectPos);
                                        if (resCheckUsed == localResCheck)
                                        {
                                            addedResNamesLocal.Add(resName);
                                        }
                                        else
                                        {
                                            addedResNamesGlobal.Add(resName);
                                        }
                                    }
                                    else
                                    {
                                        resourcesToConnectBack.Add(new Tuple<string, ResourceCheckerM, ObjectM>(resName, resCheckUsed, consumer));
                                    }
                                }
                            }
                        }
                    }
                    else // replace with simple master or expansion (e.x. PZC11R -> D12TN)
                    {
                        serviceUserConnectWarning = true;

                        foreach (ObjectM consumer in consumersM.Where(u => u.ParentM != null))
                        {
                            resourcesToConnectBack.Add(new Tuple<string, ResourceCheckerM, ObjectM>(resName, resCheckUsed, consumer));
                        }
                    }
                }
                else // there is no resource to connect to -> delete all device users
                {
                    foreach (ObjectM consumer in consumersM.Where(u => u.ParentM != null))
                    {
                        if (Commands.Commands.ChangeDevGroupCommand.IsExecuting)
                        {
                            LogicalElementM logUser = consumer as LogicalElementM;

                            if (logUser != null)
                            {
                                LibraryRequirement req = logUser.Requirements.FirstOrDefault(req1 => req1.ResourceName == resName);

                                if (req != null && req.IsDevGroupRequirement)
                                {
                                    continue; // skip reqirements that comes from complex device group
                                }
                            }
                        }
                        modulesToDelete.Add(consumer);
                    }
                }
            }

            if (serviceUserConnectWarning)
            {
                string[] msgText = { LocalizationMgr.GetString("IDS_Warning_FieldbusBits", true) };
                MessageBoxResult answer = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msgText[0], "IDS_Replace", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            // remove bad users
            foreach (ObjectM module in modulesToDelete)
            {
                ObjectVM toDelete = masterDevice.GetDescendantByModel(module);

                if (toDelete != null)
                {
                    toDelete.DoDelete();
                }
            }

            // Fallback pass: each leftover consumer takes the first free slot of its resource. If
            // there is no free slot, or the resource is gone, it stays unconnected.
            foreach (Tuple<string, ResourceCheckerM, ObjectM> resClVMTriple in resourcesToConnectBack)
            {
                string resName = resClVMTriple.Item1;
                ResourceCheckerM resCheckUsed = resClVMTriple.Item2;
                ObjectM consumer = resClVMTriple.Item3;

                if (resCheckUsed.ContainsResource(resName))
                {
                    ResourceCheckerM.Resource res = resCheckUsed.GetResource(resName);
                    int[] freeSLotsPos = res.GetFreeSlotsPositions(consumer);

                    if (freeSLotsPos.Any())
                    {
                        res.ConnectUser(consumer, freeSLotsPos.First());
                        if (resCheckUsed == localResCheck)
                        {
                            addedResNamesLocal.Add(resName);
                        }
                        else
                        {
                            addedResNamesGlobal.Add(resName);
                        }
                    }
                }
            }

            // Change events are raised once per checker after all connections are made, not once
            // per user. The name lists can contain duplicates.
            if (addedResNamesLocal.Any())
            {
                localResCheck.OnChanged(new ResourceCheckerM.ResourceCheckerChangeType[] { ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser }, addedResNamesLocal);
            }
            if (addedResNamesGlobal.Any())
            {
                globalResCheck.OnChanged(new ResourceCheckerM.ResourceCheckerChangeType[] { ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser }, addedResNamesGlobal);
            }

            // Last sweep over the master's direct logical items: an item is deleted when it needs
            // at least one slot of a resource that is now missing from the checker its requirement
            // points to. Requirements flagged OnlyIfResourceExists never cause a delete.
            foreach (LogicalItemVM logicalItem in masterDevice.ChildrenVMReadOnly.OfType<LogicalItemVM>().ToArray())
            {
                IEnumerable<LibraryRequirement> requirements = logicalItem.ModelAsLogicalItemM.Requirements;

                bool shouldDelete = false;

                foreach (var requirement in requirements)
                {
                    ResourceCheckerM resChck = requirement.CheckOnRootLogicalTree ? globalResCheck : localResCheck;

                    int itemNeedResourceCount = logicalItem.GetNeededResourceSlotsCountFromRequirement(requirement.ResourceName);

                    if (itemNeedResourceCount > 0 && !requirement.OnlyIfResourceExists && !resChck.ContainsResource(requirement.ResourceName))
                    {
                        shouldDelete = true;
                    }

                }

                if (shouldDelete)
                {
                    logicalItem.DoDelete();
                }
            }

        }


        /// <summary>
        /// copy all propeties of old device to new device
        /// </summary>
        /// <param name="newDev"></param>
        /// <param name="oldDev"></param>
        private static void CopyProperties(LogicalDeviceVM newDev, LogicalDeviceVM oldDev)
        {
            // Only properties flagged CopyAtReplacingDevice are copied. A non-enum property takes
            // the old value as is. An enum property takes it only when the value is a string the
            // new enum offers; otherwise the new device keeps its default.
            foreach (var prop in oldDev.ModelAsLogicalDeviceM.ElementData.Properties
                    .Where(prop => prop.Value.LibraryProperty != null 
                    && prop.Value.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.CopyAtReplacingDevice))
                    .Select(prop => prop.Value))
            {
                object propValue = oldDev[prop.Id];

                BaseProperty newProp = newDev.ModelAsElementObjectM.Property(prop.Id);

                if (newProp != null)
                {
                    PropertyEnum newPropEn = newProp as PropertyEnum;
                    if (newPropEn == null || (propValue is string && newPropEn.HasValue((string)propValue)))
                    {
                        newProp.Value = oldDev[prop.Id];
                    }
                }
            }

            // Called after the copy so the network scheme reflects the copied network settings.
            newDev.RootDocument.GetSchemeChildByType(SchemeTypeM.Network).UpdateVisibility();
        }

        /// <summary>
        /// Copy all networks from old device which are supported by new device
        /// and which arent set to "None"
        /// </summary>
        /// <param name="newDev"></param>
        /// <param name="oldDev"></param>
        private static void HandleNetworks(LogicalDeviceVM newDev, LogicalDeviceVM oldDev)
        {
            // delete all networks which isnt supported by nwew master
            // or is set on none
            foreach (NetworkVM net in oldDev.NetworkChildren.ToArray())
            {
                if (newDev.IsNetworkEnabled(net.NetworkKind))
                {
                    PropertyEnum networkProp = newDev.GetProperty(NetworkVM.GetNetworkPropertyName(net.NetworkKind)) as PropertyEnum;
                    if(networkProp == null || networkProp.HasValue(net.LibraryId))
                    {
                        continue;
                    }
                }
                net.DoDelete();
            }

            //delete all new networeks whos kind is equal to existing 
            // networks in new device
            // (networks are previously copyed from old devcie to new)
            foreach (NetworkVM net in oldDev.NetworkChildren.SelectMany(oldNetwork => newDev.NetworkChildren.Where(net => net.NetworkKind == oldNetwork.NetworkKind).ToArray()))
            {
                net.DoDelete();
            }
        }

        private IEnumerable<IHasResourceCheckerVM> GetObjectsWithResourceChecker()
        {
            yield return this;

            foreach(var masterDev in RealMasterDevicesVM)
            {
                yield return masterDev;
            }
        }

        private void ResourceCheckerWasModifiedEvent(object sender, ResourceCheckerM.ResourceEventArgs e)
        {
            // Auto-connect runs again only on changes that can free or create slots. The library
            // view is refreshed on every change.
            if (e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.AddedResources) ||
                e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.ConditionChangedToTrue) ||
                e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.RemovedResources) ||
                e.ContainsChange(ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser))
            {
                foreach (LogicalElementVM childItem in ChildrenVMReadOnly.OfType<LogicalElementVM>())
                {
                    childItem.AutoConnectRequirements(true, e.ChangedResourcesNames);
                }
            }
            RootDocument?.UpdateLibraryView();
        }
    }
}
