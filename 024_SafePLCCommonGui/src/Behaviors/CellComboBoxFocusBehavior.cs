/*
 * Lets a ComboBoxEdit inside a grid cell react to its cell gaining focus: when the bound
 * IsCellFocused turns true, keyboard focus moves into the editor and Enter starts opening the
 * drop-down; when it turns false, Enter handling is removed.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Input;
using DevExpress.Xpf.Editors;

namespace SafePLC.Common.Gui.Behaviors
{
    public class CellComboBoxFocusBehavior : Behavior<ComboBoxEdit>
    {
        public static readonly DependencyProperty IsCellFocusedProperty = DependencyProperty.Register(
            nameof(IsCellFocused),
            typeof(bool),
            typeof(CellComboBoxFocusBehavior),
            new PropertyMetadata(false, OnCellFocusedChanged)
        );

        public bool IsCellFocused
        {
            get { return (bool)GetValue(IsCellFocusedProperty); }
            set { SetValue(IsCellFocusedProperty, value); }
        }

        static void OnCellFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CellComboBoxFocusBehavior)d).OnCellFocusChanged((bool)e.NewValue);
        }

        void OnCellFocusChanged(bool isFocused)
        {
            // A change that arrives before the behavior is attached is ignored and is not replayed
            // later in OnAttached.
            if (AssociatedObject == null)
            {
                return;
            }

            if (isFocused)
            {
                // Removing before adding guards against a duplicate subscription, so each Enter
                // press calls ShowPopup only once.
                AssociatedObject.PreviewKeyDown -= OnAssociatedObjectPreviewKeyDown;
                AssociatedObject.PreviewKeyDown += OnAssociatedObjectPreviewKeyDown;
                AssociatedObject.Focus();
            }
            else
            {
                AssociatedObject.PreviewKeyDown -= OnAssociatedObjectPreviewKeyDown;
            }
        }

        void OnAssociatedObjectPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                AssociatedObject.ShowPopup();
            }
        }
    }
}
