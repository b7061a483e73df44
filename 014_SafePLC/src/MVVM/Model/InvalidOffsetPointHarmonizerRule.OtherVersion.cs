/*
 * Replaces each offset point of a connection that has no offset segment attached with a plain
 * connection point at the same position, moving its segments across, and reports whether any point
 * was replaced.
 */
using System.Linq;

namespace SafePLC.MVVM.Model
{
    internal class InvalidOffsetPointHarmonizerRule : HarmonizerRule
    {
        public override bool Harmonize(ConnectionM connection)
        {
            var harmonized = false;

            foreach (var offsetPnt in connection.OffsetPoints.Where(obj => !obj.Segments.OfType<OffsetSegmentM>().Any()))
            {
                harmonized = true;
                var conSegs = offsetPnt.Segments.ToList();
                conSegs.ForEach(obj => obj.DisconnectFrom(offsetPnt));
                var newPnt = new ConPointM(offsetPnt.Pos);
                conSegs.ForEach(obj => obj.ConnectTo(newPnt));
            }

            return harmonized;
        }
    }
}
