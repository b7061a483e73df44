/*
 * Routes the wires of connector sets through a band that lies between MinRange and MaxRange, which
 * is a Y range for horizontal builders and an X range for vertical ones. For each set,
 * GetPointPair starts from the builder's start point, or from a helper point that an earlier
 * builder left. When an unsolved builder of the other orientation exists, it adds a new helper
 * point whose lane coordinate comes from that builder's HelperPointCoord, so the wire turns toward
 * that builder. OnBuild marks the builder as solved on every set, which removes it from later
 * GetNextBuilder searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Arranger
{
    class AreaConnectionBuilder : ConnectionBuilder
    {
        protected AreaConnectionBuilder(string name, SheetVM sheet) : base(name, sheet)
        {
        }

        #region Fields

        /// <summary>
        /// Starts as true and only subclasses can change it. It decides whether OnBuildHelperPoint
        /// reads MinRange and MaxRange as Y bounds (horizontal) or as X bounds (vertical).
        /// </summary>
        private bool _horizontal = true;
        private double _minRange;
        private double _maxRange;
        private bool _reverseOrder;
        #endregion
        #region Properties

        public bool IsHorizontal
        {
            get { return _horizontal; }
            protected set { _horizontal = value; }
        }

        public double MinRange
        {
            get { return _minRange; }
            set { _minRange = value; }
        }

        public double MaxRange
        {
            get { return _maxRange; }
            set { _maxRange = value; }
        }

        public bool IsReverseOrder
        {
            get { return _reverseOrder; }
            set { _reverseOrder = value; }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Returns the two points this builder joins for one set. If the start point already has a
        /// helper, that helper is the first point and the second comes from the fallback below.
        /// Otherwise the start point is first, and a new helper toward the next builder's lane is
        /// second.
        /// </summary>
        protected void GetPointPair(ConnectorSet conSet, out IConPoint conPnt1, out IConPoint conPnt2)
        {
            conPnt2 = null;
            conPnt1 = null;

            IConPoint startPnt = conSet.GetBuilderStartPnt(this);
            IConPoint helperPnt = conSet.GetHelperOf(startPnt);
            if (helperPnt != null)
            {
                conPnt1 = helperPnt;
            }
            else
            {
                conPnt1 = startPnt;

                AreaConnectionBuilder nextBuilder = GetNextBuilder(conSet);
                if (nextBuilder != null)
                {
                    conPnt2 = OnBuildHelperPoint(conPnt1, conSet, nextBuilder);
                    // Stores the helper against the start point, so that later GetHelperOf calls
                    // on that point, such as those in CompConSets, return it.
                    conSet.SetHelper(conPnt1, conPnt2);
                }
            }

            // no second point -> maybe this is the end point
            if (conPnt2 == null)
            {
                // Fallback: the first point of the set other than the start point, replaced by its
                // helper if it has one. It stays null when the set holds no other point.
                conPnt2 = conSet.Points.FirstOrDefault(obj => obj != startPnt);

                helperPnt = conSet.GetHelperOf(conPnt2);
                if (helperPnt != null)
                    conPnt2 = helperPnt;
            }
        }

        protected AreaConnectionBuilder GetNextBuilder(ConnectorSet conSet)
        {
            // Only unsolved AreaConnectionBuilders count, and they keep the set's builder order.
            // The nearest builder of the opposite orientation after this one wins, then the
            // nearest one before it. If this builder is missing from the list, myIdx is -1 and the
            // forward loop scans the whole list.
            List<AreaConnectionBuilder> builders = conSet.Builders.Except(conSet.SolvedBuilders).OfType<AreaConnectionBuilder>().ToList();
            int myIdx = builders.IndexOf(this);

            // find next with other orientation
            for (int i = myIdx + 1; i < builders.Count; i++)
            {
                AreaConnectionBuilder builder = builders[i];
                if (IsHorizontal != builder.IsHorizontal)
                    return builder;
            }

            // find prev...
            for (int i = myIdx - 1; i >= 0; i--)
            {
                AreaConnectionBuilder builder = builders[i];
                if (IsHorizontal != builder.IsHorizontal)
                    return builder;
            }

            return null;
        }

        /// <summary>
        /// Returns a lane coordinate inside this builder's own range for the given set. The range
        /// is cut into Sets.Count()+1 equal steps and the set's index picks its step. Example: a
        /// range of 0 to 100 with 3 sets gives delta 25, so the lanes are 25, 50, 75 counted from
        /// MinRange, or 75, 50, 25 counted from MaxRange. A set that is not in Sets has index -1
        /// and lands exactly on the starting end.
        /// </summary>
        public double HelperPointCoord(IConPoint conPnt, ConnectorSet conSet)
        {
            int index = Sets.ToList().IndexOf(conSet);

            if (IsHorizontal)
            {
                double delta = (MaxRange - MinRange) / (Sets.Count() + 1);

                double lastXCoord = 0;
                // Points whose Y is less than MinRange fill lanes starting from MinRange; all
                // other points fill them starting from MaxRange. IsReverseOrder swaps the two
                // starting ends.
                if (conPnt.Pos.Y < MinRange)
                {
                    if (IsReverseOrder)
                    {
                        lastXCoord = MaxRange;
                        delta = -delta;
                    }
                    else
                    {
                        lastXCoord = MinRange;
                    }
                }
                else
                {
                    if (IsReverseOrder)
                    {
                        lastXCoord = MinRange;
                    }
                    else
                    {
                        lastXCoord = MaxRange;
                        delta = -delta;
                    }
                }

                lastXCoord += delta + index * delta;
                return lastXCoord;
            }

            double delta2 = (MaxRange - MinRange) / (Sets.Count() + 1);

            double lastYCoord = 0;
            // The vertical case ignores the point's position. Lanes start at MaxRange and step
            // down, or start at MinRange and step up when reversed.
            if (IsReverseOrder)
            {
                lastYCoord = MinRange;
            }
            else
            {
                lastYCoord = MaxRange;
                delta2 = -delta2;
            }

            lastYCoord += delta2 + index * delta2;
            return lastYCoord;
        }

        /// <summary>
        /// The helper takes its lane coordinate from nextBuilder and sits on whichever end of this
        /// builder's range is farther from the point. Example: a horizontal range of 100 to 200 and
        /// a point at Y 90 give distances 10 and 110, so the helper gets Y 200. Equal distances
        /// pick MinRange.
        /// </summary>
        protected virtual IConPoint OnBuildHelperPoint(IConPoint conPnt, ConnectorSet conSet, AreaConnectionBuilder nextBuilder)
        {
            if (IsHorizontal)
            {
                double x = nextBuilder.HelperPointCoord(conPnt, conSet);
                double minDist = Math.Abs(conPnt.Pos.Y - MinRange);
                double maxDist = Math.Abs(conPnt.Pos.Y - MaxRange);

                double y = minDist < maxDist ? MaxRange : MinRange;
                return new ConPointM(new Point(x, y));
            }

            double y2 = nextBuilder.HelperPointCoord(conPnt, conSet);
            double minDist2 = Math.Abs(conPnt.Pos.X - MinRange);
            double maxDist2 = Math.Abs(conPnt.Pos.X - MaxRange);

            double x2 = minDist2 < maxDist2 ? MaxRange : MinRange;
            return new ConPointM(new Point(x2, y2));
        }

        protected override Comparison<ConnectorSet> OnGetSorter()
        {
            return CompConSets;
        }

        /// <summary>
        /// Marks this builder as solved on every set before the base build runs, so GetNextBuilder
        /// calls made by other builders no longer return it.
        /// </summary>
        protected override void OnBuild(ConnectionManagerM conMgr)
        {
            Sets.ToList().ForEach(obj => obj.AddSolvedBuilder(this));

            base.OnBuild(conMgr);
        }

        /// <summary>
        /// Orders sets by their helper point, or by their start point if there is no helper.
        /// Horizontal builders compare X then Y, vertical builders compare Y then X, and both
        /// results are negated when IsReverseOrder is set.
        /// </summary>
        public int CompConSets(ConnectorSet conSet1, ConnectorSet conSet2)
        {
            IConPoint conPnt1 = conSet1.GetBuilderStartPnt(this);
            IConPoint helperPnt = conSet1.GetHelperOf(conPnt1);
            conPnt1 = helperPnt ?? conPnt1;

            IConPoint conPnt2 = conSet2.GetBuilderStartPnt(this);
            helperPnt = conSet2.GetHelperOf(conPnt2);
            conPnt2 = helperPnt ?? conPnt2;

            int reverse = IsReverseOrder ? -1 : 1;
            int compResult;
            if (IsHorizontal)
            {
                compResult = reverse * conPnt1.Pos.X.CompareTo(conPnt2.Pos.X);
                if (compResult != 0)
                    return compResult;

                return reverse * conPnt1.Pos.Y.CompareTo(conPnt2.Pos.Y);
            }

            compResult = reverse * conPnt1.Pos.Y.CompareTo(conPnt2.Pos.Y);
            if (compResult != 0)
                return compResult;

            return reverse * conPnt1.Pos.X.CompareTo(conPnt2.Pos.X);
        }

        #endregion
    }

    class AreaMidConnectionBuilder : AreaConnectionBuilder
    {
        #region Constructors

        protected AreaMidConnectionBuilder(string name, SheetVM sheet) : base(name, sheet)
        {
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Puts the helper in the middle of this builder's range instead of at the far end; for
        /// example, a range of 100 to 200 gives 150. The lane coordinate still comes from
        /// nextBuilder.
        /// </summary>
        protected override IConPoint OnBuildHelperPoint(IConPoint conPnt, ConnectorSet conSet, AreaConnectionBuilder nextBuilder)
        {
            if (IsHorizontal)
            {
                double x = nextBuilder.HelperPointCoord(conPnt, conSet);
                double y = 0.5 * (MaxRange + MinRange);
                return new ConPointM(new Point(x, y));
            }

            double y2 = nextBuilder.HelperPointCoord(conPnt, conSet);
            return new ConPointM(new Point(0.5 * (MaxRange + MinRange), y2));
        }

        #endregion
    }
}
