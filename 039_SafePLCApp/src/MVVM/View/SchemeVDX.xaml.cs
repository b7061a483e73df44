using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;

namespace SafePLCApp.MVVM.View
{
    /// <summary>
    /// UserControl that hosts the sheet tabs of a scheme.
    /// </summary>
    public partial class SchemeVDX : UserControl
    {
        /// <summary>
        /// Timer that measures the time spent over a scheme tab while the user is dragging. When the mouse is hovering over
        /// some scheme tab during a drag, we start waiting on an event from this timer. If the user leaves a tab while the timer is active,
        /// it gets stopped, otherwise the sheet of the tab under the mouse cursor is brought into view
        /// on the timer event processing.
        /// </summary>
        private DispatcherTimer _mouseOverTabTimer;

        /// <summary>
        /// The scheme tab the mouse was hovering over when the timer was started. If it equals <see cref="_currentTabUnderTabMouse"/>
        /// on the timer event processing, the sheet of that tab is brought into view.
        /// </summary>
        private DXTabItem _startTabUnderTabMouse;

        /// <summary>
        /// The scheme tab that is currently under the mouse cursor.
        /// </summary>
        private DXTabItem _currentTabUnderTabMouse;

        /// <summary>
        /// Contructor of the <see cref="SchemeVDX"/> class.
        /// </summary>
        public SchemeVDX()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when anything is dragged into the visibility area of a tab of the <see cref="SheetTabControl"/>.
        /// Starts the timer to measure a time spent over the tab, in order to be able to call the
        /// <see cref="OnMouseOverTabTimeElapsed"/> if it gets elapsed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The drag event arguments (unused).</param>
        private void TabItem_DragEnter(object sender, DragEventArgs e)
        {
            if (sender is DXTabItem
                && ((DXTabItem)sender).DataContext is ISheetVM)
            {
                // The timer is created lazily on the first drag over a sheet tab and reused
                // afterwards, so Tick is subscribed only once.
                if (_mouseOverTabTimer == null)
                {
                    _mouseOverTabTimer = new DispatcherTimer();
                    _mouseOverTabTimer.Tick += OnMouseOverTabTimeElapsed;
                    _mouseOverTabTimer.Interval = TimeSpan.FromMilliseconds(500);
                }
                else
                    _mouseOverTabTimer.Stop();
                // Stopping before Start restarts the full 500 ms interval when the cursor enters
                // another tab while the timer is still running.
                _mouseOverTabTimer.Start();

                // Only tabs bound to a sheet set the start tab; tabs bound to anything else never
                // start the timer.
                _startTabUnderTabMouse = (DXTabItem)sender;
            }
        }

        /// <summary>
        /// Called when anything is dragged out of the visibility area of a tab of the <see cref="SheetTabControl"/>.
        /// Stops the timer to measure a time spent over the tab.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The drag event arguments (unused).</param>
        private void TabItem_DragLeave(object sender, DragEventArgs e)
        {
            // Stop the timer
            if (_mouseOverTabTimer != null)
                _mouseOverTabTimer.Stop();

            // Clearing both fields means a tick already queued for this tab cannot bring its sheet
            // into view after the cursor has left.
            _startTabUnderTabMouse = null;
            _currentTabUnderTabMouse = null;
        }

        /// <summary>
        /// Called when anything is dragged over the visibility area of a tab of the <see cref="SheetTabControl"/>.
        /// Updates a tab under the mouse cursor, in order to be able to call the
        /// <see cref="OnMouseOverTabTimeElapsed"/> if it gets elapsed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The drag event arguments (unused).</param>
        private void TabItem_DragOver(object sender, DragEventArgs e)
        {
            // This runs for every tab, sheet or not, so the current tab always follows the cursor
            // even where no timer was started.
            _currentTabUnderTabMouse = sender as DXTabItem;
            // Moving onto another tab while the timer runs clears the start tab, so the pending
            // tick does nothing unless DragEnter on the new tab restarts the timer and sets it
            // again.
            if (!ReferenceEquals(_currentTabUnderTabMouse, _startTabUnderTabMouse))
                _startTabUnderTabMouse = null;
        }

        /// <summary>
        /// Called when the time measuring timer gets elapsed after 500 milliseconds are spent while
        /// the user keeps dragging over the same Scheme Tab.
        /// Brings the sheet of the corresponding Scheme Tab item into view.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments (unused).</param>
        private void OnMouseOverTabTimeElapsed(object sender, EventArgs e)
        {
            // Stop the timer
            if (_mouseOverTabTimer != null)
                _mouseOverTabTimer.Stop();

            // Both references must match: resting 500 ms counts only if the cursor never left the
            // tab the timer was started for. A tick with both fields null does nothing.
            if (_currentTabUnderTabMouse != null
                && (ReferenceEquals(_startTabUnderTabMouse, _currentTabUnderTabMouse)))
            {
                // The data context is read again at tick time, since the tab may have been rebound
                // during the 500 ms wait.
                ISheetVM sheet = _currentTabUnderTabMouse.DataContext as ISheetVM;
                if (sheet != null)
                    sheet.BringToView();
            }

            // Both fields are cleared after every tick, so each half-second rest brings the sheet
            // into view once, and a new DragEnter is needed for another.
            _currentTabUnderTabMouse = null;
            _startTabUnderTabMouse = null;
        }

        /// <summary>
        /// Handles the TabHiding event of the <see cref="SheetTabControl"/> instance.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TabControlTabHidingEventArgs"/> instance containing the event data.</param>
        private void TabControl_TabHiding(object sender, TabControlTabHidingEventArgs e)
        {
            // Cancelling keeps the control from hiding the tab itself; the sheet's close command
            // decides, so the tab goes away only if the bound collection drops the sheet.
            e.Cancel = true;
            DXTabControl tabControl = sender as DXTabControl;
            if (tabControl != null)
            {
                DXTabItem tabItem = tabControl.GetTabItem(e.TabIndex);
                if (tabItem != null 
                    && tabItem.DataContext != null 
                    && tabItem.DataContext is ISheetVM)
                {
                    ((ISheetVM) tabItem.DataContext).CloseCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Handles the TabAdding event of the <see cref="SheetTabControl"/> instance.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TabControlTabAddingEventArgs"/> instance containing the event data.</param>
        private void TabControl_TabAdding(object sender, TabControlTabAddingEventArgs e)
        {
            DXTabControl tabControl = sender as DXTabControl;
            if(tabControl != null && tabControl.DataContext is ISchemeVM)
            {
                ISchemeVM scheme = (ISchemeVM)tabControl.DataContext;
                if(scheme != null && Commands.AddNewSheetCommand.CanExecute(scheme))
                {
                    Commands.AddNewSheetCommand.Execute(scheme);
                }
            }
            // Cancelled on every path so the control never inserts a tab of its own; any new tab
            // comes from the scheme gaining a sheet, and when the command cannot execute nothing
            // is added.
            e.Cancel = true;
        }

    }
}
