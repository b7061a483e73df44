using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document.Properties;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.Model.TreeViewScheme.FilterGroups;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePmt.Model.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SafePmt.Model;
using SafePLC.Core;
using SafePLC.Core.Utilities.TreeViewHelpers;

namespace SafePLC.MVVM.ViewModel.TreeViewScheme
{
    /// <summary>
    /// VM for TreeView property sheet
    /// </summary>
    internal class TreeViewPropertiesSheetVM : TreeViewSheetVM, ITreeViewPropertiesSheet
    {
        #region Commands
        /// <summary>
        /// Gets a command for open property metadata window
        /// </summary>
        public RelayCommand<ITreeViewBaseProperty> OpenPropertyMetadataCommand { get; private set; }

        /// <summary>
        /// Gets a command for setting all IsSelectedForExport properties in node to true
        /// </summary>
        public RelayCommand<Guid> SelectAllNodeExportedPropertyCommand { get; private set; }

        /// <summary>
        /// Gets a command for setting all IsSelectedForExport properties in node to false
        /// </summary>
        public RelayCommand<Guid> UnSelectAllNodeExportedPropertyCommand { get; private set; }

        /// <summary>
        /// Gets a command for setting alias as default
        /// </summary>
        public RelayCommand<IPmtExportableProperty> ResetNameValueToDefaultCommand { get; private set; }

        /// <summary>
        /// Gets a command for setting min value as default
        /// </summary>
        public RelayCommand<INumericPropertyResettable> ResetMinValueToDefaultCommand { get; private set; }

        /// <summary>
        /// Gets a command for setting max value as default
        /// </summary>
        public RelayCommand<INumericPropertyResettable> ResetMaxValueToDefaultCommand { get; private set; }

        /// <summary>
        /// Gets a command for setting property value to default (notify interested browser elements)
        /// </summary>
        public RelayCommand<ITreeViewBaseProperty> ResetValueToDefaultCommand { get; private set; }

        #endregion
        /// <summary>
        /// Whether current solution is build for testing purposes
        /// </summary>
        public bool IsDebugMode { get { return false; } }

        /// <summary>
        /// True if sheet can be closed
        /// </summary>
        public override bool CanClose => true;

        private IEnumerable<ITreeViewPropertyRibbonGroup> _filters;

        /// <summary>
        /// Gets or sets a collection of ribbon groups (filters and other elements)
        /// </summary>
        public IEnumerable<ITreeViewPropertyRibbonGroup> RibbonGroups
        {
            get { return _filters; }
            set
            {
                _filters = value;
                NotifyPropertyChanged(nameof(RibbonGroups));
            }
        }

        private ObservableCollection<ITreeViewPropertyGroup> _propertyGroups;

        /// <summary>
        /// Gets property groups
        /// </summary>
        public ObservableCollection<ITreeViewPropertyGroup> PropertyGroups
        {
            get { return _propertyGroups; }
            set
            {
                _propertyGroups = value;
                NotifyPropertyChanged(nameof(PropertyGroups));
            }
        }

        private ObservableCollection<ITreeViewHierarchyPropertyGroup> _hierarchyPropertyGroups;

        /// <summary>
        /// Gets hierarchy property groups
        /// </summary>
        public ObservableCollection<ITreeViewHierarchyPropertyGroup> HierarchyPropertyGroups
        {
            get { return _hierarchyPropertyGroups; }
            set
            {
                _hierarchyPropertyGroups = value;
                NotifyPropertyChanged(nameof(HierarchyPropertyGroups));
            }
        }

        private bool _isExportMode;

