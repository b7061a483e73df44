using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;

using SafePLCBase.Core.RelayCommands;

using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using ContentControl = System.Windows.Controls.ContentControl;
using Grid = System.Windows.Controls.Grid;
using ListBox = System.Windows.Controls.ListBox;
using Orientation = System.Windows.Controls.Orientation;
using PasswordBox = System.Windows.Controls.PasswordBox;
using ProgressBar = System.Windows.Controls.ProgressBar;
using RowDefinition = System.Windows.Controls.RowDefinition;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using StackPanel = System.Windows.Controls.StackPanel;
using TextBlock = System.Windows.Controls.TextBlock;
using TextBox = System.Windows.Controls.TextBox;
using TreeView = System.Windows.Controls.TreeView;

namespace SafePLC.Core
{
    /// <summary>
    /// Builds the application's standard modal dialogs in code. Message boxes requested before the
    /// main window is shown are queued and replayed by OnAppLaunched. Derived classes supply the
    /// actual message box display.
    /// </summary>
    public abstract class BaseSimpleDialog : Core.Interfaces.ISimpleDialog, SafePLCBase.Interfaces.ISimpleDialogPublic
    {

        #region Menber variables
        /// <summary>
        /// Message boxes requested before OnAppLaunched, in request order. Used only on the calling
        /// thread.
        /// </summary>
        private readonly List<Func<MessageBoxResult>> _functionsQueue = new List<Func<MessageBoxResult>>();
        private bool _isAppLaunched = false;
        #endregion

        #region Protected methods

        protected abstract MessageBoxResult DoShowMessageBoxInternal(string message, string title, MessageBoxButton button, MessageBoxImage icon);

        /// <summary>
        /// Must be paired with AfterShowing. Clears any override cursor, such as a wait cursor, so
        /// the dialog gets a normal pointer. Auto-recovery is blocked while the modal dialog is
        /// open. The main view model may not exist yet during startup, so it is null-checked.
        /// </summary>
        protected void BeforeShowing(out Cursor oldCursor)
        {
            oldCursor = ResetOverrideCursor();
            var mainVm = new MVVM.ViewModel.ViewModelLocator().MainVmOrDefault;
            if (mainVm != null)
            {
                mainVm.IsAutoRecoveryBlocked = true;
            }
        }

        /// <summary>
        /// Undoes BeforeShowing: re-enables auto-recovery and restores the cursor that
        /// BeforeShowing returned.
        /// </summary>
        protected void AfterShowing(Cursor oldCursor)
        {
            var mainVm = new MVVM.ViewModel.ViewModelLocator().MainVmOrDefault;
            if (mainVm != null)
            {
                mainVm.IsAutoRecoveryBlocked = false;
            }
            SetBackOverrideCursor(oldCursor);
        }

