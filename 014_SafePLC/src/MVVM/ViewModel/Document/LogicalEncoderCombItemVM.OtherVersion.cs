using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

// Safe PLC namespaces
using SafePLC;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document.Base;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.View.SimpleDialogs;
using SafePLC.MVVM.View.Document;


namespace SafePLC.MVVM.ViewModel.Document
{
  /// <summary>
  /// Model that represents a logical item which is the "Axis N" 
  /// library block. Takes care of making sure the input/output
  /// connections are correct for the combinations it is trying
  /// to find.
  /// </summary>
  internal class LogicalEncoderCombItemVM : LogicalItemVM
  {
    // Public
    #region PUBLIC
    #region CONSTRUCTORS
    /// <summary>
    /// Constructor where we can pass in the 
    /// data model.
    /// </summary>
    /// <param name="model">Logical item model </param>
    public LogicalEncoderCombItemVM
    (
      LogicalEncoderCombItemM model,
      Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap,
      bool isPreview
    ) : base (model, modelToViewModelMap, isPreview)
    {
    }
    #endregion

    #region READONLY PROPERTIES
    /// <summary>
    /// Properly casted access to the model
    /// </summary>
    public LogicalEncoderCombItemM ModelAsLogicalEncoderCombItemM
    {
      // The constructor only accepts LogicalEncoderCombItemM, so this cast matches the model
      // passed in.
      get { return (LogicalEncoderCombItemM)Model; }
    }

    /// <summary>
    /// Gets and sets correct axis number
    /// </summary>
    public int AxisNumber
    {
      get { return ModelAsLogicalEncoderCombItemM.AxisNumber; }
      private set
      {
        // Equal values return early, so no change notification or name refresh is raised.
        if (value == ModelAsLogicalEncoderCombItemM.AxisNumber) return;
        ModelAsLogicalEncoderCombItemM.AxisNumber = value;
        RaisePropertyChanged("AxisNumber");
        // The displayed name includes the axis number, so the name properties must be raised too.
        RaiseAllNamesProperties();
      }
    }
    #endregion

    #region OVERRIDE READONLYPROPERTIES
    /// <summary>
    /// Gets and sets the name of the item, Overrides name so it can get axis number. Can only override readonly properties
    /// </summary>
    public override string Name
    {
      // An axis number of 0 or below means unassigned and falls back to the base name. A connected
      // device "Main" on axis 2 gives "Main - " plus the translated axis text plus " 2".
      get
      {
        // if we have not changed the name of the axis and its encoder combination has a valid number
        if (HasDefaultName && AxisNumber > 0)
        {
          // Get Device this axis belongs too
          LogicalDeviceVM viewModel = GetAxisOwnerDevice();
          // if a device exists, returns the device name followed by the axis number else return the base name
          return viewModel != null ? viewModel.Name + " - " + GetAxisTranslation() + " " + AxisNumber : base.Name; // return name
        }
        else
          return base.Name;
      }
    }
    #endregion

    #region READONLYPROPERTIES
    /// <summary>
    /// Goes through our logical item children and returns the encoders only.
    /// </summary>
    public IEnumerable<LogicalItemVM> EncoderChildren
    {
      get
      {
        // Only children whose logical type is "EncoderPeripheral" count. Other children are
        // ignored.
        return ChildrenVMReadOnly.OfType<LogicalItemVM>()
          .Where(item => item.IsLogTypeOf("EncoderPeripheral"));
      }
    }
    #endregion

