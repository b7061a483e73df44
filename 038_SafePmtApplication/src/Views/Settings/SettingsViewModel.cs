using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using SafePlc.Common.Localization.Extensions;
using SafePlc.Common.Localization.Manager;

namespace SafePmt.Application.Views.Settings
{
    /// <summary>
    /// The program's settings: the language of its texts, switched on OK.
    /// </summary>
    public class SettingsViewModel : BindableBase, IDialogAware
    {
        private readonly ILocalizationManager _localizationManager;

        public SettingsViewModel(ILocalizationManager localizationManager)
        {
            _localizationManager = localizationManager;
            Cultures = localizationManager.GetAvailableCultures();
            // Starts at the current culture, so OK without a new choice switches nothing.
            SelectedCulture = localizationManager.GetCurrentCulture();
            OkCommand = new DelegateCommand(() =>
            {
                // A null selection or the culture already in use skips the switch; OK still closes
                // the dialog.
                if (SelectedCulture != null && !Equals(SelectedCulture, _localizationManager.GetCurrentCulture()))
                {
                    _localizationManager.SwitchLanguage(SelectedCulture);
                }
                RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
            });
            CancelCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel)));
        }

        public IEnumerable<CultureInfo> Cultures { get; }

        public CultureInfo SelectedCulture { get; set; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Looked up on every read, so it follows the language in force at that moment.
        /// </summary>
        public string Title => "IDS_Settings".L();

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Closing is never refused.
        /// </summary>
        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }
    }
}
