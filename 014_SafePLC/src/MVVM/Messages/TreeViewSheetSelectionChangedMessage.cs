using GalaSoft.MvvmLight.Messaging;
using SafePLC.MVVM.ViewModel.TreeViewScheme;

namespace SafePLC.MVVM.Messages
{
    /// <summary>
    /// Message which notifies about selection changed in sheet browser.
    /// </summary>
    class TreeViewSheetSelectionChangedMessage : NotificationMessage<ITreeViewSheet>
    {
        /// <summary>
        /// The sheet now selected in the sheet browser; it is the same object as the content.
        /// </summary>
        public ITreeViewSheet SelectedSheet { get; }

        public TreeViewSheetSelectionChangedMessage(ITreeViewSheet content, string notification) : base(content, notification)
        {
            SelectedSheet = content;
        }
    }
}