    #region METHODS
    /// <summary>
    /// Called whenever the item has been dropped
    /// in some document container (sheet, group,  
    /// etc...)
    /// </summary>
    public override bool OnDropped(IDictionary<string, object> customParams, bool autoConnectLogConnectors)
    {
      // Get any possible axis numbers from physical connections and updates encoder comb right away if not empty
      IEnumerable<int> axisNumbers = CalculatePossibleAxisNumbersFromConnections();
      // Existing connections that already match an axis take precedence. No device search or
      // dialog happens then, and the first matching axis is used.
      if (axisNumbers.Any())
      {
        AxisNumber = axisNumbers.First();
      }
      else // if it hasn't automatically updated itself, then do a seach for possible models to connect
      {
        LogicalDeviceVM deviceToConnect = null;
        int? axis = null;
        bool findVisuallyIntersecting = true;
        if (customParams != null)  // If we come from drag and drop, we know for certain where the encoder comb is going to
        {                          // go and which axes to select
          if (customParams.ContainsKey("DeviceToConnect"))
            deviceToConnect = customParams["DeviceToConnect"] as LogicalDeviceVM;

          if (customParams.ContainsKey("Axis"))
            axis = customParams["Axis"] is int ? (int)customParams["Axis"] : (int?)null;

          // Visual intersection stays enabled unless a bool false is passed.
          if(customParams.ContainsKey("FindVisualIntersection") && 
            customParams["FindVisualIntersection"] is bool)
            findVisuallyIntersecting = (bool)customParams["FindVisualIntersection"];
        }

        // search for an axis in this device and connect
        ConnectEncoderCombination(deviceToConnect, axis, findVisuallyIntersecting);
      }

      // Get parent device and updates property to allow for a correct search of free encoder combinations for this device
      LogicalDeviceVM parentDevice = GetParentMasterOrComplexDevice();
      if (parentDevice != null)
        parentDevice.UpdateFreeEncoderCombinationsForResourceChecker();

      // The base is always called with autoConnect false, so this item's connectors are wired only
      // by the logic above.
      return base.OnDropped(customParams, false); // return result
    }

    /// <summary>
    /// On property set axis property change, updates encoder comb to represent a selected axis of a device 
    /// and updates encoder combinations resource checker property of parent device.
    /// </summary>
    public void OnAxisPropertyChanged(string newValue)
    {
      // attempt to find device and update encoder comb
      if (newValue != "None")
      {
        // Expects "<device guid>:<axis>". index > 0 requires a non-empty guid part. Malformed
        // values connect nothing but still refresh the parent's free combinations.
        int index = newValue.IndexOf(':');
        if (index > 0)
        {
          Guid devId;
          int axis;
          if (Guid.TryParse(newValue.Substring(0, index), out devId) &&
            MathUtils.TryParseIntegerOrHexNumber(newValue.Substring(index + 1), out axis))
          {
            // The device is searched in the whole logical tree by Id, not only among this item's
            // parents.
            LogicalDeviceVM dev = RootDocument.LogicalTreeVM.GetFirstDescendant
            (
              (obj) =>
              {
                return (obj.Id == devId);
              }
            )
            as LogicalDeviceVM;
            if (dev != null)
            {
              LogicalEncoderCombItemVM encComb = dev.GetCurrentEncoderCombinationForAxis(axis);
              // Also taken when the axis is free (null). When this item already holds the axis,
              // return early without refreshing the parent device.
              if (encComb != this)  // there is an encoder comb and we are not it
                ConnectEncoderCombination(dev, axis);  // connect the encoder comb with the cleared axis
              else
                return;
            }
          }
        }
      }
      else // if none was selected, remove any device connections this encoder combination may have
      {
        // get any connected connectors and disconnect them
        IEnumerable<LogicalConnectorVM> connectors = this.GetAllDescendantsAs<LogicalConnectorVM>();
        // Choosing "None" only breaks the connections here; AxisNumber is not reset in this
        // method.
        foreach (LogicalConnectorVM logCon in connectors)
          logCon.Disconnect();
      }

      // Get parent device and updates property to allow for a correct search of free encoder combinations for this device
      LogicalDeviceVM parentDevice = GetParentMasterOrComplexDevice();
      if (parentDevice != null)
        parentDevice.UpdateFreeEncoderCombinationsForResourceChecker();
    }