        /// <summary>
        /// Gets or sets whether PMT Export Mode is enabled (show only exportable properties for export)
        /// </summary>
        public bool IsExportMode
        {
            get { return _isExportMode; }
            set
            {
                if (_isExportMode == value) return;
                _isExportMode = value;
                NotifyPropertyChanged(nameof(IsExportMode));

                // The export-selection filter is only active while export mode is on, so leaving
                // export mode also stops that filter from hiding properties.
                foreach (var filter in RibbonGroups.OfType<TreeViewPropertyFilterGroupByExportPropertySelection>())
                {
                    filter.IsUsed = value;
                }

                // This calls the base refresh directly, skipping this class's override, so the
                // ribbon groups are not created or replaced here.
                base.UpdateProperties();//Only properties refresh
                if (!value)
                {
                    //Discard selection for previous exported items when Exit export mode
                    Messenger.Default.Send(new TreeViewExportModePropertySelectionChangedMessage(null, string.Empty));
                }
            }
        }

        private bool _isOnlySelectedForExport;

        /// <summary>
        /// Gets or sets whether PMT Export Mode Only Selected For Export mode enabled (show only exportable properties for export which are selected for export)
        /// </summary>
        public bool IsOnlySelectedForExport
        {
            get { return _isOnlySelectedForExport; }
            set
            {
                if (_isOnlySelectedForExport == value) return;
                _isOnlySelectedForExport = value;
                NotifyPropertyChanged(nameof(IsOnlySelectedForExport));

                // This calls the base refresh directly, like the export mode setter, so the
                // existing ribbon groups and their selections are kept.
                base.UpdateProperties();//Only properties refresh
                if (!value)
                {
                    //Discard selection for previous exported items when Exit export mode
                    Messenger.Default.Send(new TreeViewExportModePropertySelectionChangedMessage(null, string.Empty));
                }
            }
        }

        private bool _canExportToPmt;


        /// <summary>
        /// Gets or sets whether property sheet can be exported (e.g. property owners are LE)
        /// </summary>
        public bool CanExportToPmt
        {
            get { return _canExportToPmt; }
            set
            {
                _canExportToPmt = value;
                NotifyPropertyChanged(nameof(CanExportToPmt));
            }
        }

        private TreeViewDataViewPresentation _presentation;

        /// <summary>
        /// Gets or sets presentation type in TreeView (Default and Heirarchy)
        /// </summary>
        public TreeViewDataViewPresentation Presentation
        {
            get { return _presentation; }
            set
            {
                _presentation = value;
                NotifyPropertyChanged(nameof(Presentation));

                // Only switching to Hierarchy triggers a hard update that rebuilds the groups.
                // Switching to any other value keeps the HierarchyPropertyGroups that were last
                // built.
                if (value == TreeViewDataViewPresentation.Hierarchy)
                {
                    UpdateProperties(true);
                }
            }
        }

        private bool _isInterfaceMode;

        /// <summary>
        /// Gets or sets whether interface mode enabled
        /// </summary>
        public bool IsInterfaceMode
        {
            get { return _isInterfaceMode; }
            set
            {
                _isInterfaceMode = value;
                NotifyPropertyChanged(nameof(IsInterfaceMode));
            }
        }

        private ObjectVM _focusedElement;

        /// <summary>
        /// Gets or sets focused element in TreeView
        /// </summary>
        public ObjectVM FocusedElement
        {
            get { return _focusedElement; }
            set
            {
                if (ReferenceEquals(_focusedElement, value)) return;
                _focusedElement = value;
                NotifyPropertyChanged(nameof(FocusedElement));

                // Every group is cleared first so that at most one group stays marked as focused
                // after the change.
                foreach (var ownerGroup in HierarchyPropertyGroups)
                {
                    ownerGroup.IsTreeViewFocused = false;
                }

                // Each owner appears in only one group because the groups are built by grouping
                // properties by owner. SingleOrDefault throws if two groups share an owner.
                var focusedGroup = HierarchyPropertyGroups.SingleOrDefault(d => ReferenceEquals(d.Owner, value));
                if (focusedGroup != null)
                    focusedGroup.IsTreeViewFocused = true;
            }
        }

