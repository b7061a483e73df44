// Stand-in for DevExpress.Xpf.Editors: text and combo box editors (a Control around a WPF TextBox or
// ComboBox, the "edit core"), the editor settings that bar edit items use, the editor registry and
// the automation peer of text editors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Editors
{
    /// <summary>An editor of one value, EditValue.</summary>
    public abstract class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            nameof(EditValue), typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BaseEdit)d).OnEditValueChanged(e.NewValue)));

        public object EditValue { get { return GetValue(EditValueProperty); } set { SetValue(EditValueProperty, value); } }

        protected virtual BaseEditSettings CreateEditorSettings() => null;

        protected virtual void OnEditValueChanged(object newValue)
        {
        }
    }

    /// <summary>Editors whose look is a WPF editor built in code, the EditCore.</summary>
    public abstract class TextEditBase : BaseEdit
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(TextEditBase),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextEditBase)d).OnTextChanged((string)e.NewValue)));

        private FrameworkElement _editCore;

        protected TextEditBase()
        {
            Focusable = false;
        }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public FrameworkElement EditCore
        {
            get { return _editCore; }
            protected set
            {
                if (_editCore != null)
                    RemoveVisualChild(_editCore);
                _editCore = value;
                if (_editCore != null)
                    AddVisualChild(_editCore);
            }
        }

        public new bool Focus() => EditCore?.Focus() ?? base.Focus();

        protected virtual void OnTextChanged(string text)
        {
        }

        protected override int VisualChildrenCount => _editCore == null ? 0 : 1;

        protected override System.Windows.Media.Visual GetVisualChild(int index) => _editCore;

        protected override Size MeasureOverride(Size constraint)
        {
            if (_editCore == null)
                return new Size();
            _editCore.Measure(constraint);
            return _editCore.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _editCore?.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }

    public class TextEdit : TextEditBase
    {
        public static readonly DependencyProperty AcceptsReturnProperty = TextBoxBase.AcceptsReturnProperty.AddOwner(typeof(TextEdit));

        public static readonly DependencyProperty AcceptsTabProperty = TextBoxBase.AcceptsTabProperty.AddOwner(typeof(TextEdit));

        private readonly TextBox _box = new TextBox();

        public TextEdit()
        {
            _box.SetBinding(TextBox.TextProperty, new Binding(nameof(Text)) { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            _box.SetBinding(TextBoxBase.AcceptsReturnProperty, new Binding(nameof(AcceptsReturn)) { Source = this });
            _box.SetBinding(TextBoxBase.AcceptsTabProperty, new Binding(nameof(AcceptsTab)) { Source = this });
            EditCore = _box;
        }

        public bool AcceptsReturn { get { return (bool)GetValue(AcceptsReturnProperty); } set { SetValue(AcceptsReturnProperty, value); } }

        public bool AcceptsTab { get { return (bool)GetValue(AcceptsTabProperty); } set { SetValue(AcceptsTabProperty, value); } }

        public int CaretIndex
        {
            get { return _box.CaretIndex; }
            set { _box.CaretIndex = value; }
        }

        protected override void OnTextChanged(string text)
        {
            if (!Equals(EditValue, text))
                EditValue = text;
        }

        protected override void OnEditValueChanged(object newValue)
        {
            var text = Convert.ToString(newValue);
            if (Text != text)
                Text = text;
        }
    }

    /// <summary>Picks EditValue from ItemsSource in a drop-down list.</summary>
    public class ComboBoxEdit : TextEditBase
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(ComboBoxEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(
            nameof(DisplayMember), typeof(string), typeof(ComboBoxEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty IsTextEditableProperty = DependencyProperty.Register(
            nameof(IsTextEditable), typeof(bool), typeof(ComboBoxEdit), new PropertyMetadata(true));

        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
            nameof(IsPopupOpen), typeof(bool), typeof(ComboBoxEdit), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly ComboBox _box = new ComboBox();

        public ComboBoxEdit()
        {
            _box.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ItemsSource)) { Source = this });
            _box.SetBinding(ItemsControl.DisplayMemberPathProperty, new Binding(nameof(DisplayMember)) { Source = this });
            _box.SetBinding(ComboBox.IsEditableProperty, new Binding(nameof(IsTextEditable)) { Source = this });
            _box.SetBinding(ComboBox.IsDropDownOpenProperty, new Binding(nameof(IsPopupOpen)) { Source = this, Mode = BindingMode.TwoWay });
            _box.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding(nameof(EditValue)) { Source = this, Mode = BindingMode.TwoWay });
            _box.SetBinding(ComboBox.TextProperty, new Binding(nameof(Text)) { Source = this, Mode = BindingMode.TwoWay });
            EditCore = _box;
        }

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }

        public string DisplayMember { get { return (string)GetValue(DisplayMemberProperty); } set { SetValue(DisplayMemberProperty, value); } }

        public bool IsTextEditable { get { return (bool)GetValue(IsTextEditableProperty); } set { SetValue(IsTextEditableProperty, value); } }

        public bool IsPopupOpen { get { return (bool)GetValue(IsPopupOpenProperty); } set { SetValue(IsPopupOpenProperty, value); } }

        public void ShowPopup() => IsPopupOpen = true;

        protected override BaseEditSettings CreateEditorSettings() => new ComboBoxEditSettings();
    }
}

