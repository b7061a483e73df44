/*
 * Wraps a library model object as a node in the library tree and keeps folder state in step with
 * its children. Each node owns an observable child list; any add or remove in it makes a folder
 * recompute IsVisible and MeetRequirements as the OR of its children. Changing either flag on a
 * child pushes the change up through its parent, and the parent's own setter carries it further
 * until a level stays the same. The static CreateFromStructure methods build the tree from a
 * folder description plus a dictionary of library objects keyed by ID.
 * PreviewObjectForDragTemplate builds a separate model and view model for the drag preview while
 * undo recording is switched off.
 */
using System;
using System.Collections.Generic;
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
using System.Collections.ObjectModel;
using SafePLC.MVVM.ViewModel.Document;
using System.Collections.Specialized;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Linq;
using System.Windows.Controls;


namespace SafePLC.MVVM.ViewModel.Library
{
    /// <summary>
    /// VM class for LibraryObject objects.
    /// It's designed as a hirarchical structure with children objects of type LibraryObjectVM.
    /// The objects of this class themselves can be folders or components.
    /// </summary>
    //******************************************************************************
    internal class LibraryObjectVM : ViewModelUndo, IDraggable, ISimpleDialogTreeItem
    {
        #region Fields

        /// <summary>
        /// Observable so that every add or remove raises OnChildrenCollectionChanged. Changes come
        /// through AddChildren, DeleteMe, DeleteDescendants and CreateFromStructure, which fills
        /// this list directly as its output list.
        /// </summary>
        private readonly ObservableCollection<LibraryObjectVM> _children;
        /// <summary>
        /// Set once in the constructor and null for root nodes. It is used for upward propagation
        /// of visibility and requirements and for combo-folder naming.
        /// </summary>
        private readonly LibraryObjectVM _parent;
        private readonly LibraryObject _libraryObject;
        private bool _isExpanded;
        private bool _isSelected;
        /// <summary>
        /// Set only by the CreateFromStructure methods, on the folder that receives user stored
        /// objects. While it is non-null, IsVisible changes on this node are not recorded for undo.
        /// </summary>
        private Type _userStoredFolderType;
        /// <summary>
        /// Starts false. Folders get a real value only once a child is added and UpdateVisibility
        /// runs.
        /// </summary>
        private bool _isVisible;
        /// <summary>
        /// Starts true, so a new node counts as meeting requirements until a setter or a child
        /// recomputation says otherwise.
        /// </summary>
        private bool _meetRequirements = true;
        #endregion Fields

        #region C'tor/D'tors
        //------------------------------------------------------------------------------
        public LibraryObjectVM(LibraryObject libraryObject, LibraryObjectVM parent = null)
        {
            _libraryObject = libraryObject;
            _parent = parent;
            _children = new ObservableCollection<LibraryObjectVM>();
            // The icon is read once here. ReloadIcon must be called for it to change later.
            Icon = _libraryObject.GetIcon();
            // The list is still empty at this point, so no recomputation happens until the first
            // child arrives.
            _children.CollectionChanged += OnChildrenCollectionChanged;
        }

        #endregion C'tor/D'tors

        #region Public Properties
        /// <summary>
        /// Returned as IEnumerable, so other code changes the tree through AddChildren, DeleteMe
        /// and DeleteDescendants rather than through this property.
        /// </summary>
        public IEnumerable<LibraryObjectVM> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Virtual so a derived view model can present a different sequence to the view while
        /// Children keeps the full tree.
        /// </summary>
        public virtual IEnumerable<LibraryObjectVM> ChildrenForView
        {
            get { return _children; }
        }

        //------------------------------------------------------------------------------
        IEnumerable<ISimpleDialogTreeItem> ISimpleDialogTreeItem.Children
        {
            get { return Children; }
        }

        //******************************************************************************
        public virtual string Name
        {
            get
            {
                // DisplayName is used as a localization key only while a WPF application exists. A
                // missing resource key is swallowed, and both failure paths fall back to the raw
                // DisplayName.
                try
                {
                    if (Application.Current != null)
                        return (LocalizationMgr.GetString(_libraryObject.DisplayName, true));
                }
                catch (ResourceReferenceKeyNotFoundException)
                {
                }
                return (_libraryObject.DisplayName);
            }
        }

