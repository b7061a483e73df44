/*
 * Presents one straight piece of a connection on the drawing as a bindable view model, exposing
 * its end points, a parallel pair of points and the brush and dash pattern chosen from its state
 * and connection style. Selection and highlight changes repaint the segment and also notify the
 * view models of any junction at either end. Two context-menu commands change the model's geometry
 * by splitting segments inside a new undo command. They either drop a junction at the clicked
 * point or turn one segment into three. Model notifications for the start and end fields are
 * translated into the matching view-model property names.
 */
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics;
using SafePLC.Core.Utilities;
using SafePLC.Core;
using System.ComponentModel;

using SafePLC.Core.UndoFw;
using GalaSoft.MvvmLight.Command;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;

namespace SafePLC.MVVM.ViewModel.Document
{
    [DebuggerDisplay("[ConSegmentVM] pntS={IsValid ? StartPnt.ToString() : \"null\"}, pntE={IsValid ? EndPnt.ToString() : \"null\"}")]
    internal class ConSegmentVM : ConItemVM
    {
        /// <summary>
        /// Both commands act on e.SegmentVM from the context-menu arguments rather than on this
        /// instance. Their CanExecute predicates reject a null argument.
        /// </summary>
        public RelayCommand<ConSegmentContextMenuEventArgs> AddJunction;
        public RelayCommand<ConSegmentContextMenuEventArgs> AddSegment;

        public ConSegmentVM(Model.ConSegmentM model)
            : base(model)
        {
            AddJunction = new RelayCommand<ConSegmentContextMenuEventArgs>(AddJunctionExecute, CanAddJunctionExecute);
            AddSegment = new RelayCommand<ConSegmentContextMenuEventArgs>(AddSegmentExecute, CanAddSegmentExecute);
        }

        public Point StartPnt
        {
            // A segment whose start point is not set yet yields the default (0,0) point instead of
            // throwing.
            get { return ModelAsConSegmentM.StartPnt == null ? new Point() : ModelAsConSegmentM.StartPnt.Pos; }
        }

        public Point EndPnt
        {
            get { return ModelAsConSegmentM.EndPnt == null ? new Point() : ModelAsConSegmentM.EndPnt.Pos; }
        }

        public Point StartPnt2
        {
            get
            {
                // This is a copy of the start point moved by 1.0 across the segment. For a
                // horizontal segment starting at (10,20) the result is (10,21); otherwise X is
                // shifted, so (10,20) gives (11,20).
                Point startPnt2 = ModelAsConSegmentM.StartPnt.Pos;
                if (IsHorizontal)
                    startPnt2.Y += 1.0;
                else
                    startPnt2.X += 1.0;
                return startPnt2;
            }
        }

        public Point EndPnt2
        {
            get
            {
                Point endPnt2 = ModelAsConSegmentM.EndPnt.Pos;
                if (IsHorizontal)
                    endPnt2.Y += 1.0;
                else
                    endPnt2.X += 1.0;
                return endPnt2;
            }
        }

        public override bool IsValid
        {
            // Most members that read StartPnt or EndPnt directly are guarded by this check.
            get { return ModelAsConSegmentM.StartPnt != null && ModelAsConSegmentM.EndPnt != null; }
        }

        public bool IsRigid
        {
            get { return ModelAsConSegmentM.IsRigid; }
        }

        public string ConnectionType
        {
            get { return (ModelAsConSegmentM.ConnectionM == null) ? null : ModelAsConSegmentM.ConnectionM.ConnectionType; }
        }

        public bool IsHorizontal
        {
            get { return ModelAsConSegmentM.IsHorizontal; }
        }

        public bool IsVertical
        {
            get { return ModelAsConSegmentM.IsVertical; }
        }

        public override bool IsRubberband
        {
            get { return Model is RubberbandSegmentM; }
        }

        #region VisualElement Implementation - ConSegmentVM

