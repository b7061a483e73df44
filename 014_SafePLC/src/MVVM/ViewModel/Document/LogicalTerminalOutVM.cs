using System.Collections.Generic;
using System.Linq;
using SafePLC.Core;
using SafePLC.Core.Arranger;
using SafePLC.Core.Commands;
using static SafePLC.Core.Commands.Commands;
using SafePLC.Core.Observers;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Windows;

namespace SafePLC.MVVM.ViewModel.Document
{
    internal class LogicalTerminalOutVM: LogicalItemVM
    {
        public LogicalTerminalOutVM(LogicalTerminalOutM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview)
            : base(model, modelToViewModelMap, isPreview)
        {

        }

        //**************************Interface starts*******************************

        #region Name
        public override string Name
        {
            get
            {
                if (!HasDefaultName)
                    return UserName;

                LogicalTerminalInVM parentTermIn = ParentVM as LogicalTerminalInVM;
                if (parentTermIn != null)
                {
                    // IndexOf is zero-based, so adding one numbers outputs from 1. For example,
                    // the second output of a default-named input numbered 3 reads "<default> 3
                    // (2)".
                    int indexThisChildInOuts = parentTermIn.TerminalOutChildren.ToList().IndexOf(this) + 1;
                    if (parentTermIn.HasDefaultName)
                        return LocalizationMgr.GetString(DefaultNameIDS) + " " + parentTermIn.DefaultNameNumber + " (" + indexThisChildInOuts + ")";
                    else
                        return parentTermIn.Name + " (" + indexThisChildInOuts + ")";
                }

                // This is reached only when the item has its default name and no terminal-in
                // parent.
                return base.Name;
            }
        }

        public override void RaiseAllNamesProperties()
        {
            base.RaiseAllNamesProperties();
            RaisePropertyChanged("CanvasName");
        }
        #endregion

        #region Canvas

        public string CanvasName
        {
            get
            {
                if (!HasDefaultName)
                    return UserName;

                LogicalTerminalInVM parentTermIn = ParentVM as LogicalTerminalInVM;
                if (parentTermIn != null)
                    return parentTermIn.CanvasName;

                // With a default name and no terminal-in parent, nothing is shown on the canvas.
                return string.Empty;
            }
        }

        public LogicalTerminalOutM ModelAsLogicalTerminalOutM
        {
            get
            {
                return (LogicalTerminalOutM)Model;
            }
        }

        public SchemeTypeM Type
        {
            get
            {
                return ModelAsLogicalTerminalOutM.Type;
            }
        }
        
        #endregion


        //*************************************Interface ends**************

        protected override bool CanConnectResourcesOnlyToParentSlots
        {
            get
            {
                return true;
            }
        }

        //Gets the only visual terminalout that represents this logical. There is only terminalout for each logical
        public VisualTerminalOutVM VisualTerminalOut
        {
            get
            {
                // First() throws if there are no visual items, so callers must be sure a visual
                // exists. GetVisualConnector checks for exactly one visual before it uses this.
                return (VisualTerminalOutVM)VisualItemsVM.First();
            }
        }

        public LogicalTerminalInVM LogicalTerminalInVM
        {
            get
            {
                return ParentVM as LogicalTerminalInVM;
            }
        }

        public void ChangeConnectionType(string newSignalType, bool disconnectConnector)
        {
            VisualConnectorVM visConnector = GetVisualConnector(true);
            // Nothing is done when there is no single connector or the type already matches, so
            // repeated calls with the same type have no effect.
            if (visConnector != null && visConnector.ConnectionType != newSignalType)
            {
                if (disconnectConnector)
                    visConnector.Disconnect();

                visConnector.ConnectionType = newSignalType;
                // The property is written only after the connector type is set, so both always
                // hold the same value.
                if (HasDynamicProperty("IDP_Type_Of_Signal"))
                    this["IDP_Type_Of_Signal"] = newSignalType;
            }
        }