    /// <summary>
    /// Returns list with axis numbers that this encoder combination can represent
    /// in its available connectors.
    /// </summary>
    public List<Tuple<LogicalDeviceVM, int>> GetPossibleAxisAndDeviceForEncoderComb(bool letMeHere, out int myIndex, bool allowReplace = false)
    {
      myIndex = -1;
      LogicalDeviceVM parentDevice = GetParentMasterOrComplexDevice();
      // Returns null rather than an empty list when there is no parent. Callers treat null and
      // empty differently.
      if (parentDevice == null)
        return null;

      List<Tuple<LogicalDeviceVM, int>> list = new List<Tuple<LogicalDeviceVM, int>>();

      // Evalutates axis and device of all slaves
      List<LogicalDeviceVM> devices = parentDevice.SlaveChildren.ToList();

      // The parent device is appended after its slaves, so slave axes come first. That order
      // decides which pair First() picks and the order of entries in the selection dialog.
      devices.Add(parentDevice);

      foreach (LogicalDeviceVM device in devices)
      {
        IEnumerable<EncoderCombinationM> validEncCombs;
        if (allowReplace)
          validEncCombs = device.GetValidEncoderCombinations().Where(comb => comb.Id == LibraryId);
        else
          validEncCombs = device.GetValidEncoderCombinationsWithFreeDevConnectors(letMeHere ? this : null).Where(comb => comb.Id == LibraryId);

        IEnumerable<int> possibleAxis = validEncCombs.Select(comb => comb.AxisNumber);
        if (possibleAxis.Any())
          list.AddRange(possibleAxis.Select(i => new Tuple<LogicalDeviceVM, int>(device, i)));
      }

      // GET MY PAIR:
      Tuple<LogicalDeviceVM, int> myPair = null;
      // Iterate over a copy, because pairs are removed from the list inside the loop. Removing
      // from a List while enumerating it would throw InvalidOperationException.
      var pairs = list.ToArray();
      for (int i = 0; i < pairs.Length; i++)
      {
        LogicalDeviceVM dev = pairs[i].Item1;
        int axis = pairs[i].Item2;

        LogicalEncoderCombItemVM encComb = dev.GetCurrentEncoderCombinationForAxis(axis);
        // With letMeHere, this item's own pair stays in the list. Other occupied pairs are dropped
        // unless allowReplace is set. myIndex is taken after the removals and stays -1 when this
        // item holds none of the listed axes.
        if (encComb == this)
        {
          myPair = pairs[i];
          if (letMeHere)
            continue;
        }
        if (encComb != null && !allowReplace)
          list.Remove(pairs[i]);
      }
      if (myPair != null)
        myIndex = list.IndexOf(myPair);

      // Return possible options
      return list;
    }

    /// <summary>
    /// If connectors have been set encoder comb will attempt to update axis numbers.
    /// </summary>
    public void OnEncoderConnectorChanged()
    {
      // if item has been deleted
      if (IsDeletingMe)
      {
        // During deletion the axis is cleared and the parent refresh is skipped.
        AxisNumber = -1;
        return;
      }

      // If the current axis is still possible it is kept, and the method returns without
      // refreshing the parent. This avoids jumping to another equally valid axis.
      IEnumerable<int> axisNumbers = CalculatePossibleAxisNumbersFromConnections();

      // check if current axis number is recalculated as a possible connection
      if (axisNumbers.Contains(AxisNumber))
        return;

      // otherwise present first searched axis number as the possibility  
      AxisNumber = axisNumbers.Any() ? axisNumbers.First() : -1;

      // And update connection availability in the parent device
      LogicalDeviceVM parentDevice = GetParentMasterOrComplexDevice();
      if (parentDevice != null)
        parentDevice.UpdateFreeEncoderCombinationsForResourceChecker();
    }

    /// <summary>
    /// Gets the device that owns the axis if connected, otherwise null
    /// </summary>
    public LogicalDeviceVM GetAxisOwnerDevice()
    {
      LogicalDeviceVM dev = null;
      IEnumerable<LogicalConnectorVM> connectors = this.GetAllDescendantsAs<LogicalConnectorVM>();
      // Only enabled, linked connectors count. The first device met in descendant order wins if
      // connectors lead to several devices.
      foreach (LogicalConnectorVM logCon in connectors.Where(logCon => logCon.LinkedConnectorVM != null && logCon.IsEnabled))
      {
        // verify it is a device connector intended to represent a axisNumber in connected device
        LogicalDeviceVM lDev = logCon.LinkedConnectorVM.ParentVM as LogicalDeviceVM;
        if (lDev != null && dev == null)
          dev = lDev;
      }
      return dev;
    }

    /// <summary>
    /// If the library Id is like "IDE_Analog_Analog", the encoder comb item will present itself as an
    /// analog axis. So AnalogAxisOne = "Analog Encoder Axis 1" instead of "Encoder Axis 1"
    /// </summary>
    public string GetAxisTranslation()
    {
      // A prefix match, so any library id starting with this text uses the analog axis label.
      if (ModelAsLogicalEncoderCombItemM.LibraryLogElement.Id.StartsWith("IDE_Analog_Analog"))
        return LocalizationMgr.GetString("IDS_Analog_Axis", true);
      return LocalizationMgr.GetString("IDS_Axis", true);
    }

