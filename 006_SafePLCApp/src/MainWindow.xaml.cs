using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Ribbon;
using GalaSoft.MvvmLight.Messaging;
using SafePLC;
using SafePLC.Common.Gui.Interactions.Ribbon;
using SafePLC.Common.Gui.Interactions.WaitIndicator;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Converters;
using SafePLCApp.Core.Settings;
using SafePLCApp.MVVM.Converters;
using SafePLCApp.MVVM.View;
using System.Windows.Interactivity;

namespace SafePLCApp
{
    /// Interaction logic for MainWindow.xaml
    public partial class MainWindow : DXRibbonWindow
    {
        /// List with all diagnosis panels.
        private readonly List<LayoutPanel> _diagnosisPanels = new List<LayoutPanel>();

        /// The document whose schemes are shown in the document group, and its scheme list.
        private IDocumentVM _schemesDocument;
        private IEnumerable<object> _schemes;

        /// Initializes a new instance of the  class.
        public MainWindow()
        {
            InitializeComponent();
            SafePLCApp.Core.LayoutHandler.Init(this._dockLayoutManager);

            // Position, size and state of the last session (saved on close with the settings file).
            MainWindowStateSettings windowState = AppSettingFile.Current.MainWindowStateSettings;
            this.Left = windowState.Left;
            this.Top = windowState.Top;
            this.Width = windowState.Width;
            this.Height = windowState.Height;
            this.WindowState = windowState.WindowState == WindowState.Minimized ? WindowState.Normal : windowState.WindowState;

            // register for notification messages
            Messenger.Default.Register<NotificationMessage>(this, this.NotificationMessageReceived);

            // Set explicitly so code reaching Application.Current.MainWindow gets this instance
            // from construction on.
            Application.Current.MainWindow = this;
            this.rDebug.IsVisible = false;

            if (SafePlcApi.Current.ShowAppOutputAfterStart)
            {
                this.ShowMessageWindow(MessageWindowOutputType.Application);
            }

            // The core's main view model is the window's data context; the scheme tabs follow
            // its document, the restore items of the Window page follow their panes.
            this.DataContext = SafePlcApi.Current.Main;
            ((INotifyPropertyChanged)SafePlcApi.Current.Main).PropertyChanged += this.MainVMPropertyChanged;
            this.JoinSchemes();
            this.JoinPaneItems();
            ((ComboBoxEditSettings)this.bPrintPrinter.EditSettings).ItemsSource = new SafePLCApp.Core.Print.LocalPrintServer().GetPrintQueues(
                new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });

            // The paper sizes follow the chosen printer; a new size or new margins reshape the preview.
            DependencyPropertyDescriptor editValue = DependencyPropertyDescriptor.FromProperty(BarEditItem.EditValueProperty, typeof(BarEditItem));
            editValue.AddValueChanged(this.bPrintPrinter, this.PrintPrinterChanged);
            editValue.AddValueChanged(this.bPrintPrintSize, (s, e) => Commands.ResizePreviewDocumentCommand.TryExecute(null));
            foreach (BarEditItem margin in new[] { this.bPrintMarginLeft, this.bPrintMarginRight, this.bPrintMarginTop, this.bPrintMarginBottom })
            {
                editValue.AddValueChanged(margin, (s, e) => Commands.ChangePreviewDocumentMargin.TryExecute(null));
            }

            // The wait indicator of the core and the plug-ins (library reload) covers this window.
            Interaction.GetBehaviors(this).Add(new WaitWindowBehavior
            {
                WaitIndicatorService = SafePlcApi.Current.ServiceFactory.GetService<IWaitIndicatorService>(),
                WaitIndicatorWindowType = typeof(MVVM.View.SplashScreen)
            });
        }

