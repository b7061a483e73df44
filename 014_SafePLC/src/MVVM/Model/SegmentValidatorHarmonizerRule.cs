/*
 * Harmonizer rule created with a flag that marks it as a pre-validator. Harmonize examines the
 * connection's segments and offset points but returns false in every case, including a null
 * connection. It therefore never reports that the connection changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SafePLC.MVVM.Model
{
    internal class SegmentValidatorHarmonizerRule : HarmonizerRule
    {
        #region Ctor

        public SegmentValidatorHarmonizerRule(bool isPreValidator)
        {
            _isPreValidator = isPreValidator;
        }

        #endregion

        #region Public Virtual Methods

        public override bool Harmonize(ConnectionM connection)
        {
            if (connection == null)
                return false;

            IList<ConSegmentM> segmentList = connection.Segments;
            bool hasBadLength = segmentList.Any(obj => obj.StartPnt == obj.EndPnt);
            bool hasJaggedSegment = segmentList.Any(obj => Math.Abs(obj.StartPnt.Pos.X - obj.EndPnt.Pos.X) > 1e-05 && 
                                                           Math.Abs(obj.StartPnt.Pos.Y - obj.EndPnt.Pos.Y) > 1e-05);
            bool hasOrphanOffsetPnt = connection.OffsetPoints.Any(obj => obj.Segments.OfType<OffsetSegmentM>().Any() == false);

            return false;
        }

        #endregion

        #region Protected Data Members

        protected bool _isPreValidator;

        #endregion
    }
}