        public Brush Stroke
        {
            get
            {
                // The checks run in priority order. Rubberband beats transparent, which beats
                // highlight plus selection, then highlight, selection and signal-on. After those,
                // a missing connection type gives black; otherwise the colour comes from the
                // connection type.
                if (Model is RubberbandSegmentM)
                {
                    return (Application.Current.TryFindResource((((RubberbandSegmentM)Model).IsHelper) ? "HelperRubberbandSegmentColor" : "NoConnectionTypeColor") as SolidColorBrush);
                }
                else if (IsTransparent)
                {
                    return (Application.Current.TryFindResource("ConnectionTransparentColor") as SolidColorBrush);
                }
                if (IsHighlighted && IsSelected)
                {
                    return (Application.Current.TryFindResource("ConnectionSelectionHighlightColor") as SolidColorBrush);
                }
                else if (IsHighlighted)
                {
                    return (Application.Current.TryFindResource("ConnectionHighlightColor") as SolidColorBrush);
                }
                else if (IsSelected)
                {
                    return (Application.Current.TryFindResource("ConnectionSelectionColor") as SolidColorBrush);
                }
                else if (IsSignalOn)
                {
                    return (Application.Current.TryFindResource("SignalOnColor") as SolidColorBrush);
                }
                else if (string.IsNullOrEmpty(ConnectionType))
                {
                    return new SolidColorBrush(Colors.Black);
                }
                // Double-line connections use the fixed "DoubleConnection1" key instead of the
                // connection's own type.
                string colorResKey = Utils.GetColorKeyForConnectorType((!IsDoubleLine) ? ConnectionType : "DoubleConnection1", false);
                return (Application.Current.TryFindResource(colorResKey) as SolidColorBrush);
            }
        }

        public Brush Stroke2
        {
            get
            {
                // While highlighted, selected or carrying a signal, the second line uses the same
                // brush as the first, so both lines look alike; otherwise it takes the
                // "DoubleConnection2" colour.
                if (IsHighlighted || IsSelected || IsSignalOn)
                {
                    return Stroke;
                }
                string colorResKey = Utils.GetColorKeyForConnectorType("DoubleConnection2", false);
                return (Application.Current.TryFindResource(colorResKey) as SolidColorBrush);
            }
        }

        public DoubleCollection StrokeDashArray
        {
            get
            {
                // Rubberbands and "Monitored" connections are always dashed, whatever the
                // connection style. A null result means a solid line.
                if (IsRubberband || ConnectionType == "Monitored")
                {
                    return (Application.Current.TryFindResource("ConnectionLineDashes") as DoubleCollection);
                }
                else
                {
                    ConnectionM connM = ModelAsConSegmentM.ConnectionM;
                    if (connM != null && (connM.Style == ConnectionStyle.eDashed || connM.Style == ConnectionStyle.eDoubleOneDashed))
                    {
                        return (Application.Current.TryFindResource("ConnectionLineDashes") as DoubleCollection);
                    }
                    return null;
                }
            }
        }

        public bool IsDoubleLine
        {
            get { return ModelAsConSegmentM.ConnectionM != null && ModelAsConSegmentM.ConnectionM.Style == ConnectionStyle.eDoubleOneDashed; }
        }

        public bool IsTransparent
        {
            get { return ModelAsConSegmentM.ConnectionM != null && ModelAsConSegmentM.ConnectionM.Style == ConnectionStyle.eTransparent; }
        }

        public int ZIndex
        {
            get { return 4; }
        }

        public ConSegmentM ModelAsConSegmentM
        {
            get { return Model as ConSegmentM; }
        }

        public string ToolTipTextID
        {
            get
            {
                // The tooltip is built line by line. The connection id comes first, then the out
                // connector's symbol address when it is non-empty, then the connection type.
                string stringId = LocalizationMgr.GetString("IDS_Connection_ID", true) + " " + this.Parent.ModelAsConnectionM.Id.ToString();

                if (this.Parent.OutConnectorVM != null && 
                    !string.IsNullOrEmpty(this.Parent.OutConnectorVM["IDP_Symbol_Address"] as string))
                {
                    stringId += "\r\n" + LocalizationMgr.GetString("IDS_Symbol_Address", true) + ": " + this.Parent.OutConnectorVM["IDP_Symbol_Address"];
                }

                if (isMasterToMasterConnection())
                {
                    // A connection whose every connected element is a master shows the "SMMC" type
                    // in place of its own.
                    stringId += "\r\n" + LocalizationMgr.GetString("IDS_Connection_Type", true) + ": " + LocalizationMgr.GetLocalizedConnectorType("SMMC");
                }
                else if (!string.IsNullOrEmpty(this.Parent.ModelAsConnectionM.ConnectionType))
                {
                    stringId += "\r\n" + LocalizationMgr.GetString("IDS_Connection_Type", true) + ": " + LocalizationMgr.GetLocalizedConnectorType(this.ConnectionType);
                }

                return stringId;
            }
        }

