/*
 * Keeps an encoder-combination item's axis assignment in step with its connections to a device.
 * Entry points are the drop, the "IDP_AXIS_AND_DEVICE_FOR_ENCODER_COMB" property, connector
 * changes and detaching. ConnectEncoderCombination picks a device and axis from its arguments,
 * from a visual overlap on the active sheet, or from a user dialog. It then wires the item's
 * encoder children to the device connectors named by the matching EncoderCombinationM.
 * CalculatePossibleAxisNumbersFromConnections reads back which axis the resulting wiring
 * represents, and that value is stored in the model through AxisNumber. After most changes the
 * master or complex parent device is told to refresh its free-encoder-combination bookkeeping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document.Base;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// Logical item whose LogicalChildren are encoder peripherals; its identity on a device is the
    /// pair (owner device, AxisNumber), with -1 meaning no axis.
    /// </summary>
    internal class LogicalEncoderCombItemVM : LogicalItemVM
    {

        #region Constructor

        public LogicalEncoderCombItemVM(LogicalEncoderCombItemM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview)
            : base(model, modelToViewModelMap, isPreview)
        { }

        #endregion

        #region Public Properties

        /// <summary>
        /// Casts Model on every access, so a model of any other type raises InvalidCastException
        /// here.
        /// </summary>
        public LogicalEncoderCombItemM ModelAsLogicalEncoderCombItemM
        {
            get
            {
                return (LogicalEncoderCombItemM)Model;
            }
        }

        public Int32 AxisNumber
        {
            get
            {
                return ModelAsLogicalEncoderCombItemM.AxisNumber;
            }
            // Setting the current value does nothing; otherwise the model is written first, then
            // AxisNumber change and the name properties are raised so bound displays re-read both.
            private set
            {
                if (value == ModelAsLogicalEncoderCombItemM.AxisNumber)
                    return;
                ModelAsLogicalEncoderCombItemM.AxisNumber = value;
                RaisePropertyChanged("AxisNumber");
                RaiseAllNamesProperties();
            }
        }

        /// <summary>
        /// Builds a device-based default name only while the item keeps its default name, or before
        /// DefaultProfileName was ever filled, and only when a connected owner device is found;
        /// otherwise base.Name is used.
        /// </summary>
        public override string Name
        {
            get
            {
                if (HasDefaultName || string.IsNullOrEmpty(DefaultProfileName))
                {
                    LogicalDeviceVM axisOwnerDev = GetAxisOwnerDevice();
                    if (axisOwnerDev != null)
                    {
						// The first replace keeps text up to the first ")" and the second drops
						// everything before the last "(", e.g. "Main (M1) x" becomes "(M1)"; a
						// name without parentheses passes through unchanged.
						string devName = System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(axisOwnerDev.Name, @"\).*", ")"), @".*\(", "(");
                       // The getter stores the composed text in DefaultProfileName, so after the
                       // first call only HasDefaultName keeps this branch active.
                       DefaultProfileName = LocalizationMgr.GetString(DefaultNameIDS, true) + " " + devName;
                        return DefaultProfileName;
                    }
                }
                return base.Name;
            }
        }

        public IEnumerable<LogicalItemVM> EncoderChildren
        {
            get
            {
                return ChildrenVMReadOnly.OfType<LogicalItemVM>().Where(item => item.IsLogTypeOf("EncoderPeripheral"));
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// If the current wiring already matches a free axis, the first such axis is taken without
        /// dialogs; otherwise drag-and-drop parameters steer ConnectEncoderCombination.
        /// </summary>
        public override bool OnDropped(IDictionary<string, object> customParams, bool autoConnectLogConnectors)
        {
            var possibleAxis = CalculatePossibleAxisNumbersFromConnections();

            if (possibleAxis.Any())
                AxisNumber = possibleAxis.First();
            else
            {
                LogicalDeviceVM deviceToConnect = null;

                if (customParams != null && customParams.ContainsKey("DeviceToConnect"))
                {
                    deviceToConnect = customParams["DeviceToConnect"] as LogicalDeviceVM;
                }

                Int32? axisNumber = null;

                if (customParams != null && customParams.ContainsKey("Axis"))
                {
                    // A value that is not a boxed int yields null, which makes
                    // ConnectEncoderCombination search for a device and axis itself.
                    axisNumber = customParams["Axis"] as Int32? ?? null;
                }

                bool findVisualIntersection = true;

                if (customParams != null && customParams.ContainsKey("FindVisualIntersection") && customParams["FindVisualIntersection"] is bool)
                {
                    findVisualIntersection = (bool)customParams["FindVisualIntersection"];
                }

                ConnectEncoderCombination(deviceToConnect, axisNumber, findVisualIntersection);
            }

            var masterOrComplexDevice = GetParentMasterOrComplexDevice();

            if (masterOrComplexDevice != null)
                masterOrComplexDevice.UpdateFreeEncoderCombinationsForResourceChecker();

            // Always passes false for autoConnectLogConnectors, whatever the caller supplied,
            // since connections are made above.
            return base.OnDropped(customParams, false);
        }

        /// <summary>
        /// Reacts to the combined property, which is either "None" or "&lt;device
        /// Guid&gt;:&lt;axis&gt;" with the axis in decimal or hex. Parse failures or an unknown
        /// device skip connecting and only refresh the parent device's bookkeeping.
        /// </summary>
        public void OnAxisPropertyChanged(string newValue)
        {
            Guid devGuid;
            int axisNumber;
            if (newValue != "None")
            {
                //Need to connect  to an axis
                int rightDotColon = newValue.IndexOf(':');
                // Requires a non-empty Guid part before the colon; a value starting with ':' is
                // ignored.
                if (rightDotColon > 0 && Guid.TryParse(newValue.Substring(0, rightDotColon), out devGuid))
                {
                    if (MathUtils.TryParseIntegerOrHexNumber(newValue.Substring(rightDotColon + 1), out axisNumber))
                    {
                        var logDev = RootDocument.LogicalTreeVM.GetFirstDescendant(obj => obj.Id == devGuid) as LogicalDeviceVM;

                        if (logDev != null)
                        {
                            // When this item already owns that axis on that device, the method
                            // returns before the bookkeeping refresh, so reselecting the same
                            // value changes nothing.
                            if (logDev.GetCurrentEncoderCombinationForAxis(axisNumber) != this)
                            {
                                ConnectEncoderCombination(logDev, axisNumber, true);
                            }
                            else
                                return;
                        }
                    }
                }
            }
            else
            {
                //need to disconnect
                foreach (var logCon in GetAllDescendantsAs<LogicalConnectorVM>())
                {
                    // "None" drops every connection of every descendant connector; AxisNumber
                    // itself is then updated through the connector-change path rather than here.
                    logCon.Disconnect();
                }
            }

            var masterOrComplexDevice = GetParentMasterOrComplexDevice();

            if (masterOrComplexDevice != null)
                masterOrComplexDevice.UpdateFreeEncoderCombinationsForResourceChecker();

        }

        /// <summary>
        /// Lists (device, axis) pairs for this item's LibraryId across the master or complex parent
        /// and its slaves. It returns null when there is no such parent. With allowReplace,
        /// occupied axes stay in the list. myIndex is the position of the pair this item holds, or
        /// -1.
        /// </summary>
        public List<Tuple<LogicalDeviceVM, int>> GetPossibleAxisAndDeviceForEncoderComb(bool letMeHere, out int myIndex, bool allowReplace = false)
        {
            myIndex = -1;

            var parentDev = GetParentMasterOrComplexDevice();

            if (parentDev == null)
                return null;

            var lstPossAxis = new List<Tuple<LogicalDeviceVM, int>>();

            // Slaves come first and the parent last; this order is the order shown in the
            // selection dialog and used by the visual lookups.
            var lstDevices = parentDev.SlaveChildren.ToList();

            lstDevices.Add(parentDev);

            foreach (var device in lstDevices)
            {
                // Without allowReplace, only combinations whose device connectors are free are
                // considered; letMeHere passes this item so its own connectors can be taken into
                // account.
                var listOfPossibleAxis = (allowReplace ? device.GetValidEncoderCombinations().Where(comb => comb.Id == LibraryId) : device.GetValidEncoderCombinationsWithFreeDevConnectors(letMeHere ? this : null).Where(comb => comb.Id == LibraryId)).Select(comb => comb.AxisNumber);

                if (listOfPossibleAxis.Any())
                {
                    lstPossAxis.AddRange(listOfPossibleAxis.Select(i => new Tuple<LogicalDeviceVM, int>(device, i)));
                }
            }

            Tuple<LogicalDeviceVM, int> myPair = null; //this should store myself, if this is not a item dropped

            // Iterates a snapshot because pairs are removed from lstPossAxis inside the loop.
            var arrDevAndAxis = lstPossAxis.ToArray();

            for (int i = 0; i < arrDevAndAxis.Length; i++)
            {
                var tuple = arrDevAndAxis[i];

                var dev = tuple.Item1;

                var axis = tuple.Item2;

                var encComb = dev.GetCurrentEncoderCombinationForAxis(axis);

                // Example: parent axes 1 and 2, this item on 1, another on 2, allowReplace false.
                // letMeHere true gives [(parent,1)] with myIndex 0; letMeHere false removes both,
                // giving [] and myIndex -1.
                if (encComb == this) //If this encoder is in the list, this is automaticall free
                {
                    myPair = arrDevAndAxis[i];

                    if (letMeHere)
                        continue; //We can equals to another encoderComb 
                }

                if (encComb != null && !allowReplace)
                    lstPossAxis.Remove(arrDevAndAxis[i]);
            }

            //Calculate myIndex

            if (myPair != null)
            {
                // Tuple equality is by value, so IndexOf finds the recorded pair even though it is
                // looked up in a different list instance.
                myIndex = lstPossAxis.IndexOf(myPair);
            }

            return lstPossAxis;
        }

        /// <summary>
        /// Called after connector changes. A deleting item drops to -1. A still-valid current axis
        /// is kept without refreshing the parent, and otherwise the first valid axis or -1 is
        /// taken.
        /// </summary>
        public void OnEncoderConnectorChanged()
        {
            if (IsDeletingMe)
            {
                AxisNumber = -1;
                return;
            }

            //Auto fix encoder with no axis
            var possibleAxis = CalculatePossibleAxisNumbersFromConnections();

            if (possibleAxis.Contains(AxisNumber))
                return;

            AxisNumber = possibleAxis.Any() ? possibleAxis.First() : -1;

            var masterOrComplexDevice = GetParentMasterOrComplexDevice();

            if (masterOrComplexDevice != null)
                masterOrComplexDevice.UpdateFreeEncoderCombinationsForResourceChecker();
        }

        /// <summary>
        /// This method tries to find in which device this encoder is
        /// </summary>
        /// <returns></returns>
        public LogicalDeviceVM GetAxisOwnerDevice()
        {
            LogicalDeviceVM retVal = null;

            // Only enabled, linked descendant connectors count; the first one whose partner
            // belongs directly to a LogicalDeviceVM decides, and later matches are ignored.
            foreach (var logCon in GetAllDescendantsAs<LogicalConnectorVM>().Where(logCon => logCon.LinkedConnectorVM != null && logCon.IsEnabled))
            {
                var dev = logCon.LinkedConnectorVM.ParentVM as LogicalDeviceVM;

                if (dev != null && retVal == null)
                    retVal = dev;
            }

            return retVal;
        }

        public string GetAxisTranslation()
        {
            // Without a library element the plain axis text is used; ids starting with
            // "IDE_Analog_Analog" get the analog axis text.
            if (ModelAsLogicalEncoderCombItemM.LibraryLogElement != null)
            {
                if (ModelAsLogicalEncoderCombItemM.LibraryLogElement.Id.StartsWith("IDE_Analog_Analog"))
                {
                    return LocalizationMgr.GetString("IDS_Analog_Axis", true);
                }
            }
            return LocalizationMgr.GetString("IDS_Axis", true);
        }

        /// <summary>
        /// Extra veto on user deletion set through SetCanBeDeleted; it can only narrow what the
        /// base allows, never widen it.
        /// </summary>
        private bool _canBeDeleted = true;
        public override bool CanBeDeletedByUser
        {
            get
            {
                return base.CanBeDeletedByUser && _canBeDeleted;
            }
        }

        internal void SetCanBeDeleted(bool canBeDeleted)
        {
            _canBeDeleted = canBeDeleted;
        }

        #endregion

        #region Protected Methods

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Undo/redo restores the stored property value, so reacting here would rerun
            // connecting and dialogs on top of the restored state.
            if (UndoRoot.Current.IsUndoingOrRedoing)
                return;

            if (propertyName == "IDP_AXIS_AND_DEVICE_FOR_ENCODER_COMB")
            {
                OnAxisPropertyChanged((string)this["IDP_AXIS_AND_DEVICE_FOR_ENCODER_COMB"]);
            }
        }

        protected override void OnDetached(ObjectVM oldParent)
        {
            base.OnDetached(oldParent);

            var oldParentLogElement = oldParent as LogicalElementVM;

            // The device is looked up from the old parent because the item has just left it and
            // that device's free-axis bookkeeping is what changed.
            var dev = oldParentLogElement != null ? oldParentLogElement.GetParentMasterOrComplexDevice() : null;

            if (dev != null)
                dev.UpdateFreeEncoderCombinationsForResourceChecker();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Steps run in a fixed order: free own connectors, choose a target, find the combination
        /// model, rewire, copy device properties, resync AxisNumber, then report displaced items.
        /// </summary>
        private void ConnectEncoderCombination(LogicalDeviceVM deviceToConnect, int? axisNumber, bool findVisualIntersection = true)
        {
            // Freeing every own connector first means the later free-connector queries and the
            // wiring read-back only see the new links.
            foreach (var logCon in GetAllDescendantsAs<LogicalConnectorVM>())
            {
                logCon.Disconnect();
            }

            if (axisNumber == null || deviceToConnect == null)
            {
                //We need to calculate one
                int myIndex;

                // letMeHere is false because this item's connections were just removed; replace
                // mode follows Constants.AllowEncoderCombReplace.
                var listOfPossibleAxis = GetPossibleAxisAndDeviceForEncoderComb(false, out myIndex, Constants.AllowEncoderCombReplace);

                // null means no master or complex parent, so the item stays unconnected without a
                // message.
                if (listOfPossibleAxis == null)
                    return;

                if (listOfPossibleAxis.Count == 0)
                {
                    var str = LocalizationMgr.GetString("IDS_Not_Free_Axis", true) + "\n" + Name;
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(str, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                else if (Constants.AllowEncoderCombReplace)
                {
                    // In replace mode a single option is taken directly, even if occupied; with
                    // several options an overlapping existing encoder combination on the sheet
                    // picks its device and axis.
                    Tuple<LogicalDeviceVM, int> selectedBox = listOfPossibleAxis.Count == 1 ? listOfPossibleAxis.First() : null;

                    if (selectedBox == null & findVisualIntersection)
                    {
                        var procIntersect = GetEncoderCombinationIntersectingVisually(listOfPossibleAxis);
                        if (procIntersect != null)
                        {
                            selectedBox = new Tuple<LogicalDeviceVM, int>(procIntersect.GetAxisOwnerDevice(), procIntersect.AxisNumber);
                        }
                    }

                    if (selectedBox != null)
                    {
                        var dev = selectedBox.Item1;

                        var axis = selectedBox.Item2;

                        var encComb = dev.GetCurrentEncoderCombinationForAxis(axis);

                        if (encComb == null)
                        {
                            deviceToConnect = dev;
                            axisNumber = axis;
                        }
                        else
                        {
                            // Replacing an occupied axis here needs a Yes from the user; the
                            // previous item is deleted before this one is wired.
                            var str = LocalizationMgr.GetString("IDS_Sure_About_Replace", true) + "\n\n" + encComb.Name;

                            if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(str, "IDS_Replace", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                            {
                                encComb.DoDelete();
                                deviceToConnect = dev;
                                axisNumber = axis;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        //try to find the device

                        var intersectingDev = GetDeviceIntersectingVisually(listOfPossibleAxis.Select(pair => pair.Item1));

                        // Falls back to an overlapping device, but only on an axis of that device
                        // that is still empty, taking the first such axis in list order.
                        if (findVisualIntersection && intersectingDev != null && listOfPossibleAxis.Any(pair => pair.Item1 == intersectingDev && intersectingDev.GetCurrentEncoderCombinationForAxis(pair.Item2) == null))
                        {
                            var selectedBox1 = listOfPossibleAxis.First(pair => pair.Item1 == intersectingDev && intersectingDev.GetCurrentEncoderCombinationForAxis(pair.Item2) == null);
                            deviceToConnect = selectedBox1.Item1;
                            axisNumber = selectedBox1.Item2;
                        }
                        else
                        {

                            var bodyTxt = LocalizationMgr.GetString("IDS_Select_Device_And_Axis_Label", true) + " " + Name;

                            var lstBoxes = new List<Tuple<string, ImageSource>>();

                            foreach (var box in listOfPossibleAxis)
                            {
                                var dev = box.Item1;
                                var axis = box.Item2;
                                bool empty = dev.GetCurrentEncoderCombinationForAxis(axis) == null;
                                // Occupied axes get the replace suffix in their label; choosing
                                // one deletes its current item without a further prompt.
                                var txt = dev.Name + " - " + GetAxisTranslation() + " " + axis + (empty ? "" : " - " + LocalizationMgr.GetString("IDS_Replace", true));
                                ImageSource img = dev.Icon;
                                lstBoxes.Add(new Tuple<string, ImageSource>(txt, img));
                            }

                            var selIndex = SafePlcApi.Current.SimpleDialogProvider.ShowSingleSelectionListBox("IDS_Select_Device_And_Axis_Title", bodyTxt, lstBoxes, 0, "SimpleDialogListItemTemplate");

                            if (selIndex != null && selIndex >= 0 && selIndex < listOfPossibleAxis.Count)
                            {
                                deviceToConnect = listOfPossibleAxis[selIndex.Value].Item1;

                                axisNumber = listOfPossibleAxis[selIndex.Value].Item2;

                                var deleteThis = deviceToConnect.GetCurrentEncoderCombinationForAxis(axisNumber.Value);

                                if (deleteThis != null)
                                    deleteThis.DoDelete();
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Without replace mode, occupied axes were already filtered out, so an
                    // overlapping device's first listed axis can be used directly.
                    var intersectingDev = GetDeviceIntersectingVisually(listOfPossibleAxis.Select(pair => pair.Item1));

                    if (intersectingDev != null)
                    {
                        var sel = listOfPossibleAxis.First(pair => pair.Item1 == intersectingDev);
                        deviceToConnect = sel.Item1;
                        axisNumber = sel.Item2;
                    }
                    else if (listOfPossibleAxis.Count == 1)
                    {
                        deviceToConnect = listOfPossibleAxis.First().Item1;
                        axisNumber = listOfPossibleAxis.First().Item2;
                    }
                    else
                    {
                        // Several options and no overlap: the user picks; a cancel or an index
                        // outside the list leaves the item unconnected.
                        var bodyTxt = LocalizationMgr.GetString("IDS_Select_Device_And_Axis_Label", true) + " " + Name;

                        var lstBoxes = listOfPossibleAxis.Select(pair => new Tuple<string, ImageSource>(pair.Item1.Name + " - " + GetAxisTranslation() + " " + pair.Item2, pair.Item1.Icon));

                        var selIndex = SafePlcApi.Current.SimpleDialogProvider.ShowSingleSelectionListBox("IDS_Select_Device_And_Axis_Title", bodyTxt, lstBoxes, 0, "SimpleDialogListItemTemplate");

                        if (selIndex != null && selIndex >= 0 && selIndex < listOfPossibleAxis.Count)
                        {
                            deviceToConnect = listOfPossibleAxis[selIndex.Value].Item1;

                            axisNumber = listOfPossibleAxis[selIndex.Value].Item2;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }

            // Also covers a drop that supplied only one of device or axis and ended without a
            // choice.
            if (axisNumber == null || deviceToConnect == null)
                return;

            // The model must match both the target axis and this item's LibraryId; if none does,
            // nothing is wired and the item stays disconnected.
            var encoderComb = (Constants.AllowEncoderCombReplace ? deviceToConnect.GetValidEncoderCombinations() : deviceToConnect.GetValidEncoderCombinationsWithFreeDevConnectors(null))
    .FirstOrDefault(comb => comb.AxisNumber == axisNumber && comb.Id == LibraryId);

            if (encoderComb != null)
            {
                var procModifiedInOtherSchemes = new HashSet<LogicalItemVM>();

                foreach (var encoderModelConnection in encoderComb.Connections)
                {
                    var encoderChildId = encoderModelConnection.Item1;
                    var encoderConId = encoderModelConnection.Item2;
                    var deviceConId = encoderModelConnection.Item3;

                    // Each model connection names an encoder child instance, a connector on it and
                    // a device connector; entries whose child or enabled connectors are missing
                    // are skipped.
                    var logChild = LogicalChildren.FirstOrDefault(logChild1 => logChild1.ModelAsLogicalItemM.InstanceId == encoderChildId);

                    if (logChild != null)
                    {
                        var encoderCon = logChild.LogicalConnectorsVM.FirstOrDefault(con => con.IsEnabled && con.LibraryId == encoderConId);
                        var deviceCon = deviceToConnect.LogicalConnectorsVM.FirstOrDefault(con => con.IsEnabled && con.LibraryId == deviceConId);

                        if (encoderCon != null && deviceCon != null)
                        {
                            if (deviceCon.LinkedConnectorVM != null)
                            {
                                // Records the outermost item owning the displaced link, the first
                                // ancestor that is not a logical child, so the user is told about
                                // whole items.
                                var linkedComb = deviceCon.LinkedConnectorVM.GetFirstAncestorAs<LogicalItemVM>(true, logItem => !logItem.IsLogicalChild);

                                if (linkedComb != null)
                                {
                                    procModifiedInOtherSchemes.Add(linkedComb);
                                }

                                deviceCon.Disconnect();
                            }
                            string val;
                            // The error text from CanConnectWith is discarded; a refused
                            // connection simply leaves that pair unlinked.
                            if (encoderCon.CanConnectWith(deviceCon, out val, true, true))
                                encoderCon.ConnectToDeviceConnector(deviceCon, false);
                        }
                    }
                }

                // Copies each configured property value onto the device, but only for keys the
                // device already defines.
                if (encoderComb.Properties != null)
                {
                    foreach (var tuple in encoderComb.Properties)
                    {
                        var key = tuple.Item1;
                        var value = tuple.Item2;
                        if (deviceToConnect.GetProperty(key) != null)
                        {
                            deviceToConnect[key] = value;
                        }
                    }
                }

                // AxisNumber changes only if the new wiring reads back as the requested axis, for
                // example when every required connector linked; the parent refresh runs only when
                // the value actually changed.
                if (CalculatePossibleAxisNumbersFromConnections().Contains(axisNumber.Value))
                {
                    var oldAxis = AxisNumber;
                    AxisNumber = axisNumber.Value;
                    if (oldAxis != AxisNumber)
                    {
                        deviceToConnect.GetParentMasterOrComplexDevice().UpdateFreeEncoderCombinationsForResourceChecker();
                    }
                }

                if (procModifiedInOtherSchemes.Any())
                {
                    var bodyTxt = new System.Text.StringBuilder(LocalizationMgr.GetString("IDS_Disconnected_Items_Due_To_Encoder_Comb", true));
                    bodyTxt.AppendLine();

                    foreach (var item in procModifiedInOtherSchemes)
                    {
                        bodyTxt.AppendLine(item.Name);
                    }

                    // Displaced encoder combinations are deleted after their names are collected,
                    // so they still appear in the message shown below.
                    foreach (var logicalEncoderCombItemVm in procModifiedInOtherSchemes.OfType<LogicalEncoderCombItemVM>())
                    {
                        logicalEncoderCombItemVm.DoDelete();
                    }

                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(bodyTxt.ToString(), "IDS_Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }

        }

        private LogicalDeviceVM GetDeviceIntersectingVisually(IEnumerable<LogicalDeviceVM> devicesToConnect)
        {
            var root = RootDocument;

            if (root == null || devicesToConnect == null)
                return null;

            var scheme = root.ActiveSchemeVM;

            var activeSheet = scheme != null ? scheme.ActiveSheetVM : null;

            if (activeSheet == null)
                return null;

            var myVisual = GetVisualChildInSheet(activeSheet);

            if (myVisual == null)
                return null;

            var myBox = myVisual.BoundingBoxExpanded;

            // Compares expanded bounding boxes on the active sheet only; devices without a visual
            // there are ignored.
            var lstBoxesJustCrossingMyBox = devicesToConnect.Select(logDev => logDev.GetVisualChildInSheet(activeSheet)).Where(visD => visD != null).Where(d => d.BoundingBoxExpanded.IntersectsWith(myBox)).ToList();

            //Find the Master if exists
            var firstParentDev = lstBoxesJustCrossingMyBox.FirstOrDefault(d => d.IsMaster);
            // A master device wins over slaves; otherwise the first overlapping device in input
            // order is returned.
            if (firstParentDev != null)
                return (LogicalDeviceVM)firstParentDev.LogicalElementVM;
            else
            {
                //Find the first device
                var firstDev = lstBoxesJustCrossingMyBox.FirstOrDefault();
                if (firstDev == null)
                    return null;
                return (LogicalDeviceVM)firstDev.LogicalElementVM;
            }
        }

        private LogicalEncoderCombItemVM GetEncoderCombinationIntersectingVisually(IEnumerable<Tuple<LogicalDeviceVM, int>> possibleDevicesAndAxis)
        {
            var root = RootDocument;

            if (root == null || possibleDevicesAndAxis == null)
                return null;

            var scheme = root.ActiveSchemeVM;

            var activeSheet = scheme != null ? scheme.ActiveSheetVM : null;

            if (activeSheet == null)
                return null;

            var myVisual = GetVisualChildInSheet(activeSheet);

            if (myVisual == null)
                return null;

            var myBox = myVisual.BoundingBoxExpanded;

            var lstBoxesJustWithEncoderComb = new List<LogicalEncoderCombItemVM>();

            // Only occupied pairs contribute, since the goal is an existing item to replace.
            foreach (var pair in possibleDevicesAndAxis)
            {
                var encComb = pair.Item1.GetCurrentEncoderCombinationForAxis(pair.Item2);

                if (encComb != null)
                    lstBoxesJustWithEncoderComb.Add(encComb);
            }

            // The first overlapping item in pair order is returned, not the one with the largest
            // overlap.
            var firstEncoder = lstBoxesJustWithEncoderComb.Select(logComb => logComb.GetVisualChildInSheet(activeSheet)).Where(vis => vis != null).Where(vis => vis.BoundingBoxExpanded.IntersectsWith(myBox)).FirstOrDefault();

            if (firstEncoder == null)
                return null;
            return (LogicalEncoderCombItemVM)firstEncoder.LogicalElementVM;
        }

        private IEnumerable<Int32> CalculatePossibleAxisNumbersFromConnections()
        {
            var logDev = GetAxisOwnerDevice();

            if (logDev == null)
                return Enumerable.Empty<Int32>();

            var retVal = new List<int>(2);

            var allDescendants = GetAllDescendantsAs<LogicalConnectorVM>();
          

            // An axis qualifies when every linked connector of the listed ones goes to the
            // expected device connector. Example: combinations for axes 1 and 2, with the encoder
            // connector linked to the connector listed for axis 2, gives [2].
            foreach (var encoderModelConnection in logDev.GetValidEncoderCombinations().Where(comb => comb.Id == LibraryId))
            {
                bool exactMatch = true;
                foreach (var encoderModelConnection2 in encoderModelConnection.Connections)
                {
                    var encoderChildId = encoderModelConnection2.Item1;
                    var encoderConId = encoderModelConnection2.Item2;
                    var deviceConId = encoderModelConnection2.Item3;

                    var encoderCon = allDescendants.FirstOrDefault(con => con.LibraryId == encoderConId && con.ParentLogicalElementVM.ModelAsLogicalElementM.InstanceId == encoderChildId);
					// A connector missing from this item does not disqualify the combination; only
					// an existing connector that is unlinked or linked elsewhere does.
					if (encoderCon != null)
						if (encoderCon.LinkedConnectorVM == null || encoderCon.LinkedConnectorVM.LibraryId != deviceConId)
						{
							exactMatch = false;
							break;
						}
                    
                }

                if (exactMatch)
                {
                    retVal.Add(encoderModelConnection.AxisNumber);
                }
            }

            // Axes held by another encoder combination are dropped, so [2] becomes [] when another
            // item already owns axis 2.
            foreach (var axisNumber in retVal.ToArray())
            {
                var encComb = logDev.GetCurrentEncoderCombinationForAxis(axisNumber);

                if (encComb != null && encComb != this)
                {
                    retVal.Remove(axisNumber);
                }
            }

            return retVal;
        }

        #endregion
    }
}
