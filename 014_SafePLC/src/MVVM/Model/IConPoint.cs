/*
 * Connection item with a position and attached segments, indexed segment access, a junction flag,
 * and disconnection from a single segment.
 */
using System.Collections.Generic;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    interface IConPoint : IConItem
    {
        Point Pos { get; set; }
        IEnumerable<ConSegmentM> Segments { get; }
        int SegmentsCount { get; }
        bool IsJunction { get; }
        ConSegmentM GetSegmentAt(int ndx);
        void DisconnectFrom(ConSegmentM segment);
    }
}
