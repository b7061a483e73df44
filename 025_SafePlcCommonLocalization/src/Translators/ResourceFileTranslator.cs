/*
 * Translates keys by looking them up in the running WPF application's resources, which
 * LocalizationManager fills with the current culture's dictionaries. Keys must start with "IDS_".
 * Keys without that prefix, or without a string resource, come back as the key itself, annotated
 * when the matching option flag is set.
 */
using System;
using System.Windows;
using Microsoft.Extensions.Options;

namespace SafePlc.Common.Localization.Translators
{
    internal class ResourceFileTranslator : ITranslator
    {
        private readonly CommonLocalizationModuleOptions _localizationOptions;

        public ResourceFileTranslator(IOptions<CommonLocalizationModuleOptions> localizationOptions)
        {
            _localizationOptions = localizationOptions.Value;
        }

        public string Translate(string key)
        {
            if (Application.Current == null)
            {
                throw new NotSupportedException($"{nameof(ResourceFileTranslator)} requires initialized {nameof(Application)}");
            }

            if (!string.IsNullOrEmpty(key))
            {
                if (!IsKeyStartsWithTranslationKeyPrefix(key))
                {
                    return FormatKeyWithMissingPrefixTranslation(key);
                }

                // TryFindResource also searches merged dictionaries; a resource that is not a
                // string counts as missing.
                if (Application.Current.TryFindResource(key) is not string translation)
                {
                    return FormatMissingKeyTranslation(key);
                }

                return translation;
            }
            else
            {
                // Null or empty keys always give "NULL_IDS".
                return Const.NullOrEmptyStringTranslaton;
            }
        }

        /// <summary>
        /// Ordinal and case-sensitive, so "ids_Save" has no prefix.
        /// </summary>
        private static bool IsKeyStartsWithTranslationKeyPrefix(string key) => key.IndexOf(Const.TranslationKeyPrefix, StringComparison.Ordinal) == 0;

        private string FormatMissingKeyTranslation(string key) => _localizationOptions.NotifyIfTranslationIsMissing ? $"{key} (translation is not found)" : key;

        /// <summary>
        /// For example, "Save" with the flag set gives Save ("IDS_" prefix missing).
        /// </summary>
        private string FormatKeyWithMissingPrefixTranslation(string key) => _localizationOptions.NotifyIfLocalizationKeyPrefixIsMissing ? $"{key} (\"{Const.TranslationKeyPrefix}\" prefix missing)" : key;

        private static class Const
        {
            public const string TranslationKeyPrefix = "IDS_";
            public const string NullOrEmptyStringTranslaton = "NULL_IDS";
        }
    }
}
