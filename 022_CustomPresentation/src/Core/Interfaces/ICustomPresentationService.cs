using CustomPresentation.Core.Model;
using System.Collections.Generic;

namespace CustomPresentation.Core.Interfaces
{
    /// <summary>
    /// Loads presentations from per-folder xaml files and keeps the last loaded set.
    /// </summary>
    public interface ICustomPresentationService
    {
        /// <summary>
        /// Load the views from directory by absolute path.
        /// </summary>
        /// <param name="absolutePath">Absolute directory path.</param>
        IEnumerable<CustomPresentation.Core.Model.CustomPresentation> LoadCustomPresentations(string absolutePath);

        /// <summary>
        /// Return all loaded custom presentations.
        /// Load presentations first.
        /// </summary>
        IEnumerable<CustomPresentation.Core.Model.CustomPresentation> GetCustomPresentations();
    }
}
