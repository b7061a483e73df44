/*
 * Hosts the application's main window. Its docking layout is managed through LayoutHandler,
 * initialised in the constructor and filled from the saved user layout once the window has loaded.
 * On close it saves settings, shuts down and forces an exit. Diagnosis panels are built per
 * logical device of the current document and tracked in _diagnosisPanels, which
 * RemoveDiagnosisPanels empties again. The window also handles ListView copying, default printer
 * selection and showing the message window.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Ribbon;
using GalaSoft.MvvmLight.Messaging;
using SafePLC;
using SafePLCApp.Core;
using SafePLCApp.Core.Settings;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Converters;
using SafePLC.MVVM.View;

#endregion

namespace SafePLCApp
{
	/// <summary>
	/// Interaktionslogik für MainWindow.xaml
	/// </summary>
	// The MainWindow of SafePlcApp
	public partial class MainWindow
	{
		// List of possible diagnosis panels
		private readonly List<LayoutPanel> _diagnosisPanels = new List<LayoutPanel>();

		#region ctor
		public MainWindow()
		{
			InitializeComponent();
			// _dockLayoutManager is created by InitializeComponent, so the layout handler can only
			// be initialised after it.
			LayoutHandler.Init(_dockLayoutManager);
			Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);

			// Registering this as the application main window lets other code reach it through
			// Application.Current.
			Application.Current.MainWindow = this;
			rDebug.IsVisible = false; // Hide special hidden debug page
			if (SafePlcApi.Current.ShowAppOutputAfterStart)
			{
				ShowMessageWindow(MessageWindowOutputType.PlcApp);
			}
		}
		#endregion

		#region events

		// On window loaded
		private void EventMainWindowLoaded(object sender, EventArgs e)
		{
			// The user layout is applied before the splash screen closes, and Activate then brings
			// the finished window to the front.
			LayoutHandler.LoadUserNormalLayout(_dockLayoutManager, _ribbonControl, false);
			DXSplashScreen.Close();
			this.Activate();
		}

		private void MainWindow_OnContentRendered(object sender, EventArgs e)
		{
			// Broadcasts a plain string token so other Messenger subscribers know the window has
			// rendered its content.
			Messenger.Default.Send(new NotificationMessage("WindowContentRendered"));
		}

		// restore given layout by clicking corresponding ribbon tabs
		private void EventResetLayoutClick(object sender, ItemClickEventArgs e)
		{
			LayoutHandler.ResetLayout(_dockLayoutManager, _ribbonControl);
		}
		private void EventSaveUserLayoutClick(object sender, RoutedEventArgs e)
		{
			LayoutHandler.SaveUserLayoutToFile(_dockLayoutManager);
		}

		private void EventLoadUserLayoutClick(object sender, RoutedEventArgs e)
		{
			LayoutHandler.LoadUserLayout(_dockLayoutManager, _ribbonControl, false);
		}
		// On closing the application
		private void EventMainWindowClosed(object sender, System.EventArgs e)
		{
			// Settings are saved first, because Shutdown ends the application's message loop.
			AppSettingFile.Current.Save();
			Application.Current.Shutdown();
			// Forcefully kill if launched process is still running after 5 seconds
			new Thread(() =>
			{
				// As a background thread it does not keep the process alive itself; if other
				// foreground work still runs after 5000 ms, Environment.Exit ends the process.
				Thread.CurrentThread.IsBackground = true;
				Thread.Sleep(5000);
				Environment.Exit(0);
			}).Start();
		}

		// Collect .Net Garbage
		private void EventGcCollectClick(object sender, RoutedEventArgs e)
		{
			// Collecting and then waiting for finalizers lets objects with finalizers actually
			// release their resources.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		// Set the default printer as standard
		private void BPrintPrinter_OnLoaded(object sender, RoutedEventArgs e)
		{
			var defaultPrinter = LocalPrintServer.GetDefaultPrintQueue();
			defaultPrinter.Refresh();

			// The ItemsSource is used only when it is a PrintQueueCollection; otherwise list is
			// null and no printer is preselected.
			var list = ((ComboBoxEditSettings)bPrintPrinter.EditSettings).ItemsSource as PrintQueueCollection;

			bPrintPrinter.EditValue = null;
			try
			{
				// First throws when no queue has the default printer's FullName, and the catch
				// then leaves the selection empty.
				if (list != null && list.First(t => t.FullName == defaultPrinter.FullName) != null)
					bPrintPrinter.EditValue = list.First(t => t.FullName == defaultPrinter.FullName);
			}
			catch
			{
				// No common printer
				bPrintPrinter.EditValue = null;
			}
		}
		#endregion

		#region private functions

		// Add diagnosis panels (One panel for each logical device)
		private void AddDiagnosisPanels()
		{
			foreach (var logicalDevice in SafePlcApi.Current.Main.Document.LogicalTree.LogicalDevices)
			{
				var panel = new LayoutPanel
				{
					Style = Resources["DiagnosisPanelStyle"] as Style
				};

				// The panel caption follows the device's Name, so renaming the device retitles its
				// panel.
				var captionBinding = new Binding(nameof(logicalDevice.Name)) { Source = logicalDevice };
				panel.SetBinding(BaseLayoutItem.CaptionProperty, captionBinding);

				// Two-way with an inverted converter: IsDiagnosisVisible true means Closed false,
				// and closing the panel sets IsDiagnosisVisible to false.
				var visibilityBinding = new Binding(nameof(logicalDevice.DeviceInterface.IsDiagnosisVisible))
				{ Source = logicalDevice.DeviceInterface, Mode = BindingMode.TwoWay, Converter = new InvertedBooleanConverter() };
				panel.SetBinding(BaseLayoutItem.ClosedProperty, visibilityBinding);

				((ContentItem)panel).Content = logicalDevice.DeviceInterface.DiagnosisControl;

				_diagnosisPanels.Add(panel);

				// Inserting at index 0 puts each new panel first, so with devices A, B, C the
				// group shows C, B, A.
				_dockLayoutManager.DockController.Insert(DiagnosisLayoutGroup, panel, 0);
			}
		}

		// Remove diagnosis panels
		private void RemoveDiagnosisPanels()
		{
			// Detaching the diagnosis control before removing the panel frees it so it can be
			// hosted again by a later AddDiagnosisPanels call.
			foreach (var panel in _diagnosisPanels)
			{
				((ContentItem)panel).Content = null;
				_dockLayoutManager.DockController.RemovePanel(panel);
			}
			_diagnosisPanels.Clear();

			// Resetting the flags keeps every device's visibility consistent with there being no
			// panels.
			foreach (var device in SafePlcApi.Current.Main.Document.LogicalTree.LogicalDevices)
			{
				device.DeviceInterface.IsDiagnosisVisible = false;
			}
		}

		// Copy action fur ListView with Ctrl + C
		private void EventListViewCopyExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var listView = (ListView)sender;
			string clipboardText = string.Empty;
			// Each selected item's ToString goes on its own line; with no selection the clipboard
			// is left untouched.
			foreach (var item in listView.SelectedItems)
			{
				clipboardText += item.ToString();
				clipboardText += Environment.NewLine;
			}
			if (!String.IsNullOrEmpty(clipboardText))
			{
				Clipboard.SetText(clipboardText);
			}
		}

		// Check if a copy action is allowed for current widget
		private void EventListViewCopyCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			var listView = (ListView)sender;
			e.CanExecute = listView.SelectedItems.Count > 0;
		}

		// Show the message window with selected output type
		private void ShowMessageWindow(MessageWindowOutputType mode)
		{
			// Restore brings the pane back if it was closed or hidden, and Activate then focuses
			// it before the output type is switched.
			_dockLayoutManager.DockController.Restore(paneMessageWindow);
			_dockLayoutManager.DockController.Activate(paneMessageWindow);
			SafePlcApi.Current.Main.MessageWindow.SetActiveOutputType(mode);
		}
		#endregion
	}
}
