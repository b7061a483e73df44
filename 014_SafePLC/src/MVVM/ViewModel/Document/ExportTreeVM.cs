/*
 * Shows the export tree in the project browser, grouping its ExportElementVM children into folders
 * built from each element's BrowserFolderPath. RefreshBrowserFolders rebuilds BrowserChildren from
 * ChildrenVM and then recomputes IsAnyUserActiveForAnyProperty by walking the browser items
 * through IBrowserExportItemVM. ChildrenForBrowser reads BrowserChildren, not ChildrenVM, so the
 * browser shows the result of the last rebuild.
 */
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document.Export;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace SafePLC.MVVM.ViewModel.Document
{
    class ExportTreeVM : ObjectVM, IBrowserExportItemVM
    {
        public ExportTreeVM(ExportTreeM exportTreeM, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
            : base(exportTreeM, modelToViewModelMap)
        {
        }

        /// <summary>
        /// Top browser level: elements with no folder path, plus root folders. Nested folders are
        /// held in their parent folder's FoldersChildren.
        /// </summary>
        readonly UndoObservableCollection<IBrowserItemVM> _browserChildren = new UndoObservableCollection<IBrowserItemVM>();
        public UndoObservableCollection<IBrowserItemVM> BrowserChildren
        {
            get { return _browserChildren; }
        }

        public IEnumerable<SimpleBrowserFolderVM> BrowserFoldersReadOnly
        {
            get { return _browserChildren.OfType<SimpleBrowserFolderVM>(); }
        }

        public override ICollectionView ChildrenForBrowser
        {
            // A new view is built on every read, so each caller enumerates the current
            // BrowserChildren.
            get { return new CollectionViewSource { Source = BrowserChildren }.View; }
        }

        public override ImageSource Icon
        {
            get { return Branding.Icon_ExportLibrary_16; }
        }

        public override string DefaultNameIDS
        {
            get { return "Export tree"; }
        }

        public override bool CanBeDeletedByUser
        {
            get { return false; }
        }

        public override bool IsDocSelSetFriendly
        {
            get { return true; }
        }

        public override System.Type[] SupportedChildTypes
        {
            get { return new System.Type[] { typeof(ExportElementVM) }; }
        }

        public int CheckmarkIconSize
        {
            get { return 16; }
        }

        bool _isAnyUserActiveForAnyProperty;
        public bool IsAnyUserActiveForAnyProperty
        {
            get { return _isAnyUserActiveForAnyProperty; }
            set
            {
                if (_isAnyUserActiveForAnyProperty == value)
                    return;
                // The old value goes to the undo framework before the field changes. The equality
                // check above keeps repeated refreshes from adding undo entries or notifications.
                Undo.OnChangingField(this, nameof(_isAnyUserActiveForAnyProperty), _isAnyUserActiveForAnyProperty, value);
                _isAnyUserActiveForAnyProperty = value;
                RaisePropertyChanged(() => IsAnyUserActiveForAnyProperty);
            }
        }

        /// <summary>
        /// The loop does not stop at the first true, so every child refreshes its own flag. The
        /// tree stores and returns whether any child reported activity; with no matching children
        /// it is false.
        /// </summary>
        public bool RefreshIsAnyUserActiveForAnyPropertyOnSelfAndChildren()
        {
            var refresh = false;
            foreach (var childVM in ChildrenForBrowser.OfType<IBrowserExportItemVM>())
            {
                if (childVM.RefreshIsAnyUserActiveForAnyPropertyOnSelfAndChildren())
                    refresh = true;
            }
            return IsAnyUserActiveForAnyProperty = refresh;
        }

        public void RefreshIsAnyUserActiveForAnyPropertyOnWholeTree()
        {
            RefreshIsAnyUserActiveForAnyPropertyOnSelfAndChildren();
        }

        public void RefreshBrowserFolders()
        {
            // Folders created in this pass, identified by their full path in ChildrenFilter. The
            // list starts empty, so the folder tree is rebuilt from scratch on each call.
            var folders = new List<ExportBrowserFolderVM>();
            _browserChildren.Clear();
            foreach (var vm in ChildrenVM)
            {
                if (vm is ExportElementVM)
                {
                    var childExportElement = (ExportElementVM)vm;
                    if (string.IsNullOrEmpty(childExportElement.BrowserFolderPath))
                        _browserChildren.Add(childExportElement);
                    else
                    {
                        // If a folder for this exact path already exists, the element adds nothing
                        // here. Elements that have a path are never added to BrowserChildren
                        // themselves; each folder is given the full ChildrenVM together with its
                        // path.
                        if (!folders.Any(f => f.ChildrenFilter == childExportElement.BrowserFolderPath))
                        {
                            // Builds every prefix path. For "A/B/C" the loop yields "A", "A/B" and
                            // "A/B/C", and currentPathPrefix ends with a slash after each step.
                            var folderNames = childExportElement.BrowserFolderPath.Split('/');
                            var folderPaths = new List<string>();
                            string currentPathPrefix = "";
                            for (int i = 0; i < folderNames.Length; i++)
                            {
                                if (string.IsNullOrEmpty(currentPathPrefix))
                                {
                                    currentPathPrefix = folderNames[i] + "/";
                                    folderPaths.Add(folderNames[i]);
                                }
                                else
                                {
                                    folderPaths.Add(currentPathPrefix + folderNames[i]);
                                    currentPathPrefix = currentPathPrefix + folderNames[i] + "/";
                                }
                            }

                            ExportBrowserFolderVM lastFolderVM = null;
                            // Goes from root to leaf, reusing existing folders and creating
                            // missing ones. A new folder goes to the top level if it is first in
                            // the chain, otherwise under the previous folder. For "A/B" after
                            // "A/C", folder A is reused and B is added to A's FoldersChildren.
                            for (int i = 0; i < folderPaths.Count; i++)
                            {
                                if (!folders.Any(f => f.ChildrenFilter == folderPaths[i]))
                                {
                                    var subFolders = new UndoObservableCollection<ExportBrowserFolderVM>();
                                    var folderVM = new ExportBrowserFolderVM(ParentVM as LogicalDeviceVM, folderNames[i], folderNames[i],
                                        null, null, subFolders, ChildrenVM, folderPaths[i]);
                                    folders.Add(folderVM);
                                    if (lastFolderVM == null)
                                        _browserChildren.Add(folderVM);
                                    else
                                        lastFolderVM.FoldersChildren.Add(folderVM);
                                    lastFolderVM = folderVM;
                                }
                                else
                                {
                                    lastFolderVM = folders.First(f => f.ChildrenFilter == folderPaths[i]);
                                }
                            }
                        }
                    }
                }
            }
            // This must run after the rebuild, because the activity walk goes over the new
            // BrowserChildren.
            RefreshIsAnyUserActiveForAnyPropertyOnWholeTree();
        }
    }
}
