/*
 * An adorner over a CanvasV that owns a private Canvas for its own visuals, keeps its cursor in
 * step with the canvas cursor, and hands preview mouse down, move, up and wheel input back to the
 * adorned canvas. SetCursor saves the adorner's own cursor the first time an override is applied
 * and puts it back when called with null. Because of this, repeated overrides all return to the
 * one saved original. The cursor handler is subscribed in the constructor only when a canvas is
 * given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SafePLC.MVVM.View.Canvas.Adorners
{
    class BaseAdorner : Adorner
    {
        /// <summary>
        /// Created once per adorner and handed to derived classes through GetAdornerCanvas.
        /// </summary>
        private readonly System.Windows.Controls.Canvas _adornerCanvas;

        /// <summary>
        /// Cursor that was on the adorner before the first override; it is only meaningful while
        /// _isBaseCursor is true.
        /// </summary>
        private Cursor _baseCursor;
        /// <summary>
        /// Separate flag because a saved null cursor must be told apart from nothing saved.
        /// </summary>
        private bool _isBaseCursor;

        public BaseAdorner(CanvasV canvasV)
            : base(canvasV)
        {
            _adornerCanvas = new System.Windows.Controls.Canvas();

            if (canvasV != null)
                canvasV.CursorChanged += ParentCanvasOnCursorChanged;
        }

        /// <summary>
        /// Позволяет установить курсов курсор, при не изменении текущей ноды
        /// </summary>
        /// <param name="cursor"></param>
        protected void SetCursor(Cursor cursor)
        {
            if (cursor != null)
            {
                // Only the first override saves the original; later overrides replace the cursor
                // but keep that saved value.
                if (!_isBaseCursor)
                {
                    _isBaseCursor = true;
                    _baseCursor = Cursor;
                }
                Cursor = cursor;
            }
            else
            {
                // A null call with nothing saved changes nothing.
                if (_isBaseCursor)
                {
                    Cursor = _baseCursor;
                    _baseCursor = null;
                    _isBaseCursor = false;
                }
            }
        }

        #region Override Methods

        /// <summary>
        ///получить холст
        /// </summary>
        /// <returns>Пренеец</returns>
        protected CanvasV GetParentCanvas()
        {
            // Yields null when the adorned element is not a CanvasV.
            return AdornedElement != null ? AdornedElement as CanvasV : null;
        }

        /// <summary>
        /// Получить коллекцию элементов на холсте адорнера
        /// </summary>
        /// <returns>партент для элементов</returns>
        protected System.Windows.Controls.Canvas GetAdornerCanvas()
        {
            return _adornerCanvas;
        }

        private void ParentCanvasOnCursorChanged(object sender, System.EventArgs eventArgs)
        {
            // A non-null sender that is not a FrameworkElement is ignored; only a null sender
            // restores the saved cursor.
            if (sender != null)
            {
                var element = sender as FrameworkElement;
                if (element != null)
                {
                    SetCursor(element.Cursor);
                    return;
                }
            }
            else
            {
                SetCursor(null);
            }
        }

        /// <summary>
        /// Input landing on the adorner layer goes to the canvas's Adorner_* handlers, so it is
        /// handled as if it had hit the canvas.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            GetParentCanvas().Adorner_MouseDown(e);
        }

        
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            GetParentCanvas().Adorner_MouseMove(e);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            GetParentCanvas().Adorner_MouseUp(e);
        }


        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            GetParentCanvas().Adorner_MouseWheel(e);
        }

        #endregion
    }
}
