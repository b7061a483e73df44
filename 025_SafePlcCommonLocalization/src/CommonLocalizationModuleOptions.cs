/*
 * Settings bound from the "CommonLocalizationModule" configuration section: the starting culture
 * name and two flags that annotate keys that could not be translated.
 */
namespace SafePlc.Common.Localization
{
    internal class CommonLocalizationModuleOptions
    {
        public string CurrentCultureName { get; set; }
        public bool NotifyIfLocalizationKeyPrefixIsMissing { get; set; }
        public bool NotifyIfTranslationIsMissing { get; set; }
    }
}
