/*
 * Opens a settings window bound to a new SettingsVM. The window closes when any sender on the
 * default MvvmLight messenger broadcasts the notification CloseView.
 */
namespace SafePLCApp.MVVM.View {
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using SafePLCApp.MVVM.ViewModel;

    // Interaktionslogik für SettingsV.xaml
    public partial class SettingsView {
        public SettingsView() {
            InitializeComponent();
            // The window registers itself as the recipient, so each registered SettingsView
            // instance reacts to the same broadcast.
            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage>(this, new Action<GalaSoft.MvvmLight.Messaging.NotificationMessage>(NotificationMessageReceived));
            DataContext = new SettingsVM();
        }

        /// <summary>
        /// Receives Notifications from the ViewModels.
        /// </summary>
        private void NotificationMessageReceived(GalaSoft.MvvmLight.Messaging.NotificationMessage msg) {
            // The comparison is exact and case-sensitive, and any other notification is ignored.
            if (msg.Notification == "CloseView") {
                Close();
            }
        }
    }
}
