/*
 * Shows a warning keyed IDS_Error_Wrong_ProxySettings with an OK button and always reports
 * success, whatever the user clicks.
 */
using SafePLC.MVVM.Model;
using System.Windows;
using SafePLCBase.Core;
using System.Xml.Serialization;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands
{
    internal sealed class SoftwareUpdateErrorCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Error_Wrong_ProxySettings", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return true;
        }
    }
}