namespace DevExpress.Xpf.Editors.Automation
{
    /// <summary>Automation peer of a text editor; Editor is the editor it speaks for.</summary>
    public class TextEditAutomationPeer : FrameworkElementAutomationPeer
    {
        public TextEditAutomationPeer(TextEditBase element) : base(element)
        {
        }

        public FrameworkElement Editor => (FrameworkElement)Owner;

        protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Edit;
    }
}

namespace DevExpress.Xpf.Editors.Helpers
{
    /// <summary>Registry of the editors that settings classes create; user editors replace the built-in ones.</summary>
    public class EditorSettingsProvider
    {
        private readonly Dictionary<Type, Func<BaseEdit>> _editors = new Dictionary<Type, Func<BaseEdit>>();
        private readonly Dictionary<Type, Func<BaseEditSettings>> _settings = new Dictionary<Type, Func<BaseEditSettings>>();

        public static EditorSettingsProvider Default { get; } = new EditorSettingsProvider();

        public void RegisterUserEditor(Type editorType, Type editorSettingsType, Func<BaseEdit> createEditor, Func<BaseEditSettings> createEditorSettings)
        {
            _editors[editorSettingsType] = createEditor;
            _settings[editorType] = createEditorSettings;
        }

        public BaseEdit CreateEditor(Type editorSettingsType) =>
            _editors.TryGetValue(editorSettingsType, out var create) ? create() : null;

        public BaseEditSettings CreateEditorSettings(Type editorType) =>
            _settings.TryGetValue(editorType, out var create) ? create() : null;
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    /// <summary>Describes the editor of a bar edit item; CreateEditor builds it.</summary>
    public abstract class BaseEditSettings : FrameworkContentElement
    {
        /// <summary>The registered editor of this settings type, else the built-in one, with the settings applied.</summary>
        public FrameworkElement CreateEditor()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(GetType().TypeHandle);
            FrameworkElement editor = EditorSettingsProvider.Default.CreateEditor(GetType()) ?? CreateDefaultEditor();
            ApplyTo(editor);
            return editor;
        }

        /// <summary>The property of the editor that holds the edited value.</summary>
        public virtual DependencyProperty GetValueProperty(FrameworkElement editor) =>
            editor is BaseEdit ? BaseEdit.EditValueProperty : TextBox.TextProperty;

        protected virtual FrameworkElement CreateDefaultEditor() => new TextEdit();

        protected virtual void ApplyTo(FrameworkElement editor)
        {
        }
    }

    public class TextEditSettings : BaseEditSettings
    {
    }

