/*
 * Point and segment subclasses used for rubber-band connections; the segment adds a settable
 * IsHelper flag that starts false.
 */
using SafePLC.Core;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    class RubberbandPointM : ConPointM
    {
        public RubberbandPointM(Point pnt) : base(pnt) { }
    }

    class RubberbandSegmentM : ConSegmentM
    {
        public RubberbandSegmentM(ConnectionM connection = null)
            : base(connection)
        {
            IsHelper = false;
        }

        public bool IsHelper { get; set; }
    }
}