        /// <summary>
        /// Returns false as soon as any connected element is not a VisualItemVM or is not a master.
        /// With no connected elements the loop never runs and the result is true.
        /// </summary>
        private bool isMasterToMasterConnection()
        {
            foreach (var connector in this.Parent.ConnectedElements)
            {
                if (!( connector is VisualItemVM)) return false;

                if (!((VisualItemVM)connector).IsMaster) return false;
            }

            return true;
        }

        public override bool IsHighlighted
        {
            get { return base.IsHighlighted; }
            set
            {
                // Returning on an unchanged value avoids raising needless notifications to the
                // bound brushes and the junctions.
                if (IsHighlighted == value)
                    return;

                base.IsHighlighted = value;

                // Stroke and Stroke2 depend on IsHighlighted, so bindings must be told to re-read
                // them.
                RaisePropertyChanged("Stroke");
                RaisePropertyChanged("Stroke2");

                // The end points are only dereferenced when both exist. A junction at either end
                // is told to re-raise IsHighlighted so its own appearance follows the segment.
                if (IsValid)
                {
                    if (ModelAsConSegmentM.StartPnt.IsJunction)
                    {
                        ConItemVM conItemVM = Parent.ConItemVMOf(ModelAsConSegmentM.StartPnt);
                        if (conItemVM != null)
                            conItemVM.RaisePropertyChanged("IsHighlighted");
                    }

                    if (ModelAsConSegmentM.EndPnt.IsJunction)
                    {
                        ConItemVM conItemVM = Parent.ConItemVMOf(ModelAsConSegmentM.EndPnt);
                        if (conItemVM != null)
                            conItemVM.RaisePropertyChanged("IsHighlighted");
                    }
                }
            }
        }

        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                // Follows the same steps as the IsHighlighted setter, but for selection.
                if (IsSelected == value)
                    return;
                
                base.IsSelected = value;

                RaisePropertyChanged("Stroke");
                RaisePropertyChanged("Stroke2");

