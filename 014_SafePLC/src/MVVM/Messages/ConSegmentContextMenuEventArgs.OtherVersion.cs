/*
 * Event data for a connection segment's context menu: the segment view model and an origin point,
 * both set after construction.
 */
using System;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Messages
{
    class ConSegmentContextMenuEventArgs : EventArgs
    {
        public Point OriginPosition { get; set; }
        public ConSegmentVM SegmentVM { get; set; }
    }
}