    /// <summary>
    /// Base OnPropertyChanged overriden to listen for changes in the 
    /// "Axis" property.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName)
    {
      base.OnPropertyChanged(propertyName);

      // Skipped during undo and redo, so restoring the property does not rerun the connection
      // logic or show dialogs.
      if (UndoRoot.Current.IsUndoingOrRedoing)
        return;

      // listen specifically for "Axis" changes
      if (propertyName == "IDP_AXIS_AND_DEVICE_FOR_ENCODER_COMB")
      { // call delegated method
        OnAxisPropertyChanged((string)this["IDP_AXIS_AND_DEVICE_FOR_ENCODER_COMB"]);
      }
    }

    /// <summary>
    /// On item removed from a given parent, calls base method for OnDetached and if the 
    /// old parent that had the encoderComb detached it had a valid parent's parent, updates
    /// the find of free encoder combinations property for the free encoder comb result checker.
    /// </summary>
    protected override void OnDetached(ObjectVM oldParent)
    {
      base.OnDetached(oldParent);
      LogicalElementVM logicOldParent = oldParent as LogicalElementVM;
      // After detaching, this item no longer has the old parent chain, so the owner device is
      // resolved through the old parent.
      LogicalDeviceVM ownerDev = logicOldParent != null ? logicOldParent.GetParentMasterOrComplexDevice() : null;
      if (ownerDev != null)
        ownerDev.UpdateFreeEncoderCombinationsForResourceChecker();
    }
    #endregion
    #endregion

    // Protected
    #region PROTECTED

