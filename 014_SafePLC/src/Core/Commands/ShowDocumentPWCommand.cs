/*
 * Sets MainVM.IsDocPropertiesVisible to true and ignores its parameter; running it again leaves
 * the flag true.
 */
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands
{
    internal sealed class ShowDocumentPWCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {

            MainVM.IsDocPropertiesVisible = true;
            return true;
        }

    }
}
