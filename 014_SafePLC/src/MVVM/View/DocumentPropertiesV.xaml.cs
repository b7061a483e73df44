using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for DocumentPropertiesV.xaml
    /// </summary>
    public partial class DocumentPropertiesV : UserControl
    {
        public DocumentPropertiesV()
        {
            InitializeComponent();

            //MessengerInstance is used by default for the Register/Unregister methods, for the Send methods, and when no messenger instance is provided to the constructor of a class.
            //The default instance is available from the Default static property.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage>(this, NotificationMessageReceived);
        }

        /// <summary>
        /// Only the "ExpandConnectionSettings" notification is acted on; every other notification
        /// is ignored.
        /// </summary>
        private void NotificationMessageReceived(GalaSoft.MvvmLight.Messaging.NotificationMessage msg)
        {
            if (msg.Notification == "ExpandConnectionSettings")
            {
                ExpandConnectionSettings();
            }
        }

        private void ExpandConnectionSettings()
        {
            // Brings the visual tree up to date so that expanders in tabs not yet shown can be
            // found.
            UpdateLayout();//otherwise FindVisualChildren errors happen

            // Leaves exactly one expander open, the one holding ConnectClassV, and collapses all
            // the others.
            TabControl.FindVisualChildren<Expander>(true).ForEach(e => e.IsExpanded = (e.Content is ConnectClassV));
        }
    }
}
