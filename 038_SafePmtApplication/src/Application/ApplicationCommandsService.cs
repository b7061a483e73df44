/*
 * Adds a Settings button to the ribbon and opens the settings dialog when it is pressed. The
 * constructor stores the ribbon, icon and dialog services and builds the command. Initialize must
 * then be called to register the button, with small and large icons, at the place named by two
 * resource keys.
 */
using Prism.Services.Dialogs;
using SafePmt.Application.Core.ShellInterfaces;

namespace SafePmt.Application.Application
{
    public class ApplicationCommandsService
    {
        private readonly IRibbonService _ribbonService;
        private readonly IIconProvider _iconProvider;
        private readonly IDialogService _dialogService;

        public ApplicationCommandsService(
            IRibbonService ribbonService,
            IIconProvider iconProvider,
            IDialogService dialogService)
        {
            _ribbonService = ribbonService;
            _iconProvider = iconProvider;
            _dialogService = dialogService;

            // The command is built here, not at its field, because a field initializer cannot
            // reference an instance method; it has no can-execute check, so it stays enabled.
            _showSettingsCommand = new Prism.Commands.DelegateCommand(ExecuteShowSettingsCommand);
        }

        public void Initialize()
        {
            _ribbonService.RegisterCommand(new RibbonCommand
            {
                Title = "IDS_Settings",
                Glyph = _iconProvider.GetIcon("settings-16x16.png"),
                LargeGlyph = _iconProvider.GetIcon("settings-32x32.png"),
                Command = _showSettingsCommand,
                TargetPlace = new RibbonCommandTargetPlace(
                    "IDS_Ribbon_Page_Home", "IDS_Pmt_File")
            });
        }

        private readonly System.Windows.Input.ICommand _showSettingsCommand;

        private void ExecuteShowSettingsCommand()
        {
            // Opens the dialog registered under this name; its result is ignored.
            _dialogService.ShowDialog("SettingsView");
        }
    }
}
