/*
 * Markup extension that shows the translation of a fixed Key, optionally with Suffix appended. It
 * gets its text when first applied and, through its base class, rewrites the target on every
 * language or resource change.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace SafePlc.Common.Localization.Extensions
{
    [MarkupExtensionReturnType(typeof(string))]
    public class LocalizeExtension : ObservableLocalizeExtension
    {
        [ConstructorArgument("key")]
        public string Key { get; set; }
        public string Suffix { get; set; }

        public LocalizeExtension() : this(string.Empty)
        {
        }

        public LocalizeExtension(string key)
        {
            Key = key;
        }

        protected override object GetCurrentValue(System.IServiceProvider t)
        {
            // Blank keys skip translation and are shown as they are.
            if (!string.IsNullOrWhiteSpace(Key))
            {
                return ApplySuffix(Key.L());
            }

            return ApplySuffix(Key);
        }

        protected override void RefreshValue()
        {
            if (TargetObject == null)
            {
                return;
            }

            // The value is computed once on the calling thread; only the assignment moves to the
            // element's dispatcher when the caller is on another thread.
            var value = GetCurrentValue(null);
            if (TargetObject is DependencyObject dependencyObject && TargetProperty is DependencyProperty dependencyProperty)
            {
                if (dependencyObject.CheckAccess())
                {
                    SetDependencyValue();
                }
                else
                {
                    dependencyObject.Dispatcher.Invoke(SetDependencyValue);
                }
            }
            else if (TargetProperty is PropertyInfo property)
            {
                property.SetValue(TargetObject, value, null);
            }

            void SetDependencyValue() => dependencyObject.SetValue(dependencyProperty, value);
        }

        private string ApplySuffix(string text)
        {
            if (Suffix != null)
            {
                // Appended only if not already there: a key translating to "Name" with Suffix ":"
                // gives "Name:", while "Name:" stays unchanged.
                if (!text.EndsWith(Suffix))
                {
                    return text + Suffix;
                }
            }

            return text;
        }
    }
}
