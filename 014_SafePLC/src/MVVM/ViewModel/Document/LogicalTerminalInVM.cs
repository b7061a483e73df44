using SafePLC.Core;
using SafePLC.Core.Commands;
using static SafePLC.Core.Commands.Commands;
using SafePLC.MVVM.Model;
using System;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Collections.Generic;
using SafePLC.Core.Arranger;
using SafePLC.Core.Observers;
using System.Windows;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using System.Globalization;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// View model of LogicalTerminalInM - terminal input.
    /// </summary>
	internal class LogicalTerminalInVM : LogicalItemVM
	{
		private bool _showQuestionDialog = true;

		/// <summary>
		/// Constructor.
		/// </summary>
		public LogicalTerminalInVM(LogicalTerminalInM model, Dictionary<ICloneableObj, Base.IObjectVM> modelToViewModelMap, bool isPreview)
			: base(model, modelToViewModelMap, isPreview)
		{
            RefreshState(true);
		}

        /// <summary>
        /// Canvas name is defined by rules.
        /// </summary>
        public string CanvasName
        {
            get
            {
                if (HasDefaultName)
                {
                    if (this.HasDynamicProperty("IDP_Connected_Element_Name"))
                    {
                        var name = this["IDP_Connected_Element_Name"] as string;
                        if (!string.IsNullOrEmpty(name))
                        {
                            // The first label that exists and is neither empty nor a single space
                            // is appended, in order LabelText, Signal_Label, Label, Connector_Id;
                            // e.g. "Motor" and "X1" give "Motor (X1)".
                            if (this.HasDynamicProperty("IDP_Connected_LabelText") && (string)this["IDP_Connected_LabelText"] != " " && (string)this["IDP_Connected_LabelText"] != "")
                                name += " (" + (string)this["IDP_Connected_LabelText"] + ")";
                            else if (this.HasDynamicProperty("IDP_Connected_Signal_Label") && (string)this["IDP_Connected_Signal_Label"] != " " && (string)this["IDP_Connected_Signal_Label"] != "")
                                name += " (" + (string)this["IDP_Connected_Signal_Label"] + ")";
                            else if (this.HasDynamicProperty("IDP_Connected_Label") && (string)this["IDP_Connected_Label"] != " " && (string)this["IDP_Connected_Label"] != "")
                                name += " (" + (string)this["IDP_Connected_Label"] + ")";
                            else if (this.HasDynamicProperty("IDP_Connected_Connector_Id") && (string)this["IDP_Connected_Connector_Id"] != " " && (string)this["IDP_Connected_Connector_Id"] != "")
                                name += " (" + (string)this["IDP_Connected_Connector_Id"] + ")";
                            return name;
                        }
                    }
                    // Without a connected element name the canvas shows only the default number,
                    // e.g. "4".
                    return this.DefaultNameNumber.ToString(CultureInfo.InvariantCulture);
                }
                return this.UserName;
            }
        }

        public override string Name
        {
            get
            {
                return CanvasName;
            }
            set
            {
                var newValue = value;
                // With brackets, only a trailing single digit in parentheses matches, e.g. "(3)";
                // otherwise any single trailing digit matches, e.g. "3" from "Input3".
                Match match = this.HasDefaultNameNumberInBrackets ? Regex.Match(value, @"\((\d)\)$", RegexOptions.IgnoreCase) : Regex.Match(value, @"\d$", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    int num = 0;
                    string str2;
                    // A name equal to the generated default for that number is stored as null with
                    // the number kept, so it stays a default name and follows renumbering.
                    if ((int.TryParse(this.HasDefaultNameNumberInBrackets ? match.Groups[1].Value : match.Value, out num) && (value == this.GetDefaultName(num.ToString())) && this.CanHaveNewName(value, out str2)))
                    {
                        newValue = null;
                        this.DefaultNameNumber = num;
                    }
                }
                base.Name = newValue;
                // The properties that returns name of object VM need also to be refreshed - we can not use DependentPropertiesAttribute here.
                foreach (var vvVM in this.VisualElementsVM)
                {
                    // Visual elements show this name through their own properties, so each one is
                    // notified by hand.
                    vvVM.RaisePropertyChangedPublic("Name");
                }
            }
        }

        /// <summary>
        /// Reference to the model.
        /// </summary>
		public LogicalTerminalInM ModelAsLogicalTerminalInM { get { return (LogicalTerminalInM)this.Model; } }
        /// <summary>
        /// Type of object - is used from the model.
        /// </summary>
        public SchemeTypeM Type { get { return ModelAsLogicalTerminalInM.Type; } }
        /// <summary>
        /// Children of terminal out type only.
        /// </summary>
        public IEnumerable<LogicalTerminalOutVM> TerminalOutChildren
        {
            get { return this.ChildrenVMReadOnly.OfType<LogicalTerminalOutVM>(); }
        }
        /// <summary>
        /// Determins if one more terminal out can be added.
        /// </summary>
        public bool CanHaveMoreChildren
        {
            get
            {
                // Only these scheme types allow several terminal outs; every other type allows
                // exactly one, see CanAttachNextChild.
                return (this.Type == SchemeTypeM.Functional || this.Type == SchemeTypeM.Groups || this.Type == SchemeTypeM.FastChannel);
            }
        }

        /// <summary>
        /// Only LogicalTerminalOutVM supported as children
        /// </summary>
        public override Type[] SupportedChildTypes
        {
            get
            {
                return new[] { typeof(LogicalTerminalOutVM) };
            }
        }

        /// <summary>
        /// Visual object of this terminal input.
        /// </summary>
		public VisualTerminalInVM VisualTerminalIn { get { return (VisualTerminalInVM)this.VisualItemsVM.First(); } }
		/// <summary>
		/// Color of text - is used from the model
		/// </summary>
		public System.Windows.Media.Color TextColor
		{
			get { return ModelAsLogicalTerminalInM.TextColor; }
			set
			{
				ModelAsLogicalTerminalInM.TextColor = value;
				this.RaisePropertyChanged(() => TextColor);
			}
		}

		/// <summary>
		/// Raises all property changed events - forces updating of wrong dependent properties
		/// </summary>
		public override void RaiseAllNamesProperties()
		{
			base.RaiseAllNamesProperties();
			this.RaisePropertyChanged(() => CanvasName);
			foreach (var clVM in this.TerminalOutChildren)
			{
				clVM.RaiseAllNamesProperties();
			}
		}

        /// <summary>
        /// Attaches LogicalTerminalOutVM to this LogicalTerminalIn - connects the visual items.
        /// </summary>
        /// <param name="termOutVM"></param>
        public void AttachTerminalOutToMe(LogicalTerminalOutVM termOutVM)
        {
            // A terminal out of another scheme type is ignored without notice; CheckChildForAttach
            // reports the same mismatch as an error.
            if (termOutVM == null || this.Type != termOutVM.Type)
                return;
            // Returning here keeps the child from being detached and attached again when it is
            // already in the children list, even if its parent is not set yet.
            if (this.ChildrenVMReadOnly.Contains(termOutVM)) // Maybe command Arrange is running inside AttachChild and the parent is not set yet during arrange
                return;
            var oldParent = termOutVM.ParentVM;
            // The child is detached first so it has only one parent; if attaching fails it is
            // given back to the old parent.
            if (termOutVM.ParentVM != null)
                termOutVM.ParentVM.DetachChild(termOutVM);
            bool failed = !this.AttachChild(termOutVM);
            if (failed && oldParent != null)
                oldParent.AttachChild(termOutVM);
            
            this.ExpandBrowserToMe();
            this.IsExpanded = true; // Also expand children - if logical channels

            if (termOutVM.IsSelected)
                termOutVM.ReloadTerminalInProperty();

            // When this input is already connected, the connector state handler runs again so the
            // new terminal out picks up the connection type.
            var vConnIn = this.GetVisualConnector();
            if (vConnIn.ConnectionVM != null)
                this.OnVisualConnectorChangedState(vConnIn, null);
        }

        /// <summary>
        /// Returns the library logical element paired with this terminal input as its terminal output.
        /// </summary>
        /// <returns>The paired library element, or null if there is none.</returns>
        public LibraryLogicalElement GetMyLibraryTerminalOutPair()
        {
            if (this.HasDynamicProperty("IDP_My_TerminalOut_LibId"))
            {
                var libId = this["IDP_My_TerminalOut_LibId"] as string;
                if (!String.IsNullOrEmpty(libId))
                {
                    if (SafePlcApi.Current.LibraryProvider.ContainsLibraryObjectId(libId))
                    {
                        string libPath = null;
                        var libElem = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(libId, ref libPath);
                        var logicalElem = libElem as LibraryLogicalElement;
                        if (logicalElem != null)
                            return logicalElem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Receives visual connector of this logical element. Returns null if it was not found.
        /// </summary>
        /// <returns></returns>
        public VisualConnectorVM GetVisualConnector(bool assertOnFail = true)
        {
            // A connector is returned only when there is exactly one visual item with exactly one
            // connector; any other layout gives null.
            if (this.VisualItemsVM.Count() == 1)
            {
                var connectors = this.VisualItemsVM.First().GetAllConnectors();
                if (connectors.Count() == 1)
                    return connectors.First();
            }
            return null;
        }

        /// <summary>
        /// Check if this.connector is a different type than its connection type and adjust signal type
        /// </summary>
       public void CheckConnectionTypeAndRepairIt()
        {
            VisualConnectorVM connector = GetVisualConnector();
            // Repair runs only when the line's out connector type differs from this connector and
            // no real (non-preview) connection exists on the terminal outs; this terminal's own
            // connector is ignored in that check.
            if ((connector != null) &&
                (connector.ConnectionVM != null) &&
                (connector.ConnectionVM.OutConnectorVM != null) &&
                (connector.ConnectionVM.OutConnectorVM.ConnectionType != connector.ConnectionType) && /* Connector type does not match the line */
                // Type of the input connector does not match the type of signal
                !HasAnyConnectionFromMeOrFromTerminalOuts(true) &&
                this.HasDynamicProperty("IDP_Type_Of_Signal"))
            {
                // Maybe it is ok to have the out connector type different, than the IN connector, but I am not sure. This can be dangerous.
                var newSignalType = connector.ConnectionVM.OutConnectorVM.ConnectionType;
                // Connectors are retyped without disconnecting, so the existing line is kept while
                // the signal type follows the out connector of the connection.
                ChangeSignalTypeForAllConnectors(newSignalType, false);
                // Suppresses the confirmation in OnPropertyChanging for this repair assignment;
                // the flag is restored right after so user-driven signal type changes still ask.
                this._showQuestionDialog = false; // If it is only repair - do not show the Question dialog "do you want to change..."
                this["IDP_Type_Of_Signal"] = newSignalType;
                this._showQuestionDialog = true;
            }
        }
        public override void OnVisualConnectorChangedState(VisualConnectorVM visualConnectorVM, ConnectionVM oldConnection)
		{
			base.OnVisualConnectorChangedState(visualConnectorVM, oldConnection);
			var vConnIn = this.GetVisualConnector();
			if (visualConnectorVM == null || visualConnectorVM != vConnIn)
				return;

            CheckConnectionTypeAndRepairIt();
            // In wiring schemes the logical connector is updated here only when VisualItemUpdater
            // is not running, because that updater propagates the type itself.
            if (this.Type == SchemeTypeM.Wiring && !VisualItemUpdaterObserver.IsExecuting) //Connection type propagation is executed in VisualItemUpdater
            {
                // After a disconnect the old connection is used, so the logical connector can
                // still be updated.
                var myConnection = visualConnectorVM.ConnectionVM ?? oldConnection;
                if (myConnection != null)
                {
                    LogicalConnectorVM oldLogicalConnection = null;
                    var vConnOut = myConnection.GetRealOutConnector();
                    if (vConnOut != null)
                        oldLogicalConnection = vConnOut.LogicalConnectorVM;
                    // When there is no real out connector, the first real in connector of the
                    // connection provides the logical connector.
                    if (oldLogicalConnection == null)
                    {
                        var vConnIn2 = myConnection.GetRealInConnectors().FirstOrDefault();
                        if (vConnIn2 != null)
                            oldLogicalConnection = vConnIn2.LogicalConnectorVM;
                    }
                    if (oldLogicalConnection != null)
                    {
                        //Update or add logical connector - the old one id deleted
                        oldLogicalConnection.UpdateLinkedConnectorFromVisual(visualConnectorVM, oldConnection);
                    }
                }
            }
        }

		/// <summary>
		/// Returns true if a next child can be attached.
		/// </summary>
        /// <returns>true if more LogicalTerminalOut can be connected.</returns>
        public bool CanAttachNextChild()
        {
            // Returns true when there are no children yet, even for types that allow only one
            // terminal out.
            return this.CanHaveMoreChildren || !this.ChildrenVMReadOnly.Any();
        }
        ///<inheritdoc/>
        public override bool OnDropped(IDictionary<string, object> customParams, bool autoConnectLogConnectors)
        {
            bool res = base.OnDropped(customParams, autoConnectLogConnectors);
            CheckSignalPropertyValueByConnectorType();
            return res;
        }
        /// <inheritdoc/>
        public override void OnLoaded()
        {
            base.OnLoaded();
            CheckSignalPropertyValueByConnectorType();
        }
        /// <inheritdoc/>
        public override string CheckChildForAttach(ObjectVM childVM)
        {
            string str = base.CheckChildForAttach(childVM);
            if (str != null)
                return str;
            var childVM2 = childVM as LogicalTerminalOutVM;
            if (childVM2 != null && childVM2.Type != this.Type)
                return LocalizationMgr.GetStringFormat("IDS_Error_The_Same_Scheme_Type_For_Child", childVM.Name, this.Type);
            return null;
        }
        /// <summary>
        /// Determines if all type-ouptut terminals are in the same sheet.
        /// </summary>
        /// <returns></returns>
        public bool AreAllMyTerminalOutsInTheSameSheet()
        {
            return this.TerminalOutChildren.All(logicalTerminalOut => logicalTerminalOut.VisualTerminalOut.ParentSheetVM == this.VisualTerminalIn.ParentSheetVM);
        }
        /// <summary>
        /// Determines if there is any connection to me or to my terminal out children.
        /// </summary>
        /// <returns>true if there is any remote connection to me (or my outputs) - my direct connector or any terminal out chilod connector.</returns>
        public bool HasAnyConnectionFromMeOrFromTerminalOuts(bool ignoreMyConnector = false, VisualConnectorVM exceptConnector=null)
        {
            var myVisConnector = this.GetVisualConnector();
            var terminalOutsvisualConnectors = this.TerminalOutChildren.Select(termOut => termOut.GetVisualConnector());

            bool hasAnyConnection = false;
            // Preview connections do not count; the excepted connector is skipped for this
            // terminal and for its terminal outs.
            if ((!ignoreMyConnector) && (myVisConnector != null) && (exceptConnector != myVisConnector))
                hasAnyConnection = (myVisConnector.ConnectionVM != null) && (!(myVisConnector.ConnectionVM.ModelAsConnectionM.IsPreview));

            if (!hasAnyConnection)
                hasAnyConnection = terminalOutsvisualConnectors.Where(visCon => visCon != exceptConnector).Any(visCon => (visCon != null) && (visCon.ConnectionVM != null) && (!(visCon.ConnectionVM.ModelAsConnectionM.IsPreview)));
            return hasAnyConnection;
        }
        /// <inheritdoc/>
        internal override string GetValidationResults(bool iterateOverChildren = true)
        {
            string message = base.GetValidationResults(iterateOverChildren);

            // A terminal input without any terminal out is reported as invalid; RefreshState marks
            // it as bad for the same reason.
            if (!this.ChildrenVMReadOnly.Any())
                message += string.Format("{0}\r\n", LocalizationMgr.GetStringFormat("IDS_Error_Terminal_Out"));
            return message;
        }
        /// <inheritdoc/>
        protected override void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
        {
            base.OnPropertyChanging(propertyName, originalValue, ref newValue);
            if (propertyName == "IDP_Type_Of_Signal")
            {
                var processMsg = PropChangeCommand.IsExecuting && ((BasePropertyChangeCommand)PropChangeCommand).PropertyName == "IDP_Type_Of_Signal";
                // The question is shown only when the change comes from a property change command
                // for this same property and something is connected; any answer but Yes restores
                // the original value, so the change is dropped.
                if ((this._showQuestionDialog) && (processMsg) && HasAnyConnectionFromMeOrFromTerminalOuts())
                {
                    if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Terminal_In_Out_Is_Connected", "IDS_Warning", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                        newValue = originalValue; // Do not process this change
                }
            }
        }
        /// <inheritdoc/>
        protected override void OnDynamicPropertyChanged(string propertyName)
        {
            base.OnDynamicPropertyChanged(propertyName);
            if (propertyName == "IDP_Type_Of_Signal")
            {
                // We must not propagate signal type to the hidden segments when LORRITOR is importing.
                var updatePropertyFromPrilaVo = PropChangeCommand.IsExecuting && ((BasePropertyChangeCommand)PropChangeCommand).PropertyName == "IDP_Type_Of_Signal";

                var newSignalType = this["IDP_Type_Of_Signal"] as string;
                ChangeSignalTypeForAllConnectors(newSignalType, updatePropertyFromPrilaVo);
            }
            else if (propertyName == "IDP_Connected_Element_Name")
            {
                this.RaiseAllNamesProperties();
            }
        }
        public void SetTypeOfSignal(string newSignalType)
        {
            if (this.HasDynamicProperty("IDP_Type_Of_Signal"))
                this["IDP_Type_Of_Signal"] = newSignalType;
        }

        /// <inheritdoc/>
        protected override void OnChildrenChanged(NotifyCollectionChangedAction action, IEnumerable<ObjectVM> oldItems, IEnumerable<ObjectVM> newItems)
		{
			base.OnChildrenChanged(action, oldItems, newItems);
            // The properties that returns name of children VM need also to be refreshed - we can not use DependentPropertiesAttribute here.
            foreach (var clVM in this.TerminalOutChildren)
            {
                clVM.RaiseAllNamesProperties();
            }
            this.RefreshState();
        }
        /// <inheritdoc/>
        public override void RefreshState(bool iterateOverChildren = true)
        {
            // An element being deleted is never marked bad, so it does not show an error while it
            // is removed.
            if (this.IsDeletingMe)
            {
                this.IsInBadState = false;
                return;
            }
            if (!this.ChildrenVMReadOnly.Any())
            {
                this.IsInBadState = true;
                return;
            }
            // Base refresh runs only when there are children; an empty terminal returns early with
            // the bad state set.
            base.RefreshState(iterateOverChildren);
        }
        /// <summary>
        /// If visual connector has different type, than the type of signal property, the signal type is adjusted to the connector type.
        /// Should hapen when the signal type changed via LORRITOR connection info (GroupId).
        /// </summary>
        private void CheckSignalPropertyValueByConnectorType()
        {
            if (this.HasDynamicProperty("IDP_Type_Of_Signal"))
            {
                var visConnectorVM = this.GetVisualConnector();
                // Assigning the property raises OnDynamicPropertyChanged, which retypes the
                // terminal out connectors to match the connector.
                if ((visConnectorVM != null) && (this["IDP_Type_Of_Signal"] as string != visConnectorVM.ConnectionType))
                {
                    this["IDP_Type_Of_Signal"] = visConnectorVM.ConnectionType;
                }
            }
        }
        /// <summary>
        /// Changes signal type for all related VisualConnectorVM-s.
        /// </summary>
        /// <param name="newSignalType"></param>
        private void ChangeSignalTypeForAllConnectors(string newSignalType, bool disconnectMeBeforeChange = true)
        {
            // Pay attention - connections are deleted!!
            // In most cases connector type determines connection type - the opossite does not happen
            var connectorIn = this.GetVisualConnector();
            // Connections are removed before retyping unless the caller asks not to, because the
            // connector type determines the connection type and not the other way round.
            if ((connectorIn != null) && (connectorIn.ConnectionType != newSignalType))
            {
                if (disconnectMeBeforeChange) //If this action is executed during LORRITOR import, we should not disconnect connection until LORRITOR change the line type
                    connectorIn.Disconnect();
                connectorIn.ConnectionType = newSignalType;
            }
            // Terminal outs are retyped even when this connector already has the new type, so
            // children stay aligned with the input.
            foreach (var termOut in this.TerminalOutChildren)
            {
                termOut.ChangeConnectionType(newSignalType, disconnectMeBeforeChange);
            }
        }
        ///<inheritdoc/>
        protected override void BeforeDelete()
        {
            // The set gathers this connector, the terminal out connectors and every other
            // connector on their connections, so the delete observer can reconnect free connectors
            // afterwards.
            ConnectorSet connSet = new ConnectorSet("");
            // Using the connector InVM must be before ParentVM = null from JustBeforeDelete. It's used by VisualUpdateDispatcher.EventConnectionDelete observer
            VisualConnectorVM visConnector = GetVisualConnector(false);
            // This ConnectorSet is used by VisualUpdateDispatcher.EventConnectionDelete post arrange observer. 
            // The connectors in the set must be free - not attached to any connection, so the observer can make a new connection over them if the connection is necessary.
            if (visConnector != null)
            {
                connSet.AddConnector(visConnector);
                if (visConnector.ConnectionVM != null)
                    visConnector.ConnectionVM.Connectors.Except(connSet.ConnectorsVM).ToList().ForEach(obj => connSet.AddConnector(obj));
            }
            foreach (var termOut in this.TerminalOutChildren)
            {
                visConnector = termOut.GetVisualConnector(false);
                if (visConnector != null)
                {
                    connSet.AddConnector(visConnector);
                    if (visConnector.ConnectionVM != null)
                        visConnector.ConnectionVM.Connectors.Except(connSet.ConnectorsVM).ToList().ForEach(obj => connSet.AddConnector(obj));
                }
            }
            // Raised before base.BeforeDelete, because the observer still needs the connectors
            // while the parent relations are intact.
            VisualUpdateDispatcher.Singleton.RaiseEvent(connSet, VisualUpdateDispatcher.EventConnectionDelete);
            base.BeforeDelete(); // works recursivelly and also with VisualTerminalIn which checks connections of logical terminal-in
        }
	}
}
