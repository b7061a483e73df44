using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.ContextMenu;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.View.Canvas.Adorners;
using System.Windows.Controls;


namespace SafePLC.MVVM.View.Canvas.Thumbs
{

    /// <summary>
    /// Thumb for moving ConPointVMs.
    /// Handles all input events from mouse for moving and connecting with the exception of Context Menus.
    /// </summary>
    internal class ConPointMoveThumb : BaseConMoveThumb
    {
        #region Private Members

        /// <summary>
        /// Fixed at construction; selects which end of the segment this thumb represents.
        /// </summary>
        readonly bool _startPnt;
        /// <summary>
        /// Non-null only when that end is a VisualConnectorM with a matching connector view model.
        /// </summary>
        readonly VisualConnectorVM _connector;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="startPnt"></param>
        public ConPointMoveThumb(ConSegmentVM dataContext, bool startPnt)
            : base(dataContext)
        {
            // Get start pnt
            _startPnt = startPnt;
            // FindResource throws if the style key is missing.
            Style = (Style)System.Windows.Application.Current.FindResource("ConPointMoveThumbStyle");
            // Check for Connector
            IConPoint conPnt = startPnt ? dataContext.ModelAsConSegmentM.StartPnt : dataContext.ModelAsConSegmentM.EndPnt;
            // Must be resolved before OnSetupCursor, which checks _connector.
            if (conPnt is VisualConnectorM)
            {
                // Set tooltip of the matching Connector.
                _connector = dataContext.Parent.Connectors.FirstOrDefault(obj => obj.ModelAsConnector == conPnt);
                if (_connector != null)
                    ToolTip = _connector.ToolTipTextID;
            }
            // May switch the thumb to connecting mode straight away, for example on connector
            // ends.
            OnSetupCursor();
        }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// Returns true if movePnt is the startPnt, False if endPnt.
        /// </summary>
        public bool IsStartPnt
        {
            get
            {
                return _startPnt;
            }
        }

        /// <summary>
        /// Returns the ConPoint that we are associated with.
        /// </summary>
        public IConPoint ModelConPoint
        {
            get
            {
                // Read from the model every time, so it follows model changes after RefreshData.
                return !IsStartPnt ? SegmentVM.ModelAsConSegmentM.EndPnt : SegmentVM.ModelAsConSegmentM.StartPnt;
            }
        }

        /// <summary>
        /// Returns the corresponding startPnt or endPnt.
        /// </summary>
        public Point Position
        {
            get
            {
                return !_startPnt ? SegmentVM.EndPnt : SegmentVM.StartPnt;
            }
        }

        /// <summary>
        /// Returns true if point is a Conpoint and is Junction.
        /// </summary>
        public bool IsJunction
        {
            get
            {
                // A missing end point counts as not a junction, rather than throwing.
                return IsStartPnt 
                           ? (SegmentVM.ModelAsConSegmentM.StartPnt != null && SegmentVM.ModelAsConSegmentM.StartPnt.IsJunction)
                           : (SegmentVM.ModelAsConSegmentM.EndPnt != null && SegmentVM.ModelAsConSegmentM.EndPnt.IsJunction);
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Sets the resoruce for this Thumb.
        /// </summary>
        /// <param name="isHighlighted"></param>
        /// <param name="isSelected"></param>
        public override void Selected(bool isHighlighted, bool isSelected)
        {
            // Highlighted takes precedence over selected when both flags are set.
            if (isHighlighted)
            {
                Style = (Style)System.Windows.Application.Current.FindResource("ConPointMoveHighlightedThumbStyle");
            }
            else if (isSelected)
            {
                Style = (Style)System.Windows.Application.Current.FindResource("ConPointMoveSelectedThumbStyle");
            }
            else
            {
                Style = (Style)System.Windows.Application.Current.FindResource("ConPointMoveThumbStyle");
            }
        }
        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Setup drag for ConnectionItemMover singleton.
        /// </summary>
        protected override bool OnSetupDrag()
        {
            // Unlike the segment thumb, no sheet is passed to the mover for point drags.
            return ConnectionItemMover.Singleton.Start(ModelConPoint, true, null);
        }

        /// <summary>
        /// Setup cursor for ConPointVMs
        /// </summary>
        protected override void OnSetupCursor()
        {
            //if we are a connector, draw the pointy finger and return
            if (_connector != null)
            {
                // don't allow it to be click/dragged
                Cursor = System.Windows.Input.Cursors.Cross;
                // Connector ends can only start connections, never be moved.
                _dragMode = false;
                return;
            }
            // Rigid, read-only or Network-sheet points keep the default cursor and stay in drag
            // mode, though SetupDrag still rejects Network sheets.
            if (ModelConPoint != null && !ModelConPoint.IsRigid && !SegmentVM.IsReadOnly && SegmentVM.Parent.ConnectionManagerVM.GetFirstAncestorAs<SheetVM>().SchemeType != SchemeTypeM.Network)
            {
                // Redundant points behave like connectors: cross cursor, connect only.
                if (ModelConPoint is ConPointM && ((ConPointM)ModelConPoint).IsRedundant)
                {
                    Cursor = System.Windows.Input.Cursors.Cross;
                    _dragMode = false;
                }
                else  
                {
                    Cursor = System.Windows.Input.Cursors.SizeAll;
                }
            }
        }

        /// <summary>
        /// Adds a Junction to this ConSegmnentVM.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<IContextMenuItemVM> GetContextMenuItems()
        {
            // Menu order is Add Junction, separator, Delete; the parameterless item is the
            // separator.
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Add_Junction"),SegmentVM.AddJunction, Branding.Icon_AddNewSheet_16, null, null)
            {
                CommandParameter = new ConSegmentContextMenuEventArgs
                {
                    SegmentVM = SegmentVM,
                    OriginPosition = _contextMenuOrigin
                }
            };
            yield return new ContextMenuItemVM();
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Delete"), SafePLC.Core.Commands.Commands.DeleteSelectedObjectsCommand, Branding.Icon_Delete_16, null);
        }
        #endregion Protected Methods
    }
}
