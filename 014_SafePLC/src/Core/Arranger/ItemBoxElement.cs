using System.Windows;

using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Arranger
{
    /// <summary>
    /// Item box element. Used for Logic chain items
    ///     (Device Logic, or Induced Faults)
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{GetType().Name,nq}: element={_element.Name}")]
    class ItemBoxElement : BoxElement
    {
        #region Member Variables

        /// <summary>
        /// Size and ElementPos read through this field, so an ItemBoxElement built with the default
        /// null element must be given one before layout.
        /// </summary>
        VisualElementVM _element;
        bool _isHelper;

        #endregion // Member Variables


        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="element">underlying visual element</param>
        /// <param name="isHelper">dirty or non-dirty IFault</param>
        public ItemBoxElement(VisualElementVM element = null, bool isHelper = false)
        {
            _element = element;
            _isHelper = isHelper;
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Underlying visual element
        /// </summary>
        public VisualElementVM Element
        {
            get
            {
                return _element;
            }
            set
            {
                _element = value;
            }
        }

        /// <summary>
        /// dirty or non-dirty IFault ?
        /// </summary>
        public bool IsHelper
        {
            get { return _isHelper; }
            set { _isHelper = value; }
        }

        /// <summary> kick element down (true) or up (false) </summary>
        public bool IsItemKickable 
        { 
            set
            {
                if (value)
                    this.AddKickable(this);
                else
                    this.RemoveKickable(this);
            }
        }

        /// <summary>
        /// Outer size in model units
        /// </summary>
        public override Size Size
        {
            get
            {
                // The element's expanded bounding box, plus the margins converted from grid
                // squares to model units, makes the outer size.
                Size sz = _element.BoundingBoxExpanded.Size;
                sz.Width += BoxElement.Square * GetMargin(BoxElement.MarginPos.eLeft);
                sz.Width += BoxElement.Square * GetMargin(BoxElement.MarginPos.eRight);
                sz.Height += BoxElement.Square * GetMargin(BoxElement.MarginPos.eTop);
                sz.Height += BoxElement.Square * GetMargin(BoxElement.MarginPos.eBottom);
                return sz;
            }
        }

        /// <summary>
        /// Absolute position of the element relative to its parent origin
        /// </summary>
        public Point ElementPos
        {
            get
            {
                // The element sits inside the left and top margins, so its position is Pos shifted
                // by those margins in squares.
                Point pos = this.Pos;
                pos.X += BoxElement.Square * GetMargin(BoxElement.MarginPos.eLeft);
                pos.Y += BoxElement.Square * GetMargin(BoxElement.MarginPos.eTop);
                return pos;
            }
        }
        #endregion // Properties


        #region Overrides

        public override void AddKickable(ItemBoxElement boxElement)
        {
            base.AddKickable(boxElement);     // add others (by type) which are kickable with me.

            // This registers both the given box and this box. Because of that, setting
            // IsItemKickable passes this box in twice.
            base.AddKickable(this);           // add me (by type).
        }
 
 
        #endregion // Overrides
    }
}
