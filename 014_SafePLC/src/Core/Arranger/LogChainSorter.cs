/*
 * Reorders the logical elements behind a sheet's visual items so that their logical order follows
 * the drawing. A factory picks a sorter by the sheet's scheme type. Callers can register newly
 * placed and changed elements, then call Sort. Sort orders the slave devices under the sheet's
 * logical owner and puts any master or complex device first. It then orders each device's input
 * peripherals and output peripherals as separate groups. Each group is ordered by the comparer in
 * SortLogElements and written back through DeviceRestructure, and those results are combined into
 * the return value.
 */
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Windows;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Arranger
{
    internal class LogChainSorter
    {
        protected SheetVM _sheet;
        /// <summary>
        /// Newly added elements. When exactly one item of a compared pair is listed here, it may be
        /// moved ahead of the other. Nothing in this class clears the list, so entries remain
        /// across Sort calls.
        /// </summary>
        protected List<LogicalElementVM> _newElements = new List<LogicalElementVM>();
        /// <summary>
        /// Changed elements, used only to break ties between items at the same horizontal position.
        /// </summary>
        protected List<LogicalElementVM> _dirtyElements = new List<LogicalElementVM>();

        public LogChainSorter(SheetVM sheet)
        {
            _sheet = sheet;
        }

        /// <summary>
        /// Any scheme type not matched below falls back to the base sorter.
        /// </summary>
        public static LogChainSorter Create(SheetVM sheet)
        {
            if (sheet.SchemeType == SchemeTypeM.Network)
                return new NetworkLogChainSorter(sheet);

            if (sheet.SchemeType == SchemeTypeM.GlobalNetwork)
                return new MasterLogChainSorter(sheet);

            if (sheet.SchemeType == SchemeTypeM.SDBusGroups)
                return new SDBusGroupLogChainSorter(sheet);

            if (sheet.SchemeType == SchemeTypeM.FastChannel)
                return new FastChannelLogChainSorter(sheet);

            return new LogChainSorter(sheet);
        }

        public void AddNewElements(List<LogicalElementVM> dirtyElems)
        {
            _newElements.AddRange(dirtyElems);
        }

        public void AddDirtyElements(List<LogicalElementVM> dirtyElems)
        {
            _dirtyElements.AddRange(dirtyElems);
        }

        public virtual bool Sort()
        {
            var visualItems = _sheet.GetAllDescendantsAs<VisualItemVM>()
                .Where(obj => obj.LogicalElementVM != null).ToList();
            // No visual item carries a logical element, so nothing is reordered and false is
            // reported.
            if (visualItems.Count == 0)
                return false;

            var logParent = _sheet.Owner as LogicalElementVM;
            var slaveDevs = visualItems.Where(obj => obj.IsSlave).ToList();
            // The sheet's owner may be null or not a logical element. It is still passed to the
            // slave sort, but the master branch below requires it to be non-null.
            var sorted = SortLogElements(logParent, slaveDevs, null);
            // SortLogElements has already sorted slaveDevs in place, so this copy walks the
            // devices in their new order.
            var devsSorted = slaveDevs.ToList();
            var masterOrComplexDev = _sheet.GetAllDescendantsAs<VisualItemVM>()
                .FirstOrDefault(obj => obj.IsMasterOrComplexDev);
            if (masterOrComplexDev != null && logParent != null)
            {
                devsSorted.Insert(0, masterOrComplexDev);
                DeviceRestructure.SortLogElementChildren(logParent, masterOrComplexDev.LogicalElementVM);
            }

            // A peripheral belongs to a device only when that device is the first of its connected
            // items, so each peripheral is sorted under at most one device. Inputs and outputs
            // form separate groups, and |= keeps both sorts running even after one reports a
            // change.
            foreach (var iter in devsSorted)
            {
                slaveDevs = visualItems
                    .Where(obj => obj.IsPeripheral && !obj.IsOutputPeripheral
                                  && obj.ConnectedItems.Contains(iter) && obj.ConnectedItems.IndexOf(iter) == 0)
                    .ToList();
                sorted |= SortLogElements(logParent, slaveDevs, iter);

                slaveDevs = visualItems
                    .Where(obj => obj.IsPeripheral && obj.IsOutputPeripheral
                                  && obj.ConnectedItems.Contains(iter) && obj.ConnectedItems.IndexOf(iter) == 0)
                    .ToList();
                sorted |= SortLogElements(logParent, slaveDevs, iter);
            }

            return sorted;
        }

        protected bool SortLogElements(ObjectVM logOwner, List<VisualItemVM> items, VisualItemVM devItem)
        {
            // Sorts the list in place with a comparer of up to four stages, where each later stage
            // runs only when the earlier ones reach no decision.
            items.Sort(
                (item1, item2) =>
                {
                    if (devItem != null)
                    {
                        var visLeft = devItem.LogicalElementVM.LogicalConnectorsVM.FirstOrDefault(
                              obj => obj.LinkedConnectorVM != null &&
                                     obj.VisualWiringConnectorVM != null &&
                                     obj.LinkedConnectorVM.LogicalElementVM == item1.LogicalElementVM);
                        var visRight = devItem.LogicalElementVM.LogicalConnectorsVM.FirstOrDefault(
                              obj => obj.LinkedConnectorVM != null &&
                                     obj.VisualWiringConnectorVM != null &&
                                     obj.LinkedConnectorVM.LogicalElementVM == item2.LogicalElementVM);
                        // Wiring position decides only between connectors of different signal
                        // types. For example, an item wired at AbsLeft 40 goes before one wired at
                        // 120.
                        if (visLeft != null && visRight != null &&
                            visLeft.SignalType != visRight.SignalType)
                        {
                            var res = visLeft.VisualWiringConnectorVM.AbsLeft.CompareTo(
                                        visRight.VisualWiringConnectorVM.AbsLeft);
                            if (res != 0)
                                return res;
                        }
                    }

                    if (item1 != item2)
                    {
                        VisualItemVM newElement = null;
                        VisualItemVM otherElement = null;
                        if (_newElements.Contains(item1.LogicalElementVM))
                        {
                            newElement = item1;
                            otherElement = item2;
                        }
                        // When both items are new, newElement and otherElement both reset to null,
                        // so neither gets precedence. When only item2 is new, item1 becomes the
                        // other element.
                        if (_newElements.Contains(item2.LogicalElementVM))
                        {
                            newElement = newElement != null ? null : item2;
                            otherElement = newElement != null ? item1 : null;
                        }
                        if (newElement != null)
                        {
                            if (devItem != null && newElement.IsOverlappingWith(devItem))
                                return newElement == item1 ? -1 : 1;

                            if (otherElement != null)
                            {
                                // The new element goes first when it overlaps the device or lies
                                // more than one canvas grid square above or below the other item.
                                // For example, with a square of 10, a bottom at 50 against a top
                                // at 65 qualifies, since 50 < 55.
                                var maxDist = PropertiesProvider.CanvasCurrentSquareSize;
                                if (newElement.BoundingBox.Bottom < otherElement.BoundingBox.Top - maxDist ||
                                    newElement.BoundingBox.Top > otherElement.BoundingBox.Bottom + maxDist)
                                {
                                    return newElement == item1 ? -1 : 1;
                                }
                            }
                        }
                    }

                    // Otherwise the horizontal position on the canvas decides.
                    var res2 = item1.AbsLeft.CompareTo(item2.AbsLeft);
                    if (res2 != 0)
                        return res2;

                    if (item1 != item2)
                    {
                        // At equal position, an element in the dirty list goes ahead.
                        if (_dirtyElements.Contains(item1.LogicalElementVM))
                            return -1;
                        if (_dirtyElements.Contains(item2.LogicalElementVM))
                            return 1;
                    }

                    return 0;
                });

            // Writes the sorted order back through DeviceRestructure, whose result becomes this
            // method's result.
            var logElements = items.Select(obj => obj.LogicalElementVM).ToList();
            return DeviceRestructure.SortLogElements(logOwner, logElements);
        }
    }
}
