namespace SafePLC.MVVM.Model
{
    // Moving handler for HV specific components
    class HVItemMoveHandler : BaseItemMoveHandler
    {
        // Create HV specific connector move helper based on the provided VisualConnector
        protected override BaseConnectorMoveHelper OnBuildHelper(VisualConnectorM connector)
        {
            HVConnectorMoveHelper helper = new HVConnectorMoveHelper();

            // Always true at present; the null return stays for helpers that may fail.
            if (!helper.Initialize(connector))
                return null;

            return helper;
        }
    }
}
