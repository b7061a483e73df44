/*
 * A placeholder box with a fixed size and no content. Its reported size grows by its margins,
 * counted in Square units, unless the box is zero-sized.
 */
#region Imports

using System.Diagnostics;
using System.Windows;

#endregion Imports

namespace SafePLC.Core.Arranger
{
    //=======================================================================
    [DebuggerDisplay("{GetType().Name,nq}: size={_size}")]
    internal class EmptyBoxElement : BoxElement
    {
        private Size _size;

        /// <summary>
        /// Copies the reported Size of basedOn; with no source, the box stays zero-sized and empty.
        /// </summary>
        public EmptyBoxElement(BoxElement basedOn = null)
        {
            if (basedOn != null)
                _size = basedOn.Size;
        }

        public EmptyBoxElement(Size size)
        {
            _size = size;
        }
        
        public override Size Size
        {
            get
            {
                var size = _size;

                // A zero-sized box stays zero, so margins never make an empty placeholder take up
                // space.
                if (IsEmpty)
                    return size;

                // Margins are counted in grid squares; e.g. with Square 10, a left margin of 1 and
                // a right margin of 2 add 30 to the width.
                size.Width += Square * GetMargin(MarginPos.eLeft);
                size.Width += Square * GetMargin(MarginPos.eRight);

                size.Height += Square * GetMargin(MarginPos.eTop);
                size.Height += Square * GetMargin(MarginPos.eBottom);
                
                return size;
            }
        }
        public override bool IsEmpty { get { return _size.Width == 0 && _size.Height == 0; } }

        public void SetSize(Size size)
        {
            _size = size;
        }
    }
}
