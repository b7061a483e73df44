/*
 * View model for a logical item in the device tree. It keeps display names unique among the
 * logical items under the nearest master or complex device, and decides whether the item may be
 * dropped on, or offered for, the functional and fast-channel schemes. It auto-connects the item's
 * logical connectors to free connectors of a parent device and rebuilds the enum properties that
 * list candidate connectors and encoder axes. It also computes the validation state, the
 * validation messages and the configuration output. Selection, attachment to a parent and drops
 * trigger the enum reloads, and each reload recurses into logical children. Items that count as
 * logical children show an unnumbered default name and hand deletion to their top-level ancestor.
 */
using SafePLC.Core;
using SafePLC.Core.Observers;
using SafePLC.Core.Configuration;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLCBase.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using SafePLCBase.Core;
using Utils = SafePLC.Core.Utilities.Utils;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// Class that represents the ViewModel for logical items.
    /// It is a virtualization class for the Model element LogicalItemM.
    /// </summary>
    class LogicalItemVM : LogicalElementVM
    {
        /// <summary>
        /// Passes the model, the model-to-view-model map and the preview flag straight to the base;
        /// this class adds no state of its own beyond the model it wraps.
        /// </summary>
        public LogicalItemVM(LogicalItemM model, Dictionary<ICloneableObj, Base.IObjectVM> modelToViewModelMap, Boolean isPreview) :
            base (model, modelToViewModelMap, isPreview)
        {
        }

        #region Public methods and properties

        /// <summary>
        /// Display name, either built from the localized default text plus a number or taken from
        /// the user-given name.
        /// </summary>
        public override string Name
        {
            get
            {
                // A logical child shows only the localized default text with no number. A
                // top-level item shows the text plus DefaultNameNumber, for example "Input 3", or
                // "Input (3)" for an SD bus element.
                if (this.HasDefaultName)
                    return this.IsLogicalChild? LocalizationMgr.GetString(this.DefaultNameIDS, true) : GetDefaultName(this.ModelAsLogicalItemM.DefaultNameNumber.ToString());
                else
                    return this.UserName;
            }
            // Typing a name that exactly equals the default form for some number switches the item
            // back to default naming instead of storing the text.
            set
            {
                string name = value;
                // SD bus elements look for a single digit in brackets at the end, and other items
                // look for a single trailing digit. With a default text of "Input", "Input 12"
                // matches "2", and because GetDefaultName("2") is "Input 2", not "Input 12", the
                // text stays a user name.
                Match match = this.HasDefaultNameNumberInBrackets? Regex.Match(value, @"\((\d)\)$", RegexOptions.IgnoreCase) : Regex.Match(value, @"\d$", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    Int32 number;
                    string errMessage;
                    // All three conditions must hold: the digit parses, the whole value equals the
                    // generated default for that digit, and no other item under the same device
                    // already uses it.
                    if (int.TryParse(this.HasDefaultNameNumberInBrackets ? match.Groups[1].Value : match.Value, out number) && value == GetDefaultName(number.ToString()) && CanHaveNewName(value, out errMessage))
                    {
                        // Null goes to the base setter, and the number is kept in the model, so
                        // the getter rebuilds the name from DefaultNameNumber.
                        name = null;
                        this.DefaultNameNumber = number;
                    }
                }
                base.Name = name;
                // Visual elements on the sheets display this name, so each one is told to refresh.
                foreach (VisualElementVM visualVM in this.VisualElementsVM)
                {
                    visualVM.RaisePropertyChangedPublic("Name");
                }
            }
        }

        /// <summary>
        /// Tree label: SD bus elements with a slave address get it appended in square brackets, for
        /// example "Name [3]". Profile blocks use Name, and everything else uses the base label.
        /// </summary>
        public override string BrowserName
        {
            get
            {
                if (this.IsLogTypeOf("SDBusElement") && this.HasDynamicProperty("IDP_Slave_Address"))
                    return base.BrowserName + " [" + this["IDP_Slave_Address"]?.ToString() + "]";
                if (this.IsLogTypeOf("ProfileBlock"))
                {
                    String s = this.Name;
                    return this.Name;
                }
                else
                    return base.BrowserName;
            }
        }

        /// <summary>
        /// Number used in the default name. It is stored in the model, and setting it refreshes
        /// every name-related property.
        /// </summary>
        public int DefaultNameNumber
        {
            get { return this.ModelAsLogicalItemM.DefaultNameNumber; }
            set
            {
                this.ModelAsLogicalItemM.DefaultNameNumber = value;
                this.RaisePropertyChanged("DefaultNameNumber");
                this.RaiseAllNamesProperties();
            }
        }

        /// <summary>
        /// Only SD bus elements put the number in brackets. This choice controls both
        /// GetDefaultName and the pattern the Name setter matches.
        /// </summary>
        public bool HasDefaultNameNumberInBrackets
        {
            get { return this.IsLogTypeOf("SDBusElement"); }
        }

        /// <summary>
        /// Builds the default name from the localized default text, a space and the number,
        /// bracketed when HasDefaultNameNumberInBrackets is true.
        /// </summary>
        public string GetDefaultName(string number)
        {
            return LocalizationMgr.GetString(this.DefaultNameIDS, true) + " " + (this.HasDefaultNameNumberInBrackets? ("(" + number + ")") : number);
        }

        /// <summary>
        /// Overridden method for validation
        /// </summary>
        public override bool CanHaveNewName(String newName, out String errorMessage)
        {
            // Uniqueness is scoped to the nearest master or complex device. Without such an
            // ancestor, any name is accepted.
            LogicalDeviceVM parentDevice = this.GetParentMasterOrComplexDevice();
            // Compares against the current display name of every other logical item descendant,
            // using an exact, case-sensitive string match.
            if (parentDevice != null && parentDevice.GetAllDescendantsAs<LogicalItemVM>().Where(e => e != this).Select(e => e.Name).Contains(newName))
            {
                errorMessage = LocalizationMgr.GetStringFormat("IDS_Item_With_Name_Exists", newName);
                return false;
            }
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Typed view of the wrapped model. The cast throws if the model is not a LogicalItemM.
        /// </summary>
        public LogicalItemM ModelAsLogicalItemM => (LogicalItemM)Model;

        /// <summary>
        /// Get LogicalItemVM children
        /// </summary>
        public IEnumerable<LogicalItemVM> LogicalChildren => ChildrenVMReadOnly.OfType<LogicalItemVM>();

        /// <summary>
        /// True when the parent is a network, or another logical item that is not a group, an input
        /// terminal or an SD bus group. Because &amp;&amp; binds tighter than ||, the type
        /// exclusions apply only to the logical-item case.
        /// </summary>
        public bool IsLogicalChild => ParentVM is NetworkVM || ParentVM is LogicalItemVM && !(ParentVM is LogicalGroupVM) && !(ParentVM is LogicalTerminalInVM) && !(ParentVM is LogicalSDBusGroupVM);

        /// <summary>
        /// A logical child cannot be deleted on its own. Its deletability is that of the top-level
        /// item returned by ObjectToDelete.
        /// </summary>
        public override bool CanBeDeletedByUser => IsLogicalChild? this.ObjectToDelete.CanBeDeletedByUser : base.CanBeDeletedByUser;

        /// <summary>
        /// Deleting a logical child deletes its top-level ancestor, found by GetCanvasLogicalItem,
        /// instead of the child itself.
        /// </summary>
        public override IDeletableObj ObjectToDelete => IsLogicalChild ? this.GetCanvasLogicalItem() : base.ObjectToDelete;
        
        /// <summary>
        /// Whether one of the item's visuals sits on a functional or groups sheet. It is set only
        /// through the attach and detach handlers, and it raises HasAddToFunctionalIcon because
        /// that getter depends on it.
        /// </summary>
        public bool IsInFunctionalScheme
        {
            get { return this.ModelAsLogicalItemM.IsInFunctionalScheme; }
            private set
            {
                this.ModelAsLogicalItemM.IsInFunctionalScheme = value;
                this.RaisePropertyChanged("IsInFunctionalScheme");
                this.RaisePropertyChanged("HasAddToFunctionalIcon");
            }
        }

        /// <summary>
        /// Same pattern as IsInFunctionalScheme for the fast-channel scheme, also kept current by
        /// the attach and detach handlers.
        /// </summary>
        public bool IsInFastChannelScheme
        {
            get { return this.ModelAsLogicalItemM.IsInFastChannelScheme; }
            private set
            {
                this.ModelAsLogicalItemM.IsInFastChannelScheme = value;
                this.RaisePropertyChanged("IsInFastChannelScheme");
                this.RaisePropertyChanged("HasAddToFastChannelIcon");
            }
        }

        /// <summary>
        /// Items whose library id is "IDE_NotConnected" are always hidden from the browser,
        /// whatever the base decides.
        /// </summary>
        public override bool IsVisibleInBrowser => this.LibraryId != "IDE_NotConnected" && base.IsVisibleInBrowser;

        public override string KeyToDragDataTemplate => "DragTemplateVisuaItemVM";

        /// <summary>
        /// This skectch will be shown in drag preview.
        /// </summary>
        public override Object PreviewObjectForDragTemplate
        {
            // Returns null when there is no document, no active scheme, or no visual of this item
            // for the active scheme type.
            get
            {
                DocumentVM doc = RootDocument;
                if (doc != null && doc.ActiveSchemeVM != null)
                {
                    VisualItemVM visChild = this.GetVisualChildForSchemeType(doc.ActiveSchemeVM.SchemeType);
                    if (visChild != null)
                    {
                        // The view model name is written into the visual's model first, so the
                        // clone used for the preview carries the displayed name.
                        visChild.Model.Name = visChild.Name;
                        return ObjectVM.CreateInstance((ObjectM)new CloneMgr(null, true).Clone(visChild.Model), null, null, true);
                    }
                }
                return null;
            }
        }
        
        public String ElementTypeForConnectors => ModelAsLogicalItemM.ElementTypeForConnectors;

        #endregion

        #region Supported children types
        /// <summary>
        /// A logical item can hold logical connectors and further logical items, which become its
        /// logical children.
        /// </summary>
        public override Type[] SupportedChildTypes => new Type[] { typeof(LogicalConnectorVM), typeof(LogicalItemVM) };
        #endregion

        #region Virtual methods

        /// <summary>
        /// Runs when the item is dropped into the tree. The order matters: naming first, then
        /// connecting, then the base drop, then the EMU signal reload.
        /// </summary>
        public override bool OnDropped(IDictionary<String, Object> customParams, bool autoConnectLogConnectors)
        {
            // Gives the item a free name or number under its device before anything else uses the
            // name, for example in the device selection dialog.
            this.GenerateNewName();

            // If the user cancels the device choice, or the item has no parent device, the drop
            // returns false before the base drop runs.
            if (autoConnectLogConnectors && !this.AutoConnectAllLogConnectors(null))
                return false;
            
            bool drop = base.OnDropped(customParams, autoConnectLogConnectors);

            // True makes each EMU signal property select the first available EMU connector right
            // after the drop.
            this.ReloadEMUSignalEnumsProperties(true);
            return drop;
        }

        /// <summary>
        /// In the fast-channel scheme the fast-channel rules apply instead. Otherwise the item must
        /// be a peripheral that is not yet on a functional sheet and whose parent is the sheet
        /// owner.
        /// </summary>
        public override bool CanDropToFunctionalSheet(Object sheetOwner)
        {
            if (SafePlcApi.Current.MainVM.DocVM.IsActiveSchemeFastChannel)
                return this.CanDropToFastChannelSheet(sheetOwner);
            
            // The blocking flag counts only when the dynamic property exists and holds the boolean
            // true. A missing property or another type does not block.
            if (this.HasDynamicProperty("IDP_Is_Drop_To_Functional_Scheme_Blocked") && this["IDP_Is_Drop_To_Functional_Scheme_Blocked"] is bool && (bool)this["IDP_Is_Drop_To_Functional_Scheme_Blocked"])
                return false;
            return this.IsPeripheral && !this.IsInFunctionalScheme && ParentVM == sheetOwner;
        }

        public override bool CanDropToFastChannelSheet(Object sheetOwner)
        {
            // An item that has no visual element targeting the fast-channel scheme can never go
            // there.
            if (this.VisualElementsVM.FirstOrDefault(ebc => ebc.TargetScheme == SchemeTypeM.FastChannel) == null)
                return false;
            
            if (this.HasDynamicProperty("IDP_Is_Drop_To_FastChannel_Scheme_Blocked") && this["IDP_Is_Drop_To_FastChannel_Scheme_Blocked"] is bool && (bool)this["IDP_Is_Drop_To_FastChannel_Scheme_Blocked"])
                return false;
            return this.IsPeripheral && !this.IsInFastChannelScheme && this.ParentVM == sheetOwner;
        }

        /// <summary>
        /// Chooses a name that does not clash with the other logical items under the nearest master
        /// or complex device. Returns false when there is no such device.
        /// </summary>
        private bool GenerateNewName()
        {
            LogicalDeviceVM master = this.GetParentMasterOrComplexDevice();
            if (master != null)
            {
                List<String> existingNames = master.GetAllDescendantsAs<LogicalItemVM>().Where(e => e != this).Select(e => e.Name).ToList();
                if (this.HasDefaultName)
                {
                    // For default names, numbers already used by other default-named items with
                    // the same library id are collected, together with all other names, so that
                    // neither a number nor a resulting string repeats.
                    IEnumerable<LogicalItemVM> logItemsWithSameDefName = master.GetAllDescendantsAs<LogicalItemVM>().Where(e => e.LibraryId == this.LibraryId && e != this);
                    List<Int32> existingDefNumbers = new List<Int32>();
                    foreach (LogicalItemVM logItem in logItemsWithSameDefName)
                    {
                        if (logItem.HasDefaultName)
                            existingDefNumbers.Add(logItem.ModelAsLogicalItemM.DefaultNameNumber);
                    }
                    // Takes the smallest free number from 1 upward. For example, if numbers 1, 2
                    // and 4 are taken and no user name equals the default name with 3, the item
                    // gets 3.
                    for (Int32 i = 1; i < Int32.MaxValue; i++)
                    {
                        String name = this.GetDefaultName(i.ToString());
                        if (!existingDefNumbers.Contains(i) && !existingNames.Contains(name))
                        {
                            this.DefaultNameNumber = i;
                            return true;
                        }
                    }
                }
                else
                {
                    // A user name that is already unique is kept unchanged.
                    if (!existingNames.Contains(this.UserName))
                        return true;
                    // When the name ends in a digit, numbering continues after that last digit.
                    // For example, "Motor9" becomes "Motor10", or the next free value after it.
                    Match numInName = Regex.Match(this.UserName, @"\d$", RegexOptions.IgnoreCase);
                    Int32 number;
                    if (numInName.Success && Int32.TryParse(numInName.Value, out number))
                    {
                        for (Int32 i = number + 1; i < Int32.MaxValue; i++)
                        {
                            String name = this.UserName.Substring(0, numInName.Index) + i.ToString();
                            if (!existingNames.Contains(name))
                            {
                                // Assigned through the Name setter, so a result that equals a
                                // default form switches the item back to default naming.
                                this.Name = name;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // A name without a trailing digit gets a space and a counter, so "Motor"
                        // becomes "Motor 1", then "Motor 2", and so on until the name is free.
                        for (Int32 i = 1; i < Int32.MaxValue; i++)
                        {
                            String name = this.UserName + " " + i.ToString();
                            if (!existingNames.Contains(name))
                            {
                                this.Name = name;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// A null visual is ignored. Otherwise a visual on a functional or groups sheet marks the
        /// item as in the functional scheme, and a visual on a fast-channel sheet marks it as in
        /// the fast-channel scheme.
        /// </summary>
        public override void OnVisualChildAttachedToSheet(VisualItemVM visualChild)
        {
            if (visualChild == null)
                return;

            base.OnVisualChildAttachedToSheet(visualChild);
            if (visualChild.TargetScheme == SchemeTypeM.Functional || visualChild.TargetScheme == SchemeTypeM.Groups)
                this.IsInFunctionalScheme = true;
            if (visualChild.TargetScheme == SchemeTypeM.FastChannel)
                this.IsInFastChannelScheme = true;
        }

        /// <summary>
        /// Mirrors the attach handler and clears the matching flag. The flag is cleared when any
        /// one visual of that scheme type is detached.
        /// </summary>
        public override void OnVisualChildDetachedFromSheet(VisualItemVM visualChild)
        {
            if (visualChild == null)
                return;

            base.OnVisualChildDetachedFromSheet(visualChild);
            if (visualChild.TargetScheme == SchemeTypeM.Functional || visualChild.TargetScheme == SchemeTypeM.Groups)
                this.IsInFunctionalScheme = false;
            if (visualChild.TargetScheme == SchemeTypeM.FastChannel)
                this.IsInFastChannelScheme = false;
        }

        /// <summary>
        /// Skipped while the document is opening. After that, an encoder peripheral tells its
        /// nearest encoder combination ancestor that a connector link changed.
        /// </summary>
        public override void OnLogicalLinkedConnectorChanged(LogicalConnectorVM changedConnector, LogicalConnectorVM oldLinkedConnector)
        {
            base.OnLogicalLinkedConnectorChanged(changedConnector, oldLinkedConnector);

            if (DocumentVM.IsOpening)
                return;

            if (this.IsLogTypeOf("EncoderPeripheral"))
            {
                var encoderComb = this.GetFirstAncestorAs<LogicalEncoderCombItemVM>();
                encoderComb?.OnEncoderConnectorChanged();
            }
        }

        /// <summary>
        /// Links one logical connector to a free connector on a device under this item's parent
        /// device. canceledByUser is true only when the user closes or cancels the device selection
        /// dialog.
        /// </summary>
        public void AutoConnectLogicalConnector(out bool canceledByUser, LogicalConnectorVM logConToConnect, LogicalConnectorVM previousConnect, LogicalDeviceVM preferedDevice = null, bool showConnectorNameInSelectionDialog = false)
        {
            canceledByUser = false;
            LogicalDeviceVM parentDev = this.ParentDeviceVM;
            if (parentDev == null)
                return;

            // Gathers the free connectors across the parent device that could take this connector.
            // The connector's siblings are passed in, and the devices owning the candidates become
            // the choices.
            List<LogicalConnectorVM> freeCons = parentDev.GetFreeDeviceConnectors(logConToConnect, logConToConnect.LogicalElementVM.ChildrenVM, true).ToList();
            if (freeCons.Any())
            {
                // The HashSet removes devices that offer more than one free connector, so each
                // device appears once in the choices.
                HashSet<LogicalDeviceVM> devicesToConnect = new HashSet<LogicalDeviceVM>();
                foreach (LogicalConnectorVM freeCon in freeCons)
                {
                    devicesToConnect.Add((LogicalDeviceVM)freeCon.ParentVM);
                }
                LogicalDeviceVM dev = null;
                // A preferred device is used only if it actually offers a free connector.
                if (preferedDevice != null && devicesToConnect.Contains(preferedDevice))
                {
                    dev = preferedDevice;
                }
                else if (devicesToConnect.Count() > 1)
                {
                    // With several candidate devices, one whose visual on the active sheet
                    // overlaps this item's visual is picked without asking the user.
                    LogicalDeviceVM visIntersecDev = this.GetDeviceIntersectingVisually(devicesToConnect);
                    if (visIntersecDev != null)
                        dev = visIntersecDev;
                    else
                    {
                        // Before the dialog opens, the visual dispatcher is asked to skip arrange
                        // and then force an update.
                        VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventSkipArrange);
                        VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventForceUpdate);
                        var selectionString = showConnectorNameInSelectionDialog ? 
                                                LocalizationMgr.GetStringFormat("IDS_Select_Device_Label_Connector", this.Name, logConToConnect.Name) : 
                                                LocalizationMgr.GetString("IDS_Select_Device_Label", true) + " " + this.Name;
                        var elements = devicesToConnect.Select(device => new Tuple<string, ImageSource>(device.Name, device.Icon));
                        // The dialog shows device names and icons with the first entry
                        // preselected. It returns the chosen index, or no value.
                        int? selection = SafePlcApi.Current.SimpleDialogProvider.ShowSingleSelectionListBox("IDS_Select_Device_Title",
                                                                                                            selectionString,
                                                                                                            elements,
                                                                                                            0,
                                                                                                            "SimpleDialogListItemTemplate");
                        // The index is mapped back with ElementAt on the same HashSet, which has
                        // not changed since the list was built, so the positions line up.
                        if (selection.HasValue && (selection >= 0 && selection < devicesToConnect.Count()))
                        {
                            dev = devicesToConnect.ElementAt(selection.Value);
                        }
                        else
                        {
                            canceledByUser = true;
                            return;
                        }
                    }
                }
                else
                {
                    // With exactly one candidate device, it is taken without asking.
                    dev = devicesToConnect.FirstOrDefault();
                }

                if (dev != null)
                {
                    // The free connectors are queried again, limited to the chosen device, and the
                    // first one is used.
                    IEnumerable<LogicalConnectorVM> freeDevCons = dev.GetFreeDeviceConnectors(logConToConnect, logConToConnect.LogicalElementVM.ChildrenVM, false);
                    if (freeDevCons.Any())
                    {
                        // A redundant connector is not linked directly. Its master connector, when
                        // already linked, connects its redundant partner.
                        if (logConToConnect.IsRedundantModeEnabled() && logConToConnect.IsRedundant == true)
                        {
                            LogicalConnectorVM master = logConToConnect.GetMyMasterCorrespondingConnector();
                            if (master != null && master.LinkedConnectorVM != null)
                                master.ConnectMyRedundantConnector();
                        }
                        else
                        {
                            logConToConnect.ConnectToDeviceConnector(freeDevCons.FirstOrDefault(), false);
                        }
                    }
                }
            }
            else
            {
                // With no free connector anywhere, a warning names the item and the connector.
                // canceledByUser stays false.
                var message = LocalizationMgr.GetString("IDS_Not_Free_Connectors", true) + "\n" + this.Name + "->" + logConToConnect.Name;
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(message, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Reload the signal enum dynamic properties
        /// </summary>
        public void ReloadSignalEnumsProperties()
        {
            // Rebuilds the dynamic enum property named by each connector's SignalEnumId so that it
            // lists the free device connectors the connector could use. Nothing happens without a
            // parent device.
            LogicalDeviceVM parentDev = this.ParentDeviceVM;
            if (parentDev == null)
                return;
            
            foreach (LogicalConnectorVM con in this.LogicalConnectorsVM)
            {
                if (!String.IsNullOrEmpty(con.ModelAsLogicalConnectorM.SignalEnumId) && this.HasDynamicProperty(con.ModelAsLogicalConnectorM.SignalEnumId))
                {
                    PropertyEnumDynamic signalProp = this.ModelAsLogicalElementM.Property(con.ModelAsLogicalConnectorM.SignalEnumId) as PropertyEnumDynamic;
                    if (signalProp != null)
                    {
                        IEnumerable<LogicalConnectorVM> freeDevConnectors;
                        // With several connectors on the item, the query also gets the sibling
                        // connectors. A single connector uses the one-argument overload.
                        if (this.LogicalConnectorsVM.Count() > 1)
                            freeDevConnectors = parentDev.GetFreeDeviceConnectors(con, con.LogicalElementVM.ChildrenVM, true);
                        else
                            freeDevConnectors = parentDev.GetFreeDeviceConnectors(con);
                        // The enum is cleared and rebuilt each time. "None" is always the first
                        // entry and stays selected unless a listed connector is the one currently
                        // linked.
                        signalProp.Clear();
                        String selectedConId = "None";
                        signalProp.AddEnum("None", "IDS_None");
                        foreach (LogicalConnectorVM freeDevCon in freeDevConnectors)
                        {
                            String name = freeDevCon.ParentVM.Name + " - " + freeDevCon.Name;
                            // Entries are keyed by connector id and labelled "device name -
                            // connector name".
                            signalProp.AddEnum(freeDevCon.Id.ToString(), name);
                            if (freeDevCon == con.LinkedConnectorVM)
                                selectedConId = freeDevCon.Id.ToString();
                        }
                        // The value is written only if the key exists in the rebuilt enum.
                        if (signalProp.HasValue(selectedConId))
                            this[signalProp.Id] = selectedConId;
                    }
                }
            }

            // Logical children have their own signal properties, so the reload recurses into them.
            foreach (LogicalItemVM c in this.ChildrenVMReadOnly.OfType<LogicalItemVM>().Where(item => item.IsLogicalChild))
            {
                c.ReloadSignalEnumsProperties();
            }
        }

        /// <summary>
        /// Rebuilds every dynamic enum property whose key starts with "EMU_SIGNALS_" so that it
        /// lists the parent device's occupied EMU connectors by name.
        /// </summary>
        public void ReloadEMUSignalEnumsProperties(bool preselectFirstPossible = false, LogicalConnectorVM changedConnector = null)
        {
            LogicalDeviceVM parentDev = this.ParentDeviceVM;
            if (parentDev == null)
                return;
            
            if (this.ModelAsElementObjectM.ElementData != null)
            {
                foreach (PropertyEnumDynamic prop in this.ModelAsElementObjectM.ElementData.Properties.Where(propPair => propPair.Key.StartsWith("EMU_SIGNALS_")).Select(propPair => propPair.Value).OfType<PropertyEnumDynamic>())
                {
                    IEnumerable<LogicalConnectorVM> freeDevConnectors = parentDev.GetOccupiedConnectorsOfType("EMU", true);
                    
                    // The current value is read before Clear, so the previous choice can be kept
                    // if its connector is still listed.
                    String value = (String)this[prop.Id];

                    prop.Clear();
                    String selectedConId = "None";
                    prop.AddEnum("None", "IDS_None");
                    foreach (LogicalConnectorVM freeDevCon in freeDevConnectors)
                    {
                        String name = freeDevCon.Name;
                        // EMU entries use the connector name as both key and label, unlike the
                        // signal enums, which are keyed by id.
                        prop.AddEnum(name, name);
                        if (freeDevCon.Name == value)
                            selectedConId = value;
                    }
                    // Priority order: preselection of the first candidate overrides any previous
                    // value; otherwise the previous value is kept; if that gives "None", the
                    // changed connector is used when it is a candidate.
                    if (preselectFirstPossible && freeDevConnectors.Any())
                        selectedConId = freeDevConnectors.First().Name;
                    if (selectedConId == "None" && changedConnector != null && freeDevConnectors.Contains(changedConnector))
                        selectedConId = freeDevConnectors.First(con => changedConnector == con).Name;
                    if (prop.HasValue(selectedConId))
                        this[prop.Id] = selectedConId;
                }
            }
            
            // Children are reloaded with default arguments, so they keep their previous value and
            // get no preselection.
            foreach (LogicalItemVM c in this.ChildrenVMReadOnly.OfType<LogicalItemVM>().Where(item => item.IsLogicalChild))
            {
                c.ReloadEMUSignalEnumsProperties();
            }
        }
        
        /// <summary>
        /// Returns signal type name of the connection occupied one of the child's connectors.
        /// </summary>
        /// <returns>Signal type of the first occupied connector, or null.</returns>
        public String GetFirstOccupiedConnectorType()
        {
            // Only the item's own logical connectors are checked. The first one with a link
            // supplies the signal type, and null is returned when none is linked.
            return this.LogicalConnectorsVM.FirstOrDefault(logCon => logCon.LinkedConnectorVM != null)?.SignalType;
        }

        /// <summary>
        /// Sets IsInBadState from a fixed sequence of checks. Each early return skips
        /// base.RefreshState, so the base checks and child iteration run only when every check
        /// passes.
        /// </summary>
        public override void RefreshState(Boolean iterateOverChildren = true)
        {
            // With validation turned off in the user settings, the item is never shown as bad.
            if (!AppInfo.SettingFile.UserSettings.IsValidationEnabled)
            {
                this.IsInBadState = false;
                return;
            }
            if (this.IsDeletingMe)
            {
                this.IsInBadState = false;
                return;
            }

            // Any logical connector that ValidationUtils reports as bad marks the item bad right
            // away.
            if (this.LogicalConnectorsVM.Any(ValidationUtils.IsLogicalConnectorInBadState))
            {
                this.IsInBadState = true;
                return;
            }
            List<VisualConnectorVM> allConnectorsVM = this.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional);
            allConnectorsVM.AddRange(this.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups));
            allConnectorsVM.AddRange(this.GetAllConnectorVMsAccordingScheme(SchemeTypeM.FastChannel));
            // Wiring connectors are included only when they have no logical connector; those that
            // do are already covered by the logical connector check above.
            allConnectorsVM.AddRange(this.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Wiring).Where(con => con.LogicalConnectorVM == null));
            // When the item has an inactive property, every input connector is disconnected and
            // flagged inactive while the property is true, and unflagged otherwise. This happens
            // before the visual connectors are validated.
            if (this.HasProperty("IDP_Inactive") && allConnectorsVM.Count > 0)
            {
                foreach (VisualConnectorVM con in allConnectorsVM)
                {
                    if (con.IsInput)
                    {
                        if ((Boolean)this["IDP_Inactive"])
                        {
                            con.Disconnect();
                            con.IsInactive = true;
                        }
                        else
                        {
                            con.IsInactive = false;
                        }
                    }
                }
            }
            if (allConnectorsVM.Any(ValidationUtils.IsVisualConnectorInBadState))
            {
                this.IsInBadState = true;
                return;
            }
            // Items from the guards library skip the functional input rule and the base checks
            // once their connectors pass.
            if (this.ModelAsLogicalItemM.ElementData.LibraryObjectId == "IDE_Guards")
            {
                this.IsInBadState = false;
                return;
            }
            
            // A functional input whose input is fed by the real output of another functional input
            // is in a bad state.
            if (this.IsLogTypeOf("FunctionalInput"))
            {
                foreach (VisualConnectorVM con in allConnectorsVM)
                {
                    if (con.IsInput && con.ConnectionVM != null)
                    {
                        VisualConnectorVM connectedOut = con.ConnectionVM.GetRealOutConnector(null);
                        if (connectedOut != null &&
                            connectedOut.ParentVisualElementVMWithLogElement != null &&
                            connectedOut.ParentVisualElementVMWithLogElement.LogicalElementVM.InstanceLogicalType == "FunctionalInput")
                        {
                            this.IsInBadState = true;
                            return;
                        }
                    }
                }
            }
            
            base.RefreshState(iterateOverChildren);
        }

        /// <summary>
        /// Collects visual connectors for every SchemeTypeM value. Unlike RefreshState, this
        /// includes wiring connectors that have a logical connector.
        /// </summary>
        public List<VisualConnectorVM> GetAllConnectorsFromAllSchemes()
        {
            var allCons = new List<VisualConnectorVM>();
            foreach (var type in Utils.GetValuesOfEnum<SchemeTypeM>())
            {
                allCons.AddRange(this.GetAllConnectorVMsAccordingScheme(type));
            }
            return allCons;
        }

        /// <summary>
        /// Offered only for a top-level item that is not yet in the functional scheme and whose
        /// functional drop flag is not true.
        /// </summary>
        public override bool HasAddToFunctionalIcon
        {
            get
            {
                if (this.IsLogicalChild)
                    return false;
                if (this.IsInFunctionalScheme)
                    return false;
                if (this.HasDynamicProperty("IDP_Is_Drop_To_Functional_Scheme_Blocked") && this["IDP_Is_Drop_To_Functional_Scheme_Blocked"] is bool && (bool)this["IDP_Is_Drop_To_Functional_Scheme_Blocked"])
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Same as the functional icon, plus the item must have a visual element that targets the
        /// fast-channel scheme.
        /// </summary>
        public override bool HasAddToFastChannelIcon
        {
            get
            {
                if (this.IsLogicalChild)
                    return false;
                if (this.IsInFastChannelScheme)
                    return false;
                if (this.VisualElementsVM.FirstOrDefault(ebc => ebc.TargetScheme == SchemeTypeM.FastChannel) == null)
                    return false;

                if (this.HasDynamicProperty("IDP_Is_Drop_To_FastChannel_Scheme_Blocked") && this["IDP_Is_Drop_To_FastChannel_Scheme_Blocked"] is bool && (bool)this["IDP_Is_Drop_To_FastChannel_Scheme_Blocked"])
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Writes the configuration using this item's library definition. A definition that is not
        /// a LibraryLogicalElement becomes null and results in no output.
        /// </summary>
        public override void WriteToConfiguration(LogicalDeviceVM masterDevice, ConfigurationMgr configurations, bool callConfigurationCRCFunction, bool usePresetValues, ref string error)
        {
            WriteToConfigurationUtil(masterDevice, this, this.ModelAsLogicalItemM.GetDefinition() as LibraryLogicalElement, configurations, callConfigurationCRCFunction, usePresetValues, ref error);
        }
        
        /// <summary>
        /// Shared writer: it picks the CRC functions or the normal ones, logs a header and then
        /// runs each applicable function. An empty list writes and logs nothing.
        /// </summary>
        public static void WriteToConfigurationUtil(LogicalDeviceVM masterDevice, ElementObjectVM owner, LibraryLogicalElement definition, ConfigurationMgr configurations, bool callConfigurationCRCFunction, bool usePresetValues, ref string error)
        {
            if (definition == null)
                return;

            List<ConfigurationFunction> configFunctions = callConfigurationCRCFunction ? definition.ConfigCRCFunctions : definition.ConfigFunctions;
            if (!configFunctions.Any())
                return;
            if (usePresetValues)
                ConfigurationMgr.Log("Writing preset configuration for " + owner.Name);
            else
                ConfigurationMgr.Log("Writing configuration for " + owner.Name);
            foreach (var confFunc in configFunctions)
            {
                // Null entries, and functions that report they cannot run for these
                // configurations, are skipped.
                if (confFunc == null || !confFunc.CanBeCalledForConfiguration(configurations))
                    continue;
                string firstPart = "";
                // The function's inputs are filled in from the owner's properties, and the text
                // they produce is collected in firstPart for the log.
                PropertyEvaluator.FillInputsForGlobalFunction(owner, confFunc, ref firstPart);
                // Everything from the last CRLF onward is cut off. For example, "a\r\nb\r\n"
                // becomes "a\r\nb" before it is logged.
                int lastEndOfLine = firstPart.LastIndexOf("\r\n", StringComparison.InvariantCulture);
                if (lastEndOfLine != -1)
                    firstPart = firstPart.Substring(0, lastEndOfLine);
                if (!String.IsNullOrEmpty(firstPart))
                    ConfigurationMgr.Log(firstPart);
                confFunc.WriteToConfiguration(masterDevice, configurations, usePresetValues, ref error);
            }
        }

        /// <summary>
        /// Builds the user-facing messages that match RefreshState's checks. It starts from the
        /// base results, has no early exits, and does not handle the inactive property or the
        /// guards exception.
        /// </summary>
        internal override string GetValidationResults(bool iterateOverChildren = true)
        {
            StringBuilder builderString = new StringBuilder(base.GetValidationResults(iterateOverChildren));
            foreach (var connector in this.LogicalConnectorsVM)
            {
                if (ValidationUtils.IsLogicalConnectorInBadState(connector))
                {
                    // Logical connector errors are reported under the name of the connector's
                    // visual wiring connector.
                    var conName = connector.VisualWiringConnectorVM.Name;
                    builderString.AppendLine(LocalizationMgr.GetStringFormat("IDS_Error_Connector_Not_Connected", conName));
                }
            }
            List<VisualConnectorVM> allConnectorsVM = this.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional);
            allConnectorsVM.AddRange(this.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups));
            allConnectorsVM.AddRange(this.GetAllConnectorVMsAccordingScheme(SchemeTypeM.FastChannel));
            allConnectorsVM.AddRange(this.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Wiring).Where(con => con.LogicalConnectorVM == null));
            foreach (VisualConnectorVM con in allConnectorsVM)
            {
                if (ValidationUtils.IsVisualConnectorInBadState(con))
                {
                    var conName = con.Name;
                    builderString.AppendLine(LocalizationMgr.GetStringFormat("IDS_Error_Connector_Not_Connected", conName));
                }
            }
            // Repeats RefreshState's functional-input rule, adding one message for each offending
            // input.
            if (this.IsLogTypeOf("FunctionalInput"))
            {
                foreach (VisualConnectorVM con in allConnectorsVM)
                {
                    if (con.IsInput && con.ConnectionVM != null)
                    {
                        VisualConnectorVM connectedOut = con.ConnectionVM.GetRealOutConnector(null);
                        if (connectedOut != null &&
                            connectedOut.ParentVisualElementVMWithLogElement != null &&
                            connectedOut.ParentVisualElementVMWithLogElement.LogicalElementVM.InstanceLogicalType == "FunctionalInput")
                        {
                            VisualConnectorVM conNamed = con;
                            builderString.AppendLine(LocalizationMgr.GetStringFormat("IDS_Error_Connector_Connected_To_FunctionalInput", conNamed));
                        }
                    }
                }
            }
            return builderString.ToString();
        }

        #endregion

        #region Private methods and properties
        /// <summary>
        /// A logical child attached under a selected parent refreshes its enum and resource
        /// properties at once, so the open property view shows current choices.
        /// </summary>
        protected override void OnAttachedToParent()
        {
            base.OnAttachedToParent();
            if (this.IsLogicalChild)
            {
                if (this.ParentVM.IsSelected)
                {
                    this.ReloadSignalEnumsProperties();
                    this.ReloadEMUSignalEnumsProperties();
                    this.ReloadAxisAnsDeviceForEncoderCombProperty();
                    this.ReloadResourceProperties();
                }
            }
        }

        /// <summary>
        /// On selection, but not during undo or redo, the enum properties are rebuilt before the
        /// base raises the change.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == "IsSelected" && this.IsSelected && !UndoRoot.Current.IsUndoingOrRedoing)
            {
                this.ReloadSignalEnumsProperties();
                this.ReloadEMUSignalEnumsProperties();
                this.ReloadAxisAnsDeviceForEncoderCombProperty();
            }
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Keeps the add-icons and dependent objects in step with dynamic property edits. The base
        /// handler runs first.
        /// </summary>
        protected override void OnDynamicPropertyChanged(string propertyName)
        {
            base.OnDynamicPropertyChanged(propertyName);
            if (propertyName == "IDP_Is_Drop_To_Functional_Scheme_Blocked")
                this.RaisePropertyChanged("HasAddToFunctionalIcon");
            if (propertyName == "IDP_Is_Drop_To_FastChannel_Scheme_Blocked")
                this.RaisePropertyChanged("HasAddToFastChannelIcon");
            else if (propertyName == "IDP_AXIS_AND_DEVICE_FOR_ENCODER_COMB" && !DocumentVM.IsOpening)
            {
                if (this.IsLogTypeOf("EncoderPeripheral"))
                {
                    var encoderComb = this.GetFirstAncestorAs<LogicalEncoderCombItemVM>();
                    encoderComb?.OnAxisPropertyChanged((string)this["IDP_AXIS_AND_DEVICE_FOR_ENCODER_COMB"]);
                }
            }
            else if (propertyName == "IDP_Slave_Address")
            {
                // Visuals display the slave address, so each one refreshes its address label.
                foreach (var visVM in this.VisualElementsVM)
                {
                    visVM.RaisePropertyChangedPublic("AddressLabel");
                }
            }   
        }

        protected override bool CanPasteVisChildToFunctionalScheme()
        {
            // New visual children may be pasted into a scheme only when the item is already
            // present in that scheme.
            return this.IsInFunctionalScheme;               //Logical is in funcScheme -> one of the visuals is in funcScheme
        }
        protected override bool CanPasteVisChildToFastChannelScheme()
        {
            return this.IsInFastChannelScheme;
        }

        /// <summary>
        /// Get LogicalItem that is directly under main network.
        /// It doesn't have to be the direct parent of this.
        /// Example: JF57 - direct parent of JF57.PT is group, but GetCanvasLogicalItem returns JF57.
        /// </summary>
        private LogicalItemVM GetCanvasLogicalItem()
        {
            // Walks up the ancestors, passing true, and returns the first logical item that is not
            // a logical child.
            return this.GetFirstAncestorAs<LogicalItemVM>(true, logItem => !logItem.IsLogicalChild);
        }

        /// <summary>
        /// Auto connect all logical free logical connectors which are on the sheet.
        /// Due to the propagation to the designer WiringDispatcher must be filled first.
        /// </summary>
        /// <returns>False if user canceled the operation.</returns>
        private Boolean AutoConnectAllLogConnectors(LogicalDeviceVM deviceToConnect)
        {
            // Returns false without a parent device. Otherwise it returns false only when the user
            // cancels the device choice for the first connector.
            if (this.ParentDeviceVM == null)
                return false;
            // Candidates are enabled connectors that have a visual wiring connector and no link.
            // The query is lazy, so it is evaluated again each time it is enumerated.
            IEnumerable<LogicalConnectorVM> freeLogicalCons = this.LogicalConnectorsVM.Where(logCon => logCon.IsEnabled && logCon.HasVisualWiringConnector && logCon.LinkedConnectorVM == null);
            if (freeLogicalCons.Any())
            {
                LogicalConnectorVM firstLogConn = freeLogicalCons.First();
                // The first connector decides the device, possibly through the selection dialog.
                this.AutoConnectLogicalConnector(out var canceledByUser, firstLogConn, null, deviceToConnect, false);
                if (canceledByUser)
                    return false;
                LogicalConnectorVM firstLogConnRedundant = firstLogConn;
                // The remaining connectors are auto-connected only when the first one ended up
                // linked to a device. That device is passed as preferred, and the connector name
                // is shown if a dialog still appears.
                if (firstLogConn.LinkedConnectorVM != null && firstLogConn.LinkedConnectorVM.ParentVM is LogicalDeviceVM)
                {
                    LogicalDeviceVM firstDevice = firstLogConn.LinkedConnectorVM.ParentVM as LogicalDeviceVM;
                    foreach (LogicalConnectorVM c in freeLogicalCons.Where(con => con != firstLogConn))
                    {
                        this.AutoConnectLogicalConnector(out canceledByUser, c, firstLogConnRedundant, firstDevice, true);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Will get device that is visually closest to this device.
        /// </summary>
        /// <param name="devicesToConnect">Devices for which visual intersection should be done.</param>
        /// <returns>Preffered device with intersecting visuals/connectors.</returns>
        private LogicalDeviceVM GetDeviceIntersectingVisually(IEnumerable<LogicalDeviceVM> devicesToConnect)
        {
            // Returns null when there is no document, no active sheet, or no visual of this item
            // on the active sheet.
            var docVM = RootDocument;
            if (docVM == null)
                return null;
            var scheme = docVM.ActiveSchemeVM;
            SheetVM activeSheet = scheme != null ? scheme.ActiveSheetVM : null;
            if (activeSheet == null)
                return null;
            VisualItemVM visualChild = this.GetVisualChildInSheet(activeSheet);
            if (visualChild == null)
                return null;

            Rect myVisualConBBoxExp = visualChild.BoundingBoxExpanded;

            // Keeps the candidate devices whose visual on the active sheet has an expanded
            // bounding box that intersects this item's expanded box.
            var intersectDevices = devicesToConnect.Select(logDev => logDev.GetVisualChildInSheet(activeSheet)).Where(visD => visD != null).
                                                    Where(d => d.BoundingBoxExpanded.IntersectsWith(myVisualConBBoxExp)).ToList();
            // A master device among the overlapping ones wins. Otherwise the first overlapping
            // device is taken, or null if none overlap.
            VisualItemVM intersectingDevice = intersectDevices.FirstOrDefault(d => d.IsMaster);
            if (intersectingDevice != null)
            {
                return (LogicalDeviceVM)intersectingDevice.LogicalElementVM;
            }
            else
            {
                var visSlave = intersectDevices.FirstOrDefault();
                if (visSlave == null)
                    return null;
                else
                    return (LogicalDeviceVM)visSlave.LogicalElementVM;
            }
        }

        /// <summary>
        /// Rebuilds the axis-and-device enum from the nearest encoder combination ancestor. Nothing
        /// happens if the property, the ancestor or the enum type is missing.
        /// </summary>
        public void ReloadAxisAnsDeviceForEncoderCombProperty()
        {
            if (!HasDynamicProperty("IDP_AXIS_AND_DEVICE_FOR_ENCODER_COMB"))
                return;
            LogicalEncoderCombItemVM encoderComb = this.GetFirstAncestorAs<LogicalEncoderCombItemVM>(true);
            if (encoderComb == null)
                return;
            PropertyEnumDynamic combAxisProp = this.GetDynamicProperty("IDP_AXIS_AND_DEVICE_FOR_ENCODER_COMB") as PropertyEnumDynamic;
            if (combAxisProp == null)
                return;
            combAxisProp.Clear();
            string selectedConId = "None";
            combAxisProp.AddEnum("None", "IDS_None");
            int selectedNumber;
            // selectedNumber comes back as an index into axesInfo, and the entry at that index
            // becomes the selection.
            List<Tuple<LogicalDeviceVM, int>> axesInfo = encoderComb.GetPossibleAxisAndDeviceForEncoderComb(true, out selectedNumber, false);
            for (Int32 i = 0; i < axesInfo.Count; i++)
            {
                LogicalDeviceVM logicalDev = axesInfo[i].Item1;
                int axisNumber = axesInfo[i].Item2;
                // Keys combine device id and axis number. For example, device id 7 with axis 2
                // gives "7:2".
                String conId = logicalDev.Id.ToString() + ":" + axisNumber.ToString();
                combAxisProp.AddEnum(conId, logicalDev.Name + " - " + encoderComb.GetAxisTranslation() + " " + axisNumber.ToString());
                if (i == selectedNumber)
                    selectedConId = conId;
            }
            // Unlike the other reloads, the selection is written to ValueEnum on the property
            // object instead of through the item's indexer.
            if (combAxisProp.HasValue(selectedConId))
                combAxisProp.ValueEnum = selectedConId;

            // Logical children may carry the same property, so the reload recurses into them.
            foreach (var c in this.ChildrenVMReadOnly.OfType<LogicalItemVM>().Where(item => item.IsLogicalChild))
            {
                c.ReloadAxisAnsDeviceForEncoderCombProperty();
            }
        }


        #endregion
    }
}
