/*
 * Selects a ribbon page to match a bound item: when SelectedItem changes, the pages of all
 * categories are gathered and one of them is marked selected.
 */
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Ribbon;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Behaviors
{
    public class DataTreeViewRibbonControlPageSelectionBehavior :
        System.Windows.Interactivity.Behavior<RibbonControl>
    {
        #region Dependency Properties

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(
                nameof(SelectedItem),
                typeof(object),
                typeof(DataTreeViewRibbonControlPageSelectionBehavior),
                new PropertyMetadata(null, OnSelectedItemChanged));

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        #endregion // Dependency Properties


        #region Methods

        private static void OnSelectedItemChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((DataTreeViewRibbonControlPageSelectionBehavior)d)
                .SelectedItemChanged(e.NewValue);
        }

        /// <summary>
        /// With no pages nothing happens; with exactly one page it is selected whatever the new
        /// value is.
        /// </summary>
        private void SelectedItemChanged(object newValue)
        {
            // The query is lazy, so each Any, Count and ElementAt below walks the categories
            // again.
            var pages = AssociatedObject.Categories
                .SelectMany(f => f.Pages);

            if (!pages.Any())
                return;

            if (pages.Count() == 1)
            {
                pages.ElementAt(0).IsSelected = true;
                return;
            }

            // With two or more pages the match is by reference equality on DataContext; no match
            // leaves selection alone, and two matching pages make SingleOrDefault throw.
            var selectedPage = pages
                .SingleOrDefault(f => f.DataContext == newValue);

            if (selectedPage != null && pages.Any())
                    selectedPage.IsSelected = true;
        }

        #endregion // Methods

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
