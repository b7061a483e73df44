/*
 * Removes non-rigid blind segments from a connection, then keeps removing any segment left as the
 * only one at an end point of a removed segment, so dangling chains collapse step by step. The
 * result tells whether the first pass found anything to remove.
 */
using System.Collections.Generic;
using System.Linq;

namespace SafePLC.MVVM.Model
{
    internal class BlindSegmentHarmonizerRule : HarmonizerRule
    {
        public override bool Harmonize(ConnectionM connection)
        {
            ConItemCollector col = new ConItemCollector(connection);
            col.Filter = obj => (obj is ConSegmentM) && (!obj.IsRigid) && (((ConSegmentM)obj).IsBlind);
            List<ConSegmentM> itemsToDelete = col.Collect().OfType<ConSegmentM>().ToList();
            bool harmonized = itemsToDelete.Count != 0;

            while (itemsToDelete.Count != 0)
            {
                ConSegmentM deleted = itemsToDelete.Last();

                IConPoint start = deleted.StartPnt;
                IConPoint end = deleted.EndPnt;

                deleted.Delete();
                itemsToDelete.RemoveAt(itemsToDelete.Count - 1); // del 'deleted' from that list in a case if 'deleted' would be added to the list in the next step

                // A point left with exactly one segment makes that segment a new dangling end, so
                // it is queued even if it is rigid or not blind; e.g. a blind stub A–B followed by
                // B–C, with only B–C left at B, removes B–C next.
                if (start.SegmentsCount == 1) itemsToDelete.Add(start.GetSegmentAt(0));
                if (end.SegmentsCount == 1) itemsToDelete.Add(end.GetSegmentAt(0));
            }

            return harmonized;
        }
    }
}