    /// <summary>
    /// Disconnects the encoder comb, determines the device and axis to connect to (asking the user
    /// if needed) and connects the encoders to the device connectors of the matching encoder combination.
    /// Items that were connected to those device connectors are disconnected and the user is notified.
    /// </summary>
    private void ConnectEncoderCombination(LogicalDeviceVM deviceToConnect, int? axisNumber, bool findVisualIntersection = true)
    {
      // breaks encoder comb connections
      IEnumerable<LogicalConnectorVM> connectors = this.GetAllDescendantsAs<LogicalConnectorVM>();
      // disconnect any connections
      foreach (LogicalConnectorVM logCon in connectors)
        logCon.Disconnect();

      IEnumerable<EncoderCombinationM> encoderCombinations;
      EncoderCombinationM expectedModel;

      // The candidate search and its dialogs run only when the device or the axis is missing. When
      // the caller supplies both, the search is skipped and the given pair is wired directly.
      if (!axisNumber.HasValue || (deviceToConnect == null))
      {
        int myIndex;
        List<Tuple<LogicalDeviceVM, int>> possibleAxisAndDevice = GetPossibleAxisAndDeviceForEncoderComb(false, out myIndex, Constants.AllowEncoderCombReplace);
        if (possibleAxisAndDevice == null)
          return;

        // A null list (no parent master or complex device) returns silently. An empty list means
        // there is a device but no usable axis, so the user is warned.
        if (possibleAxisAndDevice.Count == 0)
        {
          string error = LocalizationMgr.GetString("IDS_Not_Free_Axis", true) + "\n" + this.Name;
          SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
          return;
        }

        // Ask for masterAxis in multiple CFG and acknowledge if option is already in use
        if (Constants.AllowEncoderCombReplace)
        {
          // If there is only one axis available for replacing, select it without question
          Tuple<LogicalDeviceVM, int> selectedPair = possibleAxisAndDevice.Count == 1 ? possibleAxisAndDevice.First() : null;

          // Otherwise, if FindVisualIntersection is enabled, try to find a visually intersecting encoder comb
          if (selectedPair == null && findVisualIntersection)
          {
            // Reached only with two or more candidates. Only occupied axes can match, because free
            // axes have no combination to intersect.
            LogicalEncoderCombItemVM intersectingEncComb = GetEncoderCombinationIntersectingVisually(possibleAxisAndDevice);
            if (intersectingEncComb != null)
              selectedPair = new Tuple<LogicalDeviceVM, int>(intersectingEncComb.GetAxisOwnerDevice(), intersectingEncComb.AxisNumber);
          }

          if (selectedPair != null)
          {
            LogicalDeviceVM dev = selectedPair.Item1;
            int axis = selectedPair.Item2;

            // Null only in the single-candidate case with a free axis. A pair found by
            // intersection always has a previous combination, so the user is asked to confirm.
            LogicalEncoderCombItemVM prevEncComb = dev.GetCurrentEncoderCombinationForAxis(axis);

            if (prevEncComb == null)
            {
              deviceToConnect = dev;
              axisNumber = axis;
            }
            else
            {
              // Warning message in case we are overriding an axis
              string msg = LocalizationMgr.GetString("IDS_Sure_About_Replace", true) + "\n\n" + prevEncComb.Name;
              var res = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msg, "IDS_Replace", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
              if (res == MessageBoxResult.Yes)
              {
                // The previous combination is deleted before wiring so its device connectors
                // become free. Answering No returns with this item already disconnected, because
                // its connections were broken at the start of the method.
                prevEncComb.DoDelete();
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
            // Maybe there's a visually intersecting device, and we can select it
            LogicalDeviceVM intersectingDev = GetDeviceIntersectingVisually(possibleAxisAndDevice.Select(pair => pair.Item1));
            // Only a free axis on the intersecting device is taken here. If all its axes are
            // occupied, the user gets the list instead.
            if (findVisualIntersection && intersectingDev != null && possibleAxisAndDevice.Any(pair => pair.Item1 == intersectingDev && intersectingDev.GetCurrentEncoderCombinationForAxis(pair.Item2) == null))
            {
              Tuple<LogicalDeviceVM, int> intersectingDevPair = possibleAxisAndDevice.First(pair => pair.Item1 == intersectingDev && intersectingDev.GetCurrentEncoderCombinationForAxis(pair.Item2) == null);
              deviceToConnect = intersectingDevPair.Item1;
              axisNumber = intersectingDevPair.Item2;
            }
            else
            {
              // Create configurations list
              string mainLabel = LocalizationMgr.GetString("IDS_Select_Device_And_Axis_Label", true) + " " + this.Name;
              var configurations = new List<Tuple<string, ImageSource>>();
              foreach (var pair in possibleAxisAndDevice)
              {
                var dev = pair.Item1;
                var axis = pair.Item2;

                bool emptyAxis = dev.GetCurrentEncoderCombinationForAxis(axis) == null;
                // Axes already held by another combination get the translated "Replace" text
                // appended to their entry.
                string configTitle = dev.Name + " - " + GetAxisTranslation() + " " + axis + (emptyAxis ? "" : " - " + LocalizationMgr.GetString("IDS_Replace", true));
                var configImage = dev.Icon;
                configurations.Add(new Tuple<string, ImageSource>(configTitle, configImage));
              }

              int? resultIndex = SafePlcApi.Current.SimpleDialogProvider.ShowSingleSelectionListBox("IDS_Select_Device_And_Axis_Title", mainLabel, configurations, 0, "SimpleDialogListItemTemplate");

              // Covers cancel (null) and any index outside the candidate list.
              if (!resultIndex.HasValue || resultIndex < 0 || resultIndex >= possibleAxisAndDevice.Count)
              {
                // User cancelled selection or something failed, so return
                return;
              }

              deviceToConnect = possibleAxisAndDevice[resultIndex.Value].Item1;
              axisNumber = possibleAxisAndDevice[resultIndex.Value].Item2;
              // In this path an occupied axis is replaced without a confirmation box. The
              // "Replace" suffix in the list entry is the only warning shown.
              LogicalEncoderCombItemVM prevEncComb = deviceToConnect.GetCurrentEncoderCombinationForAxis(axisNumber.Value);
              if (prevEncComb != null)
              {
                prevEncComb.DoDelete();
              }
            }
          }
        }
        else
        {
          // Maybe there's a visually intersecting device, and we can select it
          LogicalDeviceVM intersectingDev = GetDeviceIntersectingVisually(possibleAxisAndDevice.Select(pair => pair.Item1));
          // The intersecting device wins even when several candidates exist. First() then takes
          // its earliest listed axis.
          if (intersectingDev != null)
          {
            Tuple<LogicalDeviceVM, int> intersectingDevPair = possibleAxisAndDevice.First(pair => pair.Item1 == intersectingDev);
            deviceToConnect = intersectingDevPair.Item1;
            axisNumber = intersectingDevPair.Item2;
          }
          else if (possibleAxisAndDevice.Count == 1)
          {
            deviceToConnect = possibleAxisAndDevice.First().Item1;
            axisNumber = possibleAxisAndDevice.First().Item2;
          }
          else
          {
            // Create configurations list
            string mainLabel = LocalizationMgr.GetString("IDS_Select_Device_And_Axis_Label", true) + " " + this.Name;
            var configurations = possibleAxisAndDevice.Select(pair => new Tuple<string, ImageSource>(pair.Item1.Name + " - " + GetAxisTranslation() + " " + pair.Item2, pair.Item1.Icon));

            int? resultIndex = SafePlcApi.Current.SimpleDialogProvider.ShowSingleSelectionListBox("IDS_Select_Device_And_Axis_Title", mainLabel, configurations, 0, "SimpleDialogListItemTemplate");

            if (!resultIndex.HasValue || resultIndex < 0 || resultIndex >= possibleAxisAndDevice.Count)
            {
              // User cancelled selection or something failed, so return
              return;
            }

            deviceToConnect = possibleAxisAndDevice[resultIndex.Value].Item1;
            axisNumber = possibleAxisAndDevice[resultIndex.Value].Item2;
          }
        }
      }

      if (!axisNumber.HasValue || (deviceToConnect == null))
        return;

      // Must use the same source as the candidate search (same replace setting), or the chosen
      // axis may not be found in expectedModel.
      encoderCombinations = Constants.AllowEncoderCombReplace ?
        deviceToConnect.GetValidEncoderCombinations() :
        deviceToConnect.GetValidEncoderCombinationsWithFreeDevConnectors(null);

      // Null when the device has no valid combination for this library id on that axis. In that
      // case nothing is wired.
      expectedModel = encoderCombinations.FirstOrDefault(comb => comb.AxisNumber == axisNumber && comb.Id == this.LibraryId);

      // For "Analog Encoder" CFG, allow configuring _both_ Axis 1 and Axis 2 with the normal "Encoder Axis", so the connection with the "Analog Encoder Axis
      // is disabled since it occupies the 2 axes that represent the analog encoder axis
      if (axisNumber == 2)
      {
        // Axis 2 becomes unusable when the combination on axis 1 has exactly two "Proxy 2 Counter"
        // encoders. This item's own wiring is skipped, and whatever holds axis 2 is deleted.
        var axis1EncComb = deviceToConnect.GetCurrentEncoderCombinationForAxis(1);
        var axis2EncComb = deviceToConnect.GetCurrentEncoderCombinationForAxis(2);
        if (axis1EncComb != null)
        {
          var proxy2CountersInAxis1 = axis1EncComb.EncoderChildren.Where(o => o.LibraryName == "Proxy 2 Counter");
          if (proxy2CountersInAxis1.Count() == 2)
          {
            // Axis 1 has two Proxy 2 Counters, so we cannot configure any axis for any encoder comb, so invalidate the
            // expected comb model for a valid connection
            expectedModel = null;

            // Warn the user
            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Warning_AxisTwo_2xProxy2Cnt_on_AxisOne", true), "IDS_Info",
              MessageBoxButton.OK, MessageBoxImage.Information);

            // Automatically remove any encoder combination on Axis 2
            var encCombItemsToRemove = new HashSet<LogicalItemVM>();
            // This item is excluded so it is never deleted by its own connection attempt.
            if (axis2EncComb != null && axis2EncComb != this)
              encCombItemsToRemove.Add(axis2EncComb);
            foreach (LogicalEncoderCombItemVM encComb in encCombItemsToRemove.OfType<LogicalEncoderCombItemVM>())
            {
              encComb.DoDelete();
            }
          }
        }
      }

      // now we have to make sure our encoders go where they are allowed
      // select the first combination where the axisNumber are the same
      if (expectedModel != null)
      {
        // also get any items we will end up disconnecting
        HashSet<LogicalItemVM> decoupledLogicalItems = new HashSet<LogicalItemVM>();

        // Each tuple is (encoder child instance id, encoder connector library id, device connector
        // library id).
        IEnumerable<System.Tuple<string, string, string>> connections = expectedModel.Connections;
        string encoderChildId, encoderConId, deviceConId;
        foreach (Tuple<string, string, string> tuple in connections)
        {
          encoderChildId = tuple.Item1;
          encoderConId = tuple.Item2;
          deviceConId = tuple.Item3;

          // find the encoder this connection refers to
          LogicalItemVM child = LogicalChildren.FirstOrDefault(logChild => logChild.ModelAsLogicalItemM.InstanceId == encoderChildId);
          // A missing encoder child is skipped, so wiring can be partial. The axis is only adopted
          // later if the resulting connections still match it.
          if (child == null)
            continue;

          // find the connector on the encoder to connect
          LogicalConnectorVM encoderCon = child.LogicalConnectorsVM.FirstOrDefault(con => con.IsEnabled && con.LibraryId == encoderConId);
          // find our remote connector we need to connect to
          LogicalConnectorVM remoteCon = deviceToConnect.LogicalConnectorsVM.FirstOrDefault(con => con.IsEnabled && con.LibraryId == deviceConId);

          if (encoderCon != null && remoteCon != null)
          {
            // check if the connection is disabled
            if (remoteCon.LinkedConnectorVM != null)
            {
              // get the encoder
              LogicalItemVM decoupled = remoteCon.LinkedConnectorVM.GetFirstAncestorAs<LogicalItemVM>(true,
                logItem => logItem.IsLogicalChild == false);
              // log it so we can send a message
              if (decoupled != null)
                decoupledLogicalItems.Add(decoupled);
              // break connections
              remoteCon.Disconnect();
            }

            // connect
            string error;
            // Connections refused by CanConnectWith are skipped silently. The device connector may
            // already have been disconnected by then.
            if (encoderCon.CanConnectWith(remoteCon, out error, true, true))
              encoderCon.ConnectToDeviceConnector(remoteCon, false);
          }
        }

        // update the axis number if the new connections represent the expected axis
        IEnumerable<int> axisFromConnections = CalculatePossibleAxisNumbersFromConnections();
        // if expected model axis is in axisFromConnections
        if (axisFromConnections.Contains(axisNumber.Value))
        {
          // update axis
          int prevAxisNumber = AxisNumber;   // Remember previous axis number
          // AxisNumber changes only when the new wiring actually matches the requested axis.
          // Otherwise it keeps its previous value.
          AxisNumber = (int)axisNumber;      // Set new axis number
          if (prevAxisNumber != AxisNumber)  // Check the axis number has changed
            deviceToConnect.GetParentMasterOrComplexDevice().UpdateFreeEncoderCombinationsForResourceChecker(); // If necessary synchronize axis combos selection
        }

        // notify the user of which units we ran off
        if (decoupledLogicalItems.Any())
        {
          // Names are read before the decoupled combinations are deleted. The message box is shown
          // only after the deletions.
          StringBuilder msg = new StringBuilder(LocalizationMgr.GetString("IDS_Disconnected_Items_Due_To_Encoder_Comb", true));
          msg.AppendLine();
          foreach (var item in decoupledLogicalItems)
            msg.AppendLine(item.Name);

          // destroy any encoder combos the connector (or a child item) was attached to
          foreach (var encComb in decoupledLogicalItems.OfType<LogicalEncoderCombItemVM>())
            encComb.DoDelete();

          SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msg.ToString(), "IDS_Info",
            MessageBoxButton.OK, MessageBoxImage.Information);
        }
      }
    }

