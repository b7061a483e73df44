/*
 * Keeps one ribbon category of a DevExpress RibbonControl in step with the tree-view scheme of a
 * bound document view model. Setting DataContext moves a CollectionChanged handler from the old
 * document's ChangeableSchemes to the new one's. Each change then finds the single ITreeViewScheme
 * there and hooks its sheet, visibility and deletion events. Those static handlers forward through
 * the static _behavior field to instance methods that build, hide or remove the category found by
 * a fixed Name, and no category exists until ChangeableSchemes raises a change.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Ribbon;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.TreeViewScheme;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Behaviors
{
    public class DataTreeViewRibbonControlDataContextBehavior :
        System.Windows.Interactivity.Behavior<RibbonControl>
    {
        #region Fields

        /// <summary>
        /// Name that marks the managed category; every lookup uses SingleOrDefault, which throws if
        /// two categories carry it.
        /// </summary>
        private const string _defaultCategoryControlName = "A1B42AC826EEE5F7";

        /// <summary>
        /// Shared by all instances: the scheme found by the latest collection change, read again by
        /// the sheet handler and by OnDetaching.
        /// </summary>
        private static ITreeViewScheme _treeViewScheme;

        /// <summary>
        /// Set on every DataContext change, so with several instances the static handlers drive
        /// whichever instance changed last.
        /// </summary>
        private static DataTreeViewRibbonControlDataContextBehavior _behavior;

        #endregion // Fields


        #region Dependency Properties

        /// <summary>
        /// Expects an IDocumentVM; any other value, null included, only drops the old subscription.
        /// </summary>
        public static readonly DependencyProperty DataContextProperty =
            DependencyProperty.Register(
                nameof(DataContext),
                typeof(object),
                typeof(DataTreeViewRibbonControlDataContextBehavior),
                new PropertyMetadata(null, OnDataContextChanged));

        public object DataContext
        {
            get => GetValue(DataContextProperty);
            set => SetValue(DataContextProperty, value);
        }

        public static readonly DependencyProperty PagesTemplateProperty =
            DependencyProperty.Register(
                nameof(PagesTemplate),
                typeof(DataTemplate),
                typeof(DataTreeViewRibbonControlDataContextBehavior),
                new PropertyMetadata(null));

        public DataTemplate PagesTemplate
        {
            get => (DataTemplate)GetValue(PagesTemplateProperty);
            set => SetValue(PagesTemplateProperty, value);
        }

        #endregion // Dependency Properties


        #region Methods

        private static void OnDataContextChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            _behavior = (DataTreeViewRibbonControlDataContextBehavior)d;

            var newVM = e.NewValue as IDocumentVM;
            var oldVM = e.OldValue as IDocumentVM;

            // Unsubscribing first keeps a replaced document's collection from still driving this
            // ribbon.
            if (oldVM != null && oldVM.ChangeableSchemes != null)
            {
                oldVM.ChangeableSchemes.CollectionChanged -=
                    ChangeableSchemesCollectionChanged;
            }

            if (newVM != null && newVM.ChangeableSchemes != null)
            {
                newVM.ChangeableSchemes.CollectionChanged +=
                    ChangeableSchemesCollectionChanged;
            }
        }

        private static void ChangeableSchemesCollectionChanged(
            object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // The sender is the ChangeableSchemes collection itself; any other sequence is
            // ignored.
            if (!(sender is IEnumerable<IObjectVM> viewModel))
                return;

            // SingleOrDefault yields null when no scheme is present, ending the handler here, and
            // throws when there are two or more.
            _treeViewScheme = viewModel
                ?.SingleOrDefault(d => d is ITreeViewScheme) as ITreeViewScheme;

            if (_treeViewScheme == null)
                return;

            // Removing before adding leaves one subscription per handler when the same scheme is
            // found on repeated changes.
            _treeViewScheme.SheetsChangedEvent -= TreeViewSchemeSheetsChangedEvent;
            _treeViewScheme.SheetsChangedEvent += TreeViewSchemeSheetsChangedEvent;

            _treeViewScheme.SchemeChangedToTreeView -= TreeViewSchemeSchemeChangedEvent;
            _treeViewScheme.SchemeChangedToTreeView += TreeViewSchemeSchemeChangedEvent;

            _treeViewScheme.TreeViewSchemeDeleted -= TreeViewSchemeDeletedChangedEvent;
            _treeViewScheme.TreeViewSchemeDeleted += TreeViewSchemeDeletedChangedEvent;

            // Builds the category from the sheets the scheme already has, without waiting for a
            // sheet event.
            _behavior?.OnSheetsUpdated(_treeViewScheme.SheetsVM.OfType<ITreeViewPropertiesSheet>());
        }

        /// <summary>
        /// The event's own sheets argument is not used; the sheets are read again from the stored
        /// scheme.
        /// </summary>
        private static void TreeViewSchemeSheetsChangedEvent(
            IEnumerable<ITreeViewPropertiesSheet> sheets)
            => _behavior?.OnSheetsUpdated(_treeViewScheme.SheetsVM.OfType<ITreeViewPropertiesSheet>());

        private static void TreeViewSchemeSchemeChangedEvent(bool flag) => _behavior?.OnSchemeUpdated(flag);

        private static void TreeViewSchemeDeletedChangedEvent() => _behavior?.OnSchemeDeleted();

        private void OnSchemeDeleted()
        {
            var category = AssociatedObject.Categories
                .SingleOrDefault(f => f.Name == _defaultCategoryControlName);

            if (category != null)
                AssociatedObject.Categories.Remove(category);
        }

        /// <summary>
        /// No sheets removes the category; otherwise an existing category is reused or a new one is
        /// made and its pages regenerated, so three sheets give three pages and a later change to
        /// zero sheets removes the category.
        /// </summary>
        private void OnSheetsUpdated(IEnumerable<ITreeViewPropertiesSheet> treeViewSheets)
        {
            if (treeViewSheets == null || AssociatedObject == null)
                return;

            var category = AssociatedObject.Categories
                .SingleOrDefault(f => f.Name == _defaultCategoryControlName);

            if (!treeViewSheets.Any())
            {
                if (category != null)
                    AssociatedObject.Categories.Remove(category);

                return;
            }

            // Only a new category gets the scheme as DataContext; a reused one keeps the one it
            // was given when created.
            category = category ?? new RibbonPageCategoryBase
            {
                Name = _defaultCategoryControlName,
                DataContext = _treeViewScheme
            };

            // Pages are cleared, then regenerated from the sheets with PagesTemplate as their
            // template.
            category.Pages.Clear();
            category.PagesSource = treeViewSheets;
            category.PageTemplate = PagesTemplate;

            // The caption follows BrowserName on the category's DataContext, which is the scheme
            // for a new category.
            var captionBinding = new Binding("BrowserName");
            category.SetBinding(RibbonPageCategoryBase.CaptionProperty, captionBinding);

            // The Contains check keeps a reused category from being added a second time.
            if (!AssociatedObject.Categories.Contains(category))
                AssociatedObject.Categories.Add(category);
        }

        /// <summary>
        /// Shows the category when flag is true and hides it when false; with no category it does
        /// nothing.
        /// </summary>
        private void OnSchemeUpdated(bool flag)
        {
            var category = AssociatedObject.Categories
                .SingleOrDefault(f => f.Name == _defaultCategoryControlName);

            if (category != null)
                category.IsVisible = flag;
        }

        #endregion // Methods

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            // Detaches the three scheme handlers from the last scheme found.
            if (_treeViewScheme != null)
            {
                _treeViewScheme.SheetsChangedEvent -= TreeViewSchemeSheetsChangedEvent;
                _treeViewScheme.SchemeChangedToTreeView -= TreeViewSchemeSchemeChangedEvent;
                _treeViewScheme.TreeViewSchemeDeleted -= TreeViewSchemeDeletedChangedEvent;
            }

            base.OnDetaching();
        }
    }
}
