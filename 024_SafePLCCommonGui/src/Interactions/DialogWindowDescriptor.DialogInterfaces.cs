/*
 * Contracts for dialog content that reports cancel or completion and can veto window closing, and
 * for a source of dialog windows.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace SafePLC.Common.Gui.Interactions
{
    public interface IDialogControl
    {
        event Action Canceled;

        event Action Completed;

        void DialogClosingHandler(object sender, CancelEventArgs e);
    }
    
    public interface IDialogProvider
    {
        Window GetDialogWindow(DialogWindowDescriptor descriptor);
    }
}