        /// <summary>
        /// All message boxes go through here. It localizes the ids, wraps the display in
        /// BeforeShowing and AfterShowing, and either shows the box now or postpones it until
        /// OnAppLaunched. A null or empty title id gives an empty title instead of a lookup.
        /// </summary>
        protected MessageBoxResult ShowMessageBoxInternal(string idsMessage, string idsTitle, MessageBoxButton button, MessageBoxImage icon)
        {
            MessageBoxResult result;
            var title = string.IsNullOrEmpty(idsTitle) ? "" : LocalizationMgr.GetString(idsTitle);
            var message = LocalizationMgr.GetString(idsMessage);
            var showFunc = new Func<MessageBoxResult>(() =>
            {
                Cursor oldCursor;
                BeforeShowing(out oldCursor);
                result = DoShowMessageBoxInternal(message, title, button, icon);
                AfterShowing(oldCursor);

                return result;
            });

            if (_isAppLaunched)
            {
                result = showFunc();
            }
            else
            {
                // Before the main window is up, the box is queued and the caller gets OK at once
                // without waiting for the user. Message and title are already localized here, so a
                // box is shown in the language active at request time, not at display time.
                _functionsQueue.Add(showFunc);
                result = MessageBoxResult.OK;

                // When the caller asked for more than OK, the real answer can never reach it. A
                // second box is queued right after the original, and will show next, to make that
                // visible.
                if (button != MessageBoxButton.OK)
                {
                    _functionsQueue.Add(new Func<MessageBoxResult>(() =>
                    {
                        DoShowMessageBoxInternal("Caller expected Message box result other than MessageBoxResult.OK but it cannot be obtained due to postponed execution!", "Debug", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return MessageBoxResult.OK;
                    }));
                }
            }
            return result;

        }

        /// <summary>
        /// Returns the previous override cursor, which may be null, so it can be restored later.
        /// </summary>
        protected Cursor ResetOverrideCursor()
        {
            var cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;
            return cursor;
        }

        protected void SetBackOverrideCursor(Cursor cursor)
        {
            Mouse.OverrideCursor = cursor;
        }

        /// <summary>
        /// The caller must add the returned button panel to its own content. Cancel is IsCancel, so
        /// it or Escape closes a ShowDialog window with DialogResult false. OK does nothing until
        /// the caller hooks Click. The maximum height keeps the auto-sized window 10 pixels inside
        /// the work area.
        /// </summary>
        protected virtual Window CreateDialogOkCancel(string title, object content,
            out StackPanel okCancelStackPanel, out Button okButton)
        {
            var dialog = SafePlcApi.Current.WindowProvider.GetWindow();

            dialog.Title = title;
            dialog.Icon = Branding.Icon_SafePLC_16;
            dialog.Content = content;
            dialog.MinWidth = 300;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ResizeMode = ResizeMode.NoResize;
            dialog.MaxHeight = SystemParameters.WorkArea.Height - 10;

            okButton = new Button { Content = LocalizationMgr.GetString("IDS_OK"), IsDefault = true, MinWidth = 65 };
            var okCancelButton = new Button { Content = LocalizationMgr.GetString("IDS_Cancel"), IsCancel = true, MinWidth = 65, Margin = new Thickness(5, 0, 0, 0) };
            okCancelStackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(10, 10, 10, 10),
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            okCancelStackPanel.Children.Add(okButton);
            okCancelStackPanel.Children.Add(okCancelButton);

            return dialog;
        }

        #endregion

        #region Public methods

        #region ISimpleDialog implementation

        /// <summary>
        /// Action mode is switched off and mouse capture released for the message box's lifetime,
        /// so the box can receive the mouse. Both are restored afterwards, even if the user's
        /// answer is ignored.
        /// </summary>
        public MessageBoxResult ShowMessageBoxInActionMode(string idsMessage, ActionModes actionMode, UIElement sender)
        {
            var mainVm = SafePlcApi.Current.Main;
            mainVm.ActionMode = ActionModes.None;
            sender.ReleaseMouseCapture();

            var result = ShowMessageBox(idsMessage);

            sender.CaptureMouse();
            mainVm.ActionMode = actionMode;
            return result;
        }

        public virtual string ShowEditBox(string idsTitle, string idsLabel, string defaultEditboxText)
        {
            var title = LocalizationMgr.GetString(idsTitle);
            var label = LocalizationMgr.GetString(idsLabel);

            var textBlock = new TextBlock { Text = label, Margin = new Thickness(10, 10, 10, 5) };
            var textBox = new TextBox { Text = defaultEditboxText, Margin = new Thickness(10, 0, 10, 10) };

            var stackpanel = new StackPanel();
            stackpanel.Children.Add(textBlock);
            stackpanel.Children.Add(textBox);

            StackPanel okCancelStackPanel;
            Button okButton;
            var window = CreateDialogOkCancel(title, stackpanel, out okCancelStackPanel, out okButton);
            okButton.Click += (sender, args) =>
            {
                // Setting DialogResult on a window opened with ShowDialog also closes it.
                window.DialogResult = true;
            };
            stackpanel.Children.Add(okCancelStackPanel);
            // Focus is requested before ShowDialog so the prefilled text is selected and ready to
            // be overtyped when the window opens.
            textBox.SelectAll();
            textBox.Focusable = true;
            textBox.Focus();
            Keyboard.Focus(textBox);

            Cursor oldCursor;
            BeforeShowing(out oldCursor);
            window.ShowDialog();
            AfterShowing(oldCursor);

            // Null means cancelled or closed. An accepted empty field returns an empty string, not
            // null.
            if (window.DialogResult != true) { return null; }
            return textBox.Text;
        }


        public virtual string ShowPasswordEditBox(string idsTitle, string idsLabel, string defaultText, bool checkboxShowPassword = false)
        {
            var title = LocalizationMgr.GetString(idsTitle);
            var label = LocalizationMgr.GetString(idsLabel);

            var textBlock = new TextBlock { Text = label, Margin = new Thickness(10, 10, 10, 5) };
            // Hidden plain-text twin of the password box, shown only when "show password" is
            // checked.
            var editbox = new TextBox { Text = defaultText, Margin = new Thickness(10, 0, 10, 10), Visibility = System.Windows.Visibility.Collapsed };
            var passwordBox = new PasswordBox { Password = defaultText, Margin = new Thickness(10, 0, 10, 10) };

            var stackpanel = new StackPanel();
            stackpanel.Children.Add(textBlock);
            stackpanel.Children.Add(editbox);
            stackpanel.Children.Add(passwordBox);

            CheckBox checkbox = null;

            if (checkboxShowPassword)
            {
                var subPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(10, 5, 10, 5)
                };
                checkbox = new CheckBox { IsChecked = false };
                var checkboxLabel = new TextBlock { Text = LocalizationMgr.GetString("IDS_Show_Password"), Margin = new Thickness(3, 0, 0, 0) };
                subPanel.Children.Add(checkbox);
                subPanel.Children.Add(checkboxLabel);
                stackpanel.Children.Add(subPanel);
                checkbox.Checked += (sender, args) =>
                {
                    ShowPasswordCheckChanged(true, editbox, passwordBox, text => editbox.Text = text, () => editbox.Text,
                        pwd => passwordBox.Password = pwd, () => passwordBox.Password);
                };
                checkbox.Unchecked += (sender, args) =>
                {
                    ShowPasswordCheckChanged(false, editbox, passwordBox, text => editbox.Text = text, () => editbox.Text,
                        pwd => passwordBox.Password = pwd, () => passwordBox.Password);
                };
            }


            StackPanel okCancelStackPanel;
            Button okButton;
            var window = CreateDialogOkCancel(title, stackpanel, out okCancelStackPanel, out okButton);
            okButton.Click += (sender, args) =>
            {
                window.DialogResult = true;
            };
            stackpanel.Children.Add(okCancelStackPanel);
            passwordBox.SelectAll();
            passwordBox.Focusable = true;
            passwordBox.Focus();
            Keyboard.Focus(passwordBox);

            Cursor oldCursor;
            BeforeShowing(out oldCursor);
            window.ShowDialog();
            AfterShowing(oldCursor);

            // Only the visible control is kept current, so the result is read from the plain text
            // box when "show password" is checked at close. The checkbox is non-null whenever
            // checkboxShowPassword is true, so the short-circuit guards the access.
            if (checkboxShowPassword && checkbox.IsChecked == true)
            {
                if (window.DialogResult != true) { return null; }
                return editbox.Text;
            }

            if (window.DialogResult != true) { return null; }
            return passwordBox.Password;
        }

