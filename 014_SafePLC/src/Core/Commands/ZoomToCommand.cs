/*
 * Enabled only while a sheet is active; executing it does nothing beyond reporting success.
 */
namespace SafePLC.Core.Commands
{
    class ZoomToCommand: BaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return MainVM.IsAnyActiveSheet();
        }
        protected override bool OnExecute(object parameter)
        {
            return true;
        }
    }
}