                if (IsValid)
                {
                    if (ModelAsConSegmentM.StartPnt.IsJunction)
                    {
                        ConItemVM conItemVM = Parent.ConItemVMOf(ModelAsConSegmentM.StartPnt);
                        if (conItemVM != null)
                            conItemVM.RaisePropertyChanged("IsSelected");
                    }

                    if (ModelAsConSegmentM.EndPnt.IsJunction)
                    {
                        ConItemVM conItemVM = Parent.ConItemVMOf(ModelAsConSegmentM.EndPnt);
                        if (conItemVM != null)
                            conItemVM.RaisePropertyChanged("IsSelected");
                    }
                }
            }
        }

        public bool IsSignalOn
        {
            // Derived from the parent connection, so a change there is not seen here until
            // RefreshIsSignalOn is called.
            get { return Parent != null && Parent.IsSignalOn; }
        }

        public void RefreshProperties()
        {
            // Re-announces geometry and appearance after outside changes; Stroke2 and IsSignalOn
            // are not included here.
            OnPropertyChanged("StartPnt");
            OnPropertyChanged("StartPnt2");
            OnPropertyChanged("EndPnt");
            OnPropertyChanged("EndPnt2");
            OnPropertyChanged("Stroke");
            OnPropertyChanged("StrokeDashArray");
        }

        public void RefreshIsSignalOn()
        {
            RaisePropertyChanged("IsSignalOn");
            RaisePropertyChanged("Stroke");
            RaisePropertyChanged("Stroke2");
        }

        #endregion

        #region ConItemVM Member

        private void AddJunctionExecute(ConSegmentContextMenuEventArgs e)
        {
            // The undo command is opened first so the split below is recorded in it as one user
            // action.
            Undo.NewUndoCommand("IDS_Undo_Add_Junction");

            ConPointM junction = e.SegmentVM.ModelAsConSegmentM.SplitAt(e.OriginPosition) as ConPointM;            
            if (junction != null && !junction.IsRedundant)
            {
                // The new point gets IsExplicitRedundant set unless the model already reports it
                // IsRedundant.
                junction.IsExplicitRedundant = true;
            }
        }
        
        private bool CanAddJunctionExecute(ConSegmentContextMenuEventArgs e)
        {
            // Rigid segments, read-only segments and connections without a manager never allow a
            // junction.
            if (e == null || e.SegmentVM.ModelAsConSegmentM.IsRigid)
                return false;

            if (e.SegmentVM.IsReadOnly)
                return false;

            if (e.SegmentVM.Parent.ConnectionManagerVM == null)
                return false;

            var sheetM = e.SegmentVM.Parent.ConnectionManagerVM.GetFirstAncestorAs<SheetVM>(false);

            // Except on Functional, Groups and FastChannel sheets, a junction is only allowed when
            // the connection has an out connector that has no LogicalConnectorVM.
            if (sheetM.SchemeType != SchemeTypeM.Functional &&
                sheetM.SchemeType != SchemeTypeM.Groups &&
                sheetM.SchemeType != SchemeTypeM.FastChannel)
            {
                if (e.SegmentVM.Parent.OutConnectorVM == null ||
                    e.SegmentVM.Parent.OutConnectorVM.LogicalConnectorVM != null)
                {
                    return false;
                }
            }

            return true;
        }

        private void AddSegmentExecute(ConSegmentContextMenuEventArgs e)
        {
            Undo.NewUndoCommand("IDS_Undo_Add_Segment");

            // The segment is deselected before it is split and replaced by new pieces.
            e.SegmentVM.IsSelected = false;

            //Aggiunta di un junction
            var segM = e.SegmentVM.ModelAsConSegmentM;
            IConPoint pntsM = segM.StartPnt;
            IConPoint pnteM = segM.EndPnt;
            Vector vec = pnteM.Pos - pntsM.Pos;
            // The first split is at one third of the way. For a segment from (0,0) to (90,0) the
            // junction lands at (30,0).
            var pos = pntsM.Pos + 1.0 / 3.0 * vec;

            var junction = segM.SplitAt(pos) as ConPointM;
            // The piece that runs from the new junction to the old end point is split at its
            // middle. In the example this is (60,0), leaving three 30-unit segments.
            var segM2 = junction.CommonSegment(pnteM);

            pos = junction.Pos + 0.5 * (pnteM.Pos - junction.Pos);
            segM2.SplitAt(pos);
        }

        private bool CanAddSegmentExecute(ConSegmentContextMenuEventArgs e)
        {
            if (e == null || e.SegmentVM.ModelAsConSegmentM.IsRigid)
                return false;

            if (e.SegmentVM.IsReadOnly)
                return false;

            if (e.SegmentVM.Parent.ConnectionManagerVM == null)
                return false;

            // Adding segments is refused only on Network sheets; the other checks match
            // CanAddJunctionExecute.
            if (e.SegmentVM.Parent.ConnectionManagerVM.GetFirstAncestorAs<SheetVM>(false).SchemeType == SchemeTypeM.Network)
                return false;
            
            return true;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Model field names "_pntS" and "_pntE" are mapped to the view-model properties that
            // depend on them. Changes are ignored while either end point is missing.
            if (IsValid)
            {
                if (e.PropertyName == "_pntS")
                {
                    OnPropertyChanged("StartPnt");
                    OnPropertyChanged("StartPnt2");
                }
                else if (e.PropertyName == "_pntE")
                {
                    OnPropertyChanged("EndPnt");
                    OnPropertyChanged("EndPnt2");
                }
            }
        }
        #endregion
    }
}
