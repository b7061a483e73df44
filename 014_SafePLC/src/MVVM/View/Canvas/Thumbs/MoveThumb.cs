using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.View.Canvas.Thumbs
{
    /// <summary>
    /// Мувинг Thumb для wire и связей.
    /// Отвечает только за перетягивание и соединение wire одного листа(2-й,часть) - через обработку dragdrop событий из баз класса.  
    /// </summary>
    class MoveThumb : BaseThumb
    {
        /// <summary>
        /// Текущие координаты мыши
        /// </summary>
        protected Point CurrentMousePos;


        #region Event Handlers

        /// <summary>
        /// Both flags are reset at drag start so an earlier drag cannot leave them set.
        /// </summary>
        protected override void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            this.SetIsDrag(false);
            this.SetIsDragFinished(false);
        }

        protected override void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The flag is set on the first delta, so a click without movement is not treated as a
            // drag.
            this.SetIsDrag(true);

            if (GetCanvasV() != null)
            {
                CurrentMousePos = Mouse.GetPosition(GetCanvasV()); 
            }
        }

        /// <summary>
        /// Detaches the stop handler on every completion; removing a handler that was never added
        /// does nothing.
        /// </summary>
        protected override void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // убираем событие обнавления
            if (GetCanvasV() != null)
            {
                GetCanvasV().CanvasStopDrag -= OnCanvasStopDrag;
            }

            this.GetIsDragFinished();
            this.SetIsDragFinished(true);
        }

        #endregion

        // public ctor
        // ReSharper disable once EmptyConstructor
        public MoveThumb() { }
    }
}
