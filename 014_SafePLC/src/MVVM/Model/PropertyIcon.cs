/*
 * A string property whose value names an image file; reading Value returns a BitmapImage for that
 * file, combined with PathToFolder. The folder setter stores paths under the library path relative
 * to it, using the same prefix rule as PropertyContent but with an invariant-culture match.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Properties;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using System.Windows.Media.Imaging;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class PropertyIcon : PropertyString
    {
        [DataMember] string _pathToFolder;

        public PropertyIcon()
        {
            // Starts as empty so that Path.Combine in Icon never receives a null folder before one
            // is set.
            this._pathToFolder = "";
        }

        public string PathToFolder
        {
            get { return _pathToFolder; }
            set
            {
                string currentFolder = AppInfo.PathSettings.LibraryPath;
                if (!Path.IsPathRooted(currentFolder))
                    currentFolder = Path.Combine(AppInfo.Paths.ExecutingDir, currentFolder);
                if (value.IndexOf(currentFolder, StringComparison.InvariantCulture) == 0 && value.Length > currentFolder.Length
                    && (value[currentFolder.Length] == Path.DirectorySeparatorChar || value[currentFolder.Length] == Path.AltDirectorySeparatorChar))
                {
                    value = value.Substring(currentFolder.Length + 1);
                }
                if (_pathToFolder == value)
                    return;
                Undo.OnChangingField(this, "_pathToFolder", _pathToFolder, value, MakeDocumentDirty, MakeCompilationDirty);
                _pathToFolder = value;
            }
        }

        /// <summary>
        /// Tries the library system's image first, then the file on disk, then the help icon; it
        /// returns null when no library system is present.
        /// </summary>
        public virtual BitmapImage Icon
        {
            get
            {
                string filePath = Path.Combine(PathToFolder, ValueString);
                var libSys = SafePlcApi.Current.LibraryProvider.LibrarySystem;
                if (libSys == null) return null;
                var bitmap = libSys.GetImage(filePath) as BitmapImage;
                if (bitmap != null)
                {
                    return bitmap;
                }
                else if(File.Exists(filePath))
                {
                   return Utils.GetImage(filePath, true);
                }
                return Branding.Icon_Help_16 as BitmapImage;
            }
        }

        public override object Value
        {
            get { return Icon; }
            // Only the file name changes; unlike PropertyContent, the folder is kept. A non-string
            // value throws InvalidCastException.
            set
            {
                ValueString = (string)value;
            }
        }
    }
}
