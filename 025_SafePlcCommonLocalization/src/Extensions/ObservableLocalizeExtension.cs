/*
 * Base for markup extensions whose value must follow the current language. When an event
 * aggregator is registered, the constructor subscribes to the language and resource events.
 * ProvideValue records the target element and property, then asks the subclass for the value. Each
 * event calls the subclass's RefreshValue, except once a recorded target has been
 * garbage-collected, when the instance unsubscribes itself instead.
 */
using System;
using System.Windows.Markup;
using Prism.Events;
using SafePLC.Common.ServiceFactory;

namespace SafePlc.Common.Localization.Extensions
{
    public abstract class ObservableLocalizeExtension : MarkupExtension
    {
        protected abstract void RefreshValue();
        protected abstract object GetCurrentValue(IServiceProvider serviceProvider);

        protected ObservableLocalizeExtension()
        {
            // Subscribes in the constructor with strong references, so the aggregator keeps every
            // instance alive until its target has been collected.
            SubscribeToLocalizationEvents();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            StoreTargetObjectInformation(serviceProvider);

            return GetCurrentValue(serviceProvider);
        }

        /// <summary>
        /// Held weakly so that the subscription, which keeps this extension alive, does not also
        /// keep the UI element alive.
        /// </summary>
        private WeakReference<object> targetObject;

        protected object TargetObject
        {
            get => targetObject != null && targetObject.TryGetTarget(out var target) ? target : null;
            private set => targetObject = value == null ? null : new WeakReference<object>(value);
        }
        protected object TargetProperty { get; private set; }

        private void StoreTargetObjectInformation(IServiceProvider serviceProvider)
        {
            // Providers without a target query leave the target unrecorded; the extension still
            // returns a value.
            if (serviceProvider.GetService(typeof(IProvideValueTarget)) is not IProvideValueTarget provideValueTarget)
            {
                return;
            }

            TargetObject = provideValueTarget.TargetObject;
            TargetProperty = provideValueTarget.TargetProperty;
        }

        #region Events

        private void SubscribeToLocalizationEvents()
        {
            // Without a registered aggregator the instance never refreshes and keeps the value it
            // produced in ProvideValue.
            if (!ServiceLocator.IsRegistered<IEventAggregator>())
            {
                return;
            }

            var eventAggregator = ServiceLocator.GetService<IEventAggregator>();
            eventAggregator.GetEvent<CommonLocalizationModuleEvents.CurrentLanguageChanged>().Subscribe(CommonModuleEvents_OnCurrentLanguageChanged, true);
            eventAggregator.GetEvent<CommonLocalizationModuleEvents.LocalizationResourcesChanged>().Subscribe(CommonLocalizationModuleEvents_LocalizationResourcesChanged, true);
        }

        private void CommonModuleEvents_OnCurrentLanguageChanged(string _)
        {
            if (!UnsubscribeIfTargetCollected())
            {
                RefreshValue();
            }
        }

        private void CommonLocalizationModuleEvents_LocalizationResourcesChanged()
        {
            if (!UnsubscribeIfTargetCollected())
            {
                RefreshValue();
            }
        }

        /// <summary>
        /// Returns true only when a target was recorded and has since been collected. If no target
        /// was ever recorded it returns false, so RefreshValue still runs and the subscription
        /// stays.
        /// </summary>
        private bool UnsubscribeIfTargetCollected()
        {
            if (targetObject == null || TargetObject != null)
            {
                return false;
            }

            var eventAggregator = ServiceLocator.GetService<IEventAggregator>();
            eventAggregator.GetEvent<CommonLocalizationModuleEvents.CurrentLanguageChanged>().Unsubscribe(CommonModuleEvents_OnCurrentLanguageChanged);
            eventAggregator.GetEvent<CommonLocalizationModuleEvents.LocalizationResourcesChanged>().Unsubscribe(CommonLocalizationModuleEvents_LocalizationResourcesChanged);
            return true;
        }

        #endregion
    }
}
