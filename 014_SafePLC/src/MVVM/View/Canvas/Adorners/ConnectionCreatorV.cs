/*
 * Runs the interactive drawing of one connection on a sheet canvas. Start accepts a connector, a
 * segment end-point thumb or a segment thumb as the source. It opens an undo batch, gets a
 * ConnectionCreator from the sheet's connection manager, captures the mouse and hooks preview
 * mouse and key handlers. Mouse moves update the preview position and cursor from the highlighted
 * item and CanConnectTo. Left-button events either finish at a valid target or add an intermediate
 * point. Escape, a rejected target or a refused point end the session through Stop, which unhooks
 * everything and closes the undo batch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.View.Canvas.Thumbs;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

using WinForms = System.Windows.Forms;

namespace SafePLC.MVVM.View.Canvas.Adorners
{
    /// <summary>
    /// Holds one drawing session at a time. A non-null _conCreator means a session is active, and
    /// _ctrlV is the control that owns mouse capture and the event handlers.
    /// </summary>
    internal class ConnectionCreatorV
    {
        #region privates

        /// <summary>
        /// Created on the first read of Singleton; the constructor is protected, so all callers
        /// share this instance and its session state.
        /// </summary>
        protected static ConnectionCreatorV _singleton;
        protected ConnectionCreator _conCreator = null;
        /// <summary>
        /// A non-null value also blocks a second Start. For thumb sources this holds the element
        /// adorned by the enclosing SegmentAdorner, not the thumb itself.
        /// </summary>
        protected Control _ctrlV = null;
        protected SheetVM _sheetVM;
        /// <summary>
        /// Timestamp of the previous left-button press or release in this session. Start resets it
        /// to 0, so the first button event gets a difference of 0 and is ignored.
        /// </summary>
        protected int _mouseTimeStamp;

        #endregion

        #region constructors and singleton

        protected ConnectionCreatorV()
        {
        }

        public static ConnectionCreatorV Singleton
        {
            get
            {
                if (_singleton == null)
                    _singleton = new ConnectionCreatorV();
                return _singleton;
            }
        }

        #endregion

        #region properties

        public bool IsDrawing
        {
            get { return _conCreator != null; }
        }

        #endregion

        /// <summary>
        /// Returns false and leaves no session open if one is already running, the source is
        /// read-only, unlinkable or of another control type, or the sheet is not writable. pnt
        /// defaults to (0,0) and is handed to GetCreatorFor.
        /// </summary>
        public bool Start(Control ctrlV, Point pnt = new Point())
        {
            if (_ctrlV != null)
                return false;

            _mouseTimeStamp = 0;
            
            IConItem modelConItem = null;
            ConnectionManagerM conManager = null;
            if (ctrlV is ConnectorV) 
            {
                var connector = (ConnectorV)ctrlV;
                if (connector.ConnectorVM.ConnectionVM != null)
                {
                    var conPoint = connector.ConnectorVM.ConnectionVM.ChildrenVM.FirstOrDefault();
                    // A connector whose existing connection starts with a read-only child cannot
                    // begin a new drawing.
                    if (conPoint != null && conPoint.IsReadOnly)
                        return false;
                }

                modelConItem = (IConPoint)connector.ConnectorVM.Model;

                var sheetVM = connector.ConnectorVM.GetFirstAncestorAs<SheetVM>();
                // Outside Functional, Groups and FastChannel schemes a connector may carry only
                // one connection, so an occupied connector is refused here.
                if (sheetVM.SchemeType != SchemeTypeM.Functional && sheetVM.SchemeType != SchemeTypeM.Groups && sheetVM.SchemeType != SchemeTypeM.FastChannel
                    && connector.ConnectorVM.IsOccupied)
                    return false;

                if (!connector.ConnectorVM.CanLink)
                    return false;

                _sheetVM = sheetVM;
                conManager = ((SheetM)_sheetVM.Model).ConnectionManagerM;

                _ctrlV = ctrlV;
            }
            else if (ctrlV is ConPointMoveThumb) 
            {
                var thumb = (ConPointMoveThumb)ctrlV;
                if (thumb.SegmentVM.IsReadOnly)
                    return false;

                _sheetVM = thumb.SegmentVM.Parent.ConnectionManagerVM.GetFirstAncestorAs<SheetVM>();

                var segment = thumb.SegmentVM.ModelAsConSegmentM;
                // An end-point thumb draws from the segment's start or end point, depending on
                // IsStartPnt.
                modelConItem = thumb.IsStartPnt ? segment.StartPnt : segment.EndPnt;
                conManager = segment.ConnectionM.Owner;

                // Capture and handlers go to the element adorned by the SegmentAdorner around the
                // thumb.
                var selfOrChild = ctrlV.FindParentByType<SegmentAdorner>();
                _ctrlV = selfOrChild.AdornedElement as Control;
            }
            else if (ctrlV is ConSegmentMoveThumb) 
            {
                var thumb = (ConSegmentMoveThumb)ctrlV;
                if (thumb.SegmentVM.IsReadOnly)
                    return false;

                _sheetVM = thumb.SegmentVM.Parent.ConnectionManagerVM.GetFirstAncestorAs<SheetVM>();
                
                // A segment thumb uses the whole segment as the source item.
                modelConItem = thumb.SegmentVM.ModelAsConSegmentM;
                conManager = ((ConSegmentM)modelConItem).ConnectionM.Owner;

                var selfOrChild = ctrlV.FindParentByType<SegmentAdorner>();
                _ctrlV = selfOrChild.AdornedElement as Control;
            }

            // Any other control type reaches here with modelConItem null and is refused before
            // _sheetVM is read. The fields are reset because a branch above may already have set
            // them.
            if (modelConItem == null || conManager == null || !_sheetVM.CanWrite)
            {
                _ctrlV = null;
                _sheetVM = null;
                return false;
            }

            // The batch opens before the creator exists so that all its edits undo as one step.
            // Every later path must close it: the failure branch below does so directly, and
            // otherwise Stop does.
            Undo.BeginCommandBatch("IDS_Undo_Draw_Connection");
            _sheetVM.RootDocument.ClearSelSet();
            _conCreator = conManager.GetCreatorFor(modelConItem, pnt);
            if (_conCreator == null)
            {
                Undo.EndCommandBatch();
                _ctrlV = null;
                _sheetVM = null;
                return false;
            }

            // Mouse capture keeps move and button events arriving at _ctrlV even when the pointer
            // leaves it.
            _ctrlV.FindParentByType<CanvasV>().ActionMode = ActionModes.DrawingConnectionMode;
            if (!_ctrlV.IsMouseCaptured)
                _ctrlV.CaptureMouse();
            _ctrlV.LostMouseCapture += OnLostMouseCapture;
            _ctrlV.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButton;
            _ctrlV.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButton;
            _ctrlV.PreviewMouseMove += OnPreviewMouseMove;
            // Escape and Backspace are delivered through the main view model's KeyPressed event
            // rather than the control.
            var vm = new ViewModelLocator().MainVM;
            vm.KeyPressed += OnKeyPressed;
            return true;
        }

        /// <summary>
        /// Tears down whatever Start set up. Each part is null-checked, so calling it after a
        /// partial setup only skips the missing parts. The creator is flagged Abort and disposed
        /// before its reference is cleared.
        /// </summary>
        protected void Stop(bool abort)
        {
            if (_conCreator != null)
            {
                _conCreator.Abort = true;
                _conCreator.Dispose();
                _conCreator = null;
            }

            if (_ctrlV != null)
            {
                _ctrlV.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButton;
                _ctrlV.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButton;
                _ctrlV.PreviewMouseMove -= OnPreviewMouseMove;
                // LostMouseCapture is unhooked before capture is released; otherwise
                // OnLostMouseCapture would take capture straight back.
                _ctrlV.LostMouseCapture -= OnLostMouseCapture;
                if (_ctrlV.IsMouseCaptured)
                    _ctrlV.ReleaseMouseCapture();
                _ctrlV = null;
            }

            _sheetVM = null;

            var vm = new ViewModelLocator().MainVM;
            vm.KeyPressed -= OnKeyPressed;
            // Resets the main view model's action mode and clears any cursor that
            // OnPreviewMouseMove set.
            vm.ActionMode = ActionModes.None;

            System.Windows.Input.Mouse.OverrideCursor = null;

            // Closes the undo batch opened in Start.
            Undo.EndCommandBatch();
        }

        #region Helper Functionality

        /// <summary>
        /// pnt is not read. The candidate is the first entry in the sheet's HighlightSet that
        /// yields an IConItem: a ConItemVM model, or the model of a linkable VisualConnectorVM. It
        /// must belong to another connection than the one being drawn and must not be an
        /// OffsetSegmentM.
        /// </summary>
        protected IConItem GetConItemAt(Point pnt)
        {
            IConItem conItemM = null;
            
            foreach (var item in _sheetVM.HighlightSet)
            {
                IConItem modelConItem = null;
                if (item is ConItemVM)
                    modelConItem = ((ConItemVM)item).Model as IConItem;
                else if (item is VisualConnectorVM)
                {
                    var con = (VisualConnectorVM)item;
                    if (!con.CanLink)
                        continue;

                    var parentVM = con.ParentVM;
                    modelConItem = con.Model as IConItem;
                }

                if (modelConItem != null && modelConItem.ConnectionM != _conCreator.ConnectionM && !(modelConItem is OffsetSegmentM))
                {
                    conItemM = modelConItem;
                    break;
                }
            }

            // The root document's selection set is cleared on every call, whether or not a
            // candidate was found.
            _sheetVM.RootDocument.ClearSelSet();
            return conItemM;
        }

        /// <summary>
        /// Collects the connectors of the connection being drawn into connectorVMs. It collects the
        /// target's connectors into list: those of the target's connection, or the target itself if
        /// it is a bare visual connector. Exactly one of the two groups may contain an output. For
        /// example, joining a connection that holds only inputs to an unconnected input fails with
        /// IDS_Connection_Ends_In_Output.
        /// </summary>
        public static bool CanConnectTo(IConItem conItem, out string message, ConnectionM connection, SheetVM sheetVM)
        {
            message = null;

            if (connection == null)
                return false;

            var connectionVM = sheetVM.ConnectionManagerVM.GetConnectionVM(connection);


            var connectorVMs = connectionVM.InConnectorsVM;

            if (connectionVM.OutConnectorVM != null)
            {
                connectorVMs.Add(connectionVM.OutConnectorVM);
            }

            var list = new List<VisualConnectorVM>();

            // A target that has no connection and is not a visual connector is refused with
            // message left null.
            if (conItem.ConnectionM != null)
            {
                var conVM = sheetVM.ConnectionManagerVM.GetConnectionVM(conItem.ConnectionM);

                list.AddRange(conVM.InConnectorsVM);

                if (conVM.OutConnectorVM != null)
                {
                    list.Add(conVM.OutConnectorVM);
                }
            }
            else if (conItem is VisualConnectorM)
            {
                var itemConVM = sheetVM.GetDescendantByModel((VisualConnectorM)conItem) as VisualConnectorVM;
                if (itemConVM != null)
                {
                    list.Add(itemConVM);
                }
            }
            else
                return false;
            

            var existsIn = connectorVMs.Any(iter => iter.IsInput);
            var existsOut = connectorVMs.Any(iter => !iter.IsInput);
            var existsIn2 = list.Any(iter => iter.IsInput);
            var existsOut2 = list.Any(iter => !iter.IsInput);

            if (existsOut && existsOut2)
            {
                message = LocalizationMgr.GetString("IDS_Connection_Ends_In_Input");
                return false;
            }

            if (!existsOut && !existsOut2)
            {
                message = LocalizationMgr.GetString("IDS_Connection_Ends_In_Output");
                return false;
            }

            // The one-connection rule from Start also applies to the target, but only to occupied
            // connectors that have a logical connector.
            if (sheetVM.SchemeType != SchemeTypeM.Functional && sheetVM.SchemeType != SchemeTypeM.Groups && sheetVM.SchemeType != SchemeTypeM.FastChannel)
            {
                var occupiedConnector = list.Any(iter => iter.IsOccupied && iter.LogicalConnectorVM != null);
                if (occupiedConnector)
                {
                    message = LocalizationMgr.GetString("IDS_Connector_One_Connection");
                    return false;
                }
            }

            // On each side the output connector is preferred, otherwise the first connector. The
            // choice is then mapped through getConnectorFromInputOutputParent.
            var input = connectorVMs.FirstOrDefault(obj => !obj.IsInput);

            if (input == null)
            {
                input = connectorVMs.FirstOrDefault();
            }

            input = getConnectorFromInputOutputParent(input);

            var output = list.FirstOrDefault(obj => !obj.IsInput);

            if (output == null)
            {
                output = list.FirstOrDefault();
            }

            if (output == null)
            {
                message = "Missing target connector";
                return false;
            }

            output = getConnectorFromInputOutputParent(output);

            // input or output may be null if its connector has no parent element with a logical
            // element, in which case no connection is possible.
            if (input == null || output == null)
                return false;

            // Visual-level compatibility check; its message is returned as is.
            if (!input.CanConnectWith(output, out message))
                return false;

            // When both ends have logical connectors, the logical check becomes stricter once the
            // sheet has any connection with more than one connector. In that case both directions
            // are checked against the children of the opposite logical element.
            if (input.LogicalConnectorVM != null && output.LogicalConnectorVM != null)
            {
                var connectionWithCG = (from obj in sheetVM.ConnectionManagerVM.ConnectionsVM where obj.Connectors.Count() > 1 select obj).FirstOrDefault();
                if (sheetVM.ConnectionManagerVM.ConnectionsVM.Count() > 0 && connectionWithCG != null)
                {
                    var connectorVM = (from obj in connectionWithCG.Connectors where obj.LogicalConnectorVM != null && obj.LogicalConnectorVM.ConnectorGroup != null select obj).FirstOrDefault();
                    if (connectorVM != null && connectorVM.LogicalConnectorVM != null)
                    {
                        var connectorGroup = connectorVM.LogicalConnectorVM.LinkedConnectorVM;
                    }

                    // Preset so that a failure in the two-way check below reports the
                    // connector-group text.
                    message = LocalizationMgr.GetString("IDS_Connector_Group_Cannot_Connect");

                    // Items are the children of the connector's own logical element, otherwise
                    // those of its logical connector's element, or null if neither exists.
                    var inputItems = input.LogicalElementVM != null ? input.LogicalElementVM.ChildrenVM : input.LogicalConnectorVM.LogicalElementVM == null ? null : input.LogicalConnectorVM.LogicalElementVM.ChildrenVM;
                    var outputItems = output.LogicalElementVM != null ? output.LogicalElementVM.ChildrenVM : output.LogicalConnectorVM.LogicalElementVM == null ? null : output.LogicalConnectorVM.LogicalElementVM.ChildrenVM;

                    if (!(input.LogicalConnectorVM.CanConnectWith(output.LogicalConnectorVM, outputItems, message, true) && output.LogicalConnectorVM.CanConnectWith(input.LogicalConnectorVM, inputItems, message, true)))
                    {
                        return false;
                    }
                }
                else if (!input.LogicalConnectorVM.CanConnectWith(output.LogicalConnectorVM, out message, true))
                {
                    return false;
                }
            }
          

            return true;
        }

        /// <summary>
        /// Returns null when the connector has no parent visual element with a logical element. For
        /// a terminal-out with a paired terminal-in, it searches the elements connected to that
        /// terminal-in's visual. For a group interface, it searches the elements connected to the
        /// parent group's visual. The first child connector of a VisualChildItemVM with the same
        /// ConnectionType is returned; if none is found, the connector itself is returned.
        /// </summary>
        private static VisualConnectorVM getConnectorFromInputOutputParent(VisualConnectorVM connector)
        {
            if (connector == null || connector.ParentVisualElementVMWithLogElement == null)
                return null;

            if (connector.ParentVisualElementVMWithLogElement.LogicalElementVM is LogicalTerminalOutVM && ((LogicalTerminalOutVM)connector.ParentVisualElementVMWithLogElement.LogicalElementVM).LogicalTerminalInVM != null)
            {
                foreach (var item in ((LogicalTerminalOutVM)connector.ParentVisualElementVMWithLogElement.LogicalElementVM).LogicalTerminalInVM.VisualTerminalIn.ConnectedElementsByConnection)
                {
                    if (item is VisualChildItemVM)
                    {
                        foreach (var childrenOfChildren in item.ChildrenVM)
                        {
                            if (childrenOfChildren is VisualConnectorVM && ((VisualConnectorVM)childrenOfChildren).ConnectionType.Equals(connector.ConnectionType))
                            {
                                return (VisualConnectorVM)childrenOfChildren;
                            }
                        }
                    }
                }
            }
            else if (connector.ParentVisualElementVMWithLogElement.LogicalElementVM is LogicalGroupInterfaceVM)
            {
                foreach (var item in ((LogicalGroupVM)((LogicalGroupInterfaceVM)connector.ParentVisualElementVMWithLogElement.LogicalElementVM).ParentVM).VisualGroupVM.ConnectedElementsByConnection)
                {
                    if (item is VisualChildItemVM)
                    {
                        foreach (var childrenOfChildren in item.ChildrenVM)
                        {
                            if (childrenOfChildren is VisualConnectorVM && ((VisualConnectorVM)childrenOfChildren).ConnectionType.Equals(connector.ConnectionType))
                            {
                                return (VisualConnectorVM)childrenOfChildren;
                            }
                        }
                    }
                }
            }

            return connector;
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Handles both press and release. Any event within half the system double-click time of
        /// the previous one is dropped. With a 500 ms double-click time, a release 200 ms after a
        /// press is ignored (200 &lt; 250), so a quick click counts once.
        /// </summary>
        private void OnPreviewMouseLeftButton(object sender, MouseButtonEventArgs e)
        {
            var timediff = _mouseTimeStamp == 0 ? 0 : e.Timestamp - _mouseTimeStamp;
            _mouseTimeStamp = e.Timestamp;
            if (timediff < WinForms.SystemInformation.DoubleClickTime / 2)
                return;

            var cnv = _ctrlV.FindParentByType<CanvasV>();
            var pnt = e.GetPosition(cnv);

            var newConnectionItemM = GetConItemAt(pnt);
            // A valid target finishes the connection; an invalid one aborts the whole drawing,
            // cancels the action mode and shows the reason.
            if (newConnectionItemM != null && newConnectionItemM.ConnectionM != _conCreator.ConnectionM)
            {
                string message;
                if (!CanConnectTo(newConnectionItemM, out message, _conCreator.ConnectionM, _sheetVM))
                {
                    Stop(true);
                    SafePLC.Core.Commands.Commands.CancelActionModeCommand.TryExecute(null);
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(message);
                    return;
                }

                // EndPoint runs inside a ConnectionUpdtSuspender on the connection's owner, which
                // is disposed when the using block ends.
                using (var updateSuspender = new ConnectionUpdtSuspender(_conCreator.ConnectionM.Owner)) {
                    _conCreator.EndPoint(newConnectionItemM, pnt);
                }

                // On Wiring schemes, a connection that touches a logical terminal-in or
                // terminal-out gets one ManualConnectionAttrib. The Any check keeps it from being
                // added twice.
                if (newConnectionItemM.ConnectionM != null)
                {
                    var schemeM = newConnectionItemM.ConnectionM.Owner.GetFirstAncestorAs<SchemeM>();
                    if (schemeM.SchemeTypeM == SchemeTypeM.Wiring)
                    {
                        var foundConnectors = (from obj in newConnectionItemM.ConnectionM.Connectors select obj.GetFirstAncestorAs<VisualItemM>() into obj where obj != null select obj.LogicalElementM as LogicalItemM);

                        if (foundConnectors.Any(obj => obj is LogicalTerminalInM || obj is LogicalTerminalOutM))
                        {
                            if (!newConnectionItemM.ConnectionM.Attribs.Any(obj => obj is ManualConnectionAttrib))
                            {
                                newConnectionItemM.ConnectionM.AddAttrib(new ManualConnectionAttrib());
                            }
                        }
                    }
                }
                // A normal finish also goes through Stop, which closes the undo batch with the
                // connection in it.
                Stop(false);
                return;
            }

            // With no target under the pointer the click adds an intermediate point. If the
            // creator refuses the point, drawing is aborted.
            if (!_conCreator.NextPoint(pnt))
                Stop(true);
        }

        /// <summary>
        /// Candidates on the connection being drawn or failing CanConnectTo are turned into null,
        /// so the preview shows no target. The cursor is the add cursor when SetCurrentPos accepts
        /// the target, No when it rejects it, and the default when there is no target.
        /// </summary>
        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var cnv = _ctrlV.FindParentByType<CanvasV>();
            var pnt = e.GetPosition(cnv);

            var newConnectionItemM = GetConItemAt(pnt);

            //mark than no connection
            if (newConnectionItemM != null && newConnectionItemM.ConnectionM == _conCreator.ConnectionM)
                newConnectionItemM = null;
            
            string message = null;
            if (newConnectionItemM != null && !CanConnectTo(newConnectionItemM, out message, _conCreator.ConnectionM, _sheetVM))
                    newConnectionItemM = null;

            var retVal = _conCreator.SetCurrentPos(pnt, newConnectionItemM);
            if (newConnectionItemM != null)
                System.Windows.Input.Mouse.OverrideCursor = retVal ? Branding.AddCursor : Cursors.No;
            else
                System.Windows.Input.Mouse.OverrideCursor = null;

            // Re-raises the move on the canvas so canvas-level handlers still see it while _ctrlV
            // holds capture.
            cnv.RaiseEvent(e);
        }

        /// <summary>
        /// Escape aborts the session; Backspace asks the creator to drop the last point while a
        /// session is active.
        /// </summary>
        private void OnKeyPressed(object sender, KeyPressedEventArgs e)
        {
            if (e.KeyPressed == Key.Escape)
            {
                Stop(true);
                return;
            }

            if (e.KeyPressed == Key.Back && _conCreator != null)
                _conCreator.PreviousPoint();
        }

        /// <summary>
        /// Takes capture back whenever it is lost during a session and marks the event handled.
        /// Capture therefore stays with _ctrlV until Stop unhooks this handler.
        /// </summary>
        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            if (!_ctrlV.IsMouseCaptured)
                _ctrlV.CaptureMouse();
            e.Handled = true;
        }

        #endregion
    }
}
