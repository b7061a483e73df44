/*
 * Reports whether connectors and library resource requirements of logical elements are in an error
 * state. A logical connector is bad when it is enabled and visually wired but not linked. A visual
 * connector defers to its logical connector if it has one, and otherwise to its
 * IDP_ValidOnlyIfConnected flag and its connection. A requirement is checked against a resource
 * checker taken from the root logical tree or the parent device.
 */
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.MVVM.Model;
using System.Linq;
using System;

namespace SafePLC.Core.Utilities
{
    static class ValidationUtils
    {
        internal static bool IsLogicalConnectorInBadState(LogicalConnectorVM connectorVm)
        {
            if (!connectorVm.IsEnabled || !connectorVm.HasVisualWiringConnector)
                return false;

            return connectorVm.LinkedConnectorVM == null;
        }
        
        internal static bool IsVisualConnectorInBadState(VisualConnectorVM connectorVm)
        {
            if (connectorVm.LogicalConnectorVM != null)
                return IsLogicalConnectorInBadState(connectorVm.LogicalConnectorVM);

            if(!connectorVm.HasDynamicProperty("IDP_ValidOnlyIfConnected"))
                return false;
            object dynamic = connectorVm["IDP_ValidOnlyIfConnected"];
            // Only a boxed true counts; then a missing connection makes the connector bad.
            return dynamic.Equals(true) && connectorVm.ConnectionVM == null;
        }

        /// <summary>
        /// Returns true, false, or null when the resource is unknown and the requirement isn't
        /// limited to existing resources.
        /// </summary>
        internal static bool? IsRequirementInBadState(LibraryRequirement requirement, LogicalElementVM element)
        {
            if (requirement.OnlyConsume)
                return false;

            //falls es kein device connector ist bzw ein input und output ist, nicht prüfen ...
            if (requirement.ResourceName == "InputDeviceConnectors" || requirement.ResourceName == "OutputDeviceConnectors")
                return false;
            if (requirement.ResourceName.StartsWith("ENCODER_COMBINATIONS_AXIS_"))
                return false;

            // Only an existing bool property set to false disables the check.
            if (!string.IsNullOrEmpty(requirement.EnabledPropertyId))
                if (element.HasProperty(requirement.EnabledPropertyId))
                    if (element[requirement.EnabledPropertyId] is Boolean)
                    {
                        Boolean isEnabled = (Boolean)element[requirement.EnabledPropertyId];
                        if (!isEnabled)
                            return false;
                    }

            ResourceCheckerM resourceChecker = null;
            if (requirement.CheckOnRootLogicalTree)
            {
                var doc = element.RootDocument;
                resourceChecker = doc != null && doc.LogicalTreeVM != null ? doc.LogicalTreeVM.ResourceChecker : null;
            }
            else
            {
                var device = element.ParentDeviceVM;
                resourceChecker = device != null ? device.ResourceChecker : null;
            }

            // Without a checker, such as when ParentDeviceVM is null, the requirement counts as
            // met.
            if (resourceChecker == null)
                return false;

            if (resourceChecker.ContainsResource(requirement.ResourceName))
            {
                //resource checker bridge sets the Io's user is connected only if the Io is not from safe module and not pouly request!
                ResourceCheckerM.Resource resourceInRequest = resourceChecker.GetResource(requirement.ResourceName);
                // Bad when the element's model is connected to no slot of the resource, unless the
                // requirement applies only to existing resources and all its slots are disabled.
                if (!resourceInRequest.IsUserConnectedToAnySlot(element.Model))
                {
                    if (requirement.OnlyIfResourceExists && resourceInRequest.HasAllSlotsDisabled())
                        return false;
                    return true;
                }
            }
            else
            {
                if (requirement.OnlyIfResourceExists)
                    return false;

                return null; //not found and not based on existence
            }

            // Connected to at least one slot: no error.
            return false;
        }
        
    }
}
