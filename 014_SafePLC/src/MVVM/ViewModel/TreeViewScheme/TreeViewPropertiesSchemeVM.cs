/*
 * Manages the tabs of a property tree scheme. It builds one properties sheet per pair of parent
 * holder and selection strategy, replacing any sheet that already has that pair, and registers
 * each sheet with the logical devices of its holders. It also sends browser selections to the
 * active sheet. The three bindable properties keep no state of their own: they read from and write
 * to the active sheet when it is an ITreeViewPropertiesSheet, so they must be announced again
 * whenever that sheet changes. Attaching or detaching a tree sheet raises the sheets-changed
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core;
using SafePLC.Core.Utilities.TreeViewHelpers;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.TreeViewScheme
{
    internal class TreeViewPropertiesSchemeVM : TreeViewSchemeVM, ITreeViewPropertyScheme
    {
        /// <summary>
        /// When there is no active properties sheet, the getter returns false and the setter drops
        /// the value. The notification is raised before the sheet is written.
        /// </summary>
        public bool IsOnlySelectedForExport
        {
            get { return (ActiveSheet as ITreeViewPropertiesSheet)?.IsOnlySelectedForExport ?? false; }
            set
            {
                NotifyPropertyChanged();
                var sheet = (ActiveSheet as ITreeViewPropertiesSheet);
                if (sheet != null)
                {
                    sheet.IsOnlySelectedForExport = value;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as IsOnlySelectedForExport, backed by the sheet's IsExportMode.
        /// </summary>
        public bool IsActiveSheetInPmtExportMode
        {
            get { return (ActiveSheet as ITreeViewPropertiesSheet)?.IsExportMode ?? false; }
            set
            {
                NotifyPropertyChanged();
                var sheet = (ActiveSheet as ITreeViewPropertiesSheet);
                if (sheet != null)
                {
                    sheet.IsExportMode = value;
                }
            }
        }

        /// <summary>
        /// Falls back to TreeViewDataViewPresentation.Default when there is no active properties
        /// sheet.
        /// </summary>
        public TreeViewDataViewPresentation ActiveSheetPresentation
        {
            get { return (ActiveSheet as ITreeViewPropertiesSheet)?.Presentation ?? TreeViewDataViewPresentation.Default; }
            set
            {
                NotifyPropertyChanged();
                var sheet = (ActiveSheet as ITreeViewPropertiesSheet);
                if (sheet != null)
                {
                    sheet.Presentation = value;
                }
            }
        }

        /// <summary>
        /// All three properties come from ActiveSheet, so each is announced by name after the base
        /// handling, letting bindings read the new sheet's values.
        /// </summary>
        public override void OnActiveSheetChanged(SheetVM changedSheet)
        {
            base.OnActiveSheetChanged(changedSheet);
            NotifyPropertyChanged("ActiveSheetPresentation");
            NotifyPropertyChanged("IsActiveSheetInPmtExportMode");
            NotifyPropertyChanged("IsOnlySelectedForExport");
        }

        public TreeViewPropertiesSchemeVM(SchemeM scheme, ITreeViewSchemeParameters schemeParameters,
            Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
            : base(scheme, schemeParameters, modelToViewModelMap)
        {
            // The subscription is registered on the default messenger under this instance. Each
            // BrowserItemSelectedMessage passes only its PropertyHolder on.
            Messenger.Default.Register<BrowserItemSelectedMessage>(this, m => { OnBrowserItemSelected(m.PropertyHolder); });
        }

        public override SheetVM AddObjectsToSheet(ITreeViewPropertyHolder parentPropertyHolder,
            IEnumerable<ElementObjectVM> propertiesHolders, TreeViewBrowserSelectionStrategy treeViewBrowserSelectionStrategy, bool isInExportMode = false)
        {
            // SingleOrDefault throws if two sheets share the holder and strategy. The
            // replace-then-add steps below keep at most one sheet per pair.
            var existingSheet = SheetsVM.OfType<ITreeViewSheet>().SingleOrDefault(f =>
                (f.TreeViewPropertyHolder == parentPropertyHolder) && (f.TreeViewBrowserSelectionStrategy == treeViewBrowserSelectionStrategy));
            if (existingSheet != null)
            {
                // The old sheet is detached and unlinked from devices. Those devices are computed
                // from the holders passed in this call, not from the ones the old sheet was built
                // with.
                DetachChild((SheetVM)existingSheet);
                RemoveSheetFromDevice((SheetVM)existingSheet, parentPropertyHolder, propertiesHolders);
            }


            // The sheet is created under a fresh owner that carries its computed name.
            var newSheet = AddSheet(CreateDummySheetOwner(GetSheetName(parentPropertyHolder, propertiesHolders, treeViewBrowserSelectionStrategy)), treeViewBrowserSelectionStrategy,
                propertiesHolders, parentPropertyHolder);
            // The owner is then replaced: the logical element when the holder is a VisualItemVM,
            // otherwise the holder itself if it is an ISheetOwnerVM, otherwise null.
            newSheet.Owner = (parentPropertyHolder as VisualItemVM)?.LogicalElementVM as ISheetOwnerVM ?? parentPropertyHolder as ISheetOwnerVM;
            SelectedItem = newSheet;
            AddSheetForDevice(newSheet, parentPropertyHolder, propertiesHolders);
            newSheet.IsActive = true;
            var treeNewSheet = newSheet as ITreeViewPropertiesSheet;
            if (treeNewSheet != null)
            {
                treeNewSheet.IsExportMode = isInExportMode;
            }
            // Going through the property rather than the sheet also raises the change notification
            // for bindings.
            IsActiveSheetInPmtExportMode = isInExportMode;
            return newSheet;
        }

        /// <summary>
        /// Adds a property tree sheet for the given holders to this scheme.
        /// </summary>
        private SheetVM AddSheet(ISheetOwnerVM owner, TreeViewBrowserSelectionStrategy treeViewBrowserSelectionStrategy,
            IEnumerable<ElementObjectVM> propertiesHolders, ITreeViewPropertyHolder parentPropertyHolder)
        {
            // AttachChild runs OnChildAttached, which raises the sheets-changed event if the sheet
            // implements ITreeViewSheet.
            var sheet = new TreeViewPropertiesSheetVM(this, propertiesHolders, treeViewBrowserSelectionStrategy, parentPropertyHolder) { Owner = owner };
            AttachChild(sheet, false);
            return sheet;
        }

        private void AddSheetForDevice(SheetVM sheet, ITreeViewPropertyHolder parentPropertyHolder, IEnumerable<ElementObjectVM> propertiesHolders)
        {           
            // GroupBy on the device itself gives each distinct device once, and a null device is
            // skipped by the null-conditional call. For example, devices A, A, B, A lead to one
            // AddTreeViewSheet call on A and one on B.
            foreach (var group in GetDevices(parentPropertyHolder, propertiesHolders).GroupBy(d => d))
            {
                group?.Key?.AddTreeViewSheet(sheet);
            }
        }

        private void RemoveSheetFromDevice(SheetVM sheet, ITreeViewPropertyHolder parentPropertyHolder, IEnumerable<ElementObjectVM> propertiesHolders)
        {
            foreach (var group in GetDevices(parentPropertyHolder,  propertiesHolders).GroupBy(d => d))
            {
                group?.Key?.RemoveTreeViewSheet(sheet);
            }
        }

        /// <summary>
        /// Only tree sheets raise the sheets-changed event; other children just get the base
        /// handling.
        /// </summary>
        protected override void OnChildAttached(ObjectVM attachedChild)
        {
            base.OnChildAttached(attachedChild);
            if (attachedChild is ITreeViewSheet)
            {
                OnSheetsChangedEvent();
            }
        }

        protected override void OnChildDetached(ObjectVM detachedChild)
        {
            base.OnChildDetached(detachedChild);
            if (detachedChild is ITreeViewSheet)
            {
                OnSheetsChangedEvent();
            }

        }

        /// <summary>
        /// The parent's device goes in first without a null check, while null devices of the
        /// holders are filtered out. Duplicates are kept and removed later by the callers'
        /// grouping.
        /// </summary>
        private List<LogicalDeviceVM> GetDevices(ITreeViewPropertyHolder parentPropertyHolder,
            IEnumerable<ElementObjectVM> propertiesHolders)
        {
            var devices = new List<LogicalDeviceVM>()
            {
                parentPropertyHolder.GetParentLogicalDevice(),
            };

            devices.AddRange(
                propertiesHolders.Select(f => f.GetParentLogicalDevice()).Where(d => d != null));

            return devices;
        }

        /// <summary>
        /// With ThisObjects, one object gives that object's name. Several objects that share one
        /// ParentVM give the parent's name, and anything else gives "&lt;Multiple selection&gt;".
        /// An empty list has Count 0 and an empty grouping, so it also ends at "&lt;Multiple
        /// selection&gt;". Every other strategy uses the parent's BrowserName.
        /// </summary>
        private string GetSheetName(ITreeViewPropertyHolder parentPropertyHolder, IEnumerable<ObjectVM> sourceVMs, TreeViewBrowserSelectionStrategy treeViewBrowserSelectionStrategy)
        {
            string sheetName;
            switch (treeViewBrowserSelectionStrategy)
            {
                case TreeViewBrowserSelectionStrategy.ThisObjects:
                    if (sourceVMs.Count() == 1)
                    {
                        sheetName = sourceVMs?.ElementAt(0)?.Name;                        
                    }
                    else
                    {
                        // Grouping on ParentVM itself counts the distinct parents of the
                        // selection.
                        var grouping = sourceVMs.Select(f => f.ParentVM).GroupBy(s => s);
                        if (grouping.Count() == 1)
                        {
                            sheetName = grouping?.ElementAt(0)?.Key?.Name;
                        }
                        else
                        {
                            sheetName = $"<Multiple selection>";
                        }
                        
                    }
                    break;
                case TreeViewBrowserSelectionStrategy.ThisObjectsChildren:
                default:
                    sheetName = parentPropertyHolder.BrowserName;
                    break;
            }
            return sheetName;
        }

        /// <summary>
        /// Each call wraps a new LogicalDeviceM in a TreeViewSchemeLogicalDeviceVM that shows
        /// browserName, so sheets never share an owner object.
        /// </summary>
        ISheetOwnerVM CreateDummySheetOwner(string browserName)
        {
            return new TreeViewSchemeLogicalDeviceVM(new LogicalDeviceM(1, null, string.Empty), null, true, browserName);
        }

        private void OnBrowserItemSelected(ITreeViewPropertyHolder propertyHolder)
        {
            // Selections are ignored unless a root document exists and is in PMT structure mode.
            if (RootDocument == null || !RootDocument.IsInPmtStructureMode)
                return;

            var activeSheet = ActiveSheet as ITreeViewPropertiesSheet;
            //Open browser folder holder properties
            var folderVm = propertyHolder as SimpleBrowserFolderVM;
            if (folderVm != null)
            {
                OpenBrowserFolderAsPropertyHolder(activeSheet, propertyHolder, folderVm);
            }
            //Focus browser element
            var objectVm = propertyHolder as ObjectVM;
            if (objectVm != null)
            {
                FocusBrowserElement(activeSheet, objectVm);
            }
        }

        private void OpenBrowserFolderAsPropertyHolder(ITreeViewPropertiesSheet activeSheet, ITreeViewPropertyHolder propertyHolder, SimpleBrowserFolderVM folderVm)
        {
            // A master folder shows all property holders of the master under its parent device,
            // using the children strategy. Any other folder shows its browser children that are
            // ElementObjectVM, using the objects strategy.
            var properties = folderVm.IsMaster
                ? folderVm.GetAllPropertyHoldersForMaster()
                : folderVm.ChildrenForBrowser.Cast<ITreeViewPropertyHolder>().OfType<ElementObjectVM>();
            ITreeViewPropertyHolder holder = folderVm.IsMaster ? folderVm.ParentDeviceVM : folderVm;
            var treeViewBrowserSelectionStrategy = folderVm.IsMaster
                ? TreeViewBrowserSelectionStrategy.ThisObjectsChildren
                : TreeViewBrowserSelectionStrategy.ThisObjects;
            // Nothing happens when there is no active properties sheet.
            activeSheet?.UpdatePropertiesOnBrowserSelection(holder, properties, treeViewBrowserSelectionStrategy);
        }

        private void FocusBrowserElement(ITreeViewPropertiesSheet activeSheet, ObjectVM objectVm)
        {
            // propertyVm is null when the object is not among the sheet's owners, so focus is
            // cleared. SingleOrDefault throws if the object appears more than once.
            var propertyVm = activeSheet?.PropertyOwners?.SingleOrDefault(d => d == objectVm);
            if (activeSheet != null)
            {
                activeSheet.FocusedElement = propertyVm;
            }
        }
    }
}