        /// <summary>
        /// This returns null unless there is exactly one visual and it has exactly one connector.
        /// The assertOnFail flag is not read here.
        /// </summary>
        public VisualConnectorVM GetVisualConnector(bool assertOnFail = true)
        {
            if (VisualItemsVM.Count() == 1)
            {
                var visConnectors = VisualTerminalOut.GetAllConnectors();
                if (visConnectors.Count() == 1)
                {
                    return visConnectors.First();
                }
            }
            return null;
        }

        public void ReloadTerminalInProperty()
        {
            if (!HasDynamicProperty("IDP_TerminalIn"))
                return;
            PropertyEnumDynamic propTermInList = ModelAsElementObjectM.Property("IDP_TerminalIn") as PropertyEnumDynamic;
            if (propTermInList == null)
                return;

            // The list is rebuilt on every call, and "None" always comes first, so it is still the
            // selection when no matching parent is found.
            propTermInList.Clear(false);
            propTermInList.AddEnum("None", "IDS_None");
            string selectedVal = "None";

            if (ParentVM != null)
            {
                ObjectVM parentSheetOwner = ParentSheetOwner as ObjectVM;
                if (parentSheetOwner != null)
                {
                    // Only terminal-ins whose scheme type matches this one are offered.
                    var allTermsIn = parentSheetOwner.ChildrenVMReadOnly.OfType<LogicalTerminalInVM>().Where(termIn => termIn.Type == Type);

                    foreach (var termIn in allTermsIn)
                    {
                        //only add the ones that can take another terminalOut, and the one that holds this terminalOut
                        if (termIn.CanAttachNextChild() || termIn == ParentVM)
                        {
                            propTermInList.AddEnum(termIn.Id.ToString(), termIn.Name);
                            //add ID of terminalIn where this terminalOut is attached
                            if (termIn == ParentVM)
                                selectedVal = termIn.Id.ToString();
                        }
                    }
                }
            }

            this["IDP_TerminalIn"] = selectedVal; //I loose selection if a control is markes with Read-Only = true

            DocumentVM docVM = RootDocument;
            if (IsSelected && docVM != null)
                docVM.UpdatePropertyGrid();
        }

        public bool IsMyTerminalInInTheSameSheet()
        {
            LogicalTerminalInVM parentTermIn = ParentVM as LogicalTerminalInVM;
            if (parentTermIn == null)
                return false;

            // This compares the sheets of the two visuals, so both VisualTerminalIn and
            // VisualTerminalOut must exist.
            return parentTermIn.VisualTerminalIn.ParentSheetVM == VisualTerminalOut.ParentSheetVM;
        }


        internal override string GetValidationResults(bool iterateOverChildren = true)
        {
            string s = base.GetValidationResults(iterateOverChildren);
            // An output that is not attached to a terminal-in is always reported as an error, in
            // addition to the base results.
            if (!(ParentVM is LogicalTerminalInVM))
                s += String.Format("{0}\r\n", LocalizationMgr.GetStringFormat("IDS_Error_Terminal_In"));

            return s;
        }

        /// <summary>
        /// We check if the connection have 1 input, and if that input type is different, and then we call logicalterminalin to decide
        /// if it can change its type
        /// </summary>
        public void CheckConnectionTypeAndRepairIt()
        {
            VisualConnectorVM thisVisCon = GetVisualConnector();
            if (thisVisCon == null)
                return;

            ConnectionVM conVM = thisVisCon.ConnectionVM;
            // Repair is only attempted when exactly one input feeds the connection; with none or
            // several there is no single type to adopt.
            if (conVM == null || conVM.InConnectorsVM.Count != 1)
                return;

            string inType = conVM.InConnectorsVM.First().ConnectionType;

            if (inType != thisVisCon.ConnectionType)
            {                
                LogicalTerminalInVM termIn = LogicalTerminalInVM;
                
                if (termIn != null)
                {
                    //if the connections of terminalin is not free of other elements, we have to disconnect it                        
                    if (termIn.HasAnyConnectionFromMeOrFromTerminalOuts(false, thisVisCon) == false)
                        termIn.SetTypeOfSignal(inType);
                }
                else
                {
                    //When change the IDP this code will be executed 2 times, so I need to disconnect only from one of them
                    bool wasRaisedByIDPChange = PropChangeCommand.IsExecuting && (PropChangeCommand as BasePropertyChangeCommand).PropertyName == "IDP_Type_Of_Signal";

                    //here proporty chagned command is executing, so I dont need to resave values
                    ChangeConnectionType(inType, wasRaisedByIDPChange/*was raised by IDP change, so I dont need to disconnect*/);
                }
            }
        }