        /// <summary>
        /// Creates an instance of <see cref="TreeViewPropertiesSheetVM"/>
        /// </summary>
        /// <param name="parentScheme"></param>
        /// <param name="propOwners"></param>
        /// <param name="treeViewBrowserSelectionStrategy"></param>
        /// <param name="parentPropertyHolder"></param>
        public TreeViewPropertiesSheetVM(ITreeViewScheme parentScheme, IEnumerable<ElementObjectVM> propOwners, TreeViewBrowserSelectionStrategy treeViewBrowserSelectionStrategy, ITreeViewPropertyHolder parentPropertyHolder) :
            base(parentScheme, propOwners, treeViewBrowserSelectionStrategy, parentPropertyHolder)
        {
            // The order of these steps matters. The first refresh fills the properties, and the
            // commands must exist before the view binds to them. The export mode setter walks
            // RibbonGroups and refreshes again. Setting Presentation last triggers a hard update
            // that builds the hierarchy groups.
            base.UpdateProperties();
            InitializeCommands();
            IsExportMode = parentScheme.IsExportMode;
            IsInterfaceMode = parentScheme.IsInterfaceMode;
            Presentation = TreeViewDataViewPresentation.Hierarchy;

            // The registration uses this instance as the recipient, so the handler lives until it
            // is unregistered from the default messenger.
            Messenger.Default.Register<InterfaceModeChangedMessage>(this, message =>
            {
                IsInterfaceMode = message.IsInterfaceMode;
            });
        }

        /// <summary>
        /// Gets sheet data which can be exported and merged with PMT
        /// </summary>
        /// <returns></returns>
        public PmtExportableSheet GetPmtData()
        {
            // Only properties that are both exportable and selected for export are included. An
            // owner with no such property gets no logical element.
            var exportableProps = Properties.Where(f => f.IsExportable && f.IsSelectedForExport);
            var grouped = exportableProps.GroupBy(t => t.Owner);

            List<PmtExportableLogicalElement> les = new List<PmtExportableLogicalElement>();
            foreach (var gr in grouped)
            {
                // Every property owner in the result must be an ElementObjectVM. Any other owner
                // type aborts the whole export.
                var owner = gr.Key as ElementObjectVM ?? throw new Exception("Unable to find owner as " + nameof(ElementObjectVM) + " for property group");
                // The model id is written without dashes, so a Guid such as
                // 0f8fad5b-d9cb-469f-a165-70867728950e becomes 0f8fad5bd9cb469fa16570867728950e.
                les.Add(new PmtExportableLogicalElement(owner.LibraryId ?? string.Empty, 
                    owner?.Model?.Id.ToString().Replace("-", ""),
                    owner.Name, 
                    gr.Select(f => f.ExportDto).ToList()));
            }

            //Process sheet owner
            var treeViewOwner = _parentPropertyHolder as ObjectVM;
            // The sheet reference comes from the logical form of the parent holder. If there is
            // none, the address is empty and the browser name is used instead.
            var propExportGroup = treeViewOwner?.ToLogical() as ElementObjectVM;
            var sheetReferenceAddress = propExportGroup?.LibraryId ?? string.Empty;
            var sheetReferenceName = propExportGroup == null ? BrowserName : propExportGroup.BrowserNameToEdit;
            //If parent owner is LE, add it to LE group
            if (propExportGroup != null && !string.IsNullOrEmpty(propExportGroup.LibraryId))
            {
                // For a parent logical element with a library id, all of its properties are added
                // without the exportable or selected checks, and its id is passed as null.
                exportableProps = propExportGroup.ModelAsElementObjectM.ElementData.Properties.Values.OfType<ITreeViewBaseProperty>();
                les.Add(new PmtExportableLogicalElement(propExportGroup.LibraryId, null, propExportGroup.Name, exportableProps.Select(f => f.ExportDto).ToList()));
            }
            return new PmtExportableSheet(sheetReferenceAddress, sheetReferenceName, les);
        }

