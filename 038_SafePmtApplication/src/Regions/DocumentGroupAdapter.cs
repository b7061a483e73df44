/*
 * Bridges a Prism region onto a DevExpress DocumentGroup, so each view added to the region appears
 * as a DocumentPanel and each removed view loses its panel. The region is all-active, and Adapt
 * subscribes to the region's view collection. Only additions and removals are acted on. Each new
 * panel keeps its view in Tag, which is how removal finds it later. It also copies the view's
 * DataContext, so the caption and close bindings resolve against the view model.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Docking;
using Prism.Regions;
using SafePlc.Common.Localization.Extensions;

namespace SafePmt.Application.Regions;

public class DocumentGroupAdapter : RegionAdapterBase<DocumentGroup>
{
    public DocumentGroupAdapter(IRegionBehaviorFactory regionBehaviorFactory)
        : base(regionBehaviorFactory)
    {
    }

    protected override void Adapt(IRegion region, DocumentGroup regionTarget)
    {
        // The handler captures regionTarget, so every change is applied to the group this region
        // was adapted onto.
        region.Views.CollectionChanged += (s, e) =>
        {
            RegionViews_OnCollectionChanged(regionTarget, e);
        };
    }

    protected override IRegion CreateRegion()
    {
        return new AllActiveRegion();
    }

    private static void RegionViews_OnCollectionChanged(DocumentGroup regionTarget, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                OnViewAdd(e.NewItems, regionTarget);
                break;
            case NotifyCollectionChangedAction.Remove:
                OnViewRemove(e.OldItems, regionTarget);
                break;
        }
    }

    private static void OnViewRemove(IList views, DocumentGroup regionTarget)
    {
        foreach (var view in views)
        {
            DockLayoutManager dockLayoutManager = LayoutItemsHelper.GetDockLayoutManager(regionTarget);
            // Panels are matched by reference on Tag, which OnViewAdd sets to the view; a view
            // with no panel removes nothing.
            IEnumerable<DocumentPanel> documentPanels = dockLayoutManager.GetItems().OfType<DocumentPanel>().Where(g => g.Tag == view);
            foreach (DocumentPanel documentPanel in documentPanels)
            {
                dockLayoutManager.DockController.RemovePanel(documentPanel);
            }
        }
    }

    private static void OnViewAdd(IList views, DocumentGroup regionTarget)
    {
        DockLayoutManager dockLayoutManager = LayoutItemsHelper.GetDockLayoutManager(regionTarget);

        foreach (var view in views.OfType<FrameworkElement>())
        {
            DocumentPanel documentPanel = dockLayoutManager.DockController.AddDocumentPanel(regionTarget);
            documentPanel.Content = view;
            documentPanel.Tag = view;
            // The caption is the localized title from IDocumentInfo, or "-" when the view does not
            // implement it. For INameable view models, the Name binding set below replaces this
            // value.
            documentPanel.Caption = (view as IDocumentInfo)?.GetTitle().L(documentPanel, BaseLayoutItem.CaptionProperty) ?? "-";
            documentPanel.DataContext = view.DataContext;

            SetCaptionBinding(documentPanel, view);
            SetCloseParametersBinding(documentPanel, view);
            CustomizePanel(documentPanel);

            // This counts every document panel in the layout, so only a panel that is the first
            // one in the layout gets activated; later panels are added but not activated.
            var documentPanels = dockLayoutManager.GetItems().OfType<DocumentPanel>().Count();
            if (documentPanels == 1)
            {
                dockLayoutManager.DockController.Activate(documentPanel);
            }
        }
    }

    private static void CustomizePanel(DocumentPanel panel)
    {
        panel.AllowContextMenu = false;
        panel.FocusContentOnActivating = false;
        // Non-closable view models get no close button and cannot be closed; for closable ones,
        // ShowCloseButton is bound to CanClose instead.
        if (panel.DataContext is not Views.Common.IClosableViewModel)
        {
            panel.ShowCloseButton = false;
            panel.AllowClose = false;
        }
    }

    private static void SetCaptionBinding(DocumentPanel panel, FrameworkElement view)
    {
        if (view.DataContext is not Views.Common.INameable)
        {
            return;
        }

        // The path resolves against the panel's DataContext, which is the view model copied in
        // OnViewAdd.
        var captionBinding = new System.Windows.Data.Binding("Name")
        {
            Mode = System.Windows.Data.BindingMode.OneWay
        };
        panel.SetBinding(BaseLayoutItem.CaptionProperty, captionBinding);
    }

    private static void SetCloseParametersBinding(DocumentPanel panel, FrameworkElement view)
    {
        if (view.DataContext is not Views.Common.IClosableViewModel)
        {
            return;
        }

        var closeCommandBinding = new System.Windows.Data.Binding("CloseCommand")
        {
            Mode = System.Windows.Data.BindingMode.OneWay
        };
        panel.SetBinding(BaseLayoutItem.CloseCommandProperty, closeCommandBinding);

        var doesShowCloseButtonBinding = new System.Windows.Data.Binding("CanClose")
        {
            Mode = System.Windows.Data.BindingMode.OneWay
        };
        panel.SetBinding(BaseLayoutItem.ShowCloseButtonProperty, doesShowCloseButtonBinding);
    }
}
