/*
 * Markup extension whose text comes from a key attached to the target element rather than fixed in
 * markup. It binds the target property one-way to the element's own attached Key, through
 * LocalizationConverter, so changing Key updates the text. On a language or resource change,
 * RefreshValue forces the binding to re-run the converter, because Key itself has not changed.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace SafePlc.Common.Localization.Extensions
{
    [MarkupExtensionReturnType(typeof(string))]
    public class DynamicLocalizeExtension : ObservableLocalizeExtension
    {
        public static readonly DependencyProperty KeyProperty =
                DependencyProperty.RegisterAttached("Key",
                                         typeof(string),
                                         typeof(DynamicLocalizeExtension),
                                         new UIPropertyMetadata(null));

        public static void SetKey(DependencyObject element, string value)
            => element.SetValue(KeyProperty, value);
        public static string GetKey(DependencyObject element)
            => (string)element.GetValue(KeyProperty);

        protected override object GetCurrentValue(System.IServiceProvider serviceProvider)
        {
            var dependencyObject = TargetObject as DependencyObject;
            // Outside a dependency property on a DependencyObject no binding can be built, so the
            // extension returns itself instead of a value.
            if (dependencyObject == null 
                || !(TargetProperty is DependencyProperty dependencyProperty))
            {
                return this;
            }

            var binding = new Binding()
            {
                Source = dependencyObject,
                Path = new PropertyPath(KeyProperty),
                Mode = BindingMode.OneWay,
                Converter = new LocalizationConverter()
            };

            return binding.ProvideValue(serviceProvider);
        }

        protected override void RefreshValue()
        {
            if (!(TargetObject is DependencyObject dependencyObject))
            {
                return;
            }

            if (!(TargetProperty is DependencyProperty dependencyProperty))
            {
                return;
            }

            // Null when the binding was never applied to this target, in which case nothing is
            // refreshed.
            var bindingExpression = BindingOperations.GetBindingExpression(dependencyObject, dependencyProperty);
            bindingExpression?.UpdateTarget();
        }

        /// <summary>
        /// Lets XAML pass the group positionally as the first constructor argument.
        /// </summary>
        [ConstructorArgument("group")]
        public string Group { get; set; }

        public DynamicLocalizeExtension() : this(string.Empty)
        {
        }

        public DynamicLocalizeExtension(string group)
        {
            Group = group;
        }
    }
}