        /// Handles the OnLoaded event of the mainWindow control.
        /// The source of the event.
        /// The  instance containing the event data.
        private void EventMainWindowLoaded(object sender, EventArgs e)
        {
            // Menu commands of the plug-ins (slave device editor) registered while the modules were loaded.
            SafePlcApi.Current.ServiceFactory.GetService<IRibbonManager>().CreateRegisteredCommands(this);

            SafePLCApp.Core.LayoutHandler.LoadUserNormalLayout(this._dockLayoutManager, this._ribbonControl, false);
            // The splash screen closes only after the user layout has been applied, so the window
            // never shows the default arrangement first.
            DXSplashScreen.Close();

            this.Activate();

            var messageinfo = Path.Combine(AppInfo.Paths.ExecutingDir + "\\Library", "ReleaseNotesHaveBeenDisplayed");
            var messageinfo2 = Path.Combine(AppInfo.Paths.ExecutingDir, "ReleaseNotesHaveBeenDisplayed");
            
            // Either marker file, in the Library subfolder or in the executable folder, suppresses
            // the release notes; only the Library one is written below.
            if (!File.Exists(messageinfo) && !File.Exists(messageinfo2))
            {
                NotificationMessage message = new NotificationMessage("ShowReleaseDialog");
                this.NotificationMessageReceived(message);
                // The marker only needs to exist; its content is never read.
                File.Create(messageinfo);
            }
        }

        /// Fired, when the main window is loaded and visible to the user
        ///  Argument, ignored
        private void MainWindow_OnContentRendered(object sender, EventArgs e)
        {
            // Raised after the first render, later than Loaded, for listeners that need the
            // visible window.
            Messenger.Default.Send(new NotificationMessage("WindowContentRendered"));

            // Command line: a project file, /opentest, recording arguments, else the auto-recovery offer.
            Commands.ApplicationLoadedCommand.TryExecute(null);
        }

        /// Handles the notifications the core sends to the main window.
        private void NotificationMessageReceived(NotificationMessage msg)
        {
            switch (msg.Notification)
            {
                case "EnablingDeviceInterfaceMode":
                    // The mode is already on: the normal layout is saved under its own name.
                    SafePLCApp.Core.LayoutHandler.SaveUserNormalLayoutToFile(this._dockLayoutManager);
                    this.AddDiagnosisPanels();
                    SafePLCApp.Core.LayoutHandler.LoadUserDevIntLayout(this._dockLayoutManager, this._ribbonControl, false);
                    this._ribbonControl.SelectedPage = this.rDeviceInterface;
                    break;
                case "DisablingDeviceInterfaceMode":
                    // Sent while the mode is still on.
                    SafePLCApp.Core.LayoutHandler.SaveUserDevIntLayoutToFile(this._dockLayoutManager);
                    this.RemoveDiagnosisPanels();
                    SafePLCApp.Core.LayoutHandler.LoadUserNormalLayout(this._dockLayoutManager, this._ribbonControl, false);
                    this._ribbonControl.SelectedPage = this.Home;
                    break;
                case "ShowCompilationOutput":
                    this.ShowMessageWindow(MessageWindowOutputType.Compilation);
                    break;
                case "ShowGlobalSearch":
                    this._dockLayoutManager.DockController.Restore(this.paneGlobalSearch);
                    this._dockLayoutManager.DockController.Activate(this.paneGlobalSearch);
                    break;
                case "SaveUserLayout":
                    SafePLCApp.Core.LayoutHandler.SaveUserNormalLayoutToFile(this._dockLayoutManager);
                    break;
                case "SaveUserLayoutDevInt":
                    SafePLCApp.Core.LayoutHandler.SaveUserDevIntLayoutToFile(this._dockLayoutManager);
                    break;
                case "ShowReleaseDialog":
                    Commands.ReleaseNotesCommand.TryExecute(null);
                    break;
                case "ShowAutoRecoveryLabel":
                    this.eAutoRecoveryItem.IsVisible = true;
                    break;
                case "HideAutoRecoveryLabel":
                    this.eAutoRecoveryItem.IsVisible = false;
                    break;
            }
        }

