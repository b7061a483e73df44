/*
 * Shows an image stored next to a library object's file. LoadImage runs when ImageFullName or
 * DataContext changes. It accepts either a LibraryObjectVM or an ElementObjectVM, and from the
 * second it takes the library object. The image name is resolved against the directory of the
 * object's path and then against its Desc subfolder. The path that the library system reports as
 * existing is read into an Image, which becomes Content.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Library;

namespace SafePLC.Core
{
    public class ImageLoader : ContentControl
    {
		public static readonly DependencyProperty ImageFullNameProperty =
		DependencyProperty.Register("ImageFullName", typeof (string), typeof (ImageLoader), new PropertyMetadata(null, PropertyChangedCallback));
        public string ImageFullName
        {
            get { return (string) GetValue(ImageFullNameProperty); }
            set { SetValue(ImageFullNameProperty, value); }
        }

	    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	    {
		    var uc = (ImageLoader)d;
		    uc.LoadImage();
	    }

		public ImageLoader()
		{
			DataContextChanged += OnDataContextChanged;
		}

		~ImageLoader()
		{
			if (_stream != null)
				_stream.Dispose();
		}

		void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			LoadImage();
		}
		
        private Stream _stream;

        private void LoadImage()
		{
            if (string.IsNullOrEmpty(ImageFullName))
                return;

            if (DataContext == null)
                return;

            var libObj = DataContext as LibraryObjectVM;
            string document;
            if (libObj == null)
            {
                var elementObjectVm = DataContext as ElementObjectVM;
                libObj = elementObjectVm == null ? null : elementObjectVm.GetLibraryObjectVM();
            }

            if (libObj == null)
                return;

            document = System.IO.Path.GetDirectoryName(libObj.LibObject.Path);
            // For example, object path Lib\Logic\And.xml and ImageFullName and.png give
            // Lib\Logic\and.png. If that file is missing, the Desc fallback below tries
            // Lib\Logic\Desc\and.png.
            string fullName = System.IO.Path.Combine(document, ImageFullName);

            var repository = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            if (repository == null)
                return;

            if (!repository.FileExists(fullName))
            {
                document = System.IO.Path.Combine(document, "Desc");
                fullName = System.IO.Path.Combine(document, ImageFullName);
            }

            if (!repository.FileExists(fullName))
                return;

            string mime = null;
            // The stream stays in a field and is closed by the finalizer.
            _stream = repository.GetStream(fullName, ref mime);
            var image = new System.Windows.Controls.Image { Source = Utils.GetImage(_stream, true) };
            this.Content = image;
		}
    }
}
