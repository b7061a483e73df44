/*
 * Models one context-menu entry for binding: a separator, a command item, a submenu with children,
 * or a checkable item whose checked state follows a property on a Binding's source. Every
 * non-separator constructor chains to the command constructor, which creates the Icon image only
 * when an icon source is given. For checkable items, IsCheckedBinding is not attached by WPF. Its
 * Source, Path, Converter and Mode are read here by reflection: GetSourcePropertyValue reads the
 * source, and SetSourcePropertyValue writes it back for TwoWay bindings. A PropertyChanged
 * subscription on the source pushes outside changes into IsChecked.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using SafePLC.Core.Commands;
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace SafePLC.MVVM.ViewModel.ContextMenu
{
    class ContextMenuItemVM : ObservableObject, IContextMenuItemVM
    {
        private bool _isChecked;
        private object _commandParameter;

        /// <summary>
        /// Only the parameterless constructor makes a separator, leaving text, command and icon
        /// null.
        /// </summary>
        public ContextMenuItemVM()
        {
            this.IsSeparator = true;
        }
        /// <summary>
        /// Submenu form: no command, so the entry acts only through its Children.
        /// </summary>
        public ContextMenuItemVM(string text, IEnumerable<IContextMenuItemVM> children, ImageSource iconSource = null)
            : this(text, (ICommand)null, iconSource, null, children)
        {
        }
        public ContextMenuItemVM(string text, ICommand command, ImageSource iconSource = null, string keyGestureText = null, IEnumerable<IContextMenuItemVM> children = null)
        {
            this.IsSeparator = false;
            this.Text = text;
            this.Command = command;
            this.KeyGestureText = keyGestureText;
            this.Children = children;
            if (iconSource != null)
            {
                this.IconSource = iconSource;
                this.Icon = new Image { Source = iconSource };
            }
        }
        /// <summary>
        /// The chained constructor runs first, then a gesture on the command replaces
        /// KeyGestureText with its display string; command must be non-null because Gesture is read
        /// directly.
        /// </summary>
        public ContextMenuItemVM(string text, IBaseCommand command, ImageSource iconSource = null, IEnumerable<IContextMenuItemVM> children = null)
            : this(text, (ICommand)command, iconSource, null, children)
        {
            if (command.Gesture != null)
            {
                this.KeyGestureText = command.Gesture.DisplayString;
            }
        }
        /// <summary>
        /// isCheckedBinding must be non-null because its Source is read here; a source that does
        /// not implement INotifyPropertyChanged is never subscribed, so its changes reach IsChecked
        /// only when the getter is read again.
        /// </summary>
        public ContextMenuItemVM(string text, Binding isCheckedBinding, ImageSource iconSource = null, string keyGestureText = null)
            :this(text, (ICommand)null, iconSource, keyGestureText, null)
        {
            this.IsCheckable = true;
            this.IsCheckedBinding = isCheckedBinding;
            if (IsCheckedBinding.Source is INotifyPropertyChanged)
            {
                (IsCheckedBinding.Source as INotifyPropertyChanged).PropertyChanged += OnCheckedBindingSourcePropertyChanged;
            }
        }

        public bool IsSeparator { get; private set; }

        public string Text { get; private set; }

        public ICommand Command { get; set; }

        public Image Icon { get; private set; }

        public ImageSource IconSource { get; private set; }

        public string KeyGestureText { get; private set; }

        public IEnumerable<IContextMenuItemVM> Children { get; private set; }

        public bool IsCheckable { get; private set; }

        /// <summary>
        /// Used as a description rather than a live binding: only its Source, Path.Path, Converter
        /// and Mode are consulted.
        /// </summary>
        public Binding IsCheckedBinding { get; set; }

        public object CommandParameter
        {
            get
            {
                return _commandParameter;
            }
            set
            {
                if (_commandParameter == value)
                {
                    return;
                }
                _commandParameter = value;
                RaisePropertyChanged("CommandParameter");
            }
        }

        public bool IsChecked
        {
            get
            {
                // Each read re-reads the source and overwrites the cached field, so the setter's
                // equality check compares against the last value seen on the source.
                return this._isChecked = GetSourcePropertyValue();
            }

            set
            {
                if(_isChecked == value)
                {
                    return;
                }
                _isChecked = value;
                // In any mode other than TwoWay only the cached field changes, and the next get
                // replaces it with the source value again.
                if(IsCheckedBinding.Mode == System.Windows.Data.BindingMode.TwoWay)
                {
                    SetSourcePropertyValue(value);
                }
                RaisePropertyChanged("IsChecked");
            }
        }

        private void OnCheckedBindingSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsCheckedBinding == null)
            {
                return;
            }
            // Only a change to the property named by the binding path is handled; notifications
            // for other properties on the same source are ignored.
            string boundPropertyName = this.IsCheckedBinding.Path.Path;
            if (e.PropertyName.Equals(boundPropertyName))
            {
                bool v = GetSourcePropertyValue();
                if (!_isChecked.Equals(v))
                {
                    // Goes through the setter so IsChecked is raised; in TwoWay mode the
                    // write-back finds the source already equal and does not set it again.
                    IsChecked = v;
                }
            }
        }

        private bool GetSourcePropertyValue()
        {
            if (IsCheckedBinding == null)
            {
                return false;
            }
            // The property is looked up by name on the runtime type of the source, so the path
            // must be a single property name on that object.
            System.Type sourceType = IsCheckedBinding.Source.GetType();
            var prop = sourceType.GetProperty(IsCheckedBinding.Path.Path);
            object sourceValue = prop.GetValue(IsCheckedBinding.Source, null);
            if (IsCheckedBinding.Converter == null)
            {
                // Without a converter the source property must hold a bool, or the cast throws.
                return (bool)sourceValue;
            }

            // The converter is called with null target type, parameter and culture, and its result
            // must be a bool.
            return (bool)IsCheckedBinding.Converter.Convert(sourceValue, null, null, null);
        }

        private void SetSourcePropertyValue(bool value)
        {
            if(IsCheckedBinding == null)
            {
                return;
            }

            System.Type sourceType = IsCheckedBinding.Source.GetType();
            var prop = sourceType.GetProperty(IsCheckedBinding.Path.Path);
            // The current value is compared first, so no set happens and the source raises no
            // change event when the value already matches.
            if(IsCheckedBinding.Converter == null)
            {
                if ((bool)prop.GetValue(IsCheckedBinding.Source, null) != value)
                {
                    prop.SetValue(IsCheckedBinding.Source, value, null);
                }
            }
            else
            {
                // With a converter the bool is converted back first, and the comparison uses
                // Equals on the converted value.
                object newValue = IsCheckedBinding.Converter.ConvertBack(value, null, null, null);
                if (!prop.GetValue(IsCheckedBinding.Source, null).Equals(newValue))
                {
                    prop.SetValue(IsCheckedBinding.Source, newValue, null);
                }
            }
        }
    }
}