    private LogicalDeviceVM GetDeviceIntersectingVisually(IEnumerable<LogicalDeviceVM> devicesToConnect)
    {
      DocumentVM doc = this.RootDocument;
      SheetVM sheet = doc?.ActiveSchemeVM?.ActiveSheetVM;
      if (sheet == null)
        return null;

      VisualItemVM thisVis = GetVisualChildInSheet(sheet);
      if (thisVis == null)
        return null;

      Rect thisBox = thisVis.BoundingBoxExpanded;
      // Get visual elements of candidate devices, and get the one that visually intersects
      IEnumerable<VisualItemVM> allDevsVis = devicesToConnect.Select(logDev => logDev.GetVisualChildInSheet(sheet)).
        Where(visD => visD != null);
      List<VisualItemVM> intersectingDevs = allDevsVis.Where(d => d.BoundingBoxExpanded.IntersectsWith(thisBox)).ToList();
      // Master devices are preferred over slaves when several bounding boxes intersect this item.
      // Otherwise the first intersecting candidate is used.
      VisualItemVM intersectingDev = intersectingDevs.FirstOrDefault(d => d.IsMaster);
      if (intersectingDev != null)
        return (LogicalDeviceVM)intersectingDev.LogicalElementVM;

      intersectingDev = intersectingDevs.FirstOrDefault();
      if (intersectingDev == null)
        return null;

      return (LogicalDeviceVM)intersectingDev.LogicalElementVM;
    }

