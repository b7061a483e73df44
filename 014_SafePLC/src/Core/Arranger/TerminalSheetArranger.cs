/*
 * Builds the connector sets and connection builders that wire peripherals to devices on a terminal
 * sheet, by overriding the base arranger's gathering, pre-build and build steps; each step ends by
 * calling the base implementation. The same conSets list is passed through all three steps.
 * OnGatherConnectorSets pairs each peripheral connector with a device connector through
 * GetVisualConnector. It also adds "Fix" sets that join an encoder's device connector to a fixed
 * terminal connector, and a bus for decentral slaves. Later steps prune unused connectors, order
 * connectors left to right, and group the sets into mass, encoder and bus builders.
 */
namespace SafePLC.Core.Arranger
{
    using SafePLC.MVVM.Model;
    using SafePLC.MVVM.ViewModel.Document;
    using SafePLC.MVVM.ViewModel.Document.Base;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    internal class TerminalSheetArranger : TerminalWiringBaseSheetArranger
    {
        /// <summary>
        /// Set name for a device connector paired with a fixed terminal connector; the later steps
        /// filter on this name to keep these sets out of the peripheral sorting and the Top/Bot
        /// mass builders.
        /// </summary>
        private const string fixType = "Fix";

        public TerminalSheetArranger(SheetVM sheet)
            : base(sheet)
        {
        }

        /// <summary>
        /// 1. Generation of connectors. Only first-level (visual descendants)
        /// are considered
        /// </summary>
        protected override void OnGatherConnectorSets(List<ConnectorSet> conSets)
        {
            // Each non-helper box element is replaced by its visual descendants that carry a
            // logical element; the element itself is used only when it has none. For example, a
            // module with two such child items contributes those two items and not the module.
            List<VisualElementVM> items = new List<VisualElementVM>();
            foreach (VisualElementVM item in _boxElements.Where(obj => !obj.IsHelper).Select(obj => obj.Element))
            {
                var desc = item.GetAllDescendantsAs<VisualChildItemVM>().Where(obj => obj.LogicalElementVM != null);
                if (desc.Any())
                {
                    items.AddRange(desc);
                }
                else
                {
                    items.Add(item);
                }
            }

            // The connector sets
            List<VisualConnectorVM> encoders = new List<VisualConnectorVM>();
            // Grows as items are visited, so Except skips partners handled earlier; a pair A–B
            // found from A is not paired again from B. Adding peripItem before the inner loop also
            // excludes it as its own partner.
            List<VisualElementVM> allConDevs = new List<VisualElementVM>();
            foreach (VisualElementVM peripItem in items)
            {
                allConDevs.Add(peripItem);
                foreach (VisualElementVM devItem in peripItem.ConnectedElements.Except(allConDevs))
                {
                    VisualElementVM dev;
                    VisualElementVM peripheral;

                    // The roles follow the current item: if it is a device, its partner is taken
                    // as the peripheral; otherwise the current item is the peripheral and its
                    // partner the device.
                    if (peripItem.IsDevice)
                    {
                        dev = peripItem;
                        peripheral = devItem;
                    }
                    else
                    {
                        dev = devItem;
                        peripheral = peripItem;
                    }

                    VisualConnectorVM peripCon;
                    VisualConnectorVM devCon;
                    this.GetVisualConnector(peripheral, dev, conSets, out peripCon, out devCon);

                    // A set is formed only when connectors were found on both sides.
                    if (peripCon != null && devCon != null)
                    {
                        // The name decides which mass builder in OnCreateBuilders receives the
                        // set: output peripherals go below the devices, all others above.
                        var set = new ConnectorSet(peripheral.IsOutputPeripheral ? "BotPeripheral" : "TopPeripheral");
                        set.AddConnector(peripCon);
                        set.AddConnector(devCon);
                        if (!conSets.Contains(set))
                        {
                            conSets.Add(set);
                        }

                        // Encoder connectors are kept once each and only if they have a logical
                        // connector, because the loop below dereferences TryFindMyLogicalConnector
                        // on them without a null check.
                        if (!encoders.Contains(peripCon) && peripheral.IsEncoder)
                        {
                            if (peripCon.TryFindMyLogicalConnector() != null)
                            {
                                encoders.Add(peripCon);
                            }
                        }
                    }
                }
            }

            // there is an exceptional case: assuming we have an encoder connected to a fixed connector.
            // The connector set will then add a second connector to the fixed one, which is wrong.
            // For this reason: if there is a device->fixed connection remaining and the connected peripheral
            // is an encoder, remove all connectors from the equal connector containers of this peripheral and assume
            // that only these two connectors are relevant
            foreach (var peripCon in encoders)
            {
                var logCon = peripCon.TryFindMyLogicalConnector();
                if (logCon.LinkedConnectorVM == null)
                {
                    continue;
                }
                // The fixed counterpart is the visual connector on the Terminal scheme of the
                // logical connector that this encoder's logical connector is linked to; encoders
                // without a link or without such a visual connector get no Fix set.
                var fixCon = logCon.LinkedConnectorVM.TryFindMyVisualConnector(SchemeTypeM.Terminal);
                if (fixCon == null)
                {
                    continue;
                }

                // The device connector is the other member of the first set holding the encoder
                // connector, which the loop above always added before recording it as an encoder.
                VisualConnectorVM devCon = conSets.First(obj => obj.ConnectorsVM.Contains(peripCon)).ConnectorsVM.First(obj => obj != peripCon);
                ConnectorSet set = new ConnectorSet(fixType);
                set.AddConnector(devCon);
                set.AddConnector(fixCon);
                conSets.Add(set);
            }

            // Decentral slaves from the previous sheet are placed first and those from the next
            // sheet last, so First() is a previous-sheet slave whenever one exists.
            List<VisualItemVM> decSlaves = items.OfType<VisualItemVM>().Where(obj => obj.IsDecentralSlave).ToList();
            decSlaves.InsertRange(0, this._prevSheetItems.Where(obj => obj.IsDecentralSlave));
            decSlaves.AddRange(this._nextSheetItems.Where(obj => obj.IsDecentralSlave));
            if (decSlaves.Any())
            {
                // The bus root is the visual element, for this sheet's scheme type, of the parent
                // device of that first slave.
                VisualItemVM root = (VisualItemVM)decSlaves.First().LogicalElementVM.ParentDeviceVM.GetVisualElementForSchemeType(SheetVM.SchemeType);
                // The bus runs half a grid square below the first slave; e.g. with a Bottom of 100
                // and a Square of 10 the bus line lies at y = 105.
                double y = decSlaves.First().BoundingBoxExpanded.Bottom + 0.5 * SheetArranger.Square;
                conSets.AddRange(this.BuildBusBetween("SDDC", decSlaveBusType, y, root, Orientation.Bottom, decSlaves, Orientation.Bottom, conSets));
            }
            // The base runs after these sets are added, so it sees them.
            base.OnGatherConnectorSets(conSets);
        }

        /// <summary>
        /// Returns true when the connection joins exactly two logical elements, one a device and
        /// one a peripheral, and the first does not list the second among its connected elements.
        /// Returns false for a Fix connection whose set shares a connector with the other side's
        /// set. All other cases go to the base.
        /// </summary>
        protected override bool OnCanDeleteConnection(ConnectionVM connection, List<ConnectorSet> conSets)
        {
            // a little trick: we trigger an exception on _terminal devices_ that are directly 
            // connected to a peripheral
            List<LogicalElementVM> connectedItems = connection.ConnectedRealElements.Where(obj => obj.LogicalElementVM != null).Select(obj => obj.LogicalElementVM).ToList();
            if (connectedItems.Count == 2)
            {
                if (connectedItems.Any(obj => obj.IsDevice) && connectedItems.Any(obj=>obj.IsPeripheral))
                {
                    if (!connectedItems[0].ConnectedElementsVM.Contains(connectedItems[1]))
                    {
                        return true;
                    }
                }
            }

            // another hack: if we want to delete a connection to a fixed terminal connector labeled Fix:
            // We first find the container of this fix connector and find a connection to the other connector.
            // The remove this connector from this containter here to avoid that the other whole container
            // (assuming a slave: both VIs on both modules and the path between the modules) will
            // be deleted.
            var conFix = connection.Connectors.FirstOrDefault(obj => obj.IsTerminalFixedConnector);
            if (conFix != null)
            {
                // The Fix case needs a second connector on the connection to find the partner set.
                var otherCon = connection.Connectors.FirstOrDefault(obj => obj != conFix);
                if (otherCon != null)
                {
                    ConnectorSet setFix = conSets.FirstOrDefault(obj => obj.ConnectorsVM.Contains(conFix));
                    ConnectorSet setOther = conSets.FirstOrDefault(obj => obj.ConnectorsVM.Contains(otherCon));
                    // An overlap is expected when the Fix set and a peripheral set share the
                    // device connector, as built in OnGatherConnectorSets.
                    if (setFix != null && setOther != null && setFix.ConnectorsVM.Intersect(setOther.ConnectorsVM).Any())
                    {
                        // we avoid the exception (which would actually remove the connection in our context) here.
                        // Instead, we want to remove the connection after all. The neccessary path adjustments are not
                        // part of this function. Instead, we are within a certain part of the ShapeReplannerItemRemove
                        // class, since we want to delete a shape. This would not be the case for other callers.
                        return false;
                    }
                }
            }

            return base.OnCanDeleteConnection(connection, conSets);
        }

        /// <summary>
        /// 2. Here we want to continue sorting the connectors for those that
        /// have been handled by the connector-set mechanism. In most cases miss these
        /// multiple connectors. However, the decentral connectors are excluded here
        /// </summary>
        protected override void OnPreCreateBuilders(List<ConnectorSet> conSets)
        {
            // Deferred query over dirty, non-helper items; it is enumerated anew in each of the
            // loops below.
            var allItems = _boxElements.Where(obj => obj.IsDirty && !obj.IsHelper).Select(obj => obj.Element).OfType<VisualItemVM>();
            foreach (VisualItemVM visI in allItems)
            {
                // Removes connectors that belong to no set, but always keeps fixed terminal
                // connectors, which the Fix sets rely on.
                visI.DeleteUnusedConnectors(obj => !obj.IsTerminalFixedConnector && !conSets.Any(obj2 => obj2.ConnectorsVM.Contains(obj)));
            }

            // Devices on this sheet with more than one peripheral set get their connectors
            // ordered. Each set's peripheral-side connector is sorted by AbsLeft, then mapped back
            // to the device connector of the same set. If peripherals sit at AbsLeft 40 and 10,
            // the device connector paired with the one at 10 comes first.
            foreach (VisualElementVM iterDev in allItems.Where(obj => obj.IsDevice && obj.ParentSheetVM == this.SheetVM))
            {
                IEnumerable<ConnectorSet> dList;
                dList = conSets.Where(obj =>
                    obj.ElementsWithLog.Contains(iterDev)
                    && (obj.Name != fixType && obj.Name != decSlaveBusType));

                if (dList.Count() > 1)
                {
                    var clist = new List<VisualConnectorVM>();
                    foreach (ConnectorSet cmd in dList)
                    {
                        VisualConnectorVM devCon = cmd.ConnectorsVM.First(obj => !obj.ParentVisualElementVMWithLogElement.IsDevice);
                        clist.Add(devCon);
                    }

                    clist.Sort((obj1, obj2) => obj1.AbsLeft.CompareTo(obj2.AbsLeft));
                    var sclist = new List<VisualConnectorVM>();
                    foreach (VisualConnectorVM iter in clist)
                    {
                        VisualConnectorVM f = dList.First(obj => obj.ConnectorsVM.Contains(iter)).ConnectorsVM.First(obj => obj != iter);
                        sclist.Add(f);
                    }

                    this.DoSortConnectors(iterDev, sclist);
                }
            }

            // Mirror of the device loop for non-device items with more than one child. Device-side
            // connectors are sorted by AbsLeft, and the item's own connectors are then ordered to
            // match. Here the sets are not filtered by name.
            foreach (VisualElementVM iterItem in allItems.Where(obj => !obj.IsDevice && obj.ParentSheetVM == this.SheetVM))
            {
                if (iterItem.ChildrenVM.Count <= 1)
                {
                    continue;
                }

                var cmlist = conSets.Where(obj => obj.ElementsWithLog.Contains(iterItem));
                if (cmlist.Count() <= 1)
                {
                    continue;
                }

                var clist = new List<VisualConnectorVM>();
                foreach (ConnectorSet cm in cmlist)
                {
                    // Sets without a device-side connector are skipped and do not take part in the
                    // ordering.
                    VisualConnectorVM itemCon = cm.ConnectorsVM.FirstOrDefault(obj => obj.ParentVisualElementVMWithLogElement.IsDevice);
                    if (itemCon != null)
                    {
                        clist.Add(itemCon);
                    }
                }

                clist.Sort((obj1, obj2) => obj1.AbsLeft.CompareTo(obj2.AbsLeft));
                var sclist = new List<VisualConnectorVM>();
                foreach (VisualConnectorVM iter in clist)
                {
                    VisualConnectorVM f = cmlist.First(obj => obj.ConnectorsVM.Contains(iter)).ConnectorsVM.First(obj => obj != iter);
                    sclist.Add(f);
                }

                this.DoSortConnectors(iterItem, sclist);
            }

            // The device connector of a Fix set is also in a peripheral set. Both sets get the
            // same helper point at that connector's absolute position, so their routes share it.
            foreach (var cfg in conSets.Where(obj => obj.Name == fixType))
            {
                var topCon = cfg.ConnectorsVM.FirstOrDefault(obj => !obj.IsTerminalFixedConnector);
                var secCon = conSets.FirstOrDefault(obj => obj.Name != fixType && obj.ConnectorsVM.Contains(topCon));
                ConPointM conPoint = new ConPointM(topCon.AbsolutePos);
                cfg.SetHelper(topCon.ModelAsConnector, conPoint);
                secCon.SetHelper(topCon.ModelAsConnector, conPoint);
            }

            base.OnPreCreateBuilders(conSets);
        }

        /// <summary>
        /// 3. Create single and mass connection builder from the information of substation 2.
        /// </summary>
        protected override void OnCreateBuilders(List<ConnectorSet> conSets, List<ConnectionBuilder> builders)
        {
            // Unlike the pre-build step, helpers and clean elements are included here.
            var allItems = this._boxElements.Select(obj => obj.Element).OfType<VisualItemVM>();
            if (this.IsAutoArrange)
            {
                var allDevs = allItems.Where(obj => obj.IsDevice);
                if (allDevs.Any())
                {
                    System.Windows.Rect bbox = allDevs.First().BoundingBoxExpanded;
                    // Rect is a struct, but the lambda captures the local bbox itself, so each
                    // Union enlarges the same rectangle, which ends up enclosing every device.
                    allDevs.ToList().ForEach(obj => bbox.Union(obj.BoundingBoxExpanded));

                    var above = new MassConnectionBuilder("TopPeripheral", this.SheetVM);
                    // Peripheral bands lie one to three grid squares outside the device box; e.g.
                    // with Top 50, Bottom 150 and Square 10, the upper band spans 20..40 and the
                    // lower band 160..180.
                    above.MinRange = bbox.Top - 3 * SheetArranger.Square;
                    above.MaxRange = bbox.Top - 1 * SheetArranger.Square;
                    builders.Add(above);
                    var below = new MassConnectionBuilder("BotPeripheral", this.SheetVM);
                    below.MinRange = bbox.Bottom + 1 * SheetArranger.Square;
                    below.MaxRange = bbox.Bottom + 3 * SheetArranger.Square;
                    builders.Add(below);

                    // Every remaining peripheral set goes to the band matching its first
                    // non-device element, the same test that chose its name in
                    // OnGatherConnectorSets.
                    foreach (ConnectorSet set in conSets.Where(obj => obj.Name != fixType && obj.Name != ConnectorSet.TerminalType && obj.Name != decSlaveBusType))
                    {
                        if (set.ElementsWithLog.FirstOrDefault(obj => !obj.IsDevice).IsOutputPeripheral)
                        {
                            below.AddSet(set);
                        }
                        else
                        {
                            above.AddSet(set);
                        }
                    }
                }

                if (conSets.Any(obj => obj.Name == fixType))
                {
                    foreach (VisualItemVM visItem in allDevs)
                    {
                        // One Fix builder per device keeps existing connections, hides junctions
                        // and uses the device name as its attribute.
                        MassConnectionBuilder left = new MassConnectionBuilder(fixType, this.SheetVM);
                        left.ClearExisting = false;
                        left.Attribute = visItem.Name;
                        left.HideJunction = true;
                        left.MinRange = visItem.BoundingBoxExpanded.Top;
                        // The Fix range spans the upper half of the device box; e.g. with Top 100
                        // and Bottom 160 it runs from 100 to 130.
                        left.MaxRange = 0.5 * (visItem.BoundingBoxExpanded.Top + visItem.BoundingBoxExpanded.Bottom);
                        foreach (VisualConnectorVM devCon in visItem.GetAllConnectors())
                        {
                            ConnectorSet set = conSets.FirstOrDefault(obj => obj.Name == fixType && obj.ConnectorsVM.Contains(devCon));
                            if (set != null)
                            {
                                left.AddSet(set);
                            }
                        }

                        // Devices without any Fix set get no builder.
                        if (left.Sets.Any())
                        {
                            builders.Add(left);
                        }
                    }
                }
            }
            else
            {
                if (conSets.Any(obj => obj.Name == fixType))
                {
                    // Create encoder connections
                    SimpleConnectionBuilder encs = new SimpleConnectionBuilder("Encoder", this.SheetVM);
                    builders.Add(encs);
                    // ToList is needed because conSets is modified inside the loop.
                    foreach (ConnectorSet conSet in conSets.Where(obj => obj.Name == fixType).ToList())
                    {
                        // Find the other conset element and remove both old conset elements
                        ConnectorSet conOtherSet = conSets.Where(obj => obj.Name != fixType).FirstOrDefault(obj => obj.ConnectorsVM.Intersect(conSet.ConnectorsVM).Any());
                        conSets.Remove(conSet);
                        conSets.Remove(conOtherSet);

                        // Create a new connector set and add it to the builder
                        ConnectorSet set = new ConnectorSet("Encoder");
                        set.AddConnector(conSet.ConnectorsVM.First(obj => obj.IsTerminalFixedConnector));
                        set.AddConnector(conOtherSet.ConnectorsVM.First(obj => obj.ParentVisualElementVMWithLogElement.IsPeripheral));
                        encs.AddSet(set);
                    }
                }
            }

            // Bus builders are created for any sets still in the list, then the base adds its own
            // builders.
            this.CreateBusBuilders(conSets, builders);
            base.OnCreateBuilders(conSets, builders);
        }

        /// <summary>
        /// Chooses one connector on the peripheral and one on the device for their connection. The
        /// connector type comes first: terminal types of the peripheral's logical connectors linked
        /// to the device, with null counted as "Digital", and the most frequent type winning. For
        /// example, ["Analog", null, null] becomes ["Analog", "Digital", "Digital"] and selects
        /// "Digital"; with no links the type stays string.Empty.
        /// </summary>
        private void GetVisualConnector(VisualElementVM peripItem, VisualElementVM devItem, List<ConnectorSet> conSets, out VisualConnectorVM peripCon, out VisualConnectorVM devCon)
        {
            peripCon = null;
            devCon = null;
            // Connector direction follows the peripheral: an output peripheral uses its input
            // connectors, and the device side always takes the opposite direction.
            bool reqInputConnector = peripItem.IsOutputPeripheral;
            List<string> possTypes = peripItem.LogicalElementVM.LogicalConnectorsVM.Where(obj => obj.LinkedConnectorVM != null && obj.LinkedConnectorVM.ParentLogicalElementVM == devItem.LogicalElementVM).Select(obj => obj.TerminalType).ToList();
            if (possTypes.Any(obj => obj == null))
            {
                int count = possTypes.Count(obj => obj == null);
                possTypes.RemoveAll(obj => obj == null);
                for (int i = 0; i < count; i++)
                {
                    possTypes.Add("Digital");
                }
            }

            string itemConType = string.Empty;
            int numCon = 0;
            foreach (string conType in possTypes.Distinct())
            {
                int i = possTypes.Count(obj => obj == conType);
                // The strict comparison keeps the first type met on a tie, in the order Distinct
                // yields them.
                if (i > numCon)
                {
                    numCon = i;
                    itemConType = conType;
                }
            }

            // we get the peripheral connectors by favoring connectors with matching
            // type wich are already connected with the actual given device.
            // There is a lack in the alg. since we might also have connections
            // where the other side is not a terminal connector       
            foreach (VisualConnectorVM iterCon in peripItem.GetAllConnectors().Where(obj => obj.IsInput == reqInputConnector && obj.ConnectionVM != null && obj.ConnectionType == itemConType))
            {
                VisualConnectorVM otherCon = iterCon.ConnectionVM.GetOtherSideOf(iterCon, true).FirstOrDefault();
                if (otherCon != null && otherCon.ParentVisualElementVMWithLogElement == devItem)
                {
                    peripCon = iterCon;
                    if (!otherCon.IsTerminalFixedConnector)
                    {
                        devCon = otherCon;
                        return;
                    }
                }
            }

            List<VisualConnectorVM> conList = peripItem.GetAllConnectors().Where(obj => obj.IsInput == reqInputConnector && obj.ConnectionVM == null && obj.ConnectionType == itemConType).ToList();
            if (peripCon == null)
            {
                if (conList.Count != 0)
                {
                    // Next choice: an unconnected connector of the chosen type that no set uses
                    // yet; FirstOrDefault may still leave it null.
                    peripCon = conList.FirstOrDefault(obj => !conSets.Any(obj2 => obj2.ConnectorsVM.Contains(obj)));
                }
            }

            if (peripCon == null)
            {
                List<ObjectVM> objs = new List<ObjectVM>();
                // Last choice: the element is asked for one connector of the needed direction and
                // type, and the first returned object is used if it is a VisualConnectorVM.
                peripItem.AddConnectorsToChildrenArray(ref objs, 1, isInput: reqInputConnector, type: itemConType);

                peripCon = objs.FirstOrDefault() as VisualConnectorVM;
            }

            // devCon is still null here, since the only place that sets it returns at once. The
            // same unconnected, unused rule applies on the device side, and fixed terminal
            // connectors are excluded.
            conList = devItem.GetAllConnectors().Where(obj => obj.IsInput == !reqInputConnector && obj.ConnectionVM == null && obj.ConnectionType == itemConType && !obj.IsTerminalFixedConnector).ToList();
            if (conList.Count != 0)
            {
                devCon = conList.FirstOrDefault(obj => !conSets.Any(obj2 => obj2.ConnectorsVM.Contains(obj)));
            }

            if (devCon == null)
            {
                List<ObjectVM> objs = new List<ObjectVM>();
                // Fallback as for the peripheral side, with the opposite direction.
                devItem.AddConnectorsToChildrenArray(ref objs, 1, isInput: !reqInputConnector, type: itemConType);

                devCon = objs.FirstOrDefault() as VisualConnectorVM;
            }
        }
    }
}
