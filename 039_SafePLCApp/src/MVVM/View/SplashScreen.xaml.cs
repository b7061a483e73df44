/*
 * Shows a startup splash screen with a progress bar, a footer naming the entry assembly and its
 * version, and two logos. The logos are read from the current branding folder, falling back to the
 * default branding folder. A caller drives it through the ISplashScreen members: Progress sets the
 * bar value, and SetProgressState switches the bar between determinate and indeterminate.
 * CloseSplashScreen starts the board storyboard, whose completion handler unhooks itself and
 * closes the window.
 */
using System;
using System.Windows;

using DevExpress.Xpf.Core;
using System.Windows.Media.Imaging;
using System.IO;
using SafePLC.Core;
using System.Reflection;

namespace SafePLCApp.MVVM.View
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : ISplashScreen
    {
        /// <summary>
        /// The fade-out storyboard of the window's resources (key "board"); a resource gets no field.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard board => (System.Windows.Media.Animation.Storyboard)Resources["board"];

        /// <summary>
        /// Constructor
        /// </summary>
        public SplashScreen()
        {
            InitializeComponent();
            SetVersionAndDateInfo();
            // The handler is hooked once here so that the fade started by CloseSplashScreen ends
            // by closing the window.
            board.Completed += OnAnimationCompleted;

            try
            {
                var uri = new Uri(Path.Combine(Branding.CurrentBrandingPathAbsolute(), "Images", "splash_application_logo.png"), UriKind.Absolute);
                ImageApplicationLogo.Source = new BitmapImage(uri);
            }
            catch (IOException)
            {
                // Only an IOException, such as a missing file, leads to the default branding logo.
                // If that also fails the image stays empty, and any other exception type
                // propagates out of the constructor.
                try {
                    var uri = new Uri(Path.Combine(Branding.DefaultBrandingPathAbsolute(), "Images", "splash_application_logo.png"), UriKind.Absolute);
                    ImageApplicationLogo.Source = new BitmapImage(uri);
                } catch (IOException) { }
            }
            
            try
            {
                var uri = new Uri(Path.Combine(Branding.CurrentBrandingPathAbsolute(), "Images", "splash_company_logo.png"), UriKind.Absolute);
                ImageCompanyLogo.Source = new BitmapImage(uri);
            }
            catch (IOException) {
                try {
                    var uri = new Uri(Path.Combine(Branding.DefaultBrandingPathAbsolute(), "Images", "splash_company_logo.png"), UriKind.Absolute);
                    ImageCompanyLogo.Source = new BitmapImage(uri);
                } catch (IOException) { }
            }

            
        }

        public void Progress(double value)
        {
            progressBar.Value = value;
        }

        public void CloseSplashScreen()
        {
            board.Begin(this);
        }

        public void SetProgressState(bool isIndeterminate)
        {
            progressBar.IsIndeterminate = isIndeterminate;
        }

        private void OnAnimationCompleted(object sender, EventArgs e)
        {
            // The handler is unhooked before closing so the storyboard, which lives in the
            // window's resources, keeps no further reference to it.
            board.Completed -= OnAnimationCompleted;
            Close();
        }

        public void SetVersionAndDateInfo()
        {
            var assembly = Assembly.GetEntryAssembly();

            var asmName = assembly.GetName();
            var versionInfo = asmName.Version;
            var versionInfoFinal = $"{asmName.Name}, {"Version"} {versionInfo.ToString()}";
            Footer_Text.Text = versionInfoFinal;
        }
    }
}
