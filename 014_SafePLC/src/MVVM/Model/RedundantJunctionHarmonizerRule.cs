using System.Collections.Generic;
using System.Linq;

namespace SafePLC.MVVM.Model
{
    // Rule for removing redundant junction lines
    class RedundantJunctionHarmonizerRule : HarmonizerRule
    {
        // Applies this rule to the given connection
        public override bool Harmonize(SafePLC.MVVM.Model.ConnectionM connection)
        {
            // Collect conPnts marked as redundant
            List<ConPointM> redundantConPnts = new ConItemCollector(connection)
            {
                Filter = obj => obj is ConPointM && (obj as ConPointM).IsRedundant
            }.Collect().OfType<ConPointM>().ToList();
            // Points still marked as explicitly redundant count as a fix even though they are only
            // unflagged on this pass.
            bool hasFixedSomething = redundantConPnts.Count != 0;

            // Remove associated segments
            foreach (ConPointM conPnt in redundantConPnts)
            {
                // Keep explicitly redundant points once and reset the flag
                if (conPnt.IsExplicitRedundant)
                {
                    conPnt.IsExplicitRedundant = false;
                    continue;
                }

                // A redundant point is assumed to have exactly two segments: the second segment is
                // dropped and the first is extended to its far end.
                var segment1 = conPnt.GetSegmentAt(0);
                var segment2 = conPnt.GetSegmentAt(1);
                var other = segment2.NextPoint(conPnt);
                segment2.Delete();
                segment1.DisconnectFrom(conPnt);
                segment1.ConnectTo(other);
            }

            return hasFixedSomething;
        }
    }
}
