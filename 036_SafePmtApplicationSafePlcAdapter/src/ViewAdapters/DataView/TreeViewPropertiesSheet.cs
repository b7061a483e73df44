/*
 * Builds a flat, ordered list of tree-view properties from the PMT model's first exportable sheet
 * and groups them by owning element for a hierarchy view. The constructor resolves its services
 * from the Prism container and subscribes to the metadata validation event. It then calls
 * UpdatePropertyGroups, which rebuilds the property list, attaches change handlers, rebuilds the
 * groups and raises a change notification. When a property's IsUserEdited changes, the model is
 * told whether any property in the current list is now user edited. Many interface members are
 * fixed values or empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Prism.Events;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePmt.Application.Core;
using SafePmt.Application.Core.Pmt.Model;
using SafePmt.Application.Core.ShellInterfaces;
using SafePmt.Application.SafePlcAdapter.Helpers;
using SafePmt.Application.SafePlcAdapter.ViewAdapters.Observable;
using SafePmt.Model;
using Prism.Ioc;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.DataView;

internal class TreeViewPropertiesSheet : Prism.Mvvm.BindableBase, ITreeViewPropertiesSheet
{
    private readonly IPmtModel _pmtModel;
    private readonly IEventAggregator _eventAggregator;
    private ObservableCollection<ITreeViewBaseProperty> _properties;
    private ObservableCollection<ITreeViewHierarchyPropertyGroup> _hierarchyPropertyGroups;
    private IEnumerable<string> _elementsOrderIds;
    private ILogger _compilationLogger;

    public RelayCommand<ITreeViewBaseProperty> ResetValueToDefaultCommand { get; private set; }
    public RelayCommand ResetAllValuesToDefaultCommand { get; private set; }

    public TreeViewPropertiesSheet(IPmtModel pmtModel)
    {
        _pmtModel = pmtModel;
        // InitializeProperties overwrites this value during the UpdatePropertyGroups call below,
        // because it resolves the browser service again.
        _elementsOrderIds = ContainerLocator.Current.Resolve<IBrowserService>()?.OrderedPmtElementsIds;
        _eventAggregator = ContainerLocator.Container.Resolve<IEventAggregator>();
        _compilationLogger = ContainerLocator.Container.Resolve<ILoggerFactory>()?.Create("PMT Compilation");
        // The lambda reads HierarchyPropertyGroups when the event is published, so validation
        // always sees the groups from the latest rebuild.
        _eventAggregator.GetEvent<Core.ApplicationCoreModuleEvents.PmtMetadataValidation>()
            .Subscribe((IList<bool> results) => OnPmtMetadataValidation(HierarchyPropertyGroups, results));
        UpdatePropertyGroups();

        ResetValueToDefaultCommand = new RelayCommand<ITreeViewBaseProperty>(delegate (ITreeViewBaseProperty p)
        {
            p?.ResetValue();
        }, null);

        // Properties already holds ITreeViewBaseProperty, so OfType only drops null entries before
        // each property is reset.
        ResetAllValuesToDefaultCommand = new RelayCommand(() =>
        {
            foreach (var property in Properties.OfType<ITreeViewBaseProperty>())
            {
                property?.ResetValue();
            }
        }, null);
    }

    public ObservableCollection<ITreeViewHierarchyPropertyGroup> HierarchyPropertyGroups
    {
        get => _hierarchyPropertyGroups;
        // The setter ignores its value; only UpdatePropertyGroups replaces this collection.
        set { }
    }

    public ISheetOwnerVM Owner { get; set; }
    public string XamlFilePath { get; set; }
    public string BrowserName { get; }
    public bool IsSelectedByFilter { get; set; }

    public ObservableCollection<ITreeViewBaseProperty> Properties
    {
        get => _properties;
        // The setter ignores its value; only UpdatePropertyGroups replaces this collection.
        set { }
    }

    public ObservableCollection<ITreeViewSchemePropertyCategory> Categories { get; set; }
    public IEnumerable<ElementObjectVM> PropertyOwners { get; }
    public TreeViewBrowserSelectionStrategy TreeViewBrowserSelectionStrategy { get; }
    public ITreeViewPropertyHolder TreeViewPropertyHolder { get; }
    public IEnumerable<ITreeViewPropertyRibbonGroup> RibbonGroups { get; }
    public bool IsExportMode { get => true; set { } }
    public bool IsInPmtContext => true;
    public bool IsOnlySelectedForExport { get; set; }
    public TreeViewDataViewPresentation Presentation { get => TreeViewDataViewPresentation.Hierarchy; set { } }

    public ObjectVM FocusedElement { get; set; }

    /// <summary>
    /// These owner and focus callbacks do nothing, so the property list changes only when
    /// UpdatePropertyGroups is called.
    /// </summary>
    public void OnPropertyOwnerChildAttached(ITreeViewPropertyHolder propOwner, ObjectVM attachedChild) { }
    public void OnPropertyOwnerChildDetached(ITreeViewPropertyHolder propOwner, ObjectVM detachedChild) { }
    public void OnPropertyOwnerAttachedToParent(ITreeViewPropertyHolder propOwner) { }
    public void OnPropertyOwnerDetached(ITreeViewPropertyHolder propOwner, ObjectVM oldParent) { }
    public void OnPropertyOwnerDeleted(ITreeViewPropertyHolder propOwner) { }
    public void OnPropertyOwnerParametersUpdated() { }
    public void OnAssociatedObjectFocused(ObjectVM objectVm) { }

    public void UpdatePropertyGroups()
    {
        _properties = InitializeProperties();

        UnSubscribePropertyChanged(_properties.OfType<INotifyPropertyChanged>());
        // From here on, IsUserEdited changes on the new property objects reach
        // SubscribeItemPropertyChanged.
        SubscribePropertyChanged(_properties.OfType<INotifyPropertyChanged>());
        // The groups are built from _properties, so this step must follow the rebuild of the list.
        _hierarchyPropertyGroups = InitializeHierarchyPropertyGroups();
        // Only HierarchyPropertyGroups is announced; no notification is raised for Properties.
        RaisePropertyChanged(nameof(HierarchyPropertyGroups));
    }

    public void UpdatePropertiesOnBrowserSelection(ITreeViewPropertyHolder parentPropertyHolder,
        IEnumerable<ElementObjectVM> propOwners, TreeViewBrowserSelectionStrategy selectionStrategy) { }

    private void SubscribePropertyChanged(IEnumerable<INotifyPropertyChanged> subscribeItems)
    {
        if (subscribeItems == null)
        {
            return;
        }

        foreach (var pcItem in subscribeItems)
            pcItem.PropertyChanged += SubscribeItemPropertyChanged;
    }

    private void UnSubscribePropertyChanged(IEnumerable<INotifyPropertyChanged> unSubscribeItems)
    {
        if (unSubscribeItems == null)
        {
            return;
        }

        foreach (var pcItem in unSubscribeItems)
            pcItem.PropertyChanged -= SubscribeItemPropertyChanged;
    }

    private void SubscribeItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var tvProperty = sender as ITreeViewBaseProperty;

        // Only IsUserEdited changes from observable properties get past this point; every other
        // property name returns early.
        if (!(sender is ITreeViewPropertyObservable) || e.PropertyName != "IsUserEdited") return;

        // This is true while at least one property in the list is still edited, so resetting one
        // property while another stays edited still reports true.
        var pmtUserEditedOnce =
            _properties.OfType<ITreeViewPropertyObservable>().Any(p => p.IsUserEdited);

        // The owner id and property id passed here are null when the sender is not an
        // ITreeViewBaseProperty.
        _pmtModel?.OnUserChangedPmtData(
            pmtUserEditedOnce,
            tvProperty?.Owner?.Id,
            tvProperty?.Id
        );
    }

    private ObservableCollection<ITreeViewBaseProperty> InitializeProperties()
    {
        var properties = new List<ITreeViewBaseProperty>();

        // Only the first exportable sheet is read; with no sheet, an empty collection is returned
        // and the browser ordering is skipped.
        var pmtFirstSheet = _pmtModel.MetaDataView.ExportableSheets.FirstOrDefault();
        if (pmtFirstSheet == null)
        {
            return new ObservableCollection<ITreeViewBaseProperty>(properties);
        }

        TreeViewPropertyFactory treeviewPropFactory = new();
        // Elements whose LibraryId equals the sheet's NodeId are left out.
        foreach (var logElement in pmtFirstSheet.LogicalElements.Where(
                     el => el.LibraryId != pmtFirstSheet.NodeId))
        {
            foreach (var metadataProperty in logElement.ExportableProperties
                         .Where(p => p.IsActived))
            {
                var treeviewProperty = treeviewPropFactory.Create(metadataProperty, logElement);
                if (treeviewProperty != null)
                    properties.Add(treeviewProperty);
            }

            // This sort runs after each element and re-sorts the whole list gathered so far, so
            // the final list is ordered by DisplayName.
            properties = properties.OrderBy(c => c.DisplayName).ToList();
        }

        // The browser service is resolved on every rebuild so the element order in use is the
        // current one.
        _elementsOrderIds = ContainerLocator.Current.Resolve<IBrowserService>()?.OrderedPmtElementsIds;
        if (_elementsOrderIds != null)
        {
            // For each id in browser order, this takes the properties whose owner Guid, formatted
            // as 32 hex digits without hyphens, equals that id, sorts them by display name and
            // concatenates the runs. With ids [B, A], all of B's properties come before A's.
            // Properties whose owner id is not in the list are dropped.
            var orderedProperties = _elementsOrderIds
                .Select(f => properties
                    .Where(d => d?.Owner?.Id.ToString("N") == f)
                    .OrderBy(x => x.DisplayName))
                .Where(c => c.Any())
                .SelectMany(j => j).ToList();
            // If no property matches any id, the list keeps its DisplayName order.
            if (orderedProperties.Any())
            {
                properties = orderedProperties.ToList();
            }
        }

        return new ObservableCollection<ITreeViewBaseProperty>(properties);
    }

    private ObservableCollection<ITreeViewHierarchyPropertyGroup> InitializeHierarchyPropertyGroups()
    {
        var groups = new ObservableCollection<ITreeViewHierarchyPropertyGroup>();
        // Properties are grouped by owner name, so two elements with the same display name end up
        // in one group.
        foreach (var propertiesByName in _properties.GroupBy(r => r.Owner.Name))
        {
            // Owner builds a new object on every read, so this picks the first owner carrying the
            // group's name.
            var element = _properties.Select(f => f.Owner).Where(o => o.Name == propertiesByName.Key)
                .FirstOrDefault();
            if (element != null)
            {
                // PropertyName entries stay in Properties but are kept out of the group's
                // contents. The group holds a deferred query over the grouping.
                groups.Add(new TreeViewHierarchyPropertyGroup(element,
                    propertiesByName.Select(p => p).Where(h => !(h is PropertyName))));
            }
        }

        return groups;
    }

    private void OnPmtMetadataValidation(IEnumerable<ITreeViewHierarchyPropertyGroup> groups,
        ICollection<bool> pmtValidationResults)
    {
        // The groups are validated against the first sheet's name, with the compilation logger
        // passed along.
        var valid = groups.ValidatePmtMetadata(_compilationLogger, _pmtModel?.MetaDataView?.ExportableSheets?.FirstOrDefault()?.Name);
        // The result is appended to the list supplied by the event publisher; if that list is
        // null, the result is dropped.
        pmtValidationResults?.Add(valid);
    }

    /// <summary>
    /// A plain holder that pairs an owner with its properties; only Owner and Properties are set by
    /// the sheet.
    /// </summary>
    private class TreeViewHierarchyPropertyGroup : ITreeViewHierarchyPropertyGroup
    {
        public TreeViewHierarchyPropertyGroup(IIdentifiable owner,
            IEnumerable<ITreeViewBaseProperty> properties)
        {
            Owner = owner;
            Properties = properties;
        }

        public IIdentifiable Owner { get; set; }
        public bool IsTreeViewFocused { get; set; }
        public IEnumerable<ITreeViewBaseProperty> Properties { get; set; }
        public bool? IsSelectedForExport { get; set; }
        public bool IsExpanded { get; set; }
        public int HierarchyParentNodeId { get; set; }
        public int HierarchyNodeId { get; set; }
    }
}
