/*
 * Scans each immediate subdirectory of a given folder for xaml files, records one presentation per
 * file, and merges every found file as a resource dictionary into the running WPF application's
 * resources. The scan result is held in a shared list, so GetCustomPresentations returns whatever
 * the most recent load produced, or an empty list if no load has run.
 */
using CustomPresentation.Core.Interfaces;
using CustomPresentation.Core.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace CustomPresentation.Core.Implementations
{
    /// <summary>
    /// This service is designed to load custom presentation from the directory provided by the user.
    /// </summary>
    public class CustomPresentationService : ICustomPresentationService
    {
        #region Properties

        /// <summary>
        /// The same list instance is returned by both public methods, so a caller holding an
        /// earlier result sees it cleared and refilled by the next load.
        /// </summary>
        private readonly List<CustomPresentation.Core.Model.CustomPresentation> _loadedCustomPresentations = new List<CustomPresentation.Core.Model.CustomPresentation>();

        #endregion Properties

        #region Methods

        public IEnumerable<CustomPresentation.Core.Model.CustomPresentation> LoadCustomPresentations(string absolutePath)
        {
            return LoadPresentations(absolutePath);
        }

        public IEnumerable<CustomPresentation.Core.Model.CustomPresentation> GetCustomPresentations()
        {
            return _loadedCustomPresentations;
        }

        private IEnumerable<CustomPresentation.Core.Model.CustomPresentation> LoadPresentations(string absoluteDirectoryPath)
        {
            // The check runs before the clear, so a missing directory leaves previously loaded
            // presentations in place.
            if (!Directory.Exists(absoluteDirectoryPath))
                throw new DirectoryNotFoundException("Custom presentation views directory not found.");

            var xamlFileList = new List<string>();
            // Clearing makes a reload replace the list instead of appending duplicates.
            _loadedCustomPresentations.Clear();

            // Only first-level subdirectories are searched; xaml files in the root folder itself
            // are ignored. Example: root/Shapes/Circle.xaml yields Name "Circle" and
            // AssociatedObjectName "Shapes".
            foreach (var dir in Directory.GetDirectories(absoluteDirectoryPath))
            {
                foreach (var resourceFile in Directory.GetFiles(dir, "*.xaml"))
                {
                    _loadedCustomPresentations.Add(new CustomPresentation.Core.Model.CustomPresentation(Path.GetFileNameWithoutExtension(resourceFile), new DirectoryInfo(dir).Name));
                    xamlFileList.Add(resourceFile);
                }
            }

            // The list is already filled when this runs, so if it throws, GetCustomPresentations
            // still returns the scanned entries.
            LoadViews(xamlFileList);

            return _loadedCustomPresentations;
        }

        /// <summary>
        /// Loads xaml files from the incoming paths.
        /// </summary>
        /// <param name="dictionariesPaths">Paths of the xaml resource dictionaries to merge into the application resources.</param>
        private void LoadViews(IEnumerable<string> dictionariesPaths)
        {
            if (Application.Current == null)
                throw new Exception("Unable to load resources because of not in application context.");

            foreach (var path in dictionariesPaths)
            {
                var dictionaryUri = new Uri(path, UriKind.RelativeOrAbsolute);
                Application.Current.Resources.MergedDictionaries.Add(new CustomPresentationResourceDictionary { Source = dictionaryUri });
            }
        }

        #endregion Methods
    }
}
