/*
 * Exports the icons of a browser folder tree as PNG files into a fixed folder under the temp path.
 * The public entry point empties and recreates that folder, then walks the folders depth first,
 * saving each logical item's icon under its LibraryId and each folder's icon after its children's,
 * so the first file written under a name is kept.
 */
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SafePLC.Core.Utilities
{
    internal static class PmtExportExtensions
    {
        private static string _pmtExportIconsTempDirectoryName = "E559FD41C2D045D7A1C5E29B43A22925";

        public static DirectoryInfo BrowserStructureToLibraryIconsDirectory(this IEnumerable<SimpleBrowserFolderVM> rootFolders)
        {
            string tmpDirPath = Path.Combine(Path.GetTempPath(), _pmtExportIconsTempDirectoryName);

            // Any earlier export is deleted with all its contents, so the directory holds only
            // icons from this call.
            if(Directory.Exists(tmpDirPath))
            {
                Directory.Delete(tmpDirPath, true);
            }

            Directory.CreateDirectory(tmpDirPath);

            // The icons are written into tmpDirPath as a side effect of the walk.
            GetIconsPathsRecurrently(rootFolders, tmpDirPath);

            return new DirectoryInfo(tmpDirPath);
        }

        private static IEnumerable<string> GetIconsPathsRecurrently(IEnumerable<SimpleBrowserFolderVM> rootFolders, string tmpIconsDirName)
        {
            List<string> iconPaths = new List<string>();
            
            foreach (var rootFolder in rootFolders)
            {
                string iconName = rootFolder.IDSName;


                // A master folder is named after its parent device's LibraryId instead of its
                // IDSName.
                if(rootFolder.IsMaster)
                {
                    iconName = rootFolder.ParentDeviceVM.LibraryId;
                }

                foreach (var item in rootFolder.ChildrenForBrowser)
                {
                    SimpleBrowserFolderVM childSubFolder = item as SimpleBrowserFolderVM;
                    if (childSubFolder != null)
                    {
                        // Subfolders are walked by recursing with a one-element list, and their
                        // paths are added to this list.
                        iconPaths.AddRange(GetIconsPathsRecurrently(new List<SimpleBrowserFolderVM> { childSubFolder }, tmpIconsDirName));
                    }
                    else
                    {
                        LogicalItemVM logicalItem = item as LogicalItemVM;
                        if (logicalItem != null)
                        {
                            iconPaths.Add(SaveToTempDirectory(logicalItem.Icon, tmpIconsDirName, logicalItem.LibraryId));
                        }
                    }
                }

                // The folder's own icon is saved only after all of its children.
                iconPaths.Add(SaveToTempDirectory(rootFolder.Icon, tmpIconsDirName, iconName));
            }

            return iconPaths;
        }

        private static string SaveToTempDirectory(this ImageSource imageSource, string tmpIconsDirName, string fileName)
        {
            // Only BitmapImage sources are exported; any other ImageSource, or null, yields null
            // and writes nothing.
            BitmapImage saveImage = imageSource as BitmapImage;

            if(saveImage == null)
            {
                return null;
            }

            string iconFilePath = Path.Combine(tmpIconsDirName, fileName + ".png");
            // If this file is already listed in the directory, nothing is written and null is
            // returned, so an icon saved earlier under the same name is kept.
            if (Directory.GetFiles(tmpIconsDirName).Any(r => r == iconFilePath))
            {
                return null;
            }

            using (FileStream saveToFileStream = new FileStream(iconFilePath, FileMode.Create))
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                // One frame is encoded as PNG; FileMode.Create would overwrite a file of the same
                // name.
                encoder.Frames.Add(BitmapFrame.Create(saveImage));                
                encoder.Save(saveToFileStream as Stream);
            }

            return iconFilePath;
        }
    }
}