    private LogicalEncoderCombItemVM GetEncoderCombinationIntersectingVisually(IEnumerable<Tuple<LogicalDeviceVM, int>> possibleDevicesAndAxis)
    {
      DocumentVM doc = this.RootDocument;
      SheetVM sheet = doc?.ActiveSchemeVM?.ActiveSheetVM;
      if (sheet == null)
        return null;

      VisualItemVM thisVis = GetVisualChildInSheet(sheet);
      if (thisVis == null)
        return null;

      Rect thisBox = thisVis.BoundingBoxExpanded;

      List<LogicalEncoderCombItemVM> possibleEncoderCombinations = new List<LogicalEncoderCombItemVM>();
      foreach (var devAxisPair in possibleDevicesAndAxis)
      {
        LogicalEncoderCombItemVM encComb = devAxisPair.Item1.GetCurrentEncoderCombinationForAxis(devAxisPair.Item2);
        if (encComb != null)
          possibleEncoderCombinations.Add(encComb);
      }

      IEnumerable<VisualItemVM> encCombsVis = possibleEncoderCombinations.Select(logComb => logComb.GetVisualChildInSheet(sheet)).
        Where(vis => vis != null);
      IEnumerable<VisualItemVM> intersectingEncCombs = encCombsVis.Where(vis => vis.BoundingBoxExpanded.IntersectsWith(thisBox));
      // The first intersecting combination in candidate order is chosen. Device masters are not
      // preferred here.
      VisualItemVM intersectingEncComb = intersectingEncCombs.FirstOrDefault();
      // Try to found a visually closer encoder combination to replace
      if (intersectingEncComb == null)
        return null;

      return (LogicalEncoderCombItemVM)intersectingEncComb.LogicalElementVM;
    }

