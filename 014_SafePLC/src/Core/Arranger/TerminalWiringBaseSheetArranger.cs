using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Windows;

namespace SafePLC.Core.Arranger
{
    /// <summary>
    /// Arranges a terminal-wiring sheet as a three-row grid. Control modules sit in the middle row,
    /// with their input peripherals above and output peripherals below. Peripherals that no module
    /// on the sheet claims go in a last column. Logical links of elements that move in from another
    /// sheet are restored after the move.
    /// </summary>
    class TerminalWiringBaseSheetArranger : SheetArranger
    {
        /// <summary>
        /// We're going to temporarily store the pairs of logical connectors
        /// because we will disconnect the logical connections.  We then
        /// restore the logical connections after we're done.
        /// </summary>
        Dictionary<LogicalConnectorVM, LogicalConnectorVM>
            _logConPairs = new Dictionary<LogicalConnectorVM, LogicalConnectorVM>();

        /// <summary>
        /// Protected, so only derived arrangers build this; the sheet is passed to the base
        /// arranger.
        /// </summary>
        protected TerminalWiringBaseSheetArranger(SheetVM sheet)
            : base(sheet) { }

        /// <summary>
        /// When a box is added, its related items on this sheet are added too, so a device never
        /// lands without its peripherals and a peripheral never lands without its device.
        /// </summary>
        protected override void OnBoxAdded(BoxElement boxElement, bool isDirty)
        {
            var ibe = boxElement as ItemBoxElement;

            if (ibe != null)
            {
                if (ibe.Element.IsDevice)
                {
                    // Also add peripheral elements that aren't sheet elements
                    // themselves yet but there is a device that is on the 
                    // current sheet that's connected to the peripherals.
                    //
                    ibe.Element.ConnectedElements
                        .Where(obj => obj.ParentSheetVM == SheetVM)
                        .ToList()
                        .ForEach(obj =>
                        {
                            // Only connected elements already on this sheet are pulled in;
                            // elements on other sheets stay where they are.
                            AddElement(obj.LogicalElementVM, isDirty);
                        });
                }
                else
                {
                    // Add peripheral elements whose connected device is in the
                    // current sheet.  Dirty is set to false.
                    // The Non-dirty peripheral elements will be inserted in
                    // the OnBuildArranger method later.
                    //
                    VisualItemVM connectedDevice = ((VisualItemVM)ibe.Element).ConnectedItems
                        .FirstOrDefault(obj => obj.IsDevice && obj.ParentSheetVM == SheetVM);

                    if (connectedDevice != null)
                    {
                        AddElement(connectedDevice, isDirty, false);
                    }
                }
            }

            base.OnBoxAdded(boxElement, isDirty);
        }

