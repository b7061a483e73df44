/*
 * Builds the browser tree used for PMT export and keeps it current.
 * BrowserStructurePmtExportBuilder turns each logical device into a folder whose subfolders mirror
 * the device library's PMT export descriptor, filing elements into folders whose parameters match
 * their export parameter names. It subscribes to every ChildrenVM collection in the tree and
 * raises StructureChanged on any change. BrowserStructureProvider builds the tree lazily, caches a
 * collection view over it and drops that cache when the builder reports a change, so the next
 * request rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using SafePLC.Core.UndoFw;
using SafePLC.LibraryProvider.Model.Descriptors.PmtExport;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Browser
{
    abstract class BrowserStructureBuilder
    {
        /// <summary>
        /// Initialised with an empty handler so raising the event never hits a null delegate.
        /// </summary>
        public event Action StructureChanged = () => { };

        public abstract IList<IBrowserItemVM> Build();

        protected void RaiseStructureChanged()
        {
            StructureChanged();
        }
    }

    class BrowserStructurePmtExportBuilder : BrowserStructureBuilder
    {
        private readonly Document.LogicalTreeVM _treeViewModel;
        private readonly Core.Library.ILibrarySystem _librarySystem;

        private readonly SchemeTypeM[] _allowedSchemes = new[]
        {
            SchemeTypeM.GlobalNetwork,
            SchemeTypeM.Network,
            SchemeTypeM.FastChannel,
            SchemeTypeM.Terminal,
            SchemeTypeM.Wiring,
            SchemeTypeM.Functional,
            SchemeTypeM.Groups,
            SchemeTypeM.SDBusGroups,
        };

        /// <summary>
        /// Set while StructureChanged is being raised, so collection changes made by its listeners
        /// do not trigger a nested notification.
        /// </summary>
        private bool _isStructureChanging;

        public BrowserStructurePmtExportBuilder(
            Document.LogicalTreeVM treeViewModel,
            Core.Library.ILibrarySystem librarySystem)
        {
            _treeViewModel = treeViewModel;
            _librarySystem = librarySystem;

            // Subscription starts in the constructor, so changes made after construction are
            // reported even before Build is first called.
            Subscribe(_treeViewModel);
        }

        /// <summary>
        /// Returns one top-level folder per LogicalDeviceVM directly under the tree view model, in
        /// child order; both branches build the same kind of folder, with the device's name, icon,
        /// master flag and descriptor subfolders, and no items.
        /// </summary>
        public override IList<IBrowserItemVM> Build()
        {
            IList<IBrowserItemVM> folders = new List<IBrowserItemVM>();
            var deviceChildViewModels = _treeViewModel.ChildrenVM.OfType<Document.LogicalDeviceVM>().ToList();

            if (deviceChildViewModels.Count == 1)
            {
                Document.LogicalDeviceVM deviceViewModel = deviceChildViewModels[0];
                folders.Add(
                    CreateFolder(
                        deviceViewModel,
                        deviceViewModel.Name,
                        deviceViewModel.Icon,
                        GetDeviceChildFolder(deviceViewModel),
                        items: null,
                        isMasterFolder: deviceViewModel.IsMaster)
                );
            }
            else
            {
                foreach (Document.LogicalDeviceVM deviceViewModel in deviceChildViewModels)
                {
                    IList<SimpleBrowserFolderVM> childFolders = GetDeviceChildFolder(deviceViewModel);
                    SimpleBrowserFolderVM treeFolder = CreateFolder(
                        deviceViewModel,
                        deviceViewModel.Name,
                        deviceViewModel.Icon,
                        folders: childFolders,
                        items: null,
                        isMasterFolder: deviceViewModel.IsMaster
                    );
                    folders.Add(treeFolder);
                }
            }

            return folders;
        }

        private IList<SimpleBrowserFolderVM> GetDeviceChildFolder(
            Document.LogicalDeviceVM deviceViewModel)
        {
            // Devices whose definition is not a LibraryLogicalDevice, or that have no PMT export
            // descriptor, get an empty folder list rather than null.
            var libraryDevice = deviceViewModel.ModelAsLogicalDeviceM.GetDefinition() as LibraryLogicalDevice;
            if (libraryDevice == null)
                return Enumerable.Empty<SimpleBrowserFolderVM>().ToList();

            PmtExportDescriptor descriptor = libraryDevice.PmtExportDescriptor;
            if (descriptor == null)
                return Enumerable.Empty<SimpleBrowserFolderVM>().ToList();

            IDictionary<Document.Base.ElementObjectVM, IEnumerable<string>> pmtExportMapping =
                GetCurrentObjects(deviceViewModel);
            // The root node itself is not shown; its children become the device's top-level
            // subfolders.
            PmtExportNode root = descriptor.GetRoot();

            return GetChildFolders(deviceViewModel, pmtExportMapping, root);
        }

        private IList<SimpleBrowserFolderVM> GetChildFolders(
            Document.LogicalDeviceVM deviceViewModel,
            IDictionary<Document.Base.ElementObjectVM, IEnumerable<string>> pmtExportMapping,
            PmtExportNode node)
        {
            // Leaf nodes, with null or empty Children, end the recursion.
            if (node.Children == null || !node.Children.Any())
                return new List<SimpleBrowserFolderVM>();
                
            return node.Children.Select(x => GetFolderStructure(deviceViewModel, pmtExportMapping, x)).ToList();
        }

        private SimpleBrowserFolderVM GetFolderStructure(
            Document.LogicalDeviceVM deviceViewModel,
            IDictionary<Document.Base.ElementObjectVM, IEnumerable<string>> pmtExportMapping,
            PmtExportNode node)
        {
            IEnumerable<SimpleBrowserFolderVM> folders = GetChildFolders(deviceViewModel, pmtExportMapping, node)
                .Cast<SimpleBrowserFolderVM>();
            IEnumerable<string> nodeParameterValues = node.Parameters.Select(x => x.Value);

            // An element is filed here when any of its export parameter names equals any of this
            // node's parameter values; for example, an element with names A and B lands in a node
            // whose values include B. The same element can therefore appear under several folders.
            var objects = pmtExportMapping
                .Where(x => x.Value.Any(y => nodeParameterValues.Contains(y)))
                .Select(x => x.Key)
                .ToList();

            foreach (Document.Base.ElementObjectVM item in objects)
            {
                // Each filed element gets a ChildrenForBrowserFilter that returns false for every
                // argument.
                item.ChildrenForBrowserFilter = _ => false;
            }

            // Falls back to the default library folder icon when the node has no icon path or the
            // library returns no image for it.
            ImageSource icon = TryGetLibraryIcon(node.Icon, out ImageSource treeIcon) 
                ? treeIcon 
                : Core.Branding.Icon_LibraryFolder_32;

            return CreateFolder(deviceViewModel, node.DisplayName, icon, folders, objects);
        }

        private SimpleBrowserFolderVM CreateFolder(
            Document.LogicalDeviceVM deviceViewModel,
            string displayName,
            ImageSource icon,
            IEnumerable<SimpleBrowserFolderVM> folders,
            IEnumerable<Document.Base.ElementObjectVM> items,
            bool isMasterFolder = false)
        {
            // A null folders or items argument is passed on as a null collection, not an empty
            // one; device folders use null items.
            var foldersCollection = folders != null
                ? new UndoObservableCollection<SimpleBrowserFolderVM>(folders)
                : null;
            
            var itemsCollection = items != null
                ? new UndoObservableCollection<Document.ObjectVM>(items)
                : null;
            
            return new SimpleBrowserFolderVM(
                deviceViewModel,
                displayName,
                null,
                icon,
                32,
                foldersCollection,
                itemsCollection,
                null,
                _allowedSchemes)
            {
                IsVisibleInBrowser = true,
                IsMaster = isMasterFolder
            };
        }

        /// <summary>
        /// Maps every descendant ElementObjectVM of the device to the names of its properties that
        /// carry a PMT export parameter, leaving out elements being deleted and elements with no
        /// such property. Each value is a deferred query, so the property names are read again each
        /// time it is enumerated.
        /// </summary>
        private static IDictionary<Document.Base.ElementObjectVM, IEnumerable<string>> GetCurrentObjects(
            Document.LogicalDeviceVM deviceViewModel)
        {
            var itemsForFilter = new List<Document.ObjectVM>();
            deviceViewModel.GetAllDescendants(
                itemsForFilter,
                new Predicate<Document.ObjectVM>(x => x is Document.Base.ElementObjectVM));

            return itemsForFilter
                .OfType<Document.Base.ElementObjectVM>()
                .Select(x => new
                {
                    Element = x, PmtExportParameters =
                    x.ModelAsElementObjectM
                        .ElementData
                        .Properties
                        .Where(y => y.Value.LibraryProperty.PMTExportParameter != null)
                        .Select(y => y.Value.LibraryProperty.PMTExportParameter.Name)
                })
                .Where(x => !x.Element.IsDeletingMe)
                .Where(x => x.PmtExportParameters.Any())
                .ToDictionary(x => x.Element, x => x.PmtExportParameters);
        }
        
        private void Subscribe(Document.ObjectVM treeViewModel)
        {
            // Recursive: every ChildrenVM collection in the subtree gets the handler, so changes
            // at any depth are noticed.
            treeViewModel.ChildrenVM.CollectionChanged += ChildrenForBrowser_OnCollectionChanged;
            
            foreach (var childTreeViewModel in treeViewModel.ChildrenVM)
            {
                Subscribe(childTreeViewModel);
            }
        }
        
        private void Unsubscribe(Document.ObjectVM treeViewModel)
        {
            treeViewModel.ChildrenVM.CollectionChanged -= ChildrenForBrowser_OnCollectionChanged;
            
            foreach (var childTreeViewModel in treeViewModel.ChildrenVM)
            {
                Unsubscribe(childTreeViewModel);
            }
        }

        private void ChildrenForBrowser_OnCollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_isStructureChanging)
            {
                return;
            }

            // Resubscribing from the root picks up newly added nodes; unsubscribing first keeps
            // each collection still in the tree at one handler instead of piling up duplicates.
            Unsubscribe(_treeViewModel);
            Subscribe(_treeViewModel);

            _isStructureChanging = true;
            RaiseStructureChanged();
            _isStructureChanging = false;
        }

        /// <summary>
        /// Returns false with a null result for a null or empty path, or when the library has no
        /// image for it.
        /// </summary>
        private bool TryGetLibraryIcon(string path, out ImageSource result)
        {
            result = null;
            if (string.IsNullOrEmpty(path))
                return false;

            result = _librarySystem.GetImage(path);
            return result != null;
        }
    }

    internal class BrowserStructureProvider
    {
        private readonly BrowserStructureBuilder _browserStructure;
        
        private System.ComponentModel.ICollectionView _view;
        private IList<IBrowserItemVM> _items;
        private System.Windows.Data.CollectionViewSource _viewSource;

        public event Action StructureChanged = () => { };

        public BrowserStructureProvider(Document.LogicalTreeVM treeViewModel, Core.Library.ILibrarySystem librarySystem)
        {
            _browserStructure = new BrowserStructurePmtExportBuilder(treeViewModel, librarySystem);
            _browserStructure.StructureChanged += BrowserStructure_OnStructureChanged;
        }

        /// <summary>
        /// The tree is built and wrapped in a CollectionViewSource on the first call and reused
        /// afterwards. The build happens before the type check, so even a request that throws fills
        /// the cache. Only PmtExport returns a view; None and Default throw
        /// InvalidEnumArgumentException, and any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public System.ComponentModel.ICollectionView GetBrowserStructure(BrowserStructureTypes structureType)
        {
            if (_items == null)
            {
                _items = _browserStructure.Build();
                _viewSource = new System.Windows.Data.CollectionViewSource { Source = _items };
                _view = _viewSource.View;
            }

            switch (structureType)
            {
                case BrowserStructureTypes.None:
                    throw new System.ComponentModel.InvalidEnumArgumentException();
                case BrowserStructureTypes.Default:
                    throw new System.ComponentModel.InvalidEnumArgumentException();
                case BrowserStructureTypes.PmtExport:
                    return _view;
                default:
                    throw new ArgumentOutOfRangeException(nameof(structureType), structureType, null);
            }
        }

        /// <summary>
        /// Changes before the first build are ignored and not forwarded. After a build, the cache
        /// is dropped so the next GetBrowserStructure call rebuilds, and listeners are told to
        /// request it again.
        /// </summary>
        private void BrowserStructure_OnStructureChanged()
        {
            if (_viewSource == null)
                return;

            _items = null;
            _viewSource = null;
            _view = null;
            StructureChanged();
        }
    }
}
