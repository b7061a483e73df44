/*
 * Lays out a wiring sheet by supplying connector sets, helper connectors and connection builders
 * to the base terminal-wiring arranger through its override hooks. Gathering pairs each device
 * connector with its linked peripheral connector. It also makes one set per active supply, ground
 * or cross-circuit-check connector, chains SD bus groups in their owner's child order across the
 * previous, current and next sheets, and collects connections made only of monitored connectors.
 * Helper updating then adds a start and an end point across the sheet width for every bus type and
 * attribute, stacked by a shared row counter. Builder creation turns the sets into mass, pipe,
 * bus, bridge and multi builders whose ranges come from device bounding boxes. Sorting then moves
 * SD-bus device builders to the front and multi builders to the end.
 */
using System;
using System.Windows;
using System.Linq;
using System.Collections.Generic;

using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Arranger
{
    /// <summary>
    /// The kick hooks below keep only the first device of the box on a sheet, and the hooks run in
    /// gather, helper, builder and sort order, with each later step reading sets produced by the
    /// earlier ones.
    /// </summary>
    class WiringSheetArranger : TerminalWiringBaseSheetArranger
    {
        /// <summary>
        /// Connection type names; the first nine are handled in the same fixed sequence when
        /// gathering sets, building helper rows and building bus builders, so a new bus type has to
        /// be added to all three sequences and to the name test in OnUpdateHelpers.
        /// </summary>
        private const string busType24V = "24V";
        private const string busType20V = "20V";
        private const string busType12V = "12V";
        private const string busType10V = "10V";
        private const string busType8V = "8V";
        private const string busType5V = "5V";
        private const string busTypeGND = "GND";
        /// <summary>
        /// Both cross-circuit check types are gathered with busDevName set, so their sets are split
        /// by target device name and each device gets its own helper row and bus builder.
        /// </summary>
        private const string busTypeP1 = "CrossCircuitCheckP1";
        private const string busTypeP2 = "CrossCircuitCheckP2";
        /// <summary>
        /// SDBus sets chain one SD bus group output to the next group's input, while SDBusDev sets
        /// join a master or complex device connector to the first group on this sheet.
        /// </summary>
        private const string sdbusType = "SDBus";
        private const string sdbusDevType = "SDBusDev";
        private const string monitoredType = "Monitored";

        // connection builders
        private const string builderTopPeripheral = "TopPeripheral";
        /// <summary>
        /// Builders are looked up again by these names, sometimes together with a device name in
        /// Attribute, so two steps that use the same name share one builder and its ranges.
        /// </summary>
        private const string builderBotPeripheral = "BotPeripheral";
        private const string builderDevSide = "DevSide";
        private const string builderBus = "Bus";
        private const string builderRightSideBus = "RightSideBus";
        private const string builderBotBusPeripheral = "BotBusPeripheral";
        private const string builderLeftSideBusPeripheral = "LeftSideBusPeripheral";
        private const string builderLeftSideTopPeripheral = "LeftSideTopPeripheral";

        /// <summary>
        /// Vertical distance between successive bus helper rows as a fraction of
        /// SheetArranger.Square; row 2 sits at Square + 2 * 0.35 * Square = 1.7 squares from the
        /// top.
        /// </summary>
        private const double busSpace = 0.35;

        public WiringSheetArranger(SheetVM sheet)
            : base(sheet)
        {
        }

        /// <summary>
        /// A non-helper element whose parent sheet is a different sheet forces arranging without
        /// asking the base, since that element still has to be placed here.
        /// </summary>
        public override bool CanArrange(bool isAutoArrange)
        {
            // Helper elements are excluded, so helpers alone never trigger this shortcut.
            if (_boxElements.Any(obj => obj.Element.ParentSheetVM != SheetVM && !obj.IsHelper))
            {
                return true;
            }

            return base.CanArrange(isAutoArrange);
        }

        /// <summary>
        /// Decides whether an element leaves the sheet: in auto arrange a connected peripheral is
        /// kicked when the box holds devices but none of them is among its connected elements, and
        /// when several devices are present every device except the first in box order is kicked.
        /// </summary>
        protected override bool OnPreKickElement(ItemBoxElement boxElem, bool isAutoArrange)
        {
            if (isAutoArrange && boxElem.Element.IsPeripheral)
            {
                // The cast requires every box element to be a VisualItemVM; the query is lazy and
                // is evaluated again by each Any and Intersect below.
                var devs = _boxElements.Select(obj => (VisualItemVM)obj.Element).Where(obj => obj.IsDevice);
                // The ConnectedElements.Any test keeps unconnected peripherals here, because
                // intersecting an empty list would otherwise count them as belonging to another
                // device.
                if (devs.Any() && boxElem.Element.ConnectedElements.Any() && !boxElem.Element.ConnectedElements.Intersect(devs).Any())
                {
                    // peripheral of side device
                    return true;
                }
            }
            if (boxElem.Element.IsDevice)
            {
                var list = _boxElements.Where(obj => obj.Element.IsDevice).ToList();
                if (list.Count > 1)
                {
                    // Comparing against the first device means a sheet with three devices kicks
                    // the second and third and keeps the first.
                    return list[0] != boxElem;
                }
            }
            return base.OnPreKickElement(boxElem, isAutoArrange);
        }

        /// <summary>
        /// Mirrors the kick rules: a device is never accepted, and a peripheral is refused when the
        /// box has a device it is not connected to.
        /// </summary>
        protected override bool OnCanAcceptKickedElement(ItemBoxElement boxElem)
        {
            if (boxElem.Element.IsDevice)
            {
                return false;
            }
            if (boxElem.Element.IsPeripheral)
            {
                var devs = _boxElements.Select(obj => (VisualItemVM)obj.Element).Where(obj => obj.IsDevice);
                // Unlike the kick check, an unconnected peripheral is refused too whenever the box
                // has a device, because an empty intersection counts as no link.
                if (devs.Any() && !boxElem.Element.ConnectedElements.Intersect(devs).Any())
                {
                    // peripheral of side device
                    return false;
                }
            }
            return base.OnCanAcceptKickedElement(boxElem);
        }

        /// <summary>
        /// With more than one device, the last one in box order is handed out, which matches the
        /// kick rule that keeps only the first device.
        /// </summary>
        protected override BoxElement OnGetKickedElement()
        {
            if (_boxElements.Count(obj => obj.Element.IsDevice) > 1)
            {
                return _boxElements.Last(obj => obj.Element.IsDevice);
            }
            return base.OnGetKickedElement();
        }

        protected override void OnPostArrange()
        {
            // Name change is raised before the base post-arrange work so bindings pick up the
            // sheet name after the layout changes.
            SheetVM.RaisePropertyChangedPublic("Name");
            
            base.OnPostArrange();
        }

        #region Connection Sets

        /// <summary>
        /// Returns one single-connector set for every active connector of the given type on a
        /// device or on an item that has a primary connected device. With busDevName, each set's
        /// Attribute is the cross-circuit target device name, replaced by a localized
        /// master-plus-backplane label when a slave shares the master's non-empty pulse id.
        /// Connectors that have no target device are dropped in that mode.
        /// </summary>
        protected List<ConnectorSet> BuildConnectorSetOf(IEnumerable<VisualItemVM> items, string connectorType, bool busDevName)
        {
            var conSets = new List<ConnectorSet>();

            // find all devices and connections
            foreach (VisualItemVM obj in items)
            {
                // Items that are neither devices nor attached to a device contribute no bus sets
                // at all.
                if (!obj.IsDevice && obj.PrimaryConnectedDevice == null)
                {
                    continue;
                }

                // find all appropriate connections
                foreach (VisualConnectorVM conVM in obj.GetAllConnectors().Where(obj2 => obj2.ConnectionType == connectorType))
                {
                    // A missing IDP_IsInactive property reads as null and counts as active; only a
                    // stored true skips the connector.
                    object val = conVM["IDP_IsInactive"];
                    if (val != null && (bool)val)
                    {
                        continue;
                    }

                    var set = new ConnectorSet(connectorType);
                    if (busDevName)
                    {
                        // backplane
                        var devVM = conVM.GetTargetDeviceForCrossCircuitCheck();
                        if (devVM == null)
                        {
                            continue;
                        }

                        // The device name is the default attribute; it is replaced only when the
                        // pulse id check below finds a matching slave.
                        set.Attribute = devVM.Name;
                        foreach (LogicalDeviceVM slave in devVM.SlaveChildren)
                        {
                            string masterBackplanePulseId = devVM["IDP_Pulse_DeviceId"] as string;
                            string backplanePulseId = "";
                            // A slave without the pulse property keeps the empty id, which can
                            // never match because the master id must be non-empty.
                            if (slave.HasDynamicProperty("IDP_Pulse_DeviceId"))
                            {
                                backplanePulseId = slave["IDP_Pulse_DeviceId"] as string;
                            }
                            if (!string.IsNullOrEmpty(masterBackplanePulseId) && backplanePulseId == masterBackplanePulseId)
                            {
                                set.Attribute = LocalizationMgr.GetStringFormat("IDS_Master_plus_Backplane_Slaves", new object[] { devVM.Name });
                                // One matching slave is enough to switch the label, so the loop
                                // stops there.
                                break;
                            }
                        }
                    }

                    set.AddConnector(conVM);
                    conSets.Add(set);
                }
            }

            return conSets;
        }

        /// <summary>
        /// Collects every set the sheet's builders need: linked device-peripheral pairs first, then
        /// bus sets in fixed type order, then SD bus chain links, then monitored connections,
        /// before the base adds its own sets.
        /// </summary>
        protected override void OnGatherConnectorSets(List<ConnectorSet> conSets)
        {
            // Helper elements are left out so their connectors do not produce sets of their own.
            var items = _boxElements.Where(obj => !obj.IsHelper).Select(obj => obj.Element).OfType<VisualItemVM>();

            foreach (VisualItemVM obj in items)
            {
                // Only connectors whose logical connector is linked to another logical connector
                // can form a device-peripheral pair.
                foreach (VisualConnectorVM logCon in obj.GetAllConnectors().Where(obj2 => obj2.LogicalConnectorVM != null && obj2.LogicalConnectorVM.LinkedConnectorVM != null))
                {
                    if (logCon.LogicalConnectorVM.LinkedConnectorVM.VisualWiringConnectorVM != null)
                    {
                        var set = new ConnectorSet("Peripheral");
                        // Both branches put the non-device item's connector first and the device
                        // connector second, because OnCreateBuilders reads index 0 as the
                        // peripheral side and index 1 as the device side.
                        if (obj.IsDevice)
                        {
                            set.AddConnector(logCon.LogicalConnectorVM.LinkedConnectorVM.VisualWiringConnectorVM);
                            set.AddConnector(logCon);
                        }
                        else
                        {
                            // order important to get set attribute
                            set.AddConnector(logCon);
                            set.AddConnector(logCon.LogicalConnectorVM.LinkedConnectorVM.VisualWiringConnectorVM);
                        }

                        // When both linked items are in the box, each side produces a set with the
                        // same connectors in the same order; this check relies on ConnectorSet
                        // equality to keep only one of them.
                        if (!conSets.Contains(set))
                        {
                            conSets.Add(set);
                        }
                    }
                }
            }

            // The order of these calls fixes the order of the bus sets in the list and, through
            // it, the order in which later steps meet them.
            var resultConSets = BuildConnectorSetOf(items, busType24V, false);
            conSets.AddRange(resultConSets);
            resultConSets = BuildConnectorSetOf(items, busType20V, false);
            conSets.AddRange(resultConSets);
            resultConSets = BuildConnectorSetOf(items, busType12V, false);
            conSets.AddRange(resultConSets);
            resultConSets = BuildConnectorSetOf(items, busType10V, false);
            conSets.AddRange(resultConSets);
            resultConSets = BuildConnectorSetOf(items, busType8V, false);
            conSets.AddRange(resultConSets);
            resultConSets = BuildConnectorSetOf(items, busType5V, false);
            conSets.AddRange(resultConSets);
            resultConSets = BuildConnectorSetOf(items, busTypeGND, false);
            conSets.AddRange(resultConSets);
            // Only the two cross-circuit types are split by target device; the supply and ground
            // sets share one attribute per type.
            resultConSets = BuildConnectorSetOf(items, busTypeP1, true);
            conSets.AddRange(resultConSets);
            resultConSets = BuildConnectorSetOf(items, busTypeP2, true);
            conSets.AddRange(resultConSets);

            ConnectorSet conSet;
            // SD bus links are built only when this sheet itself holds a connected SD bus group;
            // groups on neighbouring sheets are pulled in only to find chain neighbours.
            if (items.Any(obj => obj.IsSDBusGroup && obj.ConnectedElements.Count != 0))
            {
                // Chain candidates are the connected SD bus groups of the previous sheet, this
                // sheet and the next sheet, so links can cross sheet boundaries.
                var sdGroups = _prevSheetItems.Where(obj => obj.IsSDBusGroup && obj.ConnectedElements.Count != 0).ToList();
                sdGroups.AddRange(items.Where(obj => obj.IsSDBusGroup && obj.ConnectedElements.Count != 0));
                sdGroups.AddRange(_nextSheetItems.Where(obj => obj.IsSDBusGroup && obj.ConnectedElements.Count != 0));
                if (sdGroups.Any())
                {
                    var owner = sdGroups.First().LogicalElementVM.ParentVM;
                    // Groups are sorted by their position among the first group's owner children;
                    // a group with another owner gets index -1 and moves to the front.
                    sdGroups.Sort((item1, item2) => owner.ChildrenVM.IndexOf(item1.LogicalElementVM).CompareTo(owner.ChildrenVM.IndexOf(item2.LogicalElementVM)));
                }

                // create master -> 1st slave builder
                foreach (VisualItemVM item in sdGroups.Where(obj => obj.ParentSheetVM == SheetVM))
                {
                    // For groups A on the previous sheet, B and C here and D on the next sheet, B
                    // yields A to B and B to C, and C yields B to C again (dropped by Contains)
                    // and C to D.
                    int idx = sdGroups.IndexOf(item);
                    VisualItemVM next = idx + 1 < sdGroups.Count ? sdGroups[idx + 1] : null;
                    if (next != null)
                    {
                        // An output connector is one that is not an input; the link runs from this
                        // group's output to the next group's input.
                        var outputCon = item.GetAllConnectors().FirstOrDefault(obj => obj.ConnectionType == sdbusType && !obj.IsInput);
                        var inputCon = next.GetAllConnectors().FirstOrDefault(obj => obj.ConnectionType == sdbusType && obj.IsInput);

                        conSet = new ConnectorSet(sdbusType);
                        conSet.AddConnector(outputCon);
                        conSet.AddConnector(inputCon);
                        if (!conSets.Contains(conSet))
                        {
                            conSets.Add(conSet);
                        }
                    }

                    // create last slave -> master builder
                    VisualItemVM prev = (idx - 1) >= 0 ? sdGroups[idx - 1] : null;
                    // The link from the previous group's output to this group's input covers the
                    // first group on the sheet when its predecessor lies on another sheet.
                    if (prev != null)
                    {
                        var inputCon = prev.GetAllConnectors().FirstOrDefault(obj => obj.ConnectionType == sdbusType && !obj.IsInput);
                        var outputCon = item.GetAllConnectors().FirstOrDefault(obj => obj.ConnectionType == sdbusType && obj.IsInput);

                        conSet = new ConnectorSet(sdbusType);
                        conSet.AddConnector(inputCon);
                        conSet.AddConnector(outputCon);
                        if (!conSets.Contains(conSet))
                        {
                            conSets.Add(conSet);
                        }
                    }
                }

                // create top slave -> dev (master) builder
                {
                    // The first group on this sheet either repeats the link to its predecessor,
                    // which Contains then drops, or has no predecessor and is tied to a master
                    // device instead.
                    VisualItemVM current = sdGroups.FirstOrDefault(obj => obj.ParentSheetVM == SheetVM);
                    if (current != null)
                    {
                        int idx = sdGroups.IndexOf(current) - 1;
                        VisualItemVM prev = idx >= 0 ? sdGroups[idx] : null;
                        if (prev != null)
                        {
                            var inputCon = prev.GetAllConnectors().FirstOrDefault(obj => obj.ConnectionType == sdbusType && !obj.IsInput);
                            var outputCon = current.GetAllConnectors().FirstOrDefault(obj => obj.ConnectionType == sdbusType && obj.IsInput);
                            conSet = new ConnectorSet(sdbusType);
                            conSet.AddConnector(inputCon);
                            conSet.AddConnector(outputCon);
                            if (!conSets.Contains(conSet))
                            {
                                conSets.Add(conSet);
                            }
                        }
                        else
                        {
                            // find nearest device
                            VisualItemVM master = items.FirstOrDefault(obj => obj.IsMasterOrComplexDev);
                            // The master is searched on this sheet first and only then on the
                            // previous sheet; if neither has one, the top group stays without a
                            // master link.
                            if (master == null)
                            {
                                master = _prevSheetItems.FirstOrDefault(obj => obj.IsMasterOrComplexDev);
                            }
                            if (master != null)
                            {
                                var masterCon = master.GetAllConnectors().FirstOrDefault(obj => obj.ConnectionType == sdbusType);
                                if (masterCon != null)
                                {
                                    var outputTopSlaveCon = current.GetAllConnectors().FirstOrDefault(obj => obj.ConnectionType == sdbusType && obj.IsInput);
                                    // The SDBusDev set holds the master connector first and the
                                    // top group's input second; OnCreateBuilders anchors it on the
                                    // second connector.
                                    conSet = new ConnectorSet(sdbusDevType);
                                    conSet.AddConnector(masterCon);
                                    conSet.AddConnector(outputTopSlaveCon);
                                    // The SDBusDev set is appended without a Contains check, so at
                                    // most one is produced per call through this single branch.
                                    conSets.Add(conSet);
                                }
                            }
                        }
                    }
                }

                // create bottom slave -> master builder
                {
                    // The last group on this sheet links its output to the following group; this
                    // usually repeats a link from the loop and is then dropped.
                    VisualItemVM current = sdGroups.LastOrDefault(obj => obj.ParentSheetVM == SheetVM);
                    if (current != null)
                    {
                        int idx = sdGroups.IndexOf(current) + 1;
                        VisualItemVM next = idx < sdGroups.Count ? sdGroups[idx] : null;
                        if (next != null)
                        {
                            var outputCon = current.GetAllConnectors().FirstOrDefault(obj => obj.ConnectionType == sdbusType && !obj.IsInput);
                            var inputCon = next.GetAllConnectors().FirstOrDefault(obj => obj.ConnectionType == sdbusType && obj.IsInput);
                            conSet = new ConnectorSet(sdbusType);
                            conSet.AddConnector(outputCon);
                            conSet.AddConnector(inputCon);
                            if (!conSets.Contains(conSet))
                            {
                                conSets.Add(conSet);
                            }
                        }
                    }
                }
            }

            // get monitoring
            foreach(ConnectionVM conn in SheetVM.ConnectionManagerVM.ConnectionsVM.Where(obj => obj.Connectors.All(obj2 => obj2.ConnectionType == monitoredType)))
            {
                var set = new ConnectorSet(monitoredType);
                conn.Connectors.ToList().ForEach(obj => set.AddConnector(obj));
                conSets.Add(set);
            }

            // The base hook runs last and therefore sees every set added here.
            base.OnGatherConnectorSets(conSets);
        }

        /// <summary>
        /// Decides whether a connection may be removed. A manual bridge reports false when it
        /// touches fewer than two non-terminal connectors or when the gathered sets together cover
        /// them all. A link between a device and a peripheral whose two logical connectors are not
        /// linked to each other reports true.
        /// </summary>
        protected override bool OnCanDeleteConnection(ConnectionVM connection, List<ConnectorSet> conSets)
        {
            // parallel connections of manual bridges
            if (connection.ModelAsConnectionM.Attribs.OfType<ManualConnectionAttrib>().Any())
            {
                // Connectors on terminals or with no parent item are ignored when counting what
                // the bridge joins.
                var cons = connection.RealConnectors.Where(obj => obj.ParentVisualItemVM != null && !obj.ParentVisualItemVM.IsTerminal).ToList();
                bool isDeletable = cons.Count < 2;

                if (!isDeletable)
                {
                    foreach (ConnectorSet conSet in conSets)
                    {
                        // Except is applied cumulatively, so connectors covered by different sets
                        // together count: for {a, b} with sets {a, x} and {b, y}, the list is {b}
                        // after the first set and empty after the second.
                        cons = cons.Except(conSet.ConnectorsVM).ToList();

                        if (!cons.Any())
                        {
                            isDeletable = true;
                            break;
                        }
                    }
                }

                // A bridge that passes either test reports false right away and skips the
                // device-peripheral check and the base.
                if (isDeletable)
                {
                    return false;
                }
            }

            {
                // deleting a dev-peripheral links
                var cons = connection.RealConnectors;
                var logCons = cons.Where(obj => obj.ParentVisualElementVMWithLogElement != null);
                // The device-peripheral test applies only when every real connector has a parent
                // with a logical element.
                if (cons.Count == logCons.Count())
                {
                    if (logCons.Any(obj => obj.ParentVisualElementVMWithLogElement.IsDevice))
                    {
                        if (logCons.Any(obj => obj.ParentVisualElementVMWithLogElement.IsPeripheral))
                        {
                            var logLinks = logCons.Where(obj => obj.LogicalConnectorVM != null).Select(obj => obj.LogicalConnectorVM).ToList();
                            // Only the first logical connector's link is checked against the
                            // second; exactly two logical connectors that are not linked that way
                            // mark a connection whose removal the code allows.
                            if (logLinks.Count == 2 && logLinks[0].LinkedConnectorVM != logLinks[1])
                            {
                                // allow deletion when this causes no series!
                                return true;
                            }
                        }
                    }
                }
            }

            return base.OnCanDeleteConnection(connection, conSets);
        }

        /// <summary>
        /// Builds start and end helper connectors for every distinct attribute of one connector
        /// type. Both connectors of a row share a y coordinate, and order is passed by reference so
        /// successive types keep stacking rows downward. For example, 24V with two attributes
        /// followed by GND with one gives rows 0, 1 and 2 at 1, 1.35 and 1.7 squares.
        /// </summary>
        protected List<ConnectorSet> BuildBusHelper(string conType, List<ConnectorSet> conSets, ref int order, bool useConName)
        {
            var attributes = conSets.Where(obj => obj.Name == conType).Select(obj => obj.Attribute).Distinct().ToList();
            var resultConSets = new List<ConnectorSet>();

            foreach (string attr in attributes)
            {
                // The first set with this attribute supplies the label, so other sets with the
                // same attribute do not affect it.
                ConnectorSet conSet = conSets.FirstOrDefault(obj => obj.Name == conType && obj.Attribute == attr);
                string conName = conSet.Name;
                string conNameDesc = conName;
                // Cross-circuit rows are labelled with the first connector's name plus the
                // attribute when it is non-empty; other types use the type name alone.
                if (useConName)
                {
                    conNameDesc = conSet.ConnectorsVM.First().Name;
                    if (!string.IsNullOrEmpty(conSet.Attribute))
                    {
                        conNameDesc += " - ";
                        conNameDesc += conSet.Attribute;
                    }
                }

                // The start point sits half a square in from the left sheet edge facing right, and
                // the end point half a square in from the right edge facing left.
                VisualConnectorVM startCon = BuildEndConnector(conName, conNameDesc, new Point(0.5 * SheetArranger.Square, SheetArranger.Square + order * busSpace * SheetArranger.Square), Orientation.Right, false, false, false, null);
                var set = new ConnectorSet(conName);
                set.Attribute = attr;
                // Each helper set carries the same name and attribute as the bus sets, which is
                // how BuildBusBuildersHelper finds exactly one start and one end per attribute.
                set.IsHelper = true;
                set.AddConnector(startCon);
                resultConSets.Add(set);

                VisualConnectorVM endCon = BuildEndConnector(conName, conNameDesc, new Point(SheetArranger.SheetSize.Width - 0.5 * SheetArranger.Square, SheetArranger.Square + order * busSpace * SheetArranger.Square), Orientation.Left, true, false, true, null);
                set = new ConnectorSet(conName);
                set.Attribute = attr;
                set.IsHelper = true;
                set.AddConnector(endCon);
                resultConSets.Add(set);
                order++;
            }

            return resultConSets;
        }

        /// <summary>
        /// For a connection with a Monitored non-terminal connector, reports false when some
        /// Monitored set includes a terminal connector and at least one connector that already has
        /// a connection; otherwise the base decides.
        /// </summary>
        protected override bool OnCanDeleteTerminalItems(ConnectionVM connection, List<ConnectorSet> conSets)
        {
            // A real connector whose parent has no logical element would throw here, so the
            // connectors are expected to carry one.
            var conAll = connection.RealConnectors.Where(obj => !obj.ParentVisualElementVMWithLogElement.IsTerminal).ToList();

            if (conAll.Any(obj => obj.ConnectionType == monitoredType))
            {
                foreach(ConnectorSet conSet in conSets.Where(obj => obj.Name == monitoredType))
                {
                    if (conSet.ConnectorsVM.Any(obj => obj.ParentVisualItemVM != null && obj.ParentVisualItemVM.IsTerminal))
                    {
                        if (conSet.ConnectorsVM.Where(obj => obj.ConnectionVM != null).Select(obj => obj.ConnectionVM).FirstOrDefault() != null)
                        {
                            var cons = connection.RealConnectors.Where(obj => !obj.ParentVisualElementVMWithLogElement.IsTerminal).ToList();
                            if (!conAll.Except(cons).Any())
                            {
                                // allow deleting cascading terminal item when all connections are removed
                                return false;
                            }
                        }
                    }
                }
            }

            return base.OnCanDeleteTerminalItems(connection, conSets);
        }

        /// <summary>
        /// Adds the bus helper rows and then inserts terminals for monitored sets before the base
        /// updates its own helpers.
        /// </summary>
        protected override void OnUpdateHelpers(List<ConnectorSet> conSets)
        {
            // Helper rows are created only when at least one bus or cross-circuit set exists;
            // otherwise no rows are reserved.
            if (conSets.Any(obj => obj.Name == busType24V || obj.Name == busType20V || obj.Name == busType12V || obj.Name == busType10V || obj.Name == busType8V || obj.Name == busType5V || obj.Name == busTypeGND || obj.Name == busTypeP1 || obj.Name == busTypeP2))
            {
                // create two connection points
                int order = 0;
                // One counter runs across all nine types, so rows appear top to bottom in this
                // order with no gaps between types.
                conSets.AddRange(BuildBusHelper(busType24V, conSets, ref order, false));
                conSets.AddRange(BuildBusHelper(busType20V, conSets, ref order, false));
                conSets.AddRange(BuildBusHelper(busType12V, conSets, ref order, false));
                conSets.AddRange(BuildBusHelper(busType10V, conSets, ref order, false));
                conSets.AddRange(BuildBusHelper(busType8V, conSets, ref order, false));
                conSets.AddRange(BuildBusHelper(busType5V, conSets, ref order, false));
                conSets.AddRange(BuildBusHelper(busTypeGND, conSets, ref order, false));
                conSets.AddRange(BuildBusHelper(busTypeP1, conSets, ref order, true));
                conSets.AddRange(BuildBusHelper(busTypeP2, conSets, ref order, true));
            }

            // Monitored sets without a terminal connector, or with only the terminal connector,
            // are skipped.
            foreach (ConnectorSet monitoredSet in conSets.Where(obj => obj.Name == monitoredType))
            {
                VisualConnectorVM termCon = monitoredSet.ConnectorsVM.FirstOrDefault(obj => obj.ParentVisualItemVM != null && obj.ParentVisualItemVM.IsTerminal);
                if (termCon != null)
                {
                    // The first connector that is not the terminal's own gets the terminal
                    // inserted before it.
                    VisualConnectorVM otherCon = monitoredSet.ConnectorsVM.FirstOrDefault(obj => obj != termCon);
                    if (otherCon != null)
                    {
                        // always insert in helper positions
                        var r = new ItemRestructure(null);
                        r.InsertTerminal(otherCon, null, null, true);
                    }
                }
            }

            base.OnUpdateHelpers(conSets);
        }

        /// <summary>
        /// Splits the sets of one type by attribute so each attribute, such as each cross-circuit
        /// target device, gets its own bus builder with its own helper pair.
        /// </summary>
        protected void BuildBusBuilders(string conType, List<ConnectorSet> conSets, List<ConnectionBuilder> builders)
        {
            foreach (string attr in conSets.Where(obj => obj.Name == conType).Select(obj => obj.Attribute).Distinct().ToList())
            {
                List<ConnectorSet> allSets = conSets.Where(obj => obj.Name == conType && obj.Attribute == attr).ToList();
                BuildBusBuildersHelper(conType, allSets, builders);
            }
        }

        /// <summary>
        /// Creates the bus builder for one attribute and routes device-connected bus sets through
        /// peripheral and side builders around each device. It does nothing unless exactly two
        /// helper sets exist, the start and the end made by BuildBusHelper. Without auto arrange it
        /// also does nothing unless some set still has an unconnected connector.
        /// </summary>
        protected void BuildBusBuildersHelper(string conType, List<ConnectorSet> conSets, List<ConnectionBuilder> builders)
        {
            // helper connectors
            var busPrimSet = conSets.Where(obj => obj.Name == conType && obj.IsHelper);
            if (busPrimSet.Count() != 2)
            {
                return;
            }

            // Everything that is not one of the two helpers is a bus member to be wired.
            var allSets = conSets.Where(obj => obj.Name == conType && !busPrimSet.Contains(obj));

            // no auto arrange -> only add builders with new connections
            if (!IsAutoArrange)
            {
                bool hasNew = false;
                foreach (ConnectorSet subSet in allSets)
                {
                    if (subSet.ConnectorsVM.Any(obj => obj.ConnectionVM == null))
                    {
                        hasNew = true;
                        break;
                    }
                }

                if (!hasNew)
                {
                    return;
                }
            }

            var builder = new BusConnectionBuilder(builderBus, true, SheetVM);
            builder.Attribute = conType;
            builder.AddConAttrib(new NonDeletableAttribute());

            // The helper sets are added first and last as they were created, start then end, which
            // gives the bus its two endpoints.
            builder.AddSet(busPrimSet.First());
            builder.AddSet(busPrimSet.Last());
            builders.Add(builder);

            // Sets whose first logical element is neither an output peripheral nor a device join
            // the bus directly without any routing builders.
            var masters = allSets.Where(obj => !obj.ElementsWithLog.First().IsOutputPeripheral && !obj.ElementsWithLog.First().IsDevice);
            foreach (ConnectorSet set in masters)
            {
                builder.AddSet(set);
            }

            // The per-device pass uses every device in the box, not only dirty ones.
            foreach (VisualItemVM device in _boxElements.Select(obj => obj.Element).OfType<VisualItemVM>().Where(obj => obj.IsDevice))
            {
                var connectedDevices = device.ConnectedItems.Where(obj => obj.ParentSheetVM == SheetVM).ToList();
                var bbox = device.BoundingBoxExpanded;
                // The lambda captures the local Rect, so each Union widens bbox itself to cover
                // the device and its connected items on this sheet.
                connectedDevices.ForEach(obj => bbox.Union(obj.BoundingBoxExpanded));

                // With no non-output items, bboxTop stays an empty Rect at the origin, so the
                // horizontal test below fails for ordinary coordinates.
                Rect bboxTop = new Rect();
                var tops = connectedDevices.Where(obj => !obj.IsOutputPeripheral);
                if (tops.Any())
                {
                    bboxTop = tops.First().BoundingBoxExpanded;
                    tops.ToList().ForEach(obj => bboxTop.Union(obj.BoundingBoxExpanded));
                }

                var slaves = allSets.Where(obj => obj.Devices.Contains(device));
                // Only sets whose first logical element is the device itself are split by height;
                // sets led by an output peripheral are handled after this block.
                var slavesTop = slaves.Where(obj => obj.ElementsWithLog.First() == device);

                if (slavesTop.Any())
                {
                    double devMid = 0.5 * (device.BoundingBoxExpanded.Bottom + device.BoundingBoxExpanded.Top);
                    // The split uses the device's vertical middle: a first connector with a
                    // smaller AbsTop than the middle goes into slavesBelow.
                    var slavesBelow = slavesTop.Where(obj => obj.ConnectorsVM.First().AbsTop < devMid);
                    if (slavesBelow.Any())
                    {
                        // TopPeripheral is found by name alone, so a builder created in
                        // OnCreateBuilders or for another device is reused with its existing
                        // range.
                        var topPeriBuilder = builders.OfType<MassConnectionBuilder>().FirstOrDefault(obj => obj.Name == builderTopPeripheral);
                        if (topPeriBuilder == null)
                        {
                            topPeriBuilder = new MassConnectionBuilder(builderTopPeripheral, SheetVM);
                            topPeriBuilder.MinRange = device.BoundingBoxExpanded.Top - 3 * SheetArranger.Square;
                            // A new builder takes the band between three squares and one square
                            // above the device's top edge.
                            topPeriBuilder.MaxRange = device.BoundingBoxExpanded.Top - SheetArranger.Square;
                            builders.Add(topPeriBuilder);
                        }

                        var topPeriSideAddBuilder = builders.OfType<PipeConnectionBuilder>().FirstOrDefault(obj => obj.Name == builderRightSideBus && obj.Attribute == device.Name);
                        if (topPeriSideAddBuilder == null)
                        {
                            topPeriSideAddBuilder = new PipeConnectionBuilder(builderRightSideBus, SheetVM, false);
                            topPeriSideAddBuilder.Attribute = device.Name;
                            topPeriSideAddBuilder.MinRange = bbox.Right;
                            topPeriSideAddBuilder.MaxRange = bbox.Right + SheetArranger.Square;
                            builders.Add(topPeriSideAddBuilder);
                        }

                        foreach (ConnectorSet slaveOnTop in slavesBelow)
                        {
                            var slaveCon = slaveOnTop.ConnectorsVM.First();
                            // Only connectors horizontally within the non-output items' box get
                            // the top and right-side routing; others still join the bus.
                            if (slaveCon.AbsLeft >= bboxTop.Left && slaveCon.AbsLeft <= bboxTop.Right)
                            {
                                topPeriBuilder.AddSet(slaveOnTop, slaveCon.ModelAsConnector);
                                topPeriSideAddBuilder.AddSet(slaveOnTop);
                            }
                            builder.AddSet(slaveOnTop);
                        }
                    }

                    var slavesAbove = slavesTop.Except(slavesBelow);
                    if (slavesAbove.Any())
                    {
                        // BotPeripheral is also found by name alone; the range set here, above the
                        // device, applies only when no builder of that name exists yet, since
                        // OnCreateBuilders makes one below the device.
                        var botPeriBuilder = builders.OfType<MassConnectionBuilder>().FirstOrDefault(obj => obj.Name == builderBotPeripheral);
                        if (botPeriBuilder == null)
                        {
                            botPeriBuilder = new MassConnectionBuilder(builderBotPeripheral, SheetVM);
                            botPeriBuilder.MinRange = device.BoundingBoxExpanded.Top - 3 * SheetArranger.Square;
                            botPeriBuilder.MaxRange = device.BoundingBoxExpanded.Top - SheetArranger.Square;
                            builders.Add(botPeriBuilder);
                        }

                        var botPeriSideAddBuilder = CreateLeftSidePipeBuilder(builders, device, bbox);
                        foreach (ConnectorSet slaveOnTop in slavesAbove)
                        {
                            builder.AddSet(slaveOnTop);
                            botPeriSideAddBuilder.AddSet(slaveOnTop);
                            botPeriBuilder.AddSet(slaveOnTop, slaveOnTop.PrimaryPoint);
                        }
                    }
                }

                // Sets led by an output peripheral are routed below this device's box and up its
                // left side.
                var slavesBot = slaves.Where(obj => obj.ElementsWithLog.First().IsOutputPeripheral);
                if (slavesBot.Any())
                {
                    var botPeriBuilder = builders.OfType<MassConnectionBuilder>().FirstOrDefault(obj => obj.Name == builderBotBusPeripheral && obj.Attribute == device.Name);
                    if (botPeriBuilder == null)
                    {
                        botPeriBuilder = new MassConnectionBuilder(builderBotBusPeripheral, SheetVM);
                        botPeriBuilder.Attribute = device.Name;
                        // The per-device band starts at the bottom of the device box and reaches
                        // one square below it.
                        botPeriBuilder.MinRange = bbox.Bottom;
                        botPeriBuilder.MaxRange = bbox.Bottom + SheetArranger.Square;
                        builders.Add(botPeriBuilder);
                    }

                    var botPeriSideAddBuilder = CreateLeftSidePipeBuilder(builders, device, bbox);
                    foreach (ConnectorSet slaveOnTop in slavesBot)
                    {
                        builder.AddSet(slaveOnTop);
                        botPeriSideAddBuilder.AddSet(slaveOnTop);
                        botPeriBuilder.AddSet(slaveOnTop, slaveOnTop.PrimaryPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the pipe builder that routes along the left of a device box, creating it if
        /// needed. DevSide is used when nothing connected sticks out further left than the device,
        /// and LeftSideBusPeripheral otherwise; either one is looked up per device name.
        /// </summary>
        protected PipeConnectionBuilder CreateLeftSidePipeBuilder(List<ConnectionBuilder> builders, VisualItemVM device, Rect bbox)
        {
            PipeConnectionBuilder builder = null;
            string builderName = "";
            // Because bbox always contains the device, this holds only when the two left edges are
            // equal, so a DevSide builder made in OnCreateBuilders from the device's own left edge
            // has the same range.
            if (device.BoundingBoxExpanded.Left <= bbox.Left)
            {
                builderName = builderDevSide;
                builder = builders.OfType<PipeConnectionBuilder>().FirstOrDefault(obj => obj.Name == builderDevSide && obj.Attribute == device.Name);
            }
            else
            {
                builderName = builderLeftSideBusPeripheral;
                builder = builders.OfType<PipeConnectionBuilder>().FirstOrDefault(obj => obj.Name == builderLeftSideBusPeripheral && obj.Attribute == device.Name);
            }
            if (builder == null)
            {
                builder = new PipeConnectionBuilder(builderName, SheetVM, false);
                builder.Attribute = device.Name;
                builder.IsReverseOrder = true;
                // With bbox.Left = 10 and a square of 1, the pipe runs between 9 and 9.8.
                builder.MinRange = bbox.Left - SheetArranger.Square;
                builder.MaxRange = bbox.Left - 0.2 * SheetArranger.Square;
                builders.Add(builder);
            }

            return builder;
        }

        /// <summary>
        /// Creates all builders for the sheet. In auto arrange with dirty devices, peripheral pairs
        /// are spread over top and bottom mass builders plus a per-device side pipe. Bus builders
        /// follow, then the SD bus bridge in auto arrange, then one builder for monitored sets, and
        /// the base adds its own builders last.
        /// </summary>
        protected override void OnCreateBuilders(List<ConnectorSet> conSets, List<ConnectionBuilder> builders)
        {
            var allItems = _boxElements.Select(obj => obj.Element).OfType<VisualItemVM>();
            // Only dirty elements decide whether the peripheral builders are created, but the
            // builders then receive every Peripheral set.
            var items = _boxElements.Where(obj => obj.IsDirty).Select(obj => obj.Element).OfType<VisualItemVM>();

            if (IsAutoArrange)
            {
                var devs = items.Where(obj => obj.IsDevice);
                if (devs.Any())
                {
                    var bbox = devs.First().BoundingBoxExpanded;
                    devs.ToList().ForEach(obj => bbox.Union(obj.BoundingBoxExpanded));

                    // add universal peripheral buider
                    var multiBuilder = new MassConnectionBuilder(builderTopPeripheral, SheetVM);
                    // The top band runs from three squares to one square above the combined device
                    // box, and the bottom band mirrors it below.
                    multiBuilder.MinRange = bbox.Top - 3 * SheetArranger.Square;
                    multiBuilder.MaxRange = bbox.Top - SheetArranger.Square;
                    builders.Add(multiBuilder);

                    var multiBuilderBot = new MassConnectionBuilder(builderBotPeripheral, SheetVM);
                    multiBuilderBot.MinRange = bbox.Bottom + SheetArranger.Square;
                    multiBuilderBot.MaxRange = bbox.Bottom + 3 * SheetArranger.Square;
                    builders.Add(multiBuilderBot);

                    // distinguish connections from devices
                    foreach (ConnectorSet conSet in conSets.Where(obj => obj.Name == "Peripheral"))
                    {
                        VisualConnectorVM masterConVM = conSet.ConnectorsVM.FirstOrDefault();
                        // The set's first connector is the peripheral side, as ordered in
                        // OnGatherConnectorSets; non-output peripherals always go to the top band.
                        if (!masterConVM.ParentVisualElementVMWithLogElement.IsOutputPeripheral)
                        {
                            multiBuilder.AddSet(conSet);
                        }
                        else
                        {
                            VisualConnectorVM slaveConVM = conSet.ConnectorsVM.ElementAt(1);
                            var devItem = slaveConVM.ParentVisualItemVM;
                            // An output peripheral whose device connector lies more than one
                            // square above the box bottom is routed over the top, down the
                            // device's left side and into the bottom band. With a bottom of 20 and
                            // a square of 1, a connector at 18 takes this path and one at 19.5
                            // goes only to the bottom band.
                            if (slaveConVM.AbsTop < bbox.Bottom - SheetArranger.Square)
                            {
                                // The top builder is anchored on the device connector, and the
                                // bottom builder on the peripheral connector.
                                multiBuilder.AddSet(conSet, slaveConVM.ModelAsConnector);

                                var topPeriSideAddBuilder = builders.OfType<PipeConnectionBuilder>().FirstOrDefault(obj => obj.Name == builderDevSide && obj.Attribute == devItem.Name);
                                if (topPeriSideAddBuilder == null)
                                {
                                    topPeriSideAddBuilder = new PipeConnectionBuilder(builderDevSide, SheetVM, false);
                                    topPeriSideAddBuilder.Attribute = devItem.Name;
                                    topPeriSideAddBuilder.IsReverseOrder = true;
                                    topPeriSideAddBuilder.MinRange = devItem.BoundingBoxExpanded.Left - SheetArranger.Square;
                                    topPeriSideAddBuilder.MaxRange = devItem.BoundingBoxExpanded.Left - 0.2 * SheetArranger.Square;
                                    builders.Add(topPeriSideAddBuilder);
                                }
                                topPeriSideAddBuilder.AddSet(conSet);

                                multiBuilderBot.AddSet(conSet, masterConVM.ModelAsConnector);
                            }
                            else
                            {
                                multiBuilderBot.AddSet(conSet);
                            }
                        }
                    }
                }
            }

            // design order
            BuildBusBuilders(busType24V, conSets, builders);
            BuildBusBuilders(busType20V, conSets, builders);
            BuildBusBuilders(busType12V, conSets, builders);
            BuildBusBuilders(busType10V, conSets, builders);
            BuildBusBuilders(busType8V, conSets, builders);
            BuildBusBuilders(busType5V, conSets, builders);
            BuildBusBuilders(busTypeGND, conSets, builders);
            BuildBusBuilders(busTypeP1, conSets, builders);
            BuildBusBuilders(busTypeP2, conSets, builders);

            // SD bus
            if (IsAutoArrange)
            {
                if (conSets.Any(obj => obj.Name == sdbusType || obj.Name == sdbusDevType))
                {
                    // Devices are taken from the SD bus groups' primary connections, and their
                    // connected items on this sheet widen the box used for the bridge range.
                    var sdDevices = allItems.Where(obj => obj.IsSDBusGroup).Select(obj => obj.PrimaryConnectedDevice).Where(obj => obj != null).ToList();
                    var peripherals = new List<VisualItemVM>();
                    sdDevices.ForEach(obj => peripherals.AddRange(obj.ConnectedItems.Where(obj2 => obj2.ParentSheetVM == SheetVM)));
                    // With no SD bus device, the box stays an empty Rect at the origin.
                    var bbox = sdDevices.Count == 0 ? new Rect() : sdDevices.First().BoundingBoxExpanded;
                    sdDevices.ForEach(obj => bbox.Union(obj.BoundingBoxExpanded));
                    peripherals.ForEach(obj => bbox.Union(obj.BoundingBoxExpanded));

                    var conSetsBus = conSets.Where(obj => obj.Name == sdbusType).ToList();
                    var busDevSet = conSets.FirstOrDefault(obj => obj.Name == sdbusDevType);

                    // The bridge runs within one square above the top of that box and gets every
                    // SDBus set.
                    var sdBuilder = new BridgeConnectionBuilder(sdbusType, SheetVM);
                    sdBuilder.AddConAttrib(new NonDeletableAttribute());
                    sdBuilder.MinRange = bbox.Top - SheetArranger.Square;
                    sdBuilder.MaxRange = bbox.Top;
                    builders.Add(sdBuilder);

                    conSetsBus.ToList().ForEach(obj => sdBuilder.AddSet(obj));

                    if (busDevSet != null)
                    {
                        // The SDBusDev set is anchored on its second connector, the top group's
                        // input.
                        sdBuilder.AddSet(busDevSet, busDevSet.ConnectorsVM.ElementAt(1).ModelAsConnector);
                        var devItem = busDevSet.Devices.First();

                        // The set joins the TopPeripheral builder only if it already exists, which
                        // is only the case when a device was dirty in auto arrange or a bus step
                        // created it.
                        var topPeripheralBuilder = builders.OfType<MassConnectionBuilder>().FirstOrDefault(obj => obj.Name == builderTopPeripheral);
                        if (topPeripheralBuilder != null)
                        {
                            topPeripheralBuilder.AddSet(busDevSet);
                        }

                        // add side connection to below SD bus pipe bendding point
                        var bboxTop = peripherals.First(obj => !obj.IsOutputPeripheral).BoundingBoxExpanded;
                        peripherals.Where(obj => !obj.IsOutputPeripheral).ToList().ForEach(obj => bboxTop.Union(obj.BoundingBoxExpanded));
                        // Any pipe builder with this device name and a maximum range exactly at
                        // that left edge is reused, whatever its name.
                        var topPeriSideBuilder = builders.OfType<PipeConnectionBuilder>().FirstOrDefault(obj => obj.Attribute == devItem.Name && obj.MaxRange == bboxTop.Left);
                        if (topPeriSideBuilder == null)
                        {
                            topPeriSideBuilder = new PipeConnectionBuilder(builderLeftSideTopPeripheral, SheetVM, false);
                            topPeriSideBuilder.Attribute = devItem.Name;
                            topPeriSideBuilder.AddConAttrib(new NonDeletableAttribute());
                            topPeriSideBuilder.IsReverseOrder = true;
                            topPeriSideBuilder.MinRange = bboxTop.Left - SheetArranger.Square;
                            topPeriSideBuilder.MaxRange = bboxTop.Left;
                            builders.Add(topPeriSideBuilder);
                        }
                        topPeriSideBuilder.AddSet(busDevSet);
                    }
                }
            }

            // general
            var multiBuilderMoni = new MultiConnectionBuilder(monitoredType, SheetVM);
            conSets.Where(obj => obj.Name == monitoredType).ToList().ForEach(obj => multiBuilderMoni.AddSet(obj));
            builders.Add(multiBuilderMoni);

            base.OnCreateBuilders(conSets, builders);

        }

        /// <summary>
        /// Takes the base order, then puts SD-bus device builders that have sets at the front and
        /// multi builders that have sets at the end; builders of these types with no sets are not
        /// added by this step.
        /// </summary>
        protected override List<ConnectionBuilder> OnSortBuilders(List<ConnectionBuilder> builders)
        {
            List<ConnectionBuilder> sortedBuilders = base.OnSortBuilders(builders);

            // prioritize special connections
            sortedBuilders.InsertRange(0, builders.OfType<SDBusDevConnectionBuilder>().Where(obj => obj.Sets.Any()));

            sortedBuilders.AddRange(builders.OfType<MultiConnectionBuilder>().Where(obj => obj.Sets.Any()));

            return sortedBuilders;
        }
 

        #endregion
    }
}
