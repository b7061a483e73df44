/*
 * Adds two behaviours to a tab control of sheets. Holding a drag over the same sheet tab for half
 * a second brings that sheet into view. The control's own close and add actions on tabs are
 * cancelled and replaced by the sheet's CloseCommand and by AddNewSheetCommand. The drag handlers
 * share a lazily created timer, the tab where the drag entered and the tab last reported under the
 * pointer, and the timer tick acts only if those two tabs match.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Events;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLCApp.MVVM.ViewModel;

namespace SafePLCApp.MVVM.View
{
    /// <summary>
    /// Логика взаимодействия для SchemeVDX.xaml
    /// </summary>
    public partial class SchemeVDX : UserControl
    {
        /// <summary>
        /// Created on the first qualifying drag enter and then reused; each later enter restarts
        /// its 500 ms interval.
        /// </summary>
        private DispatcherTimer _mouseOverTabTimer;
        private DXTabItem       _startTabUnderTabMouse;
        private DXTabItem       _currentTabUnderTabMouse;


        public SchemeVDX()
        {
            InitializeComponent();
        }

        #region События вкладок

        /// <summary>
        /// Only tabs bound to an ISheetVM start the timer. Stop followed by Start makes the
        /// half-second count again from this enter.
        /// </summary>
        private void TabItem_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            if (sender is DXTabItem)
            {
                var dataContext = (sender as DXTabItem).DataContext;
                if (dataContext is ISheetVM)
                {
                    if (_mouseOverTabTimer == null)
                    {
                        _mouseOverTabTimer = new DispatcherTimer();
                        _mouseOverTabTimer.Tick += OnMouseOverTabTimeElapsed;
                        _mouseOverTabTimer.Interval = TimeSpan.FromMilliseconds(500);
                    }
                    else
                        _mouseOverTabTimer.Stop();
                    _mouseOverTabTimer.Start();
                    _startTabUnderTabMouse = (sender as DXTabItem);

                }
            }
        }

        private void TabItem_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            if (_mouseOverTabTimer != null)
                _mouseOverTabTimer.Stop();

            _startTabUnderTabMouse = null;
            _currentTabUnderTabMouse = null;

        }

        private void TabItem_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            _currentTabUnderTabMouse = sender as DXTabItem;
            // A mismatch cancels the pending hover. For example, dragging from a sheet tab onto a
            // tab not bound to an ISheetVM leaves the start tab as the sheet tab, so it is cleared
            // here.
            if (!object.Equals(_currentTabUnderTabMouse, _startTabUnderTabMouse))
                _startTabUnderTabMouse = null;
        }

        private void OnMouseOverTabTimeElapsed(object sender, EventArgs e)
        {
            if (_mouseOverTabTimer != null)
                _mouseOverTabTimer.Stop();

            // DragOver must have reported a tab, and it must be the tab where the drag entered.
            // Both fields are then cleared, so one hover brings a sheet into view at most once
            // until a new drag enter.
            if (_currentTabUnderTabMouse != null && object.Equals(_startTabUnderTabMouse, _currentTabUnderTabMouse))
            {
                var viewmodel = _currentTabUnderTabMouse.DataContext as ISheetVM;
                if (viewmodel != null) viewmodel.BringToView();
            }
            _currentTabUnderTabMouse = null;
            _startTabUnderTabMouse = null;
        }

        #endregion

        private void TabControl_TabHiding(object sender, TabControlTabHidingEventArgs e)
        {
            // Always cancelled, so the control never hides a tab itself. Closing is left to the
            // sheet's CloseCommand, and tabs not bound to an ISheetVM do nothing.
            e.Cancel = true;
            var tabControl = sender as DXTabControl;
            if (tabControl != null)
            {
                var tabItem = tabControl.GetTabItem(e.TabIndex);
                if (tabItem != null && tabItem.DataContext != null && tabItem.DataContext is ISheetVM)
                {
                    var sheetVM = tabItem.DataContext as ISheetVM;
                    sheetVM.CloseCommand.Execute(null);
                }
            }
        }


        private void TabControl_TabAdding(object sender, TabControlTabAddingEventArgs e)
        {
            var dxTabControl = sender as DXTabControl;
            if (dxTabControl != null && dxTabControl.DataContext is ISchemeVM)
            {
                var schemeVm = (ISchemeVM)dxTabControl.DataContext;
                if (schemeVm != null)
                {
                    if (Commands.AddNewSheetCommand.CanExecute(schemeVm))
                    {
                        Commands.AddNewSheetCommand.Execute(schemeVm);
                    }
                }
            }
            // Cancelled whether or not the command ran, so the control never inserts a tab of its
            // own.
            e.Cancel = true;
        }
    }
}