        /// <summary>
        /// Updates sheet by changed selection in Browser
        /// </summary>
        /// <param name="parentPropertyHolder"></param>
        /// <param name="propOwners"></param>
        /// <param name="selectionStrategy"></param>
        public void UpdatePropertiesOnBrowserSelection(ITreeViewPropertyHolder parentPropertyHolder, IEnumerable<ElementObjectVM> propOwners, TreeViewBrowserSelectionStrategy selectionStrategy)
        {
            // The order is required. The old sheet is cleaned before the fields are replaced, and
            // PrepareSheet must see the new owners before the refresh runs.
            CleanUpSheet(false);
            _parentPropertyHolder = parentPropertyHolder;
            _treeViewBrowserSelectionStrategy = selectionStrategy;
            // The owners are copied so that later changes to the caller's sequence do not affect
            // the sheet.
            _propOwners = new List<ElementObjectVM>(propOwners);
            PrepareSheet();
            UpdateProperties();
        }

        /// <summary>
        /// After need update properties method
        /// </summary>
        /// <param name="filteredPropOwners"></param>
        /// <param name="isHardUpdate"></param>
        protected override void AfterUpdateProperties(IEnumerable<ElementObjectVM> filteredPropOwners, bool isHardUpdate)
        {
            // The owners are materialized once because they are used for both the flat and the
            // hierarchy groups.
            var owners = filteredPropOwners.ToList();
            PropertyGroups = new ObservableCollection<ITreeViewPropertyGroup>(Properties.ToTreeViewPropertyGroups(owners));
            // A hard update replaces the ribbon groups, which drops current filter selections.
            // Otherwise the existing groups are updated in place and keep what the user picked.
            if (RibbonGroups == null || isHardUpdate)
            {
                RibbonGroups = CreateRibbonGroups();
            }
            else UpdateRibbonGroups(RibbonGroups);

            // Hierarchy groups are rebuilt only in hierarchy presentation.
            if (Presentation == TreeViewDataViewPresentation.Hierarchy)
            {
                HierarchyPropertyGroups = CreateHierarchyPropertyGroups(Properties, owners);
            }

            // After the ribbon groups are recreated, the properties are filtered again against the
            // new groups.
            if (isHardUpdate) base.UpdateProperties();
        }

        /// <summary>
        /// Method for filtering by ribbon groups
        /// </summary>
        /// <param name="props"></param>
        /// <returns></returns>
        protected override IEnumerable<ITreeViewBaseProperty> FilterProperties(IEnumerable<ITreeViewBaseProperty> props)
        {
            // In export mode only exportable, writable and enabled properties are offered.
            var propsExt = IsExportMode ? props.Where(f => f.IsExportable && !f.IsReadOnly && f.Enable()) : props;

            // Without ribbon groups, or with nothing left to filter, the properties pass through
            // unfiltered.
            if (RibbonGroups == null || !propsExt.Any())
                return propsExt;

            // The match is on the runtime type, so only groups that implement the filter interface
            // for properties take part. Each filter receives the output of the one before, in
            // ribbon order.
            var filterableList = RibbonGroups.Where(g => g.GetType().IsClassDerivedFromGenericInterface<ITreeViewFiltrableGroup<ITreeViewBaseProperty>>()).Cast<ITreeViewFiltrableGroup<ITreeViewBaseProperty>>();


            // A copy is filtered so that the chain never enumerates the caller's sequence lazily.
            IEnumerable<ITreeViewBaseProperty> filteredProps = new List<ITreeViewBaseProperty>(propsExt);
            foreach (var filterableItem in filterableList)
            {
                filteredProps = filterableItem.Filter(filteredProps);
            }

            return filteredProps;
        }

