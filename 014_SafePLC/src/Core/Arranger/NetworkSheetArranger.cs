/*
 * Lays out the items of a network sheet in stacked panels and works out which item connectors are
 * joined, and by what kind of connection. Each override fills or reads the list of ConnectorSet
 * objects passed to it and finds sets by their Name. The data it uses comes from _boxElements for
 * this sheet and from _prevSheetItems and _nextSheetItems for the neighbouring sheets. It covers
 * several kinds of link: SD bus chains, per-network fieldbus sets, complex bus or ring networks,
 * and the decentral slave bus. Later steps order each item's connectors and create one builder per
 * connection kind, and every override ends by calling its base method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document;
using System.Windows;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Arranger
{
    class NetworkSheetArranger : NetworkBaseSheetArranger
    {
        public NetworkSheetArranger(SheetVM sheet) : base(sheet) { }

        /// <summary>
        /// The root box is set non-horizontal and gets three stack panels in order. The first holds
        /// the SD bus group items, the second holds the master followed by the slaves, and the
        /// third holds the complex items. Only the first master found is placed.
        /// </summary>
        protected override void OnBuildArranger(RootBoxElement rootBoxElement, bool isAutoArrange)
        {
            ItemBoxElement masterBox = _boxElements.FirstOrDefault(obj => obj.Element.IsMaster);
            List<ItemBoxElement> slaveBox = _boxElements.Where(obj => obj.Element.IsSlave).ToList();
            List<ItemBoxElement> complexBox = _boxElements.Where(obj => obj.Element.IsComplex).ToList();
            StackPanelBoxElement panelLeft, panelMiddle;

            rootBoxElement.IsHorizontal = false;
            panelLeft = new StackPanelBoxElement(true);
            panelLeft.AlignH = BoxHAlignment.eLeft;
            rootBoxElement.AddChild(panelLeft);

            // Every breaker except the last gets zero margins, and the last keeps the margin it
            // already had. An empty list skips the loop, so Last() is never called on it.
            List<ItemBoxElement> circuitBreakers = _boxElements.Where(obj => obj.Element.IsSDBusGroup).ToList();
            foreach (ItemBoxElement iter in circuitBreakers)
            {
                if (iter != circuitBreakers.Last())
                { iter.SetMargin(0, 0, 0, 0); }
                panelLeft.AddChild(iter);
            }

            panelMiddle = new StackPanelBoxElement(true);
            panelMiddle.AlignH = BoxHAlignment.eLeft;
            rootBoxElement.AddChild(panelMiddle);

            if (masterBox != null)
            {
                // The master differs from the slaves only in the third margin argument, 1 against
                // 0.
                masterBox.SetMargin(0, 3, 1, 3);
                panelMiddle.AddChild(masterBox);
            }
            foreach (var iter in slaveBox)
            {
                iter.SetMargin(0, 3, 0, 3);
                panelMiddle.AddChild(iter);
            }

            // Reassigning the variable leaves the earlier panel in the root, because it was
            // already added.
            panelMiddle = new StackPanelBoxElement(true);
            panelMiddle.AlignH = BoxHAlignment.eLeft;
            rootBoxElement.AddChild(panelMiddle);

            // The spacer is as wide as the master's bounding box and one Square high, so the third
            // panel starts with a gap the size of the master. Example: a master 4 Squares wide
            // gives a 4×1 Square spacer in front of the first complex item.
            if (masterBox != null && complexBox.Count != 0)
            {
                panelMiddle.AddChild(new EmptyBoxElement(new Size(masterBox.Element.BoundingBox.Width, Square)));
            }
            foreach (var iter in complexBox)
            {
                // Every complex item except the last gets the margin 0,0,1,0, and the last keeps
                // its own.
                if (iter != complexBox.Last())
                { iter.SetMargin(0, 0, 1, 0); }
                panelMiddle.AddChild(iter);
            }
        }

        /// <summary>
        /// Builds connector sets for each connection kind in turn: the SD bus chain, fieldbus
        /// stubs, the complex bus or ring, and the decentral slave bus. The base sets are added
        /// last.
        /// </summary>
        protected override void OnGatherConnectorSets(List<ConnectorSet> conSets)
        {
            // Only elements that are VisualItemVM are kept. This query is deferred and runs again
            // on every later use.
            IEnumerable<VisualItemVM> items = _boxElements.Select(obj => obj.Element).OfType<VisualItemVM>();
            VisualItemVM master = items.FirstOrDefault(obj => obj.IsMaster);
            List<VisualItemVM> breakers = items.Where(obj => obj.IsSDBusGroup).ToList();

            // The breakers form a chain. The master's top connects to the first breaker's bottom
            // as sdbusDevType, and each pair of neighbours connects bottom to bottom as sdbusType.
            // Example: master M with breakers A, B and C gives M–A, A–B and B–C. The chain then
            // continues to the next sheet's first SD bus group and comes in from the previous
            // sheet's last one.
            if (breakers.Count != 0)
            {
                if (master != null)
                { BuildBridgeBetween(master, Orientation.Top, breakers.First(), Orientation.Bottom, sdbusType, sdbusDevType, conSets); }

                for (int i = 0; i < breakers.Count - 1; i++)
                { BuildBridgeBetween(breakers[i], Orientation.Bottom, breakers[i + 1], Orientation.Bottom, sdbusType, sdbusType, conSets); }

                if (_nextSheetItems.Any(obj => obj.IsSDBusGroup))
                { BuildBridgeBetween(breakers.Last(), Orientation.Bottom, _nextSheetItems.First(obj => obj.IsSDBusGroup), Orientation.Bottom, sdbusType, sdbusType, conSets); }

                if (_prevSheetItems.Any(obj => obj.IsSDBusGroup))
                { BuildBridgeBetween(_prevSheetItems.Last(obj => obj.IsSDBusGroup), Orientation.Bottom, breakers.First(), Orientation.Bottom, sdbusType, sdbusType, conSets); }
                else if (master == null)
                {
                    if (_prevSheetItems.Any(obj => obj.IsMaster))
                    {
                        var iterMaster = _prevSheetItems.First(obj => obj.IsMaster);
                        BuildBridgeBetween(iterMaster, Orientation.Top, breakers.First(), Orientation.Bottom, sdbusType, sdbusDevType, conSets);
                    }
                }
            }
            else if (master != null)
            {
                if (_nextSheetItems.Any(obj => obj.IsSDBusGroup))
                { BuildBridgeBetween(master, Orientation.Top, _nextSheetItems.First(obj => obj.IsSDBusGroup), Orientation.Bottom, sdbusType, sdbusDevType, conSets); }
            }

            // Only the master's first network child of kind fieldBusType is used. Each set created
            // here holds one connector and carries the network name as Attribute. OnUpdateHelpers
            // and OnCreateBuilders later group these sets by that Attribute.
            if (master != null)
            {
                // This cast throws InvalidCastException if the master's logical element is not a
                // LogicalDeviceVM.
                LogicalDeviceVM logMasterVM = (LogicalDeviceVM)master.LogicalElementVM;
                NetworkVM net = logMasterVM.NetworkChildren.FirstOrDefault(obj => obj.NetworkKind == fieldBusType);

                if (net != null)
                {
                    if (master.IsExistChildrenArray(true, fieldBusType, Orientation.Bottom))
                    {
                        VisualConnectorVM con = GetItemConnector(master, true, fieldBusType, Orientation.Bottom);
                        NetworkBusConnectorSet conSet = new NetworkBusConnectorSet(net.Id, fieldBusType);
                        conSet.Attribute = net.Name;
                        conSet.Usage = (string) net["IDP_Usage"];
                        conSet.AddConnector(con);
                        conSets.Add(conSet);
                    }

                    // A device item gets a stub only if its logical element is a direct child of
                    // the master in ChildrenVM and it has a bottom fieldbus connector.
                    foreach (var iterSlave in items.Where(obj => obj.IsDevice && logMasterVM.ChildrenVM.Contains(obj.LogicalElementVM) && obj.IsExistChildrenArray(true, fieldBusType, Orientation.Bottom)))
                    {
                        VisualConnectorVM con = GetItemConnector(iterSlave, true, fieldBusType, Orientation.Bottom);
                        NetworkBusConnectorSet conSet = new NetworkBusConnectorSet(net.Id, fieldBusType);
                        conSet.Attribute = net.Name;
                        conSet.Usage = (string)net["IDP_Usage"];
                        conSet.AddConnector(con);
                        conSets.Add(conSet);
                    }
                }
            }

            List<VisualItemVM> complexBoxes = items.Where(obj => obj.IsComplex).ToList();
            if (complexBoxes.Count != 0)
            {
                // The network is taken from the parent device of the first complex item, and only
                // its first child of kind "Complex" is used.
                NetworkVM net = complexBoxes.First().LogicalElementVM.ParentDeviceVM.NetworkChildren.FirstOrDefault(obj => obj.NetworkKind == "Complex");
                if (net != null)
                {
                    if (net.LibraryId == "ID_Network_Bus")
                    {
                        // temp is the number of complex items that must be passed before they get
                        // sets. With a master, the master's bottom connector gets its own set and
                        // any complex item is enough. Without a master, at least two complex items
                        // are needed. Example: one complex item and no master adds nothing, while
                        // one complex item with a master adds two sets.
                        int temp = 1;
                        VisualConnectorVM con = null;

                        if (master != null)
                        {
                            var iterSet = new NetworkBusConnectorSet(net.Id, networBusType);
                            con = GetItemConnector(master, false, null, Orientation.Bottom);
                            iterSet.AddConnector(con);
                            conSets.Add(iterSet);
                            temp = 0;
                        }

                        if (complexBoxes.Count > temp)
                        {
                            foreach (var iter in complexBoxes)
                            {
                                var iterSet = new NetworkBusConnectorSet(net.Id, networBusType);
                                con = GetItemConnector(iter, true, null, Orientation.Top);
                                iterSet.AddConnector(con);
                                conSets.Add(iterSet);
                            }
                        }
                    }
                    else if (net.LibraryId == "ID_Network_Ring")
                    {
                        // Neighbouring complex items are bridged top to top, so n items give n−1
                        // networkRingType sets.
                        for (int i = 0; i < (complexBoxes.Count - 1); i++)
                        { BuildBridgeBetween(complexBoxes[i], Orientation.Top, complexBoxes[i + 1], Orientation.Top, null, networkRingType, conSets, net.Id); }

                        // If the next sheet has complex items, the ring carries on there. When the
                        // master is on this sheet, the closing networkRingTypeFinal segment runs
                        // from the next sheet's last complex item to the master. Otherwise this
                        // sheet's last complex item closes the ring to its parent device's visual
                        // element for the sheet's scheme type.
                        if (_nextSheetItems.Any(obj => obj.IsComplex))
                        {
                            BuildBridgeBetween(complexBoxes.Last(), Orientation.Top, _nextSheetItems.First(obj => obj.IsComplex), Orientation.Top, null, networkRingType, conSets, net.Id);

                            if (master != null)
                            { BuildBridgeBetween(_nextSheetItems.Last(obj => obj.IsComplex), Orientation.Top, master, Orientation.Bottom, null, networkRingTypeFinal, conSets, net.Id); }
                        }
                        else
                        {
                            VisualItemVM master2 = (VisualItemVM)complexBoxes.Last().LogicalElementVM.ParentDeviceVM.GetVisualElementForSchemeType(SheetVM.SchemeType);
                            BuildBridgeBetween(complexBoxes.Last(), Orientation.Top, master2, Orientation.Bottom, null, networkRingTypeFinal, conSets, net.Id);
                        }

                        // The start of the ring mirrors the end. It comes in from the previous
                        // sheet's last complex item, or from the parent device's visual element
                        // when there is none. These start bridges are plain networkRingType, not
                        // the final type.
                        if (_prevSheetItems.Any(obj => obj.IsComplex))
                        {
                            BuildBridgeBetween(_prevSheetItems.Last(obj => obj.IsComplex), Orientation.Top, complexBoxes.First(), Orientation.Top, null, networkRingType, conSets, net.Id);

                            if (master != null)
                            { BuildBridgeBetween(master, Orientation.Bottom, _prevSheetItems.First(obj => obj.IsComplex), Orientation.Top, null, networkRingType, conSets, net.Id); }
                        }
                        else
                        {
                            VisualItemVM master1 = (VisualItemVM)complexBoxes.First().LogicalElementVM.ParentDeviceVM.GetVisualElementForSchemeType(SheetVM.SchemeType);
                            BuildBridgeBetween(master1, Orientation.Bottom, complexBoxes.First(), Orientation.Top, null, networkRingType, conSets, net.Id);
                        }
                    }
                }
            }

            // The list holds the previous sheet's decentral slaves first, then this sheet's, then
            // the next sheet's. So the first slave, which sets the bus master and the bus height,
            // may come from the previous sheet. The bus runs half a Square below the bottom of
            // that slave's expanded box.
            List<VisualItemVM> decentralSlaves = items.Where(obj => obj.IsDecentralSlave).ToList();
            decentralSlaves.InsertRange(0, _prevSheetItems.Where(obj => obj.IsDecentralSlave));
            decentralSlaves.AddRange(_nextSheetItems.Where(obj => obj.IsDecentralSlave));
            if (decentralSlaves.Count != 0)
            {
                VisualItemVM tempMaster = (VisualItemVM)decentralSlaves.First().LogicalElementVM.ParentDeviceVM.GetVisualElementForSchemeType(SheetVM.SchemeType);
                double distance = decentralSlaves.First().BoundingBoxExpanded.Bottom + 0.5 * Square;
                conSets.AddRange(BuildBusBetween("SDDC", decSlaveBusType, distance, tempMaster, Orientation.Bottom, decentralSlaves, Orientation.Bottom, conSets));
            }

            base.OnGatherConnectorSets(conSets);
        }

        /// <summary>
        /// Adds helper connectors. There is one fieldbus helper group per network name in use, plus
        /// a loose end wherever an SD bus chain stops on this sheet.
        /// </summary>
        protected override void OnUpdateHelpers(List<ConnectorSet> conSets)
        {
            // Example: the non-helper fieldbus sets have Attributes "B", "A" and "B". These become
            // the sorted list ["A","B"]. The first set for each name is picked, "A" gets order 0
            // and "B" gets order 1, and both start one Square from the left and two Squares above
            // the sheet's bottom edge. The helpers list is shared by all calls.
            List<string> usedFieldbuses = conSets.Where(obj => obj.Name == fieldBusType && !obj.IsHelper).Select(obj => obj.Attribute).Distinct().ToList();
            usedFieldbuses.Sort();
            // If the first set with a given name is not a NetworkBusConnectorSet, OfType drops it
            // and that name gets no helpers.
            List<NetworkBusConnectorSet> fieldBusSets = usedFieldbuses.Select(obj => conSets.First(obj2 => obj2.Name == fieldBusType && obj2.Attribute == obj)).OfType<NetworkBusConnectorSet>().ToList();
            int order = 0;
            Point pntStart = new Point(Square, SheetSize.Height - 2.0 * Square);
            List<VisualItemVM> helpers = new List<VisualItemVM>();
            fieldBusSets.ForEach(obj => conSets.AddRange(BuildFieldbusHelpers(obj, order++, pntStart, helpers)));

            if (conSets.Any(obj => obj.Name == sdbusType || obj.Name == sdbusDevType))
            {
                // The masters are the distinct master ancestors of this sheet's SD bus group
                // items.
                List<LogicalDeviceVM> masters = _boxElements.Where(obj => obj.Element.IsSDBusGroup).Select(obj => obj.Element.LogicalElementVM.GetFirstAncestorAs<LogicalDeviceVM>(false, obj2 => obj2.DevType == LogicalDeviceTypeM.Master)).Distinct().ToList();
                foreach (LogicalDeviceVM logMaster in masters)
                {
                    // LastOrDefault always finds an item here, because every logMaster was taken
                    // from these same items. It picks the last group of that master on this sheet.
                    VisualItemVM master = (VisualItemVM) _boxElements.Where(obj => obj.Element.IsSDBusGroup).LastOrDefault(obj => obj.Element.LogicalElementVM.GetFirstAncestorAs<LogicalDeviceVM>(false, obj2 => obj2.DevType == LogicalDeviceTypeM.Master) == logMaster).Element;
                    // A loose end is added only when the next sheet has no group of the same
                    // master. The end connector sits one Square below the group's bottom SD bus
                    // connector, because WPF's Y axis points down. It is paired with that
                    // connector in an "SDBusFly" set.
                    if (!_nextSheetItems.Any(obj => obj.IsSDBusGroup && obj.LogicalElementVM.GetFirstAncestorAs<LogicalDeviceVM>(false, obj2 => obj2.DevType == LogicalDeviceTypeM.Master) == logMaster))
                    {
                        VisualConnectorVM conSDBus = GetItemConnector(master, false, sdbusType, Orientation.Bottom);
                        Point conPnt = conSDBus.AbsolutePos;
                        conPnt.Y += Square;
                        VisualConnectorVM conSDBus2 = BuildEndConnector(sdbusType, "", conPnt, Orientation.Top, true);
                        ConnectorSet conSet = new ConnectorSet("SDBusFly");
                        conSet.AddConnector(conSDBus);
                        conSet.AddConnector(conSDBus2);
                        conSets.Add(conSet);
                    }
                }
            }
            base.OnUpdateHelpers(conSets);
        }

        /// <summary>
        /// First drops every connector on a non-helper item that is in no set. It then fixes the
        /// order of the connectors on the master, SD bus groups and ring members before the
        /// builders are created.
        /// </summary>
        protected override void OnPreCreateBuilders(List<ConnectorSet> conSets)
        {
            foreach(var iter in _boxElements.Where(obj => !obj.IsHelper).Select(obj => obj.Element))
            { iter.DeleteUnusedConnectors(obj => { return !conSets.Any(obj2 => obj2.ConnectorsVM.Contains(obj)); }); }

            VisualItemVM master = _boxElements.Where(obj => obj.Element.IsMaster).Select(obj => (VisualItemVM)obj.Element).FirstOrDefault();
            if (master != null)
            {
                List<VisualConnectorVM> masterCons = master.GetAllConnectors().ToList();
                List<VisualConnectorVM> sortedCons = new List<VisualConnectorVM>();

                // The master's connectors are ordered as: fieldbus, then the complex network
                // connectors, then the decentral slave bus. A kind with no set is skipped.
                ConnectorSet conSet = conSets.FirstOrDefault(obj => obj.Name == fieldBusType && obj.Elements.Contains(master));
                if (conSet != null)
                {
                    VisualConnectorVM con = masterCons.FirstOrDefault(obj => conSet.ConnectorsVM.Contains(obj));
                    sortedCons.Add(con);
                }

                List<ConnectorSet> conSetComplex = conSets.Where(obj => obj.ElementsWithLog.Contains(master)).Where(obj => obj.Name == networBusType || obj.Name == networkRingType || obj.Name == networkRingTypeFinal).ToList();
                // One complex set adds its connector alone. Two sets put the non-final ring
                // segment before the closing one. Any other count adds no complex connector.
                if (conSetComplex.Count == 1)
                { 
                    VisualConnectorVM con = masterCons.First(obj => conSetComplex.First().ConnectorsVM.Contains(obj));
                    sortedCons.Add(con);
                }
                else if (conSetComplex.Count == 2)
                {
                    conSet = conSetComplex.FirstOrDefault(obj => obj.Name != networkRingTypeFinal);
                    VisualConnectorVM con = masterCons.First(obj => conSet.ConnectorsVM.Contains(obj));
                    sortedCons.Add(con);
                    conSet = conSetComplex.FirstOrDefault(obj => obj.Name == networkRingTypeFinal);
                    con = masterCons.First(obj => conSet.ConnectorsVM.Contains(obj));
                    sortedCons.Add(con);
                }
                

                conSet = conSets.FirstOrDefault(obj => obj.Name == decSlaveBusType && obj.ElementsWithLog.Contains(master));
                if (conSet != null)
                {
                    VisualConnectorVM con = masterCons.First(obj => conSet.ConnectorsVM.Contains(obj));
                    sortedCons.Add(con);
                }
                DoSortConnectors(master, sortedCons);
            }

            if (conSets.Any(obj => obj.Name == sdbusType))
            {
                var items = _boxElements.Where(obj => obj.Element.IsSDBusGroup).Select(obj => (VisualItemVM)obj.Element).ToList();
                // Each SD bus group item gets its connectors ordered by the horizontal position of
                // what they join.
                items.ForEach(obj => SortItemConnectors(obj, conSets));

            }

            if (conSets.Any(obj => obj.Name == networkRingType))
            {
                List<VisualItemVM> complexBoxes = _boxElements.Where(obj => obj.Element.IsComplex).Select(obj => (VisualItemVM)obj.Element).ToList();
                ConnectorSet conSetRingFinal = conSets.FirstOrDefault(obj => obj.Name == networkRingTypeFinal);
                // ringEnd is the last complex item on this sheet that holds a connector of the
                // closing segment. If a closing set exists but no such item is here, all complex
                // items are sorted the ordinary way. If there is no closing set at all, nothing in
                // this block is sorted.
                VisualItemVM ringEnd = conSetRingFinal == null ? null : complexBoxes.LastOrDefault(obj => obj.GetAllConnectors().Any(iterCon => conSetRingFinal.ConnectorsVM.Contains(iterCon)));
                if (ringEnd == null && conSetRingFinal != null)
                { complexBoxes.ForEach(obj => SortItemConnectors(obj, conSets)); }
                else if (ringEnd != null)
                {
                    // With a closing ring segment present, the ring member on this sheet that
                    // holds the connector back to the master has its other connector put first
                    // and the closing one second.
                    complexBoxes.Remove(ringEnd);
                    complexBoxes.ForEach(obj => SortItemConnectors(obj, conSets));

                    List<VisualConnectorVM> cons = ringEnd.GetAllConnectors().ToList();
                    VisualConnectorVM conMaster = cons.First(obj => conSetRingFinal.ConnectorsVM.Contains(obj));
                    List<VisualConnectorVM> conOrder = new List<VisualConnectorVM>();
                    conOrder.Add(cons.First(obj => obj != conMaster));
                    conOrder.Add(conMaster);
                    DoSortConnectors(ringEnd, conOrder);
                }
            }
            base.OnPreCreateBuilders(conSets);
        }

        /// <summary>
        /// Orders an item's connectors left to right by where the connector at the other end of
        /// each one sits. It maps each partner, which is the first other connector in the first set
        /// holding this connector, back to this connector. It then sorts the partners by AbsLeft.
        /// Example: c1's partner at AbsLeft 50 and c2's at 10 give the order c2, c1.
        /// </summary>
        protected void SortItemConnectors(VisualItemVM item, List<ConnectorSet> conSets)
        {
            var cons = item.GetAllConnectors();
            // An item with at most one connector has nothing to order.
            if (cons.Count() <= 1)
            { return; }

            Dictionary<VisualConnectorVM, VisualConnectorVM> set = new Dictionary<VisualConnectorVM, VisualConnectorVM>();
            foreach(var iterCon in cons)
            {
                ConnectorSet iterSet = conSets.FirstOrDefault(obj => obj.ConnectorsVM.Contains(iterCon));
                if (iterSet != null)
                {
                    VisualConnectorVM iterOther = iterSet.ConnectorsVM.FirstOrDefault(obj => obj != iterCon);
                    if (iterOther != null)
                    { set[iterOther] = iterCon; }
                }
            }

            // At most one paired connector leaves the order as it is. Connectors without a partner
            // are not put in the sorted list.
            if (set.Count <= 1)
            { return; }

            List<VisualConnectorVM> keys = set.Keys.ToList();
            keys.Sort((obj1, obj2) => { return obj1.AbsLeft.CompareTo(obj2.AbsLeft); });
            List<VisualConnectorVM> sortedCon = new List<VisualConnectorVM>();
            foreach (var iterKey in keys)
            { sortedCon.Add(set[iterKey]); }

            DoSortConnectors(item, sortedCon);
        }

        /// <summary>
        /// Turns the connector sets into builders. The builders are the complex bus or ring, then
        /// the generic buses, then one per fieldbus network name, and the base builders last.
        /// </summary>
        protected override void OnCreateBuilders(List<ConnectorSet> conSets, List<ConnectionBuilder> builders)
        {
            IEnumerable<VisualItemVM> items = _boxElements.Select(obj => obj.Element).OfType<VisualItemVM>();

            // A T-bus builder is made only with more than one networBusType set. It is dashed and
            // runs 1.5 Squares above the top of the first complex item's expanded box.
            if (conSets.Count(obj => obj.Name == networBusType) > 1)
            {
                double distance = items.First(obj => obj.IsComplex).BoundingBoxExpanded.Top - 1.5 * Square;
                TBusConnectionBuilder busBuilder = new TBusConnectionBuilder(networBusType, distance, true, SheetVM);
                busBuilder.Style = ConnectionStyle.eDashed;
                conSets.Where(obj => obj.Name == networBusType).ToList().ForEach(obj => busBuilder.AddSet(obj));
                builders.Add(busBuilder);
            }
            else if (conSets.Any(obj => obj.Name == networkRingType))
            {
                VisualItemVM item = items.First(obj => obj.IsComplex);
                // The closing ring segment runs 0.2 Square higher than the other segments.
                // Example: a top of 100 with a Square of 10 gives 86 for the ring and 84 for the
                // closing segment. Both builders take the network id from the first ring set
                // found.
                double distance = item.BoundingBoxExpanded.Top - 1.4 * Square;
                double distance2 = item.BoundingBoxExpanded.Top - 1.6 * Square;
                NetworkBusConnectorSet netSet = conSets.OfType<NetworkBusConnectorSet>().FirstOrDefault(obj => obj.Name == networkRingType || obj.Name == networkRingTypeFinal);
                BridgeConnectionBuilder bridgeBuilder = new BridgeConnectionBuilder(networkRingType, SheetVM);
                bridgeBuilder.AddConAttrib(new NetworkIdAttrib(netSet.NetID));
                bridgeBuilder.Style = ConnectionStyle.eDashed;
                bridgeBuilder.MinRange = bridgeBuilder.MaxRange = distance;
                conSets.Where(obj => obj.Name == networkRingType).ToList().ForEach(obj => bridgeBuilder.AddSet(obj));
                builders.Add(bridgeBuilder);

                var iterSet = conSets.FirstOrDefault(obj => obj.Name == networkRingTypeFinal);
                if (iterSet != null)
                {
                    bridgeBuilder = new BridgeConnectionBuilder(networkRingTypeFinal, SheetVM);
                    bridgeBuilder.AddConAttrib(new NetworkIdAttrib(netSet.NetID));
                    bridgeBuilder.Style = ConnectionStyle.eDashed;
                    bridgeBuilder.MinRange = bridgeBuilder.MaxRange = distance2;
                    bridgeBuilder.AddSet(iterSet);
                    builders.Add(bridgeBuilder);
                }
            }

            CreateBusBuilders(conSets, builders);
            // This uses the same sorted, distinct name selection as OnUpdateHelpers. So each
            // fieldbus network gets one BuildBusBuilders call, in the same order as its helpers.
            if (conSets.Any(obj => obj.Name == fieldBusType))
            {
                List<string> usedFieldbuses = conSets.Where(obj => obj.Name == fieldBusType && !obj.IsHelper).Select(obj => obj.Attribute).Distinct().ToList();
                usedFieldbuses.Sort();
                usedFieldbuses.Select(obj => conSets.First(obj2 => obj2.Name == fieldBusType && obj2.Attribute == obj)).OfType<NetworkBusConnectorSet>().ToList().ForEach(obj => BuildBusBuilders(obj, conSets, builders));
            }

            // The base builders are added after all of this sheet's builders.
            base.OnCreateBuilders(conSets, builders);
        }
    }
}
