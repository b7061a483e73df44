/*
 * A connector pin's WPF control. A left mouse press asks ConnectionCreatorV.Singleton to start
 * drawing a connection from this connector. While loaded, the control follows the cursor of its
 * enclosing CanvasV and keeps its own cursor so it can restore it. IsFiltered is forwarded to an
 * IFilterable DataContext. A non-empty DiagnosticLabel swaps in a diagnostics control template
 * found as a resource, and an empty one swaps back to the normal template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.View.Canvas.Adorners;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.View.Canvas
{
    class ConnectorV : Control
    {
        #region Fields

        /// <summary>
        /// Registered as attached properties, so other elements can carry them too; Occupied
        /// defaults to true and IsInput to false.
        /// </summary>
        public static readonly DependencyProperty OccupiedProperty = DependencyProperty.RegisterAttached(
            "Occupied", typeof(bool), typeof(ConnectorV), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty IsInputProperty = DependencyProperty.RegisterAttached(
            "IsInput", typeof(bool), typeof(ConnectorV), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsFilteredProperty = DependencyProperty.Register("IsFiltered", typeof(bool), typeof(ConnectorV),
            new FrameworkPropertyMetadata(true, OnFilteredStateChanged));

        public static readonly DependencyProperty DiagnosticLabelProperty = DependencyProperty.Register("DiagnosticLabel", typeof(string), typeof(ConnectorV),
            new PropertyMetadata(null, DiagnosticLabelChangedCallback));

        /// <summary>
        /// Holds the connector's own cursor from before the canvas first overrode it.
        /// </summary>
        Cursor _baseCursor;
        /// <summary>
        /// Marks that a cursor was saved, so a saved null cursor can still be told apart from
        /// nothing saved.
        /// </summary>
        bool _bBaseCursor;

        /// <summary>
        /// Tracks which template is applied, so templates are swapped only when the label changes
        /// between empty and non-empty.
        /// </summary>
        bool _isShowingDiagnosticLabel = false;

        #endregion

        #region Properties

        public bool Occupied
        {
            get
            {
                return (bool)GetValue(OccupiedProperty);
            }
            set
            {
                SetValue(OccupiedProperty, value);
            }
        }

        public bool IsInput
        {
            get
            {
                return (bool)GetValue(IsInputProperty);
            }
            set
            {
                SetValue(IsInputProperty, value);
            }
        }

        public bool IsFiltered
        {
            get { return (bool)GetValue(IsFilteredProperty); }
            set { SetValue(IsFilteredProperty, value); }
        }

        public string DiagnosticLabel
        {
            get { return (string)GetValue(DiagnosticLabelProperty); }
            set { SetValue(DiagnosticLabelProperty, value); }
        }

        /// <summary>
        /// Null when the DataContext is not a VisualConnectorVM.
        /// </summary>
        public VisualConnectorVM ConnectorVM
        {
            get { return DataContext as VisualConnectorVM; }
        }


        #endregion

        #region Constructor

        public ConnectorV()
        {
            // The canvas subscription is tied to Loaded and Unloaded because the parent CanvasV
            // can only be found while the connector is in the visual tree.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #endregion

        #region Protected
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // The press is marked handled only when drawing actually starts; otherwise it keeps
            // routing to the canvas and other handlers.
            if (ConnectionCreatorV.Singleton.Start(this, new Point()))
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Private
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            CanvasV canvas = GetCanvasV();
            if (canvas != null)
            {
                canvas.CursorChanged += CanvasVOnCursorChanged;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            CanvasV canvas = GetCanvasV();
            if (canvas != null)
            {
                canvas.CursorChanged -= CanvasVOnCursorChanged;
            }
        }
        /// <summary>
        /// A null sender restores the saved cursor; a non-null sender that is not a
        /// FrameworkElement changes nothing.
        /// </summary>
        private void CanvasVOnCursorChanged(object sender, EventArgs eventArgs)
        {
            if (sender != null)
            {
                FrameworkElement element = sender as FrameworkElement;
                if (element != null)
                {
                    SetCursor(element.Cursor);
                }
            }
            else
            {
                SetCursor(null);
            }
        }

        private CanvasV GetCanvasV()
        {
            return this.FindParentByType<CanvasV>();
        }

        /// <summary>
        /// Example: the connector shows Hand and the canvas switches to Cross, so Hand is saved and
        /// Cross is applied. The canvas then switches to Wait: Hand stays saved and Wait is
        /// applied. A null then restores Hand and resets the saved state.
        /// </summary>
        private void SetCursor(Cursor cursor)
        {
            if (cursor != null)
            {
                if (!_bBaseCursor)
                {
                    _bBaseCursor = true;
                    _baseCursor = Cursor;
                }
                Cursor = cursor;
            }
            else
            {
                if (_bBaseCursor)
                {
                    Cursor = _baseCursor;

                    // and reset

                    _baseCursor = null;
                    _bBaseCursor = false;
                }
            }
        }

        private static void OnFilteredStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == (bool)e.OldValue)
            {
                return;
            }
            FrameworkElement element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }

            IFilterable vm = element.DataContext as IFilterable;
            if (vm == null)
            {
                return;
            }

            vm.IsFiltered = (bool)e.NewValue;
        }

        private static void DiagnosticLabelChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Compares the boxed values by reference; the shown flag below still keeps equal or
            // repeated non-empty values from reapplying the template.
            if (e.NewValue == e.OldValue) return;

            var connectorV = (ConnectorV)d;
            var v = e.NewValue as string;
            // Example: null to "X" applies the diagnostics template; "X" to "Y" does nothing; "Y"
            // to empty restores the normal template.
            if (!String.IsNullOrEmpty(v))
            {
                if (!connectorV._isShowingDiagnosticLabel)
                {
                    connectorV._isShowingDiagnosticLabel = true;
                    connectorV.ShowDiagnosticLabel();
                }
            }
            else
            {
                if (connectorV._isShowingDiagnosticLabel)
                {
                    connectorV._isShowingDiagnosticLabel = false;
                    connectorV.HideDiagnosticLabel();
                }
            }
        }

        private void ShowDiagnosticLabel()
        {
            // If the resource is not found the current template stays, although the flag already
            // records the label as shown.
            var template = TryFindResource("ConnectorVTemplateDiagnostics") as ControlTemplate;
            if (template != null)
            {
                Template = template;
            }
        }

        private void HideDiagnosticLabel()
        {
            var template = TryFindResource("ConnectorVTemplate") as ControlTemplate;
            if (template != null)
            {
                Template = template;
            }
        }
        #endregion
    }
}
