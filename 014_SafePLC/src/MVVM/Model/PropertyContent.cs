/*
 * A string property whose value names a XAML file; reading Value loads that file, relative to
 * PathToFolder, as a WPF element through the library system. The folder is stored relative to the
 * library path where possible, and changes pass through Undo like those of the other properties.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Properties;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class PropertyContent : PropertyString
    {
        [DataMember]
        string _pathToFolder;

        public string PathToFolder
        {
            get { return _pathToFolder; }
            set
            {
                // For example, library path Lib with executable dir D\App becomes D\App\Lib, and a
                // value D\App\Lib\Panels is stored as Panels. The prefix match is case-sensitive
                // and needs a separator right after it, so D\App\LibX stays absolute.
                string currentFolder = AppInfo.PathSettings.LibraryPath;
                if (!Path.IsPathRooted(currentFolder))
                    currentFolder = Path.Combine(AppInfo.Paths.ExecutingDir, currentFolder);
                if (value.IndexOf(currentFolder) == 0 && value.Length > currentFolder.Length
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

        public FrameworkElement Content
        {
            get
            {
                // ParseXaml is called on every read; the result is null when no library system is
                // present.
                var filePath = Path.Combine(PathToFolder, ValueString);
                string errorInfo = "";
                return SafePlcApi.Current.LibraryProvider.LibrarySystem?.ParseXaml<System.Windows.FrameworkElement>(filePath, ref errorInfo);
            }
        }

        public override object Value
        {
            get { return Content; }
            set
            {
                if (value is string)
                {
                    ValueString = (string)value;
                    // Setting Value resets the folder to empty, so PathToFolder has to be assigned
                    // after Value, not before.
                    PathToFolder = "";
                }

            }
        }

        /// <summary>
        /// There is no default concept here: the default is never reported as in use, and a reset
        /// does nothing.
        /// </summary>
        public override bool IsUsedDefaultValue()
        {
            return false;
        }

        public override void ResetToDefaultValue()
        {
        }

        public override PropState InputValidation(object value, out string msg, PropertyToEvaluate pto)
        {
            PropState ret = base.InputValidation(value, out msg, pto);
            if (ret != PropState.EValid)
                return ret;
            if (value is string)
                return PropState.EValid;
            else
                return PropState.EInvalidType;
        }
    }
}
