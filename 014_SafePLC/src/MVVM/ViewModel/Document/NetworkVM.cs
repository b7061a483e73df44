using System.Collections.Generic;
using System.Windows.Media;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Observers;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// logical network object
    /// this is element based component, since network can exist in both schemes - functional and fd
    /// 
    /// Network object must not be supported for relocation/deletion/duplication from the user since its life cycle is controlled by the device itself.
    /// </summary>
    class NetworkVM : LogicalElementVM
    {
        public const string NetworkPropertyPrefix = "NETWORK_";
        public const string NetworkKind_Decentral = "Decentral";
        public const string NetworkKind_Complex = "Complex";
        public const string NetworkKind_SDBus = "SD-Bus";
        public const string NetworkKind_Fieldbus = "Fieldbus";
        /// <summary>
        /// The trailing space is part of the value, so a property name built from it ends in a
        /// space and a trimmed string will not match it.
        /// </summary>
        public const string NetworkKind_FastChannel = "FastChannel ";
        public const string NetworkKind_MasterToMaster = "MasterToMaster";

        /// <summary>
        /// Builds the dynamic property name for a network kind by prefixing it, e.g. "Fieldbus"
        /// gives "NETWORK_Fieldbus".
        /// </summary>
        public static string GetNetworkPropertyName(string networkKind)
        {
            return NetworkPropertyPrefix + networkKind;
        }

        public NetworkVM(NetworkM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview=false)
            : base(model, modelToViewModelMap, isPreview)
        {
        }

        /// <summary>
        /// Hard cast: throws if the model is not a NetworkM, which the constructor signature
        /// guarantees for instances built through it.
        /// </summary>
        public NetworkM ModelAsNetworkVM
        {
            get { return (NetworkM)Model; }
        }

        public string NetworkKind
        {
            get
            {
                return ModelAsNetworkVM.NetworkKind;
            }
        }

        public string ConnectionType
        {
            get
            {
                return ModelAsNetworkVM.ConnectionType;
            }
        }

        /// <summary>
        /// Returns null when the model has no library definition, so bindings must tolerate a
        /// missing icon.
        /// </summary>
        public override ImageSource Icon
        {
            get 
            {
                LibraryObject definition = ModelAsElementObjectM.GetDefinition();
                if (definition == null)
                {
                    return null;
                }
                return definition.GetIcon();
            }
        }

        /// <summary>
        /// icon dimensions in pixels
        /// </summary>
        public override double IconSize
        {
            get { return 32; }
        }

        /// <summary>
        /// Falls back to a fixed resource key when no library definition exists; the result is a
        /// key that Name passes through localization.
        /// </summary>
        public override string DefaultNameIDS
        {
            get
            {
                LibraryObject definition = ModelAsElementObjectM.GetDefinition();
                if (definition == null)
                {
                    return "IDS_Local_Network";
                }
                return definition.DisplayName;
            }
        }

        /// <summary>
        /// Precedence: a user-given name wins, then a non-empty IDP_Network_Name value, then the
        /// localized default when the model name is blank, and otherwise the base name.
        /// </summary>
        public override string Name
        {
            get
            {
                if (!HasDefaultName)
                {
                    return UserName;
                }

                //special custom network naming
                if (HasDynamicProperty("IDP_Network_Name"))
                {
                    var customName = this["IDP_Network_Name"] as string;
                    if (!string.IsNullOrEmpty(customName))
                    {
                        return LocalizationMgr.GetString(customName, true);
                    }
                }
                else if (string.IsNullOrWhiteSpace(Model.Name))
                {
                    return LocalizationMgr.GetString(DefaultNameIDS, true);
                }

                return base.Name;
            }
        }

        /// <summary>
        /// Fixed at false, so no delete command can be offered for a network.
        /// </summary>
        public override bool CanBeDeletedByUser
        {
            get
            {
                //we do not want the user to be able to delete this object - network life-cycle is controlled by its side devices
                return false;    
            }
        }

        public override bool IsDocSelSetFriendly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Calls the shared utility directly instead of the base override, so only this element's
        /// own definition is written and inherited properties are left out.
        /// </summary>
        public override void WriteToConfiguration(LogicalDeviceVM masterDevice, ConfigurationMgr configurations, bool callConfigurationCRCFunction, bool usePresetValues, ref string error)
        {
            //do not write inherited properties - we do not want network to be part of the build hierarchy
            LogicalItemVM.WriteToConfigurationUtil(masterDevice, this, ModelAsLogicalElementM.GetDefinition() as LibraryLogicalElement, configurations, callConfigurationCRCFunction, usePresetValues, ref error);        
        }

        protected override void OnDynamicPropertyChanged(string propertyName)
        {
            base.OnDynamicPropertyChanged(propertyName);

            // A renamed network changes every displayed name form and the parent device's visuals,
            // so both are refreshed.
            if (propertyName == "IDP_Network_Name")
            {
                RaiseAllNamesProperties();
                VisualUpdateDispatcher.Singleton.RaiseEvent(ParentDeviceVM, VisualUpdateDispatcher.EventDirty);
            }
            else if (propertyName == "IDP_Usage") //we don't want network to be considered in the element hierarchy, and we use it specificly for the level of the PLC in the network
            {
                VisualUpdateDispatcher.Singleton.RaiseEvent(ParentDeviceVM, VisualUpdateDispatcher.EventDirty);
            }           
        }
    }
}