        public override void OnVisualConnectorChangedState(VisualConnectorVM visualConnectorVM, ConnectionVM oldConnection)
        {
            base.OnVisualConnectorChangedState(visualConnectorVM, oldConnection);

            // Only changes on this item's single connector matter; changes on any other connector
            // are ignored.
            if (visualConnectorVM == null || visualConnectorVM != GetVisualConnector(true))
                return;

            CheckConnectionTypeAndRepairIt();

            //update logical connection
            UpdateLogicalConnectionByVisualConnection(visualConnectorVM.ConnectionVM != null ? visualConnectorVM.ConnectionVM : oldConnection);
        }

        /// <summary>
        /// Returns true if terminal out has a valid connection or terminal in has a valid connection
        /// or both
        /// </summary>
        public bool HasAnyConnectionFromMeOrFromTerminalIn(bool ignoreMyConnector = false)
        {
            VisualConnectorVM visConnectorOfThis = GetVisualConnector(true);
            VisualConnectorVM visConnectorOfTermIn = LogicalTerminalInVM != null ? LogicalTerminalInVM.GetVisualConnector(true) : null;

            bool hasConnection = false;
            if (!ignoreMyConnector && visConnectorOfThis != null)
                hasConnection = visConnectorOfThis.ConnectionVM != null && !visConnectorOfThis.ConnectionVM.ModelAsConnectionM.IsPreview;

            if (!hasConnection && visConnectorOfTermIn != null)
                hasConnection = visConnectorOfTermIn.ConnectionVM != null && !visConnectorOfTermIn.ConnectionVM.ModelAsConnectionM.IsPreview;

            return hasConnection;
        }


