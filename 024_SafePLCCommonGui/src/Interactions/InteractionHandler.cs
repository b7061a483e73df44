/*
 * Shows the application's user-facing dialogs: hosted controls in windows from the injected
 * provider, message boxes, enquiries, and open or save file pickers. Request options given as
 * flags are mapped to a message box button set, and the clicked button is mapped back to
 * ResultOptions. Plain messages use the WPF MessageBox, while enquiries and warning confirmations
 * use DevExpress DXMessageBox owned by the main window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Core;
using Microsoft.Win32;

namespace SafePLC.Common.Gui.Interactions
{
    public class InteractionHandler : IInteractionHandler
    {
        private readonly IDialogProvider _dialogProvider;

        /// <summary>
        /// Lookup for ShowWarningConfirmationMessage, covering the Yes, No and Cancel results of a
        /// three-button box plus None.
        /// </summary>
        private static readonly Dictionary<MessageBoxResult, ResultOptions>
            _messageBoxResultAndResultOptionPairs =
                new Dictionary<MessageBoxResult, ResultOptions>
                {
                    {
                        MessageBoxResult.Yes, ResultOptions.Yes
                    },
                    {
                        MessageBoxResult.No, ResultOptions.No
                    },
                    {
                        MessageBoxResult.Cancel, ResultOptions.Cancel
                    },
                    {
                        MessageBoxResult.None, ResultOptions.None
                    },
                    {
                        MessageBoxResult.OK, ResultOptions.Ok
                    }
                };

        public InteractionHandler(IDialogProvider dialogProvider)
        {
            _dialogProvider = dialogProvider;
        }

        /// <summary>
        /// Canceled sets DialogResult false, which closes the window with the control's closing
        /// handler still attached, so that handler still runs. Completed detaches the closing
        /// handler before setting DialogResult true, so a completed dialog closes without it. All
        /// handlers are detached after ShowDialog returns; detaching a handler that is already
        /// removed does nothing. Returns true only when DialogResult ends up true.
        /// </summary>
        public bool ShowDialog(DialogWindowDescriptor dialogWindowDescriptor, IDialogControl control)
        {
            var dialog = _dialogProvider.GetDialogWindow(dialogWindowDescriptor);
            dialog.Closing += control.DialogClosingHandler;
            Action canceledHandler = () => { dialog.DialogResult = false; };
            Action completedHandler = () =>
            {
                dialog.Closing -= control.DialogClosingHandler;
                dialog.DialogResult = true;
            };
            control.Canceled += canceledHandler;
            control.Completed += completedHandler;
            dialog.Content = control;
            var dialogResult = dialog.ShowDialog() == true;
            control.Canceled -= canceledHandler;
            control.Completed -= completedHandler;
            dialog.Closing -= control.DialogClosingHandler;
            return dialogResult;
        }

        public void ShowMessage(string title, string message)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK);
        }

        public bool ShowEnquiry(string title, string question)
        {
            return DXMessageBox.Show(Application.Current.MainWindow, question, title, MessageBoxButton.YesNo,
                       MessageBoxImage.Question) ==
                   MessageBoxResult.Yes;
        }

        public string GetFilePath(GetFilePathReason reason)
        {
            return GetFilePath(reason, Enumerable.Empty<FileFilter>(), null);
        }

        /// <summary>
        /// The dialog type is chosen by reason, and any other value throws. Example: a filter
        /// titled "Project" with extension ".spl" becomes "Project (*.spl)|*.spl"; several filters
        /// are joined with |. Returns the chosen path, or null when the user cancels.
        /// </summary>
        public string GetFilePath(GetFilePathReason reason, IEnumerable<FileFilter> filters, string fileName)
        {
            var dialog = reason switch
            {
                GetFilePathReason.SaveFile => new SaveFileDialog() as FileDialog,
                GetFilePathReason.OpenFile => new OpenFileDialog(),
                _ => throw new ArgumentException("Unknown get file path reason")
            };

            dialog.Filter = GetOpenFileDialogFilterString(filters.ToList());
            dialog.FileName = fileName;
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public ResultOptions PerformRequest(IRequestData data)
        {
            MessageBoxButton buttons = GetMessageBoxButtons(data.Options);
            return GetResultOption(MessageBox.Show(data.Message, data.Title, buttons));
        }

        /// <summary>
        /// Checks run from the largest set down, so Yes|No|Cancel gives YesNoCancel before the
        /// Yes|No test is reached; a combination that matches none, such as Yes alone or
        /// Yes|Cancel, falls back to OK.
        /// </summary>
        private static MessageBoxButton GetMessageBoxButtons(RequestOptions options)
        {
            if (options.HasFlag(RequestOptions.Yes) && options.HasFlag(RequestOptions.No) &&
                options.HasFlag(RequestOptions.Cancel))
            {
                return MessageBoxButton.YesNoCancel;
            }

            if (options.HasFlag(RequestOptions.Yes) && options.HasFlag(RequestOptions.No))
            {
                return MessageBoxButton.YesNo;
            }

            if (options.HasFlag(RequestOptions.Ok) && options.HasFlag(RequestOptions.Cancel))
            {
                return MessageBoxButton.OKCancel;
            }

            return MessageBoxButton.OK;
        }

        /// <summary>
        /// MessageBoxResult.None and any unlisted value map to None.
        /// </summary>
        private static ResultOptions GetResultOption(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.No:
                    return ResultOptions.No;
                case MessageBoxResult.Yes:
                    return ResultOptions.Yes;
                case MessageBoxResult.Cancel:
                    return ResultOptions.Cancel;
                case MessageBoxResult.OK:
                    return ResultOptions.Ok;
                default:
                    return ResultOptions.None;
            }
        }

        /// <summary>
        /// A null or empty filter list gives a null Filter string.
        /// </summary>
        private static string GetOpenFileDialogFilterString(IList<FileFilter> filters)
        {
            return (filters != null) && filters.Any()
                ? string.Join("|", filters.Select(x => x.Title + " (*" + x.Extension + ")|*" + x.Extension))
                : null;
        }

        /// <summary>
        /// Three-button warning with Yes preselected, shown as a DevExpress adorner over the main
        /// window; the answer is translated through the lookup table.
        /// </summary>
        public ResultOptions ShowWarningConfirmationMessage(string title, string message)
        {
            var result = DXMessageBox.Show(Application.Current.MainWindow, message, title, MessageBoxButton.YesNoCancel,
                MessageBoxImage.None, MessageBoxResult.Yes, MessageBoxOptions.None, FloatingMode.Adorner);

            return _messageBoxResultAndResultOptionPairs[result];
        }
    }
}
