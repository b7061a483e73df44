/*
 * Abstracts the GUI's user interactions: modal dialogs, messages, confirmations, yes/no questions,
 * file-path selection and generic requests. A request's allowed answers are given as
 * RequestOptions and the chosen answer comes back as ResultOptions.
 */
using System.Collections.Generic;
using System.Windows;

namespace SafePLC.Common.Gui.Interactions
{
    public interface IInteractionHandler
    {
        bool ShowDialog(DialogWindowDescriptor dialogWindowDescriptor, IDialogControl content);

        void ShowMessage(string title, string message);

        ResultOptions ShowWarningConfirmationMessage(string title, string message);
        
        bool ShowEnquiry(string title, string question);

        string GetFilePath(GetFilePathReason reason);

        string GetFilePath(GetFilePathReason reason, IEnumerable<FileFilter> filters, string fileName);

        ResultOptions PerformRequest(IRequestData data);
    }
}
