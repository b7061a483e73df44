using System.Windows;

namespace SafePLC.MVVM.Model
{
    // HV specific helper class encapsulation any connector move specializations
    class HVConnectorMoveHelper : BaseConnectorMoveHelper
    {
        // Initializes the connector move helper for the provided connector
        public override bool Initialize(VisualConnectorM connector)
        {
            // Assumes the connector has an offset point; there is no null check here.
            _connector = connector;

            OffsetPointM offsetPoint = _connector.GetOffsetPointM(null);
            OffsetSegmentM offsetSegment = offsetPoint.OffsetSegmentM;

            SetupRefPoint(offsetPoint, offsetSegment);

            return true;
        }

        // Updates the postion of the connector as well as any connections associated.
        public override void Move(Vector delta)
        {
            OffsetPointM offsetPoint = _connector.GetOffsetPointM(null);
            OffsetSegmentM offsetSegment = offsetPoint.OffsetSegmentM;

            MoveRefPoint(offsetPoint, offsetSegment, delta);
        }
    }
}
