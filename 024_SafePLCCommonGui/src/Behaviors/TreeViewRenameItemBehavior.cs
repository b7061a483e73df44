/*
 * Renames a tree view item in place through a TextBox supplied as InputControl. A left click on an
 * item that is already selected is deferred through a debounce dispatcher, and then the TextBox is
 * shown, its text selected and focused, unless the click was part of a double click. Setting
 * IsInEditMode to true from outside does the same. Enter, or the TextBox losing keyboard focus,
 * applies the name through NameChangingHandler, while Escape cancels and restores the bound value.
 * Start, apply and cancel all set IsInEditMode, and its change callback leads back into
 * StartEditMode or CancelChanges, so the order of steps inside each of them matters.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Input;
using SafePLC.Common.Gui.Helpers;
using SafePLC.Common.Gui.Behaviors.CommonHandlers;
using System;

namespace SafePLC.Common.Gui.Behaviors
{
    public class TreeViewRenameItemBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty InputControlProperty = DependencyProperty.Register(
            nameof(InputControl),
            typeof(TextBox),
            typeof(TreeViewRenameItemBehavior),
            new PropertyMetadata(null, InputControl_OnPropertyChanged)
        );

        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register(
            nameof(IsInEditMode),
            typeof(bool),
            typeof(TreeViewRenameItemBehavior),
            new PropertyMetadata(false, IsInEditModeProperty_OnPropertyChanged)
        );

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            nameof(IsEnabled),
            typeof(bool),
            typeof(TreeViewRenameItemBehavior),
            new PropertyMetadata(false)
        );

        public static readonly DependencyProperty NameChangingHandlerProperty = DependencyProperty.Register(
            nameof(NameChangingHandler),
            typeof(NameChangingHandler),
            typeof(TreeViewRenameItemBehavior),
            new PropertyMetadata(NameChangingHandler.Dummy)
        );

        public TreeViewRenameItemBehavior()
        {
            _debounceDispatcher = new DebounceDispatcher();
        }

        readonly DebounceDispatcher _debounceDispatcher;

        public TextBox InputControl
        {
            get => (TextBox)GetValue(InputControlProperty);
            set => SetValue(InputControlProperty, value);
        }

        public bool IsInEditMode
        {
            get => (bool)GetValue(IsInEditModeProperty);
            set => SetValue(IsInEditModeProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public NameChangingHandler NameChangingHandler
        {
            get => (NameChangingHandler)GetValue(NameChangingHandlerProperty);
            set => SetValue(NameChangingHandlerProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += AssociatedObject_OnMouseLeftButtonUp;
            AssociatedObject.KeyDown += AssociatedObject_OnKeyDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseLeftButtonDown -= AssociatedObject_OnMouseLeftButtonUp;
            AssociatedObject.KeyDown -= AssociatedObject_OnKeyDown;
            if (InputControl != null)
            {
                InputControl.IsKeyboardFocusWithinChanged -= InputControl_OnIsKeyboardFocusWithinChanged;
            }
            base.OnDetaching();
        }

        void StartEditMode()
        {
            // When editing starts from a click, the IsInEditMode assignment at the end fires the
            // change callback, which runs StartEditMode a second time; that pass repeats the same
            // steps without changing the outcome.
            InputControl.Visibility = Visibility.Visible;
            InputControl.SelectAll();
            InputControl.Focus();
            IsInEditMode = true;
        }

        void ApplyChanges()
        {
            if (!IsInEditMode || InputControl == null)
            {
                return;
            }

            // No apply happens while NameChangingHandler.IsInProgress is true; the TextBox then
            // stays visible and edit mode stays on.
            if (NameChangingHandler.IsInProgress)
            {
                return;
            }

            var originalName = GetOriginalName();
            var newName = InputControl.Text;
            // The handler gets the old name, the new name and a callback that sets the TextBox
            // text; the TextBox text is pushed to the bound source only after Handle returns.
            NameChangingHandler.Handle(originalName, newName, x => InputControl.Text = x);
            InputControl.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            InputControl.Visibility = Visibility.Collapsed;
            // IsInEditMode is cleared last, so the CancelChanges reached through the change
            // callback finds edit mode already off and returns without undoing the applied text.
            IsInEditMode = false;
        }

        void CancelChanges()
        {
            if (!IsInEditMode || InputControl == null)
            {
                return;
            }

            // Clearing and then calling UpdateTarget reloads the text from the bound source,
            // discarding what was typed.
            InputControl.Clear();
            InputControl.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
            InputControl.Visibility = Visibility.Collapsed;
            IsInEditMode = false;
        }

        string GetOriginalName()
        {
            var textBinding = InputControl.GetBindingExpression(TextBox.TextProperty);

            // The original name is read by reflection from the binding's resolved source and
            // property, because the TextBox text already holds the edit. Without a resolved source
            // this throws; a property that is missing or not a string yields null.
            var sourceObject = textBinding?.ResolvedSource;

            if (sourceObject == null)
            {
                throw new Exception("Unable to get binding source");
            }

            var sourceProperty = textBinding.ResolvedSourcePropertyName;
            return sourceObject.GetType().GetProperty(sourceProperty)?.GetValue(sourceObject) as string;
        }

        static void InputControl_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TreeViewRenameItemBehavior)d).InputControl_OnPropertyChanged();
        }

        void InputControl_OnPropertyChanged()
        {
            InputControl.IsKeyboardFocusWithinChanged += InputControl_OnIsKeyboardFocusWithinChanged;
        }

        static void IsInEditModeProperty_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TreeViewRenameItemBehavior)d).IsInEditModeProperty_OnPropertyChanged();
        }

        void IsInEditModeProperty_OnPropertyChanged()
        {
            // While IsEnabled is false, outside changes to IsInEditMode are ignored and the
            // TextBox is neither shown nor hidden.
            if (!IsEnabled) return;

            if (IsInEditMode)
            {
                StartEditMode();
            }
            else
            {
                CancelChanges();
            }
        }

        void InputControl_OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This event fires on both gaining and losing focus; only losing it applies the
            // rename.
            if (!InputControl.IsKeyboardFocusWithin)
            {
                ApplyChanges();
            }
        }

        void AssociatedObject_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsEnabled) return;

            if (IsInEditMode)
            {
                return;
            }

            // Only a click on an item that is already selected starts editing, so the first click
            // on an item only selects it.
            var treeViewItem = AssociatedObject.FindTemplatedParent<TreeViewItem>();
            if (treeViewItem == null || !treeViewItem.IsSelected)
            {
                return;
            }

            // The deferred action reads ClickCount from the click that scheduled it, so the second
            // click of a double click does not start editing.
            _debounceDispatcher.Debounce(500, x =>
            {
                // internal treeView's treeViewItem behavior
                if (e.ClickCount > 1) return;

                StartEditMode();
                e.Handled = true;
            });
        }

        void AssociatedObject_OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    ApplyChanges();
                    break;
                case Key.Escape:
                    CancelChanges();
                    break;
            }
        }
    }
}