        /// <summary>
        /// Builds the layout from _boxElements. Only the first master or complex device is used,
        /// and it goes before all slaves. With no devices, only the orphan column can be filled.
        /// </summary>
        protected override void OnBuildArranger(RootBoxElement rootBoxElement, bool isAutoArrange)
        {
            // Master Module
            ItemBoxElement masterModuleBox = _boxElements
                .FirstOrDefault(obj => obj.Element.IsMasterOrComplexDev);

            // Slave modules list
            var slaveModuleBoxs =
                _boxElements.Where(obj => obj.Element.IsSlave).ToList();

            // List that holds device boxes that have something to do with
            // the sheet.
            List<ItemBoxElement> devBoxslist = new List<ItemBoxElement>();

            if (masterModuleBox != null)
            {
                devBoxslist.Add(masterModuleBox);
            }

            // Slave modules list
            devBoxslist.AddRange(slaveModuleBoxs);

            // Root panel will be filled in horizontally.
            rootBoxElement.IsHorizontal = true;

            // This whole sheet will be composed of a grid with fixed
            // 3 rows.  The number of columns will depend on the number
            // of device boxes and its peripherals.
            //
            GridPanelBoxElement rootGridPanelBoxElement
                = new GridPanelBoxElement();
            // Row 0 holds inputs, row 1 holds devices and spacers, and row 2 holds outputs.
            // Columns are added later with AddCol.
            rootGridPanelBoxElement.SetRowCol(3, 1);

            // We're gonna add columns as we create new devices and their peripherals
            int nextCol = 0;

            // Initialize the root grid panel.
            rootBoxElement.AddChild(rootGridPanelBoxElement);

            // Guarded because First throws on an empty list.
            if (devBoxslist.Count != 0)
            {
                // The first device box will be aligned at the center
                devBoxslist.First().SheetAlignV = BoxVAlignment.eCenter;
            }

            // This is a list for elements that are the peripherals that
            // are acting as kickable
            List<ItemBoxElement> kickables = new List<ItemBoxElement>();

            // This is a list for peripherals we handled.
            List<VisualItemVM> handledPeripherals =
                new List<VisualItemVM>();

            // Devices are visited master first, so a peripheral wired to several devices is placed
            // under the first device that claims it.
            foreach (ItemBoxElement devBox in devBoxslist)
            {
                // List of this device's peripherals
                List<VisualItemVM> peripherals
                    = ((VisualItemVM)devBox.Element).ConnectedItems.Where(obj =>
                        {
                            // Only peripherals that have a box on this sheet are kept. Except
                            // drops any peripheral an earlier device already took, so no box is
                            // placed twice.
                            return _boxElements.Any(obj2 => obj2.Element == obj);
                        })
                        .Except(handledPeripherals)
                        .ToList();

                // Guarded because First throws when no peripherals are left.
                if (peripherals.Count != 0)
                {
                    // Every peripheral is sorted by its index in the first peripheral's owner.
                    // IndexOf gives -1 for a peripheral that has another owner, so such items sort
                    // ahead of the rest.
                    ObjectVM peripOwner = peripherals.First().LogicalElementVM.ParentVM;

                    // Sort the peripherals according to the order of the
                    // logical elements inside the peripheral's container.
                    //
                    peripherals.Sort((item1, item2) =>
                    {
                        return peripOwner.ChildrenVM
                                    .IndexOf(item1.LogicalElementVM)
                                    .CompareTo(peripOwner.ChildrenVM
                                    .IndexOf(item2.LogicalElementVM));
                    });
                }

                // Recorded before layout so that later devices and the orphan column skip these
                // peripherals.
                handledPeripherals.AddRange(peripherals);

                // Set the isItemKickable to be true meaning the peripheral
                // elements will be aligned in the middle, instead of on top
                // next to the device box.
                devBox.IsItemKickable = true;

                // Add kickables to the device box.
                _boxElements
                    .Where(obj => !kickables.Contains(obj) &&
                        peripherals.Contains(obj.Element))
                    .ToList()
                    .ForEach(obj => devBox.AddKickable(obj));

                // Accumulate kickable list
                kickables.AddRange(devBox.Kickables);

                // We first insert the dirty peripherals because the user has
                // moved them around with the mouse.  We don't want to lose
                // their business.
                //
                if (isAutoArrange && devBox.IsDirty)
                {
                    // Stacking the input peripherals on the left of the
                    // device box
                    //
                    StackPanelBoxElement leftInpStack = new StackPanelBoxElement(true);
                    // Only a dirty device under auto-arrange gets this explicit layout, with
                    // inputs in row 0 and outputs in row 2 of the device's own column.
                    rootGridPanelBoxElement.SetAt(0, nextCol, leftInpStack);

                    foreach (var peripIter in
                        peripherals.Where(obj => !obj.IsOutputPeripheral))
                    {
                        ItemBoxElement peripBox = _boxElements
                            .FirstOrDefault(obj => obj.Element == peripIter);

                        // A peripheral without a box is skipped instead of adding a null child.
                        if (peripBox != null)
                        {
                            leftInpStack.AddChild(peripBox);
                        }
                    }

                    // Setting margins of the device box so that it's aligned
                    // in the middle of the sheet.
                    //
                    devBox.SetMargin(0, 4, 0, 4);

                    // Insert the device box in the middle of the sheet.
                    //
                    rootGridPanelBoxElement.SetAt(1, nextCol, devBox);

                    // Stacking the ouput peripherals on the right of the
                    // device box
                    //
                    StackPanelBoxElement rightInpStack = new StackPanelBoxElement(true);
                    // Outputs go in row 2, below the device.
                    rootGridPanelBoxElement.SetAt(2, nextCol, rightInpStack);

                    foreach (var peripIter in
                        peripherals.Where(obj => obj.IsOutputPeripheral))
                    {
                        ItemBoxElement peripBox = _boxElements
                            .FirstOrDefault(obj => obj.Element == peripIter);

                        if (peripBox != null)
                        {
                            rightInpStack.AddChild(peripBox);
                        }
                    }
                }
                else
                {
                    // Setting margins of the device box so that it's aligned
                    // in the middle of the sheet.
                    //
                    devBox.SetMargin(0, 4, 0, 4);

                    // Insert the device box to the non-dirty items box
                    var ndiBe = new NonDirtyItemsBoxElement(devBox);

                    // Insert the device box in the middle of the sheet.
                    //
                    rootGridPanelBoxElement.SetAt(1, nextCol, ndiBe);

                    // Add peripherals to the non-dirty items box element.
                    foreach (var peripIter in peripherals)
                    {
                        // On the non-dirty path, inputs and outputs both go into the one non-dirty
                        // box, with the device in row 1.
                        var peripBox = _boxElements.FirstOrDefault(obj => obj.Element == peripIter);

                        if (peripBox != null)
                        {
                            ndiBe.AddChild(peripBox);
                        }
                    }
                }

                // Spacers go only between devices, never after the last one. Each gap adds two
                // columns, a spacer column and the next device column. For example, three devices
                // use columns 0, 2 and 4, with spacers in 1 and 3.
                if (devBox != devBoxslist.Last())
                {
                    nextCol = rootGridPanelBoxElement.AddCol();

                    // insert an empty box on the 2nd row
                    //
                    rootGridPanelBoxElement.SetAt(1, nextCol,
                        new EmptyBoxElement(
                            new Size(Square, Square)));

                    nextCol = rootGridPanelBoxElement.AddCol();
                }
            }

            // Get the rest of the peripherals that do not have devices
            // associated with.  These peripherals need to be stacked
            // in a virtual DIN rail.  Keep in mind that this is virtual
            // because we don't physical DIN rail model that we can insert.
            var restOfDevs = _boxElements.Where(obj =>
                {
                    // - Is not a device.
                    // - Is not a helper
                    // - Is not a handled peripheral.
                    return obj.Element.IsDevice == false &&
                        obj.IsHelper == false &&
                        handledPeripherals.Contains(obj.Element) == false;
                })
                .ToList();

            // Insert the rest of the orphand peripherals to the current sheet 
            // in vertical column.  These are peripherals that are not 
            // connected to device.
            //
            if (restOfDevs.Count != 0)
            {
                // The orphan column always sits after a spacer column, so it is two columns past
                // the last device column.
                nextCol = rootGridPanelBoxElement.AddCol();

                // insert an empty box on the 2nd row
                //
                rootGridPanelBoxElement.SetAt(1, nextCol,
                    new EmptyBoxElement(
                        new Size(Square, Square)));

                nextCol = rootGridPanelBoxElement.AddCol();

                // Stacking the non-output peripherals at the top of the
                // virtual DIN rail.
                //
                StackPanelBoxElement topStackBox = new StackPanelBoxElement(true);
                rootGridPanelBoxElement.SetAt(0, nextCol, topStackBox);

                // Peripherals that are not outputs go in the top row, matching the input row of
                // the device columns.
                restOfDevs.Where(obj => obj.Element.IsOutputPeripheral == false)
                    .ToList()
                    .ForEach(obj => topStackBox.AddChild(obj));

                // Insert a spacer in the middle row of the virtual DIN rail.
                //
                rootGridPanelBoxElement.SetAt(1, nextCol, new EmptyBoxElement(new Size(Square, Square * 3.0)));

                // Stacking the output peripherals at the bottom of the
                // virtual DIN rail.
                //
                StackPanelBoxElement botStackBox = new StackPanelBoxElement(true);
                rootGridPanelBoxElement.SetAt(2, nextCol, botStackBox);

                restOfDevs.Where(obj => obj.Element.IsOutputPeripheral)
                    .ToList()
                    .ForEach(obj => botStackBox.AddChild(obj));
            }
        }

