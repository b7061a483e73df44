/*
 * Keeps localization dictionaries in named groups, each tagged with the culture read from its
 * marker entry. It mirrors the dictionaries for the current culture into the application's merged
 * resources, where ResourceFileTranslator looks keys up. Every registration, unregistration or
 * language switch clears all marked dictionaries from the application resources and re-adds those
 * matching the current culture. Group changes then publish LocalizationResourcesChanged, and a
 * language switch publishes CurrentLanguageChanged; the markup extensions use these to refresh
 * their targets. It touches Application.Current, so it needs a running WPF application.
 */
using SafePlc.Common.Localization.Translators;
using Prism.Events;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Extensions.Options;

namespace SafePlc.Common.Localization.Manager
{
    internal class LocalizationManager : ILocalizationManager
    {
        private readonly ITranslator _translator;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDictionary<string, IList<LocalizationResource>> _localizationGroups;
        private CultureInfo _currentCulture;

        public LocalizationManager(ITranslator translator, IEventAggregator eventAggregator,
            IOptions<CommonLocalizationModuleOptions> localizationModuleOptions)
        {
            _translator = translator;
            _eventAggregator = eventAggregator;
            _localizationGroups = new Dictionary<string, IList<LocalizationResource>>();
            // The configured culture name must be one that CultureInfo accepts; otherwise
            // construction throws.
            _currentCulture = new CultureInfo(localizationModuleOptions.Value.CurrentCultureName);
        }

        public void RegisterDefaultLocalizationGroup(string localizationFolderPath)
        {
            RegisterLocalizationGroup(Const.DefaultLocalizationGroupKey, localizationFolderPath);
        }

        public void RegisterLocalizationGroup(string groupKey, string localizationFolderPath)
        {
            if (!Directory.Exists(localizationFolderPath))
            {
                throw new System.ArgumentException($"Can't register localization group. Localization folder '{localizationFolderPath}' does not exist");
            }

            // Takes every file directly in the folder, whatever its extension. The selection is
            // lazy, so the dictionaries are created and their files loaded only when the other
            // overload enumerates them.
            var resourceDictionaries = Directory.GetFiles(localizationFolderPath)
                .Select(x => new ResourceDictionary { Source = new System.Uri(x) });

            RegisterLocalizationGroup(groupKey, resourceDictionaries);
        }

        public void RegisterLocalizationGroup(string groupKey, IEnumerable<ResourceDictionary> resourceDictionaries)
        {
            // The group is created before any dictionary is read, so a failure below leaves the
            // key present. Registering an existing key appends to that group rather than replacing
            // it.
            var localizationGroup = EnsureLocalizationGroup(groupKey);
            // ToList reads every culture name before anything is added, so a dictionary without
            // the marker entry throws InvalidOperationException and none of this call's
            // dictionaries are added.
            var localizationResources = resourceDictionaries.Select(x => new LocalizationResource(x.GetLocalizationResourceCultureName(), x)).ToList();
            foreach (var localizationResource in localizationResources)
            {
                localizationGroup.Add(localizationResource);
            }

            ReloadLocalizationResources();
        }

        public void UnregisterLocalizationGroup(string groupKey)
        {
            // A missing key is ignored, but the resources are still reloaded and the event is
            // still raised.
            RemoveLocalizationGroup(groupKey);

            ReloadLocalizationResources();
        }

        public string Translate(string key) => _translator.Translate(key);

        public void SwitchLanguage(CultureInfo culture)
        {
            // The culture is set before loading because LoadLocalizationResources filters by it.
            // Only CurrentLanguageChanged is raised here, carrying the culture name, e.g. "de-DE".
            SetCurrentCulture(culture);

            ClearLocalizationResources();
            LoadLocalizationResources();

            RaiseCurrentLanguageChangedEvent(culture);
        }

        public IEnumerable<CultureInfo> GetAvailableCultures()
        {
            // A fixed list, independent of the registered dictionaries.
            yield return new CultureInfo("en-US");
            yield return new CultureInfo("de-DE");
        }

        public CultureInfo GetCurrentCulture() => _currentCulture;

        private void ReloadLocalizationResources()
        {
            ClearLocalizationResources();
            LoadLocalizationResources();

            RaiseLocalizationResourcesChangedEvent();
        }

        private void LoadLocalizationResources()
        {
            // Matches on language only and across every group: a current culture of "de-DE" also
            // loads dictionaries tagged "de-AT" or "de".
            var localizationResourcesForCurrentCulture = _localizationGroups.Values.SelectMany(x => x)
                .Where(x => x.IsDefinedForCulture(_currentCulture)).Select(x => x.ResourceDictionary);

            foreach (var resourceDictionary in localizationResourcesForCurrentCulture)
            {
                Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
            }
        }

        private static void ClearLocalizationResources()
        {
            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            // Copied to a list first because the collection is modified during removal. Any marked
            // dictionary is removed, whoever added it.
            var localizationResources = mergedDictionaries.Where(x => x.IsLocalizationResource()).ToList();
            foreach (var localizationResource in localizationResources)
            {
                mergedDictionaries.Remove(localizationResource);
            }
        }

        private IList<LocalizationResource> EnsureLocalizationGroup(string groupKey)
        {
            if (!_localizationGroups.ContainsKey(groupKey))
            {
                _localizationGroups.Add(groupKey, new List<LocalizationResource>());
            }

            return _localizationGroups[groupKey];
        }

        private void SetCurrentCulture(CultureInfo culture)
        {
            _currentCulture = culture;
        }

        private void RemoveLocalizationGroup(string groupKey)
        {
            _localizationGroups.Remove(groupKey);
        }

        #region Events

        private void RaiseCurrentLanguageChangedEvent(CultureInfo culture)
        {
            _eventAggregator.GetEvent<CommonLocalizationModuleEvents.CurrentLanguageChanged>().Publish(culture.Name);
        }

        private void RaiseLocalizationResourcesChangedEvent()
        {
            _eventAggregator.GetEvent<CommonLocalizationModuleEvents.LocalizationResourcesChanged>().Publish();
        }

        #endregion

        private class LocalizationResource
        {
            private readonly string _cultureName;

            public LocalizationResource(string cultureName, ResourceDictionary resourceDictionary)
            {
                _cultureName = cultureName;
                ResourceDictionary = resourceDictionary;
            }

            public bool IsDefinedForCulture(CultureInfo ci)
            {
                var currentCulturePrefix = GetPrefix(ci?.Name);
                var cultureNamePrefix = GetPrefix(_cultureName);

                // A null culture or a null culture name never matches.
                if (currentCulturePrefix == null || cultureNamePrefix == null)
                {
                    return false;
                }

                // Compared case-insensitively by upper-casing: "EN-us" and "en-GB" both give "EN".
                return currentCulturePrefix.ToUpper() == cultureNamePrefix.ToUpper();
            }

            /// <summary>
            /// Keeps the part before the first hyphen with spaces removed: "en-US" gives "en", and
            /// null gives null.
            /// </summary>
            private static string GetPrefix(string value) => value?.Split('-').FirstOrDefault()?.Replace(" ", "");

            public ResourceDictionary ResourceDictionary { get; }
        }

        private static class Const
        {
            public const string DefaultLocalizationGroupKey = "DefaultLocalizationGroup";
        }
    }
}
