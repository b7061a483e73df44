/*
 * Provides the view model for items placed on a scheme canvas, pairing a visual model with an
 * optional logical element. When a logical element is attached, naming, selection, user rights,
 * bad state, filtering, help keywords and property lookups are forwarded to it; otherwise the base
 * element object answers. Position and size are clamped to a fixed canvas area and optionally
 * snapped to the grid, and moves and resizes end in AdjustConnectionsToConnectors, which audits
 * and redraws the connections on descendant connectors. Children arrays declared by the library
 * definition grow or shrink when their count property changes, and PositionChildrenArrayItems
 * spreads them along the four edges. Signal tracing walks connections forward or backward,
 * selecting each element it reaches and recording visited ids so that cycles end.
 */
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System;
using System.Linq;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Utilities;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities.UserRights;
using System.Windows.Media;
using System.Reflection;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel.ContextMenu;
using FilterKind = SafePLC.Core.FilterKind;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using DefaultCultureAttribute = SafePLC.Core.LocalizedDefaultValueAttribute;
using CategoryAttribute = SafePLC.Core.LocalizedCategoryAttribute;
using DescriptionAttribute = SafePLC.Core.LocalizedDescriptionAttribute;
using DisplayNameAttribute = SafePLC.Core.LocalizedDisplayNameAttribute;
using SafePLC.MVVM.Model;
using IConItem = SafePLC.MVVM.Model.IConItem;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
    #region VisualItemVM
    /// <summary>
    /// A visual element is a container for logical elements (logical just as they could be represented by the symbol, logically)
    /// or for group, text and more. Where they are connected to other visual elements, there are connectors, that can disconnect.
    /// </summary>
    internal abstract class VisualElementVM : ElementObjectVM, IFilterable, ITraceable
    {
        /// <summary>
        /// Optional logical counterpart of this visual element; when it is null, the forwarding
        /// members below fall back to the base element object's own data.
        /// </summary>
        private LogicalElementVM _logicalElementVM;
        private bool _isOverlapping;

        /// <summary>
        /// Created on first access to Content and then reused, so the library content for this
        /// element is loaded at most once per view model.
        /// </summary>
        private FrameworkElement _elementContent;
        /// <summary>
        /// Created on first access to ToolTipContent and then reused for every later request.
        /// </summary>
        private FrameworkElement _tooltipContent;

        #region Construction

        /// <summary>
        /// Hands the model, the shared model-to-view-model map and the preview flag to the base
        /// constructor; only the library description command is created here.
        /// </summary>
        protected VisualElementVM(VisualElementM canvasModel, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, 
            bool isPreview = false) : base(canvasModel, modelToViewModelMap, isPreview)
        {
            ShowLibraryDescriptionCommand = new RelayCommand(ShowLibraryDescriptionExecute);
        }

        public abstract VisualCanvasItemVM MyCanvasItemVM { get; }

        public RelayCommand ShowLibraryDescriptionCommand { get; private set; }

        #endregion

        #region Public properties
        /// <summary>
        /// The setter records the old field value with the undo framework before replacing it, so
        /// undo restores the link; the only notification it raises is FilterParameter.
        /// </summary>
        public LogicalElementVM LogicalElementVM
        {
            get { return _logicalElementVM; }
            set
            {
                if (_logicalElementVM == value) return;
                Undo.OnChangingField(this, "_logicalElementVM", _logicalElementVM, value);
                _logicalElementVM = value;
                RaisePropertyChanged("FilterParameter");
            }
        }
        /// <summary>
        /// Validation text comes from the logical element when one is attached and from this
        /// element otherwise, trimmed of surrounding whitespace for tooltip display.
        /// </summary>
        public string ValidationResultsTooltip
        {
            get
            {
                return LogicalElementVM != null ? LogicalElementVM.GetValidationResults(true).Trim() : GetValidationResults(true).Trim();
            }
        }
        /// <summary>
        /// A change is recorded for undo and notified only when the new value differs from the
        /// stored one.
        /// </summary>
        public bool IsOverlapping
        {
            get { return _isOverlapping; }
            set
            {
                if (_isOverlapping == value) return;
                Undo.OnChangingField(this, "_isOverlapping", _isOverlapping, value);
                _isOverlapping = value;
                RaisePropertyChanged("IsOverlapping");
            }
        }

        /// <summary>
        /// Starts as true, so an element passes the filter until a filter run sets it to false.
        /// </summary>
        private bool _isFiltered = true;
        /// <summary>
        /// Unlike the other setters, this one has no equality check and no undo recording; every
        /// assignment raises the notification, and filter changes never enter the undo history.
        /// </summary>
        public virtual bool IsFiltered
        {
            get { return _isFiltered; }
            set
            {
                _isFiltered = value;
                RaisePropertyChangedNoUndo("IsFiltered");
            }
        }

        public abstract bool IsRoundedToGrid { get; }
        /// <summary>
        /// Empty by default; derived classes supply the text that a filter matches against.
        /// </summary>
        public virtual string FilterParameter { get { return ""; } }
        public virtual FilterKind FilterKind { get { return FilterKind.Elements; } }
        #endregion

        #region Properties
        /// <summary>
        /// Stored straight in the model's visual data; the change is notified but not wrapped in a
        /// named undo command here.
        /// </summary>
        public bool IsHidden
        {
            get { return ModelAsVisualElementM.VisualData.IsHidden; }
            set
            {
                if (ModelAsVisualElementM.VisualData.IsHidden == value) return;
                ModelAsVisualElementM.VisualData.IsHidden = value;
                RaisePropertyChanged("IsHidden");
            }
        }
        /// <summary>
        /// Loaded from the library provider for this element's definition, with DataContext set to
        /// this view model so bindings in the loaded content resolve against it.
        /// </summary>
        public FrameworkElement Content
        {
            get
            {
                if (_elementContent == null)
                {
                    _elementContent = SafePlcApi.Current.LibraryProvider.LoadContent(ModelAsVisualElementM.GetDefinition());
                    _elementContent.DataContext = this;
                }
                return _elementContent;
            }
        }

        /// <summary>
        /// Loaded the same way as Content but through the tooltip loader, and bound to this view
        /// model as its data context.
        /// </summary>
        public FrameworkElement ToolTipContent
        {
            get
            {
                if (_tooltipContent == null)
                {
                    _tooltipContent = SafePlcApi.Current.LibraryProvider.LoadToolTipContent(ModelAsVisualElementM.GetDefinition());
                    _tooltipContent.DataContext = this;
                }

                return _tooltipContent;
            }
        }

        /// <summary>
        /// Used by the property grid for the X coordinate. The entered value is snapped when
        /// IsRoundedToGrid, and only a real change opens a named undo command, moves the element
        /// through AbsLeft (which clamps further) and re-audits the attached connections. With
        /// snapping on, a value that rounds to the current AbsLeft does nothing.
        /// </summary>
        [CategoryAttribute("IDS_Properties_Location"),
        DisplayNameAttribute("IDS_Properties_Left")]
        public double LeftPropertyGrid
        {
            get { return AbsLeft; }
            set
            {
                double newValue = IsRoundedToGrid ? MathUtils.RoundToSquareSize(value) : value;
                if (newValue != AbsLeft)
                {
                    Undo.NewUndoCommand("IDS_Undo_Move_To_Position_X");
                    AbsLeft = newValue;
                    // Connection adjustment runs only for direct edits; while the undo root is
                    // replaying an undo or redo, it is skipped.
                    if (!UndoRoot.Current.IsUndoingOrRedoing)
                    {
                        AdjustConnectionsToConnectors();
                    }
                    RaisePropertyChanged("LeftPropertyGrid");
                }
            }
        }

        /// <summary>
        /// Y counterpart of LeftPropertyGrid: snap, compare, open a named undo command, move
        /// through AbsTop, then adjust connections outside undo or redo.
        /// </summary>
        [CategoryAttribute("IDS_Properties_Location"),
        DisplayNameAttribute("IDS_Properties_Top")]
        public double TopPropertyGrid
        {
            get { return AbsTop; }
            set
            {
                double newValue = IsRoundedToGrid ? MathUtils.RoundToSquareSize(value) : value;
                if (newValue != AbsTop)
                {
                    Undo.NewUndoCommand("IDS_Undo_Move_To_Position_Y");
                    AbsTop = newValue;
                    if (!UndoRoot.Current.IsUndoingOrRedoing)
                    {
                        AdjustConnectionsToConnectors();
                    }
                    RaisePropertyChanged("TopPropertyGrid");
                }
            }
        }

        /// <summary>
        /// Reads and writes go to the logical element when one is attached, so a visual element and
        /// its logical element share a single name.
        /// </summary>
        public override string Name
        {
            get { return LogicalElementVM != null ? LogicalElementVM.Name : base.Name; }
            set { if (LogicalElementVM != null) LogicalElementVM.Name = value;
                else
                    base.Name = value;  }
        }

        /// <summary>
        /// Same forwarding rule as Name: the logical element owns the property grid name whenever
        /// one is attached.
        /// </summary>
        public override string PropertyGridName
        {
            get { return LogicalElementVM != null ? LogicalElementVM.PropertyGridName : base.PropertyGridName; }
            set { if (LogicalElementVM != null) LogicalElementVM.PropertyGridName = value;
                else
                    base.PropertyGridName = value;  }
        }

        /// <summary>
        /// Read-only forwarding; without a logical element the base user name is returned.
        /// </summary>
        public override string UserName
        {
            get { return LogicalElementVM != null ? LogicalElementVM.UserName : base.UserName; }
        }

        /// <summary>
        /// Returns the absolute left position of the item in the canvas.
        /// </summary>
        public virtual double AbsLeft
        {
            get { return ModelAsVisualElementM.VisualData.AbsPos.X; }
            set
            {
                // The equality test uses the raw value, before clamping. The stored value is then
                // limited to the range from 0 to 1980 minus Width; with Width 120, a request of
                // 1900 stores 1860 and a request of -15 stores 0. LeftPropertyGrid is raised as
                // well because it mirrors this value.
                if (ModelAsVisualElementM.VisualData.AbsPos.X != value)
                {
                    var maxWidth = 1980;

                    value = Math.Max(0, value);
                    value = Math.Min(maxWidth - Width, value);
                    ModelAsVisualElementM.VisualData.SetAbsPosX(value);
                    RaisePropertyChanged("AbsLeft");
                    RaisePropertyChanged("LeftPropertyGrid");
                }
            }
        }

        /// <summary>
        /// Returns the absolute top position of the item in the canvas.
        /// </summary>
        public virtual double AbsTop
        {
            get { return ModelAsVisualElementM.VisualData.AbsPos.Y; }
            set
            {
                // Same clamping as AbsLeft on the vertical axis, between 0 and 1440 minus Height;
                // with Height 80, a request of 1400 stores 1360, and TopPropertyGrid is raised
                // alongside AbsTop.
                if (ModelAsVisualElementM.VisualData.AbsPos.Y != value)
                {
                    var maxHeight = 1440;

                    value = Math.Max(0, value);
                    value = Math.Min(maxHeight - Height, value);
                    ModelAsVisualElementM.VisualData.SetAbsPosY(value);
                    RaisePropertyChanged("AbsTop");
                    RaisePropertyChanged("TopPropertyGrid");
                }
            }
        }

        /// <summary>
        /// Backed by the dynamic property IDP_Width; the cast assumes the stored value is a double,
        /// and OnPropertyChanging below snaps and clamps requested IDP_Width values.
        /// </summary>
        public virtual double Width
        {
            get { return (double)this["IDP_Width"]; }
            set { this["IDP_Width"] = value; }
        }

        /// <summary>
        /// Backed by the dynamic property IDP_Height, read as a double; OnPropertyChanging applies
        /// the vertical limits to requested values.
        /// </summary>
        public virtual double Height
        {
            get { return (double)this["IDP_Height"]; }
            set { this["IDP_Height"] = value; }
        }

        /// <summary>
        /// Returns a point with the absolute left and absolute top.
        /// </summary>
        public Point AbsPos { get { return new Point(AbsLeft, AbsTop); } }

        /// <summary>
        /// Returns a vector that represents the center of the item in the canvas.
        /// </summary>
        public Vector Center { get { return new Vector(AbsLeft + Width / 2, AbsTop + Height / 2); } }

        /// <summary>
        /// Returns the bounding box of this item in canvas coordinates.
        /// </summary>
        public Rect BoundingBox { get { return new Rect(AbsLeft, AbsTop, Width, Height); } }

        /// <summary>
        /// Returns a bounding box of this item to the closest grid node coordinates (floored left and top, ceiling bottom and right).
        /// </summary>
        public virtual Rect BoundingBoxExpanded
        {
            get
            {
                // The left and top edges are floored and the right and bottom edges ceiled
                // separately, so width and height span the snapped edges rather than being snapped
                // themselves. If the helpers snap to multiples of 20, AbsLeft 35 with Width 50
                // gives left 20 and right edge 100, so the width is 80.
                var left = MathUtils.FloorToSquareSize(this.AbsLeft);
                var top = MathUtils.FloorToSquareSize(this.AbsTop);
                var width = MathUtils.CeilingToSquareSize(this.AbsLeft + this.Width) - left;
                var height = MathUtils.CeilingToSquareSize(this.AbsTop + this.Height) - top;
                return new Rect(left, top, width, height);
            }
        }

        /// <summary>
        /// Returns the Z-Index of this item or 
        /// a value determining the z-index in a canvas.
        /// </summary>
        public virtual int ZIndex
        {
            get
            {
                // Previews sit above everything (3), and selected items sit above unselected ones
                // (2 against 1); OnPropertyChanged raises ZIndex whenever IsSelected changes so
                // the canvas can restack.
                if (IsPreview)
                    return 3;

                if (IsSelected)
                    return 2;

                return 1;
            }
        }

        public SheetVM ParentSheetVM
        {
            // Walks up the parent chain on every access; the result is null when the element is
            // not placed under a sheet.
            get { return GetFirstAncestorAs<SheetVM>(); }
        }

        public SchemeVM ParentSchemeVM
        {
            get { return GetFirstAncestorAs<SchemeVM>(); }
        }

        public virtual bool IsMoveable
        {
            // Requires both the Moveable flag on the library definition and write permission;
            // OnPropertyChanged re-raises this when CanWrite or IsReadOnly change.
            get { return ModelAsVisualElementM.GetDefinition().IsFlag(Flags.Moveable) && CanWrite; }
        }

        public bool IsResizeable
        {
            // Requires the Resizeable flag on the definition together with write permission, and
            // is re-raised on the same property changes as IsMoveable.
            get { return ModelAsVisualElementM.GetDefinition().IsFlag(Flags.Resizeable) && CanWrite; }
        }

        public virtual bool IsOverlappable
        {
            get { return true; }
        }

        public override ImageSource Icon
        {
            get
            {
                // Uses the definition's own icon and falls back to the generic item icon when the
                // model has no definition.
                var elementObjectM = ModelAsVisualElementM.GetDefinition();
                if (elementObjectM != null)
                    return elementObjectM.GetIcon();
                return Branding.Icon_Item_16;
            }
        }

        public override string DefaultNameIDS
        {
            get
            {
                // Returns the definition's display name as the naming resource, or the key
                // IDS_Item when there is no definition.
                var elementObjectM = ModelAsElementObjectM.GetDefinition();
                if (elementObjectM != null)
                    return elementObjectM.DisplayName;
                return "IDS_Item";
            }
        }

        public string AddressLabel
        {
            get
            {
                // Only logical elements of log type SDBusElement that carry IDP_Slave_Address get
                // a label, built from the localized IDS_Address text, a colon and the address
                // value; every other element gets an empty string.
                if (LogicalElementVM != null && LogicalElementVM.IsLogTypeOf("SDBusElement") && LogicalElementVM.HasDynamicProperty("IDP_Slave_Address"))
                {
                    return LocalizationMgr.GetString("IDS_Address") + ": " + LogicalElementVM["IDP_Slave_Address"];
                }
                return "";
            }
        }

        public IEnumerable<VisualChildItemVM> ChildrenArray
        {
            get
            {
                // Keeps only the direct visual child items whose InstanceId names a children array
                // category of this element's definition; IsChildFromChildrenArray lists the cases
                // that yield none.
                return ChildrenVMReadOnly.OfType<VisualChildItemVM>().Where(IsChildFromChildrenArray);
            }
        }

        public string InstanceId { get { return ModelAsVisualElementM.InstanceId; } }

        /// <summary>
        /// Cast with as, so the result is null when the model is of another type.
        /// </summary>
        public VisualElementM ModelAsVisualElementM { get { return Model as VisualElementM; } }

        /// <summary>
        /// Returns the runtime type of this instance, so derived view models report their own
        /// class.
        /// </summary>
        public Type DataType { get { return GetType(); } }
        #endregion

        #region Interfaces

        #region IHitTestable -------------------------------------------------------------------

        public override bool CanHitTest
        {
            // Hit testing follows the library Selectable flag, the same flag that IsSelected
            // consults.
            get { return ModelAsVisualElementM.GetDefinition().IsFlag(Flags.Selectable); }
        }

        #endregion

        #region ISelectable
        public override bool IsHighlighted
        {
            get
            {
                // Unreadable elements never show as highlighted, whatever value the base holds.
                if (!CanRead) return false;

                return base.IsHighlighted;
            }
            set
            {
                base.IsHighlighted = value;
            }
        }

        public override bool IsSelected
        {
            get
            {
                // The selection state lives on the logical element when one is attached, so all
                // visual elements of one logical element select together. A logical element that
                // is selected still reports false here when this visual element's definition lacks
                // the Selectable flag.
                bool isSelected = LogicalElementVM != null ? LogicalElementVM.IsSelected : base.IsSelected;

                if (LogicalElementVM != null && isSelected && !ModelAsElementObjectM.GetDefinition().IsFlag(Flags.Selectable))
                    return false;

                return isSelected;
            }
            //deselect only if CanRead is false
            //select without Flags.Selectable -> select parent
            set
            {
                // Selecting a non-selectable element is redirected to the parent only when the
                // parent is itself a visual element; otherwise the request is dropped. Because
                // CanRead && value is false for an unreadable element, such an element can only be
                // deselected.
                if (value && !ModelAsVisualElementM.GetDefinition().IsFlag(Flags.Selectable))
                {
                    if (ParentVM is VisualElementVM)
                        ParentVM.IsSelected = true;
                    return;
                }

                bool val = CanRead && value;
                if (LogicalElementVM != null)
                    LogicalElementVM.IsSelected = val;
                else
                    base.IsSelected = val;
            }
        }

        /// <summary>
        /// Selection logic elsewhere works on the logical element, which is null for purely visual
        /// items.
        /// </summary>
        public override ISelectionObj LogicalSelection { get { return LogicalElementVM; } }
        #endregion

        #region IDropTargetProvider

        public SchemeTypeM TargetScheme
        {
            get
            {
                // Reads and writes the model's DropTarget directly, with no undo recording or
                // change notification.
                return ModelAsVisualElementM.DropTarget;
            }
            set
            {
                ModelAsVisualElementM.DropTarget = value;
            }
        }
        #endregion

        #endregion

        #region Type checks

        public bool IsDevice
        {
            get
            {
                return LogicalElementVM is LogicalDeviceVM;
            }
        }

        public bool IsMaster
        {
            get
            {
                // Each device type check tests for LogicalDeviceVM before casting, so a missing
                // logical element or any other kind answers false.
                return LogicalElementVM is LogicalDeviceVM && ((LogicalDeviceVM)LogicalElementVM).DevType == LogicalDeviceTypeM.Master;
            }
        }

        public bool IsSlave
        {
            get
            {
                return LogicalElementVM is LogicalDeviceVM && ((LogicalDeviceVM)LogicalElementVM).DevType == LogicalDeviceTypeM.Slave;
            }
        }

        public bool IsComplex
        {
            get
            {
                return LogicalElementVM is LogicalDeviceVM && ((LogicalDeviceVM)LogicalElementVM).DevType == LogicalDeviceTypeM.Complex;
            }
        }

        public bool IsDecentralSlave
        {
            get
            {
                // Delegates to the device's own IsDecentralSlave flag; non-device elements answer
                // false.
                return LogicalElementVM is LogicalDeviceVM && ((LogicalDeviceVM)LogicalElementVM).IsDecentralSlave;
            }
        }

        public bool IsMasterOrComplexDev
        {
            // True for masters and complex devices; false for slaves and for elements without a
            // device.
            get { return IsMaster || IsComplex; }
        }

        // Terminals and  safe peripherals can be represented as peripherals
        public bool IsPeripheral
        {
            get
            {
                // Delegates to the logical element's IsPeripheral and answers false when none is
                // attached.
                return LogicalElementVM != null && LogicalElementVM.IsPeripheral;
            }
        }

        public bool IsOutputPeripheral
        {
            get
            {
                // The log type check applies only to logical items; other logical element kinds
                // answer false.
                return LogicalElementVM is LogicalItemVM && ((LogicalItemVM)LogicalElementVM).IsLogTypeOf("OutputPeripheral");
            }
        }

        public bool IsTerminal
        {
            get
            {
                // Only logical items can be terminals here; other kinds and missing logical
                // elements answer false.
                return LogicalElementVM is LogicalItemVM && ((LogicalItemVM)LogicalElementVM).IsTerminal;
            }
        }

        public bool IsTerminalIn
        {
            get
            {
                // Decided by the exact runtime type of the logical element, either an input
                // terminal or an output terminal.
                return LogicalElementVM is LogicalTerminalInVM;
            }
        }

        public bool IsTerminalOut
        {
            get
            {
                return LogicalElementVM is LogicalTerminalOutVM;
            }
        }

        public bool IsSDBusGroup
        {
            get
            {
                return LogicalElementVM != null && LogicalElementVM.IsLogTypeOf("SDBusGroupPeripheral");
            }
        }

        public bool IsEncoder
        {
            get
            {
                return LogicalElementVM != null && LogicalElementVM.IsLogTypeOf("EncoderPeripheral");
            }
        }

        public bool IsEncoderCombination
        {
            get
            {
                // Profile blocks count as encoder combinations as well.
                return LogicalElementVM != null && (LogicalElementVM.IsLogTypeOf("EncoderCombination") || LogicalElementVM.IsLogTypeOf("ProfileBlock"));
            }
        }

        public override bool IsInBadState
        {
            get
            {
                // A logical element decides the bad state on its own; the base state is consulted
                // only when none is attached.
                if (LogicalElementVM != null)
                    return LogicalElementVM.IsInBadState;

                return base.IsInBadState;
            }
        }

        #endregion

        #region Connection

        public virtual List<ConnectionVM> ConnectionsVM
        {
            get
            {
                // Collects connections from connectors anywhere in the subtree, not only from
                // direct children, and removes duplicates because several connectors can share one
                // connection.
                return GetAllConnectors().Where(obj => obj.ConnectionVM != null)
                                         .Select(obj => obj.ConnectionVM).Distinct().ToList();
            }
        }

        public virtual List<VisualElementVM> ConnectedElements
        {
            get
            {
                // Follows the logical connection graph and maps each neighbour to its visual
                // element on a scheme of the same type as this element's parent scheme; neighbours
                // without such a visual element are skipped and duplicates dropped. ParentSchemeVM
                // is dereferenced, so a parent scheme is needed whenever a logical element is set.
                var result = new List<VisualElementVM>();
                if (LogicalElementVM != null)
                {
                    foreach (LogicalElementVM connected in LogicalElementVM.ConnectedElementsVM)
                    {
                        VisualElementVM visE = connected.GetVisualElementForSchemeType(ParentSchemeVM.SchemeType);

                        if (visE != null && !result.Contains(visE))
                        {
                            result.Add(visE);
                        }
                    }
                }
                return result;
            }
        }

        public virtual List<VisualElementVM> ConnectedElementsByConnection
        {
            get
            {
                // Works from the drawn connections instead of the logical graph, gathering the
                // elements each connection reports and removing duplicates with Distinct.
                var connectedElems = new List<VisualElementVM>();
                ConnectionsVM.ForEach(obj => connectedElems.AddRange(obj.ConnectedElements));
                connectedElems = connectedElems.Distinct().ToList();
                return connectedElems;
            }
        }

        public List<VisualElementVM> TerminalOtherSide
        {
            get
            {
                var result = new List<VisualElementVM>();

                // For an input terminal, returns the visual terminals of its logical
                // output-terminal children; for an output terminal, returns the visual terminal of
                // its logical input-terminal parent. Non-terminals get an empty list.
                if (IsTerminal)
                {
                    LogicalTerminalInVM termIn = LogicalElementVM as LogicalTerminalInVM;

                    if (termIn != null)
                    {
                        result.AddRange(termIn.TerminalOutChildren.Select(obj => obj.VisualTerminalOut));
                    }

                    LogicalTerminalOutVM termOut = LogicalElementVM as LogicalTerminalOutVM;

                    if (termOut != null)
                    {
                        termIn = termOut.ParentVM as LogicalTerminalInVM;
                        if (termIn != null)
                        {
                            result.Add(termIn.VisualTerminalIn);
                        }
                    }
                }

                return result;
            }
        }

        #endregion
        #region HelpKeyword
        public override string HelpKeyword
        {
            get
            {
                // Falls back to the logical element's keyword only when the base keyword is null
                // or empty.
                var helpKeyword = base.HelpKeyword;
                if (string.IsNullOrEmpty(helpKeyword) && LogicalElementVM != null)
                    return LogicalElementVM.HelpKeyword;
                return helpKeyword;
            }
        }
        #endregion HelpKeyword

        #region SupportedChildTypes
        public override Type[] SupportedChildTypes
        {
            get
            {
                // A new array is built on each call; only visual child items are accepted as
                // children.
                return new Type[] { typeof(VisualChildItemVM) };
            }
        }
        #endregion SupportedChildTypes
        #region ITraceable

        /// <summary>
        /// Only elements on functional, group or fast channel sheets can be traced.
        /// </summary>
        public bool CanBeTraced
        {
            get
            {
                // With no parent sheet, default(SchemeTypeM) is compared, so the answer then
                // depends on whether that default is one of the three listed types.
                var scheme = ParentSheetVM;
                var schemeType = scheme != null ? scheme.SchemeType : default(SchemeTypeM);
                return schemeType == SchemeTypeM.Functional || schemeType == SchemeTypeM.Groups || schemeType == SchemeTypeM.FastChannel;
            }
        }

        /// <summary>
        /// Returns all traceable elements following this (Downstream).
        /// </summary>
        public virtual IEnumerable<ITraceable> ForwardTraces
        {
            get
            {
                // Starts from the distinct connections on this element's output connectors and
                // asks each for its real input connectors; intermediate connectors passed on the
                // way are gathered in middleConnectors. Elements are taken from the owners of the
                // non-intermediate connectors, and the result is the union of all connectors and
                // those elements.
                var middleConnectors = new List<VisualConnectorVM>();
                var outConns = (from ConnectionVM c in
                                    (from VisualConnectorVM c in GetConnectors(false, false)
                                     select c.ConnectionVM).NotNullAndDistinct().ToList()
                                select c.GetRealInConnectors(true, null, true, null, middleConnectors)).SelectMany(list => list).ToList();

                var otherElems = (from c in outConns.Except(middleConnectors).ToList()
                                  select c.ParentVM as VisualElementVM).NotNullAndDistinct().ToList();

                return outConns.Union(otherElems);
            }
        }

        /// <summary>
        /// Returns all traceable elements before this (Upstream).
        /// </summary>
        public virtual IEnumerable<ITraceable> BackwardTraces
        {
            get
            {
                // Mirror of ForwardTraces: input connectors lead to each connection's real output
                // connector, null results and intermediate connectors are removed, and the owners
                // of the remaining connectors are added to the result.
                var middleConnectors = new List<VisualConnectorVM>();
                var inConns = (from ConnectionVM c in
                                   (from VisualConnectorVM c in GetConnectors(true, false)
                                    select c.ConnectionVM).NotNullAndDistinct().ToList()
                               select c.GetRealOutConnector(null, true, null, middleConnectors)).NotNull().ToList().Except(middleConnectors).ToList();

                var otherElems = (from c in inConns select c.ParentVM as VisualElementVM).NotNullAndDistinct().ToList();

                return inConns.Union(otherElems);
            }
        }
        #endregion

        #region IFilterable
        public override bool IsHiddenInBrowserByFilter
        {
            get
            {
                // Reads from the logical element when present; the setter writes to the logical
                // element and always to the model as well, so both stay in step.
                return LogicalElementVM != null ? LogicalElementVM.IsHiddenInBrowserByFilter : Model.IsHiddenInBrowserByFilter;
            }
            set
            {
                if (LogicalElementVM != null)
                {
                    LogicalElementVM.IsHiddenInBrowserByFilter = value;
                }
                Model.IsHiddenInBrowserByFilter = value;
            }
        }

        public override string LibraryIdForBrowser
        {
            get
            {
                // The browser shows the logical element's library id when one is attached.
                return LogicalElementVM != null ? LogicalElementVM.LibraryIdForBrowser : base.LibraryIdForBrowser;
            }
        }

        #endregion

        #region Base class overrides
        #region User Rights
        public override bool GetCanRead(User user)
        {
            // A right is granted only when both the logical element (if attached) and the base
            // check allow it; without a logical element, the own part counts as granted. Read,
            // write and link follow this rule.
            bool selfCanRead;
            if (LogicalElementVM != null)
                selfCanRead = LogicalElementVM.GetCanRead(user);
            else
                selfCanRead = true;
            bool supCanRead = base.GetCanRead(user);
            return selfCanRead && supCanRead;
        }

        public override bool GetCanWrite(User user)
        {
            // Write permission combines the logical element's answer and the base answer with a
            // logical and.
            bool selfCanWrite;
            if (LogicalElementVM != null)
                selfCanWrite = LogicalElementVM.GetCanWrite(user);
            else
                selfCanWrite = true;
            bool supCanWrite = base.GetCanWrite(user);
            return selfCanWrite && supCanWrite;
        }

        public override bool GetCanLink(User user)
        {
            // Link permission is combined the same way as read and write.
            bool selfCanLink;
            if (LogicalElementVM != null)
                selfCanLink = LogicalElementVM.GetCanLink(user);
            else
                selfCanLink = true;
            bool supCanWrite = base.GetCanLink(user);
            return selfCanLink && supCanWrite;
        }

        public override void SetCanRead(User user, bool value)
        {
            // Rights are written to the logical element when present and then not to the base, so
            // the visual element's own stored rights stay unchanged while it has a logical
            // element.
            if (LogicalElementVM != null)
                LogicalElementVM.SetCanRead(user, value);
            else
                base.SetCanRead(user, value);
        }

        public override void SetCanWrite(User user, bool value)
        {
            if (LogicalElementVM != null)
                LogicalElementVM.SetCanWrite(user, value);
            else
                base.SetCanWrite(user, value);
        }

        public override void SetCanLink(User user, bool value)
        {
            if (LogicalElementVM != null)
                LogicalElementVM.SetCanLink(user, value);
            else
                base.SetCanLink(user, value);
        }
        #endregion
        #endregion

        #region Public Methods

        public virtual void SetFinalPosition(Point? pos = null)
        {
            // A null pos keeps the current coordinates and only snaps them to the grid; the
            // AbsLeft and AbsTop setters then clamp the results to the canvas range.
            AbsLeft = IsRoundedToGrid
                 ? MathUtils.RoundToSquareSize(pos != null ? pos.Value.X : AbsLeft)
                 : pos != null ? pos.Value.X : AbsLeft;
            AbsTop = IsRoundedToGrid
                ? MathUtils.RoundToSquareSize(pos != null ? pos.Value.Y : AbsTop)
                : pos != null ? pos.Value.Y : AbsTop;
        }

        public void IsValid()
        {
        }

        /// <summary>
        /// Previews report false; every other element reports true regardless of the view passed
        /// in.
        /// </summary>
        public virtual bool OnContentLoaded(UIElement ownerV)
        {
            if (IsPreview)
                return false;
            return true;
        }

        public override ElementObjectVM GetElementObjectFromPropertyPath(string path, out string restPath, bool showAssert)
        {
            // Paths starting with LogicalParent. are resolved against a logical element, and paths
            // starting with VisualParent. against the visual parent; any other path goes to the
            // base. For example, LogicalParent.IDP_X resolves IDP_X on the logical element, with
            // the prefix removed.
            if (path.IndexOf("LogicalParent.", StringComparison.InvariantCulture) == 0)
            {
                // Uses this element's own logical element, or else that of the nearest visual
                // ancestor that has one.
                var logical = LogicalElementVM ?? GetFirstAncestorAs<VisualElementVM>(false, visE => visE.LogicalElementVM != null)?.LogicalElementVM;

                if (logical != null)
                {
                    var rest = path.Substring("LogicalParent.".Length);
                    // A path that is exactly LogicalParent. names no object, so null is returned
                    // with a null rest path.
                    if (string.IsNullOrEmpty(rest))
                    {
                        restPath = null;
                        return null;
                    }
                    return logical.GetElementObjectFromPropertyPath(rest, out restPath, showAssert);
                }

                // When no logical element is found anywhere up the chain, the unchanged path is
                // handed to the parent element object.
                var parentElementObjectVM = ParentVM as ElementObjectVM;
                if (parentElementObjectVM != null)
                    return parentElementObjectVM.GetElementObjectFromPropertyPath(path, out restPath, showAssert);

                restPath = null;
                return null;
            }

            if (path.IndexOf("VisualParent.", StringComparison.InvariantCulture) == 0)
            {
                var parentElementObjectVM = ParentVM as ElementObjectVM;
                if (parentElementObjectVM == null)
                {
                    restPath = null;
                    return null;
                }
                // Only a visual parent consumes the VisualParent. prefix; a non-visual parent
                // receives the full path unchanged.
                if (parentElementObjectVM is VisualElementVM)
                {
                    var rest = path.Substring("VisualParent.".Length);
                    if (string.IsNullOrEmpty(rest))
                    {
                        restPath = null;
                        return null;
                    }
                    return parentElementObjectVM.GetElementObjectFromPropertyPath(rest, out restPath, showAssert);
                }

                return parentElementObjectVM.GetElementObjectFromPropertyPath(path, out restPath, showAssert);

            }

            return base.GetElementObjectFromPropertyPath(path, out restPath, showAssert);
        }

        public override List<PropertyDescriptor> GetPropertyGridProperties()
        {
            //collection of property descriptors for PropertyGrid
            if (LogicalElementVM != null)
            {
                // Logical properties come first and visual ones after; when one side is null or
                // empty, the other list is returned as it is, without copying.
                List<PropertyDescriptor> logList = LogicalElementVM.GetPropertyGridProperties();
                List<PropertyDescriptor> visList = base.GetPropertyGridProperties();
                if (logList == null || logList.Count == 0)
                    return visList;
                if (visList == null || visList.Count == 0)
                    return logList;
                List<PropertyDescriptor> result = new List<PropertyDescriptor>();
                result.AddRange(logList);
                result.AddRange(visList);
                return result;
            }
            return base.GetPropertyGridProperties();
        }


        public override ElementObjectVM GetPropertyOwner(string propertyName)
        {
            // The visual element's own properties take precedence, and the logical element is
            // asked only when the base finds no owner.
            var propertyOwner = base.GetPropertyOwner(propertyName);
            if (propertyOwner != null)
                return propertyOwner;

            return LogicalElementVM != null ? LogicalElementVM.GetPropertyOwner(propertyName) : null;
        }

        public override BaseProperty GetPropertyFromPropertyPath(string path, out ElementObjectVM owner, bool showAssert)
        {
            // Same order as GetPropertyOwner: base first, then the logical element.
            var baseProperty = base.GetPropertyFromPropertyPath(path, out owner, showAssert);
            if (baseProperty != null)
                return baseProperty;

            return LogicalElementVM != null ? LogicalElementVM.GetPropertyFromPropertyPath(path, out owner, showAssert) : null;
        }

        public override object GetValueFromPropertyPath(string path, out ElementObjectVM owner, out string dynamicPropertyName, bool showAssert)
        {
            // Both lookups are called with showAssert false, regardless of the argument; when
            // neither finds a value, both out parameters are set to null before returning.
            var baseProperty = base.GetValueFromPropertyPath(path, out owner, out dynamicPropertyName, false);
            if (baseProperty != null)
                return baseProperty;

            if (LogicalElementVM != null)
                return LogicalElementVM.GetValueFromPropertyPath(path, out owner, out dynamicPropertyName, false);

            owner = null;
            dynamicPropertyName = null;
            return null;
        }

        public IEnumerable<VisualConnectorVM> GetAllConnectors()
        {
            // Searches the whole subtree, so connectors inside child items are included.
            var items = new List<ObjectVM>();
            GetAllDescendants(items, child => child is VisualConnectorVM);
            return items.Cast<VisualConnectorVM>();
        }

        public bool IsExistChildrenArray(bool isInput, string type, Orientation? location = null)
        {
            // True when at least one children array on this element or its descendants matches the
            // direction, type and location filters.
            return GetConnectorChildrenArrayProperties(isInput, type, location).Any();
        }

        public bool AddConnectorsToChildrenArray(ref List<ObjectVM> addedConnectors, int number, bool? isInput, string type = null, Orientation? location = null)
        {
            // Walks the matching arrays in order, and each call to AddedItemToChildrenArray adds
            // number items to that array. The count check runs only between arrays, so it stops
            // further arrays but doesn't split number across them. The method returns true in
            // every case.
            var childrenArrayProperties = GetConnectorChildrenArrayProperties(isInput, type, location).ToList();
            foreach (var tuple in childrenArrayProperties)
            {
                if (addedConnectors.Count >= number)
                    break;

                var owner = tuple.Item2;
                var itemM = owner.ModelAsVisualElementM;
                AddedItemToChildrenArray(owner, itemM, ref addedConnectors, number, tuple.Item1 as ChildrenArrayCategory);
            }
            return true;
        }

        public IEnumerable<Tuple<BaseCategory, VisualElementVM>> GetConnectorChildrenArrayProperties(bool? isInput, string type, Orientation? location = null)
        {
            var result = new List<Tuple<BaseCategory, VisualElementVM>>();
            // Each matching array is returned together with the visual element that owns it, so
            // callers can add children to the right owner.
            var defLibraryElement = ModelAsElementObjectM.GetDefinition() as LibraryElement;

            if (defLibraryElement != null)
            {
                // Only arrays whose associated library object is one of these three connector ids
                // are considered.
                var connListChildInstId = new List<string> { "ID_Base_Connector", "ID_Base_Connector_With_Label", "ID_Base_Connector_Terminal" };
                var assocLibArray = defLibraryElement.GetChildrenArrayForAssociatedLibraryObjectId(connListChildInstId).OfType<ChildrenArrayCategory>();

                foreach (var childrenArray in assocLibArray)
                {
                    var found = true;
                    foreach (var name in childrenArray.OverrideProps)
                    {
                        // An array whose override fixes the direction opposite to isInput is
                        // excluded; a null isInput accepts both directions.
                        if (isInput != null && name.PropertyId == "IDP_BaseConnector_Inp_Out" &&
                            ((isInput.Value && name.NewValue as String == "Output") || (isInput.Value == false && name.NewValue as String == "Input")))
                        {
                            found = false;
                            continue;
                        }
                        // A type filter excludes arrays whose overridden connector type is a
                        // different string; arrays that don't override the type pass.
                        if (type != null && name.PropertyId == "IDP_BaseConnector_Type" && name.NewValue is string && name.NewValue as string != type)
                        {
                            found = false;
                        }
                    }
                    // A location filter compares against the array's own edge location; a null
                    // location accepts every edge.
                    if (location != null && childrenArray.Location != location.Value)
                    {
                        found = false;
                    }
                    if (found)
                    {
                        result.Add(new Tuple<BaseCategory, VisualElementVM>(childrenArray, this));
                    }
                }
            }

            // Child visual elements are searched recursively, and each reports itself as the owner
            // in its tuples.
            foreach (var c in ChildrenVMReadOnly.OfType<VisualElementVM>())
            {
                result.AddRange(c.GetConnectorChildrenArrayProperties(isInput, type));
            }

            return result;
        }

        public bool IsOverlappingWith(VisualElementVM anotherVisualBaseItemVM)
        {
            // An element never overlaps its own ancestors or descendants, and a null argument
            // never overlaps.
            if (anotherVisualBaseItemVM == null || IsDescendantOf(anotherVisualBaseItemVM) || anotherVisualBaseItemVM.IsDescendantOf(this))
                return false;

            // For disjoint boxes, Rect.Intersect gives Rect.Empty, whose size is negative
            // infinity, so the test below fails. The intersection must exceed 5 in both
            // directions: boxes at X 0 and 96, each 100 wide, share only 4 and do not count as
            // overlapping.
            var intersection = Rect.Intersect(BoundingBox, anotherVisualBaseItemVM.BoundingBox);

            return intersection.Width > 5 && intersection.Height > 5;
        }

        public void AlignPositionAccToConnectors()
        {
            var connectors = new List<ObjectVM>();
            GetAllDescendants(connectors, c => c is VisualConnectorVM);

            // A left connector closer than 24 to the left canvas edge pushes the element 24 to the
            // right, rounded up to the grid; the next three checks do the same for the top, right
            // and bottom edges, with the right and bottom limits at 1980 minus 24 and 1440 minus
            // 24.
            if (connectors.OfType<VisualConnectorVM>().Any(c => c.Orientation == Orientation.Left && c.AbsLeft < 24))
            {
                AbsLeft = MathUtils.CeilingToSquareSize(AbsLeft + 24);
            }

            if (connectors.OfType<VisualConnectorVM>().Any(c => c.Orientation == Orientation.Top && c.AbsTop < 24))
            {
                AbsTop = MathUtils.CeilingToSquareSize(AbsTop + 24);
            }

            if (connectors.OfType<VisualConnectorVM>().Any(c => c.Orientation == Orientation.Right && c.AbsLeft > (1980 - 24)))
            {
                AbsLeft = MathUtils.FloorToSquareSize(AbsLeft - 24);
            }

            if (connectors.OfType<VisualConnectorVM>().Any(c => c.Orientation == Orientation.Bottom && c.AbsTop > (1440 - 24)))
            {
                AbsTop = MathUtils.FloorToSquareSize(AbsTop - 24);
            }

        }

        public List<ObjectVM> GetConnectors(bool onlyWithAutoPosition = false)
        {
            // Inputs are listed first and outputs second; the flag is passed on as the
            // onlyFromChildrenArrays argument of the overload below.
            var result = GetConnectors(true, onlyWithAutoPosition);
            var result2 = GetConnectors(false, onlyWithAutoPosition);
            result.AddRange(result2);
            return result;
        }

        public List<ObjectVM> GetConnectors(bool isInput, bool onlyFromChildrenArrays)
        {
            // Searches the whole subtree for connectors of the requested direction, and can be
            // limited to those whose InstanceId belongs to a children array.
            var items = new List<ObjectVM>();
            if (onlyFromChildrenArrays)
            {
                GetAllDescendants(items, child => child is VisualConnectorVM && (child as VisualConnectorVM).IsInput == isInput
                    && IsChildFromChildrenArray(child as VisualConnectorVM));
            }
            else
            {
                GetAllDescendants(items, child => child is VisualConnectorVM && (child as VisualConnectorVM).IsInput == isInput);
            }

            return items;
        }

        public void RefreshConnectorsAbsolutePos()
        {
            // Used after moves and resizes so that each descendant connector republishes its
            // absolute position to its bindings.
            var items = new List<ObjectVM>();
            GetAllDescendants(items, child => child is VisualConnectorVM);

            foreach (var itm in items.OfType<VisualConnectorVM>())
            {
                itm.RaiseAbsolutePosChanged();
            }
        }

        public void DeleteUnusedConnectors(Predicate<VisualConnectorVM> match = null)
        {
            // Only connectors without a connection are candidates, and match can narrow them
            // further; a null match deletes all of them.
            var connrs = GetAllConnectors().Where(connr => connr.ConnectionVM == null);
            foreach (var conn in connrs)
            {
                if (match == null || match(conn))
                    conn.DoDelete();
            }
        }

        public virtual void AdjustConnectionsToConnectors()
        {
            // Skipped while the connection mover is dragging and while the document is opening.
            if (ConnectionItemMover.Singleton.IsMoving)
                return;

            if (DocumentVM.IsOpening)
                return;

            // Each distinct connection model is audited once, even when several of this element's
            // connectors share it; then every connected connector republishes its position.
            var connectors = GetAllConnectors().Where(obj => obj.ConnectionVM != null).ToList();
            connectors.Select(obj => obj.ConnectionVM.ModelAsConnectionM).Distinct().ToList().ForEach(iter => iter.Audit());
            connectors.ForEach(obj => obj.RaiseAbsolutePosChanged());
        }

        public virtual void Disconnect()
        {
            var outConnectors = new List<ObjectVM>();
            // Connections on output connectors are deleted whole.
            GetAllDescendants(outConnectors, child => child is VisualConnectorVM && !((VisualConnectorVM)child).IsInput);
            foreach (var connr in outConnectors.OfType<VisualConnectorVM>())
            {
                if (connr.ModelAsConnector.ConnectionM != null)
                    connr.ModelAsConnector.ConnectionM.Delete();
            }

            var inConnectors = new List<ObjectVM>();
            GetAllDescendants(inConnectors, child => child is VisualConnectorVM && ((VisualConnectorVM)child).IsInput);
            // For input connectors, only the segment attached to the connector is deleted from its
            // connection.
            foreach (var connr in inConnectors.OfType<VisualConnectorVM>())
            {
                if (connr.ModelAsConnector.ConnectionM != null)
                {
                    var segments = new List<IConItem>();
                    segments.Add(connr.ModelAsConnector.Segment);
                    connr.ModelAsConnector.ConnectionM.Delete(segments);
                }
            }
        }

        public void UpdateChildrenAndConnectorPositions(bool isRecurrent = false)
        {
            // Lays out the children arrays first, so the connector positions refreshed afterwards
            // reflect the new layout.
            PositionChildrenArrayItems();
            RefreshConnectorsAbsolutePos();
            if (isRecurrent)
            {
                // isRecurrent reaches only the direct child visual elements; they are called with
                // the default false, so the recursion stops there.
                foreach (var child in ChildrenVMReadOnly.OfType<VisualElementVM>())
                {
                    child.UpdateChildrenAndConnectorPositions();
                }
            }
        }

        public override void RefreshState(bool iterateOverChildren = true)
        {
            // A logical element in bad state marks this element bad and skips the base refresh,
            // including the walk over its children.
            if (LogicalElementVM != null && LogicalElementVM.IsInBadState)
            {
                IsInBadState = true;
                return;
            }

            base.RefreshState(iterateOverChildren);
        }

        public override void OnLoaded()
        {
            // After base loading, the children array layout and connector positions are brought in
            // line with the loaded data.
            base.OnLoaded();
            UpdateChildrenAndConnectorPositions();
        }

        public override void UpdateMyPropertyGrid()
        {
            base.UpdateMyPropertyGrid();

            // The document-wide property grid is refreshed only while this element is selected,
            // since only then does it show this element.
            if (IsSelected)
            {
                var doc = RootDocument;
                if (doc != null)
                    doc.UpdatePropertyGrid();
            }
        }

        public void RaiseIsFiltered()
        {
            // Raises IsFiltered without going through the IsFiltered setter and without undo
            // recording.
            RaisePropertyChangedNoUndo("IsFiltered");
        }

        #endregion

        #region Overridables

        public override bool OverrideProperty(ElementObjectVM childElementObjectVM, PropertyOverrideXmlData propertyOverrideXmlData)
        {
            // The visual element tries first, and the logical element is asked only when the base
            // doesn't handle the override.
            if (base.OverrideProperty(childElementObjectVM, propertyOverrideXmlData))
            {
                return true;
            }
            if (LogicalElementVM != null && LogicalElementVM.OverrideProperty(childElementObjectVM, propertyOverrideXmlData))
            {
                return true;
            }
            return false;
        }
        public override bool CanHaveNewName(string newName, out string errorMessage)
        {
            // When a logical element is attached, it alone decides whether a name is allowed,
            // matching Name, which is stored there.
            if (LogicalElementVM != null)
                return LogicalElementVM.CanHaveNewName(newName, out errorMessage);

            return base.CanHaveNewName(newName, out errorMessage);
        }

        public virtual void OnTraceForward(List<String> trackedElements)
        {
            // Elements outside functional, group and fast channel sheets end the trace at once;
            // every traced element is selected.
            if (!CanBeTraced)
                return;

            if (!IsSelected)
                IsSelected = true;

            // Ids of elements already visited are kept as strings in this list, so connections
            // that loop back do not trace forever.
            if (trackedElements == null)
                trackedElements = new List<String>();
            //outgoing connectors
            var middleConnectors = new List<VisualConnectorVM>();
            // Outgoing connectors are normally the outputs; a VisualTerminalInVM uses its input
            // connectors instead, and the real input connectors beyond each connection are
            // gathered, with intermediate ones added to middleConnectors.
            var outConns =
                (from ConnectionVM c in
                    (from VisualConnectorVM c in GetConnectors(this is VisualTerminalInVM, false)
                     select c.ConnectionVM).NotNullAndDistinct().ToList()
                 select c.GetRealInConnectors(true, null, true, null, middleConnectors)).SelectMany(list => list).ToList();

            // Only owners of non-intermediate connectors are traced further as elements.
            var otherElems = (from c in (outConns.Except(middleConnectors)).ToList()
                              select c.ParentVM as VisualElementVM).NotNullAndDistinct().ToList();

            // Automatic connection selection is suspended while connectors are traced, and the
            // previous value is restored at the end, so nested trace calls keep the outer setting.
            bool beforeVal = VisualItemVM.SuspendConnectionAutoSelection;
            VisualItemVM.SuspendConnectionAutoSelection = true;
            // For an input terminal, the first of its connectors is removed from the list of
            // connectors to trace.
            if (this is VisualTerminalInVM)
            {
                VisualConnectorVM firstConnector = GetAllConnectors().FirstOrDefault();
                if (outConns.Contains(firstConnector))
                {
                    outConns.Remove(firstConnector);
                }
            }
            // Connectors themselves are traced before the elements beyond them.
            outConns.ForEach(c => c.OnTraceForward(trackedElements));

            // An element is added to the list before its own trace runs, so a cycle back to it is
            // stopped.
            foreach (var visualElement in otherElems)
            {
                if (!trackedElements.Contains(visualElement.Id.ToString()))
                {
                    trackedElements.Add(visualElement.Id.ToString());
                    visualElement.OnTraceForward(trackedElements);
                }
            }

            VisualItemVM.SuspendConnectionAutoSelection = beforeVal;
        }

        public virtual void OnTraceBackward(List<String> trackedElements)
        {
            // Backward trace follows the same rules as OnTraceForward: only traceable sheets, and
            // every reached element is selected.
            if (!CanBeTraced)
                return;

            if (!IsSelected)
                IsSelected = true;
            if (trackedElements == null)
                trackedElements = new List<String>();
            //ingoing connectors
            var middleConnectors = new List<VisualConnectorVM>();
            // Incoming connectors are the inputs, except on a VisualTerminalOutVM, which uses its
            // output connectors.
            var inConns = (from VisualConnectorVM c in GetConnectors(!(this is VisualTerminalOutVM), false)
                           select c).ToList();
            // Each distinct connection yields its real output connector, and intermediate
            // connectors found on the way go to middleConnectors.
            var inCon = (from ConnectionVM c in
                             (from VisualConnectorVM c in inConns
                              select c.ConnectionVM).NotNullAndDistinct().ToList()
                         select
                             c.GetRealOutConnector(null, true, null, middleConnectors)).ToList();
            // The intermediate connectors are placed first, so they are traced along with the real
            // output connectors.
            inCon.InsertRange(0, middleConnectors);

            // Intermediate connectors are removed again before their owners are taken, so only
            // owners of real output connectors become further elements.
            var otherElems = (from c in (inCon.Except(middleConnectors)).ToList()
                              select c.ParentVM as VisualElementVM).NotNullAndDistinct().ToList();

            // This element's own incoming connectors go in front, giving the order: own
            // connectors, intermediate connectors, real output connectors.
            inCon.InsertRange(0, inConns);

            bool val = VisualItemVM.SuspendConnectionAutoSelection;
            VisualItemVM.SuspendConnectionAutoSelection = true;
            inCon.ForEach(c => c.OnTraceBackward(trackedElements));
            foreach (var visualElement in otherElems)
            {
                // Elements whose name contains Axis are not traced further backward.
                if (visualElement.Name.Contains("Axis"))
                    continue;

                if (!trackedElements.Contains(visualElement.Id.ToString()))
                {
                    trackedElements.Add(visualElement.Id.ToString());
                    visualElement.OnTraceBackward(trackedElements);
                }
            }

            VisualItemVM.SuspendConnectionAutoSelection = val;
        }

        protected override bool GetLogicalDynamicProperty(string propertyName, bool withUnit, bool valueValidation, bool tooltip, ref object value)
        {
            // Lookup order is the logical view model first, then the logical model held by the
            // visual model. The flags pick a suffixed property, in the order withUnit,
            // valueValidation, tooltip: for IDP_X with withUnit true, the value of IDP_X_WITH_UNIT
            // is returned.
            var itemM = ModelAsVisualElementM;

            // first check for dynamic property in self
            if (LogicalElementVM != null)
            {
                if (LogicalElementVM.ElementData.Property(propertyName) != null)
                {
                    // Existence is checked on the base name, but the value is read from the
                    // suffixed name chosen by the flags.
                    if (withUnit)
                        value = LogicalElementVM[propertyName + "_WITH_UNIT"];
                    else if (valueValidation)
                        value = LogicalElementVM[propertyName + "_VALUE_VALIDATION"];
                    else if (tooltip)
                        value = LogicalElementVM[propertyName + "_TOOLTIP"];
                    else
                        value = LogicalElementVM[propertyName];
                    return true;
                }
            }

            // Fallback for when no logical view model is attached, or when it does not carry the
            // property.
            if (itemM.LogicalElementM != null)
            {
                if (itemM.LogicalElementM.ElementData.Property(propertyName) != null)
                {
                    if (withUnit)
                        value = itemM.LogicalElementM[propertyName + "_WITH_UNIT"];
                    else if (valueValidation)
                        value = itemM.LogicalElementM[propertyName + "_VALUE_VALIDATION"];
                    else if (tooltip)
                        value = itemM.LogicalElementM[propertyName + "_TOOLTIP"];
                    else
                        value = itemM.LogicalElementM[propertyName];
                    return true;
                }
            }

            return false;
        }

        protected override bool ChangeLogicalDynamicProperty(string propertyName, object value)
        {
            // Writes the value to the logical element when it defines the property; otherwise
            // returns false so the caller can handle the property elsewhere.
            if (LogicalElementVM != null)
            {
                if (LogicalElementVM.ElementData.Property(propertyName) != null)
                {
                    LogicalElementVM[propertyName] = value;

                    var prop = (BaseProperty)LogicalElementVM.GetProperty(propertyName);

                    // An active property whose id contains ! is also pushed down to matching
                    // children of a logical group.
                    if (prop.IsActive() && prop.Id.Contains("!"))
                    {
                        // The reference name is the part of the id before the first ! with Group_
                        // removed, so an id of Group_Speed!1 gives Speed.
                        string refName = prop.Id.Split('!')[0].Replace("Group_", "");
                        string szChildName = prop.OriginalChildName;

                        if (LogicalElementVM is LogicalGroupVM)
                        {

                            foreach (var child in LogicalElementVM.ChildrenVM)
                            {
                                if (child is LogicalItemVM)
                                {
                                    // The child name is resolved through getCurrentChildrenName
                                    // before each comparison.
                                    szChildName = ((LogicalGroupVM)LogicalElementVM).getCurrentChildrenName(szChildName);

                                    // A child matches by its browser name alone or by its browser
                                    // name followed by a space and its default name number.
                                    if (!szChildName.Equals(child.BrowserName) && !szChildName.Equals(child.BrowserName + " " + ((LogicalItemVM)child).DefaultNameNumber))
                                        continue;

                                    ((LogicalItemVM)child)[refName] = value;
                                }
                            }
                        }
                    }
                    return true;
                }
            }

            return false;
        }

        protected override void BeforeDelete()
        {
            // Connections are removed before deletion completes, and the element leaves the
            // document's visual item observer when it has a root document.
            base.BeforeDelete();
            Disconnect();
            var doc = RootDocument;
            if (doc != null)
                doc.UnregisterFromVisualItemObserver(this);
        }

        protected override void BeforeDetach()
        {
            // Detaching also removes every connection on this element's connectors.
            base.BeforeDetach();
            Disconnect();
        }

        protected override IEnumerable<IContextMenuItemVM> GetContextMenu(bool isForBrowser, bool deleteAllSelected)
        {
            // Built as an iterator, so the entries are produced only when the menu is enumerated;
            // the help entry appears only when a keyword exists.
            var helpKeyword = HelpKeyword;
            if (!String.IsNullOrEmpty(helpKeyword))
            {
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Help"), ApplicationCommands.Help) { CommandParameter = helpKeyword };
            }

            yield return new ContextMenuSeparatorItemVM();

            // A signal trace submenu with forward and backward entries, each passing this element
            // as the command parameter and showing the command's key gesture.
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Signal_Trace"), new[]
                {
                    new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Signal_Trace_Forward"), Commands.TraceForwardCommand,
                                          keyGestureText:Commands.TraceForwardCommand.Gesture.DisplayString)
                        {CommandParameter = this},

                    new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Signal_Trace_Backward"), Commands.TraceBackwardCommand,
                                          keyGestureText:Commands.TraceBackwardCommand.Gesture.DisplayString)
                        {CommandParameter = this}
                });

            yield return new ContextMenuSeparatorItemVM();

            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_ShowLibraryDescription"), ShowLibraryDescriptionCommand);

            yield return new ContextMenuSeparatorItemVM();

            // The base menu entries follow after the separator.
            foreach (var item in base.GetContextMenu(isForBrowser, deleteAllSelected))
                yield return item;

        }

        private FrameworkElement GetLibraryDecriptionContent()
        {
            // Prefers the description of the canvas item's logical element, then the canvas item's
            // own library object, and uses this element's library object only when there is no
            // canvas item.
            var canvasItem = MyCanvasItemVM;
            if (canvasItem != null)
            {
                if (MyCanvasItemVM.LogicalElementVM != null)
                {
                    return MyCanvasItemVM.LogicalElementVM.GetLibraryObjectVM().DescriptionContent;
                }
                return canvasItem.GetLibraryObjectVM().DescriptionContent;
            }
            return GetLibraryObjectVM().DescriptionContent;
        }

        #endregion

        #region Private Methods

        #region Change Notifications
        protected override void OnPropertyChanged(string propertyName)
        {
            // Everything after the base call is skipped during undo or redo, so children arrays
            // are not resized again while history is replayed.
            base.OnPropertyChanged(propertyName);

            if (UndoRoot.Current.IsUndoingOrRedoing)
                return;

            // IsMoveable depends on CanWrite, so it is re-raised here.
            if (propertyName == "CanWrite")
            {
                RaisePropertyChanged("IsMoveable");
            }

            var defLibraryElement = ModelAsElementObjectM.GetDefinition() as LibraryElement;
            // if the property value is changed create or remove the children regarding to a child array with associated property
            if (defLibraryElement != null)
            {
                // Resizing runs only when the changed property is a children array count and
                // currently holds an int.
                if (defLibraryElement.HasChildrenArrayForAssocProperty(propertyName) && this[propertyName] is int)
                {
                    // Example: a count of 5 with 3 existing children whose InstanceId equals the
                    // array id adds 2 new ones, and a count of 1 with 3 existing children removes
                    // 2.
                    var size = (int)this[propertyName];
                    foreach (var chArray in defLibraryElement.GetChildrenArrayForAssocProperty(propertyName).OfType<ChildrenArrayCategory>())
                    {
                        int childNumber = 0;

                        // Counts the direct children created from this array, matched by
                        // InstanceId.
                        foreach (var ch in ChildrenVMReadOnly)
                        {
                            if (ch is ElementObjectVM && (((ElementObjectVM)ch).ModelAsElementObjectM.InstanceId == chArray.Id))
                            {
                                ++childNumber;
                            }
                        }
                        if (size > childNumber)
                        {
                            var added = new List<ObjectVM>();
                            AddedItemToChildrenArray(this, ModelAsVisualElementM, ref added, size - childNumber, chArray);
                        }
                        else if (size < childNumber)
                        {
                            var newChildrenNumber = childNumber; //the number of children with desired array id
                            // Each pass removes one child, scanning the children from the end, so
                            // the most recently positioned array members go first.
                            for (var i = childNumber; i > size; --i)
                            {
                                //remove the last child from the children array
                                foreach (var child in ChildrenVMReadOnly.Reverse())
                                {
                                    // A connector child is disconnected before it is deleted;
                                    // children from other arrays are skipped.
                                    if (child is VisualConnectorVM)
                                    {
                                        if ((((VisualConnectorVM)child).Model as VisualConnectorM).InstanceId != chArray.Id)
                                            continue;

                                        (child as VisualConnectorVM).Disconnect();
                                        child.DoDelete();
                                        --newChildrenNumber;
                                        break;
                                    }
                                    else if (child.Model is VisualChildItemM && (child.Model as VisualChildItemM).InstanceId == chArray.Id)
                                    {
                                        // A child item is disconnected through every connector in
                                        // its subtree before it is deleted.
                                        var connectorsOfChild = new List<ObjectVM>();
                                        child.GetAllDescendants(connectorsOfChild, obj => obj is VisualConnectorVM);
                                        foreach (var conn in connectorsOfChild)
                                        {
                                            (conn as VisualConnectorVM).Disconnect();
                                        }
                                        child.DoDelete();
                                        --newChildrenNumber;
                                        break;
                                    }
                                }
                            }
                        }

                        // The logical element refreshes its state after any change in the number
                        // of children.
                        if (size != childNumber && LogicalElementVM != null)
                            LogicalElementVM.RefreshState();
                    }
                }
            }

            if (UndoRoot.Current.IsUndoingOrRedoing)
                return;

            if (propertyName == "CanWrite")
            {
                RaisePropertyChanged("IsResizeable");
            }

            // Only one of the following reactions runs per change; a position change refreshes
            // connector positions only when the element sits under a sheet.
            if (propertyName == "IsSelected")
            {
                RaisePropertyChanged("ZIndex");
            }
            else if (propertyName == "AbsLeft" || propertyName == "AbsTop")
            {
                if (GetFirstAncestorAs<SheetVM>() != null)
                {
                    RefreshConnectorsAbsolutePos();
                }
            }
            else if (propertyName == "IsReadOnly")
            {
                // A change of IsReadOnly can change both move and resize permission, so both are
                // re-raised.
                RaisePropertyChanged("IsMoveable");
                RaisePropertyChanged("IsResizeable");
            }
        }

        protected override void OnDynamicPropertyChanged(string propertyName)
        {
            base.OnDynamicPropertyChanged(propertyName);

            // A size change outside undo or redo re-audits connections; during replay only the
            // connector positions are refreshed, and only when the element is on a sheet.
            if (propertyName == "IDP_Width" || propertyName == "IDP_Height")
            {
                var scheme = GetFirstAncestorAs<SheetVM>();
                // Outside undo or redo, the attached connections are audited and redrawn through
                // AdjustConnectionsToConnectors.
                if (!UndoRoot.Current.IsUndoingOrRedoing)
                {
                    AdjustConnectionsToConnectors();
                }
                else if (scheme != null)
                    RefreshConnectorsAbsolutePos();
            }
            else
            {
                // For other properties, connections are re-audited when the property drives a
                // children array that already has at least one connector child.
                var defLibraryElement = ModelAsVisualElementM.GetDefinition() as LibraryElement;
                if (defLibraryElement != null)
                {
                    if (!UndoRoot.Current.IsUndoingOrRedoing)
                    {
                        var childrenArrayCategories = defLibraryElement.GetChildrenArrayForAssocProperty(propertyName).OfType<ChildrenArrayCategory>();
                        bool hasInputs = false;
                        bool hasOutputs = false;
                        foreach (var childrenArrayC in childrenArrayCategories)
                        {
                            // Only the first matching connector of each array is inspected, to
                            // learn whether the array has any connector at all.
                            var connectors = ChildrenVMReadOnly.OfType<VisualConnectorVM>().Where(c => c.InstanceId == childrenArrayC.Id);

                            foreach (var conn in connectors)
                            {
                                if (conn.IsInput)
                                {
                                    hasInputs = true;
                                    break;
                                }
                                hasOutputs = true;
                                break;
                            }
                        }

                        if (hasInputs || hasOutputs)
                            AdjustConnectionsToConnectors();
                    }
                }
                // A change of IDP_HighActive refreshes the functional output table.
                if (propertyName == "IDP_HighActive")
                {
                    MainVM.Singleton.FunctionalOutputTableVM.Refresh();
                }
            }
        }

        protected override void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
        {
            base.OnPropertyChanging(propertyName, originalValue, ref newValue);
            // The new width is snapped to the grid when IsRoundedToGrid and then limited. The
            // branches are exclusive: with AbsLeft 1900 and a requested 120, the width becomes 80,
            // and the minimum checks are not applied to that result.
            if (propertyName == "IDP_Width")
            {
                var tempWidth = IsRoundedToGrid ? MathUtils.RoundToSquareSize((double)newValue) : (double)newValue;
                //otherwise the newValue is not equal to <value> in GetSetProperty
                if (Math.Abs(tempWidth - (double)newValue) > 0.00001)
                    newValue = tempWidth;
                // The right edge may not pass 1980.
                if (AbsLeft + (double)newValue > 1980.0)
                {
                    newValue = 1980.0 - AbsLeft;
                }
                else if (IsRoundedToGrid && (double)newValue < 60.0)
                {
                    // Snapped elements are at least 60 wide; unsnapped ones are held at the
                    // property's cached minimum instead.
                    newValue = 60.0;
                }
                else if ((double)newValue < ((PropertyFloat)GetDynamicProperty("IDP_Width")).MinimumCache)
                {
                    newValue = ((PropertyFloat)GetDynamicProperty("IDP_Width")).MinimumCache;
                }
            }
            else if (propertyName == "IDP_Height")
            {
                // Same sequence for the height: snap, keep the bottom edge within 1440, then apply
                // the minimum of 60 for snapped elements or the cached minimum otherwise.
                var tempHeight = IsRoundedToGrid ? MathUtils.RoundToSquareSize((double)newValue) : (double)newValue;
                //otherwise the newValue is not equal to <value> in GetSetProperty
                if (Math.Abs(tempHeight - (double)newValue) > 0.00001)
                    newValue = tempHeight;
                if (AbsTop + (double)newValue > 1440.0)
                {
                    newValue = 1440.0 - AbsTop;
                }
                else if (IsRoundedToGrid && (double)newValue < 60.0)
                {
                    newValue = 60.0;
                }
                else if ((double)newValue < ((PropertyFloat)GetDynamicProperty("IDP_Height")).MinimumCache)
                {
                    newValue = ((PropertyFloat)GetDynamicProperty("IDP_Height")).MinimumCache;
                }
            }
        }

        protected override void OnChildrenChanged(NotifyCollectionChangedAction action, IEnumerable<ObjectVM> oldItems, IEnumerable<ObjectVM> newItems)
        {
            base.OnChildrenChanged(action, oldItems, newItems);
            // Any change to the child collection lays out the children arrays again.
            PositionChildrenArrayItems();
        }


        #endregion

        #region FixVisualData Migration/Upgrade

        protected override void ChildrenArrayChildNumberFix()
        {
            // Runs only for visual items and visual child items from the library, and only for
            // arrays whose child count may vary.
            var defLibraryElement = ModelAsVisualElementM.GetDefinition() as LibraryElement;
            if (defLibraryElement != null
             && (defLibraryElement is LibraryVisualItem || defLibraryElement is LibraryVisualChildItem))
            {
                foreach (var childrenArray in defLibraryElement.GetAllChildrenArrayCategories())
                {
                    int currentChildNumber = 0;
                    bool varyingChildCount = false;
                    BaseProperty childrenNumberProperty = null;
                    if (childrenArray.GetChildNumber(this.Model, ref currentChildNumber, ref varyingChildCount, ref childrenNumberProperty))
                    {
                        if (varyingChildCount)
                        {
                            var actualChildCount = 0;
                            foreach (var ch in ChildrenArray)
                            {
                                if (ch.InstanceId == childrenArray.Id)
                                    ++actualChildCount;
                            }
                            // Acts when the count stored for the array differs from the number of
                            // children actually present with that array id.
                            if (currentChildNumber != actualChildCount)
                            {
                                var numberProp = childrenNumberProperty as PropertyInt;
                                if (numberProp != null)
                                {
                                    // Remembered so the number property can be reset to default
                                    // afterwards when it was using the default before.
                                    bool usesDefaultValue = numberProp.IsUsedDefaultValue();

                                    numberProp.ValueInt = actualChildCount;
                                    this[childrenArray.ChildrenNumber] = currentChildNumber;
                                    if (usesDefaultValue)
                                        numberProp.ResetToDefaultValue();
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override bool DoMigrate()
        {
            // Stops and reports false when the base migration fails or the model has no library
            // definition.
            if (!base.DoMigrate())
                return false;

            var defLibraryElement = ModelAsVisualElementM.GetDefinition() as LibraryElement;
            if (defLibraryElement == null)
                return false;

            //Migrate
            // Case 1: In an instance element all in library defined children, which are grouped in no children list, can be found (or added)
            // Case 2: In an instance element each array children has the right number of children instances  (or adjusted)
            // Case 3: In an instance element the array children instances leaf children have the right relative position (or adjusted)

            var childrenCategories = defLibraryElement.GetAllChildCategories();
            // The exact type check keeps array categories and other derived categories out of the
            // plain child categories.
            var noArrayCats = childrenCategories.Where(c => c.GetType() == typeof(ChildCategory));
            var arrayCats = childrenCategories.OfType<ChildrenArrayCategory>();
            foreach (var childCat in noArrayCats)
            {
                // A plain category child missing from the instance is recreated from its category.
                var categoryChild = ChildrenVM.FirstOrDefault(ch => childCat.Id == ((ElementObjectM)ch.Model).InstanceId);
                if (categoryChild == null)
                {
                    AddChildrenFromCategory(childCat);
                }
            }
            foreach (var arrayCat in arrayCats)
            {
                var arrayId = arrayCat.Id;
                //all children of the current array instance
                var arrItems = ChildrenVM.Where(child => arrayId == ((ElementObjectM)child.Model).InstanceId).ToList();

                int childN = 0;
                bool varying = false;
                BaseProperty numberProperty = null;
                // Children are added only when the required count is known, nonzero, not varying
                // and differs from the current count.
                if (arrayCat.GetChildNumber(Model, ref childN, ref varying, ref numberProperty))
                {
                    //case: not enough children, create (doesn't matter if varying)
                    if (arrItems.Count != childN && !varying && childN != 0)
                    {
                        AddChildrenFromCategory(arrayCat);
                    }
                }
            }

            //Now fixing errors in wrong array or orphan children
            //Case 1: The array wich originated the children does not exist anymore, children can be deleted
            //Case 2: A different library array defines a default child, which should be deleted

            var currentChildrenCategories = defLibraryElement.GetAllChildCategories();

            // ToList takes a snapshot, so deleting children does not change the sequence being
            // looped over; a child whose InstanceId matches no category is deleted.
            foreach (var childVM in ChildrenVM.OfType<VisualElementVM>().ToList())
            {
                if (currentChildrenCategories.All(c => c.Id != childVM.ModelAsVisualElementM.InstanceId))
                {
                    childVM.DoDelete();
                }
            }
            //set the correct relative position of children
            foreach (var childVM in ChildrenVM.OfType<VisualChildItemVM>().Where(ch => !IsChildFromChildrenArray(ch)))
            {
                // First assumes a category exists for each remaining non-array child.
                var childCat = childrenCategories.First(c => c.Id == childVM.ModelAsVisualElementM.InstanceId);
                var hasChanged = false;
                Vector newPos = childVM.RelPosInParent;
                // A coordinate that already matches keeps its current value in newPos, so only
                // the differing axis is changed.
                if (childVM.RelPosInParent.X != childCat.VisualData.RelPosInParent.X)
                {
                    hasChanged = true;
                    newPos = new Vector(childCat.VisualData.RelPosInParent.X, newPos.Y);
                }
                if (childVM.RelPosInParent.Y != childCat.VisualData.RelPosInParent.Y)
                {
                    hasChanged = true;
                    newPos = new Vector(newPos.X, childCat.VisualData.RelPosInParent.Y);
                }
                if (hasChanged)
                {
                    childVM.RelPosInParent = newPos;
                    // After a child moves, every distinct connection on its connectors is audited
                    // so the drawn lines follow the new position.
                    childVM.GetAllConnectors().Select(con => con.ConnectionVM).NotNullAndDistinct().ForEach(c => c.ModelAsConnectionM.Audit());
                }
            }
            return true;
        }

        #endregion

        private void PositionChildrenArrayItems()
        {
            // Each edge is laid out separately; children with another orientation value are
            // ignored.
            PositionChildrenArrayItems("Top");
            PositionChildrenArrayItems("Bottom");
            PositionChildrenArrayItems("Left");
            PositionChildrenArrayItems("Right");
        }

        private void PositionChildrenArrayItems(string orientation)
        {
            // Collects the children array items whose orientation property equals this edge's
            // name.
            var childArrayItemsAtOrientation = new List<VisualChildItemVM>();
            foreach (var child in ChildrenArray)
            {
                if (child.HasDynamicProperty("IDP_ChildrenArrayProp_Orientation")
                    && child.ModelAsElementObjectM.Property("IDP_ChildrenArrayProp_Orientation").IsEqualValue(orientation))
                {
                    childArrayItemsAtOrientation.Add(child);
                }
            }

            if (childArrayItemsAtOrientation.Count == 0)
                return;

            // By default, n items leave equal gaps of 1/(n+1) at both ends and between them.
            double pos = 1.0 / (childArrayItemsAtOrientation.Count + 1);
            var padding = pos;
            // Padding properties can replace the start and end gaps: top and bottom padding for
            // the left and right edges, left and right padding for the top and bottom edges.
            if (orientation == "Left" || orientation == "Right")
            {
                if (HasDynamicProperty("IDP_Padding_Top"))
                {
                    pos = (double)this["IDP_Padding_Top"];
                }
                if (HasDynamicProperty("IDP_Padding_Bottom"))
                {
                    padding = (double)this["IDP_Padding_Bottom"];
                }
            }
            else
            {
                if (HasDynamicProperty("IDP_Padding_Left"))
                {
                    pos = (double)this["IDP_Padding_Left"];
                }
                if (HasDynamicProperty("IDP_Padding_Right"))
                {
                    padding = (double)this["IDP_Padding_Right"];
                }
            }

            double increment;
            // A single item is always centred at 0.5, whatever the padding.
            if (childArrayItemsAtOrientation.Count == 1)
            {
                pos = 0.5;
                increment = 0;
            }
            else
            {
                // For three items without padding properties, the start and end gaps are 0.25 and
                // the step is (1 - 0.25 - 0.25) / 2 = 0.25, giving positions 0.25, 0.5 and 0.75.
                increment = (1 - pos - padding) / (childArrayItemsAtOrientation.Count - 1);
            }

            int iOrigIdx = 0;
            foreach (var item in childArrayItemsAtOrientation)
            {
                //Get this items position
                double calcPos = pos + iOrigIdx * increment;

                //Get this items offset from the parent's edge
                double intOffset = 0;
                // The offset moves the item inward from its edge; it is 0 when the property is
                // absent.
                if (item.HasDynamicProperty("IDP_ChildrenArrayProp_Offset"))
                {
                    intOffset = (double)item["IDP_ChildrenArrayProp_Offset"];
                }

                //Handle fixed position if it is defined, overriding the calculated position
                if (item.HasDynamicProperty("IDP_Fixed_Position"))
                {
                    //Get if this item has fixed position
                    double fixedPosition = (double)item["IDP_Fixed_Position"];
                    // A fixed position of 0 or more replaces the calculated one; a negative value
                    // keeps the even spacing.
                    if (fixedPosition >= 0)
                    {
                        calcPos = fixedPosition;
                    }
                }

                //Position the item
                if (orientation == "Left")
                {
                    // On left and right edges the spread runs along Y and the offset along X, with
                    // right-edge items measured from 1 inward; top and bottom edges swap the axes.
                    item.RelPosInParent = new Vector(intOffset, calcPos);
                }
                else if (orientation == "Right")
                {
                    item.RelPosInParent = new Vector(1 - intOffset, calcPos);
                }
                else if (orientation == "Top")
                {
                    item.RelPosInParent = new Vector(calcPos, intOffset);
                }
                else if (orientation == "Bottom")
                {
                    item.RelPosInParent = new Vector(calcPos, 1 - intOffset);
                }

                iOrigIdx++;
            }
            // Reached only when this edge has at least one item; connections are then re-audited
            // to follow the moved connectors.
            AdjustConnectionsToConnectors();
        }

        private bool IsChildFromChildrenArray(VisualChildItemVM childVM)
        {
            // Answers false when there is no library definition, when it is not fully parsed, when
            // it declares no children arrays, or when the child has no InstanceId.
            var defLibraryElement = ModelAsVisualElementM.GetDefinition() as LibraryElement;
            if (defLibraryElement == null)
                return false;

            string includeXmlErrors = null;
            // The parse check runs on every call, and ChildrenArray and connector queries call
            // this method for each child.
            if (!SafePlcApi.Current.LibraryProvider.IsFullyParsed(defLibraryElement, ref includeXmlErrors, true))
                return false;

            var catArrIds = defLibraryElement.GetChildrenArrayCategoriesIds();
            if (catArrIds == null || !catArrIds.Any())
                return false;

            var childInstanceId = childVM.ModelAsVisualElementM.InstanceId;
            if (String.IsNullOrEmpty(childInstanceId))
                return false;
            // A child belongs to an array when its InstanceId equals one of the definition's array
            // category ids.
            if (catArrIds.Contains(childInstanceId))
            {
                return true;
            }
            return false;
        }

        private void AddedItemToChildrenArray(VisualElementVM owner, VisualElementM itemM, ref List<ObjectVM> added,
           int number, ChildrenArrayCategory childCategoryArray)
        {
            // Adds number items to the given array of owner; an item that can't be created is
            // skipped and not counted in added.
            for (int i = 0; i < number; ++i)
            {
                // The model item is created by the owner's model, then wrapped in a view model
                // whose parent is owner.
                var objVM = ObjectVM.CreateInstance(itemM.AddOneItemFromChildrenArray(childCategoryArray), owner);
                if (objVM == null)
                    continue;

                // Attached before the property update, so override handling runs with the item
                // already in the owner's children.
                owner.AttachChild(objVM);
                added.Add(objVM);

                if (objVM is ElementObjectVM)
                {
                    ((ElementObjectVM)objVM).UpdateProperties();
                    owner.UpdatePropertyOverridesForChild((ElementObjectVM)objVM);
                }

                var connectors = new List<ObjectVM>();
                // Connectors inside the new item, and the item itself when it is a connector, are
                // collected for the logical element.
                objVM.GetAllDescendants(connectors, obj => obj.Model is VisualConnectorM);

                if (objVM is VisualConnectorVM)
                {
                    connectors.Add(objVM);
                }

                foreach (var connr in connectors.OfType<VisualConnectorVM>())
                {
                    // Connectors are handed to the logical element of the element this method runs
                    // on, which may differ from owner.
                    if (LogicalElementVM != null)
                        LogicalElementVM.HandleConnector(connr);
                }
            }
        }

        private void ShowLibraryDescriptionExecute()
        {
            // Shows a message box when no description exists; otherwise the library view displays
            // the content.
            var content = GetLibraryDecriptionContent();
            if (content == null)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_NoLibraryDescription"));
            }
            else
            {
                SafePlcApi.Current.MainVM.LibraryVM.SetDescriptionContent(content);
            }
        }

        private bool AddChildrenFromCategory(ChildCategory childCat)
        {
            // Returns false without adding anything when the category's library object is not a
            // LibraryElement.
            var libraryObject = SafePlcApi.Current.LibraryProvider.GetLibraryObject(childCat.LibraryObjectId);
            if (!(libraryObject is LibraryElement))
                return false;

            // The category creates the child models on this model; each becomes a view model
            // parented here and is attached with the true flag.
            childCat.AddChildToObjectM(SafePlcApi.Current.LibraryProvider, null,
                    ModelAsVisualElementM).Select(i => ObjectVM.CreateInstance(i, this)).ForEach(vm => AttachChild(vm, true));

            return true;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Builds preview view models without a document, so no active master device is used and
        /// nothing is added to the logical tree.
        /// </summary>
        public static IEnumerable<ObjectVM> CreateItemPreviewViewModel(string defId, Point mousePoint, SchemeTypeM target)
        {
            //Takes the click point and returns the visual items which are passed to SafePlcApi.Current.ClipboardProvider.Paste
            return CreateItemViewModel(defId, mousePoint, target, true, null);
        }
        public static IEnumerable<ObjectVM> CreateItemViewModel(string defId, Point mousePoint, SchemeTypeM target, DocumentVM docVM)
        {
            //Takes the click point and returns the visual items which are passed to SafePlcApi.Current.ClipboardProvider.Paste
            double x = mousePoint.X;
            double y = mousePoint.Y;
            var mousePointVec = new Point(x, y);
            return CreateItemViewModel(defId, mousePointVec, target, false, docVM);
        }
        private static IEnumerable<ObjectVM> CreateItemViewModel(string defId, Point mousePoint, SchemeTypeM target, bool bPreview, DocumentVM docVM)
        {
            // Returns null when nothing was created, so callers must handle null as well as an
            // empty list.
            var instances = ElementObjectM.CreateInstances(defId, mousePoint, target, bPreview, null, null, null, docVM != null ? docVM.ActiveMasterDevice : null);
            if (instances == null || !instances.Any())
                return null;

            var items = new List<ObjectVM>();
            foreach (var obj in instances.OfType<ObjectM>())
            {
                var netM = obj as NetworkM;
                if (netM != null)
                {
                    // Networks are returned only for real insertion, and never for previews.
                    if (!bPreview)//i.e. we will later add it explicitly to logical tree
                        items.Add(CreateInstance(obj));
                    continue;
                }

                var logM = obj as LogicalElementM;
                if (logM != null)
                {
                    //Add the visual descendants
                    var visuals = new List<VisualItemVM>();
                    foreach (var visM in (obj as LogicalElementM).VisualElementsM)
                    {
                        // Each visual model of the logical element gets its own view model; only
                        // visual item view models are kept.
                        var visVM = CreateInstance(visM, null, null, bPreview);
                        if (visVM is VisualItemVM)
                        {
                            visuals.Add(visVM as VisualItemVM);
                        }
                    }

                    //add this to logical tree, creates also visual connections
                    if (!bPreview)
                    {
                        // For real insertion, the logical element is added to the document's
                        // logical tree, and its visuals are returned only when that succeeds.
                        if (docVM.LogicalTreeVM.AddLogicalElement(obj as LogicalElementM, visuals))
                        {
                            items.AddRange(visuals);
                        }
                    }
                    else
                    {
                        items.AddRange(visuals);
                    }

                    continue;
                }

                // Any other model is kept only when it becomes a visual element view model.
                var itemVM = CreateInstance(obj, null, null, bPreview);
                if (itemVM is VisualElementVM)
                {
                    items.Add(itemVM);
                }

            }
            return items;
        }
        #endregion
    }
    #endregion
}
