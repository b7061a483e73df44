namespace SafePLC.MVVM.ViewModel.Document
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Media;

    using SafePLC.Core;
    using SafePLC.Core.UndoFw;
    using SafePLC.MVVM.Model;
    using SafePLC.MVVM.Model.Document.Base;
    using SafePLC.MVVM.ViewModel.Document.Base;
    using SafePLC.MVVM.ViewModel.Library;

    /// <summary>
    /// The link helpers that look up siblings use only connectors of a parent LogicalElementVM, so
    /// they return null or do nothing while the parent is unset or is another type.
    /// </summary>
    internal class LogicalConnectorVM : ObjectVM
    {
        ///<summary>Smart variable to hold preferred logical connector VM for auto connection</summary>
        public LogicalConnectorVM PreferredConnectorToAutoConnect { get; set; }

        /// <summary>
        /// Optional display text; when it is non-empty it is shown on the visual connector in place
        /// of Name (see OnPropertyChanged).
        /// </summary>
        private string _label;
        /// <summary>
        /// The partner connector. The setter keeps this symmetric: if A points to B, then B points
        /// to A.
        /// </summary>
        private LogicalConnectorVM _linkedConnectorVM;
        /// <summary>
        /// The visual connector drawn for this logical connector, also kept mutual by its setter.
        /// </summary>
        private VisualConnectorVM _visualWiringConnectorVM;

        /// <summary>
        /// Ids of parent dynamic properties used as placeholders in the name format. It is filled
        /// by ReloadName and never emptied, so a change to any id once used triggers a name reload.
        /// </summary>
        private readonly HashSet<string> _parentDynPropForNameReloading = new HashSet<string>();
        
        /// <summary>
        /// Id of connector which was last linked (it can be used in case of undo)
        /// </summary>
        private Guid _oldLinkedConnectorId;

        #region Construct

        /// <summary>
        /// ReloadName returns early while ParentVM is unset. The name is loaded again when ParentVM
        /// is assigned (see OnPropertyChanged), and no name is assigned while a document is
        /// opening.
        /// </summary>
        public LogicalConnectorVM(LogicalConnectorM model, Dictionary<ICloneableObj, SafePLC.MVVM.ViewModel.Document.Base.IObjectVM> modelToViewModelMap)
            : base(model, modelToViewModelMap, false)
        {
            this.ReloadName();
        }

        #endregion

        #region Props-Methods

        #region Public

        public string Label
        {
            get { return this._label; }
            set
            {
                // Equal values are ignored, so no undo entry and no notification are produced for
                // a no-op assignment.
                if (this._label != value)
                {
                    // The undo record is made before the field changes, so it captures the old
                    // value together with the new one.
                    Undo.OnChangingField(this, "_label", this._label, value, true);
                    this._label = value;
                    // Raising Label makes OnPropertyChanged push the new text to the visual
                    // connector, unless an undo or redo is running.
                    this.RaisePropertyChanged("Label");
                }
            }
        }

        /// <summary>
        /// Private setter; callers link through ConnectToDeviceConnector or
        /// UpdateLinkedConnectorFromVisual and unlink through Disconnect. Example trace with A
        /// linked to B and A set to C: B still points to A, so B is cleared. B's own setter then
        /// sees that A no longer points back and stops. Next C is set to A, and C's setter reaches
        /// A with value C, which the equality guard ends at once.
        /// </summary>
        public LogicalConnectorVM LinkedConnectorVM
        {
            get { return this._linkedConnectorVM; }
            private set
            {
                // This guard ends the recursion between partners; without it the reverse
                // assignments below would call each other without end.
                if (this._linkedConnectorVM == value)
                {
                    return;
                }

                //stored id of connector which is about to get nulled so he can be diferentiated while undo
                LogicalConnectorVM connVM = this._linkedConnectorVM;
                // The previous partner's id is kept before it is overwritten, so undo can tell
                // which connector was dropped; it becomes Guid.Empty when there was no partner.
                this._oldLinkedConnectorId = connVM == null ? Guid.Empty : connVM.Id;

                Undo.OnChangingField(this, "_linkedConnectorVM", this._linkedConnectorVM, value, true);

                this._linkedConnectorVM = value;

                /// only one mutual connection
                if (connVM != null)
                {
                    // The old partner is cleared only if it still points back here; a partner that
                    // has already moved to another connector is left alone.
                    if (connVM.LinkedConnectorVM == this)
                    {
                        connVM.LinkedConnectorVM = null;
                    }
                }

                /// only one mutual connection
                if (this._linkedConnectorVM != null)
                {
                    // Setting the reverse link runs the new partner's setter, which in turn
                    // releases whatever connector that partner was linked to before.
                    this._linkedConnectorVM.LinkedConnectorVM = this;
                }

                //update model
                if (this._linkedConnectorVM == null)
                {
                    // Only this side's model is written here; the partner's model is written by
                    // its own setter call above.
                    this.ModelAsLogicalConnectorM.LinkedConnectorM = null;
                }
                else
                {
                    this.ModelAsLogicalConnectorM.LinkedConnectorM = this._linkedConnectorVM.ModelAsLogicalConnectorM;
                }

                // IsOccupied is derived from the link, so it is raised together with
                // LinkedConnectorVM, and the visual connector is asked to refresh its own occupied
                // state.
                this.RaisePropertyChanged("LinkedConnectorVM");
                this.RaisePropertyChanged("IsOccupied");
                if (this.VisualWiringConnectorVM != null)
                {
                    this.VisualWiringConnectorVM.RaiseOccupiedProperty();
                }

                //handle unlink or link
                if (this.ParentVM != null)
                {
                    // The parent receives both this connector and the previous partner (null when
                    // there was none), so it can tell a link from an unlink.
                    this.ParentLogicalElementVM.OnLogicalLinkedConnectorChanged(this, connVM);

                    if (!DocumentVM.IsOpening || !(this.ParentLogicalElementVM is LogicalDeviceVM))     //UpdateLocalProperties call if not loading project file, exclude devices (called after project is loaded)
                    {
                        this.ParentLogicalElementVM.UpdateLocalProperties();
                    }
                }

                //raise input or output conn change - it will change state of device for example
                LogicalConnectorVM myIOPairConn = this.GetMyInputOutputPairConnector();

                // The input/output pair counts as occupied when this connector is linked, so it
                // must refresh its state after every link change.
                if (myIOPairConn != null)
                {
                    myIOPairConn.OnMyInputOutputPairChangedState(this);
                }

                // This runs only on unlink: the redundant counterpart is disconnected as well. Its
                // own setter then finds this connector already unlinked, so the cascade stops
                // there. Linking does not cascade here; ConnectToDeviceConnector does that.
                if (this._linkedConnectorVM == null)        //disconnect also its redundant connectors if any
                {
                    LogicalConnectorVM myRedConn = this.GetMyRedundantPairConnector();

                    if (myRedConn != null && myRedConn.LinkedConnectorVM != null)
                    {
                        myRedConn.Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// The same pattern as LinkedConnectorVM: undo is recorded first, the old visual connector
        /// is detached, and the new one is pointed back at this. If that setter assigns back here,
        /// the equality check ends the round trip.
        /// </summary>
        public VisualConnectorVM VisualWiringConnectorVM
        {
            get { return this._visualWiringConnectorVM; }
            set
            {
                if (this._visualWiringConnectorVM != value)
                {
                    VisualConnectorVM oldVC = this._visualWiringConnectorVM;

                    Undo.OnChangingField(this, "_visualWiringConnectorVM", this._visualWiringConnectorVM, value, true);

                    this._visualWiringConnectorVM = value;

                    //each visual and logical conn can be only in 1 mutual connection
                    if (oldVC != null)
                    {
                        if (oldVC.LogicalConnectorVM != null)
                        {
                            oldVC.LogicalConnectorVM = null;
                        }
                    }

                    if (this._visualWiringConnectorVM != null)
                    {
                        this._visualWiringConnectorVM.LogicalConnectorVM = this;
                    }

                    this.RaisePropertyChanged("VisualWiringConnectorVM");
                    // Raising IsEnabled here also makes OnPropertyChanged refresh the parent
                    // element's state.
                    this.RaisePropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// Direct cast: it yields null when there is no parent and assumes any parent is a
        /// LogicalElementVM. The LogicalElementVM property below uses a soft cast instead.
        /// </summary>
        public LogicalElementVM ParentLogicalElementVM
        {
            get { return (LogicalElementVM)this.ParentVM; }
        }

        /// <summary>
        /// Defaults to true. It is false only when EnabledPropertyId names a parent dynamic
        /// property holding a bool false. For example, a string value "false" is not a bool, so the
        /// connector stays enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                LogicalElementVM parLogElem = this.ParentVM as LogicalElementVM;

                if (parLogElem != null && !string.IsNullOrEmpty(this.EnabledPropertyId) &&
                    parLogElem.HasDynamicProperty(this.EnabledPropertyId) && parLogElem[this.EnabledPropertyId] is bool)
                {
                    return (bool)parLogElem[this.EnabledPropertyId];
                }

                return true;
            }
        }

        /// <summary>
        /// Read-only view over the placeholder ids collected by ReloadName.
        /// </summary>
        public IEnumerable<string> ParentDynPropForNameReloading
        {
            get { return this._parentDynPropForNameReloading; }
        }

        /// <summary>
        /// Soft cast of the model; the other pass-through getters below dereference it directly.
        /// </summary>
        public LogicalConnectorM ModelAsLogicalConnectorM
        {
            get { return this.Model as LogicalConnectorM; }
        }

        public string InterfaceType
        {
            get { return this.ModelAsLogicalConnectorM.InterfaceType; }
        }

        public string LibraryId
        {
            get { return this.ModelAsLogicalConnectorM.LibraryId; }
        }

        public string ConnectorGroup
        {
            get { return this.ModelAsLogicalConnectorM.GetConnectorGroup; }
        }

        public bool HasVisualWiringConnector
        {
            get { return this.VisualWiringConnectorVM != null; }
        }

        /// <summary>
        /// Returns true if connector is input
        /// </summary>
        public bool IsInput
        {
            get
            {
                return this.ModelAsLogicalConnectorM.IsInput;
            }
        }

        /// <summary>
        /// Returns true if log connector is occupied.
        /// Logical connector is occupied either, if it is directly linked or
        /// if other correspondig with him Input/output connector is linked.
        /// </summary>
        public bool IsOccupied
        {
            get
            {
                if (this.LinkedConnectorVM != null)
                {
                    return true;
                }

                LogicalConnectorVM myIOPairConn = this.GetMyInputOutputPairConnector();

                if (myIOPairConn != null && myIOPairConn.LinkedConnectorVM != null)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Same lookup as ParentLogicalElementVM but with a soft cast, so a parent of another type
        /// gives null.
        /// </summary>
        public LogicalElementVM LogicalElementVM
        {
            get { return this.ParentVM as LogicalElementVM; }
        }

        public LogicalElementVM ConnectedToElement
        {
            // Null when unlinked or when the partner's parent is not a logical element.
            get { return this.LinkedConnectorVM == null ? null : this.LinkedConnectorVM.ParentVM as LogicalElementVM; }
        }

        public string SignalType
        {
            get { return this.ModelAsLogicalConnectorM.SignalType; }
        }

        public string TerminalType
        {
            get { return this.ModelAsLogicalConnectorM.TerminalType; }
        }

        public bool IsRedundant
        {
            get { return this.ModelAsLogicalConnectorM.IsRedundant; }
        }

        public string CorrespRedundantConnectorId
        {
            get { return this.ModelAsLogicalConnectorM.CorrespRedundantConnectorId; }
        }

        public string RedundantModePropertyId
        {
            get { return this.ModelAsLogicalConnectorM.RedundantModePropertyId; }
        }

        public string EnabledPropertyId
        {
            get { return this.ModelAsLogicalConnectorM.EnabledPropertyId; }
        }

        public string InputOutputPairId
        {
            get { return this.ModelAsLogicalConnectorM.InputOutputPairId; }
        }

        public override ImageSource Icon
        {
            get { return Branding.Icon_Connector_16; }
        }

        public override string DefaultNameIDS
        {
            get { return "IDS_Connector"; }
        }

        public override bool CanBeDeletedByUser
        {
            // Connectors exist only as part of their element and cannot be removed on their own.
            get { return false; }
        }

        /// <summary>
        /// Maintained last linked connector id just to diferentiate in undo related actions
        /// </summary>
        public Guid OldLinkedConnectorId
        {
            get { return this._oldLinkedConnectorId; }
        } 

        /// <summary>
        /// Once loading completes, the label is re-read from the parent's dynamic property named by
        /// LabelId.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();

            this.ReloadLabel();
        }

        /// <summary>
        /// Called when a wiring path touching this connector changes. The IO pair's visual state is
        /// refreshed first. Without a visual connector nothing else happens. If the visual
        /// connection is gone, the link is dropped only when it ran through the deleted path.
        /// Otherwise the path is traced to the real connector at the other end, the two are linked,
        /// and any redundant pair is linked along with them.
        /// </summary>
        public void UpdateLinkedConnectorFromVisual(VisualConnectorVM changedVisConnectorOnPath, ConnectionVM oldConnection, bool deleteIfNoPath = false)
        {
            //Logical connector is updated even if visual connector is connected with fixed connector right now, because if will be connected with another one,
            //info about correct logical guid will be available (item will be unlinked and targeting logical connector will be nulled because of this the invoked).
            
            // If IO pair currently changed to occupied, visual is to raise change too.
            LogicalConnectorVM myIOPairConn = this.GetMyInputOutputPairConnector();

            // This is done before the early returns, so the pair's occupied mark updates even when
            // this connector has no visual counterpart.
            if (myIOPairConn != null && myIOPairConn.VisualWiringConnectorVM != null)
            {
                myIOPairConn.VisualWiringConnectorVM.RaiseOccupiedProperty();
            }

            //no visual connection connection
            if (this.VisualWiringConnectorVM == null)
            {
                return;
            }

            ConnectionVM conn = this.VisualWiringConnectorVM.ConnectionVM;

            LogicalConnectorVM inLogConn;
            LogicalConnectorVM outLogConn;

            if (conn == null)           //connection is deleted - if there is only either input or output on path, correspond connectors can be disconnected
            {
                // Without the previous connection there is no way to tell what was removed, so the
                // link is left as it is.
                if (oldConnection != null)
                {
                    // Deferred query over the logical connectors on the deleted path, other than
                    // this one; it is evaluated by the Contains call below.
                    IEnumerable<LogicalConnectorVM> logConnctorsOnPath =
                        oldConnection.Connectors.Where(visCon => visCon.LogicalConnectorVM != null)
                                                .Select(visCon => visCon.LogicalConnectorVM)
                                                .Where(logCon => logCon != this);

                    // The link is dropped only if the current partner sat on that deleted path.
                    // Example: this is linked to X through connection P, and a different
                    // connection Q is deleted; X is not among Q's connectors, so the link
                    // survives.
                    if (this.LinkedConnectorVM != null && logConnctorsOnPath.Contains(this.LinkedConnectorVM))
                    {
                        this.Disconnect();

                        // Disconnect also redundant pair if any
                        if (this.IsRedundantModeEnabled() && this.IsRedundant)
                        {
                            LogicalConnectorVM myMasterCorrConn = this.GetMyMasterCorrespondingConnector();

                            if (myMasterCorrConn != null)
                            {
                                myMasterCorrConn.Disconnect();
                            }
                        }
                    }
                }

                return;
            }

            inLogConn = null;
            outLogConn = null;

            // When the changed visual connector has already left its connection, it is handed to
            // the path searches as an already-passed connector; otherwise null is passed.
            IEnumerable<VisualConnectorVM> alreadyPassedConns = changedVisConnectorOnPath.ConnectionVM == null
                                                                    ? new[] { changedVisConnectorOnPath } : null;

            // When this connector is an input, it is stored in outLogConn and the connector found
            // by GetRealOutConnector goes into inLogConn. When it is an output, the roles swap.
            // The link made below is symmetric, so both branches connect this connector to the one
            // found.
            if (this.IsInput)
            {
                outLogConn = this;

                VisualConnectorVM foundVisConn = conn.GetRealOutConnector(null, true, alreadyPassedConns);
                inLogConn = foundVisConn == null ? null : foundVisConn.LogicalConnectorVM;
            }
            else
            {
                inLogConn = this;

                // Only the first input found on the path is used.
                VisualConnectorVM foundVisConn = conn.GetRealInConnectors(false, null, true, alreadyPassedConns).FirstOrDefault();
                outLogConn = foundVisConn == null ? null : foundVisConn.LogicalConnectorVM;
            }

            if (outLogConn != null && inLogConn != null)
            {
                // A different existing partner is cleared in its own step before the new link is
                // set.
                if (inLogConn.LinkedConnectorVM != null && inLogConn.LinkedConnectorVM != outLogConn)
                {
                    inLogConn.LinkedConnectorVM = null;
                }

                inLogConn.LinkedConnectorVM = outLogConn;

                //create redundant logical connections if master then slave or opposite
                if (inLogConn.IsRedundantModeEnabled() || outLogConn.IsRedundantModeEnabled())
                {
                    LogicalConnectorVM masterLogConn = inLogConn.ParentVM is LogicalDeviceVM ? inLogConn : outLogConn;
                    LogicalConnectorVM slaveLogConn = inLogConn.ParentVM is LogicalDeviceVM ? outLogConn : inLogConn;

                    // If the item end is a redundant slave, the master siblings of both ends are
                    // linked as well. Both must exist, be enabled, have visual wiring and not
                    // already be linked to each other. Passing false keeps
                    // ConnectToDeviceConnector's refusal of redundant connectors in force.
                    if (slaveLogConn.IsRedundant)       //sleve is redudant
                    {
                        LogicalConnectorVM myMasterCorrConn = slaveLogConn.GetMyMasterCorrespondingConnector();
                        LogicalConnectorVM correspMasterLogConn = masterLogConn.GetMyMasterCorrespondingConnector();

                        if (myMasterCorrConn != null && correspMasterLogConn != null && myMasterCorrConn.IsEnabled && 
                            correspMasterLogConn.IsEnabled && myMasterCorrConn.HasVisualWiringConnector &&
                            correspMasterLogConn.HasVisualWiringConnector && myMasterCorrConn.LinkedConnectorVM != correspMasterLogConn)
                        {
                            //connect them too
                            myMasterCorrConn.ConnectToDeviceConnector(correspMasterLogConn, false);
                        }
                    }
                    else        //sleve is NOT redudant
                    {
                        // If the item end is not redundant, the redundant siblings named by
                        // CorrespRedundantConnectorId on both ends are linked, under the same
                        // existence, enabled and wiring conditions.
                        LogicalConnectorVM myRedConn = slaveLogConn.GetMySlaveCorrespondingRedundantConnector();
                        LogicalConnectorVM correspRedLogConn = masterLogConn.GetMySlaveCorrespondingRedundantConnector();

                        if (myRedConn != null && correspRedLogConn != null && myRedConn.IsEnabled && correspRedLogConn.IsEnabled && 
                            myRedConn.HasVisualWiringConnector && correspRedLogConn.HasVisualWiringConnector &&
                            myRedConn.LinkedConnectorVM != correspRedLogConn)
                        {
                            //connect them too
                            myRedConn.ConnectToDeviceConnector(correspRedLogConn, true);    //accept also if disabled
                        }
                    }
                }
            }
            else if (deleteIfNoPath)
            {
                // If no connector could be found at the other end of the path, the link is dropped
                // only when the caller asked for that.
                this.LinkedConnectorVM = null;
            }
        }

        /// <summary>
        /// Does nothing if already linked or if the parent is not a LogicalItemVM; otherwise the
        /// parent item chooses a partner, preferring preferredDevice. The parent's used flag is not
        /// passed on.
        /// </summary>
        public void AutoConnect(LogicalDeviceVM preferredDevice = null)
        {
            //if connection doesn't exist yet, try to find possible one
            if (this.LinkedConnectorVM == null && this.ParentVM != null && this.ParentVM is LogicalItemVM)
            {
                bool used;
                (this.ParentVM as LogicalItemVM).AutoConnectLogicalConnector(out used, this, null, preferredDevice);
            }
        }

        /// <summary>
        /// Orders the pair so the device-side connector is the target. If this connector's parent
        /// is not a device, secondLogConnector is taken as the device side, and
        /// ConnectToDeviceConnector silently declines if that turns out false.
        /// </summary>
        public void ConnectTo(LogicalConnectorVM secondLogConnector)
        {
            LogicalConnectorVM devConVM = this.ParentLogicalElementVM is LogicalDeviceVM ? this : secondLogConnector;
            LogicalConnectorVM otherConVM = this == devConVM ? secondLogConnector : this;

            otherConVM.ConnectToDeviceConnector(devConVM);
        }

        /// <summary>
        /// Links this item connector to a device connector. Any failed guard returns without a
        /// change or a message, so callers that need a reason should use CanConnectWith. The guards
        /// reject: the same connector, a link that already exists, a target not on a device, this
        /// not on an item, an occupied IO pair on either side, and mismatched or disallowed
        /// redundancy.
        /// </summary>
        public void ConnectToDeviceConnector(LogicalConnectorVM deviceLogConnector, bool acceptAlsoRendundantConnector = false)
        {
            if (this == deviceLogConnector)         // Connect to myself
            {
                return;
            }

            if (this.LinkedConnectorVM == deviceLogConnector) // Already connected
            {
                return;
            }

            if (deviceLogConnector.ParentVM == null || !(deviceLogConnector.ParentVM is LogicalDeviceVM))
            {
                return;
            }

            if (this.ParentVM == null || !(this.ParentVM is LogicalItemVM))
            {
                return;
            }

            // The input and output of a pair share one link, so a linked pair connector on the
            // item side blocks the new link.
            LogicalConnectorVM maybeIOConnChild = this.GetMyInputOutputPairConnector();
            if (maybeIOConnChild != null && maybeIOConnChild.LinkedConnectorVM != null)     // Item input or output is occupied
            {
                return;
            }

            LogicalConnectorVM maybeIOConnDev = deviceLogConnector.GetMyInputOutputPairConnector();
            if (maybeIOConnDev != null && maybeIOConnDev.LinkedConnectorVM != null)     // Device input or output is occupied
            {
                return;
            }

            // Read before linking, for the two redundancy guards below.
            bool redundModeEnabled = this.IsRedundantModeEnabled();

            // Not allow connection of redundant (slave) or connector if redundancy is disabled
            if (!acceptAlsoRendundantConnector && redundModeEnabled && this.IsRedundant)
            {
                return;
            }

            // Disable connection of configured redundant connector with non redundant connector
            if (redundModeEnabled && this.IsRedundant != deviceLogConnector.IsRedundant)
            {
                return;
            }

            // Dis connect from - Possibility to have input and output connected at the same time
            if (this.LinkedConnectorVM != null)
            {
                // Each side drops its current partner first, which also releases its redundant
                // counterpart through the setter.
                this.Disconnect();
            }

            // Dis connect from - Possibility to have input and output connected at the same time
            if (deviceLogConnector.LinkedConnectorVM != null)
            {
                deviceLogConnector.Disconnect();
            }

            this.LinkedConnectorVM = deviceLogConnector;

            //connect redundant connector too if any and item (this) is master
            redundModeEnabled = this.IsRedundantModeEnabled();
            // Only a master carries a CorrespRedundantConnectorId, so this links the slave
            // siblings of both ends.
            if (redundModeEnabled && (!string.IsNullOrEmpty(this.CorrespRedundantConnectorId)))        // if myConn is master and device connectors is NOT master
            {
                this.ConnectMyRedundantConnector();
            }
        }

        /// <summary>
        /// RedundantModePropertyId is either a literal "True" or "False" (any letter case) or the
        /// id of a parent dynamic property. For example, "TRUE" gives true, and "IDP_R" gives the
        /// parent's value when that value is a bool. An empty id, a missing property or a non-bool
        /// value gives false.
        /// </summary>
        public bool IsRedundantModeEnabled()
        {
            if (string.IsNullOrEmpty(this.RedundantModePropertyId))
            {
                return false;
            }

            if (this.RedundantModePropertyId.Equals("True", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (this.RedundantModePropertyId.Equals("False", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (this.ParentVM == null || !(this.ParentVM is LogicalElementVM))
            {
                return false;
            }

            LogicalElementVM el = this.ParentVM as LogicalElementVM;

            if (!el.HasDynamicProperty(this.RedundantModePropertyId))
            {
                return false;
            }

            object val = el[this.RedundantModePropertyId];

            if (!(val is bool))
            {
                return false;
            }

            return (bool)val;
        }

        /// <summary>
        /// For a master item connector linked to a device connector, looks up both slave siblings
        /// and links them to each other. Each slave is first released from any other partner.
        /// Returns true when the slaves were already linked or the link call was made; returns
        /// false when any precondition or sibling is missing, or when this slave is disabled.
        /// </summary>
        public bool ConnectMyRedundantConnector()
        {
            if (this.ParentVM == null || !(this.ParentVM is LogicalElementVM))
            {
                return false;
            }

            if (!this.IsRedundantModeEnabled())         // My redundance feature is not enabled
            {
                return false;
            }

            if (this.LinkedConnectorVM == null)         // I'm not connected yet
            {
                return false;
            }

            LogicalConnectorVM myConnectedToConn = this.LinkedConnectorVM;

            if (myConnectedToConn.ParentVM == null || !(myConnectedToConn.ParentVM is LogicalDeviceVM))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(this.CorrespRedundantConnectorId))
            {
                LogicalConnectorVM myRedConn = this.GetMySlaveCorrespondingRedundantConnector();

                if (myRedConn != null && myRedConn.IsEnabled)  // Exists also my corresponding second connector
                {
                    LogicalConnectorVM correspConn = myConnectedToConn.GetMySlaveCorrespondingRedundantConnector(); //get device correspond item I connect to

                    if (correspConn != null)
                    {
                        if (myRedConn.LinkedConnectorVM == correspConn)
                        {
                            return true;                      // Already connected - no change
                        }

                        //set to null if need
                        if (myRedConn.LinkedConnectorVM != null)
                        {
                            myRedConn.Disconnect();
                        }

                        if (correspConn.LinkedConnectorVM != null)
                        {
                            correspConn.Disconnect();
                        }

                        // The flag lets the redundant slave pass ConnectToDeviceConnector's guard
                        // against slaves.
                        myRedConn.ConnectToDeviceConnector(correspConn, true);

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// All unlink side effects (partner, model, parent, IO pair, redundant pair) come from the
        /// setter.
        /// </summary>
        public void Disconnect()
        {
            this.LinkedConnectorVM = null;
        }

        /// <summary>
        /// Runs after all view-models exist and turns the model's link into a view-model link
        /// through the map. If the linked model has no entry in the map, the link stays unset.
        /// Because the setter is used, the partner's reverse link and both models are set as well.
        /// </summary>
        public override void ResolveViewModelReferences(Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
        {
            base.ResolveViewModelReferences(modelToViewModelMap);

            LogicalConnectorM connM = this.ModelAsLogicalConnectorM;

            if (connM.LinkedConnectorM != null)
            {
                if (modelToViewModelMap.ContainsKey(connM.LinkedConnectorM))
                {
                    this.LinkedConnectorVM = modelToViewModelMap[connM.LinkedConnectorM] as LogicalConnectorVM;
                }
            }
        }

        /// <summary>
        /// Applies when the mode is on and this is an enabled, linked master whose partner is a
        /// redundant slave, which is a pairing the mode no longer allows. The link is dropped and
        /// replaced with the slave's master sibling if that one is free; otherwise AutoConnect
        /// chooses a partner.
        /// </summary>
        public void OnRedundantModeChanged()
        {
            //disable old connection if this connector is master and is connected
            if (this.IsRedundantModeEnabled() && !this.IsRedundant && this.IsEnabled && this.LinkedConnectorVM != null && this.LinkedConnectorVM.IsRedundant)
            {
                LogicalConnectorVM redCorrConn = this.LinkedConnectorVM.GetMyMasterCorrespondingConnector();
                this.Disconnect();

                if (redCorrConn != null)
                {
                    if (redCorrConn.LinkedConnectorVM == null)
                    {
                        this.ConnectToDeviceConnector(redCorrConn);
                    }
                    else
                    {
                        this.AutoConnect();
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the enabled display and the master device's free-connector list. A disabled
        /// connector is unlinked. An enabled connector on an item tries to auto-connect, preferring
        /// a device that a sibling connector on the same element already uses.
        /// </summary>
        public void OnEnabledPropertyChanged()
        {
            //set display state
            this.RaisePropertyChanged("IsEnabled");

            //collection for resource check has to be updated
            LogicalDeviceVM masterDevVM = this.ParentLogicalElementVM.GetParentMasterOrComplexDevice();

            if (masterDevVM != null)
            {
                masterDevVM.UpdateFreeConnectorsForResourceChecker();
            }

            if (this.IsEnabled)
            {
                if (!(this.ParentVM is LogicalDeviceVM))   //enable autoconnection (if not parent device logical connector which doesnt need connection)
                {
                    LogicalDeviceVM parDevVM = this.ParentLogicalElementVM.ParentDeviceVM;

                    if (parDevVM != null)
                    {
                        //get connectors enabled in same device
                        IEnumerable<LogicalDeviceVM> keepSameDeviceEnbledLogCons = parDevVM.GetFreeDeviceConnectors(this).Where(logC => (logC.ParentVM is LogicalDeviceVM)).Select(logC => ((LogicalDeviceVM)logC.ParentVM));

                        if (keepSameDeviceEnbledLogCons.Any())
                        {
                            // The first candidate device is the default, replaced below by one
                            // that a sibling connector is already linked to.
                            LogicalDeviceVM devVMToConnect = keepSameDeviceEnbledLogCons.First();

                            foreach (LogicalConnectorVM logC in this.ParentLogicalElementVM.LogicalConnectorsVM.Where(logC => (logC.LinkedConnectorVM != null) && (logC.LinkedConnectorVM.ParentVM is LogicalDeviceVM)))
                            {
                                LogicalDeviceVM logCLinkedDev = (LogicalDeviceVM)logC.LinkedConnectorVM.ParentVM;

                                if (keepSameDeviceEnbledLogCons.Contains(logCLinkedDev))
                                {
                                    devVMToConnect = logCLinkedDev;     //use the same device
                                    break;
                                }
                            }

                            this.AutoConnect(devVMToConnect);
                        }
                    }
                }
            }
            else
            {
                this.Disconnect();
            }
        }

        /// <summary>
        /// Colud be null
        /// </summary>
        /// <param name="schemeType"></param>
        /// <returns></returns>
        public VisualConnectorVM TryFindMyVisualConnector(SchemeTypeM schemeType)
        {
            // Searches the visual element of the given scheme for a connector whose
            // IDP_Logical_Connector_Id property equals this LibraryId and whose owning visual
            // element belongs to this same logical element. The first match is returned, and null
            // means no visual element or no match.
            LogicalElementVM logEl = this.ParentLogicalElementVM;

            //find in correct scheme
            VisualElementVM visEl = logEl.VisualElementsVM.FirstOrDefault(visE => visE.TargetScheme == schemeType);

            if (visEl == null)
            {
                return null;
            }

            //try to find my special custom connector
            foreach (VisualConnectorVM visCon in visEl.GetAllConnectors())
            {
                if (visCon.HasDynamicProperty("IDP_Logical_Connector_Id"))
                {
                    string logConId = visCon["IDP_Logical_Connector_Id"] as string;

                    if (!string.IsNullOrEmpty(logConId) && logConId == this.LibraryId)
                    {
                        //get visual element with connector (not sent)
                        VisualElementVM visElWithCon = visCon.ParentVisualElementVMWithLogElement;

                        // Other logical elements can share visual connectors with the same library
                        // id, so the owner is compared as well.
                        if (visElWithCon != null && visElWithCon.LogicalElementVM == logEl)     //found logical element is me
                        {
                            return visCon;
                        }
                    }
                }
            }

            return null;
        }

        #endregion

        #region Protected

        /// <summary>
        /// Both mutual links are cleared before deletion, so neither the visual connector nor the
        /// partner keeps pointing at a deleted connector.
        /// </summary>
        protected override void BeforeDelete()
        {
            base.BeforeDelete();

            this.VisualWiringConnectorVM = null;
            this.Disconnect();
        }

        #endregion

        #endregion

        #region Event handlers

        protected override void OnPropertyChanged(string propertyName)
        {
            // CanLink is forwarded to the visual connector even during undo or redo. Everything
            // after the undo check is skipped while undo or redo is running.
            base.OnPropertyChanged(propertyName);

            if (propertyName == "CanLink" && this.VisualWiringConnectorVM != null)
            {
                this.VisualWiringConnectorVM.RaisePropertyChangedPublic(propertyName);
            }

            if (UndoRoot.Current.IsUndoingOrRedoing)
            {
                return;
            }

            //set Label
            if (propertyName == "VisualWiringConnectorVM" || propertyName == "Label" || propertyName == "Name")
            {
                // The visual label is Label when it is non-empty and Name otherwise; Name is then
                // re-raised on the visual connector for the tree view.
                if (this.VisualWiringConnectorVM != null)
                {
                    //get label from Label or Name
                    if (string.IsNullOrEmpty(this.Label))
                    {
                        this.VisualWiringConnectorVM.SetConnectorLabel(this.Name);
                    }
                    else
                    {
                        this.VisualWiringConnectorVM.SetConnectorLabel(this.Label);
                    }

                    this.VisualWiringConnectorVM.RaisePropertyChangedPublic("Name");    //to update name in TreeView
                }
            }

            // Name, label and type restriction all read the parent's properties, so they are
            // reloaded once a logical element becomes the parent.
            if (propertyName == "ParentVM" && this.ParentVM != null && this.ParentVM is LogicalElementVM)
            {
                this.ReloadLabel();
                this.ReloadName();
                this.ReloadRestrictedElementTypeToConnect();
            }

            //keep disconnecting
            if (propertyName == "IsEnabled" && this.ParentVM is LogicalElementVM)
            {
                ((LogicalElementVM)this.ParentVM).RefreshState();
            }
        }

        #endregion

        #region Helpers
        
        /// <summary>
        /// Notifies the new restriction, drops the current link if the full CanConnectWith rules
        /// now reject it, then refreshes the root master device's free-connector list.
        /// </summary>
        private void ReloadRestrictedElementTypeToConnect()
        {
            this.RaisePropertyChanged("RestrictedElementTypeToConnect");

            if (this.LinkedConnectorVM != null && !this.CanConnectWith(this.LinkedConnectorVM))
            {
                this.Disconnect();
            }

            LogicalDeviceVM masterDevVM = this.ParentLogicalElementVM.RootAsMasterDevice;

            if (masterDevVM != null)
            {
                masterDevVM.UpdateFreeConnectorsForResourceChecker();
            }
        }

        /// <summary>
        /// The library name is a format with {id} placeholders, each replaced by the parent's
        /// dynamic property value. Example: "Out {IDP_N}" with IDP_N = 4 gives "Out 4", and an
        /// unknown id gives "Out {Missing IDP_N property!}". While a document is opening,
        /// placeholder ids are still collected but Name is not assigned unless
        /// ignoreIfOpeningDocument is false.
        /// </summary>
        public void ReloadName(bool ignoreIfOpeningDocument = true)
        {
            LogicalElementVM par = this.ParentVM as LogicalElementVM;

            if (par == null)
            {
                return;
            }

            string nameFormat = this.ModelAsLogicalConnectorM.LibraryName;

            if (nameFormat != null)
            {
                // The lazy .*? makes "{A}-{B}" produce two matches, A and B, rather than one
                // spanning both.
                var reg = new Regex("{(?<inner>.*?)}", RegexOptions.Multiline);

                foreach (Match match in reg.Matches(nameFormat))
                {
                    string val = match.Value;
                    string innerModelPropId = match.Groups["inner"].Value;

                    string newVal = innerModelPropId;

                    if (par.HasDynamicProperty(innerModelPropId))
                    {
                        newVal = par[innerModelPropId].ToString();

                        // Remembering the id lets OnDynPropertyChangedOnMyParent rebuild the name
                        // when that property changes.
                        this._parentDynPropForNameReloading.Add(innerModelPropId);
                    }
                    else
                    {
                        newVal = "{Missing " + innerModelPropId + " property!}";
                    }

                    // Replace swaps every occurrence, so a placeholder used twice is fully
                    // replaced at its first match.
                    nameFormat = nameFormat.Replace(val, newVal);
                }

                if (!ignoreIfOpeningDocument || !DocumentVM.IsOpening)
                {
                    this.Name = nameFormat;

                    //raise property change for parent names too
                    par.OnLogicalConnectorNameChanged(this);
                }
            }
        }

        /// <summary>
        /// If redundant pair is configured for me, the redundant connector is returned, else null
        /// </summary>
        private LogicalConnectorVM GetMySlaveCorrespondingRedundantConnector()
        {
            // Finds the sibling on the same element whose LibraryId equals this connector's
            // CorrespRedundantConnectorId; null without a parent element, without an id or without
            // a match.
            if (this.ParentVM == null || !(this.ParentVM is LogicalElementVM))
            {
                return null;
            }

            //LogicalConnectorsVM on sibling item
            if (string.IsNullOrEmpty(this.CorrespRedundantConnectorId))
            {
                return null;
            }

            LogicalConnectorVM redConn = ((LogicalElementVM)this.ParentVM).LogicalConnectorsVM.FirstOrDefault(conn => conn.LibraryId == this.CorrespRedundantConnectorId);

            if (redConn == null)
            {
                return null;
            }

            return redConn;
        }

        /// <summary>
        /// Reverse of the slave lookup: the first sibling whose CorrespRedundantConnectorId equals
        /// this LibraryId.
        /// </summary>
        public LogicalConnectorVM GetMyMasterCorrespondingConnector()
        {
            if (this.ParentVM == null || !(this.ParentVM is LogicalElementVM))
            {
                return null;
            }

            return ((LogicalElementVM)this.ParentVM).LogicalConnectorsVM.FirstOrDefault(con => con.CorrespRedundantConnectorId == this.LibraryId);
        }

        /// <summary>
        /// Null when the mode is off. Otherwise a slave (IsRedundant) gets its master and a master
        /// gets its slave.
        /// </summary>
        private LogicalConnectorVM GetMyRedundantPairConnector()
        {
            if (!this.IsRedundantModeEnabled())
            {
                return null;
            }

            if (this.IsRedundant)       // I'm slave
            {
                return this.GetMyMasterCorrespondingConnector();
            }
            else                        // I'm master
            {
                return this.GetMySlaveCorrespondingRedundantConnector();
            }
        }

        /// <summary>
        /// Returns input or output connector (corresponding with my input/output) if exists.
        /// </summary>
        public LogicalConnectorVM GetMyInputOutputPairConnector()
        {
            // Looks up the sibling whose LibraryId equals InputOutputPairId; null when there is no
            // id, no parent element or no match.
            if (string.IsNullOrEmpty(this.InputOutputPairId))
            {
                return null;
            }

            if (this.ParentVM == null || !(this.ParentVM is LogicalElementVM))
            {
                return null;
            }

            return ((LogicalElementVM)this.ParentVM).LogicalConnectorsVM.FirstOrDefault(con => con.LibraryId == this.InputOutputPairId);
        }

        public void OnMyInputOutputPairChangedState(LogicalConnectorVM myPair)
        {
            // Called by the pair's setter, because this connector's IsOccupied depends on the
            // pair's link.
            this.RaisePropertyChanged("IsOccupied");

            if (this.VisualWiringConnectorVM != null)
            {
                this.VisualWiringConnectorVM.RaiseOccupiedProperty();
            }
        }

        /// <summary>
        /// Returns true if two connection can be connected mutualy (are connectable)
        /// </summary>
        /// <param name="secondConVM">The second con vm.</param>
        /// <param name="allConnectors">If any collection is passed, the allConnectors can be connected only to one second connector (if there are more of it, than false is returned)! </param>
        /// <param name="tempErrorMessage">The temp error message.</param>
        /// <param name="checkCanConnectOnlyToSameElementAsLogConId"> For checking only within AutoConnector method.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can connect with] the specified second con vm; otherwise, <c>false</c>.
        /// </returns>
        public bool CanConnectWith(LogicalConnectorVM secondConVM, UndoObservableCollection<ObjectVM> allConnectors, string tempErrorMessage = null, bool checkCanConnectOnlyToSameElementAsLogConId = true)
        {
            // Runs the single-pair rules first and checks the group rule only when they pass and a
            // collection is given.
            bool can = this.CanConnectWith(secondConVM, out tempErrorMessage, false, checkCanConnectOnlyToSameElementAsLogConId);

            if (allConnectors == null || !can)
            {
                return can;
            }

            foreach (var item in allConnectors)
            {
                if (!(item is LogicalConnectorVM))
                {
                    continue;
                }

                if (this.Id == item.Id)
                {
                    continue;
                }

                var logConn = (LogicalConnectorVM)item;

                // Each other connector L in the collection that is linked to something other than
                // secondConVM S must fit S's group. If S has no group, neither L nor L's partner
                // may have one. If S and L both have groups, they must be equal and on the same
                // element. If S and L's partner both have groups, the same holds for them.
                // Example: S in group G on E1 and L in group G on E2 gives false.
                can = logConn == null || 
                      logConn.LinkedConnectorVM == null ||             // not connected yet or
                      logConn.LinkedConnectorVM == secondConVM ||      // tested connection's pair is also   (still connecting)
                      ((secondConVM.ConnectorGroup != null || logConn.LinkedConnectorVM.ConnectorGroup == null) && // without group on second connector, the others cannot have one
                       (secondConVM.ConnectorGroup != null || logConn.ConnectorGroup == null) &&
                       ((secondConVM.ConnectorGroup == null || logConn.ConnectorGroup == null) || secondConVM.ConnectorGroup.Equals(logConn.ConnectorGroup)) && // they are grouped, then element has to be the same
                       (secondConVM.ConnectorGroup == null || logConn.ConnectorGroup == null || secondConVM.ParentLogicalElementVM.Id.Equals(logConn.ParentLogicalElementVM.Id)) &&
                       ((secondConVM.ConnectorGroup == null || logConn.LinkedConnectorVM.ConnectorGroup == null) || secondConVM.ConnectorGroup.Equals(logConn.LinkedConnectorVM.ConnectorGroup)) && //same for linked connector with second connector
                       (secondConVM.ConnectorGroup == null || logConn.LinkedConnectorVM.ConnectorGroup == null || secondConVM.ParentLogicalElementVM.Id.Equals(logConn.LinkedConnectorVM.ParentLogicalElementVM.Id)));
                
                if (!can)
                {
                    return false;
                }
            }

            return can;
        }

        /// <summary>
        /// Convenience form without an error message.
        /// </summary>
        public bool CanConnectWith(LogicalConnectorVM secondConVM, bool checkCanConnectOnlyToSameElementAsLogConId = true)
        {
            string errorMessage;
            return this.CanConnectWith(secondConVM, out errorMessage, false, checkCanConnectOnlyToSameElementAsLogConId);
        }

        /// <summary>
        /// Checks run from cheap to costly and stop at the first failure. An error id is produced
        /// only for the rule checks from redundancy onward and only when fillErrorMessage is true.
        /// </summary>
        public bool CanConnectWith(LogicalConnectorVM secondConVM, out string idsErrorMessage, bool fillErrorMessage = true, bool checkCanConnectOnlyToSameElementAsLogConId = true)
        {
            // Holds both connectors so the per-connector rules below run in both directions.
            LogicalConnectorVM[] tested = new[] { this, secondConVM };

            idsErrorMessage = null;

            if (secondConVM == null)
            {
                return false;
            }

            if (!this.IsEnabled || !secondConVM.IsEnabled)
            {
                return false;
            }

            if (this.IsInput == secondConVM.IsInput)
            {
                return false;
            }

            if (this.SignalType != secondConVM.SignalType)
            {
                return false;
            }

            // Occupied also covers a linked IO pair of secondConVM, so the second side's pair
            // needs no separate check; a link to this connector itself is allowed.
            if (secondConVM.IsOccupied && secondConVM.LinkedConnectorVM != this)
            {
                return false;
            }

            LogicalConnectorVM myIOPairConn = this.GetMyInputOutputPairConnector();

            if (myIOPairConn != null && myIOPairConn.LinkedConnectorVM != null)
            {
                return false;
            }

            // If either side has redundant mode on, both must agree on being redundant.
            if ((this.IsRedundantModeEnabled() || secondConVM.IsRedundantModeEnabled()) && this.IsRedundant != secondConVM.IsRedundant)
            {
                if (fillErrorMessage)
                {
                    idsErrorMessage = "IDS_Redundant_Mode_Cannot_Connect"; //Element has enabled master-slave mode, this connector cannot be connected.";
                }

                return false;
            }

            // A type restriction applies only when the other connector sits on an item; device
            // connectors are not restricted by it.
            string firstElType = this.RestrictedElementTypeToConnect;

            if (firstElType != null)
            {
                LogicalItemVM secondAsItem = secondConVM.ParentVM as LogicalItemVM;

                if (secondAsItem != null && secondAsItem.ElementTypeForConnectors != firstElType)
                {
                    if (fillErrorMessage) { idsErrorMessage = LocalizationMgr.GetString("IDS_Allowed_Type_Of_Item") + firstElType; }

                    return false;
                }
            }

            string secondElType = secondConVM.RestrictedElementTypeToConnect;

            if (secondElType != null)
            {
                LogicalItemVM firstAsItem = this.ParentVM as LogicalItemVM;

                if (firstAsItem != null && firstAsItem.ElementTypeForConnectors != secondElType)
                {
                    if (fillErrorMessage) { idsErrorMessage = LocalizationMgr.GetString("IDS_Allowed_Type_Of_Item") + secondElType; }

                    return false;
                }
            }

            foreach (var firstC in tested)
            {
                // The other connector of the two.
                LogicalConnectorVM ownerSecondConVM = tested.First(con => con != firstC);       //get second

                if (checkCanConnectOnlyToSameElementAsLogConId)
                {
                    //If AutoConnect parameter set, try to find logical element with required id to check if connector can be connected only to elements which are linked to his
                    if (!string.IsNullOrEmpty(firstC.ModelAsLogicalConnectorM.CanConnectOnlyToSameElementAsLogConId))
                    {
                        // CanConnectOnlyToSameElementAsLogConId names a sibling connector. The
                        // other connector must then sit on the element that sibling is linked to.
                        // Example: sibling S1 is linked to device D; a partner on D passes, a
                        // partner on D2 fails, and an unlinked S1 fails too.
                        LogicalConnectorVM logCon = firstC.ParentLogicalElementVM.LogicalConnectorsVM.FirstOrDefault(logCon2 => logCon2.LibraryId == firstC.ModelAsLogicalConnectorM.CanConnectOnlyToSameElementAsLogConId);

                        if (logCon != null)
                        {
                            if (logCon.LinkedConnectorVM == null)
                            {
                                if (fillErrorMessage)
                                {
                                    idsErrorMessage = LocalizationMgr.GetStringFormat("IDS_Cannot_Connect_BecauseOf_Second_IsNot_Connected", firstC.Name, firstC.ParentLogicalElementVM.Name, logCon.Name, logCon.ParentLogicalElementVM.Name);
                                }

                                return false;
                            }
                            else if (ownerSecondConVM.ParentLogicalElementVM != logCon.LinkedConnectorVM.ParentLogicalElementVM)
                            {
                                if (fillErrorMessage)
                                {
                                    idsErrorMessage = LocalizationMgr.GetStringFormat("IDS_Connector_Can_Be_Connected_Only_To", firstC.Name, firstC.ParentLogicalElementVM.Name, logCon.LinkedConnectorVM.ParentLogicalElementVM.Name);
                                }

                                return false;
                            }
                        }
                    }
                }

                #region ConnectedCustomMethods

                // An empty interface-type list allows any type.
                if (firstC.ModelAsLogicalConnectorM.CanConnectOnlyToInterfaceTypes.Any() && (!firstC.ModelAsLogicalConnectorM.CanConnectOnlyToInterfaceTypes.Contains(ownerSecondConVM.InterfaceType)))
                {
                    if (fillErrorMessage)
                    {
                        StringBuilder sb = new StringBuilder();

                        foreach (var item in firstC.ModelAsLogicalConnectorM.CanConnectOnlyToInterfaceTypes)
                        {
                            sb.Append(item + ",");
                        }

                        // Drops the trailing comma; the list is non-empty here because of the Any
                        // check above.
                        sb.Remove(sb.Length - 1, 1);
                        idsErrorMessage = LocalizationMgr.GetStringFormat("IDS_Connector_Can_Be_Connected_Only_To_Types", firstC.Name, firstC.ParentLogicalElementVM.Name, sb.ToString());
                    }

                    return false;
                }

                // The other connector must belong to a device whose DevType is Master or Complex.
                if (firstC.ModelAsLogicalConnectorM.CanConnectOnlyToMaster &&
                    (!(ownerSecondConVM.ParentLogicalElementVM is LogicalDeviceVM)
                    || !(((LogicalDeviceVM)ownerSecondConVM.ParentLogicalElementVM).DevType == LogicalDeviceTypeM.Master || ((LogicalDeviceVM)ownerSecondConVM.ParentLogicalElementVM).DevType == LogicalDeviceTypeM.Complex)))
                {
                    if (fillErrorMessage)
                    {
                        LogicalDeviceVM masterOrComplexDevVM = secondConVM.ParentLogicalElementVM.GetParentMasterOrComplexDevice();
                        idsErrorMessage = LocalizationMgr.GetStringFormat("IDS_Connector_Can_Be_Connected_Only_To", firstC.Name, firstC.ParentLogicalElementVM.Name, masterOrComplexDevVM == null ? string.Empty : masterOrComplexDevVM.Name);
                    }

                    return false;
                }

                var blockCustomCondAttr = firstC.ModelAsLogicalConnectorM.BlockedForElementsWithCustomAttrib;

                // Fails when the other element's library object has any custom attribute listed as
                // blocked for this connector.
                if (blockCustomCondAttr.Any())
                {
                    LibraryObjectVM libVM = ownerSecondConVM.ParentLogicalElementVM.GetLibraryObjectVM();

                    string[] condAttr = libVM == null ? null : libVM.LibObject.CustomAttribs;

                    if (condAttr != null && blockCustomCondAttr.Intersect(condAttr).Any())
                    {
                        if (fillErrorMessage)
                        {
                            idsErrorMessage = LocalizationMgr.GetStringFormat("IDS_Element_Cannot_Be_Connected_To_Connector", ownerSecondConVM.ParentLogicalElementVM.Name, firstC.Name);
                        }

                        return false;
                    }
                }

                #endregion
            }

            //get device -- cannot be parametrized as other parameters, because Natural Based Check need original VM devVM; this methods was called also from outside where this require
            //geting dev VM and device connector
            LogicalConnectorVM devConVM = this.ParentVM is LogicalDeviceVM ? this : secondConVM;
            // Whichever connector sits on a device is the device side and the other is the encoder
            // side. When this is not on a device, the cast below assumes that secondConVM's parent
            // is a device.
            LogicalConnectorVM encoderConnectorVM = ReferenceEquals(this, devConVM) ? secondConVM : this;

            LogicalDeviceVM deviceVM = (LogicalDeviceVM)(devConVM).ParentVM;

            //Applicable2 - Survo Only: Check if after connection is possible to connect this axis with free encoder combinations
            LogicalEncoderCombItemVM encoderCombLogItemVM = encoderConnectorVM.GetLastAncestorAs<LogicalEncoderCombItemVM>(false);

            // The encoder rules apply only when the non-device connector lies inside a
            // LogicalEncoderCombItemVM.
            if (encoderCombLogItemVM != null && deviceVM != null)
            {
                var validEncoderCombs = deviceVM.GetValidEncoderCombinations();

                if (!validEncoderCombs.Any())
                {
                    if (fillErrorMessage)
                    {
                        idsErrorMessage = "IDS_Error_Not_Possible_To_Connect_Encoder_Combination";
                    }

                    return false;
                }

                // Each combination connection is a tuple: Item1 is the item instance id, Item2 the
                // item connector's library id, and Item3 the device connector's library id.
                string myEncoderChildId = ((LogicalItemVM)encoderConnectorVM.ParentVM).ModelAsLogicalItemM.InstanceId;
                string encoderConnectorId = encoderConnectorVM.LibraryId;
                string devConnectorId = devConVM.LibraryId;

                //which can be used if connected
                IEnumerable<EncoderCombinationM> suitableCombinations = validEncoderCombs.Where(comb => comb.Id == encoderCombLogItemVM.LibraryId &&
                                                                                                              comb.Connections.Any(con => con.Item1 == myEncoderChildId && con.Item2 == encoderConnectorId && con.Item3 == devConnectorId));

                // A suitable combination has this combination item's id and contains exactly this
                // item-to-device connector mapping.
                if (!suitableCombinations.Any()) //selected combination by item is not valid at all, even if is not device specific
                {
                    if (fillErrorMessage) { idsErrorMessage = "IDS_Error_Not_Possible_To_Connect_Encoder_Combination"; }

                    return false;
                }

                //connections in selected combinations which depends on device - those has to be fulfilled already
                if (encoderCombLogItemVM.GetAllDescendantsAs<LogicalConnectorVM>().Where(logCon => logCon != encoderConnectorVM).Any(connector => connector.LinkedConnectorVM != null && (!ReferenceEquals(connector.LinkedConnectorVM.ParentVM, deviceVM) || !suitableCombinations.Any(comb => comb.Connections.Any(con => con.Item3 == connector.LinkedConnectorVM.LibraryId)))))
                {
                    if (fillErrorMessage) { idsErrorMessage = "IDS_Error_Not_Possible_To_Connect_Encoder_Combination"; }

                    return false;
                }

                ///check if there will be free axis bcs of other encoder combinations than device specific after connection
                if (suitableCombinations.All(suitComb => { LogicalEncoderCombItemVM maybeCurrent = deviceVM.GetCurrentEncoderCombinationForAxis(suitComb.AxisNumber); return maybeCurrent != null && !ReferenceEquals(maybeCurrent, encoderCombLogItemVM); }))
                {
                    if (fillErrorMessage)
                    {
                        idsErrorMessage = LocalizationMgr.GetStringFormat("IDS_Error_No_Free_Axis_For", encoderCombLogItemVM.Name);
                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Empty or null - allowed element type
        /// </summary>
        public string RestrictedElementTypeToConnect
        {
            // Read from the model on each access.
            get { return this.ModelAsLogicalConnectorM.RestrictedElementTypeToConnect; }
        }
        
        /// <summary>
        /// Dispatches a parent property change to each handler whose id matches. One property can
        /// match several ids, and the handlers then run in the order shown.
        /// </summary>
        public void OnDynPropertyChangedOnMyParent(string propertyName)
        {
            LogicalConnectorM myConnM = this.ModelAsLogicalConnectorM;

            if (propertyName == myConnM.LabelId)
            {
                this.ReloadLabel();
            }

            //signal enum changed
            if (propertyName == myConnM.SignalEnumId)
            {
                // The enum value holds a device connector's Guid as text; empty or "None" means
                // the connector should be unlinked.
                PropertyEnum enumProp = this.ParentLogicalElementVM.ModelAsElementObjectM.Property(propertyName) as PropertyEnum;

                if (enumProp != null)
                {
                    if (!string.IsNullOrEmpty(enumProp.ValueEnum) && enumProp.ValueEnum != "None")
                    {
                        LogicalDeviceVM devVM = this.ParentLogicalElementVM.ParentDeviceVM;

                        if (devVM != null)
                        {
                            LogicalConnectorVM conVM = devVM.GetConnectorByGuid(new Guid(enumProp.ValueEnum));

                            // A value that matches the current link does not reconnect; otherwise
                            // ConnectToDeviceConnector applies its usual guards.
                            if (this.LinkedConnectorVM != conVM || this.LinkedConnectorVM == null)
                            {
                                this.ConnectToDeviceConnector(conVM);
                            }
                        }
                    }
                    else                                    //NONE
                    {
                        if (this.LinkedConnectorVM != null)
                        {
                            this.Disconnect();
                        }
                    }
                }
            }

            if (propertyName == this.RedundantModePropertyId)
            {
                this.OnRedundantModeChanged();
            }

            if (propertyName == myConnM.ElementTypePropId)
            {
                this.ReloadRestrictedElementTypeToConnect();
            }
            
            if (propertyName == this.EnabledPropertyId)
            {
                this.OnEnabledPropertyChanged();
            }

            //name is based on another prop
            if (this.ParentDynPropForNameReloading.Contains(propertyName))
            {
                this.ReloadName();
            }
        }
        
        /// <summary>
        /// The label is overwritten only when the parent property holds a non-empty string; an
        /// empty or missing value leaves the previous label unchanged.
        /// </summary>
        public void ReloadLabel()
        {
            LogicalConnectorM connM = this.ModelAsLogicalConnectorM;

            string labelId = connM.LabelId;

            if (!string.IsNullOrEmpty(labelId))
            {
                LogicalElementVM par = this.ParentLogicalElementVM;

                if (par != null && par.HasDynamicProperty(labelId))
                {
                    string val = par[labelId] as string;

                    if (!string.IsNullOrEmpty(val))
                    {
                        this.Label = val;
                    }
                }
            }
        }

        #endregion
    }
}
