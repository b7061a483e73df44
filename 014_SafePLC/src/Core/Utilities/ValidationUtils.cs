/*
 * Decides whether connectors and library resource requirements are in an error state; null
 * connectors and a null requirement count as not in error. A logical connector is bad when it is
 * enabled and has a visual wiring connector but no linked partner. A visual connector defers to
 * its logical connector when it has one; otherwise, unless it sits in a hidden FastChannel scheme
 * or is inactive, it is bad when its IDP_ValidOnlyIfConnected value is true and it has no
 * connection.
 */
namespace SafePLC.Core.Utilities
{
    using System;
    using SafePLC.MVVM.Model;
    using SafePLC.MVVM.ViewModel.Document;
    using SafePLC.MVVM.ViewModel.Document.Base;

    /// <summary>
    /// Helper methods for validation.
    /// </summary>
    internal static class ValidationUtils
    {
        #region Methods

        internal static bool IsLogicalConnectorInBadState(LogicalConnectorVM connectorVm)
        {
            return connectorVm != null && connectorVm.IsEnabled && connectorVm.HasVisualWiringConnector &&
                   connectorVm.LinkedConnectorVM == null;
        }

        internal static bool IsVisualConnectorInBadState(VisualConnectorVM connectorVm)
        {
            if (connectorVm == null)
                return false;

            if (connectorVm.LogicalConnectorVM != null)
            {
                return IsLogicalConnectorInBadState(connectorVm.LogicalConnectorVM);
            }

            // Fast Channel pseudo connectors aren't on visual layer (yet in normal mode), and should be ignored for errors.
            if (connectorVm.ParentSchemeVM != null && connectorVm.ParentSchemeVM.SchemeType == SchemeTypeM.FastChannel
                && connectorVm.ParentSchemeVM != null && !connectorVm.ParentSchemeVM.IsVisible)
            {
                return false;
            }

            // Connectors without the dynamic property, or marked inactive, are never in error
            // here.
            if (!connectorVm.HasDynamicProperty("IDP_ValidOnlyIfConnected") || connectorVm.IsInactive)
            {
                return false;
            }

            // The property must hold a boxed true; any other value, such as the string "true",
            // doesn't count.
            return connectorVm["IDP_ValidOnlyIfConnected"].Equals(true) && connectorVm.ConnectionVM == null;
        }

        internal static bool? IsRequirementInBadState(LibraryRequirement requirement, LogicalElementVM element)
        {
            // Returns null only when the resource is unknown and the requirement doesn't depend on
            // existence; true means the element's model uses no slot of an existing resource.
            if (requirement == null || requirement.OnlyConsume)
            {
                return false;
            }

            // Requirements existence errors are disabled for device connectors.
            if(requirement.ResourceName == "InputDeviceConnectors" || requirement.ResourceName == "OutputDeviceConnectors")
            {
                return false;
            }

            if(requirement.ResourceName.StartsWith("ENCODER_COMBINATIONS_AXIS_"))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(requirement.EnabledPropertyId))
            {
                // Only an existing bool property that is false disables the check; a missing or
                // non-bool value leaves it active.
                if (element.HasProperty(requirement.EnabledPropertyId)
                    && element[requirement.EnabledPropertyId] is bool
                    && !(bool)element[requirement.EnabledPropertyId])
                {
                    return false;
                }
            }

            // The checker comes from the root document's logical tree or from the parent device,
            // as the requirement says; any missing link in the chain gives no checker and so
            // false.
            var rc = requirement.CheckOnRootLogicalTree
                ? element.RootDocument?.LogicalTreeVM?.ResourceChecker
                : element.ParentDeviceVM?.ResourceChecker;
            if (rc == null)
            {
                return false;
            }
            if (rc.ContainsResource(requirement.ResourceName))
            {
                var res = rc.GetResource(requirement.ResourceName);
                if (!res.IsUserConnectedToAnySlot(element.Model))
                {
                    // An unconnected element is excused only when the requirement applies to
                    // existing resources and every slot of this one is disabled.
                    if (requirement.OnlyIfResourceExists && res.HasAllSlotsDisabled())
                    {
                        return false;
                    }
                    return true;
                }
            }
            else
            {
                if (requirement.OnlyIfResourceExists)
                {
                    return false;
                }
                return null;
            }
            return false;
        }
        #endregion
    }
}