        /// A new document replaces the scheme tabs.
        private void MainVMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DocVM")
            {
                this.JoinSchemes();
            }
        }

        /// Shows each scheme of the current document as a tab of the document group, and follows
        /// the document's scheme list.
        private void JoinSchemes()
        {
            IDocumentVM document = SafePlcApi.Current.Main.Document;
            if (ReferenceEquals(this._schemesDocument, document))
            {
                return;
            }

            if (this._schemes != null)
            {
                ((INotifyCollectionChanged)this._schemes).CollectionChanged -= this.SchemesChanged;
            }

            // Read like a binding path (DocVM.Schemes): the document view model is the core's own.
            this._schemesDocument = document;
            this._schemes = (IEnumerable<object>)TypeDescriptor.GetProperties(document)["Schemes"].GetValue(document);
            ((INotifyCollectionChanged)this._schemes).CollectionChanged += this.SchemesChanged;
            this.SchemesChanged(null, null);
        }

        private void SchemesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (DocumentPanel panel in this.schemesGroup.Items.OfType<DocumentPanel>().ToList())
            {
                panel.Content = null;
                this.schemesGroup.Remove(panel);
            }

            foreach (object scheme in this._schemes)
            {
                DocumentPanel panel = new DocumentPanel
                {
                    AllowClose = false,
                    DataContext = scheme,
                    Content = new SchemeVDX { DataContext = scheme }
                };
                panel.SetBinding(BaseLayoutItem.CaptionProperty, new Binding("Name"));
                panel.SetBinding(UIElement.VisibilityProperty, new Binding("IsVisible") { Converter = new BooleanToVisibilityConverter() });
                this.schemesGroup.Add(panel);
            }
        }

        /// The check items of the Window and Debug pages show and close their panes.
        private void JoinPaneItems()
        {
            var items = new Dictionary<BarCheckItem, BaseLayoutItem>
            {
                { this.bBrowserRestore, this.paneBrowser }, { this.bLibraryRestore, this.paneLibrary },
                { this.bPropertiesRestore, this.paneProperties }, { this.bMessageWindowRestore, this.paneMessageWindow },
                { this.bGlobalSearchRestore, this.paneGlobalSearch }, { this.bFunctionalOutputTableRestore, this.paneFunctionalOutputTable },
                { this.bDocPropertiesRestore, this.paneDocumentProperties }, { this.bSignalTable, this.paneSignalTable },
                { this.bResourceChecker, this.paneResourceChecker }, { this.bMUF, this.paneMufWindow }, { this.bLog, this.paneLog }
            };
            foreach (KeyValuePair<BarCheckItem, BaseLayoutItem> item in items)
            {
                item.Key.SetBinding(BarCheckItem.IsCheckedProperty,
                    new Binding("Closed") { Source = item.Value, Mode = BindingMode.TwoWay, Converter = new InvertedBooleanConverter() });
            }
        }

        /// The settings window of the program.
        private void EventSettingsClick(object sender, ItemClickEventArgs e)
        {
            new SettingsView { Owner = this }.ShowDialog();
        }

        /// The about window of the program.
        private void EventAboutClick(object sender, ItemClickEventArgs e)
        {
            new AboutWindow { Owner = this }.ShowDialog();
        }

        /// Pan mode on the canvas, or back to the normal mode.
        private void EventPanModeClick(object sender, ItemClickEventArgs e)
        {
            IMainVM main = SafePlcApi.Current.Main;
            main.ActionMode = main.ActionMode == ActionModes.PanMode ? ActionModes.None : ActionModes.PanMode;
        }

        /// The orientation items of the print preview set the page orientation.
        private void EventPrintOrientationClick(object sender, ItemClickEventArgs e)
        {
            object main = SafePlcApi.Current.Main;
            TypeDescriptor.GetProperties(main)["PrintPreviewPageOrientation"].SetValue(main,
                e.Item == this.bPrintLandscape ? PageOrientation.Landscape : PageOrientation.Portrait);
            Commands.ResizePreviewDocumentCommand.TryExecute(null);
        }

        /// The view items of the print preview act on its document viewer.
        private void EventPrintViewClick(object sender, ItemClickEventArgs e)
        {
            if (e.Item == this.bPrintZoomIn) this.PrintDocumentViewer.IncreaseZoom();
            else if (e.Item == this.bPrintZoomOut) this.PrintDocumentViewer.DecreaseZoom();
            else if (e.Item == this.bPrintActualSize) this.PrintDocumentViewer.Zoom = 100;
            else if (e.Item == this.bPrintPageWidth) this.PrintDocumentViewer.FitToWidth();
            else if (e.Item == this.bPrintWholePage) this.PrintDocumentViewer.FitToMaxPagesAcross(1);
            else if (e.Item == this.bPrintTwoPages) this.PrintDocumentViewer.FitToMaxPagesAcross(2);
        }

        /// Opens a file of the recent list.
        private void EventRecentFileDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.listBoxRecentFiles.SelectedItem is string path
                && Commands.OpenDocumentCommand.CanExecute(path))
            {
                Commands.OpenDocumentCommand.Execute(path);
            }
        }

        /// Reets the current layout to default.
        /// The sender.
        /// The  instance containing the event data.
        private void EventResetLayoutClick(object sender, ItemClickEventArgs e)
        {
            SafePLCApp.Core.LayoutHandler.ResetLayout(this._dockLayoutManager, this._ribbonControl);
        }

        /// Saves the current layout. The layout is saved with the user name.
        /// The sender.
        /// The  instance containing the event data.
        private void EventSaveUserLayoutClick(object sender, RoutedEventArgs e)
        {
            SafePLCApp.Core.LayoutHandler.SaveUserLayoutToFile(this._dockLayoutManager);
        }

        /// Loads the layout if it exist otherwise it will reset the layout to the default layout.
        /// The sender.
        /// The  instance containing the event data.
        private void EventLoadUserLayoutClick(object sender, RoutedEventArgs e)
        {
            SafePLCApp.Core.LayoutHandler.LoadUserLayout(this._dockLayoutManager, this._ribbonControl, false);
        }

        /// Handles the OnClosed event of the mainWindow control.
        /// The source of the event.
        /// The  instance containing the event data.
        private void EventMainWindowClosed(object sender, EventArgs e)
        {
            // Settings are saved before Shutdown is requested, so the saved file reflects the
            // state at close.
            MainWindowStateSettings windowState = AppSettingFile.Current.MainWindowStateSettings;
            windowState.Left = this.Left;
            windowState.Top = this.Top;
            windowState.Width = this.Width;
            windowState.Height = this.Height;
            windowState.WindowState = this.WindowState;
            AppSettingFile.Current.Save();
            Application.Current.Shutdown();

            // extra thread to kill the application for sure after five seconds. 
            new Thread(() =>
            {
                // Background thread, so this watchdog never keeps the process alive by itself once
                // shutdown completes normally.
                Thread.CurrentThread.IsBackground = true;
                Thread.Sleep(5000);
                // Forces exit with code 0 if Shutdown has not ended the process within 5000 ms,
                // for example when foreground threads are still running.
                Environment.Exit(0);
            }).Start();
        }

        /// Collect the garbage.
        /// The sender.
        /// The  instance containing the event data.
        private void EventGcCollectClick(object sender, RoutedEventArgs e)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// The printers updated
        private void BPrintPrinter_OnLoaded(object sender, RoutedEventArgs e)
        {
            PrintQueue defaultQueue = LocalPrintServer.GetDefaultPrintQueue();
            defaultQueue.Refresh();
            PrintQueueCollection allPrinter = ((ComboBoxEditSettings)this.bPrintPrinter.EditSettings).ItemsSource as PrintQueueCollection;
            // Cleared before the lookup so a previous selection never survives a failed match.
            this.bPrintPrinter.EditValue = null;

            try
            {
                // First throws when no queue matches the default printer's FullName; the catch
                // below then leaves the selection empty.
                if (allPrinter != null
                    && allPrinter.First(t => t.FullName == defaultQueue.FullName) != null)
                {
                    this.bPrintPrinter.EditValue = allPrinter.First(t => t.FullName == defaultQueue.FullName);
                }
            }
            catch (Exception)
            {
                this.bPrintPrinter.EditValue = null;
            }
        }

        /// The paper sizes of the chosen printer, one orientation of each, fill the size item; the
        /// preview prints on it.
        private void PrintPrinterChanged(object sender, EventArgs e)
        {
            PrintQueue printer = this.bPrintPrinter.EditValue as PrintQueue;
            ((PrintDialog)this.Resources["PrintDialog"]).PrintQueue = printer;
            ((ComboBoxEditSettings)this.bPrintPrintSize.EditSettings).ItemsSource = printer == null ? null
                : (System.Collections.IEnumerable)new PageSizeCollectionToSortedCollectionConverter().Convert(printer.GetPrintCapabilities().PageMediaSizeCapability, null, null, null);
        }

        /// Add the diagnosis panels.
        private void AddDiagnosisPanels()
        {
            ILogicalDeviceVM[] logicalDevices = SafePlcApi.Current.Main.Document.LogicalTree.LogicalDevices;
            int i = 0;
            foreach (ILogicalDeviceVM logicalDeviceVM in logicalDevices)
            {
                LayoutPanel panel = new LayoutPanel
                {
                    Name = "DiagnosisPanel" + i++,
                    Style = this.Resources["DiagnosisPanelStyle"] as Style,
                    AllowDockToDocumentGroup = false
                };
                panel.SetBinding(BaseLayoutItem.CaptionProperty, new Binding("Name") { Source = logicalDeviceVM });
                // Inverted and two-way: the panel is closed exactly when IsDiagnosisVisible is
                // false, and closing the panel sets it to false.
                panel.SetBinding(BaseLayoutItem.ClosedProperty, new Binding("IsDiagnosisVisible") { Source = logicalDeviceVM.DeviceInterface, Mode = BindingMode.TwoWay, Converter = new InvertedBooleanConverter() });
                panel.Content = logicalDeviceVM.DeviceInterface.DiagnosisControl;
                this._diagnosisPanels.Add(panel);
                // Each panel is inserted at index 0, so the last logical device ends up first in
                // the group.
                this._dockLayoutManager.DockController.Insert(this.DiagnosisLayoutGroup, panel, 0);
                DockLayoutManagerExtension.Update(this._dockLayoutManager);
            }
        }

        /// Remove the diagnosis panels.
        private void RemoveDiagnosisPanels()
        {
            foreach (LayoutPanel panel in this._diagnosisPanels)
            {
                // Detaches the device's DiagnosisControl so it can become the content of a new
                // panel on the next AddDiagnosisPanels.
                panel.Content = null;
                this._dockLayoutManager.DockController.RemovePanel(panel);
            }

            this._diagnosisPanels.Clear();
            foreach (ILogicalDeviceVM logicalDeviceVM in SafePlcApi.Current.Main.Document.LogicalTree.LogicalDevices)
            {
                // Keeps the view models consistent with the removed panels, since the panels no
                // longer exist to bind against.
                logicalDeviceVM.DeviceInterface.IsDiagnosisVisible = false;
            }
        }

        /// The execute copy event.
        private void EventListViewCopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ListView control = (ListView)sender;
            string copyValue = string.Empty;
            foreach (object item in control.SelectedItems)
            {
                // One line per selected item, each ending with a newline; e.g. two items give
                // "a\r\nb\r\n".
                copyValue += item.ToString();
                copyValue += Environment.NewLine;
            }

            // Nothing is written to the clipboard when the text is empty, so existing clipboard
            // content is kept.
            if (!string.IsNullOrEmpty(copyValue))
            {
                Clipboard.SetText(copyValue);
            }
        }

        /// The command copy can execute.
        private void EventListViewCopyCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            ListView control = (ListView)sender;
            // Copy is only offered while at least one item is selected.
            e.CanExecute = control.SelectedItems.Count > 0;
        }

        /// Shows the message window in the selected mode.
        /// The mode.
        private void ShowMessageWindow(MessageWindowOutputType mode)
        {
            // Restore first so a hidden or auto-hidden pane exists in the layout before it is
            // activated.
            this._dockLayoutManager.DockController.Restore(this.paneMessageWindow);
            this._dockLayoutManager.DockController.Activate(this.paneMessageWindow);
            SafePlcApi.Current.Main.MessageWindow.SetActiveOutputType(mode);
        }
    }
}
