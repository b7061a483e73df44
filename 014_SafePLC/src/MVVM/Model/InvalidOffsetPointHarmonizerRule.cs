using System.Linq;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Replaces offset points that have no offset segment with plain contact points at the same
    /// position.
    /// </summary>
    internal class InvalidOffsetPointHarmonizerRule : HarmonizerRule
    {
        public override bool Harmonize(ConnectionM connection)
        {
            var isHarmonized = false;

            // if offset point is unconnected then convert it to simple contact point
            foreach (var offsetPnt in connection.OffsetPoints.Where(obj => !obj.Segments.OfType<OffsetSegmentM>().Any()))
            {
                isHarmonized = true;

                // take all segments connected to the offset point and save in segmentsCopy
                // even if there are no segments connected - it's ok
                var segmentsCopy = offsetPnt.Segments.ToList();

                // disconnect all upstream
                segmentsCopy.ForEach(obj => obj.DisconnectFrom(offsetPnt));

                // create new contact point
                // set position of the offset point to the newly added contact point
                var newPnt = new ConPointM(offsetPnt.Pos);

                // connect all downstream
                segmentsCopy.ForEach(obj => obj.ConnectTo(newPnt));
            }
            // True if at least one point was replaced, even when it had no segments to move.
            return isHarmonized;
        }
    }
}
