/*
 * Replaces the icon of a user-owned library object. The user picks a PNG, BMP or JPG file, which
 * is copied next to the object's library XML file. The XML's LibraryIcon attribute is rewritten to
 * the new file name, and the old icon file is deleted when the name changed. After a successful
 * change, each library view model bound to the same object instance reloads its icon.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Win32;
using SafePLC.MVVM.Model;
using System.IO;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Command for changing the icon of a library object
    /// </summary>
	internal class ChangeIconOnLibraryStoredObjectCommand : BaseCommand
	{
        /// <summary>
        /// Command constructor.
        /// </summary>
		public ChangeIconOnLibraryStoredObjectCommand()
		{ }
        /// <summary>
        /// Check if command can be executed.
        /// </summary>
        /// <param name="parameter">argument</param>
        /// <returns>Can this command be executed with the arguments.</returns>
        public override bool CanExecute(object parameter)
        {
            if(parameter == null)
                return false;
            // Any non-null parameter must be a LibraryStoredObject, because another type makes
            // this cast throw.
            var clickedObject = (LibraryStoredObject)parameter;
            return clickedObject.IsUserObject && base.CanExecute(parameter);
        }
        /// <summary>
        /// Execute command
        /// </summary>
        /// <param name="parameter">argument</param>
        /// <returns>command success</returns>
		protected override bool OnExecute(object parameter)
		{
            var libStoredObject = (LibraryStoredObject)parameter;
            // The icon lives in the same folder as the object's library file. For example, Path
            // "Lib\Obj.xml" gives "Lib", so a picked "Pics\a.png" is copied to "Lib\a.png" and
            // LibraryIcon becomes "a.png".
            var dirPath = System.IO.Path.GetDirectoryName(libStoredObject.Path);
            if(string.IsNullOrEmpty(dirPath))
                return false;
            var oldImgPath = libStoredObject.GetIconFullPath();
            var oldImgName = System.IO.Path.GetFileName(oldImgPath);
            if(string.IsNullOrEmpty(oldImgName))
                return false;

            var dlg = new OpenFileDialog { Title = LocalizationMgr.GetString("IDS_Select_Image", true), 
                DefaultExt = "*.png|*.png", Filter = "*.png|*.png|*.bmp|*.bmp|*.jpg|*.jpg", 
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)};

            if (dlg.ShowDialog().Value == false)
                return false;
            
            var selectedImgPath = dlg.FileName;
            var selectedImgName = System.IO.Path.GetFileName(selectedImgPath);
            if (string.IsNullOrEmpty(selectedImgName))
                return false;
            
            // The copy overwrites, the XML is saved next, and the old file is deleted last. Any IO
            // or XML exception is shown to the user and ends the command with false.
            try
            {
                //new image to lib
                File.Copy(selectedImgPath, System.IO.Path.Combine(dirPath, selectedImgName), true);
                //xml lib
                var libDoc = XDocument.Load(libStoredObject.Path);
                var libElement = libDoc.Descendants(libStoredObject.ElementType.ToString()).FirstOrDefault();
                if(libElement == null || libElement.Attribute("LibraryIcon") == null)
                    return false;
                libElement.Attribute("LibraryIcon").Value = selectedImgName;
                libDoc.Save(libStoredObject.Path);
                //delete an old img, write new path to libStoredObject
                if (oldImgName != selectedImgName)
                {
                    // If the picked name equals the old one, the overwriting copy has already
                    // replaced the file, so deleting here would remove the new icon.
                    File.Delete(oldImgPath);
                    libStoredObject.LibraryIcon = selectedImgName;
                }
            }
            catch(Exception exc)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(exc.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // Matching is by reference, so only view models wrapping this exact instance reload.
            foreach (var obj in MainVM.DocVM.Library.GetAllLibraryObjectsVMs(SchemeTypeM.NotDefined, false).Where(obj => ReferenceEquals(obj.LibObject, libStoredObject)))
 			    obj.ReloadIcon();
            return true;
        }
	}
}
