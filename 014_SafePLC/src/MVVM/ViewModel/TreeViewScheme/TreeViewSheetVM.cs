/*
 * A base view-model for a sheet on a tree view scheme that shows the editable properties of a set
 * of element objects, the property owners, both grouped into categories and as one flat list. The
 * constructor copies the owners and listens for owner property-change messages. PrepareSheet links
 * the sheet to its owners and parent holder, and with the MasterDeviceAllChildrenProperties
 * strategy it instead follows changes in the logical tree. The attach, detach and change callbacks
 * recompute the owner list and call UpdateProperties, which filters the owners, reloads their
 * dynamic properties, builds the categories and then derives Properties from them. Derived classes
 * supply the owner and category filters and a hook that runs after each update, and closing
 * unhooks the sheet and detaches it from its scheme.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.Native;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Prism.Commands;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.TreeViewHelpers;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.View;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePlcApi = SafePLC.SafePlcApi;

namespace SafePLC.MVVM.ViewModel.TreeViewScheme
{
    internal abstract class TreeViewSheetVM : SheetVM, ITreeViewSheet, ITreeViewSheetPublic, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Resource key with two uses: it is the Id and DisplayName of every name category, and it
        /// is looked up to get that category's localized caption.
        /// </summary>
        private const string _nameIds = "IDS_Name";

        /// <summary>
        /// Decides how owners are collected from a holder and whether the attach and detach
        /// callbacks rebuild the owner list at all.
        /// </summary>
        protected TreeViewBrowserSelectionStrategy _treeViewBrowserSelectionStrategy;
        protected ITreeViewPropertyHolder _parentPropertyHolder;
        protected ITreeViewScheme _parentScheme;
        /// <summary>
        /// Current owners; code replaces the whole list rather than editing it, so readers always
        /// see one complete set.
        /// </summary>
        protected List<ElementObjectVM> _propOwners;

        /// <summary>
        /// Rebuilt from the logical tree that raised the event on every logical tree change before
        /// the PMT export structure is read.
        /// </summary>
        private BrowserStructureProvider _browserStructureProvider;
        private ObservableCollection<ITreeViewBaseProperty> _properties;
        private ObservableCollection<ITreeViewSchemePropertyCategory> _categories;

        #endregion

        #region Public Properties

        public ObservableCollection<ITreeViewBaseProperty> Properties
        {
            get { return _properties; }
            // Raises a change notification on every assignment, even when the same collection is
            // set again.
            set
            {
                _properties = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<ITreeViewSchemePropertyCategory> Categories
        {
            get { return _categories; }
            set
            {
                // Only a new collection reference raises a notification, so setting the same
                // instance again does not refresh bindings.
                if (_categories != value)
                {
                    _categories = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Library XAML file that lays out the sheet's properties; empty for the default layout.
        /// </summary>
        public string XamlFilePath { get; set; }

        public bool IsSelectedByFilter
        {
            get { return _isSelected; }
            set
            {
                // Setting the current value again does nothing, so the scheme selection is not
                // touched.
                if (_isSelected == value)
                {
                    return;
                }

                // Is it root?
                if (_parentScheme is SchemeVM schemeVm && schemeVm.SheetsVM.Any(f => f == this))
                {
                    _parentScheme.SelectedItem = this;
                }
                
                NotifyPropertyChanged();
            }
        }

        private IEnumerable<string> _selectedNodeObjectNames;

        public IEnumerable<string> SelectedNodeObjectNames
        {
            get { return _selectedNodeObjectNames; }
            set { _selectedNodeObjectNames = value; NotifyPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged; 
        /// <summary>
        /// A new array is created on each read, and ObjectVM is the only child type allowed.
        /// </summary>
        public override Type[] SupportedChildTypes => new Type[] {typeof(ObjectVM)};

        /// <summary>
        /// Exposes the list that is current at call time; because updates replace the list, a
        /// reference kept by a caller goes on showing the earlier owners.
        /// </summary>
        public IEnumerable<ElementObjectVM> PropertyOwners => _propOwners;
        public TreeViewBrowserSelectionStrategy TreeViewBrowserSelectionStrategy => _treeViewBrowserSelectionStrategy;
        public ITreeViewPropertyHolder TreeViewPropertyHolder => _parentPropertyHolder;

        #endregion

        public TreeViewSheetVM(ITreeViewScheme parentScheme, IEnumerable<ElementObjectVM> propOwners, TreeViewBrowserSelectionStrategy treeViewBrowserSelectionStrategy, ITreeViewPropertyHolder parentPropertyHolder)
        {
            // Built from the logical tree and library system that are current at construction.
            _browserStructureProvider = new BrowserStructureProvider(SafePlcApi.Current.MainVM.DocVM.LogicalTreeVM,
                SafePlcApi.Current.LibraryHandler.LibrarySystem);

            _parentPropertyHolder = parentPropertyHolder;
            _treeViewBrowserSelectionStrategy = treeViewBrowserSelectionStrategy;
            _parentScheme = parentScheme;

            // List to have possibility  remove devices when they were detached / Do not set selected devices, set all devices every time only property owners wll change their structure
            _propOwners = new List<ElementObjectVM>(propOwners);

            IsRenamingAllowed = true;
            
            // Any owner whose Id matches the message triggers a hard update, so
            // AfterUpdateProperties receives isHardUpdate = true; messages for other objects are
            // ignored.
            Messenger.Default.Register<ElementObjectVmPropertyChangedMessage>(this, mess =>
            {
                if (_propOwners.Any(d => d.Id.Equals(mess.Id)))
                {
                    UpdateProperties(true);
                }
            });
        }

        #region Abstract Methods

        protected abstract IEnumerable<ITreeViewSchemePropertyCategory> FilterCategories(IEnumerable<ITreeViewSchemePropertyCategory> categories);

        protected abstract IEnumerable<ElementObjectVM> FilterPropertyOwners(List<ElementObjectVM> propOwners);

        protected abstract void AfterUpdateProperties(IEnumerable<ElementObjectVM> filteredPropOwners, bool isHardUpdate);

        #endregion

        #region Public Methods

        public void PrepareSheet()
        {
            // With this strategy only the parent holder is linked; the owner list is not tied to
            // the owners but is recomputed from the logical tree.
            if (TreeViewBrowserSelectionStrategy == TreeViewBrowserSelectionStrategy.MasterDeviceAllChildrenProperties)
            {
                SetLinkedTreeViewSheets(_parentPropertyHolder);

                if (_parentPropertyHolder is LogicalDeviceVM)
                {
                    // Start listening to refresh logical properties when the logical tree changes
                    SafePlcApi.Current.MainVM.DocVM.LogicalTreeVM.PropertyChanged += LogicalTreeVM_PropertyChanged;
                }
                return;
            }

            // For every other strategy, the parent holder and each owner get this sheet in their
            // LinkedTreeViewSheets, so they can call back on attach, detach and parameter changes.
            SetLinkedTreeViewSheets(_propOwners, _parentPropertyHolder);
        }

        private void LogicalTreeVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _browserStructureProvider = new BrowserStructureProvider(sender as LogicalTreeVM, 
                SafePlcApi.Current.LibraryHandler.LibrarySystem); 

            // Looks for the PMT export folder whose ParentDeviceVM is this sheet's parent holder;
            // if no folder matches, the owners stay as they are.
            var pmtDevice = _browserStructureProvider
                .GetBrowserStructure(BrowserStructureTypes.PmtExport)
                .OfType<SimpleBrowserFolderVM>()
                .FirstOrDefault(f => f.ParentDeviceVM == _parentPropertyHolder);

            if(pmtDevice == null)
            {
                return;
            }

            // Holders with no ParentVM are dropped, so detached devices leave the sheet.
            var allPmtDevices = pmtDevice
                .GetAllPropertyHoldersForPmt()
                .Where(h => h.ParentVM != null);

            // SequenceEqual compares order and items with the default comparer, so the same owners
            // in the same order cause no reload, while a reordering does.
            if (allPmtDevices.SequenceEqual(_propOwners))
            {
                return;
            }

            _propOwners = allPmtDevices.ToList();

            // A soft update, so AfterUpdateProperties gets isHardUpdate = false.
            UpdateProperties();
        }

        public void OnPropertyOwnerChildAttached(ITreeViewPropertyHolder propOwner, ObjectVM attachedChild)
        {
            IEnumerable<ElementObjectVM> childDevices = null;

            // The tree is not refreshed for this strategy
            if (TreeViewBrowserSelectionStrategy == TreeViewBrowserSelectionStrategy.MasterDeviceAllChildrenProperties)
            {
                return;
            }          
            else
            {
                childDevices = propOwner.GetPropertyHolders(TreeViewBrowserSelectionStrategy);
            }
           
            // Only the count is compared: with owners A and B, a new holder list A and C has the
            // same count of 2 and leaves the sheet unchanged.
            if (childDevices == null || childDevices.Count() == _propOwners.Count)
            {
                return;
            }

            _propOwners = childDevices.ToList();
            UpdateProperties();
        }

        public void OnPropertyOwnerChildDetached(ITreeViewPropertyHolder propOwner, ObjectVM detachedChild)
        {
            // Properties must already have been built by UpdateProperties; a detached child that
            // owns no shown property is ignored.
            if (!Properties.Any(p => p.Owner == detachedChild))
            {
                return;
            }

            if (TreeViewBrowserSelectionStrategy == TreeViewBrowserSelectionStrategy.MasterDeviceAllChildrenProperties)
            {
                return;
            }

            var childDevices = propOwner.GetPropertyHolders(TreeViewBrowserSelectionStrategy);

            // Runs only when the holder's browser name equals the localized logical tree name;
            // every LogicalDeviceVM among its holders then drops this sheet.
            if (childDevices != null && propOwner.BrowserName == Core.LocalizationMgr.GetString("IDS_LogicalTree", true))
            {
                // note! logical tree elements are not put on the schemes until some device is placed on the scheme (like LS, PMT devices)
                var detachedDevices = childDevices.OfType<LogicalDeviceVM>();
                foreach (var detachedDevice in detachedDevices)
                {
                    detachedDevice.RemoveTreeViewSheet(this);
                }
            }

            // Same count rule as on attach: the owner list is replaced only when the number of
            // holders differs.
            if (childDevices == null || childDevices.Count() == _propOwners.Count)
            {
                return;
            }

            _propOwners = childDevices.ToList();
            UpdateProperties();
        }

        public void OnPropertyOwnerAttachedToParent(ITreeViewPropertyHolder propOwner)
        {

        }

        public void OnPropertyOwnerDetached(ITreeViewPropertyHolder propOwner, ObjectVM oldParent)
        {
            // Under this strategy the sheet belongs to the master device, so losing that device
            // unlinks the sheet and closes it.
            if (TreeViewBrowserSelectionStrategy == TreeViewBrowserSelectionStrategy.MasterDeviceAllChildrenProperties)
            {
                if (propOwner.LinkedTreeViewSheets.Contains(this))
                {
                    propOwner.LinkedTreeViewSheets.Remove(this);
                }

                OnCloseCommand();

                return;
            }

            var parentLogicalDevice = oldParent.GetParentLogicalDevice();

            // When the old parent is a sheet that has no property holders left for this strategy,
            // this sheet is removed from the logical device and from the scheme.
            if (oldParent is SheetVM sheetVm && !IsParentSheetHasChildren(sheetVm))
            {
                parentLogicalDevice?.RemoveTreeViewSheet(this);
                (_parentScheme as SchemeVM)?.DetachChild(this);
            }

            // It is also removed when the detached owner is the only holder left under it.
            if (IsNoMorePropertyOwnersOnSheet(propOwner.GetPropertyHolders(TreeViewBrowserSelectionStrategy), propOwner))
            {
                parentLogicalDevice?.RemoveTreeViewSheet(this);
                (_parentScheme as SchemeVM)?.DetachChild(this);
            }
        }

        public void OnPropertyOwnerDeleted(ITreeViewPropertyHolder propOwner)
        {
        }

        public void OnPropertyOwnerParametersUpdated()
        {
            UpdateProperties();
        }

        public virtual void OnAssociatedObjectFocused(ObjectVM objectVM)
        {
            // Only LogicalElementVM items of the document's selection are used; their names feed
            // SelectedNodeObjectNames.
            var groups = RootDocument.SelectionSet.OfType<LogicalElementVM>();

            SelectedNodeObjectNames = groups.Select(g => g.Name);

            // show only groups in sPLC property grid
            if (groups.Count() == 1)
            {
                // The grid first receives null and then the single group, so it switches target
                // even when the group is already shown; with zero or several groups nothing is
                // sent.
                Messenger.Default.Send(new ShowInPropertyGridMessage(null) { Identifier = "showComponentInPropertyGrid" });
                Messenger.Default.Send(new ShowInPropertyGridMessage(groups.FirstOrDefault()) { Identifier = "showComponentInPropertyGrid" });
            }
        }
       
        protected override void OnCloseCommand()
        {
            // Unhooks the logical tree handler added in PrepareSheet before the base close runs,
            // then CleanUpSheet unlinks and detaches the sheet.
            SafePlcApi.Current.MainVM.DocVM.LogicalTreeVM.PropertyChanged -= LogicalTreeVM_PropertyChanged;
            base.OnCloseCommand();
            CleanUpSheet();
        }
       
        #endregion

        #region Public Methods

        public virtual void UpdateProperties(bool isHardUpdate = false)
        {
            // A null owner list means there is nothing to build, so the current categories and
            // properties stay.
            if (_propOwners == null)
            {
                return;
            }

            // Order makes sense!
            var filteredPropOwners = FilterPropertyOwners(_propOwners);
            // Dynamic properties are reloaded before descriptors are read, so the categories
            // reflect the current signal and device enums.
            ReloadDynamicProperties(filteredPropOwners);

            var cats = GetCategories(filteredPropOwners, FilterProperties);
            Categories = new ObservableCollection<ITreeViewSchemePropertyCategory>(cats);

            // Properties is built from Categories after the derived category filter; categories
            // with no properties stay in Categories but add nothing to the flat list.
            Properties = new ObservableCollection<ITreeViewBaseProperty>(FilterCategories(Categories).Where(s => s.Properties.Any()).SelectMany(g => g.Properties));

            // Runs last, so derived classes see the final Categories and Properties.
            AfterUpdateProperties(filteredPropOwners, isHardUpdate);
        }

        /// <summary>
        /// Default filter passes every property through; GetCategories calls it once per owner.
        /// </summary>
        protected virtual IEnumerable<ITreeViewBaseProperty> FilterProperties(IEnumerable<ITreeViewBaseProperty> props)
        {
            return props;
        }

        protected void SetLinkedTreeViewSheets(IEnumerable<ElementObjectVM> propOwners, ITreeViewPropertyHolder parentPropertyHolder)
        {
            // The Contains checks make the linking repeatable without duplicates; a parent holder
            // that is not an ObjectVM is skipped.
            if (parentPropertyHolder is ObjectVM vm && !vm.LinkedTreeViewSheets.Contains(this))
            {
                vm.LinkedTreeViewSheets.Add(this);
            }

            foreach (var propOwner in propOwners)
            {
                if (!propOwner.LinkedTreeViewSheets.Contains(this))
                {
                    propOwner.LinkedTreeViewSheets.Add(this);
                }
            }
        }

        protected void SetLinkedTreeViewSheets(ITreeViewPropertyHolder parentPropertyHolder)
        {
            if (parentPropertyHolder is ObjectVM vm && !vm.LinkedTreeViewSheets.Contains(this))
            {
                vm.LinkedTreeViewSheets.Add(this);
            }
        }

        protected void UnSetLinkedTreeViewSheets(ITreeViewPropertyHolder parentPropertyHolder)
        {
            if (parentPropertyHolder is ObjectVM vm && vm.LinkedTreeViewSheets.Contains(this))
            {
                vm.LinkedTreeViewSheets.Remove(this);
            }
        }

        protected void UnSetLinkedTreeViewSheets(IEnumerable<ElementObjectVM> propOwners, ITreeViewPropertyHolder parentPropertyHolder)
        {
            // Mirror of SetLinkedTreeViewSheets: removes this sheet only where it is present, so
            // repeated calls are harmless.
            if (parentPropertyHolder is ObjectVM vm && vm.LinkedTreeViewSheets.Contains(this))
            {
                vm.LinkedTreeViewSheets.Remove(this);
            }

            foreach (var propOwner in propOwners)
            {
                if (propOwner.LinkedTreeViewSheets.Contains(this))
                {
                    propOwner.LinkedTreeViewSheets.Remove(this);
                }
            }
        }

        protected virtual void CleanUpSheet(bool isDetach = true)
        {
            // The unlinking targets the parent logical device of the holder, which can differ from
            // the parent holder itself.
            var parentLogicalDevice = _parentPropertyHolder.GetParentLogicalDevice();

            UnSetLinkedTreeViewSheets(_propOwners, parentLogicalDevice);

            parentLogicalDevice?.RemoveTreeViewSheet(this);

            // With isDetach false the sheet is unlinked but stays a child of its scheme.
            if (isDetach)
            {
                (_parentScheme as SchemeVM)?.DetachChild(this);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Method We have to call befor Update of properties because we need all to keep all properties actual
        /// </summary>
        private void ReloadDynamicProperties(IEnumerable<ElementObjectVM> filteredPropOwners)
        {
            // Owners that are not LogicalItemVM are skipped; for the others the three reloads run
            // in this order for each owner.
            filteredPropOwners.ForEach(o => {
                var item = o as LogicalItemVM;
                if (item == null)
                    return;
                item.ReloadSignalEnumsProperties();
                item.ReloadEMUSignalEnumsProperties();
                item.ReloadAxisAnsDeviceForEncoderCombProperty();
            });
        }

        /// <summary>
        /// This one does not compare properties so they it may appear similar to IsParentSheetHasChildren
        /// </summary>
        private bool IsNoMorePropertyOwnersOnSheet(IEnumerable<ElementObjectVM> propOwners, ITreeViewPropertyHolder propOwner)
        {
            // True only when the list holds the given owner and nothing else: [X] with X gives
            // true, [X, Y] gives false, and an empty list gives false.
            return propOwners.Contains<ITreeViewPropertyHolder>(propOwner) && !propOwners.Where(e => e != propOwner).Any();
        }

        /// <summary>
        /// Builds the categories of the given property owners: for every owner with properties a name category
        /// followed by one category per property grid category of the owner.
        /// </summary>
        private IEnumerable<ITreeViewSchemePropertyCategory> GetCategories(
            IEnumerable<ElementObjectVM> sourceObjectVMs, 
            Func<IEnumerable<ITreeViewBaseProperty>, IEnumerable<ITreeViewBaseProperty>> sourceObjectPropFilter) 
        {
            var categories = new List<ITreeViewSchemePropertyCategory>();
            // Select is lazy, so each owner's descriptors are read and its properties stamped only
            // while the loop below walks the owners.
            var lists = sourceObjectVMs.Select(vm =>
            {
                var dynamicDescriptors = vm.GetDynamicPropertyDescriptors();
                foreach (var dynamicDescriptor in dynamicDescriptors)
                {
                    // A property is read-only exactly when its descriptor carries the property
                    // grid's PropertyIsDisabledAttribute.
                    dynamicDescriptor.TreeViewBaseProperty.IsReadOnly = dynamicDescriptor.Attributes.Cast<Attribute>()
                       .Any(a => a is Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Attributes.PropertyIsDisabledAttribute);
                }

                var sourceObjectProps = dynamicDescriptors.Select(d => d.TreeViewBaseProperty);
               
                // The filter is applied to the owner's properties; the categories below still come
                // from all descriptors, so a category can end up with no property.
                sourceObjectProps = sourceObjectPropFilter?.Invoke(sourceObjectProps);

                foreach (var p in sourceObjectProps)
                {
                    p.Owner = vm;
                }
                
                // GroupBy keys give each distinct property grid category of the owner once, in the
                // order of first appearance.
                return new { Vm = vm, PropertyGridCategories = dynamicDescriptors.GroupBy(s => s.PropertyGridCategory).Select(f => f.Key), Properties = sourceObjectProps };
            });

            foreach (var lst in lists)
            {
                // An owner whose filtered properties are empty gets neither a name category nor
                // any other category.
                if(!lst.Properties.Any())
                {
                    continue;
                }

                AddNameCategory(lst.Vm , categories);

                foreach (var category in lst.PropertyGridCategories)
                {
                    // A property belongs to a category when its Id appears in that category's
                    // PropertiesIds.
                    var props = lst.Properties.Where(d =>
                    {
                        return category.PropertiesIds.Any(s => s.PropertyId == d.Id);
                    });
                    var propertyDescriptors = new List<PropertyDescriptor>();

                    // No constant category property that is why we have to add manually
                    if (props.Any(f => f.PropertyDescriptor == null))
                    {
                        // A property without a PropertyDescriptor makes the owner add the
                        // category's descriptors into a fresh local list, which is not used after
                        // this call.
                        lst.Vm.AddPropertyGridCategory(category, ref propertyDescriptors, false);
                    }

                    // Add category
                    foreach (var treeViewBaseProperty in props )
                    {
                        treeViewBaseProperty.PropertyGridCategory = category;
                    }

                    // Added even when props is empty; UpdateProperties later leaves such
                    // categories out of the flat Properties list.
                    categories.Add(new TreeViewSchemePropertyCategory(lst.Vm, category.Id, category.DisplayName, props.ToList()));
                }
            }

            return categories;
        }

        private void AddNameCategory(ElementObjectVM elementObjectVM, List<ITreeViewSchemePropertyCategory> treeCategories)
        {
            var categoryName = Core.LocalizationMgr.GetString(_nameIds, true);

            // The property grid category keeps the raw key as Id and DisplayName, while the scheme
            // category below shows the localized caption.
            var category = new PropertyGridCategory { Id = _nameIds, DisplayName = _nameIds };
            var nameProperty = new PropertyName(elementObjectVM, category)
            {
                PropertyGridCategory = category,
                Owner = elementObjectVM
            };

            var lst = new List<ITreeViewBaseProperty> { nameProperty };
            var treeViewSchemePropertyCategory = new TreeViewSchemePropertyCategory(elementObjectVM, _nameIds, categoryName,
               lst);

            // The name category is appended, so it comes directly before this owner's own categories.
            // With owners A and B, the result is [Name A, A's categories..., Name B, B's categories...].
            treeCategories.Add(treeViewSchemePropertyCategory);
        }

        private bool IsParentSheetHasChildren(SheetVM sheetVM)
        {
            // Any holder that the sheet still yields under this strategy counts as a child.
            return sheetVM.GetPropertyHolders(TreeViewBrowserSelectionStrategy).Any();
        }

        public override void RaisePropertyChanged(string propertyName)
        {
            // This class raises its own PropertyChanged event apart from the base class, and only
            // these three names are passed on to it before the base handling runs.
            if (propertyName == nameof(BrowserNameToEdit))
            {
                NotifyPropertyChanged(propertyName);
            }
            if (propertyName == nameof(IsEditingName))
            {
                NotifyPropertyChanged(propertyName);
            }
            if (propertyName == nameof(BrowserName))
            {
                NotifyPropertyChanged(propertyName);
            }

            base.RaisePropertyChanged(propertyName);
        }

        protected virtual void NotifyPropertyChanged([CallerMemberName] String propertyName = null)
        {
            // When called from a setter, CallerMemberName supplies that property's name, for
            // example "Categories".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