        /// <summary>
        /// Runs before elements move between sheets and remembers their logical links so they can
        /// be restored afterwards.
        /// </summary>
        protected override void OnArrangePreMove()
        {
            base.OnArrangePreMove();

            // Clear the logcon dictionary
            _logConPairs.Clear();

            // list of box elements from other sheets
            var otherSheetElement =
                _boxElements.Where(obj => obj.Element.ParentSheetVM != SheetVM).ToList();

            // If we have device boxes from other sheets.
            // - Mark all the boxes as dirty because we are
            //   moving this box to another sheet.  And, so it needs to be
            //   relocated to best spot on this sheet.
            //
            if (otherSheetElement.Count != 0)
            {
                // Elements from another sheet are marked dirty so the build step places them
                // explicitly instead of keeping a non-dirty position.
                foreach (var obj in otherSheetElement)
                {
                    obj.IsDirty = true;

                    // Only connectors that are currently linked are stored, keyed by the connector
                    // of the moving element. The indexer overwrites, so a repeated connector keeps
                    // its latest partner.
                    obj.Element.LogicalElementVM.LogicalConnectorsVM
                        .Where(obj2 => obj2.LinkedConnectorVM != null)
                        .ToList()
                        .ForEach(obj2 => _logConPairs[obj2] = obj2.LinkedConnectorVM);
                }
            }
        }

