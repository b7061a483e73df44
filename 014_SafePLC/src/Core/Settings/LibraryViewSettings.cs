using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Library;

namespace SafePLC.Core.Settings
{
    /// <summary>
    /// How the library pane is shown: which of its folders are expanded (by folder path of
    /// display names). The application keeps its own in the settings folder
    /// (LibraryViewSettings.xml); a document saves the current one and brings it back on open.
    /// </summary>
    [DataContractAttribute(IsReference = false)]
    public class LibraryViewSettings
    {
        private static LibraryViewSettings _instance;

        [DataMemberAttribute]
        private List<string> _expandedFolders = new List<string>();

        /// <summary>
        /// The settings in force: the application's saved ones until a document brings its own.
        /// </summary>
        public static LibraryViewSettings Instance
        {
            get { return _instance ?? (_instance = LoadForApp()); }
            set { _instance = value; }
        }

        /// <summary>
        /// Expands the library folders listed and collapses the others.
        /// </summary>
        public void Apply()
        {
            foreach (LibraryObjectVM folder in GetLibraryFolders())
                folder.IsExpanded = _expandedFolders.Contains(GetFolderPath(folder));
        }

        /// <summary>
        /// Takes the current state of the library pane and writes it to the application's file.
        /// </summary>
        public void SaveForApp()
        {
            _instance = Capture(this);
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(LibraryViewSettings));
                using (XmlWriter writer = XmlWriter.Create(AppInfo.Paths.LibraryViewSettingsXmlFilePath, new XmlWriterSettings { Indent = true }))
                {
                    serializer.WriteObject(writer, _instance);
                }
            }
            catch (Exception)
            {
                // As for the other settings files, a failed save keeps the application running.
            }
        }

        /// <summary>
        /// The current state of the library pane, to be saved with a document.
        /// </summary>
        public static LibraryViewSettings SaveForDocument()
        {
            return Capture(Instance);
        }

        private static LibraryViewSettings Capture(LibraryViewSettings current)
        {
            List<LibraryObjectVM> folders = GetLibraryFolders().ToList();
            // Without a library pane the settings in force are kept as they are.
            if (folders.Count == 0)
                return current;

            return new LibraryViewSettings
            {
                _expandedFolders = folders.Where(folder => folder.IsExpanded).Select(GetFolderPath).Distinct().ToList()
            };
        }

        private static LibraryViewSettings LoadForApp()
        {
            string path = AppInfo.Paths.LibraryViewSettingsXmlFilePath;
            if (File.Exists(path))
            {
                try
                {
                    using (XmlReader reader = XmlReader.Create(path))
                    {
                        LibraryViewSettings loaded = new DataContractSerializer(typeof(LibraryViewSettings)).ReadObject(reader) as LibraryViewSettings;
                        if (loaded != null)
                        {
                            if (loaded._expandedFolders == null)
                                loaded._expandedFolders = new List<string>();
                            return loaded;
                        }
                    }
                }
                catch (Exception)
                {
                    // An unreadable file gives the defaults, as for the other settings files.
                }
            }
            return new LibraryViewSettings();
        }

        private static IEnumerable<LibraryObjectVM> GetLibraryFolders()
        {
            LibraryVM library = SafePlcApi.Current.IsMainConstructed ? SafePlcApi.Current.MainVM.LibraryVM : null;
            if (library == null)
                return Enumerable.Empty<LibraryObjectVM>();
            return library.GetAllLibraryObjectsVMs(SchemeTypeM.NotDefined, true, true).Where(vm => vm.IsFolder || vm.IsComboFolder);
        }

        private static string GetFolderPath(LibraryObjectVM folder)
        {
            List<string> names = new List<string>();
            for (LibraryObjectVM current = folder; current != null; current = current.Parent)
                names.Insert(0, current.LibObject != null ? current.LibObject.DisplayName : string.Empty);
            return string.Join("/", names);
        }
    }
}
