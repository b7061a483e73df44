/*
 * Shows an HTML description of the library object in DataContext inside a WebBrowser. LoadHtml
 * runs whenever FileBaseName or DataContext changes. It does nothing until both are set, the
 * context is a LibraryObjectVM, the library system exists and a description file is found. Only
 * then are the previous browser and stream disposed and a new browser navigated to the file's
 * stream.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Library;

namespace SafePLC.Core
{
    public class HtmlLoader : ContentControl
    {
        public static readonly DependencyProperty FileBaseNameProperty = 
            DependencyProperty.Register("FileBaseName", typeof(string), typeof(HtmlLoader), new PropertyMetadata(null, PropertyChangedCallback));
        public string FileBaseName
        {
            get { return (string)GetValue(FileBaseNameProperty); }
            set { SetValue(FileBaseNameProperty, value); }
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = (HtmlLoader)d;
            uc.LoadHtml();
        }

        System.Windows.Controls.WebBrowser _browser;

        public HtmlLoader()
        {
            DataContextChanged += OnDataContextChanged;
        }

        ~HtmlLoader()
        {
            if (_stream != null)
                _stream.Dispose();
            // WebBrowser belongs to the UI thread, so its disposal is queued on its dispatcher
            // instead of running on the finalizer thread.
            if (_browser != null)
                _browser.Dispatcher.BeginInvoke(new Action(_browser.Dispose));
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            LoadHtml();
        }
        
        private Stream _stream;

        private void LoadHtml()
        {
            if (string.IsNullOrEmpty(FileBaseName))
                return;

            if (DataContext == null)
                return;

            var libObj = DataContext as LibraryObjectVM;
            if (libObj == null)
                return;

            var repository = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            if (repository == null)
                return;

            // A null result means no description file was found for this object under the base
            // name with the html extension.
            var htmlPath = repository.GetDescriptionFile(libObj.LibObject.Path, FileBaseName, "html");
            if (htmlPath == null)
                return;

            // Disposal happens only after every lookup has succeeded, so a failed lookup leaves
            // the previous page on screen.
            if (_browser != null)
                _browser.Dispose();
            if (_stream != null)
                _stream.Dispose();
            _browser = new System.Windows.Controls.WebBrowser();


            string mime = null;
            // The stream stays referenced by the field because NavigateToStream reads it after
            // this call returns; it is disposed on the next load or in the finalizer.
            _stream = repository.GetStream(htmlPath, ref mime);

            // Navigation errors are ignored, and the browser is still set as Content, so an empty
            // page is shown.
            try
            {
                if (_stream != null)
                    _browser.NavigateToStream(_stream);
            }
            catch (Exception)
            {
            }

            this.Content = _browser;
        }
    }
}
