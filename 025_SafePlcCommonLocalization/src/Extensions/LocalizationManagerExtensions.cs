/*
 * String extensions that translate keys through one localization manager taken from the service
 * locator. The second overload runs a LocalizeExtension against a hand-made target, so code-behind
 * gets the same automatic refresh on a language change that XAML gets.
 */
using SafePLC.Common.ServiceFactory;
using SafePlc.Common.Localization.Manager;
using System;
using System.Windows;

namespace SafePlc.Common.Localization.Extensions
{
    public static class LocalizationManagerExtensions
    {
        private static readonly ILocalizationManager _localizationManager;

        /// <summary>
        /// Runs once, on the first use of this class, so the locator must already be able to supply
        /// the manager then; the same instance serves every later call.
        /// </summary>
        static LocalizationManagerExtensions()
        {
            _localizationManager = ServiceLocator.GetService<ILocalizationManager>();
        }

        public static string L(this string key) => _localizationManager.Translate(key);

        public static string L(this string key, DependencyObject targetObject, DependencyProperty targetProperty) => 
            (string)new LocalizeExtension(key).ProvideValue(new LocalizationTarget(targetObject, targetProperty));
    }

    public readonly struct LocalizationTarget : IServiceProvider, System.Windows.Markup.IProvideValueTarget
    {
        private readonly DependencyObject _targetObject;
        private readonly DependencyProperty _targetProperty;

        public LocalizationTarget(DependencyObject targetObject, DependencyProperty targetProperty) 
        {
            _targetObject = targetObject;
            _targetProperty = targetProperty;
        }

        /// <summary>
        /// Only the target query is answered, which is all ObservableLocalizeExtension asks for.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType != typeof(System.Windows.Markup.IProvideValueTarget))
            {
                return null;
            }

            return this;
        }

        object System.Windows.Markup.IProvideValueTarget.TargetObject => _targetObject;

        object System.Windows.Markup.IProvideValueTarget.TargetProperty => _targetProperty;
    }
}
