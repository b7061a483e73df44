using SafePLC.Core.Observers;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.Utilities;

namespace SafePLC.Core
{
    internal class ItemRestructure
    {
        protected SheetVM _trgSheet;

        public ItemRestructure(SheetVM trgSheet = null)
        {
            _trgSheet = trgSheet;
        }
        /// <summary>
        /// Takes items from one sheet, deletes it there and reinserts it at a new place.
        /// </summary>
        /// <param name="items">Specify the items to restructure/move.</param>
        /// <param name="pos">Specify the new position, if <c>null</c> the items keep their position.</param>
        /// <param name="handlePartialConnections">If <c>true</c>, than insert the needed input and output terminals to restore as much as possible the old connections.</param>
        /// <param name="partialConnections">Contains all input and output connectors for partial connections which can't be restored. It will be treated as input connector and so it's the key, the other value is the depending output connector.</param>
        public List<VisualCanvasItemVM> MoveItems(IEnumerable<VisualCanvasItemVM> items, Point? pos = null, bool handlePartialConnections = true, bool deleteTerminals = true, IDictionary<VisualConnectorVM, VisualConnectorVM> partialConnections = null, bool addRealPartialCon = true)
        {
            // When deleteTerminals is true, terminal items in the selection are not moved
            // themselves; any terminal still needed is rebuilt later from the recorded partial
            // connections.
            var toMove = deleteTerminals ? items.Where(obj => !(obj is VisualItemVM) || !obj.IsTerminal).ToList() : items.ToList();
            // collect all connectors
            List<VisualConnectorVM> connectors = new List<VisualConnectorVM>();
            toMove.ForEach(obj =>
            {
                connectors = connectors.Union(obj.GetAllConnectors().Where(obj2 => obj2.ConnectionVM != null)).ToList();
            });
            // Only connections whose output connector belongs to the moved items are kept. A
            // connection fed from outside the selection is never cloned as a whole and is handled
            // as a partial connection instead.
            var allCons = connectors.Select(obj => obj.ConnectionVM).Distinct().Where(obj => connectors.Contains(obj.OutConnectorVM)).ToList();
            // Collect all weak deleted segments
            var fullSegments = new List<ConSegmentM>();
            foreach (var iter in allCons)
            {
                foreach (var con in iter.InConnectorsVM.Where(obj => connectors.Contains(obj)))
                {
                    // Each output-to-input path inside the selection is expanded into its branch
                    // segments. These are the only segments the clone filter lets through, so the
                    // moved group keeps exactly the wiring between its own members.
                    Branch inCon = Branch.CreateFrom(iter.OutConnectorVM.ModelAsConnector, con.ModelAsConnector);
                    fullSegments = fullSegments.Union(inCon.Segments).ToList();
                }
            }
            // Do deep cloning
            CloneMgr cloneMgr = new CloneMgr();
            // The filter stops the deep clone from following branches into the rest of the sheet.
            // A segment is cloned only if it is listed in fullSegments, and a point only if it
            // lies on one of those segments. Every other object reached through them is cloned.
            cloneMgr.CloneFilter = obj =>
            {
                // NO FURTHER CLONING OF BRANCHES, JUST THE WEAK DELETED SEGMENTS ARE CLONED
                if (obj is ConSegmentM)
                {
                    if (!fullSegments.Contains((ConSegmentM)obj))
                        return false;
                }
                else if (obj is IConPoint)
                {
                    if (!fullSegments.Any(iter => iter.HasPoint((IConPoint)obj)))
                        return false;
                }
                return true;
            };
            // map all connectors to make the relationship
            connectors.ForEach(obj =>
            {
                // Each connector is mapped to itself, so cloned segments hang on the same
                // connector objects that move with the items, not on copies of them.
                cloneMgr.AddMap(obj.ModelAsConnector, obj.ModelAsConnector);
            });
            // ref: we know and protect that we get other objects for other ModelM -> they have to!
            fullSegments.ForEach(obj =>
            {
                cloneMgr.Clone(obj);
            });
            // The cloned ConnectionM objects are registered with the target sheet's connection
            // manager after the move and harmonized after positioning.
            var cloneCons = cloneMgr.ClonedObjs.OfType<ConnectionM>().ToList();
            //
            // Save all partial real connections
            //
            List<Src2TrgCon> partialRealCons = new List<Src2TrgCon>();
            // For every connector that has a connection, this loop records links to connectors
            // outside the selection, so they can be rebuilt after the move, either directly or
            // through a terminal pair.
            foreach (var iter in connectors)
            {
                // hide not any more existing connectors => if one of a segment of a connection then this can't be hidden anyway (has to be, because of all included outs has to be deleted too)
                if (iter.ParentVisualItemVM.LibraryId == "IDE_ConnectionEnd")
                    continue;
                //
                var hideCons = iter.ConnectionVM.Connectors.Except(connectors).Where(obj => obj.ParentVisualItemVM.LibraryId != "IDE_ConnectionEnd").ToList();
                // A connector whose connection lies wholly within the selection, or only reaches
                // connection ends, has nothing to restore.
                if (hideCons.Count == 0)
                    continue;
                // validate if the whole elements have to be deleted and where to reconnect
                var checkCons = iter.ConnectionVM.GetOtherSideOf(iter).Where(obj => obj.ParentVisualItemVM.LibraryId != "IDE_ConnectionEnd").ToList();
                if (checkCons.Count == 0)
                    continue;
                // If iter lies on a cloned segment, part of its connection moves with it. Links
                // are recorded only where the connector nearest the other side is not on a cloned
                // segment.
                bool iterHasSegment = fullSegments.Any(obj => obj.HasPoint(iter.ModelAsConnector));
                foreach (var realOtherCon in checkCons)
                {
                    // is it already added?
                    var cc_realPart = partialRealCons.FirstOrDefault(obj => obj.SrcCon == iter);
                    if (cc_realPart != null && cc_realPart.TrgCon != realOtherCon)
                        cc_realPart = null;
                    //
                    if (cc_realPart == null)
                    {
                        cc_realPart = partialRealCons.FirstOrDefault(obj => obj.SrcCon == realOtherCon);
                        if (cc_realPart != null && cc_realPart.TrgCon != iter)
                            cc_realPart = null;
                    }
                    //
                    if (cc_realPart == null)
                    {
                        cc_realPart = new Src2TrgCon();
                        cc_realPart.SrcCon = iter;
                        cc_realPart.TrgCon = realOtherCon;
                        // thisCon is the connector on iter's connection that lies closest to the
                        // outside end. If it belongs to a terminal, that terminal's id, name and
                        // position are reused for the rebuilt link.
                        var thisCon = iter.ConnectionVM.GetNearestConnectorBetween(iter, realOtherCon);
                        if (!iterHasSegment || !fullSegments.Any(obj => obj.HasPoint(thisCon.ModelAsConnector))) // another check if the connection is part of the mirror branch constructed above
                        {
                            // PARTIAL CONNECTIONS HANDLING ONLY HERE FOR REAL CONNECTIONS
                            if (partialConnections != null & addRealPartialCon)
                            {
                                // partialConnections only takes pairs of one input and one output.
                                // It is keyed by one side, and the reverse key is tried when the
                                // first is taken, so an existing entry is never overwritten.
                                if (iter.IsInput != realOtherCon.IsInput)
                                {
                                    // try first with iter as key
                                    if (!partialConnections.ContainsKey(iter))
                                        partialConnections.Add(iter, realOtherCon);
                                    // try with realOtherCon as key
                                    else if (!partialConnections.ContainsKey(realOtherCon))
                                        partialConnections.Add(realOtherCon, iter);
                                }
                            }
                            // t1 is the item at this end of the link as seen from the outside
                            // connector, and t2 is the item at the outside end as seen from iter.
                            // Either one may be a terminal that already bridges sheets.
                            VisualItemVM t1 = thisCon.ParentVisualItemVM;
                            VisualConnectorVM nodeCon = realOtherCon.ConnectionVM.GetNearestConnectorBetween(realOtherCon, iter);
                            VisualItemVM t2 = (nodeCon != null) ? nodeCon.ParentVisualItemVM : null;

                            if (t1 != null)
                            {
                                // THIS CONNECTION IS TERMINAL IN OR OUT
                                if (t1.IsTerminal)
                                {
                                    cc_realPart.SrcTerminalId = t1.Id;
                                    // For an existing terminal, the position is taken from the
                                    // connector nearest the far side. The new terminal pair is
                                    // then placed where the old terminal connected.
                                    cc_realPart.SrcPos = nodeCon.AbsPos;
                                    if (t1.IsTerminalIn)
                                        cc_realPart.TermInName = t1.UserName;
                                    else
                                        cc_realPart.TermOutName = t1.UserName;
                                }
                                // THIS CONNECTION IS A SIMPLE CONNECTION
                                else
                                {
                                    // POSITION
                                    cc_realPart.SrcPos = iter.AbsPos;
                                    // ORIENTATION
                                    switch (iter.Orientation)
                                    {
                                        // The stored orientation is the opposite of the
                                        // connector's own side. This way a terminal placed at
                                        // SrcPos faces the connector it will be wired to. For
                                        // example, a connector pointing Left gets a terminal
                                        // facing Right.
                                        case Orientation.Left:
                                            cc_realPart.SrcOrientation = Orientation.Right;
                                            break;
                                        case Orientation.Top:
                                            cc_realPart.SrcOrientation = Orientation.Bottom;
                                            break;
                                        case Orientation.Right:
                                            cc_realPart.SrcOrientation = Orientation.Left;
                                            break;
                                        case Orientation.Bottom:
                                            cc_realPart.SrcOrientation = Orientation.Top;
                                            break;
                                    }
                                }
                            }

                            if (t2 != null)
                            {
                                // THIS CONNECTION IS TERMINAL IN OR OUT
                                if (t2.IsTerminal)
                                {
                                    cc_realPart.TrgTerminalId = t2.Id;
                                    cc_realPart.TrgPos = thisCon.AbsPos;
                                    if (t2.IsTerminalIn)
                                        cc_realPart.TermInName = t2.UserName;
                                    else
                                        cc_realPart.TermOutName = t2.UserName;
                                }
                                // THIS CONNECTION IS A SIMPLE CONNECTION
                                else
                                {
                                    // POSITION
                                    cc_realPart.TrgPos = realOtherCon.AbsPos;
                                    // ORIENTATION
                                    switch (realOtherCon.Orientation)
                                    {
                                        // The target orientation is mirrored in the same way as
                                        // the source, so the terminal at TrgPos faces
                                        // realOtherCon.
                                        case Orientation.Left:
                                            cc_realPart.TrgOrientation = Orientation.Right;
                                            break;
                                        case Orientation.Top:
                                            cc_realPart.TrgOrientation = Orientation.Bottom;
                                            break;
                                        case Orientation.Right:
                                            cc_realPart.TrgOrientation = Orientation.Left;
                                            break;
                                        case Orientation.Bottom:
                                            cc_realPart.TrgOrientation = Orientation.Top;
                                            break;
                                    }
                                }
                            }

                            // Each record is added only once, so the same pair seen from its other
                            // end is caught by the lookups above.
                            partialRealCons.Add(cc_realPart);
                        }
                    }
                }
                // PARTIAL CONNECTIONS
                // only store real partial cons => no partial es inserted!
                if (partialConnections != null && !addRealPartialCon)
                {
                    foreach (var otherCon in hideCons)
                    {
                        if (!iterHasSegment || !fullSegments.Any(obj => obj.HasPoint(otherCon.ModelAsConnector))) // another check if the connection is part of the mirror branch constructed above
                        {
                            // DO THE PARTIAL CONNECTION CHANGES
                            if (iter.IsInput != otherCon.IsInput)
                            {
                                // try first with iter as key
                                if (!partialConnections.ContainsKey(iter))
                                    partialConnections.Add(iter, otherCon);
                                // try with otherCon as key
                                else if (!partialConnections.ContainsKey(otherCon))
                                    partialConnections.Add(otherCon, iter);
                            }
                        }
                    }
                }
            }
            //
            // Do logical connections
            //
            List<LogicalConnectorVM> logConnectors = new List<LogicalConnectorVM>();
            toMove.OfType<VisualItemVM>().Select(obj => obj.LogicalElementVM).ToList().ForEach(obj =>
            {
                // Only logical connectors that are linked now are collected. Links that the detach
                // below breaks are found afterwards by their null LinkedConnectorVM.
                logConnectors.AddRange(obj.GetAllDescendantsAs<LogicalConnectorVM>().Where(obj2 => obj2.LinkedConnectorVM != null));
            });
            logConnectors = logConnectors.Distinct().ToList();
            //
            Dictionary<LogicalConnectorVM, LogicalConnectorVM> logConPairs = new Dictionary<LogicalConnectorVM, LogicalConnectorVM>();
            logConnectors.ForEach(obj =>
            {
                // The pairs are saved before disconnecting, because disconnecting clears
                // LinkedConnectorVM and would lose the partner.
                logConPairs.Add(obj, obj.LinkedConnectorVM);
            });
            //
            // Save (and delete) all elements and their connection as partial connections.
            // After insert the new and current connectors the partial connections will be reconnected
            List<VisualElementVM> affVisElements = new List<VisualElementVM>();
            // Child items that carry their own logical element stand in for their parent, because
            // terminals connect to those children and not to the container.
            foreach (var iter in toMove)
            {
                // Take just the children with logical element instead of the visual element itself
                var childs = iter.GetAllDescendantsAs<VisualChildItemVM>().Where(obj => obj.LogicalElementVM != null);
                if (childs.Any())
                    affVisElements.AddRange(childs);
                else
                    affVisElements.Add(iter);
            }
            // #########################################
            // Save all terminals that should be deleted
            // #########################################
            List<VisualItemVM> delTerminals = new List<VisualItemVM>();
            foreach (var iter in affVisElements.OfType<VisualElementVM>())
            {
                foreach (var termItem in iter.ConnectedElementsByConnection.OfType<VisualItemVM>().Where(obj => obj.IsTerminal && !delTerminals.Contains(obj)))
                {
                    if (termItem.IsTerminalIn)
                    {
                        // A terminal-in is deleted only when its feeding output connector belongs
                        // to a moved element. The terminal would otherwise link the group to
                        // itself across the old sheet.
                        var c = termItem.ConnectionsVM.First().Connectors.First(obj => !obj.IsInput);
                        if (affVisElements.OfType<VisualElementVM>().Contains(c.ParentVisualElementVMWithLogElement))
                            delTerminals.Add(termItem);
                    }
                    else
                    {
                        // A terminal-out is deleted when everything it connects to, apart from
                        // itself, is being moved.
                        if (!termItem.ConnectedElementsByConnection.Except(affVisElements.OfType<VisualElementVM>()).Where(obj => obj != termItem).Any())
                            delTerminals.Add(termItem);
                    }
                }
            }
            // also the old output part of terminal in is no logical connection and should be deleted ... but when using delTerminals.ForEach(DoDelete) => the terminals already contains no connections any more
            foreach (var iter in delTerminals.Where(obj => obj.IsTerminalOut).ToList())
            {
                // The matching terminal-in of a deleted terminal-out is also deleted once none of
                // its other sides survive. This is checked now, because after disconnecting, the
                // terminals no longer show their connections.
                var termIn = iter.TerminalOtherSide.OfType<VisualItemVM>().FirstOrDefault();
                if (termIn != null && !termIn.TerminalOtherSide.Except(delTerminals).Any())
                    delTerminals.Add(termIn);
            }
            // #############################################
            // disconnect all elements
            // #############################################
            using (new VisualItemUpdtSuspender())
            {
                // All moved items are disconnected while updates are suspended, so visuals are
                // refreshed once rather than for every connection removed.
                foreach (var iter in toMove.OfType<VisualItemVM>())
                    iter.Disconnect();
            }
            // #############################################
            // Do interconection manipulations: remove all (detach from parent) from old sheet (doesn't use DoDelete!!!)
            // #############################################
            foreach (var iter in toMove)
            {
                // DetachChild is used instead of DoDelete, so the items and their logical elements
                // stay alive and can be attached to the target sheet.
                var parent = iter.ParentSheetVM;
                if (parent != null)
                    parent.DetachChild(iter);
            }

            if (deleteTerminals)
            {
                // Terminals are disconnected before they are deleted, so DoDelete does not run
                // against connections that are still attached.
                delTerminals.ForEach(obj => obj.Disconnect());
                delTerminals.ForEach(obj => obj.DoDelete());
            }

            // all old stuff is deleted: now do all new inits and functionality
            // #############################################
            // Insert and unsuspend all elements to the new sheet
            // #############################################
            toMove.ForEach(obj => _trgSheet.AttachChild(obj, false));

            // Items are enabled again on the target sheet.
            toMove.ForEach(obj => obj.IsEnabled = true);

            // #############################################
            // Do intraconnection manipulations (they are already correctly "detached" from their source by doing a deep clone: this is importatnt because of dependencies of dependency properties back to "ThisSheetVM" etc. ...)
            // #############################################
            // note: Deep Copy doesn't initalize (Added/Child/Parent) the created objs in CloneMgr.Clone() !!!
            cloneMgr.ClonedObjs.OfType<OffsetSegmentM>().ToList().ForEach(obj => obj.Connector.Segment = obj);
            // The clones only become live connections on the target sheet once its connection
            // manager is notified of them.
            ConnectionManagerM conMgr = (ConnectionManagerM)_trgSheet.ConnectionManagerVM.Model;
            cloneCons.ForEach(obj => conMgr.OnChanged(obj));
            //
            if (pos != null && toMove.Count > 0)
            {
                // Move it to the position
                Point leftTopMost = new Point(toMove.Min(obj => obj.AbsLeft), toMove.Min(obj => obj.AbsTop));
                // The target is snapped down to the grid, and the whole group is shifted so that
                // its top-left corner lands on it. For example, a group at (100,60) sent to a
                // snapped (40,20) moves by (-60,-40).
                var final = new Point(pos.Value.X.FloorToSquareSize(), pos.Value.Y.FloorToSquareSize());
                Vector delta = final - leftTopMost;

                {
                    // The mover shifts only these items' connection geometry, together with their
                    // new positions, by the same delta (its item handler takes the visual models).
                    ConnectionItemMover.Singleton.Start(toMove.Select(obj => obj.ModelAsVisualElementM).ToList(), primaryCall: true);
                    toMove.ForEach(obj => obj.SetFinalPosition(obj.AbsPos + delta));
                    ConnectionItemMover.Singleton.Move(delta);
                    ConnectionItemMover.Singleton.Finish();
                }
            }

            // do it here, because harmonizer seems to have some issues if the items doesn't have a position
            cloneCons.ForEach(obj => Harmonizer.Singleton.Harmonize(obj));

            //
            // #############################################
            // Do logical connections
            // #############################################
            //
            var forConnectPartialCons = new List<VisualItemVM>();
            // Only pairs whose link was broken by the move are reconnected.
            foreach (var iter in logConPairs.Keys.Where(obj => obj.LinkedConnectorVM == null))
            {
                var inner = iter;
                var outer = logConPairs[iter];
                // ConnectToDeviceConnector is called on the non-device side with the device
                // connector as argument. The pair is swapped when the key is not the device.
                if (!inner.ParentLogicalElementVM.IsDevice)
                {
                    var cb = outer;
                    outer = inner;
                    inner = cb;
                }
                outer.ConnectToDeviceConnector(inner);
            }

            // #############################################
            // Do always partial connections connect, because partial connections shouldn't only kept in the clipboard, so it should be always done if they are filled
            // #############################################
            //
            if (handlePartialConnections)
            {
                // Group scheme sheets get no rebuilt real connections or terminals.
                if (_trgSheet.SchemeType != SchemeTypeM.Groups && _trgSheet.SchemeType != SchemeTypeM.SDBusGroups)
                {
                    // Connect real partial connections
                    Dictionary<KeyValuePair<VisualConnectorVM, Guid>, VisualItemVM> newTerminals = new Dictionary<KeyValuePair<VisualConnectorVM, Guid>, VisualItemVM>();
                    foreach (var iter in partialRealCons.Cast<Src2TrgCon>())
                    {
                        if (iter.SrcCon.ParentSheetVM == null || iter.TrgCon.ParentSheetVM == null) // should never, never happen ...
                            continue;
                        // Save if both are from the same sheet - permist, otherwise it should be surely true
                        if (iter.SrcCon.ParentSheetVM == iter.TrgCon.ParentSheetVM)
                        {
                            //
                            var conMgr2 = iter.SrcCon.ModelAsConnector.GetFirstAncestorAs<SheetM>().ConnectionManagerM;
                            conMgr2.GetCreatorFor(iter.SrcCon.ModelAsConnector).EndPoint(iter.TrgCon.ModelAsConnector);
                        }
                        // add terminals with name and pos
                        else
                        {
                            // get the "right" terminal in or out
                            VisualItemVM termIn = null, termOut = null;
                            VisualConnectorVM conIn = null, conOut = null;
                            //
                            if (iter.SrcCon.IsInput)
                            {
                                // -----------
                                // get terminals: first try to get existing from existing dictionary with existing terminals
                                // -----------
                                var cc = new KeyValuePair<VisualConnectorVM, Guid>(iter.SrcCon, iter.TrgTerminalId);
                                // first try to get existing from existing dictionary with new terminals
                                newTerminals.TryGetValue(cc, out termIn);
                                // second try to get new terminal from sheet if not exist
                                if (termIn == null)
                                    termIn = InsertTerminal(iter.TrgCon, iter.SrcOrientation, iter.SrcPos, false);
                                // If a terminal cannot be created, this link is skipped and the
                                // rest continue.
                                if (termIn == null)
                                    continue;
                                // add new terminal to dictionary as KeyValuepair<VisualConnectorVM (the terminal), Guid (other side connector)>
                                if (!newTerminals.ContainsKey(cc))
                                    newTerminals.Add(cc, termIn);
                                // do the same for out ...
                                cc = new KeyValuePair<VisualConnectorVM, Guid>(iter.TrgCon, iter.SrcTerminalId);
                                newTerminals.TryGetValue(cc, out termOut);
                                if (termOut == null)
                                    termOut = InsertTerminal(iter.SrcCon, iter.TrgOrientation, iter.TrgPos, false);
                                if (termOut == null)
                                    continue;
                                if (!newTerminals.ContainsKey(cc))
                                    newTerminals.Add(cc, termOut);
                                // -----------
                                // connectors
                                // -----------
                                conIn = termOut.GetAllConnectors().FirstOrDefault();
                                conOut = termIn.GetAllConnectors().FirstOrDefault();
                            }
                            else
                            {
                                // -----------
                                // get terminals: first try to get existing from existing dictionary with existing terminals
                                // -----------
                                var cc = new KeyValuePair<VisualConnectorVM, Guid>(iter.TrgCon, iter.SrcTerminalId);
                                // first try to get existing from existing dictionary with new terminals
                                newTerminals.TryGetValue(cc, out termIn);
                                // second try to get new terminal from sheet if not exist
                                if (termIn == null)
                                    termIn = InsertTerminal(iter.SrcCon, iter.TrgOrientation, iter.TrgPos, false);
                                if (termIn == null)
                                    continue;
                                if (!newTerminals.ContainsKey(cc))
                                    newTerminals.Add(cc, termIn);
                                // do the same for out ...
                                cc = new KeyValuePair<VisualConnectorVM, Guid>(iter.SrcCon, iter.TrgTerminalId);
                                newTerminals.TryGetValue(cc, out termOut);
                                if (termOut == null)
                                    termOut = InsertTerminal(iter.TrgCon, iter.SrcOrientation, iter.SrcPos, false);
                                if (termOut == null)
                                    continue;
                                if (!newTerminals.ContainsKey(cc))
                                    newTerminals.Add(cc, termOut);
                                // -----------
                                // connectors
                                // -----------
                                conIn = termIn.GetAllConnectors().FirstOrDefault();
                                conOut = termOut.GetAllConnectors().FirstOrDefault();
                            }
                            //
                            if (!string.IsNullOrEmpty(iter.TermInName))
                                termIn.Name = iter.TermInName;
                            if (!string.IsNullOrEmpty(iter.TermOutName))
                                termOut.Name = iter.TermOutName;
                            //
                            forConnectPartialCons.Add(termIn);
                            forConnectPartialCons.Add(termOut);
                            (termIn.LogicalElementVM as LogicalTerminalInVM).AttachTerminalOutToMe(termOut.LogicalElementVM as LogicalTerminalOutVM);
                            //
                            if (conIn.ParentVisualItemVM is VisualTerminalInVM)
                            {
                                var conMgr3 = iter.SrcCon.ModelAsConnector.GetFirstAncestorAs<SheetM>().ConnectionManagerM;
                                conMgr3.GetCreatorFor(iter.SrcCon.ModelAsConnector).EndPoint(conIn.ModelAsConnector);
                                conMgr3 = iter.TrgCon.ModelAsConnector.GetFirstAncestorAs<SheetM>().ConnectionManagerM;
                                conMgr3.GetCreatorFor(iter.TrgCon.ModelAsConnector).EndPoint(conOut.ModelAsConnector);
                            }
                            // Terminal out gets a logical element, insertion is enough!
                            else
                            {
                                //
                                var conMgr3 = iter.TrgCon.ModelAsConnector.GetFirstAncestorAs<SheetM>().ConnectionManagerM;
                                conMgr3.GetCreatorFor(iter.TrgCon.ModelAsConnector).EndPoint(conOut.ModelAsConnector);
                                //
                                conMgr3 = iter.SrcCon.ModelAsConnector.GetFirstAncestorAs<SheetM>().ConnectionManagerM;
                                conMgr3.GetCreatorFor(iter.SrcCon.ModelAsConnector).EndPoint(conIn.ModelAsConnector);
                            }
                        }
                    }
                }
            }

            // #############################################
            // Preparation for return
            // #############################################

            toMove.ForEach(obj => { _trgSheet.CheckOverlapping1ToAll(obj); obj.IsHighlighted = false; });

            //
            // ####################################
            // recheck the overlapping items on all sheets that got new terminals
            foreach (var sheet in forConnectPartialCons.Select(obj => obj.ParentSheetVM).Distinct())
            {
                // Items that were already overlapping are checked again, because the new terminals
                // or the removed items can change that state.
                foreach (var iter in sheet.ChildrenVMReadOnly.OfType<VisualItemVM>().Where(obj => obj.IsOverlapping).ToList())
                {
                    sheet.CheckOverlapping1ToAll(iter);
                }
            }

            return toMove;
        }
        /// <summary>
        /// Returns the terminal already attached to the connector's connection, or else creates one
        /// on the connector's sheet. It returns null when the connector is null or the library drop
        /// yields nothing. An existing terminal is moved only when updtPosIfExist is true.
        /// </summary>
        public VisualItemVM InsertTerminal(VisualConnectorVM connector, Orientation? orient = null, Point? expPos = null, bool updtPosIfExist = true)
        {
            if (connector == null)
                return null;
            SheetVM sheet = connector.ParentSheetVM;
            VisualItemVM terminal = null;
            //
            if (connector.ConnectionVM != null)
                terminal = connector.ConnectionVM.ConnectedItems.FirstOrDefault(obj => obj.IsTerminal);
            if (terminal == null || updtPosIfExist)
            {
                // update pos
                Vector delta = GetTerminalConnectorDelta(connector);
                //
                var orientation = (orient != null) ? orient.Value : connector.Orientation;
                string orStr = string.Empty;
                // The terminal's connector side is the opposite of the given orientation, so it
                // faces the connector. For example, Bottom gives "Top".
                switch (orientation)
                {
                    case Orientation.Bottom:
                        orStr = "Top";
                        break;
                    case Orientation.Top:
                        orStr = "Bottom";
                        break;
                    case Orientation.Left:
                        orStr = "Right";
                        break;
                    case Orientation.Right:
                        orStr = "Left";
                        break;
                }
                //
                if (terminal == null)
                {
                    // Get terminal ID
                    string lId = string.Empty;
                    // An input connector needs a terminal-out to feed it, and an output needs a
                    // terminal-in. The library id also depends on the sheet's scheme type.
                    if (sheet.SchemeType == SchemeTypeM.Functional) lId = connector.IsInput ? "IDE_TerminalOutFunctional" : "IDE_TerminalInFunctional";
                    else if (sheet.SchemeType == SchemeTypeM.Wiring) lId = connector.IsInput ? "IDE_TerminalOutWiring" : "IDE_TerminalInWiring";
                    else if (sheet.SchemeType == SchemeTypeM.Network) lId = connector.IsInput ? "IDE_TerminalOutNetwork" : "IDE_TerminalInNetwork";
                    else lId = connector.IsInput ? "IDE_TerminalOutTerminal" : "IDE_TerminalInTerminal";
                    //
                    terminal = sheet.DoLibraryDrop(lId, connector.ModelAsConnector.Pos).OfType<VisualItemVM>().FirstOrDefault(); // at absPos = (0,0) because we change the position afterwards !!! 
                    if (terminal == null)
                        return null;
                    //
                    terminal["IDP_Type_Of_Signal"] = connector.ConnectionType;
                    terminal.GetAllConnectors().FirstOrDefault().ConnectionType = connector.ConnectionType;
                    //
                    terminal["IDP_Connector_Orientation"] = orStr;
                }
                else
                    terminal["IDP_Connector_Orientation"] = orStr;
                // update pos
                var newAbsPos = expPos != null ? expPos.Value : connector.AbsPos + delta;
                var termConnector = terminal.GetAllConnectors().FirstOrDefault();
                var to = terminal.AbsPos + (Vector)newAbsPos - (Vector)termConnector.AbsPos;
                terminal.AbsLeft = to.X;
                terminal.AbsTop = to.Y;
            }
            //
            return terminal;
        }
        /// <summary>
        /// Offset from a connector to where a new terminal's connector is placed, along the
        /// connector's facing direction. It returns a zero vector for null.
        /// </summary>
        public static Vector GetTerminalConnectorDelta(VisualConnectorVM con)
        {
            Vector delta = new Vector();
            if (con == null)
                return delta;
            switch (con.Orientation)
            {
                case Orientation.Bottom:
                    delta.Y = 38.85;
                    break;
                case Orientation.Top:
                    delta.Y = -38.85;
                    break;
                case Orientation.Left:
                    delta.X = -38.85;
                    break;
                case Orientation.Right:
                    delta.X = 38.85;
                    break;
            }
            return delta;
        }
    }
}
