/*
 * Connector helper that spreads a drag over a branch by scaling. Initialize walks the points from
 * the connector up to the first junction and finds the largest X and Y distance from the
 * connector's offset point. It then gives each point a per-axis weight that falls with its
 * distance from the first collected point. Move scales the delta by those weights, then moves the
 * last branch point through MoveRefPoint so its perpendicular neighbors follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    internal class ScaleConnectorMoveHelper : BaseConnectorMoveHelper
    {
        #region Public Virtual Methods

        public override bool Initialize(VisualConnectorM connector)
        {
            _connector = connector;

            // we have to compute for each point the coef, with respect to the maximum specter
            Vector maxDist = new Vector();
            ConItemIterator iter = new ConItemIterator(_connector, obj => obj is ConPointM, null, false);
            while (!iter.IsDone)
            {
                ConPointM pnt = (ConPointM)iter.Current;
                _branchPnts.Add(pnt);

                Vector dist = _connector.GetOffsetPointM().Pos - pnt.Pos;
                maxDist.X = Math.Max(maxDist.X, Math.Abs(dist.X));
                maxDist.Y = Math.Max(maxDist.Y, Math.Abs(dist.Y));

                if (pnt.IsJunction)
                    break;

                iter.Next();
            }


            // The final point reached, the junction when one was met, is dropped and never moved.
            // False means no branch point is left.
            _branchPnts.RemoveAt(_branchPnts.Count - 1);
            if (_branchPnts.Count == 0)
                return false;

            _lastPnt = _branchPnts.Last();
            _branchPnts.Remove(_lastPnt);

            if (_lastPnt is OffsetPointM)
            {
                // The reference segment is the offset segment for an offset point, otherwise the
                // segment joining it to the previous branch point.
                _branchSegment = ((OffsetPointM)_lastPnt).OffsetSegmentM;
            }
            else
            {
                _branchSegment = _lastPnt.CommonSegment(_branchPnts.Last());
            }
            SetupRefPoint(_lastPnt, _branchSegment);

            // we have to compute for each point the coef, with respect to the maximum specter
            if (_branchPnts.Count != 0)
            {
                IConPoint compensator = _branchPnts.First();
                Vector maxDist1;
                foreach (ConPointM branchPnt in _branchPnts)
                {
                    Vector dist = branchPnt.Pos - compensator.Pos;
                    dist.X = Math.Abs(dist.X);
                    dist.Y = Math.Abs(dist.Y);
                    
                    Vector coef = new Vector(1, 1);
                    if (maxDist.X != 0)
                        coef.X = 1 - dist.X / maxDist.X;
                    if (maxDist.Y != 0)
                        coef.Y = 1 - dist.Y / maxDist.Y;
                    _branchCoefs.Add(coef);
                }

                maxDist1 = _lastPnt.Pos - compensator.Pos;
                maxDist1.X = Math.Abs(maxDist1.X);
                maxDist1.Y = Math.Abs(maxDist1.Y);

                if (maxDist.X != 0)
                    _lastCoef.X = 1 - maxDist1.X / maxDist.X;
                if (maxDist.Y != 0)
                    _lastCoef.Y = 1 - maxDist1.Y / maxDist.Y;
            }

            return true;
        }

        public override void Move(Vector delta)
        {
            for(int i=0; i<_branchPnts.Count; i++)
            {
                Vector newDelta = new Vector(delta.X * _branchCoefs[i].X, delta.Y * _branchCoefs[i].Y);

                _branchPnts[i].Pos += newDelta;
            }

            Vector newDelta1 = new Vector(delta.X * _lastCoef.X, delta.Y * _lastCoef.Y);
            // The reference point is moved last because MoveRefPoint also shifts the neighbors of
            // _lastPnt.
            MoveRefPoint(_lastPnt, _branchSegment, newDelta1);
        }

        #endregion

        #region Public Members

        protected ConPointM _lastPnt;
        protected ConSegmentM _branchSegment;
        protected List<ConPointM> _branchPnts = new List<ConPointM>();
        protected List<Vector> _branchCoefs = new List<Vector>();
        /// <summary>
        /// Stays (1,1) when no branch points remain, so the reference point then takes the full
        /// delta.
        /// </summary>
        protected Vector _lastCoef = new Vector(1, 1);
        #endregion
    }
}
