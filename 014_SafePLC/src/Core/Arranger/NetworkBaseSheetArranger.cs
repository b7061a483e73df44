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
    /// Common part of the network arrangers: the bus and ring set names, links between two items
    /// and the fieldbus line with its two end points.
    /// </summary>
    internal abstract class NetworkBaseSheetArranger : SheetArranger
    {
        // типы соединителей и имена связок сетевых схем
        protected const string fieldBusType = "Fieldbus";
        protected const string sdbusType = "SDBus";
        protected const string sdbusDevType = "SDBusDev";
        protected const string networBusType = "NetworkBus";
        protected const string networkRingType = "NetworkRing";
        protected const string networkRingTypeFinal = "NetworkRingFinal";

        // расстояние между шинами полевых сетей (в клетках)
        private const double fieldBusSpace = 0.35;

        protected NetworkBaseSheetArranger(SheetVM sheet)
            : base(sheet)
        {
        }

        /// <summary>
        /// Adds a set from an output connector of fromItem to an input connector of toItem. A
        /// connector already taken by another set is not used twice; a missing one is added to the
        /// item. With a network id the set is a NetworkBusConnectorSet of that network.
        /// </summary>
        protected void BuildBridgeBetween(VisualItemVM fromItem, Orientation fromOrient, VisualItemVM toItem, Orientation toOrient, string conType, string setName, List<ConnectorSet> conSets, Guid netId = default(Guid))
        {
            if (fromItem == null || toItem == null)
            {
                return;
            }

            Predicate<VisualConnectorVM> isUsed = con => conSets.Any(obj => obj.ConnectorsVM.Contains(con));
            VisualConnectorVM fromCon = GetItemConnector(fromItem, false, conType, fromOrient, isUsed);
            VisualConnectorVM toCon = GetItemConnector(toItem, true, conType, toOrient, isUsed);
            if (fromCon == null || toCon == null)
            {
                return;
            }

            ConnectorSet conSet = netId == Guid.Empty ? new ConnectorSet(setName) : new NetworkBusConnectorSet(netId, setName);
            conSet.AddConnector(fromCon);
            conSet.AddConnector(toCon);
            conSets.Add(conSet);
        }

        /// <summary>
        /// Makes the two ends of a fieldbus line: the labelled start at startPnt and the end at the
        /// right edge of the sheet, both on one horizontal line; each further fieldbus (order) lies
        /// fieldBusSpace squares lower. The end items are added to helpers, and an end item in that
        /// list is not taken again for another line.
        /// </summary>
        protected List<ConnectorSet> BuildFieldbusHelpers(NetworkBusConnectorSet netSet, int order, Point startPnt, List<VisualItemVM> helpers)
        {
            List<ConnectorSet> result = new List<ConnectorSet>();
            double busY = startPnt.Y + order * fieldBusSpace * Square;
            Predicate<VisualItemVM> isFree = item => !helpers.Contains(item);

            VisualConnectorVM startCon = BuildEndConnector(netSet.Name, netSet.Attribute, new Point(startPnt.X, busY), Orientation.Right, false, false, false, isFree);
            helpers.Add(startCon.ParentVisualItemVM);
            NetworkBusConnectorSet set = new NetworkBusConnectorSet(netSet.NetID, netSet.Name);
            set.Attribute = netSet.Attribute;
            set.Usage = netSet.Usage;
            set.IsHelper = true;
            set.AddConnector(startCon);
            result.Add(set);

            VisualConnectorVM endCon = BuildEndConnector(netSet.Name, netSet.Attribute, new Point(SheetSize.Width - 0.5 * Square, busY), Orientation.Left, true, false, true, isFree);
            helpers.Add(endCon.ParentVisualItemVM);
            set = new NetworkBusConnectorSet(netSet.NetID, netSet.Name);
            set.Attribute = netSet.Attribute;
            set.Usage = netSet.Usage;
            set.IsHelper = true;
            set.AddConnector(endCon);
            result.Add(set);

            return result;
        }

        /// <summary>
        /// One horizontal bus for the fieldbus of netSet: the two helper ends made by
        /// BuildFieldbusHelpers and a drop to every other set of the same name and network name.
        /// Nothing is built without exactly two ends.
        /// </summary>
        protected void BuildBusBuilders(NetworkBusConnectorSet netSet, List<ConnectorSet> conSets, List<ConnectionBuilder> builders)
        {
            var sets = conSets.Where(obj => obj.Name == netSet.Name && obj.Attribute == netSet.Attribute).ToList();
            var ends = sets.Where(obj => obj.IsHelper).ToList();
            if (ends.Count != 2)
            {
                return;
            }

            BusConnectionBuilder busBuilder = new BusConnectionBuilder(netSet.Name, true, SheetVM);
            busBuilder.Attribute = netSet.Attribute;
            busBuilder.AddConAttrib(new NetworkIdAttrib(netSet.NetID));
            busBuilder.AddSet(ends[0]);
            busBuilder.AddSet(ends[1]);
            sets.Except(ends).ToList().ForEach(obj => busBuilder.AddSet(obj));
            builders.Add(busBuilder);
        }
    }
}
