/*
 * Keeps a view model of one connection wire in step with its ConnectionM model, and answers
 * questions about what the wire links. Synchronize rebuilds two undo-tracked collections: child
 * segment and junction view models matched to the model by reference, and the connector view
 * models found on the owning sheet. Synchronize runs whenever the model raises a property change.
 * The connector collection feeds the graph queries. These queries follow the wire through
 * terminals and groups to its real endpoints, and tracing, element lookup and TerminalItems build
 * on them. Branch selection and filter visibility work on the child segments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document {
    /// <summary>
    /// Treats the first connector with IsInput false as the single out connector and every other
    /// connector as an input. Filtering and tracing are built on that split.
    /// </summary>
    internal class ConnectionVM : ConItemVM, IFilterable, ITraceable {
        #region Variables
        /// <summary>
        /// The owning manager. It gives write permission and the sheet that Synchronize searches
        /// for connector view models. It is null after Destroy, and while it is null, Synchronize
        /// adds no connectors.
        /// </summary>
        private ConnectionManagerVM _connectionManagerVM;
        /// <summary>
        /// Holds the ConSegmentVM and ConJunctionVM children. Each child is paired with its model
        /// object by reference, which is how ConItemVMOf finds it. Because the collection is
        /// undo-aware, adding and removing children here can be undone.
        /// </summary>
        private readonly UndoObservableCollection<ConItemVM> _childrenVM = new UndoObservableCollection<ConItemVM>();
        /// <summary>
        /// These connectors are not created by this class. Synchronize looks them up on the sheet
        /// and sets each one's ConnectionVM back to this instance.
        /// </summary>
        private readonly UndoObservableCollection<VisualConnectorVM> _connectorsVM = new UndoObservableCollection<VisualConnectorVM>();
        /// <summary>
        /// True only while SelectBranchOf is setting IsSelected on the segments of one branch. Any
        /// nested call made during that loop returns at once.
        /// </summary>
        private bool _recursionBlocker;
        /// <summary>
        /// Setting this field goes through IsSignalOn so that the segments are refreshed.
        /// </summary>
        private bool _isSignalOn;
        #endregion

        #region Constructors
        // ---------------------------------------------------------------------
        // ConnectionVM
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public ConnectionVM(ConnectionM model) : base(model) { }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the live collection that Synchronize edits, not a copy.
        /// </summary>
        public UndoObservableCollection<ConItemVM> ChildrenVM { get { return _childrenVM; } }

        // ---------------------------------------------------------------------
        // ConnectionManagerVM
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public ConnectionManagerVM ConnectionManagerVM {
            get { return _connectionManagerVM; }
            set {
                // Returning on an equal value keeps a no-op assignment from creating an undo
                // entry.
                if (_connectionManagerVM == value)
                    return; 
                // Reports the old and new value to the undo framework, keyed by the field's name,
                // before the field changes.
                Undo.OnChangingField(this, "_connectionManagerVM", _connectionManagerVM, value);
                _connectionManagerVM = value;
            }
        }

        // ---------------------------------------------------------------------
        // ModelAsConnectionM
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public ConnectionM ModelAsConnectionM { get { return Model as ConnectionM; } }


        /// <summary>
        /// Returns null when every connector is an input. If several non-input connectors exist,
        /// only the first one in collection order counts.
        /// </summary>
        public VisualConnectorVM OutConnectorVM { get { return _connectorsVM.FirstOrDefault(obj => !obj.IsInput); } }

        /// <summary>
        /// Builds a new list on each call, filtered from the connector collection in its order.
        /// </summary>
        public List<VisualConnectorVM> InConnectorsVM {
            get { return _connectorsVM.Where(obj => obj.IsInput).ToList(); }
        }

        /// <summary>
        /// Returns the connectors leading to a "real" elementVM (no terminals onthe way)
        /// </summary>
        /// <value>Real connectorsVM</value>
        public List<VisualConnectorVM> RealConnectors {
            // When a terminal is attached, the result replaces what lies beyond the terminal with
            // the non-terminal connectors reached through it. With no terminal, it is just a copy
            // of all connectors.
            get {
                // if this is connected to a terminal, we have to pass through it
                var termCon = _connectorsVM.FirstOrDefault(obj => obj.ParentVisualElementVMWithLogElement != null && obj.ParentVisualElementVMWithLogElement.IsTerminal);
                // Only the first connector whose element is a terminal is set aside. Every other
                // connector is kept, together with whatever its real other side yields.
                if (termCon != null) {
                    var result = new List<VisualConnectorVM>();
                    foreach (var conVm in _connectorsVM.Where(obj => obj != termCon)) {
                        result.Add(conVm);
                        // With isReal set, GetOtherSideOf gives the real out connector for an
                        // input and the real in connectors for an output, without entering groups.
                        // Any results that are still terminals are dropped.
                        result.AddRange(GetOtherSideOf(conVm, true).Where(obj => obj.ParentVisualElementVMWithLogElement != null && !obj.ParentVisualElementVMWithLogElement.IsTerminal));
                    }
                    // The same far connector can be reached from several local connectors, so
                    // duplicates are removed here.
                    result = result.Distinct().ToList();
                    return result;
                }

                // if it's not pass all connectors
                return _connectorsVM.ToList();
            }
        }

        /// <summary>
        /// Returns ConVM's connectors
        /// </summary>
        /// <value>The connectors.</value>
        public IEnumerable<VisualConnectorVM> Connectors { get { return _connectorsVM; } }

        /// <summary>
        /// Returns all comnnected items (might contain multiple entries)
        /// </summary>
        /// <value>The connected items.</value>
        public List<VisualItemVM> ConnectedItems { get { return _connectorsVM.Where(obj => obj.ParentVisualItemVM != null).Select(obj => obj.ParentVisualItemVM).Distinct().ToList(); } }

        /// <summary>
        /// Returns all connected elements (might contain multiple entries)
        /// </summary>
        /// <value>The connected items.</value>
        public List<VisualElementVM> ConnectedElements {
            // Only connectors whose parent element carries a logical element count. Duplicates are
            // removed, because one element can own several connectors on the same wire.
            get {
                return
                    _connectorsVM.Where(obj => obj.ParentVisualElementVMWithLogElement != null).Select(
                        obj => obj.ParentVisualElementVMWithLogElement).Distinct().ToList();
            }
        }

        /// <summary>
        /// Returns all non terminal connected items. Formaly returned "real" but with the remark that the dat loosely connected symbols are counted as real, too.
        /// </summary>
        /// <value>The real connected items.</value>
        public List<VisualItemVM> ConnectedRealItems {
            // Example: this wire joins item A and terminal T, and T's own connections reach item
            // B. The items gathered are A, T and B. Terminals are then removed, leaving A and B.
            get {
                var items = ConnectedItems;
                var terminals = TerminalItems;
                foreach (var vis in terminals) {
                    // Items already counted can be reached again through a terminal's connections,
                    // so they are only deduplicated after this loop.
                    vis.ConnectionsVM.ForEach(obj => items.AddRange(obj.ConnectedItems));
                }
                // The removal uses the list from TerminalItems, so only the one or two terminals
                // found there are removed.
                items = items.Except(terminals).Distinct().ToList();
                return items;
            }
        }

        /// <summary>
        /// Returns all non terminal connected elements
        /// </summary>
        /// <value>The real connected items.</value>
        public List<VisualElementVM> ConnectedRealElements {
            // Uses the same steps as ConnectedRealItems, but starts from ConnectedElements and
            // removes the same terminal list.
            get {
                var elements = ConnectedElements;
                var terminals = TerminalItems;
                foreach (var vis in terminals) {
                    vis.ConnectionsVM.ForEach(obj => elements.AddRange(obj.ConnectedItems));
                }
                elements = elements.Except(terminals).Distinct().ToList();
                return elements;
            } 
        }

        /// <summary>
        /// Returns connected terminals if any.
        /// </summary>
        /// <value>The terminal items.</value>
        public List<VisualItemVM> TerminalItems {
            // Returns at most two items. The first is the first terminal directly on this wire.
            // The second is a terminal on the wire reached from it.
            get {
                var result = new List<VisualItemVM>();
                var terminal = ConnectedItems.FirstOrDefault(obj => obj.IsTerminal);
                if (terminal != null) {
                    result.Add(terminal);
                    // Both lookups here run against this connection and start from the terminal's
                    // first connector. GetOtherSideOf returns an empty list for a null connector,
                    // so a terminal with no connectors leaves terminalCon null instead of
                    // throwing.
                    var terminalCon = GetOtherSideOf(terminal.ItemConnectors.FirstOrDefault()).FirstOrDefault(); // connector to terminal 2
                    // The second step follows the real path through terminals, not just the plain
                    // opposite side.
                    terminalCon = GetOtherSideOf(terminalCon, true).FirstOrDefault(); // connector to terminal 2 but on the other side
                    // A connector with no ConnectionVM ends the search, leaving only the first
                    // terminal in the result.
                    if (terminalCon != null && terminalCon.ConnectionVM != null) {
                        terminal = terminalCon.ConnectionVM.ConnectedItems.FirstOrDefault(obj => obj.IsTerminal);
                        if (terminal != null) {
                            result.Add(terminal);
                        }
                    }
                }
                return result;
            }
        }

        public override bool CanBeDeletedByUser {
            get {
                // All() returns true on an empty list, so a connection with no connected items is
                // never deletable by the user. The same holds when no connected item has CanLink
                // set.
                if (ConnectedItems.All(t => !t.CanLink))
                    return false;
                if (IsReadOnly)
                    return false;
                // A NonDeletableAttribute on the model blocks deletion even when the checks above
                // pass.
                if (ModelAsConnectionM.Attribs.Any(obj => obj is NonDeletableAttribute))
                    return false;
                return true;
            }
        }

        // ---------------------------------------------------------------------
        // IsSignalOn
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public bool IsSignalOn {
            get { return _isSignalOn; }
            set {
                // An unchanged value returns early, so segments are refreshed only on a real
                // change.
                if (value == _isSignalOn)
                    return;
                _isSignalOn = value;
                // Only segment children are told to refresh. Junction children are left as they
                // are.
                foreach (var conSegVM in ChildrenVM.OfType<ConSegmentVM>()) {
                    conSegVM.RefreshIsSignalOn();
                }
            }
        }
        #endregion

        public override bool IsReadOnly {
            get {
                // Without a manager this check is skipped, so a detached connection is not
                // read-only on that account.
                if (ConnectionManagerVM != null && !ConnectionManagerVM.CanWrite)
                    return true;
                // An "Encoder" connection is locked only when exactly one item is connected and
                // that item's logical element is a LogicalEncoderCombItemVM. With two or more
                // items it stays editable.
                if (ModelAsConnectionM.ConnectionType == "Encoder") {
                    var items = ConnectedItems;
                    if (items.Count == 1 && items.First().LogicalElementVM is LogicalEncoderCombItemVM)
                        return true;
                }
                return false;
            }
        }
        #region IFilterable implementation
        /// <summary>
        /// Gets or sets a value indicating whether this instance is filtered.
        /// WE ARE GETTING THIS - THEREFORE IGNORE THIS!
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is filtered; otherwise, <c>false</c>.
        /// </value>
        public bool IsFiltered {
            // The getter is fixed, and the setter ignores the assigned value. Any assignment only
            // recomputes the visibility of segments, junctions and connection ends.
            // RaiseIsFiltered uses this.
            get { return true; }
            set {
                // Every child starts as a visible candidate. Branches are then removed, or the
                // whole list is cleared.
                var visibleItems = new List<ConItemVM>();
                visibleItems.AddRange(ChildrenVM);
                // When the out connector is missing or has IsFiltered set, each input connector
                // with IsFiltered false takes its own branch out of view. When the out connector
                // has IsFiltered false, nothing on this wire stays visible.
                if (OutConnectorVM == null || OutConnectorVM.IsFiltered) {
                    foreach (var inCon in InConnectorsVM) {
                        if (inCon.IsFiltered)
                            continue;
                        // Finds the segment attached to the input. If none is found, GetBranchOf
                        // returns an empty list and nothing is removed.
                        var offsetSeg = GetOffsetSegmentOf(inCon);
                        var remBranch = GetBranchOf(offsetSeg);
                        visibleItems = visibleItems.Except(remBranch).ToList();
                        // Stops early once no candidates are left, since further removals cannot
                        // change the result.
                        if (visibleItems.Count == 0)
                            break;
                    }
                }
                else
                    visibleItems.Clear();

              
                // Connection ends class Library ID is "IDE_ConnectionEnd".
                var connectionEnds = ConnectedItems.Where(obj => obj.LibraryId == "IDE_ConnectionEnd").ToList();
                if (connectionEnds.Any()) {
                    // Connection-end items are hidden only when no segment on this wire is left
                    // visible, and shown again otherwise.
                    connectionEnds.ForEach(obj => obj.IsHidden = (visibleItems.Count==0));  // filter out connection ends if all items are filtered out of this branch.
                }
                // Segment visibility must be set before the junction loop below, because that loop
                // counts visible segments.
                foreach (var conSegVM in ChildrenVM.OfType<ConSegmentVM>()) {
                    conSegVM.IsVisible = visibleItems.Contains(conSegVM);
                }
                // A junction is shown when more than two visible segments meet at it. With exactly
                // two, it is shown only when its model is a redundant ConPointM, and with fewer it
                // is hidden. Example: three segments meet and one is hidden, so the count is 2 and
                // the junction is hidden unless redundant.
                foreach (var conJVM in ChildrenVM.OfType<ConJunctionVM>()) {
                    if (conJVM.IsRubberband)
                    {
                        // Rubberband junctions stay visible whatever their segments show.
                        conJVM.IsVisible = true;
                        continue;
                    }
                    var segs = GetSegmentsOf(conJVM);
                    int visible = segs.Count;
                    foreach (var segVM in segs) {
                        if (!segVM.IsVisible)
                            visible--;
                    }
                    if (visible > 2)
                        conJVM.IsVisible = true;
                    else if (visible == 2) {
                        var conPnt = conJVM.Model as ConPointM;
                        if (conPnt != null && conPnt.IsRedundant)
                            conJVM.IsVisible = true;
                        else
                            conJVM.IsVisible = false;
                    } 
                    else
                        conJVM.IsVisible = false;
                }
            }
        }

        // ---------------------------------------------------------------------
        // FilterParameter
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public string FilterParameter { get { return ModelAsConnectionM.ConnectionType; } }

        // ---------------------------------------------------------------------
        // FilterKind
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public FilterKind FilterKind { get { return SafePLC.Core.FilterKind.Others; } }
        #endregion

        #region ITraceable implementation
        /// <summary>
        /// Every connection can be traced. OnTraceForward and OnTraceBackward still check this
        /// first.
        /// </summary>
        public bool CanBeTraced { get { return true; } }
        /// <summary>
        /// Forward tracing goes to the elements that own this wire's input connectors. Each element
        /// appears once, even if it has several inputs here.
        /// </summary>
        public IEnumerable<ITraceable> ForwardTraces { get { return InConnectorsVM.Where(c => c.ParentVM is VisualElementVM).Select(c => c.ParentVM as VisualElementVM).NotNull().Distinct(); } }

        /// <summary>
        /// A connection has at most one out connector, so tracing backward yields at most its parent
        /// element.
        /// </summary>
        public IEnumerable<ITraceable> BackwardTraces {
            get {
                // A missing out connector, or one whose parent is not a VisualElementVM, yields an
                // empty sequence.
                var outCon = OutConnectorVM;
                var element = outCon != null ? outCon.ParentVM as VisualElementVM : null;
                if (element != null)
                    yield return element;
            }
        }
        
        #endregion

        #region Public methods
        /// <summary>
        /// Determines whether the specified member variables are present in this connection.
        /// </summary>
        /// <param name="logDev">The log dev.</param>
        /// <param name="logItem">The log item.</param>
        /// <returns><c>true</c> if the specified log dev is connecting; otherwise, <c>false</c>.</returns>
        public bool IsConnecting(LogicalDeviceVM logDev, LogicalItemVM logItem) {
            // Both flags are set by scanning every connected item without stopping early. The
            // method is true only when both the device and the item appear among the connected
            // items' logical elements. When the same object is passed twice, one match is enough.
            // A null argument matches any connected item whose logical element is null.
            var devFound = false;
            var itemFound = false;

            foreach (var vm in ConnectedItems) {
                devFound |= (vm.LogicalElementVM == logDev);
                itemFound |= (vm.LogicalElementVM == logItem);
            }
            return devFound & itemFound;
        }

        // ---------------------------------------------------------------------
        // SelectBranchOf
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public void SelectBranchOf(ConItemVM conItem, bool select) {
            // Nested calls that arrive while segments are being selected below return here.
            // Selecting a segment can therefore not restart the same branch.
            if (conItem == null || _recursionBlocker)
                return;
            _recursionBlocker = true;
            // A branch is built from the model item, and its segments are selected or deselected
            // together.
            var branch = Branch.CreateFrom((IConItem)conItem.Model);
            foreach (ConSegmentM conSegM in branch.Segments) {
                var conSegVM = ConItemVMOf(conSegM);
                if (conSegVM != null)
                    conSegVM.IsSelected = select;
            }
            // The guard is cleared before the propagation below, which calls this method again for
            // neighbouring branches.
            _recursionBlocker = false;
            // An empty branch has no end points to spread the selection from.
            if (branch.Segments.Count == 0)
                return;
            // Each pass handles one end of the branch: pass 0 uses ConPoint1, Segment1 and Dir1,
            // and pass 1 uses ConPoint2, Segment2 and Dir2.
            for (int i = 0; i < 2; i++) {
                var currConP = i == 0 ? branch.ConPoint1 : branch.ConPoint2;
                var currSeg = i == 0 ? branch.Segment1 : branch.Segment2;
                var currDir = i == 0 ? branch.Dir1 : branch.Dir2;

                // At an end marked eInput, every other segment meeting at that point is brought to
                // the same selection state. The recursion only runs for segments whose state still
                // differs, so branches already in the wanted state are not visited again.
                if (currDir == Branch.SegmentDirection.eInput) {
                    for (int j = 0; j < currConP.SegmentsCount; j++) {
                        var otherSegM = currConP.GetSegmentAt(j);
                        if (otherSegM == currSeg)
                            continue;
                        var otherSegVM = ConItemVMOf(otherSegM);
                        if (otherSegVM.IsSelected != select)
                            SelectBranchOf(otherSegVM, select);
                    }
                }
                else if (currDir == Branch.SegmentDirection.eOutput) {
                    // At an end marked eOutput, the segments at the point are sorted into one
                    // eInput segment and the others. The eInput segment's branch is then changed
                    // only when all the others agree.
                    int outCount = 0;
                    int selCount = 0;
                    ConSegmentM inSeg = null;
                    for (int j = 0; j < currConP.SegmentsCount; j++) {
                        var otherSegM = currConP.GetSegmentAt(j);
                        // The current segment keeps currDir, so it counts among the outputs in the
                        // tally.
                        var otherDir = currDir;
                        if (otherSegM != currSeg) {
                            var otherBranch = Branch.CreateFrom(otherSegM);
                            // Takes the other branch's direction at this same point by checking
                            // which end of that branch the point is.
                            otherDir = currConP == otherBranch.ConPoint1 ? otherBranch.Dir1 : otherBranch.Dir2;
                        }
                        // Any segment with an unknown direction cancels the propagation at this
                        // point.
                        if (otherDir == Branch.SegmentDirection.eUnknown) {
                            inSeg = null;
                            break;
                        }
                        if (otherDir == Branch.SegmentDirection.eInput)
                            inSeg = otherSegM;
                        else {
                            outCount++;
                            var otherSegVM = ConItemVMOf(otherSegM);
                            if (otherSegVM != null && otherSegVM.IsSelected)
                                selCount++;
                        }
                    }
                    if (inSeg != null) {
                        if (select && outCount == selCount) {
                            var inVM = ConItemVMOf(inSeg);
                            if (!inVM.IsSelected)
                                SelectBranchOf(inVM, true);
                        }
                        else if (!select && selCount == 0) {
                            var inVM = ConItemVMOf(inSeg);
                            if (inVM.IsSelected)
                                SelectBranchOf(inVM, false);
                        }
                    }
                }
            }
        }
        // ---------------------------------------------------------------------
        // GetBranchOf
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public List<ConItemVM> GetBranchOf(ConItemVM conItem) {
            // Returns only segment view models of the branch, in the branch's order. Segments with
            // no view model in this connection are skipped, and a null item gives an empty list.
            var result = new List<ConItemVM>();
            if (conItem == null)
                return result;
            var segs = Branch.CreateFrom((IConItem)conItem.Model).Segments;
            foreach (ConSegmentM seg in segs) {
                var segVM = ConItemVMOf(seg);
                if (segVM != null)
                    result.Add(segVM);
            }
            return result;
        }

        // ---------------------------------------------------------------------
        // GetOffsetSegmentOf
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public ConSegmentVM GetOffsetSegmentOf(VisualConnectorVM connector) {
            // Pairs a connector with the child segment whose model is the connector model's
            // Segment. It returns null when no such segment is a child here.
            if (connector == null)
                return null;
            return ChildrenVM.OfType<ConSegmentVM>().FirstOrDefault(obj => obj.Model == connector.ModelAsConnector.Segment);
        }

        // ---------------------------------------------------------------------
        // GetSegmentsOf
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public List<ConSegmentVM> GetSegmentsOf(ConJunctionVM junction) {
            // Segments are matched by position, not by model reference. Any valid segment that
            // starts or ends on the junction's point counts, and a null junction gives an empty
            // list.
            var result = new List<ConSegmentVM>();
            if (junction == null)
                return result;
            var juncPoint = junction.ModelAsIConPoint.Pos;
            foreach (var iter in ChildrenVM.OfType<ConSegmentVM>()) {
                if (iter.IsValid) {
                    if (iter.StartPnt == juncPoint || iter.EndPnt == juncPoint)
                        result.Add(iter);
                }
            }
            return result;
        }
        
        // ---------------------------------------------------------------------
        // ConItemVMOf
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public ConItemVM ConItemVMOf(IConItem conItem) {
            // A linear search comparing models by reference, with a cost proportional to the
            // number of children. It returns null for items that are not children of this
            // connection.
            foreach (ConItemVM conVM in _childrenVM) {
                if (conVM.Model == conItem)
                    return conVM;
            }
            return null;
        }

        // ---------------------------------------------------------------------
        // GetRealInConnectors
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        /// <summary>
        /// Gets the real input connectors by recursing through all outgoing terminals.
        /// It will not add middle connectors on the way to the in connectors to the result.
        /// </summary>
        /// <param name="addMiddleConnectorsToResult">if set to <c>true</c> [add middle connectors to result].</param>
        /// <param name="traveledOutConnectors">The traveled out connectors.</param>
        /// <param name="goInAndOutOfGroups">if set to <c>true</c> [go in and out of groups].</param>
        /// <param name="skipConnectors">The skip connectors.</param>
        /// <param name="outMiddleConnectors">The out middle connectors.</param>
        /// <returns>The real in connectors as IEnumerable</returns>
        /// 
        public IEnumerable<VisualConnectorVM> GetRealInConnectors(bool addMiddleConnectorsToResult = false, IList<VisualConnectorVM> traveledOutConnectors = null, bool goInAndOutOfGroups = true, IEnumerable<VisualConnectorVM> skipConnectors = null, IList<VisualConnectorVM> outMiddleConnectors = null) {

            // One traveled list is shared by the whole recursion. Each connection visited adds its
            // out connector here, and terminal or group hops never re-enter a connector already in
            // the list, which stops loops.
            if (traveledOutConnectors == null)
                traveledOutConnectors = new List<VisualConnectorVM>();
            if (OutConnectorVM != null)
                traveledOutConnectors.Add(OutConnectorVM);

            var result = new List<VisualConnectorVM>();
            // Each input is sorted into one of four cases. An input on a terminal-in jumps to that
            // terminal's out children. An input on a group enters through the group's interface
            // connector. An input on a group interface leaves through the group's outer connector.
            // Any other input is a real endpoint and is added as is.
            foreach (VisualConnectorVM inCon in InConnectorsVM) {
                if (skipConnectors != null && skipConnectors.Contains(inCon))
                    continue;
                // Example: A's output feeds terminal T. T has out terminals T1 and T2, and their
                // wires feed B and C. The result is then B's and C's input connectors, and T and
                // T1 and T2 appear only as middle connectors.
                if (inCon.ParentVisualItemVM is VisualTerminalInVM) {
                    var parentLogicalTerminalIn = inCon.ParentVisualItemVM.LogicalElementVM as LogicalTerminalInVM;
                    if (parentLogicalTerminalIn != null) {
                        if (addMiddleConnectorsToResult)
                            result.Add(parentLogicalTerminalIn.GetVisualConnector(true));
                        if (outMiddleConnectors != null)
                            outMiddleConnectors.Add(parentLogicalTerminalIn.GetVisualConnector(true));
                        // A terminal-in with no out children adds nothing to the result. Only
                        // middle connectors are recorded for it, and only if requested.
                        foreach (var terminalOut in parentLogicalTerminalIn.TerminalOutChildren) {
                            var outCon = terminalOut.GetVisualConnector(true);
                            if (outCon != null && outCon.ConnectionVM != null && !traveledOutConnectors.Contains(outCon)) {
                                if (skipConnectors == null || !skipConnectors.Contains(inCon)) {
                                    if (addMiddleConnectorsToResult)
                                        result.Add(outCon);
                                    if (outMiddleConnectors != null)
                                        outMiddleConnectors.Add(outCon);
                                    // skipConnectors is passed as null, so it only filters the
                                    // inputs of the first connection.
                                    var nextInfos = outCon.ConnectionVM.GetRealInConnectors(addMiddleConnectorsToResult, traveledOutConnectors, goInAndOutOfGroups, null, outMiddleConnectors);
                                    result.AddRange(nextInfos);
                                }
                            }
                        }
                    }
                }
                else if (goInAndOutOfGroups && inCon.ParentVisualItemVM is VisualGroupVM) {
                    if (addMiddleConnectorsToResult)
                        result.Add(inCon);
                    if (outMiddleConnectors != null)
                        outMiddleConnectors.Add(inCon);
                    var parentLogicalGroup = (inCon.ParentVisualItemVM as VisualGroupVM).LogicalGroupVM;
                    if (parentLogicalGroup != null) {
                        // When the group yields no interface connector, the group input ends the
                        // path without being added to the result.
                        var realGroupCon = parentLogicalGroup.GetGroupInterfaceConnector(inCon);
                        if (realGroupCon != null) {
                            if (addMiddleConnectorsToResult)
                                result.Add(realGroupCon);
                            if (outMiddleConnectors != null)
                                outMiddleConnectors.Add(realGroupCon);
                            if (realGroupCon.ConnectionVM != null && !traveledOutConnectors.Contains(realGroupCon)) {
                                if (skipConnectors == null || !skipConnectors.Contains(inCon)) {
                                    var nextInfos = realGroupCon.ConnectionVM.GetRealInConnectors(addMiddleConnectorsToResult, traveledOutConnectors, goInAndOutOfGroups, null, outMiddleConnectors);
                                    result.AddRange(nextInfos);
                                }
                            }
                        }
                    }
                }
                else if (goInAndOutOfGroups && inCon.ParentVisualItemVM != null && inCon.ParentVisualItemVM.LogicalElementVM is LogicalGroupInterfaceVM) {
                    if (addMiddleConnectorsToResult)
                        result.Add(inCon);
                    if (outMiddleConnectors != null)
                        outMiddleConnectors.Add(inCon);
                    var parentLogicalGroup = (LogicalGroupInterfaceVM)inCon.ParentVisualItemVM.LogicalElementVM;
                    // A group interface with no outer group connector is treated as a real
                    // endpoint.
                    if (parentLogicalGroup.GroupVisualConnector != null) {
                        if (addMiddleConnectorsToResult)
                            result.Add(parentLogicalGroup.GroupVisualConnector);
                        if (outMiddleConnectors != null)
                            outMiddleConnectors.Add(parentLogicalGroup.GroupVisualConnector);
                        if (parentLogicalGroup.GroupVisualConnector.ConnectionVM != null && !traveledOutConnectors.Contains(parentLogicalGroup.GroupVisualConnector)) {
                            if (skipConnectors == null || !skipConnectors.Contains(inCon)) {
                                var nextInfos = parentLogicalGroup.GroupVisualConnector.ConnectionVM.GetRealInConnectors(addMiddleConnectorsToResult, traveledOutConnectors, goInAndOutOfGroups, null, outMiddleConnectors);
                                result.AddRange(nextInfos);
                            }
                        }
                    }
                    else
                        result.Add(inCon);

                }
                else
                    result.Add(inCon);
            }
            return result;
        }

        // ---------------------------------------------------------------------
        // GetRealOutConnector
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        /// <summary>
        /// Gets the real out connector by recursing through all potential terminals.
        /// </summary>
        /// <param name="traveledInConnectors">The traveled in connectors.</param>
        /// <param name="goInAndOutOfGroups">if set to <c>true</c> [go in and out of groups].</param>
        /// <param name="skipConnectors">The skip connectors.</param>
        /// <param name="outMiddleConnectors">The out middle connectors.</param>
        /// <returns>Returns the real output connector.</returns>
        public VisualConnectorVM GetRealOutConnector(List<VisualConnectorVM> traveledInConnectors = null, bool goInAndOutOfGroups = true, IEnumerable<VisualConnectorVM> skipConnectors = null, IList<VisualConnectorVM> outMiddleConnectors = null) {
            // Every connection passed through adds its inputs to the traveled list, so a terminal
            // or group hop back into a visited input is refused.
            if (traveledInConnectors == null)
                traveledInConnectors = new List<VisualConnectorVM>();
            traveledInConnectors.AddRange(InConnectorsVM);
            var con = OutConnectorVM;
            // Returns null when there is no out connector, or when it is listed in skipConnectors.
            if (con == null || (skipConnectors != null && skipConnectors.Contains(con)))
                return null;
            var parent = con.ParentVisualItemVM;
            // A connector with no parent item is already the real source.
            if (parent == null)
                return con;
            // An output on a terminal-out leads back to its parent terminal-in's connector. The
            // search continues on that connector's wire, or returns the connector itself when it
            // has no wire. If the hop is refused, the method drops to the final return of the
            // local out connector.
            if (parent is VisualTerminalOutVM) {
                var terminalOut = parent.LogicalElementVM as LogicalTerminalOutVM;
                if (terminalOut != null && terminalOut.ParentVM is LogicalTerminalInVM) {
                    if (outMiddleConnectors != null)
                        outMiddleConnectors.Add(terminalOut.GetVisualConnector(true));
                    var inCon = (terminalOut.ParentVM as LogicalTerminalInVM).GetVisualConnector(true);
                    if (inCon != null && !traveledInConnectors.Contains(inCon) && (skipConnectors == null || !skipConnectors.Contains(con))) {
                        if (inCon.ConnectionVM != null) {
                            if (outMiddleConnectors != null)
                                outMiddleConnectors.Add(inCon);
                            return inCon.ConnectionVM.GetRealOutConnector(traveledInConnectors, goInAndOutOfGroups, skipConnectors, outMiddleConnectors);
                        }
                        return inCon;
                    }
                }
            }
            else if (goInAndOutOfGroups && parent is VisualGroupVM) {
                var parentLogicalGroup = (parent as VisualGroupVM).LogicalGroupVM;
                if (parentLogicalGroup != null) {
                    var inCon = parentLogicalGroup.GetGroupInterfaceConnector(con);
                    if (inCon != null && !traveledInConnectors.Contains(inCon) && (skipConnectors == null || !skipConnectors.Contains(con))) {
                        if (outMiddleConnectors != null)
                            outMiddleConnectors.Add(con);
                        if (inCon.ConnectionVM != null) {
                            if (outMiddleConnectors != null)
                                outMiddleConnectors.Add(inCon);
                            return inCon.ConnectionVM.GetRealOutConnector(traveledInConnectors, goInAndOutOfGroups, skipConnectors, outMiddleConnectors);
                        }
                        return inCon;
                    }
                }
            }
            else if (goInAndOutOfGroups && parent.LogicalElementVM is LogicalGroupInterfaceVM) {
                var parentGroupInterface = parent.LogicalElementVM as LogicalGroupInterfaceVM;
                if (parentGroupInterface.GroupVisualConnector != null) {
                    if (outMiddleConnectors != null)
                        outMiddleConnectors.Add(parentGroupInterface.GetVisualConnector());
                    if (parentGroupInterface.GroupVisualConnector.ConnectionVM != null && !traveledInConnectors.Contains(parentGroupInterface.GroupVisualConnector)) {
                        if (skipConnectors == null || !skipConnectors.Contains(con)) {
                            if (outMiddleConnectors != null)
                                outMiddleConnectors.Add(parentGroupInterface.GroupVisualConnector);
                            return parentGroupInterface.GroupVisualConnector.ConnectionVM.GetRealOutConnector(traveledInConnectors, goInAndOutOfGroups, skipConnectors, outMiddleConnectors);
                        }
                    }
                    // Reached when the outer connector has no wire, was already traveled, or the
                    // local connector is skipped.
                    return parentGroupInterface.GroupVisualConnector;
                }
            }
            return con;
        }

        // ---------------------------------------------------------------------
        // GetRealOutLogicalElement
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        /// <summary>
        /// Gets the real out logical element by recursing through all potential terminals.
        /// </summary>
        /// <param name="skipConnectors"></param>
        /// <param name="traveledElements">If not null, all traveled elements are added to it.</param>
        /// <returns>Returns the real out logical element.</returns>
        public LogicalElementVM GetRealOutLogicalElement(IEnumerable<VisualConnectorVM> skipConnectors = null, HashSet<LogicalElementVM> traveledElements = null) {
            // The traveled list is only created when the caller asks for traveled elements.
            // GetRealOutConnector then fills it with the inputs of every connection it passes
            // through.
            var traveledInConnectors = traveledElements != null ? new List<VisualConnectorVM>() : null;
            var outCon = GetRealOutConnector(traveledInConnectors, true, skipConnectors, null);
            // The result is the logical element of the element that owns the real out connector.
            // It is null when no connector is found or the owner has no logical element.
            var item = outCon != null ? outCon.ParentVisualElementVMWithLogElement : null;
            if (traveledElements != null) {
                // collect all traveled elements so the pattern generator can patch memory accordingly.
                foreach (VisualConnectorVM con in traveledInConnectors) {
                    var vis = con.ParentVisualElementVMWithLogElement;
                    if (vis != null && vis.LogicalElementVM != null)
                        traveledElements.Add(vis.LogicalElementVM);
                }
            }
            if (item == null)
                return null;
            return item.LogicalElementVM;
        }

        // ---------------------------------------------------------------------
        // GetRealInLogicalElements
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        /// <summary>
        /// Gets the real IN logical elements by recursing through all potential terminals this item is connected to.
        /// </summary>
        /// <param name="skipConnectors"></param>
        /// <param name="traveledElements">If not null, all traveled elements are added to it.</param>
        /// <returns></returns>
        public IEnumerable<LogicalElementVM> GetRealInLogicalElements(IEnumerable<VisualConnectorVM> skipConnectors = null, HashSet<LogicalElementVM> traveledElements = null) {
            // Both the traveled outputs and the middle connectors are collected only on request.
            // Both lists feed traveledElements, because middle connectors record terminals and
            // groups that the traveled list misses.
            var traveledInConnectors = traveledElements != null ? new List<VisualConnectorVM>() : null;
            var outMiddleConnectors = traveledElements != null ? new List<VisualConnectorVM>() : null;
            // The search enters and leaves groups, and only the first connection's inputs are
            // filtered by skipConnectors.
            var inCons = GetRealInConnectors(false, traveledInConnectors, true, skipConnectors, outMiddleConnectors);
            var result = new List<LogicalElementVM>();
            // Elements are added per input connector without removing duplicates. An element with
            // two real inputs on this path therefore appears twice.
            foreach (VisualConnectorVM inCon in inCons) {
                var visualElm = inCon != null ? inCon.ParentVisualElementVMWithLogElement : null;
                if (visualElm != null)
                    result.Add(visualElm.LogicalElementVM);
            }
            if (traveledElements != null && traveledInConnectors != null && outMiddleConnectors != null) {
                // collect all traveled elements so the pattern generator can patch memory accordingly.
                foreach(var con in traveledInConnectors.Concat(outMiddleConnectors)) {
                    if (con != null) {
                        var vis = con.ParentVisualElementVMWithLogElement;
                        if (vis != null && vis.LogicalElementVM != null)
                            traveledElements.Add(vis.LogicalElementVM);
                    }
                }
            }
            return result;
        }

        // ---------------------------------------------------------------------
        // GetNearestConnectorBetween
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        /// <summary>
        /// Gets the nearest connector between the two specified connectors.
        /// </summary>
        /// <param name="refCon">The reference connector.</param>
        /// <param name="otherCon">The other connector.</param>
        /// <returns></returns>
        public VisualConnectorVM GetNearestConnectorBetween(VisualConnectorVM refCon, VisualConnectorVM otherCon) {
            // Returns otherCon when it sits directly opposite refCon on this wire. Otherwise, it
            // returns the terminal connector on this wire through which otherCon is reached, or
            // null.
            if (refCon == null || otherCon == null)
                return null;
            var conList = GetOtherSideOf(refCon);
            if (conList.Contains(otherCon))
                return otherCon;
            // Only connectors whose parent element is a terminal are tried. An input terminal is
            // checked through each of its out children's wires, and an output terminal through its
            // parent terminal-in's wire.
            foreach (var iter in conList.Where(obj => obj != null && obj.ParentVisualElementVMWithLogElement != null && obj.ParentVisualElementVMWithLogElement.IsTerminal)) {
                var item = iter.ParentVisualItemVM.LogicalElementVM;
                if (iter.IsInput) {
                    foreach(var outTerminal in (item as LogicalTerminalInVM).TerminalOutChildren) {
                        var con = outTerminal.GetVisualConnector(true);
                        // The real other side is used here, so otherCon may lie beyond further
                        // terminals on that wire.
                        if (con.ConnectionVM != null && con.ConnectionVM.GetOtherSideOf(con, true).Contains(otherCon))
                            return iter;
                    }
                }
                else {
                    var logTerminalIn = (item as LogicalTerminalOutVM).ParentVM as LogicalTerminalInVM;
                    if (logTerminalIn != null) {
                        var inCon = logTerminalIn.GetVisualConnector(true);
                        if (inCon.ConnectionVM != null && inCon.ConnectionVM.GetOtherSideOf(inCon, true).Contains(otherCon))
                            return iter;
                    }
                }
            }
            return null;
        }

        // ---------------------------------------------------------------------
        // GetOtherSideOf
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public List<VisualConnectorVM> GetOtherSideOf(VisualConnectorVM con, bool isReal = false) {
            // con only decides the direction and is not checked for membership in this connection.
            // The real lookups do not enter groups.
            var result = new List<VisualConnectorVM>();
            if (con == null)
                return result;
            if (isReal) {
                if (con.IsInput) {
                    var otherCon = GetRealOutConnector(null, false);
                    if (otherCon != null)
                        result.Add(otherCon);
                }
                else
                    result = GetRealInConnectors(false, null, false).ToList();
            }
            else {
                // In the plain case an input yields a one-item list holding OutConnectorVM, which
                // is null when there is no out connector.
                if (con.IsInput)
                    result.Add(OutConnectorVM);
                else
                    result = InConnectorsVM.ToList();
            }
            return result;
        }

        // ---------------------------------------------------------------------
        // Destroy
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public void Destroy() {
            // Children are deselected before they are dropped, and each connector is detached from
            // this connection before the list is cleared. ToList snapshots each collection before
            // the loop runs.
            _childrenVM.ToList().ForEach(obj => obj.IsSelected = false);
            _childrenVM.Clear();
            _connectorsVM.ToList().ForEach(obj => obj.ConnectionVM = null);
            _connectorsVM.Clear();
            // Uses the property setter, so the removal of the manager is recorded for undo.
            ConnectionManagerVM = null;
        }

        // ---------------------------------------------------------------------
        // Synchronize
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public void Synchronize(bool fullSync) {
            // Assiociated Segments BEGIN
            List<ConSegmentM> modelSegments = ModelAsConnectionM.Segments;
            // Junction view models exist only for the model's visible points, so hidden points get
            // no child.
            List<IConPoint> modelVisPoints = ModelAsConnectionM.VisiblePoints;
            // remove all VM's that have no model
            var remSegsVM = new List<ConItemVM>();
            // Children whose model object is no longer in the model are collected first and
            // deselected, then removed.
            remSegsVM.AddRange(ChildrenVM.OfType<ConSegmentVM>().Where(obj => !modelSegments.Contains(obj.ModelAsConSegmentM)));
            remSegsVM.AddRange(ChildrenVM.OfType<ConJunctionVM>().Where(obj => !modelVisPoints.Contains(obj.ModelAsIConPoint)));
            
            remSegsVM.ForEach(obj => obj.IsSelected = false);
            remSegsVM.ForEach(obj => _childrenVM.Remove(obj));
            foreach (ConSegmentM modelSegM in modelSegments) {
                var segVM = ConItemVMOf(modelSegM) as ConSegmentVM;
                if (segVM == null) {
                    // New segment view models are given this connection as Parent before they join
                    // the children.
                    segVM = new ConSegmentVM(modelSegM);
                    segVM.Parent = this;
                    _childrenVM.Add(segVM);
                }
                else if (fullSync)
                    segVM.RefreshProperties();
            }

            foreach (IConPoint conP in modelVisPoints) {
                if (ConItemVMOf(conP) == null) {
                    var conJVM = new ConJunctionVM(conP);
                    conJVM.Parent = this;
                    _childrenVM.Add(conJVM);
                }
            }
            //Assiociated Segments END

            //Assiociated Connectors BEGIN
            var modelConnectors = ModelAsConnectionM.Connectors;

            // remove all deprecated items
            var remConsVM = new List<VisualConnectorVM>();
            // Connectors no longer in the model are detached and removed.
            remConsVM.AddRange(_connectorsVM.Where(obj => !modelConnectors.Contains(obj.ModelAsConnector)));
            remConsVM.ForEach(obj => obj.ConnectionVM = null);
            remConsVM.ForEach(obj => _connectorsVM.Remove(obj));
            // New connectors are only looked up when a manager is present. A model connector with
            // no view model on the sheet is skipped in this pass.
            if (ConnectionManagerVM != null) {
                var sheetVM = ConnectionManagerVM.ParentVM as SheetVM;
                foreach (var iter in modelConnectors) {
                    var conVM = _connectorsVM.FirstOrDefault(obj => obj.ModelAsConnector == iter);
                    if (conVM == null) {
                        // Assumes the manager's ParentVM is a SheetVM.
                        conVM = sheetVM.GetDescendantByModel(iter) as VisualConnectorVM;
                        if (conVM != null) {
                            _connectorsVM.Add(conVM);
                            conVM.ConnectionVM = this;
                        }
                    }
                }
            }
            // Every remaining connector points back here, including ones that were already in the
            // list.
            foreach (var iter in _connectorsVM) {
                iter.ConnectionVM = this;
            }
            // Visibility is recomputed after the children and connectors have changed.
            RaiseIsFiltered();
          
            // associated connectors END
        }

        public void RaiseIsFiltered() {
            // The assigned value is ignored; only the setter's recomputation matters.
            IsFiltered = true;
        }

        // ---------------------------------------------------------------------
        // OnTraceForward
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public void OnTraceForward(List<string> trackedElements) {
            // Selects this connection, then forwards the call to each downstream element. This
            // method does not add anything to trackedElements.
            if (!CanBeTraced) return;
            if (!IsSelected) { IsSelected = true; }
            foreach (var element in ForwardTraces) {
                element.OnTraceForward(trackedElements);
            }
        }

        // ---------------------------------------------------------------------
        // OnTraceBackward
        // ---------------------------------------------------------------------
        // 
        // ---------------------------------------------------------------------
        public void OnTraceBackward(List<string> trackedElements) {
            // Mirrors OnTraceForward, but walks to the element that owns the out connector.
            if (!CanBeTraced) return;
            if (!IsSelected) { IsSelected = true; }
            foreach (var element in BackwardTraces) {
                element.OnTraceBackward(trackedElements);
            }
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // A style change only refreshes the segment view models. Any other model property
            // triggers Synchronize, which is a full sync only when the name equals
            // ConnectionM.FullRefresh.
            if (e.PropertyName == "_dashedStyle" || e.PropertyName == "_style") {
                foreach (var conSegVM in _childrenVM.OfType<ConSegmentVM>()) {
                    conSegVM.RefreshProperties();
                }
            } else {
                var fullRefresh = e.PropertyName == ConnectionM.FullRefresh;
                Synchronize(fullRefresh);
            }
        }

        #endregion
    }
}
