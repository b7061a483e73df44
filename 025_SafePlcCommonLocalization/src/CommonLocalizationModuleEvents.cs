/*
 * Holds the two Prism events the manager publishes: a language switch carries the new culture
 * name, and a resource change carries nothing.
 */
using Prism.Events;

namespace SafePlc.Common.Localization
{
    public class CommonLocalizationModuleEvents
    {
        public class CurrentLanguageChanged : PubSubEvent<string>
        {
        }

        public class LocalizationResourcesChanged : PubSubEvent
        {
        }
    }
}
