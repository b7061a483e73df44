/*
 * Builds and shows the application's modal dialogs in code from WPF controls: message boxes,
 * warnings and errors, plain and password text prompts, list and tree pickers, an auto-recovery
 * file list, a multi-language group description editor and a timer rounding choice. Most dialogs
 * get their window from CreateDialogOkCancel or one of its two sibling builders, then call
 * BeforeShowing and AfterShowing around ShowDialog. Those two calls clear the mouse override
 * cursor and block auto-recovery on the main view model while the window is open. Message boxes
 * requested before OnAppLaunched are not shown; they are queued in _functionsQueue and replayed in
 * order once it is called, and the caller gets OK at once. Subclasses supply only the actual
 * message box rendering through DoShowMessageBoxInternal, and most text arguments are localization
 * keys resolved through LocalizationMgr.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLCBase.Core.RelayCommands;
using SafePLCBase.Interfaces;
using System.Security;
using System.Xml;

namespace SafePLC.Core
{
    /// <summary>
    /// Abstract base for both dialog interfaces. The one abstract member is the message box
    /// renderer; the builders and most public dialogs are virtual and can be replaced by a
    /// subclass.
    /// </summary>
    public abstract class BaseSimpleDialog : ISimpleDialog, ISimpleDialogPublic
    {
        #region Fields

        /// <summary>
        /// False until OnAppLaunched runs. While false, ShowMessageBoxInternal queues each message
        /// box instead of showing it.
        /// </summary>
        private bool _isAppLaunched;
        /// <summary>
        /// Deferred message box calls, each a closure that shows one box. OnAppLaunched runs them
        /// in insertion order and then clears the list, so entries are only added while
        /// _isAppLaunched is false.
        /// </summary>
        private readonly List<Func<MessageBoxResult>> _functionsQueue = new List<Func<MessageBoxResult>>();

        #endregion

        #region Constructors

        /// <summary>
        /// Protected, so only subclasses create instances. All state comes from the field
        /// initializers.
        /// </summary>
        protected BaseSimpleDialog()
        {
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Renders an already localized message and title and returns the button the user picked.
        /// It is called only from the closure built in ShowMessageBoxInternal, so it always runs
        /// between BeforeShowing and AfterShowing.
        /// </summary>
        protected abstract MessageBoxResult DoShowMessageBoxInternal(string message, string title, MessageBoxButton button, MessageBoxImage icon);

        /// <summary>
        /// Prepares for any modal window. It clears Mouse.OverrideCursor so the dialog shows a
        /// normal pointer whatever override the caller had set, and it hands the old cursor back
        /// for AfterShowing to restore. Every call must be paired with AfterShowing, otherwise
        /// auto-recovery stays blocked and the caller's cursor is lost.
        /// </summary>
        protected void BeforeShowing(out Cursor oldCursor)
        {
            oldCursor = ResetOverrideCursor();
            // A new ViewModelLocator is created on each call. MainVmOrDefault may return null, so
            // the auto-recovery flag is only set when a main view model exists.
            MainVM mainVm = new ViewModelLocator().MainVmOrDefault;
            if (mainVm != null)
                mainVm.IsAutoRecoveryBlocked = true;
        }

        /// <summary>
        /// Undoes BeforeShowing in reverse order: it unblocks auto-recovery first and then puts
        /// back the saved cursor. The flag is set to false outright, not to a stored earlier value.
        /// </summary>
        protected void AfterShowing(Cursor oldCursor)
        {
            MainVM mainVm = new ViewModelLocator().MainVmOrDefault;
            if (mainVm != null)
                mainVm.IsAutoRecoveryBlocked = false;
            SetBackOverrideCursor(oldCursor);
        }

        /// <summary>
        /// Resolves both keys at once, wraps the show call together with the cursor and
        /// auto-recovery handling in a closure, and then either runs that closure now or queues it.
        /// A null or empty title key gives an empty title with no lookup, while the message key is
        /// always looked up.
        /// </summary>
        protected MessageBoxResult ShowMessageBoxInternal(string idsMessage, string idsTitle, MessageBoxButton button, MessageBoxImage icon)
        {
            MessageBoxResult result;
            string title = string.IsNullOrEmpty(idsTitle) ? "" : LocalizationMgr.GetString(idsTitle, true);
            string message = LocalizationMgr.GetString(idsMessage, true);
            // Keeps the Before/Do/After order together, so the deferred replay in OnAppLaunched
            // handles the cursor and auto-recovery exactly like a direct call.
            Func<MessageBoxResult> showFunc = () =>
            {
                Cursor oldCursor;
                BeforeShowing(out oldCursor);
                MessageBoxResult dialogResult = DoShowMessageBoxInternal(message, title, button, icon);
                AfterShowing(oldCursor);
                return dialogResult;
            };

            // After launch the box is shown synchronously and the user's real choice is returned.
            if (_isAppLaunched)
            {
                result = showFunc();
            }
            else
            {
                // Before launch the caller cannot wait for the user, so the closure is queued and
                // OK is reported at once whatever buttons were asked for. For example, a YesNo
                // question asked during startup returns OK to its caller, and the user only sees
                // it later. For any button set other than OK, a second entry that just returns OK
                // is queued after it.
                _functionsQueue.Add(showFunc);
                result = MessageBoxResult.OK;
                if (button != MessageBoxButton.OK)
                    _functionsQueue.Add(() => MessageBoxResult.OK);
            }
            return result;
        }

        /// <summary>
        /// Returns the current override cursor, which may be null, and then clears it.
        /// </summary>
        protected Cursor ResetOverrideCursor()
        {
            Cursor oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;
            return oldCursor;
        }

        /// <summary>
        /// Restores a cursor taken by ResetOverrideCursor. Passing null removes any override.
        /// </summary>
        protected void SetBackOverrideCursor(Cursor cursor)
        {
            Mouse.OverrideCursor = cursor;
        }

        /// <summary>
        /// Builds the window without showing it: owned by the main window, centred on it, not
        /// resizable, sized to its content, at least 300 units wide and no taller than the work
        /// area minus 10. The OK/Cancel row is returned separately and not added to the window, so
        /// each caller places it inside its own content. OK is the default button but gets no click
        /// handler here, so callers set DialogResult themselves. Cancel is marked IsCancel, and in
        /// a modal WPF window that makes a click or Esc close it with DialogResult false.
        /// </summary>
        protected virtual Window CreateDialogOkCancel(string title, object content, out StackPanel okCancelStackPanel, out Button okButton)
        {
            // The window instance comes from the API's window provider rather than from a new
            // Window.
            Window window = SafePlcApi.Current.WindowProvider.GetWindow();
            window.Title = title;
            window.Icon = Branding.Icon_SafePLC_16;
            window.Content = content;
            window.MinWidth = 300d;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ResizeMode = ResizeMode.NoResize;
            // Stops tall content, such as the extended property list, from reaching past the
            // bottom of the screen.
            window.MaxHeight = SystemParameters.WorkArea.Height - 10d;

            // okButton is an out parameter so the caller can attach its own accept logic or enable
            // it conditionally.
            okButton = new Button { Content = LocalizationMgr.GetString("IDS_OK", true), IsDefault = true, MinWidth = 65d };
            // The 5-unit left margin puts a gap between Cancel and OK.
            Button cancelButton = new Button { Content = LocalizationMgr.GetString("IDS_Cancel", true), IsCancel = true, MinWidth = 65d, Margin = new Thickness(5d, 0d, 0d, 0d) };
            okCancelStackPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(10d, 10d, 10d, 10d), HorizontalAlignment = HorizontalAlignment.Right };
            okCancelStackPanel.Children.Add(okButton);
            okCancelStackPanel.Children.Add(cancelButton);
            return window;
        }

        /// <summary>
        /// Switches between the plain TextBox and the PasswordBox and copies the current text into
        /// whichever becomes visible, so edits made in one view carry over when the user toggles.
        /// When checked, the edit box is shown and gets the password; when unchecked, the password
        /// box is shown and gets the edit box text. The getter and setter delegates let it work on
        /// any pair of controls without knowing their types.
        /// </summary>
        protected void ShowPasswordCheckChanged(bool isChecked, UIElement editbox, UIElement passwordBox, Action<string> setTextAction, Func<string> getTextAction, Action<string> setPwdAction, Func<string> getPwdAction)
        {
            // The two visibilities are always opposite, so exactly one of the two inputs is on
            // screen.
            editbox.Visibility = isChecked ? Visibility.Visible : Visibility.Collapsed;
            passwordBox.Visibility = isChecked ? Visibility.Collapsed : Visibility.Visible;
            if (isChecked)
            {
                setTextAction(getPwdAction());
                return;
            }
            setPwdAction(getTextAction());
        }

        /// <summary>
        /// Posts an OK-only message box to the app dispatcher instead of showing it inline.
        /// ShowWarning and ShowError therefore return before the user responds, the box opens on
        /// the dispatcher's thread once the dispatcher gets to it, and its result is discarded. It
        /// still goes through ShowMessageBoxInternal, so before launch it is queued like any other
        /// box.
        /// </summary>
        private void ShowMessageBoxByDispatcher(string idsMessage, string idsTitle, MessageBoxImage icon)
        {
            SafePlcApi.Current.App.Dispatcher.BeginInvoke(
                new Action<string, string, MessageBoxImage>((message, title, image) => ShowMessageBoxInternal(message, title, MessageBoxButton.OK, image)),
                new object[] { idsMessage, idsTitle, icon });
        }

        #endregion

        #region Public dialogs

        /// <summary>
        /// Leaves the current editing mode by setting it to None and releases sender's mouse
        /// capture, so the captured element does not take the mouse input meant for the message
        /// box. After the box closes it takes the capture back and sets the mode passed in as
        /// actionMode, which is not necessarily the mode that was active before.
        /// </summary>
        public MessageBoxResult ShowMessageBoxInActionMode(string idsMessage, ActionModes actionMode, UIElement sender)
        {
            IMainVM main = SafePlcApi.Current.Main;
            main.ActionMode = ActionModes.None;
            sender.ReleaseMouseCapture();
            MessageBoxResult result = ShowMessageBox(idsMessage);
            sender.CaptureMouse();
            main.ActionMode = actionMode;
            return result;
        }

        /// <summary>
        /// Shows a single-line text prompt filled with defaultEditboxText. It returns the text on
        /// OK and null on Cancel, Esc or closing the window. An empty string is a valid OK result
        /// and is distinct from null.
        /// </summary>
        public virtual string ShowEditBox(string idsTitle, string idsLabel, string defaultEditboxText)
        {
            string title = LocalizationMgr.GetString(idsTitle, true);
            string label = LocalizationMgr.GetString(idsLabel, true);
            TextBlock labelBlock = new TextBlock { Text = label, Margin = new Thickness(10d, 10d, 10d, 5d) };
            TextBox editBox = new TextBox { Text = defaultEditboxText, Margin = new Thickness(10d, 0d, 10d, 10d) };
            StackPanel panel = new StackPanel();
            panel.Children.Add(labelBlock);
            panel.Children.Add(editBox);

            StackPanel okCancelPanel;
            Button okButton;
            // The OK/Cancel row is added to the panel after the label and text box, so it appears
            // last.
            Window dialog = CreateDialogOkCancel(title, panel, out okCancelPanel, out okButton);
            // Setting DialogResult to true closes a modal window, and OK is the only control that
            // does it, so any other way of closing leaves it false or null.
            okButton.Click += (sender, args) => { dialog.DialogResult = true; };
            panel.Children.Add(okCancelPanel);

            // The default text is selected so that typing replaces it. Focus is requested both
            // logically and through the keyboard before the window is shown.
            editBox.SelectAll();
            editBox.Focusable = true;
            editBox.Focus();
            Keyboard.Focus(editBox);

            Cursor oldCursor;
            BeforeShowing(out oldCursor);
            dialog.ShowDialog();
            AfterShowing(oldCursor);

            // DialogResult is nullable, and only an explicit true counts as acceptance.
            if (dialog.DialogResult != true)
                return null;
            return editBox.Text;
        }

        /// <summary>
        /// Same prompt as the plain overload, plus a button that opens a WinForms file dialog when
        /// changePicture is true. imgPath gets the last file the user chose, or an empty string if
        /// none. It is set on cancel as well, so callers should check the return value for null
        /// before using it.
        /// </summary>
        public virtual string ShowEditBox(string idsTitle, string idsLabel, string defaultEditboxText, bool changePicture, out string imgPath)
        {
            string title = LocalizationMgr.GetString(idsTitle, true);
            string label = LocalizationMgr.GetString(idsLabel, true);
            TextBlock labelBlock = new TextBlock { Text = label, Margin = new Thickness(10d, 10d, 10d, 5d) };
            TextBox editBox = new TextBox { Text = defaultEditboxText, Margin = new Thickness(10d, 0d, 10d, 10d) };
            StackPanel panel = new StackPanel();
            panel.Children.Add(labelBlock);
            panel.Children.Add(editBox);

            // Captured by the button's click lambda. Each successful pick overwrites it, and
            // cancelling the file dialog leaves the previous value.
            string imagePath = "";
            if (changePicture)
            {
                Button changePictureButton = new Button();
                changePictureButton.Content = LocalizationMgr.GetString("IDS_Change_Picture", true);
                changePictureButton.Click += (sender, args) =>
                {
                    // A WinForms OpenFileDialog with no filter set, so any file can be picked.
                    System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
                    if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        imagePath = fileDialog.FileName;
                };
                panel.Children.Add(changePictureButton);
            }

            StackPanel okCancelPanel;
            Button okButton;
            Window dialog = CreateDialogOkCancel(title, panel, out okCancelPanel, out okButton);
            okButton.Click += (sender, args) => { dialog.DialogResult = true; };
            panel.Children.Add(okCancelPanel);

            editBox.SelectAll();
            editBox.Focusable = true;
            editBox.Focus();
            Keyboard.Focus(editBox);

            Cursor oldCursor;
            BeforeShowing(out oldCursor);
            dialog.ShowDialog();
            AfterShowing(oldCursor);

            // Assigned before the cancel check because an out parameter must be set on every
            // return path.
            imgPath = imagePath;
            if (dialog.DialogResult != true)
                return null;
            return editBox.Text;
        }

        /// <summary>
        /// Overload without the lock checkbox. The lock result is read into a local and thrown
        /// away.
        /// </summary>
        public virtual string ShowPasswordEditBox(string idsTitle, string idsLabel, string defaultText, bool checkboxShowPassword = false, Dictionary<string, List<IBaseProperty>> dict = null)
        {
            bool lockForUser;
            return ShowPasswordEditBox(idsTitle, idsLabel, defaultText, checkboxShowPassword, false, out lockForUser, dict);
        }

        /// <summary>
        /// Shows a masked password prompt with three optional extras: a show-password toggle, an
        /// extended property editor and a lock checkbox. On OK it returns the text from whichever
        /// box is visible; otherwise it returns null. LockForUser reports the lock checkbox even
        /// after a cancel and is false when no lock checkbox was asked for. Property edits are made
        /// on clones and copied back to the originals only on OK, with the extended checkbox ticked
        /// and a password at least Constants.MinimumLengthOfPassword characters long.
        /// </summary>
        public virtual string ShowPasswordEditBox(string idsTitle, string idsLabel, string defaultText, bool checkboxShowPassword, bool checkboxLockForUser, out bool LockForUser, Dictionary<string, List<IBaseProperty>> dict = null)
        {
            string title = LocalizationMgr.GetString(idsTitle, true);
            string label = LocalizationMgr.GetString(idsLabel, true);
            TextBlock labelBlock = new TextBlock { Text = label, Margin = new Thickness(10d, 10d, 10d, 5d) };
            // Both boxes start with defaultText. The plain TextBox stays collapsed until the
            // show-password toggle is checked.
            TextBox editbox = new TextBox { Text = defaultText, Margin = new Thickness(10d, 0d, 10d, 10d), Visibility = Visibility.Collapsed };
            PasswordBox passwordBox = new PasswordBox { Password = defaultText, Margin = new Thickness(10d, 0d, 10d, 10d) };
            StackPanel panel = new StackPanel();
            panel.Children.Add(labelBlock);
            panel.Children.Add(editbox);
            panel.Children.Add(passwordBox);

            // Stays null when no toggle is requested. The final return logic tests
            // checkboxShowPassword before reading it.
            CheckBox showPasswordCheckBox = null;
            if (checkboxShowPassword)
            {
                StackPanel showPasswordPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(10d, 5d, 10d, 5d) };
                showPasswordCheckBox = new CheckBox { IsChecked = false };
                TextBlock showPasswordText = new TextBlock { Text = LocalizationMgr.GetString("IDS_Show_Password", true), Margin = new Thickness(3d, 0d, 0d, 0d) };
                showPasswordPanel.Children.Add(showPasswordCheckBox);
                showPasswordPanel.Children.Add(showPasswordText);
                panel.Children.Add(showPasswordPanel);

                // Each state change copies the text across, so the returned value is the current
                // one whichever box is visible.
                showPasswordCheckBox.Checked += (sender, args) => ShowPasswordCheckChanged(true, editbox, passwordBox,
                    text => { editbox.Text = text; }, () => editbox.Text,
                    pwd => { passwordBox.Password = pwd; }, () => passwordBox.Password);
                showPasswordCheckBox.Unchecked += (sender, args) => ShowPasswordCheckChanged(false, editbox, passwordBox,
                    text => { editbox.Text = text; }, () => editbox.Text,
                    pwd => { passwordBox.Password = pwd; }, () => passwordBox.Password);
            }

            // Null unless the property section is built. Only a non-null value allows the
            // copy-back step after OK.
            CheckBox extendedCheckBox = null;
            // Maps each editable clone (key) to its original property (value). The UI edits only
            // the keys, and the values are written only in the copy-back step.
            Dictionary<IBaseProperty, IBaseProperty> cachedProperties = new Dictionary<IBaseProperty, IBaseProperty>();
            // The section needs both a property dictionary and the library system's ExtendedGroup
            // flag. The explicit cast throws InvalidCastException if the library system is not a
            // LibraryBaseSystem.
            if (dict != null && ((LibraryBaseSystem)SafePlcApi.Current.LibraryProvider.LibrarySystem).ExtendedGroup)
            {
                StackPanel extendedPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(10d, 5d, 10d, 5d) };
                extendedCheckBox = new CheckBox { IsChecked = false };
                TextBlock extendedText = new TextBlock { Text = LocalizationMgr.GetString("IDS_Extended_Property_Management", true), Margin = new Thickness(3d, 0d, 0d, 0d) };
                extendedPanel.Children.Add(extendedCheckBox);
                extendedPanel.Children.Add(extendedText);
                panel.Children.Add(extendedPanel);

                // Hidden until the extended checkbox is ticked, and capped at 200 units high so a
                // long property list scrolls.
                ScrollViewer propertiesScrollViewer = new ScrollViewer { Visibility = Visibility.Collapsed };
                propertiesScrollViewer.MaxHeight = 200d;
                propertiesScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                // The 40-unit right margin leaves room beside the rows inside the scroll viewer.
                StackPanel propertiesPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical, Margin = new Thickness(10d, 5d, 40d, 5d) };

                // Each group gets a header row and a separator, followed by one row for each
                // qualifying property.
                foreach (string groupName in dict.Keys)
                {
                    StackPanel headerPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(10d, 5d, 10d, 5d) };
                    // The group key is shown as it is, without localization. The header columns of
                    // 150, 140, 70 and 70 roughly match the row layout below: the active checkbox
                    // plus a 130-wide name, then 140, 70 and 70.
                    TextBlock groupText = new TextBlock { Width = 150d, Text = groupName, Margin = new Thickness(3d, 0d, 0d, 0d) };
                    TextBlock nameText = new TextBlock { Width = 140d, Text = LocalizationMgr.GetString("IDS_Name", true), Margin = new Thickness(3d, 0d, 0d, 0d) };
                    TextBlock minimumText = new TextBlock { Width = 70d, Text = LocalizationMgr.GetString("IDS_Minimum", true), Margin = new Thickness(3d, 0d, 0d, 0d) };
                    TextBlock maximumText = new TextBlock { Width = 70d, Text = LocalizationMgr.GetString("IDS_Maximum", true), Margin = new Thickness(3d, 0d, 0d, 0d) };
                    headerPanel.Children.Add(groupText);
                    headerPanel.Children.Add(nameText);
                    headerPanel.Children.Add(minimumText);
                    headerPanel.Children.Add(maximumText);
                    propertiesPanel.Children.Add(headerPanel);
                    propertiesPanel.Children.Add(new Separator { Width = 420d });

                    foreach (IBaseProperty property in dict[groupName])
                    {
                        // Only BaseProperty instances that have a library property and a display
                        // name get a row. Others are never cloned, so the copy-back step leaves
                        // them as they were.
                        if (property is BaseProperty && ((BaseProperty)property).LibraryProperty != null && property.GetDisplayName() != null)
                        {
                            // Working on a clone means Cancel drops every edit without touching
                            // the original.
                            IBaseProperty cachedProperty = property.GetClone();
                            cachedProperties.Add(cachedProperty, property);

                            StackPanel propertyPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(10d, 5d, 10d, 5d) };
                            // The active checkbox shows and sets the clone's IsActive, and the
                            // copy-back step decides everything from this flag.
                            CheckBox activeCheckBox = new CheckBox { IsChecked = cachedProperty.IsActive() };
                            propertyPanel.Children.Add(activeCheckBox);
                            activeCheckBox.Checked += (sender, args) => cachedProperty.SetIsActive(true);
                            activeCheckBox.Unchecked += (sender, args) => cachedProperty.SetIsActive(false);

                            // The display name also goes into a tooltip, because the 130-unit
                            // column can cut off long names.
                            string displayName = LocalizationMgr.GetString(cachedProperty.GetDisplayName(), true);
                            TextBlock displayNameText = new TextBlock { Width = 130d, Text = displayName, ToolTip = new ToolTip { Content = displayName }, Margin = new Thickness(3d, 0d, 0d, 0d) };
                            propertyPanel.Children.Add(displayNameText);

                            // The name box starts with the localized property group name, and
                            // every text change writes the raw box text to the clone.
                            string propertyGroupName = LocalizationMgr.GetString(cachedProperty.GetPropertGroupName(), true);
                            TextBox textBoxName = new TextBox { Width = 140d, Text = propertyGroupName, Margin = new Thickness(3d, 0d, 0d, 0d) };
                            propertyPanel.Children.Add(textBoxName);
                            textBoxName.TextChanged += (sender, args) => cachedProperty.SetPropertGroupName(textBoxName.Text);

                            // A non-null minimum cache marks a numeric property, which gets
                            // minimum and maximum boxes. Otherwise a property with a boolean value
                            // gets a value checkbox, and any other property shows only the name
                            // columns.
                            if (cachedProperty.GetMinimumCache() != null)
                            {
                                TextBox textBoxMinimum = new TextBox { Width = 70d, Text = cachedProperty.GetMinimumCache(), Margin = new Thickness(3d, 0d, 0d, 0d) };
                                propertyPanel.Children.Add(textBoxMinimum);
                                // Checked when the box loses focus, not on each keystroke. A valid
                                // integer is stored on the clone. Anything else, such as "1.5" or
                                // an empty box, puts the clone's current minimum back into the
                                // box, so a float property only accepts whole-number bounds here.
                                textBoxMinimum.LostFocus += (sender, args) =>
                                {
                                    int minimum;
                                    if (int.TryParse(textBoxMinimum.Text, out minimum))
                                    {
                                        if (cachedProperty is PropertyInt)
                                        {
                                            ((PropertyInt)cachedProperty).MinimumCache = minimum;
                                            return;
                                        }
                                        if (cachedProperty is PropertyFloat)
                                        {
                                            ((PropertyFloat)cachedProperty).MinimumCache = minimum;
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // The text to restore. It stays empty for types that are
                                        // neither PropertyInt nor PropertyFloat.
                                        string previous = "";
                                        if (cachedProperty is PropertyInt)
                                            previous = ((PropertyInt)cachedProperty).MinimumCache.Value.ToString();
                                        else if (cachedProperty is PropertyFloat)
                                            previous = ((PropertyFloat)cachedProperty).MinimumCache.Value.ToString();
                                        textBoxMinimum.Text = previous;
                                    }
                                };

                                // The maximum box follows the same layout and rule as the minimum
                                // box.
                                TextBox textBoxMaximum = new TextBox { Width = 70d, Text = cachedProperty.GetMaximumCache(), Margin = new Thickness(3d, 0d, 0d, 0d) };
                                propertyPanel.Children.Add(textBoxMaximum);
                                // On losing focus a valid integer is stored as the clone's
                                // maximum, and anything else puts the previous maximum back into
                                // the box.
                                textBoxMaximum.LostFocus += (sender, args) =>
                                {
                                    int maximum;
                                    if (int.TryParse(textBoxMaximum.Text, out maximum))
                                    {
                                        if (cachedProperty is PropertyInt)
                                        {
                                            ((PropertyInt)cachedProperty).MaximumCache = maximum;
                                            return;
                                        }
                                        if (cachedProperty is PropertyFloat)
                                        {
                                            ((PropertyFloat)cachedProperty).MaximumCache = maximum;
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        string previous = "";
                                        if (cachedProperty is PropertyInt)
                                            previous = ((PropertyInt)cachedProperty).MaximumCache.Value.ToString();
                                        else if (cachedProperty is PropertyFloat)
                                            previous = ((PropertyFloat)cachedProperty).MaximumCache.Value.ToString();
                                        textBoxMaximum.Text = previous;
                                    }
                                };
                            }
                            else
                            {
                                // The checkbox shows the clone's current boolean value.
                                bool? valueBool = cachedProperty.GetValueBool();
                                if (valueBool.HasValue)
                                {
                                    CheckBox valueCheckBox = new CheckBox();
                                    valueBool = cachedProperty.GetValueBool();
                                    valueCheckBox.IsChecked = valueBool.Value;
                                    propertyPanel.Children.Add(valueCheckBox);
                                }
                            }
                            propertiesPanel.Children.Add(propertyPanel);
                        }
                    }
                }

                // The scroll viewer is added after the checkbox row, so it appears below it, and
                // its visibility follows that checkbox.
                propertiesScrollViewer.Content = propertiesPanel;
                panel.Children.Add(propertiesScrollViewer);
                extendedCheckBox.Checked += (sender, args) => { propertiesScrollViewer.Visibility = Visibility.Visible; };
                extendedCheckBox.Unchecked += (sender, args) => { propertiesScrollViewer.Visibility = Visibility.Collapsed; };
            }

            CheckBox lockCheckBox = null;
            // Default for the out parameter, kept when the lock checkbox is not requested.
            LockForUser = false;
            if (checkboxLockForUser)
            {
                StackPanel lockPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(10d, 5d, 10d, 5d) };
                lockCheckBox = new CheckBox { IsChecked = false };
                TextBlock lockText = new TextBlock { Text = LocalizationMgr.GetString("IDS_Lock_For_Custom", true), Margin = new Thickness(3d, 0d, 0d, 0d) };
                lockPanel.Children.Add(lockCheckBox);
                lockPanel.Children.Add(lockText);
                panel.Children.Add(lockPanel);
            }

            StackPanel okCancelPanel;
            Button okButton;
            // The window is built after all optional rows, so the OK/Cancel row is the last child
            // of the panel.
            Window dialog = CreateDialogOkCancel(title, panel, out okCancelPanel, out okButton);
            okButton.Click += (sender, args) => { dialog.DialogResult = true; };
            panel.Children.Add(okCancelPanel);

            // Focus goes to the masked box, which is the visible one at start, with its default
            // text selected.
            passwordBox.SelectAll();
            passwordBox.Focusable = true;
            passwordBox.Focus();
            Keyboard.Focus(passwordBox);

            Cursor oldCursor;
            BeforeShowing(out oldCursor);
            dialog.ShowDialog();
            AfterShowing(oldCursor);

            // Read after the window closes, whether the user pressed OK or not.
            if (lockCheckBox != null)
                LockForUser = lockCheckBox.IsChecked.GetValueOrDefault();

            // Copy-back runs only on OK, and only when the extended section was built.
            if (dialog.DialogResult.GetValueOrDefault() && extendedCheckBox != null)
            {
                // Also needs the extended checkbox ticked, and the entered text from whichever box
                // is visible must be at least MinimumLengthOfPassword long. An entry one character
                // shorter than that minimum skips the whole copy, and every original stays as it
                // was.
                if (extendedCheckBox.IsChecked.GetValueOrDefault() && (showPasswordCheckBox != null && showPasswordCheckBox.IsChecked.GetValueOrDefault() ? editbox.Text : passwordBox.Password).Length >= Constants.MinimumLengthOfPassword)
                {
                    // Active clones push their state to the original. Inactive ones only clear the
                    // original's active flag, so any other edits made to them are dropped.
                    foreach (IBaseProperty cached in cachedProperties.Keys)
                    {
                        IBaseProperty original = cachedProperties[cached];
                        if (cached.IsActive())
                        {
                            // The active flag and group name are copied for every active clone,
                            // and the remaining fields depend on the concrete type.
                            original.SetIsActive(true);
                            original.SetPropertGroupName(cached.GetPropertGroupName());
                            // The type checks run in order, so a type that matches none of them
                            // gets only the flag and the name.
                            if (cached is PropertyInt)
                            {
                                ((PropertyInt)original).Value = ((PropertyInt)cached).Value;
                                ((PropertyInt)original).MinimumCache = ((PropertyInt)cached).MinimumCache;
                                ((PropertyInt)original).MaximumCache = ((PropertyInt)cached).MaximumCache;
                            }
                            else if (cached is PropertyFloat)
                            {
                                ((PropertyFloat)original).Value = ((PropertyFloat)cached).Value;
                                ((PropertyFloat)original).MinimumCache = ((PropertyFloat)cached).MinimumCache;
                                ((PropertyFloat)original).MaximumCache = ((PropertyFloat)cached).MaximumCache;
                            }
                            else if (cached is PropertyEnum)
                            {
                                ((PropertyEnum)original).Value = ((PropertyEnum)cached).Value;
                                ((PropertyEnum)original).LibraryProperty = ((PropertyEnum)cached).LibraryProperty;
                            }
                            else if (cached is PropertyString)
                            {
                                ((PropertyString)original).Value = ((PropertyString)cached).Value;
                                ((PropertyString)original).LibraryProperty = ((PropertyString)cached).LibraryProperty;
                                ((PropertyString)original).EnableCache = false;
                            }
                        }
                        else
                        {
                            // Turning a property off in the editor turns off the original too,
                            // even if its other fields were edited.
                            original.SetIsActive(false);
                        }
                    }
                }
            }

            // While the toggle is checked the plain box holds the current text; otherwise the
            // password box does. checkboxShowPassword is tested first, so showPasswordCheckBox is
            // not null when it is dereferenced.
            if (checkboxShowPassword && showPasswordCheckBox.IsChecked.GetValueOrDefault())
            {
                if (dialog.DialogResult != true)
                    return null;
                return editbox.Text;
            }

            // Masked path: the password box text on OK, null on anything else.
            if (dialog.DialogResult != true)
                return null;
            return passwordBox.Password;
        }

        /// <summary>
        /// Lists auto-recovery files by name and write time in a window laid out by the
        /// AutoRecoveryDialogTemplate resource, and gives each entry an open command and a delete
        /// command. The window is shown through the dispatcher, so this method returns before the
        /// user acts and has no result; everything happens inside the commands.
        /// </summary>
        public void ShowAutoRecoveryListBox(IEnumerable<Tuple<string, DateTime>> items)
        {
            Window window = SafePlcApi.Current.WindowProvider.GetWindow();
            window.Title = LocalizationMgr.GetString("IDS_AutoRecovery", true);
            window.Icon = Branding.Icon_SafePLC_16;
            window.Owner = Application.Current.MainWindow;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Copied into a list and then into an observable collection, so removing an entry
            // updates the bound view.
            List<AutoRecoveryItemWrapper> wrappers = items.Select(t => new AutoRecoveryItemWrapper { FileName = t.Item1, WriteDateTime = t.Item2 }).ToList();
            ObservableCollection<AutoRecoveryItemWrapper> collection = new ObservableCollection<AutoRecoveryItemWrapper>(wrappers);

            foreach (AutoRecoveryItemWrapper item in collection)
            {
                // Per-entry local captured by both command lambdas.
                AutoRecoveryItemWrapper local = item;
                item.OpenCommand = new SafePlcRelayCommand(() =>
                {
                    // The chosen name is written into the shared AppInfo.Paths setting before
                    // AutoRecoveryFilePath is read and passed to the open command. If the command
                    // succeeds, the setting keeps the new name and the window closes; if not, the
                    // previous name is put back.
                    string previousFileName = AppInfo.Paths.AutoRecoveryFileName;
                    AppInfo.Paths.AutoRecoveryFileName = local.FileName;
                    if (Commands.Commands.OpenAutoRecoveryCommand.TryExecute(AppInfo.Paths.AutoRecoveryFilePath))
                    {
                        window.Close();
                        return;
                    }
                    AppInfo.Paths.AutoRecoveryFileName = previousFileName;
                });
                // Delete builds the full path from the auto-recovery temp directory and the
                // entry's file name. The row is removed from the collection only if the command
                // reports success.
                item.DeleteCommand = new SafePlcRelayCommand(() =>
                {
                    if (Commands.Commands.DeleteAutoRecoveryCommand.TryExecute(Path.Combine(AppInfo.Paths.AutoRecoveryTempDir, local.FileName)))
                        collection.Remove(local);
                });
            }

            // The template comes from application resources. TryFindResource returns null for a
            // missing key, and the as-cast also gives null for a resource of another type.
            ContentControl content = new ContentControl
            {
                DataContext = collection,
                Template = Application.Current.TryFindResource("AutoRecoveryDialogTemplate") as ControlTemplate
            };
            window.Content = content;

            // Posted with BeginInvoke. The posted action wraps the modal show in BeforeShowing and
            // AfterShowing itself, because the caller has already returned when the window opens.
            SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() =>
            {
                Cursor oldCursor;
                BeforeShowing(out oldCursor);
                window.ShowDialog();
                AfterShowing(oldCursor);
            }), new object[0]);
        }

        /// <summary>
        /// Plain-string overload: each item is paired with a null icon and uses the default item
        /// template.
        /// </summary>
        public int? ShowSingleSelectionListBox(string idsTitle, string idsLabel, IEnumerable<string> stringItems, int? preselectedIndex)
        {
            return ShowSingleSelectionListBox(idsTitle, idsLabel, stringItems.Select(item => new Tuple<string, ImageSource>(item, null)), preselectedIndex, null);
        }

        /// <summary>
        /// A null checkboxValue tells the full method to leave the checkbox out.
        /// </summary>
        public int? ShowSingleSelectionListBox(string idsTitle, string idsLabel, IEnumerable<Tuple<string, ImageSource>> nameIconList, int? preselectedIndex, string itemTemplateName)
        {
            bool? checkboxValue = null;
            return ShowSingleSelectionListBoxWithCheckbox(idsTitle, idsLabel, nameIconList, preselectedIndex, itemTemplateName, null, ref checkboxValue);
        }

        /// <summary>
        /// Returns the selected index on OK, and null on cancel or when nameIconList is null.
        /// checkboxValue works both ways: a non-null value adds a checkbox set from it, and its
        /// final state is written back even on cancel; a null value stays null.
        /// </summary>
        public int? ShowSingleSelectionListBoxWithCheckbox(string idsTitle, string idsLabel, IEnumerable<Tuple<string, ImageSource>> nameIconList, int? preselectedIndex, string itemTemplateName, string checkboxLabel, ref bool? checkboxValue)
        {
            if (nameIconList == null)
                return null;

            string title = LocalizationMgr.GetString(idsTitle, true);
            string label = LocalizationMgr.GetString(idsLabel, true);
            TextBlock labelBlock = new TextBlock { Text = label, Margin = new Thickness(10d, 10d, 10d, 10d) };
            // Building the list, applying the preselection and choosing the item template are
            // handled by VisualUtils.CreateListBox.
            ListBox listBox = VisualUtils.CreateListBox(nameIconList, preselectedIndex, itemTemplateName);
            StackPanel panel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical };
            panel.Children.Add(labelBlock);
            panel.Children.Add(listBox);

            CheckBox checkBox = null;
            if (checkboxValue.HasValue)
            {
                // checkboxLabel is a localization key, just like the title and label.
                string checkboxText = LocalizationMgr.GetString(checkboxLabel, true);
                StackPanel checkBoxPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(10d, 10d, 10d, 5d) };
                checkBox = new CheckBox { IsChecked = checkboxValue };
                TextBlock checkBoxText = new TextBlock { Text = checkboxText, Margin = new Thickness(3d, 0d, 0d, 0d) };
                checkBoxPanel.Children.Add(checkBox);
                checkBoxPanel.Children.Add(checkBoxText);
                panel.Children.Add(checkBoxPanel);
            }

            StackPanel okCancelPanel;
            Button okButton;
            Window dialog = CreateDialogOkCancel(title, panel, out okCancelPanel, out okButton);
            okButton.Click += (sender, args) => { dialog.DialogResult = true; };
            // OK starts disabled when there is no preselection and later follows the selection, so
            // it cannot be pressed while nothing is selected.
            okButton.IsEnabled = preselectedIndex.HasValue;
            panel.Children.Add(okCancelPanel);

            // Double-click accepts at once, even on empty space, as long as an item is selected.
            listBox.MouseDoubleClick += (s, e) =>
            {
                if (listBox.SelectedItem == null)
                    return;
                dialog.DialogResult = true;
                dialog.Close();
            };
            // Keeps OK in step with the selection from then on.
            listBox.SelectionChanged += (sender, args) => { okButton.IsEnabled = listBox.SelectedItem != null; };
            // Focus goes to the list, so the arrow keys work at once.
            listBox.Focus();

            Cursor oldCursor;
            BeforeShowing(out oldCursor);
            dialog.ShowDialog();
            AfterShowing(oldCursor);

            // Written back after the window closes, whatever the result.
            if (checkBox != null)
                checkboxValue = checkBox.IsChecked;

            // The index counts items in the order nameIconList was enumerated.
            if (dialog.DialogResult == true)
                return listBox.SelectedIndex;
            return null;
        }

        /// <summary>
        /// Lets the user pick one node from a tree. Only items whose CanBeChosen is true can be
        /// accepted, whether by OK or by double-click. Returns the chosen item, or null on cancel
        /// or when rootItems is null.
        /// </summary>
        public ISimpleDialogTreeItem ShowTreeView(string idsTitle, string idsLabel, IEnumerable<ISimpleDialogTreeItem> rootItems, ISimpleDialogTreeItem preselectedItem, string itemTemplateName, bool expandAll)
        {
            if (rootItems == null)
                return null;

            string title = LocalizationMgr.GetString(idsTitle, true);
            string label = LocalizationMgr.GetString(idsLabel, true);
            TextBlock labelBlock = new TextBlock { Text = label, Margin = new Thickness(10d, 10d, 10d, 10d) };
            // Building the tree, preselecting an item, applying the template and expanding all
            // nodes are handled by VisualUtils.CreateTreeView.
            TreeView treeView = VisualUtils.CreateTreeView(rootItems, preselectedItem, itemTemplateName, expandAll);
            treeView.Margin = new Thickness(5d, 0d, 5d, 0d);

            // Three rows: the label, the tree taking all remaining height, and the buttons.
            Grid grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1d, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(labelBlock, 0);
            Grid.SetRow(treeView, 1);
            grid.Children.Add(labelBlock);
            grid.Children.Add(treeView);

            StackPanel okCancelPanel;
            Button okButton;
            Window dialog = CreateDialogOkCancel(title, grid, out okCancelPanel, out okButton);
            // At least 300 units high, so the star row gives the tree room even when it has few
            // items.
            dialog.MinHeight = 300d;
            // A click while the selection cannot be chosen does nothing, and the window stays
            // open.
            okButton.Click += (sender, args) =>
            {
                ISimpleDialogTreeItem selected = treeView.SelectedItem as ISimpleDialogTreeItem;
                if (selected != null && selected.CanBeChosen)
                    dialog.DialogResult = true;
            };
            Grid.SetRow(okCancelPanel, 2);
            grid.Children.Add(okCancelPanel);

            treeView.MouseDoubleClick += (s, e) =>
            {
                // Only double-clicks that land inside a TreeViewItem count, so double-clicking
                // empty tree space does not accept.
                if (VisualUtils.FindAncestor<TreeViewItem>((DependencyObject)e.OriginalSource) != null)
                {
                    ISimpleDialogTreeItem selected = treeView.SelectedItem as ISimpleDialogTreeItem;
                    if (selected != null && selected.CanBeChosen)
                    {
                        dialog.DialogResult = true;
                        dialog.Close();
                    }
                }
            };
            // Before the first selection change, OK keeps the enabled state it was created with;
            // the click handler still checks CanBeChosen.
            treeView.SelectedItemChanged += (s, e) =>
            {
                ISimpleDialogTreeItem selected = treeView.SelectedItem as ISimpleDialogTreeItem;
                okButton.IsEnabled = selected != null && selected.CanBeChosen;
            };
            // Focus goes to the tree, so the keyboard can move through nodes at once.
            treeView.Focus();

            Cursor oldCursor;
            BeforeShowing(out oldCursor);
            dialog.ShowDialog();
            AfterShowing(oldCursor);

            // The returned item is the current selection, which the accept paths have already
            // checked with CanBeChosen.
            if (dialog.DialogResult == true)
                return treeView.SelectedItem as ISimpleDialogTreeItem;
            return null;
        }

        /// <summary>
        /// The overloads fill in defaults: no title, only an OK button, no icon. Each goes through
        /// ShowMessageBoxInternal, so each is queued before launch and blocks after it.
        /// </summary>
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

        /// <summary>
        /// Full overload: every argument goes straight through, and idsMessage and idsTitle are
        /// still keys to be localized.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string idsMessage, string idsTitle, MessageBoxButton button, MessageBoxImage icon)
        {
            return ShowMessageBoxInternal(idsMessage, idsTitle, button, icon);
        }

        /// <summary>
        /// Warning wrapped in the IDS_Warning_Reason format.
        /// </summary>
        public void ShowWarning(string idsMessage, bool writeToLogAndOutput = true)
        {
            ShowWarning(true, idsMessage, writeToLogAndOutput);
        }

        /// <summary>
        /// Localizes the message, wraps it in the IDS_Warning_Reason format when addWarning is
        /// true, logs the unwrapped message when writeToLogAndOutput is true, and posts a
        /// non-blocking box with the exclamation icon.
        /// </summary>
        public void ShowWarning(bool addWarning, string idsMessage, bool writeToLogAndOutput = true)
        {
            string message = LocalizationMgr.GetString(idsMessage, true);
            string text = addWarning ? LocalizationMgr.GetStringFormat("IDS_Warning_Reason", new object[] { message }) : message;
            if (writeToLogAndOutput)
                SafePlcApi.Current.Log.AddWarning(message, true, true, false);
            ShowMessageBoxByDispatcher(text, LocalizationMgr.GetString("IDS_Warning", true), MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Same flow as ShowWarning, but the text is always wrapped in IDS_Error_Reason, logged as
        /// an error, and shown with the Hand icon.
        /// </summary>
        public void ShowError(string idsMessage, bool writeToLogAndOutput = true)
        {
            string message = LocalizationMgr.GetString(idsMessage, true);
            string text = LocalizationMgr.GetStringFormat("IDS_Error_Reason", new object[] { message });
            if (writeToLogAndOutput)
                SafePlcApi.Current.Log.AddError(message, true, true, false);
            ShowMessageBoxByDispatcher(text, LocalizationMgr.GetString("IDS_Error", true), MessageBoxImage.Hand);
        }

        /// <summary>
        /// Marks the app as launched and replays the queued message boxes in request order, each
        /// one modal, so the user answers one before the next appears. The flag is set before the
        /// replay, so a box requested while the queue runs is shown at once instead of being added
        /// to the list that is being iterated.
        /// </summary>
        public void OnAppLaunched()
        {
            _isAppLaunched = true;
            _functionsQueue.ForEach(func => func());
            _functionsQueue.Clear();
        }

        #endregion

        /// <summary>
        /// Builder for the group description editor: minimum width 400, left-aligned buttons, and
        /// OK labelled with IDS_Group_Description_Create. Neither button sets DialogResult or
        /// closes the window here; the caller wires both.
        /// </summary>
        protected virtual Window CreateDialogDescription(string title, object content,
            out StackPanel okCancelStackPanel, out Button OkButton, out Button CancelButton)
        {
            var dialog = SafePlcApi.Current.WindowProvider.GetWindow();

            dialog.Title = title;
            dialog.Icon = Branding.Icon_SafePLC_16;
            dialog.Content = content;
            dialog.MinWidth = 400;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ResizeMode = ResizeMode.NoResize;
            // Same height cap as CreateDialogOkCancel: the work area minus 10 units.
            dialog.MaxHeight = SystemParameters.WorkArea.Height - 10;

            OkButton = new Button { Content = LocalizationMgr.GetString("IDS_Group_Description_Create"), IsDefault = true, MinWidth = 65 };
            CancelButton = new Button { Content = LocalizationMgr.GetString("IDS_Cancel"), IsDefault = true, MinWidth = 65 };
            okCancelStackPanel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new Thickness(10, 10, 10, 10),
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            okCancelStackPanel.Children.Add(OkButton);
            okCancelStackPanel.Children.Add(CancelButton);

            return dialog;
        }

        /// <summary>
        /// Builds the timer rounding window with three buttons, which the caller wires. The floor
        /// and ceiling labels show their candidate value and unit in parentheses; for example val1
        /// "100" with unit "ms" gives the floor label text followed by " (100ms)".
        /// </summary>
        protected virtual Window CreateDialogTimerRound(string title, object content,
            out StackPanel okCancelStackPanel, out Button floorButton, out Button ceilingButton, out Button ignoreButton, string val1, string val2, string unit)
        {
            var dialog = SafePlcApi.Current.WindowProvider.GetWindow();

            dialog.Title = title;
            dialog.Icon = Branding.Icon_SafePLC_16;
            dialog.Content = content;
            dialog.MinWidth = 400;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ResizeMode = ResizeMode.NoResize;
            dialog.MaxHeight = SystemParameters.WorkArea.Height - 10;

            floorButton = new Button { Content = LocalizationMgr.GetString("IDS_Timer_Floor") + " (" + val1 + unit + ")", IsDefault = true, MinWidth = 65 };
            ceilingButton = new Button { Content = LocalizationMgr.GetString("IDS_Timer_Ceiling") + " (" + val2 + unit + ")", IsDefault = true, MinWidth = 65 };
            // The ignore button is moved 10 units to the right, away from the two rounding
            // choices.
            ignoreButton = new Button { Content = LocalizationMgr.GetString("IDS_Timer_Ignore"), IsDefault = true, MinWidth = 65, Margin = new Thickness(10, 0, 0, 0) };
            okCancelStackPanel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new Thickness(10, 10, 10, 10),
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            okCancelStackPanel.Children.Add(floorButton);
            okCancelStackPanel.Children.Add(ceilingButton);
            okCancelStackPanel.Children.Add(ignoreButton);

            return dialog;
        }

        /// <summary>
        /// Edits a group's description in several languages. Each language has its own text box,
        /// filled from descPath plus a suffix such as "_EN.xml" when that file exists, and the
        /// combo box swaps which box is shown. OK rewrites every language file as a small XAML
        /// document holding the picture, the group name and the escaped description, then returns
        /// 1. Cancel returns 2, and closing the window any other way returns 0.
        /// </summary>
        public virtual int ShowGroupOptionsMessageBox(string idsTitle, string name, string descPath, string groupname, string picpath)
        {

            int ret = 0;//1 is OK 2 is Cancel

            var title = LocalizationMgr.GetString(idsTitle);
            var labelinfo = LocalizationMgr.GetString("IDS_Group_Description_2");

            var textBlock1 = new TextBlock { Text = labelinfo, Margin = new Thickness(10, 10, 10, 5) };

            //combobox for selecting languages
            var comboBoxLanguage = new ComboBox();
            // The combo index picks the text box in the SelectionChanged handler below, so this
            // order must match the index checks there.
            comboBoxLanguage.Items.Add("EN");
            comboBoxLanguage.Items.Add("DE");
            comboBoxLanguage.Items.Add("ES");
            comboBoxLanguage.Items.Add("PT");
            comboBoxLanguage.Items.Add("CN");

            // Starts on index 0, which matches the English box placed in the grid below.
            comboBoxLanguage.SelectedIndex = 0;

            // Four rows: the label, the language picker, the description box in the star row, and
            // the buttons. The fixed width of 300 also sets the width of each description box.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Width = 300
            };
            Grid.SetRow(textBlock1, 0);
            grid.Children.Add(textBlock1);
            Grid.SetRow(comboBoxLanguage, 1);
            grid.Children.Add(comboBoxLanguage);

            // Each language gets a multi-line, wrapping box 200 units high, and only one of them
            // sits in the grid at a time.
            var descriptionBoxEN = new System.Windows.Controls.TextBox();
            descriptionBoxEN.Width = grid.Width;
            descriptionBoxEN.Height = 200;
            descriptionBoxEN.TextWrapping = System.Windows.TextWrapping.Wrap;
            descriptionBoxEN.AcceptsReturn = true;


            var descriptionBoxDE = new System.Windows.Controls.TextBox();
            descriptionBoxDE.Width = grid.Width;
            descriptionBoxDE.Height = 200;
            descriptionBoxDE.TextWrapping = System.Windows.TextWrapping.Wrap;
            descriptionBoxDE.AcceptsReturn = true;

            var descriptionBoxES = new System.Windows.Controls.TextBox();
            descriptionBoxES.Width = grid.Width;
            descriptionBoxES.Height = 200;
            descriptionBoxES.TextWrapping = System.Windows.TextWrapping.Wrap;
            descriptionBoxES.AcceptsReturn = true;

            var descriptionBoxPT = new System.Windows.Controls.TextBox();
            descriptionBoxPT.Width = grid.Width;
            descriptionBoxPT.Height = 200;
            descriptionBoxPT.TextWrapping = System.Windows.TextWrapping.Wrap;
            descriptionBoxPT.AcceptsReturn = true;

            var descriptionBoxCN = new System.Windows.Controls.TextBox();
            descriptionBoxCN.Width = grid.Width;
            descriptionBoxCN.Height = 200;
            descriptionBoxCN.TextWrapping = System.Windows.TextWrapping.Wrap;
            descriptionBoxCN.AcceptsReturn = true;

            var descriptionBoxJP = new System.Windows.Controls.TextBox();
            descriptionBoxJP.Width = grid.Width;
            descriptionBoxJP.Height = 200;
            descriptionBoxJP.TextWrapping = System.Windows.TextWrapping.Wrap;
            descriptionBoxJP.AcceptsReturn = true;


            // Read Text of selected language and show content in textbox
            XmlTextReader reader = null;
            try
            {
                // A missing file leaves that language's box empty.
                if (File.Exists(descPath + "_EN.xml"))
                {
                    reader = new XmlTextReader(descPath + "_EN.xml");
                    // A null XmlResolver keeps the reader from resolving external resources
                    // referenced by the file.
                    reader.XmlResolver = null;
                    // Later Text nodes overwrite earlier ones. In a file written by this method,
                    // the only Text node is the description body, so that is what ends up in the
                    // box. The line feeds the writer places around the body are stripped; those
                    // inside it stay.
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            descriptionBoxEN.Text = reader.Value.Trim('\n');
                        }
                    }
                    reader.Close();
                }
            }
            catch (Exception)
            {
                // After a read or parse error, the box keeps whatever text had already been
                // assigned to it.
                reader.Close();
            }
            try
            {
                // The German file is read the same way, in its own try block with the same suffix
                // scheme.
                if (File.Exists(descPath + "_DE.xml"))
                {
                    reader = new XmlTextReader(descPath + "_DE.xml");
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            descriptionBoxDE.Text = reader.Value.Trim('\n');
                        }
                    }
                    reader.Close();
                }
            }
            catch (Exception)
            {
                reader.Close();
            }

            try
            {
                // Spanish, read the same way.
                if (File.Exists(descPath + "_ES.xml"))
                {
                    reader = new XmlTextReader(descPath + "_ES.xml");
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            descriptionBoxES.Text = reader.Value.Trim('\n');
                        }
                    }
                    reader.Close();
                }
            }
            catch (Exception)
            {
                reader.Close();
            }

            try
            {
                // Portuguese, read the same way.
                if (File.Exists(descPath + "_PT.xml"))
                {
                    reader = new XmlTextReader(descPath + "_PT.xml");
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            descriptionBoxPT.Text = reader.Value.Trim('\n');
                        }
                    }
                    reader.Close();
                }
            }
            catch (Exception)
            {
                reader.Close();
            }

            try
            {
                // Chinese, read the same way.
                if (File.Exists(descPath + "_CN.xml"))
                {
                    reader = new XmlTextReader(descPath + "_CN.xml");
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            descriptionBoxCN.Text = reader.Value.Trim('\n');
                        }
                    }
                    reader.Close();
                }
            }
            catch (Exception)
            {
                reader.Close();
            }

            try
            {
                // Japanese, read the same way.
                if (File.Exists(descPath + "_JP.xml"))
                {
                    reader = new XmlTextReader(descPath + "_JP.xml");
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            descriptionBoxJP.Text = reader.Value.Trim('\n');
                        }
                    }
                    reader.Close();
                }
            }
            catch (Exception)
            {
                reader.Close();
            }
            // English is in the grid first, matching the combo box's starting index.
            Grid.SetRow(descriptionBoxEN, 2);
            grid.Children.Add(descriptionBoxEN);


            // Tracks which box is in the grid so the handler can remove it before adding the new
            // one. Text typed into a removed box is kept, because the box objects stay alive and
            // are read on OK.
            System.Windows.Controls.TextBox selectedTextBox = descriptionBoxEN;

            // Maps index to box: 0 EN, 1 DE, 2 ES, 3 PT, 4 CN, 5 JP. An index that matches none
            // leaves the current box in place.
            comboBoxLanguage.SelectionChanged += (sender, args) =>
            {
                //selecting English  
                if (comboBoxLanguage.SelectedIndex == 0)
                {
                    grid.Children.Remove(selectedTextBox);
                    selectedTextBox = descriptionBoxEN;
                    Grid.SetRow(descriptionBoxEN, 2);
                    grid.Children.Add(descriptionBoxEN);
                }

                //selecting German  
                if (comboBoxLanguage.SelectedIndex == 1)
                {
                    grid.Children.Remove(selectedTextBox);
                    selectedTextBox = descriptionBoxDE;
                    Grid.SetRow(descriptionBoxDE, 2);
                    grid.Children.Add(descriptionBoxDE);
                }

                //selecting Spanish  
                if (comboBoxLanguage.SelectedIndex == 2)
                {
                    grid.Children.Remove(selectedTextBox);
                    selectedTextBox = descriptionBoxES;
                    Grid.SetRow(descriptionBoxES, 2);
                    grid.Children.Add(descriptionBoxES);
                }

                //selecting Portuguese  
                if (comboBoxLanguage.SelectedIndex == 3)
                {
                    grid.Children.Remove(selectedTextBox);
                    selectedTextBox = descriptionBoxPT;
                    Grid.SetRow(descriptionBoxPT, 2);
                    grid.Children.Add(descriptionBoxPT);
                }

                //selecting Chines  
                if (comboBoxLanguage.SelectedIndex == 4)
                {
                    grid.Children.Remove(selectedTextBox);
                    selectedTextBox = descriptionBoxCN;
                    Grid.SetRow(descriptionBoxCN, 2);
                    grid.Children.Add(descriptionBoxCN);
                }

                //selecting Japanese 
                if (comboBoxLanguage.SelectedIndex == 5)
                {
                    grid.Children.Remove(selectedTextBox);
                    selectedTextBox = descriptionBoxJP;
                    Grid.SetRow(descriptionBoxJP, 2);
                    grid.Children.Add(descriptionBoxJP);
                }

            };

            StackPanel okCancelStackPanel;
            Button okButton;
            Button CancelButton;
            // The grid is the window content; the button row returned here goes into row 3 further
            // down.
            var window = CreateDialogDescription(title, grid, out okCancelStackPanel, out okButton, out CancelButton);
            // OK writes all six language files, each from its own box, whether or not that box was
            // ever shown or edited.
            okButton.Click += (sender, args) =>
            {
                // The group name and picture path go into XML attribute values, so they are
                // escaped; each description body is escaped separately as element text.
                var safeGroupName = SecurityElement.Escape(groupname);
                var safePicPath = SecurityElement.Escape(picpath);

                // Each language file has the same layout: a Grid holding a ScrollViewer and
                // StackPanel with the image loader, the group name as a heading, and the
                // description in a TextBlock with xml:space preserve so its line breaks are kept.
                // The body sits between two line feeds, which the reader above trims off again.
                // For example, "A\nB" is written as "\nA\nB\n" and read back as "A\nB".
                File.WriteAllText(descPath + "_EN.xml", "<Grid xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\n" +
                                                          "xmlns:x = \"http://schemas.microsoft.com/winfx/2006/xaml\"\n" +
                                                          "xmlns:core = \"clr-namespace:SafePLC.Core;assembly=SafePLC\" >\n\n" +
                                                          "<ScrollViewer>\n" +
                                                         "<StackPanel Margin = \"10\">\n" +
                                                        "<core:ImageLoader core:ImageLoader.ImageFullName=\"" + safePicPath + "\" Height=\"80\" HorizontalAlignment=\"Left\"/>\n" +
                                                             "<TextBlock Text = \"" + safeGroupName + "\" HorizontalAlignment = \"Left\" TextWrapping = \"Wrap\" FontSize = \"20\" FontWeight = \"Light\" Margin = \"0,10,0,0\" />\n" +
                                                            "<TextBlock xml:space = \"preserve\" HorizontalAlignment = \"Left\" TextWrapping = \"Wrap\" >\n" +
                                                              SecurityElement.Escape(descriptionBoxEN.Text) + "\n</TextBlock>\n</StackPanel>\n</ScrollViewer>\n</Grid>");

                // German file: same template, only the suffix and the source box differ.
                File.WriteAllText(descPath + "_DE.xml", "<Grid xmlns =\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\n" +
                                                        "xmlns:x = \"http://schemas.microsoft.com/winfx/2006/xaml\"\n" +
                                                        "xmlns:core = \"clr-namespace:SafePLC.Core;assembly=SafePLC\" >\n\n" +
                                                        "<ScrollViewer>\n" +
                                                        "<StackPanel Margin = \"10\">\n" +
                                                        "<core:ImageLoader core:ImageLoader.ImageFullName=\"" + safePicPath + "\" Height=\"80\" HorizontalAlignment=\"Left\"/>\n" +
                                                        "<TextBlock Text = \"" + safeGroupName + "\" HorizontalAlignment = \"Left\" TextWrapping = \"Wrap\" FontSize = \"20\" FontWeight = \"Light\" Margin = \"0,10,0,0\" />\n" +
                                                        "<TextBlock xml:space = \"preserve\" HorizontalAlignment = \"Left\" TextWrapping = \"Wrap\" >\n" +
                                                        SecurityElement.Escape(descriptionBoxDE.Text) + "\n</TextBlock>\n</StackPanel>\n</ScrollViewer>\n</Grid>");

                // Spanish file, same template.
                File.WriteAllText(descPath + "_ES.xml", "<Grid xmlns =\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\n" +
                                                       "xmlns:x = \"http://schemas.microsoft.com/winfx/2006/xaml\"\n" +
                                                       "xmlns:core = \"clr-namespace:SafePLC.Core;assembly=SafePLC\" >\n\n" +
                                                       "<ScrollViewer>\n" +
                                                       "<StackPanel Margin = \"10\">\n" +
                                                       "<core:ImageLoader core:ImageLoader.ImageFullName=\"" + safePicPath + "\" Height=\"80\" HorizontalAlignment=\"Left\"/>\n" +
                                                       "<TextBlock Text = \"" + safeGroupName + "\" HorizontalAlignment = \"Left\" TextWrapping = \"Wrap\" FontSize = \"20\" FontWeight = \"Light\" Margin = \"0,10,0,0\" />\n" +
                                                       "<TextBlock xml:space = \"preserve\" HorizontalAlignment = \"Left\" TextWrapping = \"Wrap\" >\n" +
                                                       SecurityElement.Escape(descriptionBoxES.Text) + "\n</TextBlock>\n</StackPanel>\n</ScrollViewer>\n</Grid>");

                // Portuguese file, same template.
                File.WriteAllText(descPath + "_PT.xml", "<Grid xmlns =\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\n" +
                                                       "xmlns:x = \"http://schemas.microsoft.com/winfx/2006/xaml\"\n" +
                                                       "xmlns:core = \"clr-namespace:SafePLC.Core;assembly=SafePLC\" >\n\n" +
                                                       "<ScrollViewer>\n" +
                                                       "<StackPanel Margin = \"10\">\n" +
                                                       "<core:ImageLoader core:ImageLoader.ImageFullName=\"" + safePicPath + "\" Height=\"80\" HorizontalAlignment=\"Left\"/>\n" +
                                                       "<TextBlock Text = \"" + safeGroupName + "\" HorizontalAlignment = \"Left\" TextWrapping = \"Wrap\" FontSize = \"20\" FontWeight = \"Light\" Margin = \"0,10,0,0\" />\n" +
                                                       "<TextBlock xml:space = \"preserve\" HorizontalAlignment = \"Left\" TextWrapping = \"Wrap\" >\n" +
                                                       SecurityElement.Escape(descriptionBoxPT.Text) + "\n</TextBlock>\n</StackPanel>\n</ScrollViewer>\n</Grid>");

                // Chinese file, same template.
                File.WriteAllText(descPath + "_CN.xml", "<Grid xmlns =\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\n" +
                                                       "xmlns:x = \"http://schemas.microsoft.com/winfx/2006/xaml\"\n" +
                                                       "xmlns:core = \"clr-namespace:SafePLC.Core;assembly=SafePLC\" >\n\n" +
                                                       "<ScrollViewer>\n" +
                                                       "<StackPanel Margin = \"10\">\n" +
                                                       "<core:ImageLoader core:ImageLoader.ImageFullName=\"" + safePicPath + "\" Height=\"80\" HorizontalAlignment=\"Left\"/>\n" +
                                                       "<TextBlock Text = \"" + safeGroupName + "\" HorizontalAlignment = \"Left\" TextWrapping = \"Wrap\" FontSize = \"20\" FontWeight = \"Light\" Margin = \"0,10,0,0\" />\n" +
                                                       "<TextBlock xml:space = \"preserve\" HorizontalAlignment = \"Left\" TextWrapping = \"Wrap\" >\n" +
                                                       SecurityElement.Escape(descriptionBoxCN.Text) + "\n</TextBlock>\n</StackPanel>\n</ScrollViewer>\n</Grid>");

                // Japanese file, same template; File.WriteAllText overwrites any existing file.
                File.WriteAllText(descPath + "_JP.xml", "<Grid xmlns =\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\n" +
                                                       "xmlns:x = \"http://schemas.microsoft.com/winfx/2006/xaml\"\n" +
                                                       "xmlns:core = \"clr-namespace:SafePLC.Core;assembly=SafePLC\" >\n\n" +
                                                       "<ScrollViewer>\n" +
                                                       "<StackPanel Margin = \"10\">\n" +
                                                       "<core:ImageLoader core:ImageLoader.ImageFullName=\"" + safePicPath + "\" Height=\"80\" HorizontalAlignment=\"Left\"/>\n" +
                                                       "<TextBlock Text = \"" + safeGroupName + "\" HorizontalAlignment = \"Left\" TextWrapping = \"Wrap\" FontSize = \"20\" FontWeight = \"Light\" Margin = \"0,10,0,0\" />\n" +
                                                       "<TextBlock xml:space = \"preserve\" HorizontalAlignment = \"Left\" TextWrapping = \"Wrap\" >\n" +
                                                       SecurityElement.Escape(descriptionBoxJP.Text) + "\n</TextBlock>\n</StackPanel>\n</ScrollViewer>\n</Grid>");

                // ret is set only after all six writes have returned.
                ret = 1;
                window.Close();
            };
            // Cancel closes without writing anything, and every file on disk stays as it was.
            CancelButton.Click += (sender, args) =>
            {
                ret = 2;
                window.Close();
            };

            // Row 3 is the Auto-height row under the star row that holds the description box.
            Grid.SetRow(okCancelStackPanel, 3);

            grid.Children.Add(okCancelStackPanel);



            Cursor oldCursor;
            BeforeShowing(out oldCursor);
            // The outcome comes back through ret, which the button handlers capture, not through
            // DialogResult.
            window.ShowDialog();
            AfterShowing(oldCursor);

            return ret;
        }

        /// <summary>
        /// Asks how to round a timer value: floor returns 1, ceiling 2, ignore 3, and closing the
        /// window any other way returns 0. val1 is the actual cycle time shown in the label, and
        /// val2 and val3 are the floor and ceiling candidates shown on the buttons, each followed
        /// by unit. selectAll gets the state of the take-selection checkbox after the window
        /// closes, whichever way it was closed.
        /// </summary>
        public virtual int ShowSetTimerBox(string idsTitle, string name, string val1, string val2, string val3, string unit, ref bool selectAll, int cnt, int toevcnt)
        {
            // Follows the checkbox through its Checked and Unchecked events and is copied to
            // selectAll at the end.
            bool _sA = false;

            // 0 stays the result unless one of the three buttons sets it.
            int ret = 0;

            var title = LocalizationMgr.GetString(idsTitle);
            // The localized format is filled with name, then a space, the value and the unit are
            // appended; for example val1 "12" with unit "ms" gives the formatted text followed by
            // " 12ms".
            var labelinfo = LocalizationMgr.GetStringFormat("IDS_Timer_Actual_CycleTime", name) + " " + val1 + unit;

            var textBlock1 = new TextBlock { Text = labelinfo, Margin = new Thickness(10, 10, 10, 5) };

            CheckBox selectAllcheckbox = null;

            var subPanel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new Thickness(10, 5, 10, 5)
            };
            selectAllcheckbox = new CheckBox { IsChecked = false };
            var checkboxLabel = new TextBlock { Text = LocalizationMgr.GetString("IDS_Take_Selection"), Margin = new Thickness(3, 0, 0, 0) };
            subPanel.Children.Add(selectAllcheckbox);
            subPanel.Children.Add(checkboxLabel);

            selectAllcheckbox.Checked += (sender, args) =>
            {
                _sA = true;
            };
            selectAllcheckbox.Unchecked += (sender, args) =>
            {
                _sA = false;
            };

            // Rows: the label, the button row in the star row, and the checkbox row.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(textBlock1, 0);

            grid.Children.Add(textBlock1);



            StackPanel okCancelStackPanel;
            Button FloorButton, CeilingButton, IgnoreButton;
            // The floor and ceiling buttons get val2 and val3; val1 appears only in the label.
            var window = CreateDialogTimerRound(title, grid, out okCancelStackPanel, out FloorButton, out CeilingButton, out IgnoreButton, val2, val3, unit);
            FloorButton.Click += (sender, args) =>
            {
                ret = 1;
                window.Close();
            };
            CeilingButton.Click += (sender, args) =>
            {
                ret = 2;
                window.Close();
            };

            IgnoreButton.Click += (sender, args) =>
            {
                ret = 3;
                window.Close();
            };


            // The buttons sit in row 1, between the label and the checkbox row.
            Grid.SetRow(okCancelStackPanel, 1);

            grid.Children.Add(okCancelStackPanel);

            Grid.SetRow(subPanel, 2);
            grid.Children.Add(subPanel);

            Cursor oldCursor;
            BeforeShowing(out oldCursor);
            // Blocks until one of the buttons closes the window or the user closes it.
            window.ShowDialog();
            AfterShowing(oldCursor);

            // Copied only after the window has closed, so the ref argument is not changed while
            // the dialog is open.
            selectAll = _sA;
            return ret;
        }
    }
}
