using GalaSoft.MvvmLight.Messaging;
using SafePLC.MVVM.Model.TreeViewScheme;

namespace SafePLC.MVVM.Messages
{
    /// <summary>
    /// Defines a message type responsible for reporting selection changes of the browser items.
    /// Selection might also be null to simulate the event when no items are selected.
    /// </summary>
    class BrowserItemSelectedMessage : NotificationMessage<ITreeViewPropertyHolder>
    {
        /// <summary>
        /// Exposes the same object as the base content; it may be null when nothing is selected.
        /// </summary>
        public ITreeViewPropertyHolder PropertyHolder => _propertyHolder;

        ITreeViewPropertyHolder _propertyHolder;

        public BrowserItemSelectedMessage(ITreeViewPropertyHolder content, string notification) : base(content,
            notification)
        {
            _propertyHolder = content;
        }
    }
}