        /// <summary>
        /// Relinks stored pairs before the base post-move step runs.
        /// </summary>
        protected override void OnArrangePostMove()
        {
            // Restore all the erstwhile linked logical connectors
            //
            // Go through the stored logical connector pairs.
            // - l-connector1 is connected to l-connector2's electricity
            //   model.
            // - electricity is shared between 2 connectors at all times.
            // - l-connector1 is going to be attached into the new electricity
            //   as l-connector1 and l-connector2's electricity model is not
            //   changed.
            //
            foreach (var iter in _logConPairs)
            {
                // Only pairs whose link was broken by the move are relinked; a pair that is still
                // linked is left alone.
                if (iter.Key.LinkedConnectorVM == null)
                {
                    // If lconn key is for device, lconn value is for
                    // pl-io/pl-function.
                    if (iter.Key.ParentLogicalElementVM.IsDevice)
                    {
                        // The call is always made on the non-device connector, with the device
                        // connector as the argument, so the two branches mirror each other.
                        iter.Value.ConnectToDeviceConnector(iter.Key, false);
                    }
                    else
                    {
                        iter.Key.ConnectToDeviceConnector(iter.Value, false);
                    }
                }
            }

            base.OnArrangePostMove();
        }

        /// <summary>
        /// Narrows conSets in place to the sets the auto-arrange must rebuild; all other sets are
        /// dropped before the base runs.
        /// </summary>
        protected override void OnPreCreateBuilders(List<ConnectorSet> conSets)
        {
            // List of connectors visualizer that are "dirty," meaning they are
            // causing the reason why we are auto-arranging the sheet.
            //
            var dirtyItems =
                _boxElements
                    .Where(obj => obj.IsDirty || obj.IsHelper)
                    .Select(obj => obj.Element)
                    .OfType<VisualItemVM>();

            // Get the connector sets that are involved in the dirty items.
            var dirtyCons = 
                conSets.Where(obj =>
                    obj.ElementsWithLog.Any(obj2 => dirtyItems.Contains(obj2))).ToList();

            // Get connector sets that have single connector.  These are 
            // the sets that are connected to the IO - devices that do not
            // have visual counter parts.
            //
            dirtyCons.AddRange(
                conSets.Where(obj => obj.ConnectorsVM.Count() == 1)
                    .Except(dirtyCons));

            // Get the rest of the non-dirty connectors to be added to the 
            // dirty connectors by checking the names - meaning they are of
            // the same name (A1, A2, B1, B2 etc.)
            //
            foreach (var iter in conSets.Where(obj => obj.ConnectorsVM.Count() == 1).Except(dirtyCons))
            {
                // A single-connector set is kept when a set with the same name is already
                // selected.
                if (dirtyCons.Any(obj => obj.Name == iter.Name))
                {
                    dirtyCons.Add(iter);
                }
            }

            // Add the rest of the terminal connectors to the new connector
            // set.
            //
            dirtyCons.AddRange(conSets.Where(obj => obj.Name == ConnectorSet.TerminalType)
                .Except(dirtyCons));

            // Repopulate the IO set with the dirty
            conSets.Clear();
            // The caller's list itself is replaced, so it holds only the selected sets.
            conSets.AddRange(dirtyCons);

            base.OnPreCreateBuilders(conSets);
        }
    }
}
