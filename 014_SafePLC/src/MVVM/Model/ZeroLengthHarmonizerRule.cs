using System.Linq;

namespace SafePLC.MVVM.Model
{
    // Rule for removing zero length connections
    class ZeroLengthHarmonizerRule : HarmonizerRule
    {
        // Applies this rule to the given connection
        public override bool Harmonize(ConnectionM connection)
        {
            // Remove zero length connections
            bool hasFixedSomething = false;

            // The query is lazy and runs during the loop while segments are deleted; only exactly
            // zero lengths match.
            var segments = connection.Segments.Where(obj => obj.Length == 0.0);
            foreach (var segment in segments)
            {
                // OffsetSegmentM is a formal class --> don't remove
                if (segment is OffsetSegmentM)
                {
                    continue;
                }

                // Remove segment
                var conPnt1 = segment.StartPnt;
                var conPnt2 = segment.EndPnt;
                // An offset point is never merged away; if only the start point is one, the ends
                // are swapped so the other point is merged into it. If both are offset points, the
                // segment stays.
                if (conPnt1 is OffsetPointM)
                {
                    if (conPnt2 is OffsetPointM)
                    {
                        continue;
                    }
                    else
                    {
                        // Exchange conPnt1 with conPnt2
                        var conPnt = conPnt1;
                        conPnt1 = conPnt2;
                        conPnt2 = conPnt;
                    }
                }

                segment.Delete();
                conPnt1.ConnectTo(conPnt2);
                hasFixedSomething = true;
            }

            return hasFixedSomething;
        }
    }
}
