using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SafePLC.Core;
using SafePLC.Core.Arranger;
using SafePLC.Core.Observers;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// Visualization entity representing logical connector of visualized logical element
    /// </summary>
    internal class VisualConnectorVM : VisualChildItemVM
    {
        /// <summary>
        /// Logical element and visual element have LogicalConnectorVM.VisualWiringConnectorVM
        /// In logical structure, only logical elements are connected
        /// </summary>
        private ConnectionVM _connectionVM;

        /// <summary>
        /// Connector could be without logical connector
        /// e. g. "loose" connector of connection between two ossds
        /// </summary>
        private LogicalConnectorVM _logicalConnectorVM;

        private bool _isFiltered = true;
        private bool _isInactive;

        private string _diagnosticText = String.Empty;

        private bool _canBeClicked = true;

        #region ctors

        public VisualConnectorVM(VisualConnectorM connectorM, Dictionary<ICloneableObj, Base.IObjectVM> modelToViewModelMap)
            : base(connectorM, modelToViewModelMap, false)
        {
        }

        #endregion

        /// <summary>
        /// Returns true if the visual connector is connected via connection or logical connection
        /// </summary>
        public bool IsOccupied
        {
            get
            {
                if (ConnectionVM != null)
                    return true;
                if (LogicalConnectorVM != null && LogicalConnectorVM.IsOccupied)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the connection vm.
        /// </summary>
        /// <value>The connection vm.</value>
        public ConnectionVM ConnectionVM
        {
            get { return _connectionVM; }
            set
            {
                if (_connectionVM == value)
                    return;

                // Captured before the field changes so the linked logical connector and the
                // logical element can compare the old and the new connection.
                ConnectionVM oldConnection = _connectionVM;
                // Changes made while VisualItemUpdaterObserver is executing are still recorded on
                // the undo field, but with undo registration turned off.
                bool undoReg = !VisualItemUpdaterObserver.IsExecuting;
                Undo.OnChangingField(this, "_connectionVM", _connectionVM, value, true, undoReg);
                _connectionVM = value;
                // While the document is opening, only the field is set. No logical update,
                // notification or repair runs, because the rest of the diagram may not be built
                // yet.
                if (DocumentVM.IsOpening)
                    return;

                // The logical connector is only synced when a connection is attached, not when it
                // is cleared, and never from inside the updater observer, which keeps the observer
                // from calling itself again.
                if (LogicalConnectorVM != null && _connectionVM != null && !VisualItemUpdaterObserver.IsExecuting)
                    LogicalConnectorVM.UpdateLinkedConnectorFromVisual(this, oldConnection, false);

                // This must run after the field is assigned, because NotifyLogicalElement reads
                // ConnectionVM through GetAllOppositeVisualElements.
                NotifyLogicalElement(oldConnection);
                RaisePropertyChanged("ConnectionVM");
                RaisePropertyChanged("IsOccupied");
                // IsFiltered is raised without undo because it is derived state. The new
                // connection re-evaluates its own filter so its visibility follows this
                // connector's.
                RaisePropertyChangedNoUndo("IsFiltered");
                if (_connectionVM != null)
                    _connectionVM.RaiseIsFiltered();
            }
        }

        /// <summary>
        /// Gets or sets the logical connector vm.
        /// </summary>
        /// <value>The logical connector vm.</value>
        public LogicalConnectorVM LogicalConnectorVM
        {
            get { return _logicalConnectorVM; }
            set
            {
                if (_logicalConnectorVM == value)
                    return;

                // Kept so the back-reference on the previous logical connector can be cleared once
                // the new one is set.
                var oldLogicalConnectorVM = _logicalConnectorVM;
                Undo.OnChangingField(this, "_logicalConnectorVM", _logicalConnectorVM, value, true, true);
                _logicalConnectorVM = value;
                // This keeps the two-way link consistent: a logical connector points to at most
                // one visual connector, and this connector points back to its own logical
                // connector.
                if (oldLogicalConnectorVM != null && oldLogicalConnectorVM.VisualWiringConnectorVM != null)
                    oldLogicalConnectorVM.VisualWiringConnectorVM = null;
                if (_logicalConnectorVM != null)
                    _logicalConnectorVM.VisualWiringConnectorVM = this;
                RaisePropertyChanged("LogicalConnectorVM");
            }
        }

        #region not Model property

        /// <summary>
        /// Gets the parent visual item VM.
        /// </summary>
        /// <value>
        /// The parent visual item VM.
        /// </value>
        public VisualItemVM ParentVisualItemVM
        {
            get { return GetFirstAncestorAs<VisualItemVM>(); }
        }          

        /// <summary>
        /// Gets the parent visual element VM with log element.
        /// </summary>
        /// <value>
        /// The parent visual element VM with log element.
        /// </value>
        public VisualElementVM ParentVisualElementVMWithLogElement
        {
            get
            {
                // Skips ancestors that have no logical element, so for nested visual items this
                // returns the nearest element that carries logic.
                return GetFirstAncestorAs<VisualElementVM>(false,visE => visE.LogicalElementVM != null);
            }
        }

        public string ToolTipTextID
        {
            get
            {
                // The tooltip starts with the display name. Each optional line (id, type, symbol
                // address) is added only when its dynamic property is a non-empty string.
                var text = Name;
                if(!String.IsNullOrEmpty(this["IDP_Connector_Id"] as string))
                    text += "\r\n" + LocalizationMgr.GetString("IDS_Connector_Id", true) + ": " + this["IDP_Connector_Id"];
                if (!String.IsNullOrEmpty(this["IDP_BaseConnector_Type"] as string))
                    text += "\r\n" + LocalizationMgr.GetString("IDS_Connector_Type", true) + ": " + LocalizationMgr.GetLocalizedConnectorType((string)this["IDP_BaseConnector_Type"]);
                if (!String.IsNullOrEmpty(this["IDP_Symbol_Address"] as string))
                    text += "\r\n" + LocalizationMgr.GetString("IDS_Symbol_Address", true) + ": " + this["IDP_Symbol_Address"];
                return text;
            }
        }

        #endregion

        #region Model props

        /// <summary>
        /// Gets the model M.
        /// </summary>
        /// <value>
        /// The model M.
        /// </value>
        public VisualConnectorM ModelAsConnector
        {
            get { return Model as VisualConnectorM; }
        }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        public override string Name
        {
            get
            {
                // A name entered by the user always wins over every derived name.
                if (HasDefaultName == false)
                    return UserName;
                
                // With a logical counterpart, the name comes from the logical connector so both
                // views show the same label.
                if (LogicalConnectorVM != null)
                    return LogicalConnectorVM.Name;
                if (HasDynamicProperty("IDP_Visual_Connector_Name"))
                { 
                    string visNameConstant = this["IDP_Visual_Connector_Name"] as string;
                    if (!String.IsNullOrEmpty(visNameConstant))
                         return LocalizationMgr.GetString(visNameConstant, true);
                }
                // Builds the name from the order number, for example "Connector I-3" for input
                // number 3 or "Connector O-3" for an output.
                if (HasDynamicProperty("IDP_ChildrenArrayProp_OrderNumber"))
                    return LocalizationMgr.GetString(DefaultNameIDS, true)+
                        (ModelAsConnector.IsInput ? " I-" : " O-") + this["IDP_ChildrenArrayProp_OrderNumber"];
                return base.Name;
            }
        }

        public Orientation Orientation
        {
            get
            {
                // Returns None instead of throwing when the model is not a VisualConnectorM.
                if (ModelAsConnector == null)
                    return Orientation.None;
                return ModelAsConnector.Orientation;
            }
            set
            {
                //The orientation eg. Orientation="Up" is saved as string in the connector. 
                this["IDP_ChildrenArrayProp_Orientation"] = value.ToString();
            }
        }

        public string ConnectionType
        {
            get
            {
                // The logical signal type takes precedence. The stored IDP_BaseConnector_Type is
                // used only by connectors that have no logical counterpart.
                if (LogicalConnectorVM != null)
                    return LogicalConnectorVM.SignalType;
                return this["IDP_BaseConnector_Type"] as string;
            }
            set
            {
                this["IDP_BaseConnector_Type"] = value;
                RaisePropertyChanged("ConnectionType");
            }
        }

        public bool IsInput
        {
            get
            {
                // Throws if the model is not a VisualConnectorM; unlike Orientation, there is no
                // null guard here.
                return ModelAsConnector.IsInput;
            }
            set
            {
                // Stored as the string "Input" or "Output" in the dynamic property, not as a bool.
                this["IDP_BaseConnector_Inp_Out"] = value ? "Input" : "Output";
                RaisePropertyChanged("IsInput");
            }
        }

        /// <summary>
        /// Gets the icon of the VisChild item.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public override ImageSource Icon { get { return Branding.Icon_Connector_16; } }

        /// <summary>
        /// Gets or sets the absolute position, this calculates with parent elements to.
        /// </summary>
        /// <value>The position.</value>
        public Point AbsolutePos
        {
            get { return new Point(AbsLeft, AbsTop);}
            set
            {
                // The 1e-05 tolerance stops floating-point noise from firing change notifications.
                // Each axis is checked on its own, so moving on both X and Y raises AbsolutePos
                // twice.
                if (Math.Abs(value.X - AbsLeft) > 1e-05)
                {
                    AbsLeft = value.X;
                    RaisePropertyChanged("AbsolutePos");
                }
                if (Math.Abs(value.Y - AbsTop) > 1e-05)
                {
                    AbsTop = value.Y;
                    RaisePropertyChanged("AbsolutePos");
                }
            }
        }

        #endregion


        public override string DefaultNameIDS { get { return "IDS_Connector"; } }


        public override bool IsFiltered
        {
            get
            {
                // A connector counts as filtered in only when both its own flag and its parent's
                // are set, so a hidden parent hides all of its connectors.
                if(ParentVisualItemVM != null)
                    return _isFiltered && ParentVisualItemVM.IsFiltered;
                return _isFiltered;
            }
            set
            {
                _isFiltered = value;

                // The connection's visibility depends on its connectors, so it is told to
                // re-evaluate.
                if (ConnectionVM != null)
                    ConnectionVM.RaiseIsFiltered();

                RaisePropertyChangedNoUndo("IsFiltered");
            }
        }

        /// <summary>
        /// Gets the filter parameter.
        /// </summary>
        /// <value>
        /// The filter parameter.
        /// </value>
        public override string FilterParameter
        {
            get { return ConnectionType; }
        }

        /// <summary>
        /// Gets the kind of the filter.
        /// </summary>
        /// <value>
        /// The kind of the filter.
        /// </value>
        public override FilterKind FilterKind
        {
            get { return FilterKind.Others;}
        }


        /// <summary>
        /// Gets the visual connector id. - Visual component id property.
        /// </summary>
        /// <value>
        /// The visual connector id.
        /// </value>
        public string VisualConnectorId
        {
            get { return this["IDP_Connector_Id"] as string; }
        }


        #region Overrides of ElementObjectVM

        public override bool CanHitTest
        {
            get { return true; }
        }

        public override bool UseTolerantSelect
        {
            get { return true; }
        }

        #endregion  

        #region Diagnostics related to input and outputs
        public string DiagnosticText
        {
            get { return _diagnosticText; }
            set
            {
                if (value == _diagnosticText) 
                    return;
                _diagnosticText = value;
                RaisePropertyChanged("DiagnosticText");
            }
        }
        #endregion

        /// <summary>
        /// Cases, where connector is connected to ossd and then the datail panel is moved outside of the ossd, leads to situation
        /// where connection from ossd to another element appars in the middle of the document -> NPE when we click on it
        /// </summary>
        public bool IsTerminalFixedConnector
        {
            get
            {
                // True when the connector is attached to a visual element but is not in that
                // element's ChildrenArray. See the summary above for why this case matters.
                return ParentVM is VisualElementVM visElem && !visElem.ChildrenArray.Contains(this);
            }
        }

        /// <summary>
        /// If a connector is inactive, it can not be connected
        /// </summary>
        public bool IsInactive
        {
            get { return _isInactive; }
            // Plain field with no change notification and no undo.
            set { _isInactive = value; }
        }

        public bool CanBeClicked
        {
            get { return _canBeClicked; }
            set
            {
                // Recorded through the undo framework, but with both registration flags set to
                // false.
                Undo.OnChangingProperty(this, "CanBeClicked", _canBeClicked, value, false, false);
                _canBeClicked = value;
                RaisePropertyChanged("CanBeClicked");
            }
        }

        #region Methods

        /// <summary>
        /// Disconnect connection
        /// </summary>
        public override void Disconnect()
        {
            // Base disconnection runs first; after that, only this connector's model is deleted
            // from the connection model.
            base.Disconnect();
            if (ConnectionVM != null)
            {
                var list = new List<IConItem> { ModelAsConnector };
                ConnectionVM.ModelAsConnectionM.Delete(list);
            }
        }

        /// <summary>
        /// Raises the absolute pos changed.
        /// </summary>
        public void RaiseAbsolutePosChanged()
        {
            RaisePropertyChanged("AbsolutePos");
            // Lets the attached segment re-route when the connector moves; nothing is raised when
            // there is no segment.
            ModelAsConnector.Segment?.RaiseConnectorPositionChanged();
        }

        #region Label

        public void SetConnectorLabel(string label)
        {
            // The label is written to the parent element only when a logical connector exists and
            // the parent defines IDP_Signal_Label. Otherwise the call does nothing.
            if (ParentVM is VisualElementVM visElemVM && LogicalConnectorVM != null && visElemVM.HasDynamicProperty("IDP_Signal_Label"))
                visElemVM["IDP_Signal_Label"] = label;
        }

        #endregion Label

        #region Model

        /// <summary>
        /// Determines whether [is connected with the specified second connector].
        /// </summary>
        /// <param name="secondVisCon">The second visual connector.</param>
        /// <returns>True if this is connected with other connector</returns>
        public bool IsConnectedWith(VisualConnectorVM secondVisCon)
        {
            if (ConnectionVM == null)
                return false;

            // A connection has one output and many inputs. An input checks against the single out
            // connector; an output searches the in list.
            if (IsInput)
                return ConnectionVM.OutConnectorVM == secondVisCon;
            return ConnectionVM.InConnectorsVM.Contains(secondVisCon);
        }

        /// <summary>
        /// Get all opposite visual elements to the connectors.
        /// </summary>
        /// <param name="real">True if all real connections to the virtual should be returned otherwise all returns only visuals of virtual connectors.</param>
        /// <param name="skipConnectors">Specifies which connections should be skipped. (Prevents infinite loop)</param>
        /// <returns>List of all opposite visaul elements.</returns>
        public List<VisualElementVM> GetAllOppositeVisualElements(bool real = false, IEnumerable<VisualConnectorVM> skipConnectors = null)
        {
            var list = new List<VisualElementVM>();

            if (ConnectionVM != null)
            {
                if (IsInput)
                {
                    // In real mode, the call passes through virtual connectors to the real end,
                    // and skipConnectors stops it from looping through cycles. Candidates without
                    // a connection are ignored.
                    var con = real ? ConnectionVM.GetRealOutConnector(goInAndOutOfGroups: true, skipConnectors: skipConnectors) : ConnectionVM.OutConnectorVM;
                    if (con != null && con.ConnectionVM != null)
                    {
                        var elem = con.GetFirstAncestorAs<VisualElementVM>();
                        if (!list.Contains(elem))
                            list.Add(elem);
                    }
                }
                else
                {
                    IEnumerable<VisualConnectorVM> connectors = real
                        ? ConnectionVM.GetRealInConnectors(goInAndOutOfGroups: true, skipConnectors: skipConnectors)
                        : ConnectionVM.InConnectorsVM;

                    IEnumerable<VisualElementVM> vizEles = connectors
                        .Where(con => con.ConnectionVM != null)
                        .Select(c => c.GetFirstAncestorAs<VisualElementVM>());

                    // Null ancestors are dropped and each element is added only once.
                    list.AddRange(vizEles.Where(item => item != null && !list.Contains(item)));
                }
            }
            return list;
        }

        /// <summary>
        /// Get all opposite real visual connectors to the connectors.
        /// </summary>
        /// <returns>List of all opposite visual real connectors.</returns>
        public List<VisualConnectorVM> GetAllOppositeRealConnectors()
        {
            var list = new List<VisualConnectorVM>();
            if (ConnectionVM != null)
            {
                if (IsInput)
                {
                    // Inputs get at most one real opposite connector; outputs may get several.
                    var con = ConnectionVM.GetRealOutConnector(goInAndOutOfGroups: true);
                    if (con != null)
                        list.Add(con);
                }
                else
                {
                    var collection = ConnectionVM.GetRealInConnectors(goInAndOutOfGroups: true);
                    list.AddRange(collection);
                }
            }
            return list;
        }
        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// Raises the occupied property changed.
        /// </summary>
        public void RaiseOccupiedProperty()
        {
            RaisePropertyChanged("IsOccupied");
        }

        #region Overrides of VisualItemVM

        public override ElementObjectVM GetElementObjectFromPropertyPath(string path, out string restPath, bool showAssert)
        {
            string xmlTokenConnection = "Connection" + ".";
            // the connection property - "Connection.*"
            if (path.IndexOf(xmlTokenConnection) == 0)
            {
                var resProp = path.Substring(xmlTokenConnection.Length);

                if (String.IsNullOrEmpty(resProp))
                {
                    restPath = null;
                    return null;
                }

                // The path is resolved only when there is exactly one real opposite connector;
                // none or several return null.
                var connecors = GetAllOppositeRealConnectors();
                if (connecors.Count == 0)
                {
                    restPath = null;
                    return null;
                }

                // just 1 connector - otherwise its ambiguous
                if (connecors.Count >= 2)
                {
                    restPath = null;
                    return null;
                }
                
                var oppositeConnector = connecors.FirstOrDefault();

                if (oppositeConnector == null)
                {
                    restPath = null;
                    return null;
                }
                return oppositeConnector.GetElementObjectFromPropertyPath(resProp, out restPath, showAssert);
            }

            // the connected block property - "ConnectedBlock[*]"
            string xmlTokenConn_Bl = "ConnectedBlock" + "[";
            if (path.IndexOf(xmlTokenConn_Bl) == 0)
            {
                string resProp;
                int index;
                // Parses a path such as "ConnectedBlock[...]" into a library id, a 1-based index
                // and the rest of the path. It returns null if the path is malformed.
                var idlInterfaceClass = ExtractKeyAndIndexFromPropertyPath(path, showAssert, out resProp, out index);
                if (idlInterfaceClass == null)
                {
                    restPath = null;
                    return null;
                }

                var connectors = GetAllOppositeRealConnectors();
                if (connectors.Count == 0)
                {
                    restPath = null;
                    return null;
                }


                // The index is 1-based and counts only opposite connectors whose logical element
                // matches the library id. For example, index 2 picks the second match and skips
                // connectors of other types.
                int curIndex = 1;
                foreach (var connector in connectors)
                {
                    LogicalElementVM log = null;
                    if (connector.LogicalElementVM != null)
                        log = connector.LogicalElementVM;
                    // If the connector has no logical element of its own, its parent element's
                    // logical element is used.
                    if(log == null && connector.ParentVM is VisualElementVM)
                        if(((VisualElementVM)connector.ParentVM).LogicalElementVM != null)
                            log = ((VisualElementVM)connector.ParentVM).LogicalElementVM;
                    if (log != null && log.LibraryId == idlInterfaceClass)
                    {
                        if (curIndex == index)
                            return log.GetElementObjectFromPropertyPath(resProp, out restPath, showAssert);
                        curIndex++;
                    }
                }
                restPath = null;
                return null;
            }
            return base.GetElementObjectFromPropertyPath(path, out restPath, showAssert);
        }

        #endregion

        public bool CanConnectWith(VisualConnectorVM secondConnector, out string idsErrorMessage)
        {
            idsErrorMessage = null;

            // A null target fails without an error message, so callers must allow idsErrorMessage
            // to be null.
            if (secondConnector == null)
                return false;

            // inactive connector can not be connected
            var val = secondConnector["IDP_IsInactive"];
            // Only the target connector's inactive flag is checked, not this one's.
            if (val != null && (bool)val)
            {
                idsErrorMessage = LocalizationMgr.GetString("IDS_CanNotConnectTo_InactiveConnector", true);
                return false;
            }

            var elementVM1 = ParentVisualElementVMWithLogElement;
            var elementVM2 = secondConnector.ParentVisualElementVMWithLogElement;

            var logicalElementVM1 = elementVM1?.LogicalElementVM;
            var logicalElementVM2 = elementVM2?.LogicalElementVM;

            // cases like: SimpleModul has terminal input which has already input form the another terminal -> we can not connect
            var connectWithTerminal = true;
            // The terminal pair is ordered input side first. In a terminal check, "mine" is the
            // input-side element and "second" is the output-side element, whichever of the two
            // connectors the call is made on.
            var myLogicalElemenVM = IsInput ? logicalElementVM1 : logicalElementVM2;
            if (myLogicalElemenVM is LogicalTerminalInVM myTerminalInVM)
            {
                // A terminal input with no existing connection from itself or its terminal outputs
                // can still adopt a type, so the type check is skipped.
                if (!myTerminalInVM.HasAnyConnectionFromMeOrFromTerminalOuts())
                    connectWithTerminal = false;
            }

            if (connectWithTerminal)
            {
                var secondLogicalElemenVM = IsInput ? logicalElementVM2 : logicalElementVM1;
                if (secondLogicalElemenVM is LogicalTerminalOutVM secondTerminalOutVM)
                {
                    if (!secondTerminalOutVM.HasAnyConnectionFromMeOrFromTerminalIn())
                        connectWithTerminal = false;
                }
            }

            // The connection types must be equal unless a terminal without connections is
            // involved. Two null types count as equal.
            if (connectWithTerminal && ConnectionType != secondConnector.ConnectionType)
            {
                idsErrorMessage = LocalizationMgr.GetString("IDS_Same_Type_Connector_Connection", true);
                return false;
            }

            // Resource requirements are checked only when both sides have logical elements. Each
            // side's requirements are skipped when the other side is a terminal, a group interface
            // or a group.
            if(logicalElementVM1 != null && logicalElementVM2 != null)
            {
                if (!(logicalElementVM2 is LogicalTerminalInVM || logicalElementVM2 is LogicalTerminalOutVM || logicalElementVM2 is LogicalGroupInterfaceVM || logicalElementVM2 is LogicalGroupVM))
                {
                    // check if the connection satisfies requirements that are defined by the connection
                    var reqsDetByCon = logicalElementVM1.ModelAsLogicalElementM.Requirements.Where(req => !String.IsNullOrEmpty(req.DefinedByConnectionId) && req.DefinedByConnectionId == this.VisualConnectorId);

                    if (reqsDetByCon.Any())
                    {
                        var ownerDevice = logicalElementVM1.ParentDeviceVM;

                        if(ownerDevice != null && ownerDevice.ResourceChecker != null)
                        {
                            foreach (var req in reqsDetByCon)
                            {
                                var resName = req.TranslatedName;
                                var resource = ownerDevice.ResourceChecker.GetResource(req.ResourceName);
                                if (resource != null)
                                {
                                    
                                    ObjectM slotOwnerOfLogOtherElement = logicalElementVM2.Model;
                                    // For axis requirements, the slot owner is the axis owner
                                    // device, not the connected element itself.
                                    if (req.CheckConnectionResOnAxisDevice)
                                    {
                                        var axis = logicalElementVM2.GetFirstAncestorAs<LogicalEncoderCombItemVM>(true);
                                        if (axis != null)
                                        {
                                            LogicalDeviceVM axisOwner = axis.GetAxisOwnerDevice();                                           
                                            if (axisOwner != null)
                                                slotOwnerOfLogOtherElement = axisOwner.Model;
                                        }
                                    }

                                    // there is no free slots
                                    var allowedOwners = logicalElementVM1.GetRequirementAllowedOwners(req, resource.ParentChecker);
                                    // This fails when there is no free slot, or when a non-empty
                                    // allowed-owner list leaves out the slot owner. Slots are only
                                    // checked here; allocation happens when the connection is
                                    // added.
                                    if (!resource.HasAnyFreeSlotFor(slotOwnerOfLogOtherElement, logicalElementVM1.Model) || (allowedOwners != null && allowedOwners.Any() && !allowedOwners.Contains(slotOwnerOfLogOtherElement)))
                                    {
                                        idsErrorMessage = LocalizationMgr.GetStringFormat("IDS_Allowed_Type_Of_Resource", resName);
                                        return false;
                                    }

                                    // OK - these modules has enoutgh free slots to have this connection.
                                    // clear allocation assert - we have many and free slots
                                    // they will allocate this slots according resource requests - see tryAllocate in AddConnectionCmd/RestoreConnectionCmd
                                }
                            }
                        }
                    }
                }

                // Mirror of the check above, with the roles of the two sides swapped.
                if (!(logicalElementVM1 is LogicalTerminalInVM || logicalElementVM1 is LogicalTerminalOutVM || logicalElementVM1 is LogicalGroupInterfaceVM || logicalElementVM1 is LogicalGroupVM))
                {
                    // check if the connection satisfies requirements that are defined by the connection
                    var reqsDetByCon = logicalElementVM2.ModelAsLogicalElementM.Requirements.Where(req => !String.IsNullOrEmpty(req.DefinedByConnectionId) && req.DefinedByConnectionId == secondConnector.VisualConnectorId);

                    if (reqsDetByCon.Any())
                    {
                        var ownerDevice = logicalElementVM2.ParentDeviceVM;

                        if (ownerDevice != null && ownerDevice.ResourceChecker != null)
                        {
                            foreach (var req in reqsDetByCon)
                            {
                                var resName = req.TranslatedName;
                                var resource = ownerDevice.ResourceChecker.GetResource(req.ResourceName);
                                if (resource != null)
                                {
                                    ObjectM slotOwnerOfLogOtherElement = logicalElementVM1.Model;
                                    if (req.CheckConnectionResOnAxisDevice)
                                    {
                                        var axis = logicalElementVM1.GetFirstAncestorAs<LogicalEncoderCombItemVM>(true);
                                        if (axis != null)
                                        {
                                            LogicalDeviceVM axisOwner = axis.GetAxisOwnerDevice();
                                            if (axisOwner != null)
                                                slotOwnerOfLogOtherElement = axisOwner.Model;
                                        }
                                    }

                                    var allowedOwners = logicalElementVM2.GetRequirementAllowedOwners(req, resource.ParentChecker);
                                    // there is no free slots or the enci module is other as allowed
                                    if (!resource.HasAnyFreeSlotFor(slotOwnerOfLogOtherElement, logicalElementVM2.Model) || (allowedOwners != null && allowedOwners.Any() && !allowedOwners.Contains(slotOwnerOfLogOtherElement)))
                                    {
                                        idsErrorMessage = LocalizationMgr.GetStringFormat("IDS_Allowed_Type_Of_Resource", resName);
                                        return false;
                                    }

                                    // OK - these modules has enoutgh free slots to have this connection.
                                    // clear allocation assert - we have many and free slots
                                    // they will allocate this slots according resource requests - see tryAllocate in AddConnectionCmd/RestoreConnectionCmd
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// As the logical connector is only linked, index does not correspond to the Order Number
        /// </summary>
        /// <returns>The logical connector corresponding with the visual connector</returns>
        public LogicalConnectorVM TryFindMyLogicalConnector()
        {
            //Throws exception before the VisualChildItem is properly set up
            if (!HasDynamicProperty("IDP_Logical_Connector_Id"))
                return null;
            var libLogicalId = this["IDP_Logical_Connector_Id"] as string;
            if (String.IsNullOrEmpty(libLogicalId))
                return null;

            VisualElementVM visElem = ParentVisualElementVMWithLogElement;
            if (visElem == null)
                return null;

            // visElem always has a LogicalElementVM here, because the ancestor lookup filters on
            // it.
            return visElem.LogicalElementVM.LogicalConnectorsVM.FirstOrDefault(logCon => logCon.LibraryId == libLogicalId);
        }

        public override void RaiseAllNamesProperties()
        {
            base.RaiseAllNamesProperties();
            RaisePropertyChanged("ToolTipTextID");
        }

        /// <summary>
        /// If value of the connector does not change in the diag protocol, the old value remains 
        ///     -> onerous, hardly readable needs to explicitly clear the old value as well as update the visualization of the connection the motor?
        /// </summary>
        public void ClearDiagnosticValue()
        {
            // Resets the text and also switches off the connection's signal state, so that a value
            // that no longer changes does not stay visible.
            DiagnosticText = null;
            if (ConnectionVM != null)
                ConnectionVM.IsSignalOn = false;
        }

        /// <summary>
        /// For Cross-circuit check, a device is needed
        ///     - the Cross-circuit is simulated in the diag mode
        ///         - telnet, simulation needs to know the connectors of the device
        /// </summary>
        /// <returns>The device corresponding with the pulse device id of the visual connector</returns>
        public LogicalDeviceVM GetTargetDeviceForCrossCircuitCheck()
        {
            VisualElementVM visElem = ParentVisualElementVMWithLogElement;
            if (visElem == null)
                return null;
            // A logical device is its own source for the pulse device id. Any other element starts
            // the upward search at this connector.
            if (visElem.LogicalElementVM is LogicalDeviceVM)
                return GetTargetDeviceAccordingPulseDeviceIdProperty(visElem.LogicalElementVM, visElem);
            return GetTargetDeviceAccordingPulseDeviceIdProperty(this, visElem);
        }
        #endregion Methods

        #region ITraceableElement

        public override void OnTraceForward(List<string> trackedElements)
        {
            // Untraceable connectors do nothing at all, and do not even select the parent element.
            if (!CanBeTraced) //If some connectors are not visualised, e.g. rotary switch with multiple PZ0 Safe Out
                return;
            VisualElementVM visualElementVM = ParentVM as VisualElementVM; 
            if (visualElementVM != null && !visualElementVM.IsSelected)
                visualElementVM.IsSelected = true;
            if (ConnectionVM == null)
                return;
            // Forward tracing selects every segment of the whole connection.
            var segments = ConnectionVM.ModelAsConnectionM.Segments;
            var conItems = segments.Select(s => ConnectionVM.ConItemVMOf(s));
            foreach (var conItemVM in conItems)
            {
                if (conItemVM != null)
                    conItemVM.IsSelected = true;
            }
        }

        public override void OnTraceBackward(List<string> trackedElements)
        {
            if (!CanBeTraced)
                return;
            VisualElementVM visualElementVM = ParentVM as VisualElementVM;
            if (visualElementVM != null && !visualElementVM.IsSelected)
                visualElementVM.IsSelected = true;
            // Backward tracing follows only the branch from this input back to the single output,
            // so it does nothing for outputs.
            if (ConnectionVM == null || !IsInput)
                return;
            var segments = Branch.CreateFrom(ModelAsConnector, ConnectionVM.OutConnectorVM.ModelAsConnector).Segments;
            var conItems = segments.Select(s => ConnectionVM.ConItemVMOf(s));
            foreach (var conItemVM in conItems)
            {
                if (conItemVM != null)
                    conItemVM.IsSelected = true;
            }
        }

        #endregion ITraceableElement

        #region Overrides of ElementObjectVM

        /// <summary>
        /// Called when [dynamic property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnDynamicPropertyChanged(string propertyName)
        {
            base.OnDynamicPropertyChanged(propertyName);
            if (propertyName == "IDP_ChildrenArrayProp_OrderNumber" ||
                propertyName == "IDP_Visual_Connector_Name")
                RaiseAllNamesProperties();
            else if (propertyName == "IDP_Connector_Id")
                RaisePropertyChanged("ToolTipTextID");
            else if (propertyName == "IDP_Symbol_Address")
            {
                RaisePropertyChanged("ToolTipTextID");
                ConnectionVM?.RaisePropertyChanged("ToolTipTextID");
            }
            else if (propertyName == "IDP_BaseConnector_Type")
                RaisePropertyChanged("ConnectionType");
        }

        protected override void BeforeDelete()
        {
            base.BeforeDelete();
            // Clearing it through the setter also clears the back-reference on the logical
            // connector before deletion.
            LogicalConnectorVM = null;
        }
        #endregion
        #region

        private void NotifyLogicalElement(ConnectionVM oldConnection)
        {
            var logElemVM = ParentVisualElementVMWithLogElement;
            if (logElemVM != null)
            {
                if (oldConnection != null)
                {
                    // Collects the old connection's connectors, plus the connectors reached
                    // through its real connectors, so that listeners can update everything the
                    // deleted link touched.
                    var set = new ConnectorSet(oldConnection.ModelAsConnectionM.ConnectionType);
                    oldConnection.Connectors.ToList().ForEach(obj => set.AddConnector(obj));
                    foreach (var con in oldConnection.RealConnectors.Except(oldConnection.Connectors))
                        con.ConnectionVM.Connectors.Except(oldConnection.Connectors).ToList().ForEach(obj => set.AddConnector(obj));
                    VisualUpdateDispatcher.Singleton.RaiseEvent(set, VisualUpdateDispatcher.EventConnectionDelete);
                }
                logElemVM.LogicalElementVM.OnVisualConnectorChangedState(this, oldConnection);

                // The opposite terminals are found from the new connection, so the ones that lost
                // their link are not repaired here.
                var oppositesVM = GetAllOppositeVisualElements();
                var inVMs = oppositesVM.Where(visE => visE.LogicalElementVM is LogicalTerminalInVM).Select(visE => visE.LogicalElementVM).OfType<LogicalTerminalInVM>();
                foreach (var inVM in inVMs)
                    inVM.CheckConnectionTypeAndRepairIt();

                var outVMs = GetAllOppositeVisualElements().Where(visE => visE.LogicalElementVM is LogicalTerminalOutVM).Select(visE => visE.LogicalElementVM).OfType<LogicalTerminalOutVM>();
                foreach (var outVM in outVMs)
                    outVM.CheckConnectionTypeAndRepairIt();

                logElemVM.RaisePropertyChangedPublic("ConnectionsVM");
            }
        }

        #endregion

        #region Cross-circuit
        /// <summary>
        /// Finds the cross-circuit device linked with this visual connector recursively
        ///     - this connector could not have the pulse device id property but the parent visual item has it etc.
        /// </summary>
        /// <param name="sourceObject">The source object</param>
        /// <param name="parentVisualWithLogElement">The parent visual with logical element</param>
        /// <returns></returns>
        private static LogicalDeviceVM GetTargetDeviceAccordingPulseDeviceIdProperty(ElementObjectVM sourceObject, VisualElementVM parentVisualWithLogElement)
        {
            // Walks up through visual child items until one defines IDP_Pulse_DeviceId. The walk
            // stops at the first parent that is not a child item.
            while (!sourceObject.HasDynamicProperty("IDP_Pulse_DeviceId") && sourceObject.ParentVM is VisualChildItemVM)
                sourceObject = sourceObject.ParentVM as VisualChildItemVM;

            if (sourceObject.HasDynamicProperty("IDP_Pulse_DeviceId"))
            {
                var targetDeviceId = sourceObject["IDP_Pulse_DeviceId"];
                if (targetDeviceId != null && targetDeviceId is string)
                {
                    Guid targetDeviceGuid;
                    if (String.IsNullOrEmpty((string)targetDeviceId))
                        return null;
                    // An empty or non-GUID value returns null and does not throw.
                    if (!Guid.TryParse((string)targetDeviceId, out targetDeviceGuid))
                        return null;

                    LogicalDeviceVM targetDevice = null;
                    LogicalDeviceVM rootDevice = parentVisualWithLogElement.LogicalElementVM.RootAsMasterDevice;
                    if (rootDevice == null)
                        return null;
                    // The search covers only the root master device and its descendants.
                    if (rootDevice.Id == targetDeviceGuid)
                        targetDevice = rootDevice;
                    else
                        targetDevice = parentVisualWithLogElement.LogicalElementVM.RootAsMasterDevice.GetFirstDescendant(ch => ch.Id == targetDeviceGuid) as LogicalDeviceVM;

                    if (targetDevice != null)
                        return targetDevice;
                }
            }
            return null;
        }
        #endregion Cross-circuit
    }
}