        /// <summary>
        /// Both controls hold the same value, but only the visible one is edited. On each toggle,
        /// the value is copied from the control being hidden into the one being shown, so nothing
        /// typed is lost.
        /// </summary>
        protected void ShowPasswordCheckChanged(bool isChecked, UIElement editbox, UIElement passwordBox,
            Action<string> setTextAction, Func<string> getTextAction,
            Action<string> setPwdAction, Func<string> getPwdAction)
        {
            editbox.Visibility = isChecked ? Visibility.Visible : Visibility.Collapsed;
            passwordBox.Visibility = isChecked ? Visibility.Collapsed : Visibility.Visible;
            if (isChecked)
            {
                setTextAction(getPwdAction());
            }
            else
            {
                setPwdAction(getTextAction());
            }
        }

        public void ShowAutoRecoveryListBox(IEnumerable<Tuple<string, DateTime>> items)
        {
            var dialog = SafePlcApi.Current.WindowProvider.GetWindow();
            dialog.Title = LocalizationMgr.GetString("IDS_AutoRecovery");
            dialog.Icon = Branding.Icon_SafePLC_16;
            dialog.Owner = Application.Current.MainWindow;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.ResizeMode = ResizeMode.NoResize;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var tempItemList = items.Select(t => new AutoRecoveryItemWrapper
            {
                FileName = t.Item1,
                WriteDateTime = t.Item2
            }).ToList();
            var tempObservableCol = new ObservableCollection<AutoRecoveryItemWrapper>(tempItemList);

            foreach (var tempItem in tempObservableCol)
            {
                // Each command captures this per-iteration copy. In older C# compilers the foreach
                // variable is one shared variable, so capturing it directly would bind every Open
                // and Delete command to the last item.
                var tempItemWrapper = tempItem;
                tempItem.OpenCommand = new SafePlcRelayCommand(() =>
                    {
                        // The open command is handed the path derived after the chosen name is put
                        // into AppInfo.Paths. If opening fails, the previous name is put back so
                        // the global setting stays unchanged. On success the chosen name stays in
                        // place.
                        var tempAutoRecoveryFileName = AppInfo.Paths.AutoRecoveryFileName;
                        AppInfo.Paths.AutoRecoveryFileName = tempItemWrapper.FileName;
                        if (Core.Commands.Commands.OpenAutoRecoveryCommand.TryExecute(AppInfo.Paths.AutoRecoveryFilePath))
                        {
                            dialog.Close();
                        }
                        else
                        {
                            AppInfo.Paths.AutoRecoveryFileName = tempAutoRecoveryFileName;
                        }
                    }
                );

                tempItem.DeleteCommand = new SafePlcRelayCommand(() =>
                {
                    var pathToDel = Path.Combine(AppInfo.Paths.AutoRecoveryTempDir, tempItemWrapper.FileName);
                    if (Core.Commands.Commands.DeleteAutoRecoveryCommand.TryExecute(pathToDel))
                    {
                        // Removing the wrapper from the bound ObservableCollection takes the row
                        // out of the template's list. An item is removed only when the delete
                        // command reports success.
                        tempObservableCol.Remove(tempItemWrapper);
                    }
                });
            }
            {
                var tempContentControl = new ContentControl();
                tempContentControl.DataContext = tempObservableCol;
                tempContentControl.Template = Application.Current.TryFindResource("AutoRecoveryDialogTemplate") as System.Windows.Controls.ControlTemplate;
                dialog.Content = tempContentControl;

                // Shown through BeginInvoke, so this method returns before the dialog appears and
                // never blocks its caller. The dialog is still modal once it opens.
                SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Cursor oldCursor;
                    BeforeShowing(out oldCursor);
                    dialog.ShowDialog();
                    AfterShowing(oldCursor);
                }));                
            }
        }

        /// <summary>
        /// Plain strings are wrapped with no icon and no item template.
        /// </summary>
        public int? ShowSingleSelectionListBox(string idsTitle, string idsLabel, IEnumerable<string> stringItems, int? preselectedIndex)
        {
            return ShowSingleSelectionListBox(idsTitle, idsLabel,
                stringItems.Select(item => new Tuple<string, ImageSource>(item, null)), preselectedIndex, null);
        }

        public int? ShowSingleSelectionListBox(string idsTitle, string idsLabel,
            IEnumerable<Tuple<string, ImageSource>> nameIconList, int? preselectedIndex, string itemTemplateName)
        {
            // A null checkbox value means the overload shows no checkbox.
            bool? checkboxValue = null;
            return ShowSingleSelectionListBoxWithCheckbox(idsTitle, idsLabel, nameIconList, preselectedIndex, itemTemplateName, null, ref checkboxValue);
        }

        public int? ShowSingleSelectionListBoxWithCheckbox(string idsTitle, string idsLabel,
            IEnumerable<Tuple<string, ImageSource>> nameIconList, int? preselectedIndex, string itemTemplateName,
            string checkboxLabel, ref bool? checkboxValue)
        {
            // A null list yields null at once, without showing a dialog.
            if (nameIconList == null) { return null; }

            var title = LocalizationMgr.GetString(idsTitle);
            var label = LocalizationMgr.GetString(idsLabel);
            var textBlock = new TextBlock { Text = label, Margin = new Thickness(10, 10, 10, 10) };

            var theListBox = Utilities.VisualUtils.CreateListBox(nameIconList, preselectedIndex, itemTemplateName);

            var stackpanel = new StackPanel
            {
                Orientation = Orientation.Vertical
            };
            stackpanel.Children.Add(textBlock);
            stackpanel.Children.Add(theListBox);

            CheckBox checkbox = null;
            // A checkbox is shown only when the caller passes a non-null checkboxValue. Null means
            // no checkbox, and the value is then left untouched.
            if (checkboxValue.HasValue)
            {
                var checkboxText = LocalizationMgr.GetString(checkboxLabel);
                var subPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(10, 10, 10, 5)
                };
                checkbox = new CheckBox { IsChecked = checkboxValue };
                var checkboxLabelTextBlock = new TextBlock { Text = checkboxText, Margin = new Thickness(3, 0, 0, 0) };
                subPanel.Children.Add(checkbox);
                subPanel.Children.Add(checkboxLabelTextBlock);
                stackpanel.Children.Add(subPanel);
            }

            StackPanel okCancelStackPanel;
            Button okButton;
            var window = CreateDialogOkCancel(title, stackpanel, out okCancelStackPanel, out okButton);
            okButton.Click += (sender, args) =>
            {
                window.DialogResult = true;
            };
            // OK stays disabled until something is selected. With no preselection, the user must
            // pick an item first.
            okButton.IsEnabled = preselectedIndex.HasValue;
            stackpanel.Children.Add(okCancelStackPanel);

            theListBox.MouseDoubleClick += (s, e) =>
            {
                window.DialogResult = true;
                window.Close();
            };

            theListBox.SelectionChanged += (sender, args) =>
            {
                okButton.IsEnabled = theListBox.SelectedItem != null;
            };

            theListBox.Focus();

            Cursor oldCursor;
            BeforeShowing(out oldCursor);
            window.ShowDialog();
            AfterShowing(oldCursor);

            // The checkbox state is written back on every exit, including Cancel and the window's
            // close button.
            if (checkbox != null) { checkboxValue = checkbox.IsChecked; }
            // Returns the index into the caller's sequence, or null on Cancel or close.
            if (window.DialogResult == true) { return theListBox.SelectedIndex; }
            return null;
        }

        public Core.Interfaces.ISimpleDialogTreeItem ShowTreeView(string idsTitle, string idsLabel,
            IEnumerable<Core.Interfaces.ISimpleDialogTreeItem> rootItems, Core.Interfaces.ISimpleDialogTreeItem preselectedItem,
            string itemTemplateName, bool expandAll)
        {
            // A null root list yields null at once, without showing a dialog.
            if (rootItems == null) { return null; }

            var title = LocalizationMgr.GetString(idsTitle);
            var label = LocalizationMgr.GetString(idsLabel);
            var textBlock = new TextBlock { Text = label, Margin = new Thickness(10, 10, 10, 10) };

            var theTreeView = Utilities.VisualUtils.CreateTreeView(rootItems, preselectedItem, itemTemplateName, expandAll);
            theTreeView.Margin = new Thickness(5, 0, 5, 0);

            // Layout:
            // Label
            // Tree
            // OK/Cancel buttons
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(textBlock, 0);
            Grid.SetRow(theTreeView, 1);
            grid.Children.Add(textBlock);
            grid.Children.Add(theTreeView);

            StackPanel okCancelStackPanel;
            Button okButton;
            var window = CreateDialogOkCancel(title, grid, out okCancelStackPanel, out okButton);
            // The tree sits in the star row, so this minimum height gives it room even when the
            // content is small.
            window.MinHeight = 300;
            okButton.Click += (sender, args) =>
            {
                var t = theTreeView.SelectedItem as Core.Interfaces.ISimpleDialogTreeItem;
                // Non-selectable items, for example group nodes, neither enable OK nor close the
                // dialog. OK is then a no-op, and the dialog stays open.
                if (t != null && t.CanBeChosen) { window.DialogResult = true; }
            };
            Grid.SetRow(okCancelStackPanel, 2);
            grid.Children.Add(okCancelStackPanel);

            theTreeView.MouseDoubleClick += (s, e) =>
            {
                // Only a double-click that lands inside a TreeViewItem accepts. Double-clicks on
                // empty space or the scrollbar are ignored.
                var treeViewItem = Utilities.VisualUtils.FindAncestor<System.Windows.Controls.TreeViewItem>((DependencyObject)e.OriginalSource);
                if (treeViewItem != null)
                {
                    var dstItem = theTreeView.SelectedItem as Core.Interfaces.ISimpleDialogTreeItem;
                    if (dstItem != null && dstItem.CanBeChosen)
                    {
                        window.DialogResult = true;
                        window.Close();
                    }
                }
            };

            theTreeView.SelectedItemChanged += (s, e) =>
            {
                var item = theTreeView.SelectedItem as Core.Interfaces.ISimpleDialogTreeItem;
                okButton.IsEnabled = item != null && item.CanBeChosen;
            };

            theTreeView.Focus();

            Cursor oldCursor;
            BeforeShowing(out oldCursor);
            window.ShowDialog();
            AfterShowing(oldCursor);

            if (window.DialogResult == true)
            {
                return theTreeView.SelectedItem as Core.Interfaces.ISimpleDialogTreeItem;
            }
            return null;
        }
        #endregion

        #region ISimpleDialogPublic implementation

        public virtual MessageBoxResult ShowMessageBox(string idsMessage)
        {
            return ShowMessageBoxInternal(idsMessage, null, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public MessageBoxResult ShowMessageBox(string idsMessage, string idsTitle)
        {
            return ShowMessageBoxInternal(idsMessage, idsTitle, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public MessageBoxResult ShowMessageBox(string idsMessage, string idsTitle, MessageBoxButton button)
        {
            return ShowMessageBoxInternal(idsMessage, idsTitle, button, MessageBoxImage.None);
        }

        public MessageBoxResult ShowMessageBox(string idsMessage, string idsTitle, MessageBoxButton button, MessageBoxImage icon)
        {
            return ShowMessageBoxInternal(idsMessage, idsTitle, button, icon);
        }

        /// <summary>
        /// The log gets the bare localized message, while the box shows it wrapped in the warning
        /// format. Returns before the box is shown.
        /// </summary>
        public void ShowWarning(string idsMessage, bool writeToLogAndOutput = true)
        {
            var message = LocalizationMgr.GetString(idsMessage);
            var msgBoxMessage = LocalizationMgr.GetStringFormat("IDS_Warning_Reason", message);

            if (writeToLogAndOutput)
            {
                SafePlcApi.Current.Log.AddWarning(message);
            }
            ShowMessageBoxByDispatcher(msgBoxMessage, LocalizationMgr.GetString("IDS_Warning"), MessageBoxImage.Warning);
        }

        /// <summary>
        /// The log gets the bare localized message, while the box shows it wrapped in the error
        /// format. Returns before the box is shown.
        /// </summary>
        public void ShowError(string idsMessage, bool writeToLogAndOutput = true)
        {
            var message = LocalizationMgr.GetString(idsMessage);
            var msgBoxMessage = LocalizationMgr.GetStringFormat("IDS_Error_Reason", message);

            if (writeToLogAndOutput)
            {
                SafePlcApi.Current.Log.AddError(message);
            }

            ShowMessageBoxByDispatcher(msgBoxMessage, LocalizationMgr.GetString("IDS_Error"), MessageBoxImage.Error);
        }

        #endregion

        /// <summary>
        /// Should bne called after App.Window_Main is shown
        /// </summary>
        public void OnAppLaunched()
        {
            // The flag is set before the queue runs so that anything shown while the queued boxes
            // are on screen opens at once instead of being appended to the list being iterated.
            // The queue is cleared afterwards, so each postponed box is shown exactly once, in the
            // order it was requested.
            _isAppLaunched = true;

            // Run postponed actions
            _functionsQueue.ForEach(a => a());
            _functionsQueue.Clear();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Invoking from thread that is different than UI thread!
        /// </summary>
        private void ShowMessageBoxByDispatcher(string idsMessage, string idsTitle, MessageBoxImage icon)
        {
            // BeginInvoke marshals to the UI thread without blocking the caller. The box still
            // goes through ShowMessageBoxInternal, so before launch it joins the startup queue.
            SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action<string, string, MessageBoxImage>((m, t, i) =>
            {
                // Show message box via dispatcher
                ShowMessageBoxInternal(m, t, MessageBoxButton.OK, i);
            }), idsMessage, idsTitle, icon);
        }

        #endregion
    }
}
