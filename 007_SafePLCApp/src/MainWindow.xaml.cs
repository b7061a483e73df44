/*
 * Code-behind for the main window. The constructor hands the dock layout manager to LayoutHandler,
 * and once the window has loaded the user layout is applied and the splash screen closed. Ribbon
 * handlers reset, save and reload layouts, and closing the window saves the app settings. The rest
 * selects the default printer in the print combo, builds and tears down one diagnosis dock panel
 * per logical device, copies selected list view items to the clipboard, and brings the message
 * window forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Ribbon;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Docking.VisualElements;
using System.Windows.Data;
using SafePLC.MVVM.Converters;
using SafePLCApp.Core;
using SafePLCApp.Core.Settings;
using SafePLC.Core.Interfaces;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using Label = System.Windows.Controls.Label;
using Window = System.Windows.Window;
using SafePLC;

namespace SafePLCApp
{
	/// <summary>
	/// Interaktionslogik für MainWindow.xaml
	/// </summary>
	public partial class MainWindow
	{
		/// <summary>
		/// Holds the panels created by AddDiagnosisPanels, so that RemoveDiagnosisPanels removes
		/// exactly those from the dock controller before emptying the list.
		/// </summary>
		private readonly List<LayoutPanel> _diagnosisPanels = new List<LayoutPanel>();

		public MainWindow()
		{
			InitializeComponent();
			// Every later layout call in this class passes the same dock manager that
			// LayoutHandler is initialised with here.
			LayoutHandler.Init(this._dockLayoutManager);
			Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
			Application.Current.MainWindow = this;
			this.rDebug.IsVisible = false;
			// When this startup option is set, the message window opens showing Program output.
			if (SafePlcApi.Current.ShowAppOutputAfterStart)
			{
				ShowMessageWindow(MessageWindowOutputType.Program);
			}
		}

        private void EventMainWindowLoaded(object sender, EventArgs e)
		{
		    // The user layout is applied on Loaded, and only after that is the splash screen
		    // closed and the window activated to bring it to the front.
		    LayoutHandler.LoadUserNormalLayout(_dockLayoutManager, _ribbonControl, false);

            DXSplashScreen.Close();
            // ReSharper disable once RedundantThisQualifier
            this.Activate();
		}

		private void MainWindow_OnContentRendered(object sender, EventArgs e)
		{
			Messenger.Default.Send(new NotificationMessage("WindowContentRendered"));
		}

		private void EventResetLayoutClick(object sender, ItemClickEventArgs e)
		{
			LayoutHandler.ResetLayout(this._dockLayoutManager,this._ribbonControl);
		}

		private void EventSaveUserLayoutClick(object sender, RoutedEventArgs e)
		{
			LayoutHandler.SaveUserLayoutToFile(this._dockLayoutManager);
		}

		private void EventLoadUserLayoutClick(object sender, RoutedEventArgs e)
		{
			LayoutHandler.LoadUserLayout(this._dockLayoutManager, this._ribbonControl, false);
		}

		private void EventMainWindowClosed(object sender, EventArgs e)
		{
            // ReSharper disable once AccessToStaticMemberViaDerivedType
            System.Windows.Forms.Application.Exit();
            // Application.Exit only signals the Windows Forms message loops to end and then
            // returns, so this save still runs.
            AppSettingFile.Current.Save();
		}

		private void EventGcCollectClick(object sender, RoutedEventArgs e)
		{
		    GC.Collect();
		    // Waiting after Collect lets finalizers queued by that collection finish before the
		    // click handler returns.
		    GC.WaitForPendingFinalizers();
		}

	    private void BPrintPrinter_OnLoaded(object sender, RoutedEventArgs e)
	    {
            try
            {
                var queue = System.Printing.LocalPrintServer.GetDefaultPrintQueue();
                // If ItemsSource is not a PrintQueueCollection, the as-cast gives null and the ?.
                // on the next check skips the selection, leaving the editor empty.
                var printQueues = ((ComboBoxEditSettings)this.bPrintPrinter.EditSettings).ItemsSource as System.Printing.PrintQueueCollection;
                this.bPrintPrinter.EditValue = null;
                try
                {
                    // First throws when no queue's FullName matches the default queue. The inner
                    // catch turns that into no selection, so the editor keeps the null set above.
                    if (printQueues?.First(t => t.FullName == queue.FullName) != null)
                    {
                        this.bPrintPrinter.EditValue = printQueues.First(t => t.FullName == queue.FullName);
                    }
                }
                catch
                {
                    this.bPrintPrinter.EditValue = null;
                }
            }
            catch (System.Printing.PrintQueueException)
            {
                // Only a PrintQueueException reaches this handler, and it shows a localized
                // warning instead of selecting a printer.
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Print_Settings_Warning", true), "IDS_Print_Settings",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void AddDiagnosisPanels()
        {
            var logicalDevices = SafePlcApi.Current.Main.Document.LogicalTree.LogicalDevices;
            foreach (var logicalDevice in logicalDevices)
            {
                var panel = new LayoutPanel { Style = Resources["DiagnosisPanelStyle"] as Style };
                // The caption follows the device's Name. Closed is bound two-way through an
                // inverted converter, so closing the panel sets IsDiagnosisVisible to false and
                // setting it to true reopens the panel.
                panel.SetBinding(BaseLayoutItem.CaptionProperty, new Binding("Name") {Source = logicalDevice});
                panel.SetBinding(BaseLayoutItem.ClosedProperty, new Binding("IsDiagnosisVisible") { Source = logicalDevice.DeviceInterface, Mode = BindingMode.TwoWay, Converter = new InvertedBooleanConverter() });

                panel.Content = logicalDevice.DeviceInterface.DiagnosisControl;
                _diagnosisPanels.Add(panel);
                // Inserting at index 0 puts each new panel first in DiagnosisLayoutGroup. Devices
                // A, B and C therefore end up ordered C, B, A.
                _dockLayoutManager.DockController.Insert(DiagnosisLayoutGroup, panel, 0);
            }
        }

        private void RemoveDiagnosisPanels()
        {
            foreach (var panel in _diagnosisPanels)
            {
                // The DiagnosisControl is detached first because a WPF element can have only one
                // logical parent, and this frees it to be hosted by a new panel.
                panel.Content = null;
                _dockLayoutManager.DockController.RemovePanel(panel);
            }

            _diagnosisPanels.Clear();

            var logicalDevices = SafePlcApi.Current.Main.Document.LogicalTree.LogicalDevices;
            foreach (var logicalDevice in logicalDevices)
            {
                // After the panels are gone, every device's visibility flag is reset to false.
                logicalDevice.DeviceInterface.IsDiagnosisVisible = false;
            }
        }

        private void EventListViewCopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var listView = (ListView) sender;
            // Each selected item's ToString result is followed by a newline. For example, items A
            // and B give "A", newline, "B", newline.
            var strings = String.Empty;
            foreach (var item in listView.SelectedItems)
            {
                strings += item;
                strings += Environment.NewLine;
            }

            // Nothing is selected, or every item renders empty, so the clipboard is left
            // untouched.
            if (!String.IsNullOrEmpty(strings))
                Clipboard.SetText(strings);
        }

        private void EventListViewCopyCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            var listView = (ListView)sender;
            e.CanExecute = listView.SelectedItems.Count > 0;
        }

        private void ShowMessageWindow(MessageWindowOutputType mode)
        {
            // Restore brings the pane back if it was closed or hidden, and Activate then focuses
            // it before the requested output type is selected.
            _dockLayoutManager.DockController.Restore(paneMessageWindow);
            _dockLayoutManager.DockController.Activate(paneMessageWindow);
            SafePlcApi.Current.Main.MessageWindow.SetActiveOutputType(mode);
        } 
	}
}
