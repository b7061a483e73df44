namespace SafePLCApp.MVVM.View {
    using SafePLC;
    using SafePLC.Core;
    using SafePLC.Core.Logging;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Navigation;

    public partial class AboutWindow {
        /// <summary>
        /// Constructor
        /// </summary>
        public AboutWindow() {
            InitializeComponent();

            Uri weblink;
            // The localized string may be relative or absolute; if it does not parse, weblink
            // stays null and the hyperlink gets no target.
            Uri.TryCreate(LocalizationMgr.GetString("IDS_About_Vendor_Url", true), UriKind.RelativeOrAbsolute, out weblink);
            tCopyrightHyperlink.NavigateUri = weblink;
        }

        private void BOkClick(object sender, RoutedEventArgs e) {
            //Close Dialog.
            Close();
        }

        /// <summary>
        /// Fill in content from Assembly Information.
        /// </summary>
        private void FillData(object sender, RoutedEventArgs e) {
            Version version = AppInfo.AppVersion;


            tVersionContent.Text = $"{version.Major}.{version.Minor}";
            tVersionLibrary.Text = SafePlcApi.Current.LibraryVersion;
            tBuildContent.Text = (version).ToString();

            //Get the Last Write Time of the executing assembly file
            var dateTime = File.GetLastWriteTime(System.Reflection.Assembly.GetExecutingAssembly().Location);
            //Convert DateTime to get the results 
            tCompileDateContent.Text = dateTime.ToString("D");

            tOSContent.Text = Environment.OSVersion.VersionString;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            Process.Start(e.Uri.ToString());
            // Marking the event handled stops it from bubbling on to other handlers once the
            // process has been started.
            e.Handled = true;
        }
    }
}