    public class SpinEditSettings : TextEditSettings
    {
        public static readonly DependencyProperty IsFloatValueProperty = DependencyProperty.Register(
            nameof(IsFloatValue), typeof(bool), typeof(SpinEditSettings), new PropertyMetadata(true));

        public bool IsFloatValue { get { return (bool)GetValue(IsFloatValueProperty); } set { SetValue(IsFloatValueProperty, value); } }
    }

    public class ComboBoxEditSettings : TextEditSettings
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(ComboBoxEditSettings), new PropertyMetadata(null));

        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(
            nameof(DisplayMember), typeof(string), typeof(ComboBoxEditSettings), new PropertyMetadata(null));

        public static readonly DependencyProperty IsTextEditableProperty = DependencyProperty.Register(
            nameof(IsTextEditable), typeof(bool), typeof(ComboBoxEditSettings), new PropertyMetadata(true));

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }

        public string DisplayMember { get { return (string)GetValue(DisplayMemberProperty); } set { SetValue(DisplayMemberProperty, value); } }

        public bool IsTextEditable { get { return (bool)GetValue(IsTextEditableProperty); } set { SetValue(IsTextEditableProperty, value); } }

        protected override FrameworkElement CreateDefaultEditor() => new ComboBoxEdit();

        protected override void ApplyTo(FrameworkElement editor)
        {
            if (!(editor is ComboBoxEdit combo))
                return;
            combo.SetBinding(ComboBoxEdit.ItemsSourceProperty, new Binding(nameof(ItemsSource)) { Source = this });
            combo.SetBinding(ComboBoxEdit.DisplayMemberProperty, new Binding(nameof(DisplayMember)) { Source = this });
            combo.SetBinding(ComboBoxEdit.IsTextEditableProperty, new Binding(nameof(IsTextEditable)) { Source = this });
        }
    }

    public class ProgressBarEditSettings : BaseEditSettings
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(double), typeof(ProgressBarEditSettings), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(double), typeof(ProgressBarEditSettings), new PropertyMetadata(100.0));

        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }

        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }

        public override DependencyProperty GetValueProperty(FrameworkElement editor) => System.Windows.Controls.Primitives.RangeBase.ValueProperty;

        /// <summary>
        /// This stub builds a plain WPF ProgressBar here, where DevExpress builds its own
        /// ProgressBarEdit. So the value property and the Minimum and Maximum bindings land on
        /// RangeBase, not on an EditValue.
        /// </summary>
        protected override FrameworkElement CreateDefaultEditor() => new ProgressBar { MinWidth = 80, Height = 14 };

        protected override void ApplyTo(FrameworkElement editor)
        {
            editor.SetBinding(System.Windows.Controls.Primitives.RangeBase.MinimumProperty, new Binding(nameof(Minimum)) { Source = this });
            editor.SetBinding(System.Windows.Controls.Primitives.RangeBase.MaximumProperty, new Binding(nameof(Maximum)) { Source = this });
        }
    }

    public class TrackBarStyleSettings : FrameworkContentElement
    {
    }

    public class TrackBarZoomStyleSettings : TrackBarStyleSettings
    {
    }

    public class TrackBarEditSettings : ProgressBarEditSettings
    {
        public static readonly DependencyProperty StyleSettingsProperty = DependencyProperty.Register(
            nameof(StyleSettings), typeof(TrackBarStyleSettings), typeof(TrackBarEditSettings), new PropertyMetadata(null));

        public TrackBarStyleSettings StyleSettings { get { return (TrackBarStyleSettings)GetValue(StyleSettingsProperty); } set { SetValue(StyleSettingsProperty, value); } }

        /// <summary>
        /// This stub builds a plain WPF Slider, where DevExpress builds a TrackBarEdit.
        /// StyleSettings is stored but never reaches the editor, so a TrackBarZoomStyleSettings has
        /// no effect on the look here.
        /// </summary>
        protected override FrameworkElement CreateDefaultEditor() => new Slider { MinWidth = 100 };
    }
}
