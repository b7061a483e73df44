/*
 * Groups a primary item box with further item boxes so that the group keeps their current
 * arrangement on the sheet. The group is as high as the primary box and as wide as the union of
 * all items' expanded bounding boxes. The other items are placed by their sheet offsets from the
 * primary element.
 */
using System.Linq;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Arranger
{
    class NonDirtyItemsBoxElement : ComplexBoxElement
    {
        ItemBoxElement _primbox;

        public NonDirtyItemsBoxElement(ItemBoxElement primbox)
        {
            _primbox = primbox;
            this.AddChild(_primbox);
        }

        public override Size Size
        {
            get
            {
                Size size = _primbox.Size;
                size.Width = AllBBox.Width;
                return size;
            }
        }

        /// <summary>
        /// Returns the union of the item elements' expanded bounding boxes, or an empty Rect at the
        /// origin when there are none.
        /// </summary>
        protected Rect AllBBox
        {
            get 
            {
                var items = from itemBox in _children.OfType<ItemBoxElement>()
                            select itemBox.Element;
                Rect bbox = new Rect();
                if (items.Any())
                    bbox = items.First().BoundingBoxExpanded;

                foreach(VisualElementVM item in items)
                    bbox.Union(item.BoundingBoxExpanded);

                return bbox;                
            }
        }

        public override void ComputeRelativePosition()
        {
            Vector delta = new Vector();

            Rect allbbox = AllBBox;

            // primary box element
            {
                // The primary box shifts right by its element's distance from the union's left
                // edge and stays at the top.
                delta.X = _primbox.Element.AbsPos.X - allbbox.Left;
                _primbox.RelativePos = (Point)delta;

                // secondary box element
                Vector delta2 = (Vector)_primbox.Element.AbsPos - delta;
                // After the primary's margins are subtracted, each secondary element keeps its
                // current sheet offset from the primary element, which sits its margins inside its
                // box.
                delta2.X -= BoxElement.Square * _primbox.GetMargin(BoxElement.MarginPos.eLeft);
                delta2.Y -= BoxElement.Square * _primbox.GetMargin(BoxElement.MarginPos.eTop);

                foreach (ItemBoxElement boxElement in _children.OfType<ItemBoxElement>()
                    .Where(obj => obj != _primbox))
                {
                    Point myOffset = boxElement.Element.AbsPos - delta2;
                    boxElement.RelativePos = myOffset;
                }
            }
        }
    }
}
