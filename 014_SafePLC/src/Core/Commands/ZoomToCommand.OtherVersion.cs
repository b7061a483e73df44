namespace SafePLC.Core.Commands
{
    class ZoomToCommand : BaseCommand
    {
        /// <summary>
        /// Determines whether the command can execute in its current state.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            // Enabled only while a sheet is active; execution itself only reports success.
            return MainVM.IsAnyActiveSheet();
        }

        protected override bool OnExecute(object parameter)
        {
            return true;
        }
    }
}
