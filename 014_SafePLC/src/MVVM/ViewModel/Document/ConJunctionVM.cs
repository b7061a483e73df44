/*
 * Junction view model for a point joining connection segments, placed on the canvas at its model
 * position shifted by 4 on each axis. Its highlight and selection getters combine its own flags
 * with those of attached segments, which it finds through the parent connection. That lookup, like
 * Segments, needs Parent to be assigned.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using SafePLC.MVVM.Model;

namespace SafePLC.MVVM.ViewModel.Document
{
    [DebuggerDisplay("[ConJunctionVM] pos={IsValid ? ModelAsIConPoint.Pos.ToString() : \"null\"}")]  
    internal class ConJunctionVM : ConItemVM
    {
        #region Construction

        public ConJunctionVM(IConPoint model)
            : base(null)
        {
            // Any IConPoint other than ConPointM leaves Model null and the junction invalid.
            if (model is ConPointM)
                Model = (ConPointM)model;
        }
        #endregion

        #region Public and Protected Properties

        /// <summary>
        /// Example: Pos (20, 30) gives AbsLeft 16 and AbsTop 26.
        /// </summary>
        public double AbsLeft => ModelAsIConPoint.Pos.X - 4d;

        public double AbsTop => ModelAsIConPoint.Pos.Y - 4d;

        public int ZIndex => 5;

        public override bool IsRubberband => Model is RubberbandPointM;

        public IConPoint ModelAsIConPoint => Model as IConPoint;

        public override bool IsHighlighted
        {
            get
            {
                if (base.IsHighlighted)
                    return true;

                // A highlighted segment is always returned first, so any highlighted segment makes
                // the junction highlighted.
                ConItemVM selected = FindSelectedSegment();
                if (selected == null)
                    return false;

                return selected.IsHighlighted;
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
                if (base.IsSelected)
                    return true;

                // When one segment is highlighted but unselected, this returns false even if
                // another segment is selected.
                ConItemVM selected = FindSelectedSegment();
                if (selected == null)
                    return false;

                return selected.IsSelected;
            }
            set
            {
                // Only the junction's own flag is changed; segments keep their state.
                base.IsSelected = value;

            }
        }

        public List<ConSegmentVM> Segments
        {
            get
            {
                // A new list per call; model segments without a ConSegmentVM are left out.
                var l = new List<ConSegmentVM>();

                for (int i = 0; i < ModelAsIConPoint.SegmentsCount; i++)
                {
                    var seg = ModelAsIConPoint.GetSegmentAt(i);
                    var segItem = Parent.ConItemVMOf(seg) as ConSegmentVM;
                    if (segItem != null)
                        l.Add(segItem);
                }
                return l;
            }
        }

        #endregion

        #region non-public methods

        #region Non-public methods

        /// <summary>
        /// First highlighted segment wins; otherwise the last selected one is kept, or null when
        /// neither exists. Example: [A selected, B selected] returns B.
        /// </summary>
        protected ConItemVM FindSelectedSegment()
        {
            ConItemVM refVM = null;
            for (int i = 0; i < ModelAsIConPoint.SegmentsCount; i++)
            {
                var seg = ModelAsIConPoint.GetSegmentAt(i);
                var segItem = Parent.ConItemVMOf(seg);
                if (segItem != null)
                {
                    if (segItem.IsHighlighted)
                    {
                        return segItem;
                    }
                    else if (segItem.IsSelected)
                    {
                        refVM = segItem;
                    }
                }
            }
            return refVM;
        }
        #endregion
        #endregion

        #region Event handlers

        /// <summary>
        /// Re-announces both coordinates for every model change, whatever property changed.
        /// </summary>
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(AbsLeft));
            OnPropertyChanged(nameof(AbsTop));
        }
        #endregion
    }
}