        /// <summary>
        /// Method for filteting Property Owners
        /// </summary>
        /// <param name="propOwners"></param>
        /// <returns></returns>
        protected override IEnumerable<ElementObjectVM> FilterPropertyOwners(List<ElementObjectVM> propOwners)
        {
            // Before the ribbon groups exist, every owner is kept.
            if (RibbonGroups == null)
                return propOwners;

            // Owner filters are applied in ribbon order, and each one narrows the result of the
            // previous one.
            var filterableList = RibbonGroups.Where(g => g.GetType().IsClassDerivedFromGenericInterface<ITreeViewFiltrableGroup<ElementObjectVM>>()).Cast<ITreeViewFiltrableGroup<ElementObjectVM>>();
            IEnumerable<ElementObjectVM> filteredOwnerItems = new List<ElementObjectVM>(propOwners);
            foreach (var filterableItem in filterableList)
            {
                filteredOwnerItems = filterableItem.Filter(filteredOwnerItems);
            }
            return filteredOwnerItems;
        }

        /// <summary>
        /// Method for filtering Categories
        /// </summary>
        /// <param name="categories"></param>
        /// <returns></returns>
        protected override IEnumerable<ITreeViewSchemePropertyCategory> FilterCategories(IEnumerable<ITreeViewSchemePropertyCategory> categories)
        {
            // Before the ribbon groups exist, every category is kept.
            if (RibbonGroups == null)
                return categories;

            var filterableList = RibbonGroups.Where(g => g.GetType().IsClassDerivedFromGenericInterface<ITreeViewFiltrableGroup<ITreeViewSchemePropertyCategory>>()).Cast<ITreeViewFiltrableGroup<ITreeViewSchemePropertyCategory>>();
            List<ITreeViewSchemePropertyCategory> filteredCategoryItems = new List<ITreeViewSchemePropertyCategory>(categories);
            foreach (var filterableItem in filterableList)
            {
                // The list is materialized after every filter, so each step works on a fixed list.
                filteredCategoryItems = filterableItem.Filter(filteredCategoryItems).ToList();
            }
            return filteredCategoryItems;
        }

        /// <summary>
        /// Updates properties preventing owners filtration (because of it should be done in a context)
        /// </summary>
        public override void UpdateProperties(bool isHardUpdate = false)
        {
            // The ribbon groups must exist before the base refresh, because the filter methods
            // pass everything through while RibbonGroups is null.
            RibbonGroups = RibbonGroups ?? CreateRibbonGroups();
            base.UpdateProperties(isHardUpdate);
        }

        /// <summary>
        /// Close command
        /// </summary>
        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();
        }

        /// <summary>
        /// On changed of some filter
        /// </summary>
        /// <param name="changedFilter"></param>
        public void OnFilterSelectionChanged(ITreeViewPropertyFilter changedFilter)
        {
            // Any filter change refreshes the sheet without a hard update, so the ribbon groups
            // are kept.
            UpdateProperties();
        }

        /// <summary>
        /// Initalizes commands
        /// </summary>
        private void InitializeCommands()
        {
            OpenPropertyMetadataCommand = new RelayCommand<ITreeViewBaseProperty>(OnOpenPropertyMetadataCommand);


            // Both commands share one handler, and the flag decides between selecting and
            // clearing.
            SelectAllNodeExportedPropertyCommand = new RelayCommand<Guid>(id => OnSelectAllNodeExportedProperty(id, true));
            UnSelectAllNodeExportedPropertyCommand = new RelayCommand<Guid>(id => OnSelectAllNodeExportedProperty(id, false));


            ResetNameValueToDefaultCommand = new RelayCommand<IPmtExportableProperty>(p =>
            {
                // Setting UserName to null is the reset to the default alias.
                p.UserName = null;
            });

            ResetMinValueToDefaultCommand = new RelayCommand<INumericPropertyResettable>(p =>
            {
                p.ResetMinValue();
            });

            ResetMaxValueToDefaultCommand = new RelayCommand<INumericPropertyResettable>(p =>
            {
                p.ResetMaxValue();
            });

            ResetValueToDefaultCommand = new RelayCommand<ITreeViewBaseProperty>(p =>
            {
                p.ResetValue();
            });
        }

