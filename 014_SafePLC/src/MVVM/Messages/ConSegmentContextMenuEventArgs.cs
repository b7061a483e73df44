/*
 * Event data that pairs a connection segment view model with a point; both properties are set by
 * the sender after construction.
 */
using System;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Messages
{
    class ConSegmentContextMenuEventArgs : EventArgs
    {
        #region Properties

        public Point OriginPosition { get; set; }

        public ConSegmentVM SegmentVM { get; set; }

        #endregion
    }
}
