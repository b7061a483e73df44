/*
 * Ties a logical group interface to a visual connector on the group (GroupVisualConnector) and
 * keeps that connector in step with the interface. The connector label follows the interface Name,
 * and the connector type follows IDP_Type_Of_Signal. Link changes are recorded for undo and
 * mirrored into the model, and the link is restored from the model-to-view-model map when
 * references are resolved. When the signal type changes on a connected interface, the user is
 * asked to confirm before both connectors are disconnected and retyped. On drop and load, the
 * property is instead pulled from the interface's own connector type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.Core.Utilities;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
    internal class LogicalGroupInterfaceVM : LogicalItemVM
    {
        private VisualConnectorVM _groupVisualConnector;

        public LogicalGroupInterfaceVM(LogicalGroupInterfaceM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview)
            : base(model, modelToViewModelMap, isPreview)
        {
        }

        public VisualConnectorVM GroupVisualConnector
        {
            get { return _groupVisualConnector; }
            set
            {
                if (_groupVisualConnector == value)
                    return;

                // The old and new values are recorded for undo before the field changes.
                Undo.OnChangingField(this, "_groupVisualConnector", _groupVisualConnector, value, true);

                _groupVisualConnector = value;

                // The model link is kept in step, so it can be restored later through
                // ResolveVMReferencesForGroupVisConnector.
                if (value == null)
                    ModelAsLogicalGroupInterfaceM.GroupVisualConnectorM = null;
                else
                    ModelAsLogicalGroupInterfaceM.GroupVisualConnectorM = value.ModelAsConnector;

                // Only connectors that define IDP_Label receive the interface name.
                if (_groupVisualConnector != null && _groupVisualConnector.HasDynamicProperty("IDP_Label"))
                {
                    _groupVisualConnector["IDP_Label"] = this.Name;
                }
                RaisePropertyChanged("GroupVisualConnector");
            }
        }

        public LogicalGroupInterfaceM ModelAsLogicalGroupInterfaceM
        {
            get { return (LogicalGroupInterfaceM)Model; }
        }

        public bool IsInput
        {
            get { return ModelAsLogicalGroupInterfaceM.IsInput; }
        }

        public string ConnectorType 
        {
            get
            {
                VisualConnectorVM con = GetVisualConnector();

                if (con != null)
                    return con.ConnectionType;

                return null;
            }
        }

        public override void ResolveViewModelReferences(Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
        {
            base.ResolveViewModelReferences(modelToViewModelMap);
            ResolveVMReferencesForGroupVisConnector(modelToViewModelMap);
        }

        public VisualConnectorVM GetVisualConnector()
        {
            // A connector is returned only for exactly one visual item that has exactly one
            // connector; any other shape yields null.
            if (this.VisualItemsVM.Count() == 1)
            {
                var connectors = this.VisualItemsVM.First().GetAllConnectors();

                if (connectors.Count() == 1)
                {
                    return connectors.First();
                }
            }

            return null;
        }

        public override bool OnDropped(IDictionary<string, object> customParams, bool autoConnectLogConnectors)
        {
            var ret = base.OnDropped(customParams, autoConnectLogConnectors);
            CheckSignalPropertyValueByConnectorType();
            return ret;
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            CheckSignalPropertyValueByConnectorType();
        }

        protected override void OnDetached(ObjectVM oldParent)
        {
            base.OnDetached(oldParent);
            // Detaching clears the link through the setter, which also clears the model's
            // GroupVisualConnectorM and records the change for undo.
            this.GroupVisualConnector = null;
        }

        protected override void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
        {
            base.OnPropertyChanging(propertyName, originalValue, ref newValue);

            if (propertyName == "IDP_Type_Of_Signal")
            {
                VisualConnectorVM connector = GetVisualConnector();
                // The interface counts as connected when either its own connector or the group
                // connector has a ConnectionVM.
                bool isInterfConnected = connector != null && connector.ConnectionVM != null;

                if (!isInterfConnected && GroupVisualConnector != null)
                {
                    isInterfConnected = GroupVisualConnector.ConnectionVM != null;
                }

                if (isInterfConnected)
                {
                    // Any answer other than Yes, including Cancel, puts back the original value,
                    // so the type does not change.
                    if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Group_Interface_Is_Connected", "IDS_Warning", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                        newValue = originalValue;
                }
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Undo and redo replay recorded changes, so the disconnect and retype below must not
            // run again.
            if (UndoRoot.Current.IsUndoingOrRedoing)
                return;

            if (propertyName == "IDP_Type_Of_Signal")
            {
                string signalType = this["IDP_Type_Of_Signal"] as string;
                VisualConnectorVM connector = GetVisualConnector();
                if (connector != null)
                {
                    // Each connector is disconnected before it is retyped, as the user accepted in
                    // OnPropertyChanging.
                    connector.Disconnect();
                    connector.ConnectionType = signalType;
                }
                if (GroupVisualConnector != null)
                {
                    GroupVisualConnector.Disconnect();
                    GroupVisualConnector.ConnectionType = signalType;
                }
            }
            else if (propertyName == "Name")
            {
                if (GroupVisualConnector != null && GroupVisualConnector.HasDynamicProperty("IDP_Label"))
                {
                    GroupVisualConnector["IDP_Label"] = this.Name;
                }
            }
        }

        private void CheckSignalPropertyValueByConnectorType()
        {
            if (this.HasDynamicProperty("IDP_Type_Of_Signal"))
            {
                VisualConnectorVM connVis = GetVisualConnector();

                // The connector's type is copied into the property, the reverse of
                // OnPropertyChanged. Nothing happens when no single connector exists or the values
                // already match.
                if (connVis != null && this["IDP_Type_Of_Signal"] as string != connVis.ConnectionType)
                {
                    this["IDP_Type_Of_Signal"] = connVis.ConnectionType;
                }
            }
        }

        public void ResolveVMReferencesForGroupVisConnector(Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
        {
            LogicalGroupInterfaceM model = (LogicalGroupInterfaceM)this.Model;
            // A connector missing from the map leaves the current link unchanged.
            if (model.GroupVisualConnectorM != null && modelToViewModelMap.ContainsKey(model.GroupVisualConnectorM))
            {
                this.GroupVisualConnector = (VisualConnectorVM)modelToViewModelMap[model.GroupVisualConnectorM];
            }
        }
    }
}
