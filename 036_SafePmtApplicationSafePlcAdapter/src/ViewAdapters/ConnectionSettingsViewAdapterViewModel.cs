/*
 * A dialog view model that exposes the SafePLC main view model for binding. It has no title,
 * always allows closing, and ignores open and close notifications.
 */
using System;
using Prism.Services.Dialogs;
using SafePLC;
using SafePLC.Core.Interfaces;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters
{
    public class ConnectionSettingsViewAdapterViewModel : IDialogAware
    {
        public IMainVM Main => SafePlcApi.Current.Main;

        public string Title => null;

        public event Action<IDialogResult> RequestClose = c => { };

        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }
    }
}
