/*
 * Reads and writes the marker entry that identifies a resource dictionary as a localization
 * dictionary and names its culture. The entry is stored under "ResourceDictionaryName" with values
 * such as "Localization-Default-de-DE". LocalizationManager uses these helpers both to tag such
 * dictionaries and to find them.
 */
using System.Text.RegularExpressions;
using System.Windows;

namespace SafePlc.Common.Localization.Manager
{
    public static class LocalizationManagerExtensions
    {
        /// <summary>
        /// The first segment after "Localization-" contains no hyphen, and the rest is the culture:
        /// "Localization-Default-de-DE" gives "de-DE".
        /// </summary>
        private static readonly Regex _localizationDictionaryInternalNameRegex = new(@"^Localization\-([^\-]+)\-(?<culture>.+)$");
        /// <summary>
        /// Matches a name without an extension: "Localization.de-DE" gives "de-DE", while
        /// "Localization.de-DE.xaml" does not match.
        /// </summary>
        private static readonly Regex _localizationFileNameRegex = new(@"^Localization\.(?<culture>[^\.]+)$");

        public static bool IsLocalizationResource(this ResourceDictionary dictionary)
        {
            if (!dictionary.Contains(Const.LocalizationResourceDictionaryNameResourceKey))
            {
                return false;
            }

            // A marker whose value lacks the "Localization-" prefix does not count.
            return dictionary[Const.LocalizationResourceDictionaryNameResourceKey].ToString()!.StartsWith(Const.LocalizationResourceDictionaryNameResourceValuePrefix);
        }

        public static string GetLocalizationResourceCultureName(this ResourceDictionary dictionary)
        {
            if (!dictionary.IsLocalizationResource())
            {
                throw new System.InvalidOperationException($"Localization resource dictionary should contain '{Const.LocalizationResourceDictionaryNameResourceKey}' key with value which starts with prefix '{Const.LocalizationResourceDictionaryNameResourceValuePrefix}'");
            }

            var localizationResourceDictionaryValue = dictionary[Const.LocalizationResourceDictionaryNameResourceKey].ToString();
            // A value with the prefix but no further hyphen does not match, and the culture comes
            // back empty.
            return _localizationDictionaryInternalNameRegex.Match(localizationResourceDictionaryValue!).Groups["culture"].Value;
        }

        public static string GetInternalLocalizationResourceName(this string localizationFileName)
        {
            // On no match the culture is empty, which gives "Localization-Default-".
            var cultureName = _localizationFileNameRegex.Match(localizationFileName).Groups["culture"].Value;
            return $"{Const.LocalizationResourceDictionaryNameResourceValuePrefix}Default-{cultureName}";
        }

        public static void SetInternalLocalizationResourceName(this ResourceDictionary dictionary, string name)
        {
            dictionary[Const.LocalizationResourceDictionaryNameResourceKey] = name;
        }

        private static class Const
        {
            public const string LocalizationResourceDictionaryNameResourceKey = "ResourceDictionaryName";
            public const string LocalizationResourceDictionaryNameResourceValuePrefix = "Localization-";
        }
    }
}
