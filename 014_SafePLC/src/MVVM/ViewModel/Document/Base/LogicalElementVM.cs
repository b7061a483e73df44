/*
 * Holds the view-model state shared by every element in the logical tree. It wraps a
 * LogicalElementM and owns the visual element view models that draw it on sheets, which it reuses
 * from or builds into the model-to-view-model map during construction. Lifecycle calls (reference
 * resolution, loading, language change, property updates, browser filtering) and state changes
 * (name, bad state, selection) are pushed on to those visual elements, and bad state also goes to
 * the owning device and parent. It also walks the parent chain to find devices and sheet owners,
 * checks resource requirements before a logical child is attached, and expands bracketed property
 * paths in assembly-code templates into the values they point at.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Collections;

using System.Windows;
using System.Windows.Media;

using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.UndoFw;

using SafePLC.MVVM.Model;

using ConnectionClassLibrary;


namespace SafePLC.MVVM.ViewModel.Document.Base
{
    internal abstract partial class LogicalElementVM : ElementObjectVM, IPastableVM
    {
        /// <summary>
        /// Visual elements are wired up only when a map is supplied. Each visual model is matched
        /// to the view model already registered for it, or a new one is created, and the result is
        /// linked back to this element. Connectors are handled here only while a document is
        /// opening or the model is being rebuilt from a stored object. In any other construction
        /// path, this constructor does not call HandleConnectors.
        /// </summary>
        protected LogicalElementVM(LogicalElementM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview)
            : base(model, modelToViewModelMap, isPreview)
        {
            this.IsRenamingAllowed = true;

            if (modelToViewModelMap != null)
            {
                foreach (VisualElementM vem in model.VisualElementsM)
                {
                    VisualElementVM vevm;

                    // A mapped entry is reused only when it really is a VisualElementVM. Any other
                    // kind of entry for the same model falls through to creating a fresh view
                    // model.
                    if (modelToViewModelMap.ContainsKey(vem) && modelToViewModelMap[vem] is VisualElementVM)
                    {
                        vevm = modelToViewModelMap[vem] as VisualElementVM;
                    }
                    else
                    {
                        // The cast assumes CreateInstance yields a VisualElementVM for a
                        // VisualElementM. Any other result throws InvalidCastException here.
                        vevm = (VisualElementVM)ObjectVM.CreateInstance(vem, null, modelToViewModelMap, false);
                    }

                    _visualElementsVM.Add(vevm);
                    // The back reference lets each visual element reach its logical owner; it is
                    // set for reused and newly created view models alike.
                    vevm.LogicalElementVM = this;
                }
            }

            if (DocumentVM.IsOpening || this.Model.IsCreatingFromStoredObject)
            {
                this.HandleConnectors();
            }
        }

        // Collections.
        private readonly UndoObservableCollection<VisualElementVM> _visualElementsVM = new UndoObservableCollection<VisualElementVM>();

        // State.
        private string _state = string.Empty;

        public IEnumerable<VisualElementVM> VisualElementsVM
        {
            get
            {
                // Callers get the collection typed as IEnumerable, so the usual way to change it
                // is through this class.
                return _visualElementsVM;
            }
        }

        public IEnumerable<VisualItemVM> VisualItemsVM
        {
            get
            {
                // Filtered lazily on every enumeration, so the result always reflects the
                // collection's current contents.
                return _visualElementsVM.OfType<VisualItemVM>();
            }
        }

        // Property paths replacements.
        private Dictionary<string, LogicalElementVM> _propertyPathReplacements = null;
        public Dictionary<string, LogicalElementVM> PropertyPathReplacements
        {
            get
            {
                return this._propertyPathReplacements;
            }

            set
            {
                this._propertyPathReplacements = value;
            }
        }

        public string InstanceLogicalType
        {
            get
            {
                return this.ModelAsLogicalElementM.InstanceLogicalType;
            }
        }

        /// <summary>
        /// The resources whose slots follow the compilation order of the blocks.
        /// </summary>
        public List<LibraryResource> GetResourcesTiedToCompilationOrder()
        {
            // Keeps only resources whose TiedToCompilationOrder has a value. A new list is
            // returned each call, and it is empty when no resource qualifies.
            return ModelAsLogicalElementM.Resources.Where(reso => reso.TiedToCompilationOrder.HasValue).ToList();
        }

        public List<string> GetResourcesTiedToLogDevAddr()
        {
            List<string> resources = new List<string>();
            // Iterates over an array snapshot of the resources. Names are collected in resource
            // order, and the result is an empty list when none are tied to a logical device
            // address.
            foreach (LibraryResource reso in ModelAsLogicalElementM.Resources.ToArray())
            {
                if (reso.TiedToLogDevAddr)
                {
                    resources.Add(reso.Name);
                }
            }
            return resources;
        }

        public override string Name
        {
            set
            {
                // Only the setter is overridden, so reads still go through the base getter. The
                // base value is stored first so that visual elements raising their name properties
                // read the new name.
                base.Name = value;

                foreach (VisualElementVM vitem in this.VisualElementsVM)
                {
                    vitem.RaiseAllNamesProperties();
                }

                // IsConnectedToFunctionalOutput scans every visual connector, so the functional
                // output table is refreshed only when this element actually feeds such an output.
                if (IsConnectedToFunctionalOutput)
                    MainVM.Singleton.FunctionalOutputTableVM.Refresh();
            }
        }

        public override bool IsInBadState
        {
            get
            {
                return base.IsInBadState;
            }

            set
            {
                // Returning early on an unchanged value matters because the refresh calls below
                // can come back into this setter. Without the guard, the element and its
                // neighbours could keep re-triggering one another.
                if (base.IsInBadState == value)
                {
                    return;
                }

                base.IsInBadState = value;

                // Only visual elements whose own flag disagrees with the new value are asked to
                // recompute their state.
                foreach (VisualElementVM vitem in this.VisualElementsVM)
                {
                    if (vitem.IsInBadState != value)
                    {
                        vitem.RefreshState(true);
                    }
                }

                if (this.ParentDeviceVM != null && this.ParentDeviceVM.IsInBadState != value)
                {
                    this.ParentDeviceVM.RefreshState(true);
                }

                // The direct parent is refreshed separately only when it is not the device handled
                // just above. This keeps the same object from being refreshed twice.
                if (this.ParentDeviceVM != this.ParentVM && this.ParentVM.IsInBadState != value)
                {
                    this.ParentVM.RefreshState(true);
                }
            }
        }

        public override bool IsSelected
        {
            get
            {
                return this._isSelected;
            }

            set
            {
                if (this._isSelected == value)
                {
                    return;
                }

                // The old and new values are recorded with the undo framework before the field
                // changes, so the selection change can be reverted.
                Undo.OnChangingField(this, "_isSelected", this._isSelected, value, false, false);
                this._isSelected = value;

                // Every visual element raises its own IsSelected notification, and only then does
                // this element raise its own.
                foreach (VisualElementVM e in this.VisualElementsVM)
                {
                    e.RaisePropertyChangedPublic("IsSelected");
                }

                this.RaisePropertyChanged("IsSelected");
            }
        }

        public LogicalElementM ModelAsLogicalElementM
        {
            get
            {
                // This returns null if the wrapped model is not a LogicalElementM, and several
                // members below dereference it without a check.
                return this.Model as LogicalElementM;
            }
        }

        public override Type[] SupportedChildTypes
        {
            get
            {
                // A new array is allocated on every read; it lists logical elements and logical
                // connectors as acceptable children.
                return new Type[] { typeof(LogicalElementVM), typeof(LogicalConnectorVM) };
            }
        }

        public override ImageSource Icon
        {
            get
            {
                // With no library definition there is no icon, and callers receive null.
                if (this.ModelAsLogicalElementM.GetDefinition() == null)
                {
                    return null;
                }

                return this.ModelAsLogicalElementM.GetDefinition().GetIcon();
            }
        }

        public override double IconSize
        {
            get
            {
                // Logical elements always report a fixed icon size of 16.
                return 16.0;
            }
        }

        public string IconFullPathUri
        {
            get
            {
                if (this.ModelAsLogicalElementM.GetDefinition() == null)
                {
                    return null;
                }

                return this.ModelAsLogicalElementM.GetDefinition().GetIconFullPathUri();
            }
        }

        // Default profile if any of the element's constructor's choices has a corresponding one
        private string _defaultProfileName;
        public string DefaultProfileName
        {
            get
            {
                return _defaultProfileName;
            }

            set
            {
                _defaultProfileName = value;
            }
        }

        public override string DefaultNameIDS
        {
            get
            {
                LibraryObject def = this.ModelAsLogicalElementM.GetDefinition();
                // This returns the unlocalised display-name key, or the literal "NULL" when no
                // library definition exists. LibraryName below is the localised counterpart.
                return def != null ? def.DisplayName : "NULL";
            }
        }

        public string LibraryName
        {
            get
            {
                LibraryObject def = this.ModelAsLogicalElementM.GetDefinition();
                return def == null ? "NULL" : LocalizationMgr.GetString(def.DisplayName, true);
            }
        }

        public IEnumerable<LogicalConnectorVM> LogicalConnectorsVM
        {
            get
            {
                // Connectors are ordinary children of this element, picked out by type from the
                // read-only child list.
                return this.ChildrenVMReadOnly.OfType<LogicalConnectorVM>();
            }
        }

        // NOTE: this property is just for logical objects, use this most typically when there is only one master device 
        //       available in the tree simultaneously.
        public LogicalDeviceVM RootAsMasterDevice
        {
            get
            {
                // The walk climbs until the next parent is missing or is the LogicalTreeVM, which
                // stops at the top-level node directly under the tree. For example, item → device
                // B → device A → tree yields device A, while ParentDeviceVM would yield B.
                ObjectVM current = this;
                while (current.ParentVM != null && !(current.ParentVM is LogicalTreeVM))
                {
                    current = current.ParentVM;
                }

                // If the top node is not a device, or the chain breaks before reaching the tree,
                // no master device exists and null is returned.
                if (!(current is LogicalDeviceVM))
                {
                    // Detached logical child.
                    return null;
                }
                return current as LogicalDeviceVM;
            }
        }

        public bool IsFastChannelEnabled()
        {
            // Fast channel counts as disabled for a detached element. The root is located twice
            // here, once for the null check and once for the call.
            return RootAsMasterDevice != null && RootAsMasterDevice.IsFastChannelSchemeEnabled();
        }

        public LogicalDeviceVM ParentDeviceVM
        {
            get
            {
                // This finds the nearest device ancestor, unlike RootAsMasterDevice, which goes
                // all the way to the top-level device.
                return this.GetFirstAncestorAs<LogicalDeviceVM>(false, null);
            }
        }

        public ISheetOwnerVM ParentSheetOwner
        {
            get
            {
                //===============================================
                // Find parent ISheetOwner device 
                //===============================================
                ObjectVM parent = this.ParentVM;
                while (parent != null)  {
                    if (parent is ISheetOwnerVM) {
                        return (ISheetOwnerVM) parent;
                    }
                    else {
                        parent = parent.ParentVM;
                    }
                }
                
                return null;
            }    
        }

        public LogicalDeviceVM PeripheralParent
        {
            get
            {
                // Unlike ParentSheetOwner, this search includes the element itself. A Master or
                // Complex device therefore returns itself.
                LogicalElementVM current = this;
                while (current != null)
                {
                    LogicalDeviceVM device = current as LogicalDeviceVM;
                    if (device != null)
                    {
                        if (device.DevType == LogicalDeviceTypeM.Master || device.DevType == LogicalDeviceTypeM.Complex)
                        {
                            return device;
                        }
                    }

                    // The walk stops with null as soon as a parent is not a LogicalElementVM.
                    // Devices above a non-logical parent are never found.
                    current = current.ParentVM as LogicalElementVM;
                }
                return null;
            }
        }

        public ElementData ElementData
        {
            get
            {
                return ModelAsLogicalElementM.ElementData;
            }
        }
        
        public bool IsDevice
        {
            get
            {
                return this is LogicalDeviceVM;
            }
        }

        public bool IsPeripheral
        {
            get
            {
                // Only logical items can be peripherals, and for them the decision rests on the
                // instance logical type. Every other subclass reports false.
                if (this is LogicalItemVM)
                {
                    return Constants.IsPeripheral(InstanceLogicalType);
                }

                return false;
            }
        }

        public bool IsTerminal
        {
            get
            {
                // Both input and output terminal view models count as terminals.
                return this is LogicalTerminalInVM || this is LogicalTerminalOutVM;
            }
        }

        public override bool IsDocSelSetFriendly
        {
            get
            {
                return true;
            }
        }

        protected virtual bool CanConnectResourcesOnlyToParentSlots
        {
            get
            {
                // By default, resources may connect to slots outside the parent; subclasses
                // override this to restrict them.
                return false;
            }
        }

        /// <summary>
        /// The list is rebuilt on every read, so bindings get a fresh result when
        /// ConnectedElementsVM change notifications are raised.
        /// </summary>
        public List<LogicalElementVM> ConnectedElementsVM { get { return GetAllConnectedLogElements(); } }

        public override bool IsLogicalObject
        {
            get
            {
                return true;
            }
        }

        public bool IsConnectedToFunctionalOutput
        {
            get
            {
                // Connectors without a connection are ignored. The result is true as soon as any
                // connection links to an element with the functional-output library ID.
                return GetAllVisConnectors()
                    .Where(connector => connector.ConnectionVM != null)
                    .Select(visualConnectorVm => visualConnectorVm.ConnectionVM.ConnectedElements)
                    .Any(connectedElements =>
                        connectedElements.Any(element => element.LibraryId == "IDE_Functional_Output_Functional"));
            }
        }

        public override void ResolveViewModelReferences(Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
        {
            // Only visual elements with no ParentVM are resolved here; those that already have a
            // parent are skipped. This forwarding happens before the base resolution runs.
            foreach (VisualElementVM vchild in this.VisualElementsVM)
            {
                if (vchild.ParentVM == null)
                {
                    vchild.ResolveViewModelReferences(modelToViewModelMap);
                }
            }

            base.ResolveViewModelReferences(modelToViewModelMap);
        }

        public override void OnLoaded()
        {
            // As in reference resolution, only visual elements with no ParentVM are loaded from
            // here, and that happens before the base load.
            foreach (VisualElementVM vchild in this.VisualElementsVM)
            {
                if (vchild.ParentVM == null)
                {
                    vchild.OnLoaded();
                }
            }

            base.OnLoaded();

            // State is refreshed last, after the visual elements and the base have finished
            // loading.
            this.RefreshState(true);
        }

        public override void OnLanguageChanged()
        {
            foreach (VisualElementVM vchild in this.VisualElementsVM)
            {
                // The language change reaches parentless visual elements first and then the rest
                // of the element through the base call.
                if (vchild.ParentVM == null)
                {
                    vchild.OnLanguageChanged();
                }
            }

            base.OnLanguageChanged();
        }

        public override void OnCapturedByNewDevice()
        {
            base.OnCapturedByNewDevice();

            // Once the element sits under a different device, its resource counts are recomputed
            // from its dynamic properties.
            this.UpdateAllResourcesCountsByDynamicProperties();
        }

        public virtual void OnLogicalLinkedConnectorChanged(LogicalConnectorVM changedConnector, LogicalConnectorVM oldLinkedConnector)
        {
            // This element's state is refreshed before its sibling connectors are adjusted.
            this.RefreshState(true);

            // NOTE: Make sure all touched connectors are disconnected.
            foreach (LogicalConnectorVM touchedBrother in LogicalConnectorsVM.Where(con => con.ModelAsLogicalConnectorM.CanConnectOnlyToSameElementAsLogConId == changedConnector.LibraryId))
            {
                if (changedConnector.LinkedConnectorVM == null)
                {
                    touchedBrother.Disconnect();
                    continue;
                }

                if (touchedBrother.LinkedConnectorVM == null)
                {
                    if (touchedBrother.OldLinkedConnectorId != Guid.Empty)
                    {
                        // The remembered link ID is searched for only among the connectors of the
                        // element that the changed connector now links to.
                        LogicalConnectorVM connect = changedConnector.LinkedConnectorVM.ParentLogicalElementVM.LogicalConnectorsVM.FirstOrDefault(logC => logC.Id == touchedBrother.OldLinkedConnectorId);
                        if (connect != null && touchedBrother.CanConnectWith(connect, true))
                        {
                            touchedBrother.ConnectTo(connect);
                        }
                    }
                }
                else if (changedConnector.LinkedConnectorVM.ParentLogicalElementVM != touchedBrother.LinkedConnectorVM.ParentLogicalElementVM)
                {
                    touchedBrother.Disconnect();
                }
            }

            // Notification is raised once at the end, after all sibling connectors have settled,
            // so ConnectedElementsVM is recomputed with their final links.
            RaisePropertyChangedPublic("ConnectedElementsVM");
        }

        public override void BringToView()
        {
            // An element without visual items has nothing to show, and the method does nothing.
            if (VisualItemsVM.Any())
            {
                VisualItemVM visualItemVm = null;
                SchemeVM activeSchemeVm = RootAsMasterDevice.ParentDocumentVM.ActiveSchemeVM;
                if (activeSchemeVm != null)
                {
                    foreach (VisualItemVM visualItem in VisualItemsVM)
                    {
                        // For the functional scheme, any visual item targeting it is accepted even
                        // if it is not on a sheet. For other active schemes, the item must also
                        // sit on a sheet. The first match in visual-item order wins.
                        if (activeSchemeVm.SchemeType == SchemeTypeM.Functional &&
                            visualItem.TargetScheme == activeSchemeVm.SchemeType)
                        {
                            visualItemVm = visualItem;
                            break;
                        }
                        else if (visualItem.ParentSheetVM != null &&
                                 activeSchemeVm.SchemeType == visualItem.TargetScheme)
                        {
                            visualItemVm = visualItem;
                            break;
                        }
                    }
                }

                if (visualItemVm != null)
                {
                    visualItemVm.BringToView();
                }
                else
                {
                    // With no active scheme or no match for it, the fallbacks are tried in order:
                    // network, then terminal, then any visible scheme. In every fallback the item
                    // must belong to both a sheet and a scheme.
                    VisualItemVM visToSelect = null;

                    // NOTE: Functional scheme is appropriate by default, but also check network and terminal scheme in the case of peripheral devices
                    SchemeVM networkScheme =
                        RootAsMasterDevice.ParentDocumentVM.GetSchemeChildByType(SchemeTypeM.Network);
                    // Network items are considered only while the network scheme is visible.
                    if (networkScheme != null && networkScheme.IsVisible)
                    {
                        visToSelect = VisualItemsVM.FirstOrDefault(visItem =>
                            visItem.ParentSheetVM != null &&
                            visItem.ParentSchemeVM != null &&
                            visItem.TargetScheme == SchemeTypeM.Network);
                    }

                    if (visToSelect == null)
                    {
                        // The terminal fallback does not check whether the terminal scheme is
                        // visible; it only requires a terminal target.
                        visToSelect = VisualItemsVM.FirstOrDefault(visItem =>
                            visItem.ParentSheetVM != null &&
                            visItem.ParentSchemeVM != null &&
                            visItem.TargetScheme == SchemeTypeM.Terminal);
                    }

                    if (visToSelect == null)
                    {
                        // The last fallback takes the first item on any visible scheme, whatever
                        // its target.
                        visToSelect = VisualItemsVM.FirstOrDefault(visItem =>
                            visItem.ParentSheetVM != null &&
                            visItem.ParentSchemeVM != null &&
                            visItem.ParentSchemeVM.IsVisible);
                    }

                    if (visToSelect != null)
                    {
                        visToSelect.BringToView();
                    }
                }
            }
        }

        public override string CheckChildForAttach(ObjectVM childVM)
        {
            // A base error wins, and the resource checks below run only when the base accepts the
            // child.
            string error = base.CheckChildForAttach(childVM);
            if (error != null)
            {
                return error;
            }

            // The resource checks apply only to logical element children; any other child type
            // passes once the base check succeeds.
            LogicalElementVM le = childVM as LogicalElementVM;

            if (le != null)
            {
                //=============================================================
                // For A & External logical objects check parent device Safe CPU's resources
                // for requirements and coupling
                // Do this only for the object's pasted / loaded for the first time
                // to avoid problems with already checked & connected objects (e.g. after part capturing)
                //=============================================================
                if (!this.Model.ChildrenM.Contains(childVM.Model))
                {
                    // The device-level check uses the nearest Master or Complex device, and it is
                    // skipped when that device has no ResourceChecker.
                    LogicalDeviceVM parentDevice = this.GetParentMasterOrComplexDevice();

                    string reqErrorDevResource;
                    if (parentDevice != null && 
                        parentDevice.ResourceChecker != null &&
                        !CheckRequirements(parentDevice, le, out reqErrorDevResource, false))
                    {
                        return reqErrorDevResource;
                    }
                }

                //=============================================================
                // For all logical objects check document's A&E&External resources
                // for requirements and coupling (for the moment if available)
                //=============================================================
                DocumentVM document = this.RootDocument;
                LogicalTreeVM logicalTree = document != null ? document.LogicalTreeVM : null;

                string reqErrorGlobResource;
                if (logicalTree != null && 
                    logicalTree.ResourceChecker != null &&
                    !CheckRequirements(logicalTree, le, out reqErrorGlobResource, false))
                {
                    return reqErrorGlobResource;
                }
            }

            // A null result means the child may be attached.
            return null;
        }

        public virtual void OnVisualChildAttachedToSheet(VisualItemVM visualChild)
        {
            //===============================================
            // Some logical objects now should react somehow if their visual child(ren) 
            // is/are attached to the sheet for the first time 
            // AND
            // are visible at the document, e.g.:
            // Module Components with Relay can create resistors ... 
            //===============================================
            this.RefreshState(true);
        }

        public override bool CanBeDeletedByUser
        {
            get
            {
                if (!base.CanBeDeletedByUser)
                {
                    return false;
                }
                
                // Deletion also requires every visual element to be off-sheet or on a writable
                // sheet. An element with no visual elements passes this test, because All is true
                // for an empty sequence.
                if (this.VisualElementsVM.All(visualElement => visualElement.ParentSheetVM == null || visualElement.ParentSheetVM.CanWrite))
                {
                    return true;
                }
                
                return false;
            }
        }

        public override bool IsItemMyVisualChild(SafePLC.MVVM.ViewModel.Browser.IBrowserItemVM item)
        {
            // The match is by reference among this element's own visual elements, and non-visual
            // browser items are rejected up front.
            return item.IsVisualObject && this.VisualElementsVM.Any(ch => ch == item);
        }

        /// <summary>
        /// Is called when visual child is about to detach from the sheet.
        /// </summary>
        /// <param name="visualChild">Visual child detaching.</param>
        public virtual void OnVisualChildDetachedFromSheet(VisualItemVM visualChild)
        {
        }

        public override void UpdateProperties(bool withChildrenArrayChildNumberFix = false)
        {
            // The update order matters. Base first, then property dependencies and properties
            // across the object tree, then the optional child-number fix, then every visual
            // element. Allowed-value overrides come last, so they are computed from the already
            // updated values.
            base.UpdateProperties(withChildrenArrayChildNumberFix);

            this.UpdatePropertyDependencesInObjectTree();
            this.UpdatePropertiesInObjectTree();

            if (withChildrenArrayChildNumberFix)
            {
                this.ChildrenArrayChildNumberFixInObjectTree();
            }

            // NOTE: Visual elements next.
            foreach (VisualElementVM ch in this.VisualElementsVM)
            {
                ch.UpdateProperties(withChildrenArrayChildNumberFix);
            }

            // Update allowed property values.
            this.UpdatePropertyOverridesInObjectTree();
        }

        public override void OnHiddenInBrowserByFilterChanged()
        {
            base.OnHiddenInBrowserByFilterChanged();

            // Unlike loading and reference resolution, the filter change reaches every visual
            // element, with or without a parent.
            foreach (VisualElementVM ve in this.VisualElementsVM)
            {
                ve.OnHiddenInBrowserByFilterChanged();
            }
        }

        public string GetAssemblyCode()
        {
            // The standard template is read from IDP_AssemblyCode, and the fast-channel variant
            // below from IDP_AssemblyCode_FC.
            return this.GetAssemblyCode("IDP_AssemblyCode");
        }

        public string GetAssemblyCodeFC()
        {
            return this.GetAssemblyCode("IDP_AssemblyCode_FC");
        }

        /// <summary>
        /// The code is expanded one bracket pair per pass, taking the first '(' and first ')' each
        /// time. A pass with a usable pair replaces "(path;options)" with the value found at that
        /// path, while stray, empty or reversed brackets are passed to ReplaceChar. The loop ends
        /// only after a pass finds neither '(' nor ')'. For example, "LD (In1;Add_EN)" where In1
        /// resolves to "I1.5" becomes "LD I1_EN.5".
        /// </summary>
        public void FillSymbolAddressAccordingConnectorsInAssemblyCode(ref string assemblyCode)
        {
            int iPocz;
            int iKon;

            bool bWasReplace = false;
            do
            {
                bWasReplace = false;

                iPocz = assemblyCode.IndexOf('(');
                iKon = assemblyCode.IndexOf(')');

                // A difference of 1 or less covers both "()" and a ')' that comes before the first
                // '('. Neither encloses a path, so each bracket found is handed to ReplaceChar on
                // its own.
                if (iPocz == -1 || iKon == -1 || (iKon - iPocz) <= 1)
                {
                    if (iPocz != -1)
                    {
                        ReplaceChar(ref assemblyCode, iPocz);
                        bWasReplace = true;
                    }

                    if (iKon != -1)
                    {
                        ReplaceChar(ref assemblyCode, iKon);
                        bWasReplace = true;
                    }
                }
                else
                {
                    //==================================================
                    // We have '(' and just after it not ')'
                    // so we have any property or command path 
                    //==================================================

                    string propPath = assemblyCode.Substring(iPocz + 1, iKon - iPocz - 1);

                    bool bAddEnabledPropertyOption = false;
                    bool bAdd_2xEN_1_PropertyOption = false;
                    bool bAdd_2xEN_2_PropertyOption = false;
                    bool bAddressNumber = false;

                    // Options follow the path after semicolons, as in "Out;Add_2xEN_1"; the first
                    // part is the path. Unrecognised options are ignored, and repeated ones only
                    // set the same flag again.
                    if (propPath.IndexOf(";") != -1)
                    {
                        string[] parts = propPath.Split(';');

                        if (parts.Length > 0)
                        {
                            propPath = parts[0];


                            for (int i = 1; i < parts.Length; i++)
                            {
                                if (parts[i] == "Add_EN")
                                {
                                    bAddEnabledPropertyOption = true;
                                }
                                else if (parts[i] == "Add_2xEN_1")
                                {
                                    bAdd_2xEN_1_PropertyOption = true;
                                }
                                else if (parts[i] == "Add_2xEN_2")
                                {
                                    bAdd_2xEN_2_PropertyOption = true;
                                }
                                else if (parts[i] == "AddressNumber")
                                {
                                    bAddressNumber = true;
                                }
                            }
                        }
                    }

                    //===================================================
                    // NOTE: property path xxx in between '(' and ')' found.
                    // Make sure it points at existing string property, 
                    // i) Substitute the propety or command value converted to string
                    // ii) Remove '(', xxx, ')'
                    // else i) Remove first '(' ii) Remove first ')'
                    //===================================================

                    ElementObjectVM propertyOwnerVM;
                    string ss;
                    // This resolves the path against this element; a null result means the path
                    // names nothing usable.
                    object o = this.GetValueFromPropertyPath(propPath, out propertyOwnerVM, out ss, true);
                    if (o == null)
                    {
                        // Error: property path points at nothing sensible.
                        ReplaceChar(ref assemblyCode, iPocz);
                        ReplaceChar(ref assemblyCode, iKon);
                    }
                    else
                    {
                        string s = o.ToString();
                        if (!String.IsNullOrEmpty(s))
                        {
                            // The options are mutually exclusive, in order of precedence: Add_EN,
                            // then either 2xEN option, then AddressNumber. Add_EN inserts "_EN"
                            // before the first dot, so "I1.5" becomes "I1_EN.5"; a value with no
                            // dot is left as is.
                            if (bAddEnabledPropertyOption)
                            {
                                int iPoint = s.IndexOf(".");
                                if (iPoint != -1)
                                {
                                    s = s.Substring(0, iPoint) + "_EN" + s.Substring(iPoint);
                                }
                            }
                            else if (bAdd_2xEN_1_PropertyOption || bAdd_2xEN_2_PropertyOption)
                            {
                                int iPoint = s.IndexOf(".");

                                int number = 0;
                                // The text after the first dot must parse as a nonzero number.
                                // Add_2xEN_1 maps n to 2n−1 and Add_2xEN_2 maps n to 2n. With
                                // "I1.3" this gives "I1_EN.5" or "I1_EN.6". If the parse fails or
                                // yields zero, the value stays unchanged.
                                if (MathUtils.TryParseIntegerOrHexNumber(s.Substring(iPoint + 1), out number) && number != 0)
                                {
                                    if (bAdd_2xEN_1_PropertyOption)
                                    {
                                        number = (number - 1) * 2 + 1;
                                    }
                                    else if (bAdd_2xEN_2_PropertyOption)
                                    {
                                        number = (number - 1) * 2 + 2;
                                    }
                                }

                                // With no dot, iPoint is −1 and the whole value was parsed. This
                                // guard then leaves the value untouched even if the parse
                                // succeeded.
                                if (iPoint != -1 &&
                                    number != 0)
                                {
                                    s = s.Substring(0, iPoint) + "_EN." + number.ToString();
                                }
                            }
                            else if (bAddressNumber)
                            {
                                // AddressNumber keeps only the part after the dot, so "I1.3"
                                // becomes "3". This happens only when the value has exactly one
                                // dot; otherwise it is inserted whole.
                                string[] parts = s.Split('.');
                                if (parts.Length == 2)
                                {
                                    s = parts[1];
                                }
                            }

                            // The pair is replaced by deleting everything from '(' through ')'
                            // inclusive and inserting the value at the old '(' position.
                            assemblyCode = assemblyCode.Remove(iPocz, iKon - iPocz + 1);
                            assemblyCode = assemblyCode.Insert(iPocz, s);
                        }
                        else
                        {
                            // Error: property path points at nothing sensible.
                            ReplaceChar(ref assemblyCode, iPocz);
                            ReplaceChar(ref assemblyCode, iKon);
                        }
                    }

                    // A pass that found a real pair always asks for another pass, whether or not
                    // the value was usable.
                    bWasReplace = true;
                }

            } while (bWasReplace);
        }

        public bool AllInputConnectorsHaveSymbolAddressAssigned()
        {
            //=======================================================
            // Get only input connectors that requires symbol address to be assigned
            //=======================================================
            List<VisualConnectorVM> allInputConnectorsVm = GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional);
            allInputConnectorsVm.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups));
            allInputConnectorsVm.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.Wiring));
            allInputConnectorsVm.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.FastChannel));

            foreach (VisualConnectorVM connectorVm in allInputConnectorsVm)
            {
                //=======================================================
                // Skip connections which doesn't require symbol address
                //=======================================================
                if (!connectorVm.IsInput ||
                    (connectorVm.ConnectionType == "Axis" ||
                     connectorVm.ConnectionType == "AxisPosition" ||
                     connectorVm.ConnectionType == "AnalogAxis" ||
                     connectorVm.ConnectionType == "Monitored" ||
                     connectorVm.ConnectionType == "Robot" ||
                     connectorVm.ConnectionType == "RobotAxis" ||
                     connectorVm.ConnectionType == "RobotGuard" ||
                     connectorVm.ConnectionType == "RobotAuxAxis" ||
                     connectorVm.ConnectionType == "RobotTool" ||
                     connectorVm.ConnectionType == "RobotZone" ||
                     connectorVm.ConnectionType == "CrossCircuitCheckP1" ||
                     connectorVm.ConnectionType == "CrossCircuitCheckP2" ||
                     connectorVm.ConnectionType == "24V" ||
                     connectorVm.ConnectionType == "SDBus" ||
                     connectorVm.ConnectionType == "GND" ||
                     connectorVm.ConnectionType == "SLPPosition" ||
                     connectorVm.ConnectionType == "SARC" ||
                     connectorVm.ConnectionType == "SARCMatrix" ||
                     connectorVm.ConnectionType == "NonSafeSpeed" ||
                     connectorVm.ConnectionType == "NonSafePosition" ||
                     connectorVm.ConnectionType == "Warning" ||
                     connectorVm.ConnectionType == "CodeQuality" ))
                {
                    continue; // skip
                }

                //=======================================================
                // Check symbol address
                //=======================================================
                string symbolAddress = connectorVm["IDP_Symbol_Address"] as string;

                if (String.IsNullOrEmpty(symbolAddress))
                {
                    //=======================================================
                    // Connectors that should be assigned, but are not connected and must exists
                    // in categories Details or Documentation
                    //=======================================================
                    if ((connectorVm.ConnectionVM != null) ||
                        (connectorVm.HasDynamicProperty("IDP_ValidOnlyIfConnected") && !connectorVm["IDP_ValidOnlyIfConnected"].Equals(false)))
                    {
                        return false;
                    }
                }
            }

            // True also covers an element with no connectors, or one whose connectors are all
            // exempt.
            return true;
        }
    }
}
