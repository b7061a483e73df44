/*
 * Contract for managing localization dictionaries grouped by key, translating keys and switching
 * the active culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace SafePlc.Common.Localization.Manager
{
    public interface ILocalizationManager
    {
        void RegisterDefaultLocalizationGroup(string localizationFolderPath);
        /// <summary>
        /// In LocalizationManager both overloads add to the named group, and the folder form loads
        /// every file in the folder as a dictionary.
        /// </summary>
        void RegisterLocalizationGroup(string groupKey, string localizationFolderPath);
        void RegisterLocalizationGroup(string groupKey, IEnumerable<ResourceDictionary> resourceDictionaries);
        void UnregisterLocalizationGroup(string groupKey);

        string Translate(string key);
        void SwitchLanguage(CultureInfo culture);

        IEnumerable<CultureInfo> GetAvailableCultures();
        CultureInfo GetCurrentCulture();
    }
}