        //******************************************************************************
        //For Presentation Purpose Only
        public string NameInDevReplaceDialog
        {
            get
            {
                // The combo item name is appended only for items under a combo folder. For
                // example, Name "Relay" with combo value "24V" gives "Relay 24V". ItemNameInCombo
                // falls back to Name, so in that case the name appears twice.
                if (Parent is LibraryComboFolderVM)
                {
                    string comboItemName = ItemNameInCombo;
                    if (!string.IsNullOrEmpty(comboItemName))
                        return Name + " " + comboItemName;
                }
                return Name;
            }
        }

        //------------------------------------------------------------------------------
        public virtual ImageSource Icon { get; private set; }

        //******************************************************************************
        public virtual string Id
        {
            get { return _libraryObject.Id; }
        }

        //******************************************************************************
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The equality guard keeps the library from being notified again when the value
                // does not change.
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
                // The library view model is told on both select and deselect, through the MainVM
                // singleton, which must already be initialised.
                MainVM.Singleton.DocVM.Library.OnLibraryObjectSelectionChanged(this);
            }
        }

        //******************************************************************************
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // There is no equality guard and no undo recording, so every assignment raises the
                // change notification.
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        //******************************************************************************
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // The guard also ends the upward cascade: once a parent's recomputed value matches
                // its current one, propagation stops.
                if (value == _isVisible)
                    return;
                // User stored folders and stored objects change visibility without an undo record.
                // All other nodes record the old and new value so undo can restore them.
                if (_userStoredFolderType == null && !(LibObject is LibraryStoredObject))
                    Undo.OnChangingField(this, "_isVisible", _isVisible, value, false, false);

                _isVisible = value;
                this.RaisePropertyChanged("IsVisible");
                // The parent recomputes itself as the OR of its children. For example, a folder
                // with children B and C, where C is already hidden, becomes hidden when B is
                // hidden. Its own setter then notifies the next parent up.
                if (_parent != null && (_parent.IsFolder || _parent.IsComboFolder))
                    _parent.UpdateVisibility();
            }
        }

        //******************************************************************************
        public bool MeetRequirements
        {
            get { return _meetRequirements; }
            set
            {
                if (value == _meetRequirements)
                    return;
                // Unlike IsVisible, this change is always recorded for undo, whatever kind of
                // object the node wraps.
                Undo.OnChangingField(this, "_meetRequirements", _meetRequirements, value, false, false);
                _meetRequirements = value;
                this.RaisePropertyChanged("MeetRequirements");
                // This propagates the same way as IsVisible. A folder meets requirements if any of
                // its children does.
                if (_parent != null && (_parent.IsFolder || _parent.IsComboFolder))
                    _parent.UpdateMeetRequirements();
            }
        }

        //******************************************************************************
        public LibraryObjectVM Parent
        {
            get { return _parent; }
        }

        //******************************************************************************
        public string Description
        {
            get
            {
                // Returns null for a null or whitespace description so no empty tooltip appears.
                // Unlike Name, a missing localization key is not caught here.
                if (string.IsNullOrWhiteSpace(_libraryObject.Description))
                    return null;
                return LocalizationMgr.GetString(_libraryObject.Description, true);
            }
        }

        //******************************************************************************
        /// <summary>
        /// From IDraggable: Gets a tooltip that will appear when the data or an object is dragged
        /// </summary>
        public string Tooltip { get { return Description; } }

        //------------------------------------------------------------------------------
        bool ISimpleDialogTreeItem.CanBeChosen
        {
            // Folder nodes are shown in the dialog tree but cannot be picked as a result.
            get { return !IsFolder; }
        }

        //******************************************************************************
        public LibraryObject LibObject
        {
            get { return _libraryObject; }
        }

        //******************************************************************************
        /// <summary>
        /// High level description content for tooltip
        /// </summary>
        public virtual FrameworkElement DescriptionContent
        {
            get
            {
                // A new element is built on each read. Its DataContext is set to this node so
                // bindings inside the template resolve against the view model.
                FrameworkElement content = _libraryObject.GetDescriptionContent();
                if (content != null)
                    content.DataContext = this;
                return content;
            }
        }

        //******************************************************************************
        /// <summary>
        /// Used for replace dialog (as in devices replace dialog)
        /// </summary>
        public string ItemNameInCombo
        {
            get
            {
                // The combo folder names a property to read by reflection on the runtime type of
                // LibObject. For example, ItemNameProperty "Voltage" and a string property Voltage
                // holding "24V" return "24V".
                LibraryComboFolderVM folder = Parent as LibraryComboFolderVM;
                if (folder != null)
                {
                    string propName = folder.ItemNameProperty;
                    if (!string.IsNullOrEmpty(propName))
                    {
                        System.Reflection.PropertyInfo propInfo = LibObject.GetType().GetProperty(propName);
                        if (propInfo != null)
                        {
                            // Non-string property values become null through the as-cast and fall
                            // through to Name. A property that is missing or empty also falls
                            // through to Name.
                            string value = propInfo.GetValue(LibObject, null) as string;
                            if (!string.IsNullOrEmpty(value))
                                return value;
                        }
                    }
                }
                return Name;
            }
        }

        //------------------------------------------------------------------------------
        public Type UserStoredFolderType
        {
            get { return _userStoredFolderType; }
        }

        //******************************************************************************
        public bool IsFolder
        {
            get { return LibObject is LibraryFolder; }
        }

        //******************************************************************************
        public bool IsComboFolder
        {
            // This checks the view model type, while IsFolder checks the model type, so the two
            // tests are independent.
            get { return this is LibraryComboFolderVM; }
        }

        //******************************************************************************
        public string KeyToDragDataTemplate
        {
            // This is the resource key of the data template used to render dragged items.
            get { return "DragTemplateVisuaItemVM"; }
        }

        //******************************************************************************
        /// <summary>
        /// From IDraggable (For editor only)
        /// </summary>
        public object PreviewObjectForDragTemplate
        {
            get
            {
                string libId = null;
                // The library object is looked up again by Id rather than using LibObject, so the
                // preview reflects the provider's parsed object.
                LibraryObject o = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(Id, ref libId);

                LibraryElement libEle = o as LibraryElement;

                // The target scheme is the active one. Without an active scheme or a parsed
                // object, no preview is produced.
                ViewModel.Document.SchemeVM scheme = (new ViewModelLocator()).MainVM.DocVM.ActiveSchemeVM;
                if (o != null && scheme != null)
                {
                    LibraryObject objOrChild = null;

                    if (libEle != null)
                    {
                        #region LibraryElement

                        //получение объекта для отображения при перетаскивании
                        if (libEle.IsInDropSchemes(scheme.SchemeType) && libEle.DropAllowed)
                            objOrChild = libEle;
                        // Falls back to the first child element that is both drop-allowed and
                        // valid for the active scheme type. If there is none, objOrChild stays
                        // null and the method returns null.
                        if (objOrChild == null)
                            //ищем первый из детей, который можно расположить на этой схеме и для которого разрешен DragDrop
                            objOrChild = libEle.Children.OfType<LibraryElement>().FirstOrDefault(libEle1 => libEle1.DropAllowed && libEle1.IsInDropSchemes(scheme.SchemeType));

                        #endregion LibraryElement
                    }
                    else if (o is LibraryStoredObject)
                    {
                        VisualItemVM preview = null;
                        // Undo is switched off while preview objects are built so their
                        // construction leaves nothing in the undo history. The previous setting is
                        // restored before returning.
                        bool undoEnbl = UndoRoot.Current.IsUndoEnabled;
                        UndoRoot.Current.IsUndoEnabled = false;
                        var previewModel = ((LibraryStoredObject) o).PreviewElementM;
                        if (previewModel != null)
                        {
                            previewModel.SetReferencesToLibraryObjects();
                            // The created view model is expected to be a LogicalElementVM; the
                            // direct cast requires this.
                            var previewVM = (LogicalElementVM) SafePLC.MVVM.ViewModel.Document.ObjectVM.CreateInstance(previewModel, null, new Dictionary<SafePLC.Core.ICloneableObj, IObjectVM>(), true);
                            previewVM.UpdateProperties(false);

                            preview = previewVM.GetVisualChildForSchemeType(scheme.SchemeType);
                            // Prefers the visual matching the active scheme type and otherwise
                            // takes the first visual item. The result is null when the stored
                            // object has no preview model.
                            preview = preview ?? previewVM.VisualItemsVM.FirstOrDefault();

                        }
                        UndoRoot.Current.IsUndoEnabled = undoEnbl;
                        return preview;
                    }

                    // Only a LibraryVisualItem yields a preview. Any other chosen object falls
                    // through to return null.
                    if (objOrChild != null)
                    {
                        LibraryVisualItem libVisEle = objOrChild as LibraryVisualItem;

                        if (libVisEle != null)
                        {
                            bool undoEnbl = UndoRoot.Current.IsUndoEnabled;

                            UndoRoot.Current.IsUndoEnabled = false;
                            CloneMgr visualEleDataCloner = new CloneMgr(null, true);
                            // The element data is cloned so building the preview never alters the
                            // library's own data.
                            ElementData visualEleData = (ElementData)visualEleDataCloner.Clone(libVisEle.ElementData);

                            VisualData visualData = new VisualData(null)
                                                    {
                                                        AbsPos = new Vector(0,0)
                                                    };

                            // The visual model type is chosen from libEle, the parsed element, not
                            // from the chosen child. Its data comes from the child's cloned
                            // ElementData.
                            VisualItemM subItemModel = GetVisualModel(libEle, visualEleData, visualData);

                            ObjectVM logicalChild = null; //новый для данного

                            // When a child visual was chosen under a logical element, a logical
                            // model is built from a clone of the parent's data. It is attached to
                            // the visual model so the preview has a logical counterpart.
                            if (objOrChild != libEle && libEle is LibraryLogicalElement)
                            {
                                CloneMgr logicalEleDataCloner = new CloneMgr(null, true);
                                ElementData logEleData = (ElementData)logicalEleDataCloner.Clone(libEle.ElementData);
                                LogicalElementM logModel = GetLogicalModel(libEle, logEleData, scheme.SchemeType);
                                logicalChild = ObjectVM.CreateInstance(logModel, parentVM: null);

                                ElementObjectVM elementObChild = logicalChild as ElementObjectVM;
                                if (elementObChild != null)
                                    elementObChild.UpdateProperties();

                                subItemModel.LogicalElementM = logModel;
                            }

                            // Each canvas child of the library item is added into the new visual
                            // model before its view model is created.
                            foreach (var canvasChild in libVisEle.CanvasChildren)
                                canvasChild.AddChildToObjectM(SafePlcApi.Current.LibraryProvider, null, subItemModel);


                            ObjectVM visualChild = ObjectVM.CreateInstance(subItemModel);
                            // The visual and logical view models are linked only when both have
                            // the expected types.
                            if (visualChild is VisualItemVM && logicalChild is LogicalElementVM)
                                ((VisualItemVM) visualChild).LogicalElementVM = (LogicalElementVM) logicalChild;

                            var visualElement = visualChild as ElementObjectVM;
                            // Properties and child and connector positions are updated so the
                            // returned preview is laid out before it is shown.
                            visualElement?.UpdateProperties(true);
                            if (visualChild is VisualItemVM)
                                ((VisualItemVM)visualChild).UpdateChildrenAndConnectorPositions(true);
                            UndoRoot.Current.IsUndoEnabled = undoEnbl;
                            return visualChild;
                        }
                    }
                }
                return null;
            }
        }

        //******************************************************************************
        public IEnumerable<IContextMenuItemVM> ContextMenu
        {
            // Rebuilt on every read and copied into an array. A ContextMenu notification, as
            // raised by RefreshIsLocked, is enough to show the current lock state.
            get { return GetContextMenu().ToArray(); }
        }

        //******************************************************************************
        public bool IsLocked
        {
            get
            {
                LibraryStoredObject storedObj = LibObject as LibraryStoredObject;
                // Objects other than stored objects are never reported as locked.
                return storedObj != null && storedObj.IsLocked;
            }
        }

        //******************************************************************************
        public bool IsHide
        {
            get
            {
                LibraryStoredObject storedObj = LibObject as LibraryStoredObject;
                // As with IsLocked, only stored objects can report hidden.
                return storedObj != null && storedObj.IsHide;
            }
        }

        //------------------------------------------------------------------------------
        public virtual string HelpKeyword
        {
            get { return LibObject.HelpKeyword; }
        }

        #endregion

        #region Public Methods

        //******************************************************************************
        public void OnLanguageChanged()
        {
            // Only Name is re-raised. Bindings to other localized properties are not refreshed by
            // this call.
            RaisePropertyChanged("Name");
        }

        //******************************************************************************
        public IEnumerable<LibraryObjectVM> GetDescendants()
        {
            // Lazy depth-first pre-order walk that excludes this node. For example, children B
            // (with child C) and D yield B, C, D.
            foreach (LibraryObjectVM child in Children)
            {
                yield return child;
                foreach (LibraryObjectVM descendant in child.GetDescendants())
                    yield return descendant;
            }
        }

        //******************************************************************************
        /// <summary>
        /// Removes this LibraryObjectVM from a parent children
        /// </summary>
        /// <returns></returns>
        public bool DeleteMe()
        {
            // Returns false for a root node or one not in its parent's list. Removal raises the
            // parent's collection event, so the parent recomputes its state. The _parent field
            // still refers to the former parent afterwards.
            return _parent != null && _parent._children.Contains(this) && _parent._children.Remove(this);
        }

        //******************************************************************************
        public void AddChildren(params LibraryObjectVM[] newChildren)
        {
            // A null array is ignored and duplicates are not checked. Each Add raises its own
            // collection event, so a folder recomputes once per added child.
            if (newChildren != null)
                foreach (LibraryObjectVM child in newChildren)
                    _children.Add(child);
        }

        //******************************************************************************
        public void DeleteDescendants(Predicate<LibraryObjectVM> match)
        {
            // Iterates over a snapshot because removing from the live collection during
            // enumeration would throw. A matching child is removed with its whole subtree, and
            // only non-matching children are searched deeper.
            foreach (LibraryObjectVM child in Children.ToArray())
                if (match(child))
                    _children.Remove(child);
                else
                    child.DeleteDescendants(match);
        }
        #endregion Public Methods

        #region Private Methods
        //------------------------------------------------------------------------------
        public void ReloadIcon()
        {
            // Icon has a private setter with no notification of its own, so the change is raised
            // here by hand.
            Icon = _libraryObject.GetIcon();
            RaisePropertyChanged("Icon");
        }

        //------------------------------------------------------------------------------
        public void RefreshIsLocked()
        {
            // These properties are computed on each read, so raising their names makes bindings
            // fetch new lock-dependent values.
            RaisePropertyChanged("IsLocked");
            RaisePropertyChanged("ContextMenu");
            RaisePropertyChanged("Description");
            RaisePropertyChanged("Tooltip");
            RaisePropertyChanged("IsHide");
        }

        //******************************************************************************
        public LibraryFolderXmlData GetXmlData()
        {
            // Recurses over the whole tree. Every node, leaves included, becomes a
            // LibraryFolderXmlData carrying only its display name and expanded state.
            LibraryFolderXmlData data = new LibraryFolderXmlData { DisplayName = LibObject.DisplayName, IsExpanded = IsExpanded };
            foreach (LibraryObjectVM child in Children)
            {
                LibraryFolderXmlData childData = child.GetXmlData();
                data.Children.Add(childData);
            }
            return data;
        }

        //******************************************************************************
        public static void CreateFromStructure(LibraryStructureFolder sourceFolder, LibraryObjectVM parent, SchemeTypeM schemeType, IList<LibraryObjectVM> objects, Dictionary<string, LibraryObject> libDictionary)
        {
            // Folders are created before items, so within each level sub-folders come first in the
            // output list.
            if (sourceFolder.Folders != null)
                foreach (LibraryStructureFolder subFolder in sourceFolder.Folders)
                {
                    LibraryObjectVM newFolderVm;
                    if (!subFolder.IsComboFolder)
                    {
                        // Plain folders take their expanded state from the structure. Combo
                        // folders are created without setting IsExpanded.
                        newFolderVm = new LibraryObjectVM(LibraryFolder.CreateLibraryFolder("ID_Library_Folder", subFolder.DisplayName, subFolder.Icon, subFolder.HelpKeyword), parent) { IsExpanded = subFolder.IsExpanded };
                    }
                    else
                    {
                        newFolderVm = new LibraryComboFolderVM(LibraryComboFolder.CreateComboFolder("ID_Library_Combo_Folder", subFolder.DisplayName, subFolder.DefaultComboItem, subFolder.ComboItemNameProperty), parent);
                    }
                    objects.Add(newFolderVm);
                    // Recursion passes the new folder's own child list as the output. Each item
                    // added there raises the folder's collection event and updates its visibility
                    // and requirements.
                    CreateFromStructure(subFolder, newFolderVm, schemeType, newFolderVm._children, libDictionary);
                }

            // Known IDs are resolved through the dictionary. IDs that are neither in the
            // dictionary nor one of the stored keywords are skipped.
            if (sourceFolder.ItemList != null)
                foreach (string itemID in sourceFolder.ItemList)
                    if (libDictionary.ContainsKey(itemID))
                    {
                        LibraryObject libObj = libDictionary[itemID];
                        // Only visible logical elements are added, and only if at least one visual
                        // child is drop-allowed for the given scheme type. The break adds the
                        // element once even when several children qualify. Other object kinds
                        // found in the dictionary are not added.
                        if (!libObj.Invisible)
                        {
                            var libEle = libObj as LibraryLogicalElement;
                            if (libEle != null)
                                foreach (LibraryObject childObj in libEle.Children)
                                {
                                    var visEle = childObj as LibraryVisualItem;
                                    if (visEle != null && visEle.IsInDropSchemes(schemeType) && visEle.DropAllowed)
                                    {
                                        objects.Add(new LibraryObjectVM(libObj, parent));
                                        break;
                                    }
                                }
                        }
                    }
                    //Для пользователя
                    else if (itemID == "StoredGroup" || itemID == "StoredUserGroup" || itemID == "StoredExampleGroup" || itemID == "StoredProfile" || itemID == "StoredUserProfile")
                    {
                        // The user keywords select objects whose IsUserObject is true; the others
                        // select non-user objects. Groups and profiles are chosen by exact model
                        // type.
                        bool isUserObj = itemID == "StoredUserGroup" || itemID == "StoredUserProfile";
                        if (itemID == "StoredGroup" || itemID == "StoredUserGroup")
                        {
                            CreateStoredObjectsVM(typeof(LibraryStoredGroup), libDictionary, objects, isUserObj, parent);
                            if (isUserObj)
                                parent._userStoredFolderType = typeof(LibraryStoredGroup);
                        }
                        else if (itemID == "StoredExampleGroup")
                        {
                            // The example keyword goes through CreateStoredObjectsVM2, and
                            // isUserObj is false for it, so no folder type is recorded here.
                            CreateStoredObjectsVM2(typeof(LibraryStoredGroup), libDictionary, objects, isUserObj, parent);
                            if (isUserObj)
                                parent._userStoredFolderType = typeof(LibraryStoredGroup);
                        }
                        else
                        {
                            CreateStoredObjectsVM(typeof(LibraryStoredProfile), libDictionary, objects, isUserObj, parent);
                            if (isUserObj)
                                parent._userStoredFolderType = typeof(LibraryStoredProfile);
                        }
                    }
        }
        /// <summary>
        /// Builds folders and items the same way as CreateFromStructure. The difference is the
        /// stored keywords: only "StoredExampleGroup" is recognised.
        /// </summary>
        public static void CreateFromStructure2(LibraryStructureFolder sourceFolder, LibraryObjectVM parent, SchemeTypeM schemeType, IList<LibraryObjectVM> objects, Dictionary<string, LibraryObject> libDictionary)
        {
            if (sourceFolder.Folders != null)
                foreach (LibraryStructureFolder subFolder in sourceFolder.Folders)
                {
                    LibraryObjectVM newFolderVm;
                    if (!subFolder.IsComboFolder)
                    {
                        newFolderVm = new LibraryObjectVM(LibraryFolder.CreateLibraryFolder("ID_Library_Folder", subFolder.DisplayName, subFolder.Icon, subFolder.HelpKeyword), parent) { IsExpanded = subFolder.IsExpanded };
                    }
                    else
                    {
                        newFolderVm = new LibraryComboFolderVM(LibraryComboFolder.CreateComboFolder("ID_Library_Combo_Folder", subFolder.DisplayName, subFolder.DefaultComboItem, subFolder.ComboItemNameProperty), parent);
                    }
                    objects.Add(newFolderVm);
                    CreateFromStructure2(subFolder, newFolderVm, schemeType, newFolderVm._children, libDictionary);
                }

            if (sourceFolder.ItemList != null)
                foreach (string itemID in sourceFolder.ItemList)
                    if (libDictionary.ContainsKey(itemID))
                    {
                        LibraryObject libObj = libDictionary[itemID];
                        if (!libObj.Invisible)
                        {
                            var libEle = libObj as LibraryLogicalElement;
                            if (libEle != null)
                                foreach (LibraryObject childObj in libEle.Children)
                                {
                                    var visEle = childObj as LibraryVisualItem;
                                    if (visEle != null && visEle.IsInDropSchemes(schemeType) && visEle.DropAllowed)
                                    {
                                        objects.Add(new LibraryObjectVM(libObj, parent));
                                        break;
                                    }
                                }
                        }
                    }
                    //Для пользователя
                    else if (itemID == "StoredExampleGroup")
                    {
                        // Here isUserObj is always true, so the keyword lists user stored groups
                        // through CreateStoredObjectsVM and marks the parent as a user stored
                        // group folder.
                        bool isUserObj = itemID == "StoredExampleGroup";
                        if (itemID == "StoredExampleGroup")
                        {
                            CreateStoredObjectsVM(typeof(LibraryStoredGroup), libDictionary, objects, isUserObj, parent);
                            if (isUserObj)
                                parent._userStoredFolderType = typeof(LibraryStoredGroup);
                        }
                        else
                        {
                            CreateStoredObjectsVM(typeof(LibraryStoredProfile), libDictionary, objects, isUserObj, parent);
                            if (isUserObj)
                                parent._userStoredFolderType = typeof(LibraryStoredProfile);
                        }
                    }
        }

        //******************************************************************************
        public static void CreateStoredObjectsVM(Type storedObjType, Dictionary<string, LibraryObject> libDictionary, IList<LibraryObjectVM> outObjects, bool isUserObject, LibraryObjectVM parent)
        {
            // Selection is by exact runtime type, so subclasses of storedObjType are not included.
            bool typeOk = storedObjType.IsSubclassOf(typeof(LibraryStoredObject));
            LibraryObject[] tmp_objs = libDictionary.Values.Where(libObj => libObj.GetType() == storedObjType).ToArray();
            var storedObjs = tmp_objs.OfType<LibraryStoredObject>();
            foreach (LibraryStoredObject storedObj in storedObjs)
            {
                // Two specific display names are left out, as are invisible objects and objects
                // whose user flag differs from isUserObject.
                if (storedObj.DisplayName != "EDMv1_" && storedObj.DisplayName != "Reset_" && !storedObj.Invisible && isUserObject == storedObj.IsUserObject)
                    outObjects.Add(new LibraryObjectVM(storedObj, parent));
            }
        }

        //запись необходима для разрешения ошибки "Parameter 'PositionObject' doesn't contain the object with ID" в дальнейшей работе
        // в GetVisibleIdsForEetStruct при вызове ImageFactory.GetImageItem(libId)
        //------------------------------------------------------------------------------
        public static void CreateStoredObjectsVM2(Type storedObjType, Dictionary<string, LibraryObject> libDictionary, IList<LibraryObjectVM> outObjects, bool isUserObject, LibraryObjectVM parent)
        {
            bool typeOk = storedObjType.IsSubclassOf(typeof(LibraryStoredObject));
            // Uses the same exact-type selection as CreateStoredObjectsVM.
            LibraryObject[] tmp_objs = libDictionary.Values.Where(libObj => libObj.GetType() == storedObjType).ToArray();
            var storedObjs = tmp_objs.OfType<LibraryStoredObject>();
            foreach (LibraryStoredObject storedObj in storedObjs)
            {
                // This is the inverse of CreateStoredObjectsVM's name filter: only objects with
                // one of the two display names are added. Their Invisible and IsUserObject flags
                // are not checked.
                if (storedObj.DisplayName == "EDMv1_" || storedObj.DisplayName == "Reset_")
                    outObjects.Add(new LibraryObjectVM(storedObj, parent));
            }
        }

        //******************************************************************************
        protected virtual IEnumerable<IContextMenuItemVM> GetContextMenu()
        {
            // Help comes first when a help keyword exists. Non-stored objects get at most this one
            // entry. For example, an unlocked stored object with a keyword gets eight entries and
            // a locked one gets seven.
            if (!string.IsNullOrEmpty(LibObject.HelpKeyword))
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Help", true), ApplicationCommands.Help) { CommandParameter = LibObject.HelpKeyword };
            LibraryStoredObject storedObj = LibObject as LibraryStoredObject;
            if (storedObj == null)
                yield break;
            // Locked objects get only Unlock. Unlocked ones get Lock and Lock-and-Hide. The five
            // entries after this are added in both cases.
            if (storedObj.IsLocked)
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Unlock", true), Commands.UnlockLibraryStoredObjectCommand) { CommandParameter = storedObj };
            else
            {
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Lock", true), Commands.LockLibraryStoredObjectCommand) { CommandParameter = storedObj };
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Lock_Hide", true), Commands.LockHideLibraryStoredObjectCommand) { CommandParameter = storedObj };
            }
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Export_To_Folder", true), Commands.ExportToFolderCommand) { CommandParameter = storedObj };
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Group_Options", true), Commands.GroupOptionsCommand) { CommandParameter = storedObj };
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Group_Change_Picture", true), Commands.GroupChangePictureCommand) { CommandParameter = storedObj };
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Group_Change_Picture_To_Default", true), Commands.GroupChangePictureToDefaultCommand) { CommandParameter = storedObj };
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Delete", true), Commands.DeleteLibraryStoredObjectCommand, Branding.Icon_Delete_16) { CommandParameter = storedObj };
        }

        //******************************************************************************
        protected virtual void OnChildrenChanged()
        {
        }
        #endregion

        #region private methods
        //------------------------------------------------------------------------------
        private void  UpdateVisibility()
        {
              // Any on an empty list is false, so a folder whose children have all been removed
              // becomes invisible. Assigning through the property keeps propagation and undo
              // recording.
              this.IsVisible = this.Children.Any(child => child.IsVisible);
        }

        //------------------------------------------------------------------------------
        private void UpdateMeetRequirements()
        {
            // Works like UpdateVisibility, so a folder with no children ends up not meeting
            // requirements.
            this.MeetRequirements = this.Children.Any(child => child.MeetRequirements);
        }

        void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnChildrenChanged();
            // Only nodes whose model is a LibraryFolder recompute here. Combo folders are still
            // updated when their children's setters call UpdateVisibility and
            // UpdateMeetRequirements directly.
            if (this.IsFolder)
            {
                UpdateVisibility();
                UpdateMeetRequirements();
            }
        }

        //******************************************************************************
        private static VisualItemM GetVisualModel(LibraryElement libEle, ElementData eleData, VisualData visData)
        {
            //определяем тип визуального объекта
            if (libEle.HasLogicalType("Group"))
                return new VisualGroupM(libEle.Version, eleData, visData);
            else if (libEle.ContainsAnyLogicalType("TerminalIn"))
                return new VisualTerminalInM(libEle.Version, eleData, visData);
            else if (libEle.ContainsAnyLogicalType("TerminalOut"))
                return new VisualTerminalOutM(libEle.Version, eleData, visData);
            else
                return new VisualItemM(libEle.Version, eleData, visData);
        }

        //******************************************************************************
        private static LogicalElementM GetLogicalModel(LibraryElement libEle, ElementData logicalData, SchemeTypeM schemeType)
        {
            // Uses the same precedence as GetVisualModel. Terminal models also receive the first
            // logical type and the scheme type.
            if (libEle.HasLogicalType("Group"))
                return new LogicalGroupM(libEle.Version, logicalData, "Group");
            else if (libEle.ContainsAnyLogicalType("TerminalIn"))
                return new LogicalTerminalInM(libEle.Version, logicalData, libEle.LogicalTypes.First(), schemeType);
            else if (libEle.ContainsAnyLogicalType("TerminalOut"))
                return new LogicalTerminalOutM(libEle.Version, logicalData, libEle.LogicalTypes.First(), schemeType);
            else
            {
                // Other elements take their first logical type, or null when the list is null or
                // empty. Devices get a LogicalDeviceM and everything else a LogicalItemM.
                string logType = libEle.LogicalTypes == null ? null : libEle.LogicalTypes.FirstOrDefault();
                if (libEle is LibraryLogicalDevice)
                    return new LogicalDeviceM(libEle.Version, logicalData, logType);
                else
                    return new LogicalItemM(libEle.Version, logicalData, logType);
            }
        }
        #endregion private methods
    }
}
