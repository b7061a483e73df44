/*
 * Lays out a network sheet and collects and wires the connectors of each master's networks.
 * OnBuildArranger stacks rows for each master: SDBus group helpers, then the master with its
 * slaves, then its complexes. OnGatherConnectorSets then collects connector sets for the
 * master-to-master network, the master's fieldbus, the SDBus peripheral chain and decentral
 * slaves. OnUpdateHelpers adds sheet-edge end connectors and fieldbus helper sets.
 * OnCreateBuilders matches those sets by Name, NetID, Attribute and IsHelper and turns them into
 * connection builders. Each override calls the base class once its own work is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Arranger
{
    /// <summary>
    /// Sheet arranger for the global network view, built on the base network arranger's box
    /// elements, connector lookup and bus helpers.
    /// </summary>
    class GlobalNetworkSheetArranger : NetworkBaseSheetArranger
    {
        public GlobalNetworkSheetArranger(SheetVM sheet)
            : base(sheet)
        {

        }

        /// <summary>
        /// Name given to each connector set that links a master to its SDBus peripheral chain, or
        /// one peripheral to the next.
        /// </summary>
        protected const string sdbusGlobType = "SDBusGlob";
        /// <summary>
        /// Attribute value that marks a chain link standing in for peripherals hidden between the
        /// second and last one; OnCreateBuilders draws these links dashed.
        /// </summary>
        protected const string sdbusLongType = "SDBusLong";

        protected override void OnBuildArranger(RootBoxElement rootBoxElement, bool isAutoArrange)
        {
            // Every master gets its own block below the previous one, in the order the masters
            // appear in _boxElements.
            List<ItemBoxElement> masters = _boxElements.Where(obj => obj.Element.IsMaster).ToList();

            // A vertical root places each master's main stack and its complex row one under the
            // other.
            rootBoxElement.IsHorizontal = false;
            foreach (var masterBox in masters)
            {
                StackPanelBoxElement mainStackBox = new StackPanelBoxElement(false);
                mainStackBox.AlignH = BoxHAlignment.eLeft;
                rootBoxElement.AddChild(mainStackBox);

                StackPanelBoxElement hStackForHelpers = new StackPanelBoxElement(true);
                hStackForHelpers.AlignH = BoxHAlignment.eLeft;
                mainStackBox.AddChild(hStackForHelpers);
                // Helpers are the SDBus group boxes whose parent device is this master's logical
                // element.
                List<ItemBoxElement> helpers = _boxElements.Where(
                   (obj) => (obj.Element.IsSDBusGroup &&
                      obj.Element.LogicalElementVM.ParentDeviceVM == masterBox.Element.LogicalElementVM)).ToList();

                if(helpers.Count != 0)
                {
                    // The spacer is one Square wider than the master, so the helper row starts to
                    // the right of the master column.
                    hStackForHelpers.AddChild(new EmptyBoxElement(new Size(masterBox.Size.Width + Square, Square)));
                    // Every helper is registered as kickable with the main stack, hidden ones
                    // included.
                    helpers.ForEach(obj => mainStackBox.AddKickable(obj));
                    // At most three helpers are shown: the first, the second only when there are
                    // more than two, and the last. With 2 helpers, indexes 0 and 1 show. With 5
                    // helpers, indexes 0, 1 and 4 show, and the loop below hides 2 and 3.
                    helpers[0].Element.IsHidden = false;
                    helpers[0].SetMargin(0, 1, 1, 0);
                    hStackForHelpers.AddChild(helpers[0]);

                    // The second helper is added before the last one, so the row reads first,
                    // second, last.
                    if (helpers.Count > 2)
                    {
                        helpers[1].Element.IsHidden = false;
                        helpers[1].SetMargin(0, 1, 1, 0);
                        hStackForHelpers.AddChild(helpers[1]);

                    }

                    if (helpers.Count > 1)
                    {
                        helpers.Last().Element.IsHidden = false;
                        helpers.Last().SetMargin(0, 1, 1, 0);
                        hStackForHelpers.AddChild(helpers.Last());

                    }

                    // Hides only the middle entries. The loop runs from index 2 up to Count - 2,
                    // so it does nothing for three or fewer helpers.
                    for (int i = 2; i < helpers.Count - 1; i++)
                    {
                        helpers[i].Element.IsHidden = true;
                    }
                }

                StackPanelBoxElement hStackForMaster = new StackPanelBoxElement(true);
                hStackForMaster.AlignH = BoxHAlignment.eLeft;
                mainStackBox.AddChild(hStackForMaster);
                // The master and its slaves share one horizontal row under the helper row.
                masterBox.SetMargin(0, 1, 1, 1);
                hStackForMaster.AddChild(masterBox);
                mainStackBox.AddKickable(masterBox);

                // Slaves are the slave boxes whose parent device is this master. They are appended
                // to the right of the master in the same row.
                foreach (var slave in _boxElements.Where(
                    (obj) => (obj.Element.IsSlave &&
                       obj.Element.LogicalElementVM.ParentDeviceVM == masterBox.Element.LogicalElementVM)).ToList())
                {
                    slave.SetMargin(0, 1, 0, 1);
                    hStackForMaster.AddChild(slave);
                    mainStackBox.AddKickable(slave);
                }

                // The complex row is added to the root, not to the main stack, so it sits below
                // this master's block.
                StackPanelBoxElement hStackForComplex = new StackPanelBoxElement(true);
                hStackForComplex.AlignH = BoxHAlignment.eLeft;
                rootBoxElement.AddChild(hStackForComplex);
                List <ItemBoxElement> complexes = _boxElements.Where(
                   (obj) => (obj.Element.IsComplex&&
                      obj.Element.LogicalElementVM.ParentDeviceVM == masterBox.Element.LogicalElementVM)).ToList();
                if (complexes.Count != 0)
                {
                    // The same spacer width as the helper row lines the complexes up under the
                    // helpers.
                    hStackForComplex.AddChild(new EmptyBoxElement(new Size(masterBox.Size.Width + Square, Square)));
                    foreach (var cex in complexes)
                    {
                        cex.SetMargin(0, 0, 0, 1);
                        hStackForComplex.AddChild(cex);
                        mainStackBox.AddKickable(cex);
                    }
                }
                    
            }


        }

        /// <summary>
        /// Builds connector sets for each master. OnUpdateHelpers and OnCreateBuilders later find
        /// these sets by their name, network id and Attribute.
        /// </summary>
        protected override void OnGatherConnectorSets(List<ConnectorSet> conSets)
        {
            List<ItemBoxElement> masters = _boxElements.Where(obj => obj.Element.IsMaster).ToList();
            // This network can be null; the master-to-master set is then skipped for every master.
            NetworkVM masterToMasterNetwork = SheetVM.RootDocument.LogicalTreeVM.MasterToMasterNetwork;

            foreach (ItemBoxElement imasterBox in masters)
            {
                // The casts assume every master box holds a VisualItemVM whose logical element is
                // a LogicalDeviceVM.
                var iterMaster = (VisualItemVM)imasterBox.Element;
                var iterLogMaster = (LogicalDeviceVM)iterMaster.LogicalElementVM;

                //Master To Master
                if(masterToMasterNetwork != null && iterLogMaster.IsNetworkEnabled("MasterToMaster"))
                {
                    // This set has an empty name and is found later only by its NetID. It holds
                    // the master's incoming Left connector.
                    NetworkBusConnectorSet smConSet = new NetworkBusConnectorSet(masterToMasterNetwork.Id, "");
                    VisualConnectorVM smConnector =
                        GetItemConnector(iterMaster, true, masterToMasterNetwork.ConnectionType, Orientation.Left);
                    smConSet.AddConnector(smConnector);
                    conSets.Add(smConSet);
                }

                //Fieldbus Prim
                var typedNetwork = iterLogMaster.NetworkChildren.FirstOrDefault(obj => obj.NetworkKind == fieldBusType);
                // Only the first network child of the fieldbus kind is used. Its set carries the
                // network name as Attribute, which later stages sort by.
                if (typedNetwork != null)
                {

                    VisualConnectorVM busConnector = GetItemConnector(iterMaster, true, typedNetwork.ConnectionType, Orientation.Bottom);
                    // No set is added when the master has no matching Bottom connector.
                    if (busConnector != null)
                    {
                        NetworkBusConnectorSet primBusConSet = new NetworkBusConnectorSet(typedNetwork.Id, fieldBusType);
                        primBusConSet.Attribute = typedNetwork.Name;
                        primBusConSet.Usage = (string)typedNetwork["IDP_Usage"];
                        primBusConSet.AddConnector(busConnector);
                        conSets.Add(primBusConSet);
                    }
                }

                // Peripherals are the SDBusGroupPeripheral descendants of the master that have a
                // visual element on this sheet. Those without one are filtered out.
                List<VisualItemVM> slaves =
                     iterLogMaster.GetAllDescendantsAs<LogicalItemVM>().Where(obj => obj.IsLogTypeOf("SDBusGroupPeripheral")).
                     Select(obj => (VisualItemVM)obj.GetVisualElementInSheet(SheetVM)).Where(obj => obj != null).ToList();
                // Links the master's outgoing Top connector to the first peripheral's incoming
                // Left connector.
                if (slaves.Count != 0)
                {
                    VisualConnectorVM feederConnector =
                        GetItemConnector(iterMaster, false, sdbusType, Orientation.Top);

                    VisualConnectorVM firstConnector =
                        GetItemConnector(slaves.First(), true, sdbusType, Orientation.Left);

                    ConnectorSet cs = new ConnectorSet(sdbusGlobType);
                    cs.AddConnector(firstConnector);
                    cs.AddConnector(feederConnector);
                    conSets.Add(cs);

                    // The chain follows the visible helpers: first to second, then second to last.
                    // With 5 peripherals the links are master to 0, 0 to 1, and 1 to 4.
                    if(slaves.Count > 1)
                    {
                        feederConnector = GetItemConnector(slaves[0], false, sdbusType, Orientation.Right);
                        firstConnector = GetItemConnector(slaves[1], true, sdbusType, Orientation.Left);
                        cs = new ConnectorSet(sdbusGlobType);
                        cs.AddConnector(firstConnector);
                        cs.AddConnector(feederConnector);
                        conSets.Add(cs);                        
                    }

                    // With exactly 3 peripherals, the link from 1 to 2 is plain. With 4 or more,
                    // peripherals sit hidden between them, so the link is flagged long.
                    if(slaves.Count > 2)
                    {
                        feederConnector = GetItemConnector(slaves[1], false, sdbusType, Orientation.Right);
                        firstConnector = GetItemConnector(slaves.Last(), true, sdbusType, Orientation.Left);
                        cs = new ConnectorSet(sdbusGlobType);
                        if (slaves.Count > 3)// Expected Slaves: #Remaining Bus Length
                        {
                            cs.Attribute = sdbusLongType;
                        }
                        cs.AddConnector(firstConnector);
                        cs.AddConnector(feederConnector);
                        conSets.Add(cs);                         
                    }

                }

                // Decentral slaves are the box elements flagged IsDecentralSlave whose parent
                // device is this master.
                List<VisualItemVM> decslaves =
                    _boxElements.Select(obj => (VisualItemVM)obj.Element).Where(obj => obj.IsDecentralSlave &&
                        obj.LogicalElementVM.ParentDeviceVM == iterLogMaster).ToList();

                if (decslaves.Count != 0)
                {
                    // The feeder line runs 0.4 Square below the master's expanded bounding box;
                    // OnCreateBuilders uses the same offset.
                    double feederY = iterMaster.BoundingBoxExpanded.Bottom + 0.4 * Square;
                    var newConSets = BuildBusBetween("SDDC", decSlaveBusType, feederY, iterMaster, Orientation.Bottom,
                                                    decslaves, Orientation.Bottom, conSets);


                    // Tagging the new sets with the master's name lets OnCreateBuilders build one
                    // bus per master.
                    newConSets.ForEach(obj => { obj.Attribute = iterMaster.Name; });
                    conSets.AddRange(newConSets);
                }

            }

            base.OnGatherConnectorSets(conSets);
        }
        /// <summary>
        /// Adds helper connector sets that mark where buses end or branch, after the real connector
        /// sets are gathered.
        /// </summary>
        protected override void OnUpdateHelpers(List<ConnectorSet> conSets)
        {
            NetworkVM masterToMasterNetwork = SheetVM.RootDocument.LogicalTreeVM.MasterToMasterNetwork;
            if (masterToMasterNetwork != null)
            {
                // End connectors are added only when some master on the sheet has the
                // MasterToMaster network enabled.
                if (_boxElements.Any((obj) => obj.Element.IsMaster &&
                    ((LogicalDeviceVM)obj.Element.LogicalElementVM).IsNetworkEnabled("MasterToMaster")))
                {
                    // Both end connectors sit 1.5 Squares from the left edge: one a Square below
                    // the top pointing down, one a Square above the bottom pointing up. Both are
                    // flagged IsHelper so OnCreateBuilders can pick them out as the bus ends.
                    double smtX = 1.5 * Square;
                    var smBusEnd = BuildEndConnector("SDDC", "IDS_Master_To_Master_SMMC", new Point(smtX, Square), Orientation.Bottom);
                    NetworkBusConnectorSet smConSet = new NetworkBusConnectorSet(masterToMasterNetwork.Id, "");
                    smConSet.IsHelper = true;
                    smConSet.AddConnector(smBusEnd);
                    conSets.Add(smConSet);

                    smBusEnd = BuildEndConnector("SDDC", "", new Point(smtX, SheetArranger.SheetSize.Height - Square), Orientation.Top, true);
                    smConSet = new NetworkBusConnectorSet(masterToMasterNetwork.Id, "");
                    smConSet.IsHelper = true;
                    smConSet.AddConnector(smBusEnd);
                    conSets.Add(smConSet);
                }

            }

            // Fieldbus helpers are built only when gathering produced at least one fieldbus set.
            if (conSets.Any(obj => obj.Name == fieldBusType))
            {
                List<VisualElementVM> masters = _boxElements.Select(obj => obj.Element).Where(obj => obj.IsMaster).ToList();
                var helpers = new List<VisualItemVM>();
                foreach (VisualElementVM iterMaster in masters)
                {
                    // Picks the fieldbus sets where some element's logical element is the master
                    // itself or a child device of it.
                    var fieldConSets =
                        conSets.Where(obj => obj.Name == fieldBusType && 
                            obj.ElementsWithLog.Select(obj2 => obj2.LogicalElementVM)
                               .Any(obj2 => obj2 == iterMaster.LogicalElementVM || 
                                         obj2.ParentDeviceVM == iterMaster.LogicalElementVM));

                    if (fieldConSets.Any())
                    {
                        // Distinct network names from the non-helper sets, sorted, with one set
                        // kept per name. Sorting gives each network a stable order index, and
                        // OnCreateBuilders repeats the same sort.
                        var attribVal = fieldConSets.Where(obj => !obj.IsHelper).Select(obj => obj.Attribute).Distinct().ToList();
                        attribVal.Sort();
                        var sortedNetCon = attribVal.Select(obj => fieldConSets.First(obj2 => obj2.Attribute == obj)).OfType<NetworkBusConnectorSet>().ToList();
                        // The feeder starts below the master, or below its first complex when it
                        // has any, and then 0.6 Square lower.
                        double fdfeederY = iterMaster.BoundingBoxExpanded.Bottom;
                        var complexes = _boxElements.Where((obj) => obj.Element.IsComplex &&
                                   (obj.Element.LogicalElementVM.ParentDeviceVM == iterMaster.LogicalElementVM)).ToList();
                        if (complexes.Count != 0)
                            fdfeederY = complexes.First().Element.BoundingBoxExpanded.Bottom;

                        fdfeederY += 0.6 * Square;
                        int order = 0;
                        // The helper feeders start two Squares to the left of the master's
                        // expanded box.
                        Point feederStartPoint = new Point(iterMaster.BoundingBoxExpanded.Left - Square - Square, fdfeederY);
                        sortedNetCon.ForEach(obj =>
                          {

                              // order rises by one per network, so each fieldbus gets its own
                              // index. The helpers list is shared across all masters.
                              conSets.AddRange(BuildFieldbusHelpers(obj, order++, feederStartPoint, helpers));
                          });


                    }
                }
            }

            base.OnUpdateHelpers(conSets);
        }

        /// <summary>
        /// Turns the gathered and helper connector sets into connection builders, one group of
        /// builders per kind of bus.
        /// </summary>
        protected override void OnCreateBuilders(List<ConnectorSet> conSets, List<ConnectionBuilder> builders)
        {

            NetworkVM masterToMasterNet = SheetVM.RootDocument.LogicalTreeVM.MasterToMasterNetwork;
            if (masterToMasterNet != null && conSets.OfType<NetworkBusConnectorSet>().Any(obj => obj.NetID == masterToMasterNet.Id))
            {
                // The helper sets are the two end connectors added in OnUpdateHelpers, top first
                // and bottom last. Every other set on this network is a master's connector.
                var busPrimSet = conSets.OfType<NetworkBusConnectorSet>().
                           Where(obj => obj.NetID == masterToMasterNet.Id && obj.IsHelper);
                var busSecSet = conSets.OfType<NetworkBusConnectorSet>().
                    Where(obj => obj.NetID == masterToMasterNet.Id && !busPrimSet.Contains(obj));

                // One bus builder joins both sheet-edge ends and every master connector on the
                // master-to-master network.
                BusConnectionBuilder busBuilder = new BusConnectionBuilder(masterToMasterNet.Name, false, SheetVM);
                busBuilder.AddConAttrib(new NetworkIdAttrib(busPrimSet.First().NetID));
                busBuilder.Attribute = masterToMasterNet.Name;
                busBuilder.AddSet((NetworkBusConnectorSet)busPrimSet.First());
                busBuilder.AddSet((NetworkBusConnectorSet)busPrimSet.Last());

                busSecSet.ToList().ForEach(obj => busBuilder.AddSet(obj));
                builders.Add(busBuilder);
            }


            // One bus builder is made per fieldbus network of each master, taken in the same
            // sorted name order used in OnUpdateHelpers.
            if (conSets.Any((obj) => obj.Name == fieldBusType))
            {
                // Build Fieldbus Prims Builders
                var masters = _boxElements.Select(obj => obj.Element).Where(obj => obj.IsMaster).ToList();
                foreach (VisualElementVM iterMaster in masters)
                {
                    var fieldConSets =
                        conSets.Where(obj => obj.Name == fieldBusType && obj.ElementsWithLog.Select(obj2 => obj2.LogicalElementVM)
                               .Any(obj2 => obj2 == iterMaster.LogicalElementVM || obj2.ParentDeviceVM == iterMaster.LogicalElementVM));

                    if (fieldConSets.Any())
                    {
                        var attribVal = fieldConSets.Where(obj => !obj.IsHelper).Select(obj => obj.Attribute).Distinct().ToList();
                        attribVal.Sort();
                        var sortedNetCon = attribVal.Select(obj => fieldConSets.First(obj2 => obj2.Attribute == obj)).OfType<NetworkBusConnectorSet>().ToList();
                        sortedNetCon.ForEach(obj =>
                        {
                            BuildBusBuilders(obj, conSets, builders);
                        });

                    }
                }

            }
            // Decentral slave sets are grouped by Attribute, which holds the master name. Sets
            // with an empty Attribute are skipped, and each group becomes one dashed T-bus.
            if (conSets.Any((obj) => obj.Name == decSlaveBusType))
            {
                var decSlvAttrVals = conSets.Where(obj => obj.Name == decSlaveBusType && (!string.IsNullOrEmpty(obj.Attribute))).Select(
                   obj => obj.Attribute).Distinct().ToList();

                foreach (string item in decSlvAttrVals)
                {
                    var networkConSet = conSets.Where(obj => obj.Name == decSlaveBusType && obj.Attribute == item);

                    // The feeder is 0.4 Square below the first element of the group, matching the
                    // offset used when the sets were gathered.
                    double feederY = networkConSet.First().Elements.First().BoundingBoxExpanded.Bottom; ;
                    feederY += 0.4 * Square;

                    TBusConnectionBuilder busBuilder = new TBusConnectionBuilder(decSlaveBusType, feederY, true, SheetVM);
                    busBuilder.Style = ConnectionStyle.eDashed;
                    networkConSet.ToList().ForEach(obj => busBuilder.AddSet(obj));
                    builders.Add(busBuilder);
                }
            }

            // This dashed builder is always added, even when it ends up holding no sets.
            SimpleConnectionBuilder simpleBuilder = new SimpleConnectionBuilder(sdbusLongType, SheetVM);
            simpleBuilder.Style = ConnectionStyle.eDashed;
            builders.Add(simpleBuilder);
            // Only SDBus chain links flagged long go to the dashed builder.
            foreach (var item in conSets.Where(obj => obj.Name == sdbusGlobType && obj.Attribute != null && obj.Attribute == sdbusLongType))
            {
                simpleBuilder.AddSet(item);
            }

            base.OnCreateBuilders(conSets, builders);
        }
    }

}