    /// <summary>
    /// Goes through the valid encoder combinations of the connected device and
    /// returns the axis numbers whose connections match the current ones and
    /// that are not used by another encoder combination.
    /// </summary>
    private IEnumerable<int> CalculatePossibleAxisNumbersFromConnections()
    {
      LogicalDeviceVM deviceVM = GetAxisOwnerDevice();
      if (deviceVM == null)
        return Enumerable.Empty<int>();

      // Capacity 2 is only an initial size; more axes can still be added.
      List<int> axisNumbers = new List<int>(2);

      // get possible axis numbers
      IEnumerable<LogicalConnectorVM> connectors = this.GetAllDescendantsAs<LogicalConnectorVM>();
      IEnumerable<EncoderCombinationM> validEncombs = deviceVM.GetValidEncoderCombinations().Where(comb => comb.Id == this.LibraryId);
      foreach (EncoderCombinationM combo in validEncombs)
      {
        bool canBeAdded = true;
        IEnumerable<System.Tuple<string, string, string>> connections = combo.Connections;
        string encoderChildId, encoderConId, deviceConId;
        foreach (Tuple<string, string, string> tuple in connections)
        {
          encoderChildId = tuple.Item1;
          encoderConId = tuple.Item2;
          deviceConId = tuple.Item3;

          // An encoder connector that this item does not have does not disqualify a combination.
          // Only an existing connector that is unlinked, or linked to a different device
          // connector, does. A combination whose connectors are all absent therefore qualifies.
          LogicalConnectorVM encoderCon = connectors.FirstOrDefault(con =>
            con.LibraryId == encoderConId && con.ParentLogicalElementVM.ModelAsLogicalElementM.InstanceId == encoderChildId);
          if (encoderCon != null && (encoderCon.LinkedConnectorVM == null || encoderCon.LinkedConnectorVM.LibraryId != deviceConId))
          {
            canBeAdded = false;
            break;
          }
        }

        if (canBeAdded)
          axisNumbers.Add(combo.AxisNumber);
      }

      // remove any numbers that the device already has connected to something
      foreach (int num in axisNumbers.ToArray())
      {
        // if this number is connected to another encoder, remove
        LogicalEncoderCombItemVM encCom = deviceVM.GetCurrentEncoderCombinationForAxis(num);
        // Axes held by another combination are dropped, while the axis held by this item is kept.
        // For example, with candidates 1 and 2 and another comb on axis 2, the result is [1].
        if (encCom != null && encCom != this)
          axisNumbers.Remove(num);
      }

      return axisNumbers;
    }
    #endregion
  }

}
