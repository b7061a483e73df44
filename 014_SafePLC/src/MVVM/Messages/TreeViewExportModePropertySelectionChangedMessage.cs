using GalaSoft.MvvmLight.Messaging;
using SafePLC.MVVM.Model.TreeViewScheme;

namespace SafePLC.MVVM.Messages
{
    /// <summary>
    /// Message which notifies about a change in the UI for export mode.
    /// This message represents a state change, it unselects previous marked items and
    /// marks the given property as selected.
    /// </summary>
    class TreeViewExportModePropertySelectionChangedMessage : NotificationMessage<ITreeViewBaseProperty>
    {
        /// <summary>
        /// Holds the property to mark as selected; receivers unselect previous items first.
        /// </summary>
        private readonly ITreeViewBaseProperty _property;

        public ITreeViewBaseProperty Property => _property;

        public TreeViewExportModePropertySelectionChangedMessage(ITreeViewBaseProperty content, string notification) : base(content, notification)
        {
            _property = content;
        }
    }
}
