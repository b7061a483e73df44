/*
 * View model for a junction point where segments of a connection meet. It exposes the point's
 * canvas position offset by 4 and reports highlight and selection taken from its own flag or from
 * its attached segments. Segment view models are looked up through the parent connection, so
 * Parent must be set before these members are read.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using SafePLC.MVVM.Extras;
using SafePLC.MVVM.Model;

namespace SafePLC.MVVM.ViewModel.Document
{
    [DebuggerDisplay("[ConJunctionVM] pos={IsValid ? ModelAsIConPoint.Pos.ToString() : \"null\"}")]
    internal class ConJunctionVM : ConItemVM
    {
        #region Class constructor(s)

        /// <summary>
        /// Only ConPointM models are kept; any other IConPoint leaves Model null, so IsValid is
        /// false.
        /// </summary>
        public ConJunctionVM(IConPoint model)
            : base(null)
        {
            if (model is ConPointM)
                Model = (ConPointM)model;
        }

        #endregion //Class constructor(s)

        #region Properties

        public double AbsLeft
        {
            get
            {
                // Example: a point at (100, 50) yields AbsLeft 96 and AbsTop 46.
                return ModelAsIConPoint.Pos.X - 4d;
            }
        }

        public double AbsTop
        {
            get
            {
                return ModelAsIConPoint.Pos.Y - 4d;
            }
        }

        public int ZIndex => 5;
        public override bool IsRubberband => Model is RubberbandPointM;

        public IConPoint ModelAsIConPoint => Model as IConPoint;

        public override bool IsHighlighted
        {
            get
            {
                if (base.IsHighlighted)
                    return true;

                // A junction counts as highlighted when any attached segment is, because
                // FindSelectedSegment returns a highlighted segment first.
                ConItemVM highlightedSegment = FindSelectedSegment();
                if (highlightedSegment == null)
                    return false;

                return highlightedSegment.IsHighlighted;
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

                // A highlighted segment takes precedence, so this reports that segment's
                // selection, not that of another selected segment.
                ConItemVM selectedSegment = FindSelectedSegment();
                if (selectedSegment == null)
                    return false;

                return selectedSegment.IsSelected;
            }

            // Writes affect only the junction's own flag, never its segments.
            set
            {
                base.IsSelected = value;
            }
        }

        public List<ConSegmentVM> Segments
        {
            get
            {
                // Built fresh on each call; segments without a ConSegmentVM are skipped.
                var segs = new List<ConSegmentVM>();
                for (int i = 0; i < ModelAsIConPoint.SegmentsCount; i++)
                {
                    var seg = ModelAsIConPoint.GetSegmentAt(i);
                    var itemVM = Parent.ConItemVMOf(seg) as ConSegmentVM;
                    if (itemVM != null)
                    {
                        segs.Add(itemVM);
                    }
                }

                return segs;
            }
        }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Returns the first highlighted segment at once, otherwise the last selected one. Example:
        /// segments [A selected, B highlighted] gives B; [A selected, C selected] gives C.
        /// </summary>
        protected ConItemVM FindSelectedSegment()
        {
            ConItemVM selected = null;
            for (int i = 0; i < ModelAsIConPoint.SegmentsCount; i++)
            {
                var seg = ModelAsIConPoint.GetSegmentAt(i);
                var itemVM = Parent.ConItemVMOf(seg);
                if (itemVM != null)
                {
                    if (itemVM.IsHighlighted)
                        return itemVM;

                    if (itemVM.IsSelected)
                        selected = itemVM;
                }
            }

            return selected;
        }

        /// <summary>
        /// Any model change, whatever its property name, re-announces both coordinates.
        /// </summary>
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(AbsLeft));
            OnPropertyChanged(nameof(AbsTop));
        }

        #endregion //Methods

    }
}
