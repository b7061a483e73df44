// Stand-in for Xceed's WPF toolkit property grid: lists the properties of SelectedObject by category,
// one editor each, chosen and set up from the property's type and the attributes of
// Implementation.Attributes; items that implement IPropertyGridItem give their own properties and get
// the export commands in the row's context menu.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
using Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Attributes;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>A number box whose Up/Down keys and buttons step Value by Increment.</summary>
    public class DoubleUpDown : DockPanel
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(DoubleUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DoubleUpDown)d).ShowValue()));

        private readonly TextBox _text = new TextBox();

        public DoubleUpDown()
        {
            var up = new RepeatButton { Content = "+", Width = 16 };
            var down = new RepeatButton { Content = "-", Width = 16 };
            up.Click += (s, e) => Step(1);
            down.Click += (s, e) => Step(-1);
            SetDock(up, Dock.Right);
            SetDock(down, Dock.Right);
            Children.Add(up);
            Children.Add(down);
            Children.Add(_text);
            _text.LostFocus += (s, e) => ReadText();
            _text.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Up) { Step(1); e.Handled = true; }
                else if (e.Key == Key.Down) { Step(-1); e.Handled = true; }
                else if (e.Key == Key.Enter) ReadText();
            };
        }

        /// <summary>
        /// Increment is a plain property here, so it cannot be bound or styled; in the toolkit it
        /// is a dependency property.
        /// </summary>
        public double Increment { get; set; } = 1;

        public double? Value { get { return (double?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        private void Step(int direction)
        {
            ReadText();
            // No Minimum or Maximum clamps the stepped value here, unlike the toolkit's
            // DoubleUpDown.
            Value = (Value ?? 0) + direction * Increment;
        }

        private void ReadText()
        {
            if (double.TryParse(_text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value))
                Value = value;
            else
                ShowValue();
        }

        private void ShowValue() => _text.Text = Value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>An object that lists its own properties for the grid and offers to export them.</summary>
    public interface IPropertyGridItem
    {
        object Instance { get; }

        List<PropertyDescriptor> GetPropertyGridProperties();

        PropertyDescriptorCollection GetStaticPropertyGridProperties();

        ICommand ExportPropertyCommand { get; }

        ICommand DeleteExportedProperty { get; }
    }

    /// <summary>One row of the grid: a property of an instance, read and written through its descriptor.</summary>
    public class PropertyItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Here a row is a plain notifying object; in the toolkit PropertyItem derives from
        /// Control.
        /// </summary>
        public PropertyItem(object instance, PropertyDescriptor descriptor)
        {
            Instance = instance;
            PropertyDescriptor = descriptor;
            if (instance is INotifyPropertyChanged notifying)
                PropertyChangedEventManager.AddHandler(notifying, (s, e) => OnPropertyChanged(nameof(Value)), descriptor.Name);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Instance { get; }

        public PropertyDescriptor PropertyDescriptor { get; }

        public string PropertyName => PropertyDescriptor.Name;

        public string DisplayName => PropertyDescriptor.DisplayName;

        public string Category => PropertyDescriptor.Category;

        public string Description => PropertyDescriptor.Description;

        public bool IsReadOnly => PropertyDescriptor.IsReadOnly || Has<PropertyIsDisabledAttribute>();

        public object Value
        {
            get { return PropertyDescriptor.GetValue(Instance); }
            set
            {
                var converted = value;
                if (value != null && !PropertyDescriptor.PropertyType.IsInstanceOfType(value) && PropertyDescriptor.Converter.CanConvertFrom(value.GetType()))
                    converted = PropertyDescriptor.Converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
                PropertyDescriptor.SetValue(Instance, converted);
                OnPropertyChanged(nameof(Value));
            }
        }

        public T Attribute<T>() where T : Attribute => PropertyDescriptor.Attributes.OfType<T>().FirstOrDefault();

        public bool Has<T>() where T : Attribute => Attribute<T>() != null;

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>The properties of SelectedObject, grouped by category, each with its editor.</summary>
    public class PropertyGrid : ContentControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).Update()));

        public static readonly DependencyProperty IsCategorizedProperty = DependencyProperty.Register(
            nameof(IsCategorized), typeof(bool), typeof(PropertyGrid), new PropertyMetadata(true, (d, e) => ((PropertyGrid)d).Update()));

        public object SelectedObject { get { return GetValue(SelectedObjectProperty); } set { SetValue(SelectedObjectProperty, value); } }

        public bool IsCategorized { get { return (bool)GetValue(IsCategorizedProperty); } set { SetValue(IsCategorizedProperty, value); } }

        public IList<PropertyItem> Properties { get; private set; } = new List<PropertyItem>();

        /// <summary>The rows for an object: the item's own lists when it has them, else its browsable properties.</summary>
        public static IList<PropertyItem> GetProperties(object selected)
        {
            if (selected == null)
                return new List<PropertyItem>();
            IEnumerable<PropertyDescriptor> descriptors;
            object instance = selected;
            if (selected is IPropertyGridItem item)
            {
                instance = item.Instance ?? selected;
                descriptors = (item.GetPropertyGridProperties() ?? new List<PropertyDescriptor>())
                    .Concat(item.GetStaticPropertyGridProperties()?.Cast<PropertyDescriptor>() ?? Enumerable.Empty<PropertyDescriptor>());
            }
            else
            {
                descriptors = TypeDescriptor.GetProperties(selected).Cast<PropertyDescriptor>();
            }
            // Rows keep the descriptors' order, with PropertyAtTheEnd ones moved last; the toolkit
            // grid sorts by category, PropertyOrder and display name.
            return descriptors
                .Where(d => d.IsBrowsable)
                .GroupBy(d => d.Name).Select(g => g.First())
                .Select(d => new PropertyItem(instance, d))
                .OrderBy(p => p.Has<PropertyAtTheEndAttribute>())
                .ToList();
        }

        private void Update()
        {
            Properties = GetProperties(SelectedObject);
            var panel = new StackPanel();
            var groups = IsCategorized
                ? Properties.GroupBy(p => p.Category ?? string.Empty)
                : new[] { Properties }.SelectMany(p => p).GroupBy(p => string.Empty);
            foreach (var group in groups)
            {
                var rows = new Grid();
                rows.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                rows.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
                foreach (var property in group)
                    AddRow(rows, property);
                panel.Children.Add(string.IsNullOrEmpty(group.Key)
                    ? (UIElement)rows
                    : new Expander { Header = group.Key, IsExpanded = true, Content = rows });
            }
            Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        private void AddRow(Grid rows, PropertyItem property)
        {
            var row = rows.RowDefinitions.Count;
            rows.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var name = new TextBlock { Text = property.DisplayName, ToolTip = property.Description, Margin = new Thickness(2), FontStyle = property.Has<PropertyIsExportedAttribute>() ? FontStyles.Italic : FontStyles.Normal };
            name.ContextMenu = CreateContextMenu(property);
            FrameworkElement editor = EditorFor(property);
            editor.Margin = new Thickness(2);
            editor.IsEnabled = !property.IsReadOnly;
            Grid.SetRow(name, row);
            Grid.SetRow(editor, row);
            Grid.SetColumn(editor, 1);
            rows.Children.Add(name);
            rows.Children.Add(editor);
        }

        /// <summary>Export / delete export, run with the item and the property name, for items that offer them.</summary>
        private ContextMenu CreateContextMenu(PropertyItem property)
        {
            if (!(SelectedObject is IPropertyGridItem item))
                return null;
            var command = property.Has<PropertyIsExportedAttribute>() ? item.DeleteExportedProperty : item.ExportPropertyCommand;
            if (command == null)
                return null;
            var parameter = Tuple.Create(item, property.PropertyName);
            var menu = new ContextMenu();
            var entry = new MenuItem { Header = property.Has<PropertyIsExportedAttribute>() ? "Delete export" : "Export", Command = command, CommandParameter = parameter };
            menu.Items.Add(entry);
            return menu;
        }

        private static FrameworkElement EditorFor(PropertyItem property)
        {
            if (property.Has<ExpandableObjectAttribute>())
                return new Expander { Header = Convert.ToString(property.Value), Content = new PropertyGrid { IsCategorized = false, SelectedObject = property.Value } };
            // Numbers get a text box here unless an increment is given; the toolkit gives numeric
            // types an up-down editor by default.
            ITypeEditor editor;
            var type = Nullable.GetUnderlyingType(property.PropertyDescriptor.PropertyType) ?? property.PropertyDescriptor.PropertyType;
            if (property.Attribute<PropertyEnumAttribute>() is PropertyEnumAttribute values)
                editor = new ComboBoxEditor(values.ValueToDisplayValue.Select(v => new KeyValuePair<object, string>(v.Key, v.Value)));
            else if (type.IsEnum)
                editor = new ComboBoxEditor(Enum.GetValues(type).Cast<object>().Select(v => new KeyValuePair<object, string>(v, v.ToString())));
            else if (type == typeof(bool))
                editor = new CheckBoxEditor();
            else if (property.Attribute<PropertyIncrementAttribute>() is PropertyIncrementAttribute step)
                editor = new UpDownEditor(step.Increment);
            else
                editor = new TextBoxEditor();
            return editor.ResolveEditor(property);
        }
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
    /// <summary>Builds the control that edits one property.</summary>
    public interface ITypeEditor
    {
        FrameworkElement ResolveEditor(PropertyItem propertyItem);
    }

    internal static class EditorBinding
    {
        /// <summary>Binds to the item's value, with the property's validation rule and update moment.</summary>
        public static Binding For(PropertyItem item)
        {
            var binding = new Binding(nameof(PropertyItem.Value))
            {
                Source = item,
                Mode = item.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
                UpdateSourceTrigger = item.Has<PropertyUpdateSourceOnPropChangedAttribute>() ? UpdateSourceTrigger.PropertyChanged : UpdateSourceTrigger.LostFocus,
                ValidatesOnExceptions = true
            };
            var rule = item.Attribute<PropertyValidationRuleAttribute>()?.ValidationRule;
            if (rule != null)
                binding.ValidationRules.Add(rule);
            if (item.Has<PropertyIsMacAddressAttribute>())
                binding.ValidationRules.Add(new MacAddressRule());
            return binding;
        }
    }

    internal class MacAddressRule : ValidationRule
    {
        private static readonly Regex Mac = new Regex("^[0-9A-Fa-f]{2}([:-][0-9A-Fa-f]{2}){5}$");

        public override ValidationResult Validate(object value, CultureInfo cultureInfo) =>
            Mac.IsMatch(Convert.ToString(value) ?? string.Empty) ? ValidationResult.ValidResult : new ValidationResult(false, "Not a MAC address.");
    }

    public class TextBoxEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            var box = new TextBox { AcceptsReturn = propertyItem.Has<PropertyAcceptsReturnAttribute>(), IsReadOnly = propertyItem.Has<PropertyDialogAttribute>() };
            if (box.AcceptsReturn)
                box.TextWrapping = TextWrapping.Wrap;
            box.SetBinding(TextBox.TextProperty, EditorBinding.For(propertyItem));
            if (propertyItem.Has<PropertyNeverLoseFocusAttribute>())
                box.PreviewLostKeyboardFocus += (s, e) => { if (Validation.GetHasError(box)) e.Handled = true; };
            if (!propertyItem.Has<PropertyDialogAttribute>())
                return box;
            // A dialog property opens its dialog when the word "OpenDialog" is written to it
            var open = new Button { Content = "..." };
            open.Click += (s, e) => propertyItem.Value = "OpenDialog";
            DockPanel.SetDock(open, Dock.Right);
            return new DockPanel { Children = { open, box } };
        }
    }

    public class CheckBoxEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            var box = new CheckBox();
            box.SetBinding(ToggleButton.IsCheckedProperty, EditorBinding.For(propertyItem));
            return box;
        }
    }

    public class ComboBoxEditor : ITypeEditor
    {
        private readonly List<KeyValuePair<object, string>> _values;

        public ComboBoxEditor(IEnumerable<KeyValuePair<object, string>> values)
        {
            _values = values.ToList();
        }

        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            var box = new ComboBox { ItemsSource = _values, DisplayMemberPath = "Value", SelectedValuePath = "Key" };
            box.SetBinding(Selector.SelectedValueProperty, EditorBinding.For(propertyItem));
            return box;
        }
    }

    public class UpDownEditor : ITypeEditor
    {
        private readonly double _increment;

        public UpDownEditor(double increment)
        {
            _increment = increment;
        }

        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            var box = new DoubleUpDown { Increment = _increment };
            box.SetBinding(DoubleUpDown.ValueProperty, EditorBinding.For(propertyItem));
            return box;
        }
    }
}
