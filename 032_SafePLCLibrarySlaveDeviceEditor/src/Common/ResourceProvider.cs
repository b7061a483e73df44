using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SafePLC.LibrarySlaveDeviceEditor.Common
{
    /// <summary>
    /// Loads the icons that this assembly carries under Resources/.
    /// </summary>
    public static class ResourceProvider
    {
        private const string ResourcePath = "pack://application:,,,/SafePLC.LibrarySlaveDeviceEditor;component/Resources/";

        public static ImageSource LoadImage(string fileName)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            // fileName is appended unchanged, so it is a path relative to this assembly's
            // Resources/ folder, subfolders included.
            bitmap.UriSource = new Uri(ResourcePath + fileName);
            bitmap.EndInit();

            return bitmap;
        }
    }
}
