/*
 * Splash window that shows branded logos, a progress bar and the startup assembly's name and
 * version, and closes itself by playing a storyboard. Each logo is loaded from the current
 * branding folder first, then from the default branding folder if that load throws an IOException;
 * if both fail, the image stays empty. Callers drive the progress bar through Progress and
 * SetProgressState, then call CloseSplashScreen, and the window closes only when the animation
 * finishes.
 */
using DevExpress.Xpf.Core;
using System;
using System.IO;
using System.Reflection;

namespace SafePLCApp.MVVM.View {
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : ISplashScreen {
        public SplashScreen() {
            InitializeComponent();
            SetVersionAndDateInfo();
            // The window is not closed directly; this handler closes it once the storyboard
            // started by CloseSplashScreen completes.
            board.Completed += OnAnimationCompleted;

            try {
                var uriString = Path.Combine(SafePLC.Core.Branding.CurrentBrandingPathAbsolute(), "Images", "splash_application_logo.png");
                var uri = new Uri(uriString);
                ImageApplicationLogo.Source = new System.Windows.Media.Imaging.BitmapImage(uri);
            }
            catch (IOException) {
                // Only an IOException leads to the default branding path; any other exception is
                // not caught here.
                try {
                    var uriString = Path.Combine(SafePLC.Core.Branding.DefaultBrandingPathAbsolute(), "Images", "splash_application_logo.png");
                    var uri = new Uri(uriString);
                    ImageApplicationLogo.Source = new System.Windows.Media.Imaging.BitmapImage(uri);
                }
                catch (IOException) {
                }
            }

            try {
                var uriString = Path.Combine(SafePLC.Core.Branding.CurrentBrandingPathAbsolute(), "Images", "splash_company_logo.png");
                var uri = new Uri(uriString);
                ImageCompanyLogo.Source = new System.Windows.Media.Imaging.BitmapImage(uri);
            }
            catch (IOException) {
                try {
                    var uriString = Path.Combine(SafePLC.Core.Branding.DefaultBrandingPathAbsolute(), "Images", "splash_company_logo.png");
                    var uri = new Uri(uriString);
                    ImageCompanyLogo.Source = new System.Windows.Media.Imaging.BitmapImage(uri);
                }
                catch (IOException) {
                }
            }
        }
        public void Progress(double value) {
            progressBar.Value = value;
        }
        public void CloseSplashScreen() {
            // Starting the storyboard is all this does; the window stays open until Completed
            // fires.
            board.Begin(this);
        }
        public void SetProgressState(bool isIndeterminate) {
            progressBar.IsIndeterminate = isIndeterminate;
        }
        void OnAnimationCompleted(object sender, EventArgs e) {
            // Detaching first means a later run of the same storyboard does not call Close on this
            // window again.
            board.Completed -= OnAnimationCompleted;
            Close();
        }
        
        public void SetVersionAndDateInfo()
        {
            // The entry assembly is the one the process started from, so the footer names the
            // application rather than this library.
            var executingAssembly = Assembly.GetEntryAssembly();
            var name = executingAssembly.GetName();

            var version = name.Version;
            var display = string.Format("{0}, {1} {2}", name.Name, "Version", version);
            this.Footer_Text.Text = display;
        }
    }
}