        //**************************OnProperties starts*******************************
        protected override void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
        {
            base.OnPropertyChanging(propertyName, originalValue, ref newValue);

            if (propertyName == "IDP_TerminalIn")
            {
                string pickedUpTerminalIn = newValue as string;
                if (!String.IsNullOrEmpty(pickedUpTerminalIn) && pickedUpTerminalIn.Equals("None", StringComparison.OrdinalIgnoreCase) == false)
                {
                    ObjectVM parentSheetOwner = ParentSheetOwner as ObjectVM;
                    if (parentSheetOwner != null)
                    {
                        // This parse throws if the value is neither "None" nor a well-formed Guid;
                        // the list built by ReloadTerminalInProperty only offers "None" and
                        // terminal-in Ids.
                        Guid terminalInGuid = new Guid(pickedUpTerminalIn);
                        LogicalTerminalInVM termIn = parentSheetOwner.ChildrenVMReadOnly.OfType<LogicalTerminalInVM>().FirstOrDefault(termin => termin.Id == terminalInGuid);
                        if (termIn != null)
                        {
                            VisualConnectorVM conTermIn = termIn.GetVisualConnector();
                            VisualConnectorVM conThis = GetVisualConnector();

                            if (conTermIn != null && conThis != null)
                            {
                                if (conTermIn.ConnectionType != conThis.ConnectionType && conThis.ConnectionVM != null)
                                {
                                    var resPicUpPanel = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Selected_Terminal_In_Different_Signal", "IDS_Warning", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                                    if (resPicUpPanel != MessageBoxResult.Yes)
                                    {
                                        // Any answer except Yes (No, Cancel or closing the box)
                                        // restores the old value, so the terminal stays on its
                                        // current terminal-in.
                                        newValue = originalValue;
                                    }
                                }
                            }
                        }
                    }
                }
                else //if chage to none
                {
                    VisualConnectorVM thisConnector = GetVisualConnector();

                    if (thisConnector != null && thisConnector.ConnectionVM != null)
                    {
                        // Passing the current connection as the old one runs the type check and
                        // refreshes the logical connection before the terminal is detached from
                        // its terminal-in.
                        OnVisualConnectorChangedState(thisConnector, thisConnector.ConnectionVM);
                    }
                }
                
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // During undo/redo the stored values are restored directly, so the reattach and repair
            // logic below must not run again.
            if (UndoRoot.Current.IsUndoingOrRedoing)
                return;


            if (propertyName == "IsSelected" && IsSelected)
            {
                //I need to update the list of terminalsIn each time this is selected, because terminalsIn can change
                ReloadTerminalInProperty();
            }

            
            // While a document is opening, or when there is no parent device, the side effects
            // below are skipped.
            if (ParentDeviceVM == null || DocumentVM.IsOpening)
                return;

            //*******Terminal out + parent logic, we need to update position and add/remove from parent

            //we have to change attach to terminakIn
            if (propertyName == "IDP_TerminalIn")        
                if (ParentVM != null && HasDynamicProperty("IDP_TerminalIn"))
                {
                    ObjectVM parentSheetOwner = ParentSheetOwner as ObjectVM;
                    if (parentSheetOwner != null)
                    {
                        string idTermIn = this["IDP_TerminalIn"] as string;

                        if (idTermIn.Equals("None", StringComparison.OrdinalIgnoreCase))
                        {
                            //change to terminal none
                            if (ParentVM != parentSheetOwner)
                            {
                                // The output is detached first, so it is never a child of two
                                // parents at once.
                                ParentVM.DetachChild(this);
                                
                                parentSheetOwner.AttachChild(this, false);
                            }
                        }
                        else
                        {
                            Guid terminalInGuid = new Guid(idTermIn);
                            LogicalTerminalInVM termIn = parentSheetOwner.ChildrenVMReadOnly.OfType<LogicalTerminalInVM>().FirstOrDefault(termin => termin.Id == terminalInGuid);
                            if (termIn != null)
                            {       
                                //ATACH terminalout must go at the end, because we have here several notifications with change of parent and also with
                                //add/remove child from parent, so at the end we need to attachthis, so is the last thing that it raises
                                termIn.AttachTerminalOutToMe(this);
                            }
                        }
                    }
                }
        

            if (propertyName == "ParentVM")
            {
                RefreshState(true);
                // Renaming must follow the parent change, because the default name is built from
                // the new parent's name or number and this item's position among its outputs.
                RaiseAllNamesProperties();

                if (ParentVM is LogicalTerminalInVM)
                {
                    VisualConnectorVM visTermIn = GetVisualConnector();
                    if (visTermIn != null)
                    {                        
                        VisualConnectorVM t = (ParentVM as LogicalTerminalInVM).GetVisualConnector();
                        if (t != null && t.ConnectionType != visTermIn.ConnectionType)
                            ChangeConnectionType(t.ConnectionType, true);
                    }
                }


                //Updates the type of signal and links the logical connection to this becuase it changed its parent from termIn to device
                if (ParentVM != null && !(ParentVM is LogicalTerminalInVM))
                {
                    VisualConnectorVM visTermIn = GetVisualConnector();
                    if (visTermIn != null && visTermIn.ConnectionVM != null)
                        UpdateLogicalConnectionByVisualConnection(visTermIn.ConnectionVM);                                        
                }


                if (ParentVM is LogicalTerminalInVM)
                {
                    //AutoAlign ==> I need to update all positions of visuals because parent changed from terminalIn/isPreview to device/notPreview
                    AutoConnectRequirements(false, null, false, true, true);                               
                }

                foreach (VisualTerminalOutVM visTermOut in VisualElementsVM.OfType<VisualTerminalOutVM>())
                {
                    visTermOut.OnParentChangedOnLogicalTerminalOut();
                }

                // The property is raised at the end, after the type, names and visuals have been
                // brought in line with the new parent.
                RaisePropertyChanged("LogicalTerminalInVM");

            }


           

        }
        //**************************OnProperties ends*****************************

        private void UpdateLogicalConnectionByVisualConnection(ConnectionVM connection)
        {
            //I do the update just for wiring type logical terminalsOut
            if(Type == SafePLC.MVVM.Model.SchemeTypeM.Wiring && connection != null && !VisualItemUpdaterObserver.IsExecuting)
            {
                LogicalConnectorVM unusedConnector = null;
                VisualConnectorVM newOutVisConnect = connection.GetRealOutConnector();
                if (newOutVisConnect != null)
                    unusedConnector = newOutVisConnect.LogicalConnectorVM;

                //if there is no any out connector, we grab the first in
                if(unusedConnector == null)
                {
                    VisualConnectorVM firstInVisConnect = connection.GetRealInConnectors().FirstOrDefault();
                    if (firstInVisConnect != null)
                        unusedConnector = firstInVisConnect.LogicalConnectorVM;
                }

                if (unusedConnector != null)
                {
                    VisualConnectorVM thisVisConnector = GetVisualConnector(true);
                    if (thisVisConnector != null)
                    {
                        //Because I call this fn for all logicalTermsOut when frist inElement is opened and connections are created
                        unusedConnector.UpdateLinkedConnectorFromVisual(thisVisConnector, connection);
                    }
                }
            }
        }

        public override void RefreshState(bool iterateOverChildren = true)
        {
            if (IsDeletingMe)
            {
                // An item that is being deleted is never flagged as bad, so it shows no error
                // state while it goes away.
                IsInBadState = false;
                return;
            }

            //We do not call base.refresh because I dont want the logical to be active if termOut is not attached to termIn
            if (!(ParentVM is LogicalTerminalInVM))
            {
                // An output without a terminal-in stays flagged and its children are not
                // refreshed.
                IsInBadState = true;
            }
            else
                base.RefreshState(iterateOverChildren);
        }
        
        protected override void BeforeDelete()
        {
            //This fn is called on parent.detachChild
            //while terminalsout does not have visual connectors until connection is formed, but I keep here the code in case this terminalOut eventualy has connection

            ConnectorSet conSet = new ConnectorSet("");

            VisualConnectorVM visConnector = GetVisualConnector(false);
            if (visConnector != null)
            {
                conSet.AddConnector(visConnector);
                if (visConnector.ConnectionVM != null)
                {
                    // Except leaves out connectors already in the set, so no connector is added
                    // twice.
                    visConnector.ConnectionVM.Connectors.Except(conSet.ConnectorsVM).ToList().ForEach(obj =>
                    {
                        conSet.AddConnector(obj);

                    });
                }
            }

            LogicalTerminalInVM parentTermIn = ParentVM as LogicalTerminalInVM;
            visConnector = parentTermIn != null ? parentTermIn.GetVisualConnector(false) : null;
            if (visConnector != null)
            {
                conSet.AddConnector(visConnector);
                if (visConnector.ConnectionVM != null)
                {
                    visConnector.ConnectionVM.Connectors.Except(conSet.ConnectorsVM).ToList().ForEach(obj =>
                    {
                        conSet.AddConnector(obj);

                    });
                }
            }

            // The delete event is raised before base.BeforeDelete, while the parent and its
            // connections can still be reached.
            VisualUpdateDispatcher.Singleton.RaiseEvent(conSet, VisualUpdateDispatcher.EventConnectionDelete);

            base.BeforeDelete();
        }
    }
}