        /// <summary>
        /// Updates ribbon groups and their filtering logic
        /// </summary>
        /// <param name="ribbonGroups"></param>
        private void UpdateRibbonGroups(IEnumerable<ITreeViewPropertyRibbonGroup> ribbonGroups)
        {
            foreach (var filterGroup in ribbonGroups.OfType<ITreeViewPropertyFilterGroup>())
            {
                filterGroup.Update(new List<ElementObjectVM>(_propOwners), Categories);
            }
        }

        /// <summary>
        /// Sets export selection for all exportable properties of a node
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isSelected"></param>

        private void OnSelectAllNodeExportedProperty(Guid id, bool isSelected)
        {
            // Only exportable properties whose owner id matches are changed. Other properties of
            // the node keep their selection.
            foreach (var p in Properties.Where(p => p.IsExportable && p.Owner.Id == id))
            {
                p.IsSelectedForExport = isSelected;
            }
        }

        /// <summary>
        /// Creates ribbon groups
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<ITreeViewPropertyRibbonGroup> CreateRibbonGroups()
        {
            //Group order is important (for filterings)
            var groups = new List<ITreeViewPropertyRibbonGroup>
            {
                new TreeViewPropertyFilterGroupByLogicalType(OnFilterSelectionChanged),
                new TreeViewPropertyFilterGroupByCategory(OnFilterSelectionChanged),
                new TreeViewPropertyFilterGroupByExportPropertySelection(OnFilterSelectionChanged),
            };

            // The groups are filled from the current owners and categories before the filter
            // below, so empty groups can be detected.
            UpdateRibbonGroups(groups);

            // Groups without any filters, and entries that are not filter groups, are dropped from
            // the ribbon.
            return new ObservableCollection<ITreeViewPropertyRibbonGroup>(groups.Where(t => {
                var group = t as ITreeViewPropertyFilterGroup;

                return group != null && group.Filters.Any();
            }));
        }

        /// <summary>
        /// Method for Opens Property Metadata
        /// </summary>
        /// <param name="property"></param>
        private void OnOpenPropertyMetadataCommand(ITreeViewBaseProperty property)
        {
            // Outside export mode this command does nothing.
            if (IsExportMode)
                Messenger.Default.Send<TreeViewExportModePropertySelectionChangedMessage>(new TreeViewExportModePropertySelectionChangedMessage(property, string.Empty));
        }

        /// <summary>
        /// Creates hierarchy property groups
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="filteredPropOwners"></param>
        /// <returns></returns>
        private ObservableCollection<ITreeViewHierarchyPropertyGroup> CreateHierarchyPropertyGroups(ObservableCollection<ITreeViewBaseProperty> properties, IEnumerable<ElementObjectVM> filteredPropOwners)
        {
            // The list starts with capacity 1 and grows as needed.
            List<ITreeViewHierarchyPropertyGroup> treeViews = new List<ITreeViewHierarchyPropertyGroup>(1);

            var byOwnerGrouper = properties.GroupBy(r => r.Owner);
            foreach (var ownerGroup in byOwnerGrouper)
            {
                // PropertyName entries are left out of hierarchy groups. An owner whose only
                // property is a PropertyName gets no group.
                var props = ownerGroup.Select(p => p).Where(h => !(h is PropertyName));
                var propsEx = props as ITreeViewBaseProperty[] ?? props.ToArray();
                if (propsEx.Any())
                    treeViews.Add(new TreeViewHierarchyPropertyGroup(ownerGroup?.Key, propsEx));
            }

            // The groups follow the order of the filtered owners rather than the order of the
            // properties.
            return new ObservableCollection<ITreeViewHierarchyPropertyGroup>(treeViews.OrderByOwners(filteredPropOwners.ToList()));
        }
    }
}
