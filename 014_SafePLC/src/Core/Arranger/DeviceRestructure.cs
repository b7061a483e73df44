/*
 * Reorders a device's wiring-scheme peripherals and spreads visual items over the sheets of one
 * owner. RestructureDevice sorts a device's input and output peripherals separately by where they
 * attach to the device. SortLogElements then copies that order into the logical tree and uses
 * SortLogElementChildren to pull each element's own connected elements in behind it.
 * CompressedArrangeDevToSheet fills sheets one at a time. Each SheetArranger returns what did not
 * fit, the next reused or newly created sheet takes that overflow, and unused sheets are deleted
 * at the end.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.Core.Observers;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

#endregion Imports

namespace SafePLC.Core.Arranger
{
    //=======================================================================
    internal class DeviceRestructure
    {
        public static void RestructureDevice(LogicalDeviceVM logDevice)
        {
            // Dummy devices are skipped, so nothing is sorted or marked dirty.
            if (logDevice.IsDummyDevice)
                return;

            // Only the wiring-scheme visual is used; without one the method does nothing.
            var devViz = (VisualItemVM)logDevice.GetVisualElementForSchemeType(SchemeTypeM.Wiring);

            if (devViz != null)
            {
                // Only items whose primary device is this one are reordered. Inputs and outputs
                // are sorted as separate groups, so each keeps its own contiguous block in the
                // logical tree.
                var inItems = devViz.ConnectedItems.Where(obj => !obj.IsOutputPeripheral && obj.PrimaryConnectedDevice == devViz)
                    .ToList();

                SortItems(devViz, inItems);

                var outItems = devViz.ConnectedItems.Where(obj => obj.IsOutputPeripheral && obj.PrimaryConnectedDevice == devViz)
                    .ToList();

                SortItems(devViz, outItems);
                
                // Raised once, after both groups are sorted, so the device is redrawn with the
                // final order.
                VisualUpdateDispatcher.Singleton.RaiseEvent(devViz.LogicalElementVM, VisualUpdateDispatcher.EventDirty);
            }
        }

        //-------------------------------------------------------------------
        public static bool CompressedArrangeDevToSheet(SheetVM actSheet, IEnumerable<LogicalElementVM> logElements)
        {
            var actScheme = actSheet.ParentAsScheme;
            // These are the scheme's sheets that share the active sheet's owner, in child order.
            // The first of them is always the starting page, whichever sheet was active.
            var allSheets = actScheme.ChildrenVM.OfType<SheetVM>().Where(obj => obj.Owner == actSheet.Owner).ToList();

            var firstSheet = allSheets.First();
            // The remaining sheets form a pool of pages to reuse; any left unused are deleted
            // further down.
            allSheets.Remove(firstSheet);

            var sArrangerList = new List<SheetArranger>();

            var arranger = SheetArranger.Create(firstSheet);
            sArrangerList.Add(arranger);

            // Terminals are left out of the layout and cleaned up separately below.
            logElements.Select(obj => obj.GetVisualElementForSchemeType(actScheme.SchemeType))
                .Where(obj => obj != null && !obj.IsTerminal)
                .OfType<VisualItemVM>()
                .Select(obj => new ItemBoxElement(obj))
                .ToList()
                .ForEach(obj => arranger.AddBoxElement(obj));

            // SetupArranger returns the box elements that did not fit on this sheet; an empty list
            // ends the loop.
            var empty = arranger.SetupArranger(true);

            // Example: 25 items on sheets that hold 10 each. The first sheet overflows 15, the
            // second takes 10 and overflows 5, and the third takes the last 5.
            while (empty.Count != 0)
            {
                SheetVM newSheet;

                if (allSheets.Count != 0)
                {
                    newSheet = allSheets.First();
                    allSheets.Remove(newSheet);
                }
                else
                {
                    // The new sheet copies the owner so it joins the same group of pages.
                    newSheet = new SheetVM { Owner = arranger.SheetVM.Owner };
                    actScheme.AttachChild(newSheet, false);
                }
                    
                arranger = SheetArranger.Create(newSheet);
                sArrangerList.Add(arranger);

                empty.ForEach(obj => arranger.AddBoxElement(obj));
                empty = arranger.SetupArranger(true);
            }

            // Each phase runs over every sheet before the next phase starts.
            sArrangerList.ForEach(obj => obj.Arrange());
            sArrangerList.ForEach(obj => obj.PreInitialize());
            sArrangerList.ForEach(obj => obj.PostSetupArranger());
            sArrangerList.ForEach(obj => obj.UpdateConnections());

            // Pool sheets that were never needed are removed.
            allSheets.ForEach(obj => obj.DoDelete());

            // remove empty terminals
            actScheme.GetAllDescendantsAs<VisualItemVM>()
                .Where(obj => obj.IsTerminal && obj.ConnectionsVM.Count == 0 && obj.ParentSheetOwner == actSheet.Owner)
                .ToList()
                .ForEach(obj => obj.DoDelete());

            // update all titles
            actScheme.SheetsVM.ForEach(sheet => (sheet).RaiseAllNamesProperties());

            return true;
        }

		//-------------------------------------------------------------------
        protected static void SortItems(VisualItemVM device, List<VisualItemVM> items)
        {
            // Bus groups are ordered by walking the SDBus chain from item1: each output connector
            // leads to the next item. If the chain reaches item2's input, item1 sorts first;
            // otherwise it sorts after.
            items.Sort((item1, item2) =>
                           {
                               if (item1.IsSDBusGroup && item2.IsSDBusGroup)
                               {
                                   if (item1 == item2)
                                       return 0;

                                   var initCon = item2.GetAllConnectors().FirstOrDefault(obj => obj.ConnectionType == "SDBus" && obj.IsInput);
                                   
                                   for (var item = item1; item != null; )
                                   {
                                       var outCon = item.GetAllConnectors().FirstOrDefault(obj => obj.ConnectionType == "SDBus" && !obj.IsInput);

                                       // A missing connection ends the chain without meeting
                                       // item2.
                                       if (outCon.ConnectionVM == null)
                                           break;

                                       var inCon = outCon.ConnectionVM.GetOtherSideOf(outCon, true).First();
                                       if (inCon == initCon)
                                           return -1;

                                       item = inCon.ParentVisualItemVM;
                                   }

                                   return 1;
                               }

                               // Expects a two-ended connection to the device; an item without one
                               // is placed after the items that have one.
                               var con = item1.ConnectionsVM.FirstOrDefault(obj => obj.Connectors.Count() == 2 && obj.ConnectedRealItems.Contains(device));
                               // Two items that both lack a connection to the device compare
                               // equal. One that lacks it sorts after one that has it.
                               if (con == null)
                                   return item2.ConnectionsVM.Any(obj => obj.Connectors.Count() == 2 && obj.ConnectedRealItems.Contains(device)) ? 1 : 0;
                               var obj1 = con.Connectors.First(obj => obj.ParentVisualItemVM == item1);
                               // obj1 becomes the connector at the far end, on the device. Items
                               // are ordered by the horizontal position of those device pins, e.g.
                               // the pin at AbsLeft 40 comes before the one at 120.
                               obj1 = con.GetOtherSideOf(obj1, true).FirstOrDefault();

                               con = item2.ConnectionsVM.FirstOrDefault(obj => obj.Connectors.Count() == 2 && obj.ConnectedRealItems.Contains(device));
                               if (con == null)
                                   return -1;
                               var obj2 = con.Connectors.First(obj => obj.ParentVisualItemVM == item2);
                               obj2 = con.GetOtherSideOf(obj2, true).FirstOrDefault();

                               return obj1.AbsLeft.CompareTo(obj2.AbsLeft);
                           });

            // The sorted order is applied to the children of the device's peripheral parent.
            var logDev = device.LogicalElementVM.PeripheralParent;
            var devItems = items.Select(obj => obj.LogicalElementVM).ToList();
            SortLogElements(logDev, devItems);
        }

		//-------------------------------------------------------------------
        public static bool SortLogElements(ObjectVM logOwner, List<LogicalElementVM> sortedLogItems)
        {
            var isChanged = false;

            if (sortedLogItems.Count != 0)
            {
                // item1st is the lowest current index among the items. The items are packed
                // contiguously from there, e.g. items at 5, 2 and 7 end up at 2, 3 and 4 in sorted
                // order.
                var item1st = logOwner.ChildrenVM.Count - 1;
                sortedLogItems.ForEach(obj => item1st = Math.Min(item1st, logOwner.ChildrenVM.IndexOf(obj)));

                for (var i = 0; i < sortedLogItems.Count; i++)
                {
                    var logElemenList = sortedLogItems[i];

                    var oldIndex = logOwner.ChildrenVM.IndexOf(logElemenList);
                    var newIndex = item1st + i;

                    // An item is moved only when out of place, and it goes in front of whatever
                    // currently fills its target slot.
                    if (oldIndex != newIndex)
                    {
                        isChanged = true;
                        var oldLogElem = (ElementObjectVM) logOwner.ChildrenVM[newIndex];
                        logOwner.MoveChildBeforeChild(logElemenList, oldLogElem);
                    }
                }

                // Outside the logical tree root, each element's connected sub-elements are also
                // reordered under its peripheral parent.
                if (!(logOwner is LogicalTreeVM))
                {
                    foreach (var logElement in sortedLogItems)
                    {
                        var logDev = logElement.PeripheralParent;
                        isChanged |= SortLogElementChildren(logDev, logElement);
                    }
                }
            }

            return isChanged;
        }
        /// <summary>
        /// Places the elements that belong to logElement right after it in logOwner's children, in
        /// ConnectedElementsVM order, and reports whether anything moved. If logElement is the
        /// owner itself, insertion starts after the last logical connector, or at the end if there
        /// is none.
        /// </summary>
        public static bool SortLogElementChildren(LogicalElementVM logOwner, LogicalElementVM logElement)
        {
            var isChanged = false;
            int index;
            if (logOwner != logElement)
            {
                index = logOwner.ChildrenVM.IndexOf(logElement) + 1;
            }
            else
            {
                var lastConn = logOwner.ChildrenVM.LastOrDefault(obj => obj is LogicalConnectorVM);
                if (lastConn != null)
                {
                    index = logOwner.ChildrenVM.IndexOf(lastConn) + 1;
                }
                else
                {
                    index = logOwner.ChildrenVM.Count;
                }
            }

            foreach (var logConnected in logElement.ConnectedElementsVM)
            {
                if (!(logConnected is LogicalDeviceVM))
                {
                    // An element counts as belonging to logElement only when logElement is its
                    // first connected element. Devices and logical children are skipped.
                    if (logConnected.ConnectedElementsVM.FirstOrDefault() == logElement)
                    {
                        var logItem = logConnected as LogicalItemVM;
                        if (logItem == null || !logItem.IsLogicalChild)
                        {
                            var oldListIndex = logOwner.ChildrenVM.IndexOf(logConnected);
                            if (index != oldListIndex)
                            {
                                isChanged = true;

                                var oldLogElem = logOwner.ChildrenVM[index - 1];
                                logOwner.MoveChildAfterChild(logConnected, oldLogElem);

                                // An element taken from before the slot shifts later entries back
                                // by one, so the slot moves back with them.
                                if (oldListIndex < index)
                                    index--;
                            }

                            // The next belonging element goes directly after this one.
                            index++;
                        }
                    }
                }
            }

            return isChanged;
        }
    }
}
