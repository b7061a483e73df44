/*
 * Presents library objects as a tree of view-model nodes for WPF binding, dialogs and
 * drag-and-drop. Each node wraps one library object, keeps a fixed parent and an observable list
 * of children. Any change to a folder's children recomputes the folder's visibility and
 * requirement flags, and changes to a node's own flags push up through its folder ancestors. The
 * static CreateFromStructure builds the tree from a folder structure and a dictionary of parsed
 * library objects. GetXmlData walks the tree back out, and the drag preview builds throwaway
 * models with undo recording turned off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Library.LibraryObjects;
using SafePLC.MVVM.ViewModel.ContextMenu;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Library
{
    /// <summary>
    /// Tree node over one LibraryObject. Folder nodes derive their IsVisible and MeetRequirements
    /// from their children, and LibraryComboFolderVM subclasses it for combo folders.
    /// </summary>
    internal class LibraryObjectVM : ViewModelUndo, IDraggable, ISimpleDialogTreeItem
    {
        #region fields

        /// <summary>
        /// Owned by this node and never replaced. Every add or remove raises CollectionChanged,
        /// which reaches OnChildrenCollectionChanged. CreateFromStructure fills it directly by
        /// passing it as the output list.
        /// </summary>
        private readonly ObservableCollection<LibraryObjectVM> _children;
        /// <summary>
        /// Set once in the constructor and null for a root. Visibility and requirement changes
        /// travel up through it, and DeleteMe removes the node through it.
        /// </summary>
        private readonly LibraryObjectVM _parent;
        private readonly LibraryObject _libraryObject;

        /// <summary>
        /// Starts true, so a node meets requirements until told otherwise.
        /// </summary>
        private bool _meetRequirements = true;
        private bool _isExpanded;
        private bool _isSelected;
        /// <summary>
        /// Set only by CreateFromStructure, on the folder that receives user stored groups or
        /// profiles. A non-null value stops IsVisible changes on that folder from being recorded
        /// for undo.
        /// </summary>
        private System.Type _userStoredFolderType;
        private bool _isVisible;
        /// <summary>
        /// Cached icon, loaded lazily by the Icon getter and cleared by ReloadIcon.
        /// </summary>
        private ImageSource _icon;
        /// <summary>
        /// Stays false until ReloadIcon is first called. After that, each lazy icon load also
        /// raises a change notification.
        /// </summary>
        private bool callRaisePropertyChanged;
        

        #endregion
        #region c-tor

        public LibraryObjectVM(LibraryObject libraryObject, LibraryObjectVM parent)
        {
            _libraryObject = libraryObject;
            _parent = parent;
            _children = new ObservableCollection<LibraryObjectVM>();
            // Hooked for the node's whole life so that folder state follows its children.
            _children.CollectionChanged += OnChildrenCollectionChanged;
        }
        #endregion
        #region properties

        public IEnumerable<LibraryObjectVM> Children
        { get { return _children; } }

        /// <summary>
        /// Virtual so that a subclass can show a different set to the view. The base returns the
        /// same collection as Children.
        /// </summary>
        public virtual IEnumerable<LibraryObjectVM> ChildrenForView
        { get { return _children; } }

        #endregion
        #region ISimpleDialogTreeItem properties

        IEnumerable<ISimpleDialogTreeItem> ISimpleDialogTreeItem.Children
        { get { return Children; } }

        /// <summary>
        /// Handle both library or user library localiztaion
        /// </summary>
        public virtual string Name
        {
            // Localizes the display name only when a WPF application object exists. If
            // localization fails with a missing resource key, the exception is swallowed and the
            // raw DisplayName is returned.
            get
            {
                try
                {
                    if (System.Windows.Application.Current != null)
                        return (LocalizationMgr.GetString(_libraryObject.DisplayName));
                }
                catch (ResourceReferenceKeyNotFoundException)
                {
                    // No need to handle any exception 
                }

                return _libraryObject.DisplayName;
            }
        }

        public string NameInDevReplaceDialog
        {
            get
            {
                // Only under a combo folder is the combo item name appended with a space. For
                // example, Name "Valve" with item name "Type2" gives "Valve Type2".
                if (Parent is LibraryComboFolderVM)
                {
                    var devtype = ItemNameInCombo;
                    if (!string.IsNullOrEmpty(devtype))
                        return Name + " " + devtype;
                }
                return Name;
            }
        }
        public virtual ImageSource Icon
        {
            get
            {
                // A null cache triggers a reload. The notification raised after a reload makes
                // bindings read again, and by then the cache is filled, so the getter does not
                // loop.
                if (_icon == null)
                {
                    _icon = _libraryObject.GetIcon();
                    if (callRaisePropertyChanged)
                        RaisePropertyChanged("Icon");
                }

                return _icon;
            }
        }
        #endregion

        /// <summary>
        ///     Gets the id of the library object that is represented by this library visual item.
        /// </summary>
        public virtual string Id
        {
            get { return _libraryObject.Id; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The equality guard stops repeated notifications and repeated calls to the
                // library's selection handler when the same value is set again.
                if (_isSelected == value)
                    return;
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
                // Runs on every real change, both selecting and deselecting, so the document's
                // library view model sees both.
                MainVM.Singleton.DocVM.Library.OnLibraryObjectSelectionChanged(this);

            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // There is no equality check here, so every assignment raises a change
                // notification, even with the same value.
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // The equality guard also ends the upward propagation once an ancestor's value
                // does not change.
                if (value == _isVisible)
                    return;
                // A change is recorded for undo only when this node is not a user stored folder
                // and does not wrap a stored library object.
                if (UserStoredFolderType == null)   
                // when the element is in Stored folder (has UserStoredFolderType), the user-defined filter does not set the visible
                {// Also, when the element is a stored library object, the change is not recorded for undo
                    if (LibObject is LibraryStoredObject == false)
                        Undo.OnChangingField(this, "_isVisible", _isVisible, value, false);
                }

                _isVisible = value;
                RaisePropertyChanged("IsVisible");

                // The parent folder then becomes visible if any child is visible. For example,
                // with children false, false, true, hiding the last one makes the folder false,
                // and that change continues up to its own folder parent.
                if (_parent != null)
                {
                    if (_parent.IsFolder || _parent.IsComboFolder)
                        _parent.UpdateVisibility();
                }
                
            }
        }

        public bool MeetRequirements
        {
            get { return _meetRequirements; }
            set
            {
                if (value == _meetRequirements)
                    return;
                // Unlike IsVisible, every real change of this flag is recorded for undo.
                Undo.OnChangingField(this, "_meetRequirements", _meetRequirements, value, false);
                _meetRequirements = value;
                RaisePropertyChanged("MeetRequirements");
                // The parent folder meets requirements when any of its children does, and this
                // recurses upward like IsVisible.
                if (_parent != null)
                {
                    if (_parent.IsFolder || _parent.IsComboFolder)
                        _parent.UpdateMeetRequirements();
                }
            }
        }

        public LibraryObjectVM Parent
        {
            get { return _parent; }
        }
        public string Description
        {
            get
            {
                // A blank or whitespace description yields null, so Tooltip is null as well.
                if (string.IsNullOrWhiteSpace(_libraryObject.Description))
                    return null;
                return LocalizationMgr.GetString(_libraryObject.Description);
            }
        }
        public string Tooltip
        {
            get
            {
                return Description;
            }
        }


        bool ISimpleDialogTreeItem.CanBeChosen
        {
            // Folders are shown in simple dialogs but cannot be picked.
            get { return !IsFolder; }
        }

        public LibraryObject LibObject { get { return _libraryObject; } }

        public virtual FrameworkElement DescriptionContent
        {
            get
            {
                // Builds new content on each read and binds it to this node when content exists.
                var content = _libraryObject.GetDescriptionContent();
                if (content != null)
                    content.DataContext = this;
                return content;
            }
        }

        public string ItemNameInCombo
        {
            get
            {
                // There must exists an item name that is visible in combo
                var parentFolder = Parent as LibraryComboFolderVM;
                // Reads, by reflection, the property named by the parent combo folder's
                // ItemNameProperty from the library object's runtime type. Name is returned
                // instead when there is no combo parent, when the property name is empty or not
                // found, or when the value is not a non-empty string.
                if (parentFolder != null)
                {
                    string prop = parentFolder.ItemNameProperty;
                    if (!string.IsNullOrEmpty(prop))
                    {
                        var propInfo = LibObject.GetType().GetProperty(prop);
                        if (propInfo != null)
                        {
                            var val = propInfo.GetValue(LibObject, null) as string;
                            if (!string.IsNullOrEmpty(val))
                                return val;
                        }                 
                    }
                }
                return Name;
            }
        }

        public Type UserStoredFolderType
        {
            get { return _userStoredFolderType; }
        }

        public bool IsFolder
        {
            // Decided by the wrapped model's type, whereas IsComboFolder below is decided by this
            // view model's type.
            get { return LibObject is LibraryFolder; }
        }

        public bool IsComboFolder
        {
            get { return this is LibraryComboFolderVM; }
        }

        #region IDraggable
        /// <summary>
        /// Gets the key for resource of the template used to represent data during drag.
        /// </summary>
        public string KeyToDragDataTemplate
        {
            // A fixed resource key, the same for every node.
            get { return "DragTemplateVisuaItemVM"; }
        }

        public object PreviewObjectForDragTemplate
        {
            // Fetches the parsed library object by Id again on every read and builds new preview
            // models. It returns null when there is no active scheme or no droppable visual.
            get
            {
                string inSchmes = null;
                var libObj = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(Id, out inSchmes);
                var libEle = libObj as LibraryElement;

                // The active scheme decides which visual child suits the drop.
                var activeScheme = new ViewModelLocator().MainVM.DocVM.ActiveSchemeVM;
                if (libObj != null && activeScheme != null)
                {
                    // there may be more children, but for now, let's support only one per type (logical or visual)
                    LibraryObject dropObj = null;
                    // The element itself wins if it can be dropped in the active scheme type.
                    // Otherwise the first child element that can be dropped there is used.
                    if (libEle != null)
                    {
                        if (libEle.IsInDropSchemes(activeScheme.SchemeType) && libEle.DropAllowed)
                            dropObj = libEle;
                        if (dropObj == null)
                            dropObj = libEle.Children.OfType<LibraryElement>().FirstOrDefault(libEle1 => libEle1.DropAllowed && libEle1.IsInDropSchemes(activeScheme.SchemeType));
                    }
                    else if (libObj is LibraryStoredObject)
                    {
                        // Stored objects take their own path and return here. The result is the
                        // preview's visual for the scheme type, otherwise its first visual item,
                        // or null when there is no preview element.
                        var dropTemplateObjVM = (VisualItemVM)null;
                        // The undo state is saved and later restored rather than set to true, so
                        // an already disabled state stays disabled. Disabling it keeps preview
                        // construction out of the undo history.
                        var undoEnabled = UndoRoot.Current.IsUndoEnabled;
                        UndoRoot.Current.IsUndoEnabled = false;
                        var previewElement = ((LibraryStoredObject)libObj).PreviewElementM;
                        if (previewElement != null)
                        {
                            previewElement.SetReferencesToLibraryObjects();
                            // Passing true and a new, empty mapping dictionary builds this
                            // preview's view models apart from any existing ones.
                            LogicalElementVM previewElementVM =  (LogicalElementVM)ObjectVM.CreateInstance(previewElement, null, new Dictionary<ICloneableObj, IObjectVM>(), true);
                            previewElementVM.UpdateProperties(isBeforePaint: false);
                            dropTemplateObjVM = previewElementVM.GetVisualChildForSchemeType(activeScheme.SchemeType);
                            if (dropTemplateObjVM == null)
                                dropTemplateObjVM = previewElementVM.VisualItemsVM.FirstOrDefault();
                        }
                        UndoRoot.Current.IsUndoEnabled = undoEnabled;
                        return dropTemplateObjVM;
                    }

                    // A result is produced only when the chosen drop object is a
                    // LibraryVisualItem. Any other drop object yields null.
                    if (dropObj != null)
                    {
                        // using the found libEle, construct template to display
                        var visEle = dropObj as LibraryVisualItem;
                        if (visEle != null)
                        {
                            var undoEnabled = UndoRoot.Current.IsUndoEnabled;
                            UndoRoot.Current.IsUndoEnabled = false;

                            // just a clone of ele data is needed, no references within; in usual logical+visual ele, this would be repeated for 2 ele data 
                            var cloneMgr = new CloneMgr(null);
                            // Cloning keeps the preview from sharing or changing the library
                            // definition's element data.
                            var eleDataVis = (ElementData) cloneMgr.Clone(visEle.ElementData);

                            // The preview is placed at the origin.
                            var visualData = new VisualData(null) {AbsPos = new Vector()};
                            // The visual model class is chosen from the parent element libEle, not
                            // from the visual child, by the rules in GetVisualModel.
                            VisualItemM visDropObj = GetVisualModel(libEle, eleDataVis, visualData);

                            ObjectVM logicalElementM = null;
                            // A logical model is built only when the drop object is a child visual
                            // of a logical element. When the element itself is droppable, the
                            // preview has no logical part.
                            if (dropObj != libEle && libEle is LibraryLogicalElement)
                            {
                                var cloneMgrLog = new CloneMgr(null);
                                var eleDataLog = (ElementData) cloneMgrLog.Clone(libEle.ElementData);
                                var logicalElement = GetLogicalModel(libEle, eleDataLog, activeScheme.SchemeType);
                                logicalElementM = ObjectVM.CreateInstance(logicalElement, null);
                                if (logicalElementM is ElementObjectVM)
                                    ((ElementObjectVM)logicalElementM).UpdateProperties(isBeforePaint: false);
                                visDropObj.LogicalElementM = logicalElement;
                            }

                            // Canvas children of the visual definition are added into the new
                            // visual model before its view model is created.
                            foreach (var bc in visEle.CanvasChildren)
                                bc.AddChildToObjectM(SafePlcApi.Current.LibraryProvider, null, visDropObj, null);

                            var visualObjectVM = ObjectVM.CreateInstance(visDropObj, null);
                            // The logical view model is linked, properties are updated and child
                            // and connector positions are computed, in that order, so that the
                            // preview is laid out before undo is restored.
                            if (visualObjectVM is VisualItemVM && logicalElementM is LogicalElementVM)
                                ((VisualItemVM)visualObjectVM).LogicalElementVM = (LogicalElementVM)logicalElementM;
                            if (visualObjectVM is ElementObjectVM)
                                ((ElementObjectVM)visualObjectVM).UpdateProperties(isBeforePaint: true);
                            if (visualObjectVM is VisualItemVM)
                                ((VisualItemVM)visualObjectVM).UpdateChildrenAndConnectorPositions(true);

                            UndoRoot.Current.IsUndoEnabled = undoEnabled;
                            return visualObjectVM;
                        }
                    }
                }
                return null;
            }
        }
        #endregion IDraggable

        public IEnumerable<IContextMenuItemVM> ContextMenu
        {
            // ToArray builds a new list on each read. RefreshIsLocked raises ContextMenu so that
            // the lock or unlock entry is rebuilt.
            get { return GetContextMenu().ToArray(); }
        }

        /// <summary>
        /// Gets whether or not this entry is a locked user library.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                var storedObj = LibObject as LibraryStoredObject;
                return storedObj != null && storedObj.IsLocked;
            }
        }

        public virtual string HelpKeyword
        {
            get
            {
                return LibObject.HelpKeyword;
            }
        }

        public void OnLanguageChanged()
        {
            RaisePropertyChanged("Name");
        }

        /// <summary>
        /// Depth-first pre-order that excludes this node. For example, for children B, which holds
        /// C, and D, it yields B, C, D.
        /// </summary>
        public IEnumerable<LibraryObjectVM> GetDescendants()
        {
            foreach (var child in Children)
            {
                yield return child;
                foreach (var descendant in child.GetDescendants())
                    yield return descendant;
            }
        }

        public bool DeleteMe()
        {
            // Returns false for a root or for a node not in its parent's list. A real removal
            // fires the parent's CollectionChanged, which updates folder state.
            return _parent != null && _parent._children.Contains(this) && _parent._children.Remove(this);
        }

        /// <summary>
        /// A null array is ignored. Each add raises CollectionChanged separately.
        /// </summary>
        public void AddChildren(params LibraryObjectVM[] newChildren)
        {
            if (newChildren != null)
            {
                foreach (var newChild in newChildren)
                    _children.Add(newChild);
            }
        }

        public void DeleteDescendants(Predicate<LibraryObjectVM> match)
        {
            if (match == null)
                return;
            // The snapshot is needed because removing from an ObservableCollection while
            // enumerating it throws. A matching child is removed with its whole subtree, and only
            // children that do not match are searched deeper.
            foreach (var child in Children.ToArray())
            {
                if (match(child))
                    _children.Remove(child);
                else
                    child.DeleteDescendants(match);
            }
        }

        public void ReloadIcon()
        {
            // Does not raise a notification itself. The next Icon read reloads the icon and raises
            // it.
            _icon = null;
            callRaisePropertyChanged = true;
        }

        /// <summary>
        /// Raises change notifications for every property that depends on the stored object's lock
        /// state.
        /// </summary>
        public void RefreshIsLocked()
        {
            RaisePropertyChanged("IsLocked");
            RaisePropertyChanged("ContextMenu");
            RaisePropertyChanged("Description");
            RaisePropertyChanged("Tooltip");
        }

        /// <summary>
        /// Creates the folder data of this object and, recursively, of all its children.
        /// </summary>
        /// <returns></returns>
        public LibraryFolderXmlData GetXmlData()
        {
            // Saves only the display name and expanded state, for folders and items alike, and
            // recurses through all children.
            var data = new LibraryFolderXmlData
            {
                DisplayName = LibObject.DisplayName,
                IsExpanded = IsExpanded
            };

            foreach (var libObject in Children)
            {
                var dataChild = libObject.GetXmlData();
                data.Children.Add(dataChild);
            }

            return data;
        }

        /// <summary>
        /// Adds all subfolders first, each filled recursively into its own children list, then the
        /// items of this level. The objects list is the parent's children for nested levels or any
        /// caller list at the top.
        /// </summary>
        public static void CreateFromStructure(
                                        LibraryStructureFolder sourceFolder,
                                        LibraryObjectVM parent,
                                        SchemeTypeM schemeType,
                                        IList<LibraryObjectVM> objects,
                                        Dictionary<string, LibraryObject> libDictionary)
        {
            if (sourceFolder.Folders != null)
            {
                foreach (var folder in sourceFolder.Folders)
                {
                    LibraryObjectVM libFolder;
                    if (!folder.IsComboFolder)
                    {
                        // IsExpanded is set before the folder is added, so the stored expanded
                        // state is applied without waiting for user action.
                        libFolder = new LibraryObjectVM(LibraryFolder.CreateLibraryFolder("ID_Library_Folder", folder.DisplayName, folder.Icon, folder.HelpKeyword), parent) { IsExpanded = folder.IsExpanded };
                    }
                    else // combo folder
                    {
                        libFolder = new LibraryComboFolderVM(LibraryComboFolder.CreateComboFolder("ID_Library_Combo_Folder", folder.DisplayName, folder.DefaultComboItem, folder.ComboItemNameProperty), parent);
                    }
                    objects.Add(libFolder);
                    CreateFromStructure(folder, libFolder, schemeType, libFolder._children, libDictionary);
                }
            }
            if (sourceFolder.ItemList != null)
            {
                foreach (var id in sourceFolder.ItemList)
                {
                    // An id in the dictionary adds one node only if the object is not Invisible,
                    // is a LibraryLogicalElement, and has at least one visual child that can be
                    // dropped in schemeType. The break keeps it to a single node.
                    if (libDictionary.ContainsKey(id))
                    {
                        var libElement = libDictionary[id];
                        if (!libElement.Invisible)
                        {
                            var logicalElement = libElement as LibraryLogicalElement;
                            if (logicalElement != null)
                            {
                                foreach (var visChild in logicalElement.Children)
                                {
                                    var visEle = visChild as LibraryVisualItem;
                                    if (visEle != null && visEle.IsInDropSchemes(schemeType) && visEle.DropAllowed)
                                    {
                                        objects.Add(new LibraryObjectVM(libElement, parent));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (id == "StoredGroup" || id == "StoredUserGroup" || id == "StoredProfile" || id == "StoredUserProfile")
                    {
                        // The user variants also mark the parent folder with the stored type,
                        // which IsVisible reads to skip undo recording.
                        var isUserObject = (id == "StoredUserGroup" || id == "StoredUserProfile");
                        if (id == "StoredGroup" || id == "StoredUserGroup")
                        {
                            CreateStoredObjectsVM(typeof(LibraryStoredGroup), libDictionary, objects, isUserObject, parent);
                            if (isUserObject)
                                parent._userStoredFolderType = typeof(LibraryStoredGroup);
                        }
                        else // id == "StoredProfile" || id == "StoredUserProfile"
                        {
                            CreateStoredObjectsVM(typeof(LibraryStoredProfile), libDictionary, objects, isUserObject, parent);
                            if (isUserObject)
                                parent._userStoredFolderType = typeof(LibraryStoredProfile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks objects whose runtime type equals storedObjType exactly, so subclasses are not
        /// included. It keeps only objects that are not Invisible and whose IsUserObject matches
        /// the isUserObject flag.
        /// </summary>
        public static void CreateStoredObjectsVM(
                                        Type storedObjType,
                                        Dictionary<string, LibraryObject> libDictionary,
                                        IList<LibraryObjectVM> outObjects,
                                        bool isUserObject,
                                        LibraryObjectVM parent)
        {
            storedObjType.IsSubclassOf(typeof(LibraryStoredObject));
            foreach (var storedGroup in libDictionary.Values.Where(libObj => libObj.GetType() == storedObjType).OfType<LibraryStoredObject>())
            {
                // when Invisible is true, stored object is forbidden. The stored profile is only callable from Extras/configuration, where the Invisible is not checked
                if (!storedGroup.Invisible && (isUserObject == storedGroup.IsUserObject))
                    outObjects.Add(new LibraryObjectVM(storedGroup, parent));
            }
        }

        #region PRIVATE METHODS
        /// <summary>
        /// Every node with a help keyword gets Help. Only stored objects also get a lock toggle
        /// chosen by their current state, plus export and delete.
        /// </summary>
        protected virtual IEnumerable<IContextMenuItemVM> GetContextMenu()
        {
            if (!String.IsNullOrEmpty(_libraryObject.HelpKeyword))
            {
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Help"), ApplicationCommands.Help) { CommandParameter = _libraryObject.HelpKeyword };
            }
            var storedObject = LibObject as LibraryStoredObject;
            if (storedObject == null)
                yield break;
            if (storedObject.IsLocked)
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Unlock"), Commands.UnlockLibraryStoredObjectCommand) { CommandParameter = storedObject };
            else
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Lock"), Commands.LockLibraryStoredObjectCommand) { CommandParameter = storedObject };
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Export_To_Folder"), Commands.ExportToFolderCommand) { CommandParameter = storedObject };
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Delete"), Commands.DeleteLibraryStoredObjectCommand, (ImageSource)Branding.Icon_Delete_16) { CommandParameter = storedObject };

        }

        /// <summary>
        /// Called before the folder state update on every change to this node's children.
        /// </summary>
        protected virtual void OnChildrenChanged()
        {
            // base implementation does nothing
        }

        private void UpdateVisibility()
        {
            // Any is false for an empty list, so a folder with no children becomes invisible.
            // MeetRequirements below works the same way.
            IsVisible = Children.Any(child => child.IsVisible);
        }
        private void UpdateMeetRequirements()
        {
            MeetRequirements = Children.Any(child => child.MeetRequirements);
        }
        #endregion

        #region EVENT HANDLER
        /// <summary>
        /// Only nodes whose model is a LibraryFolder recompute their flags. Setting those flags may
        /// in turn update their own parents.
        /// </summary>
        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnChildrenChanged();
            if (IsFolder)
            {
                UpdateVisibility();
                UpdateMeetRequirements();
            }
        }

        #endregion

        /// <summary>
        /// The order matters: a group check comes first, then input terminals, then output
        /// terminals, and the plain visual item is the fallback.
        /// </summary>
        private static VisualItemM GetVisualModel(LibraryElement libEle, ElementData eleData, VisualData visData)
        {
            if (libEle.HasLogicalType("Group"))
                return new VisualGroupM(libEle.Version, eleData, visData);
            if (libEle.ContainsAnyLogicalType("TerminalIn"))
                return new VisualTerminalInM(libEle.Version, eleData, visData);
            if (libEle.ContainsAnyLogicalType("TerminalOut"))
                return new VisualTerminalOutM(libEle.Version, eleData, visData);
            return new VisualItemM(libEle.Version, eleData, visData);
        }

        /// <summary>
        /// Checks the same order as GetVisualModel. Terminals use First, which needs at least one
        /// logical type, while the fallback allows LogicalTypes to be null. A device element gets
        /// LogicalDeviceM, and any other element gets LogicalItemM.
        /// </summary>
        private static LogicalElementM GetLogicalModel(LibraryElement libEle, ElementData logicalData, SchemeTypeM schemeType)
        {
            if (libEle.HasLogicalType("Group"))
                return new LogicalGroupM(libEle.Version, logicalData, "Group");
            if (libEle.ContainsAnyLogicalType("TerminalIn"))
                return new LogicalTerminalInM(libEle.Version, logicalData, libEle.LogicalTypes.First(), schemeType);
            if (libEle.ContainsAnyLogicalType("TerminalOut"))
                return new LogicalTerminalOutM(libEle.Version, logicalData, libEle.LogicalTypes.First(), schemeType);
            var logType = libEle.LogicalTypes == null ? null : libEle.LogicalTypes.FirstOrDefault();
            if (libEle is LibraryLogicalDevice)
                return new LogicalDeviceM(libEle.Version, logicalData, logType);
            return new LogicalItemM(libEle.Version, logicalData, logType);
        }
    }
}
