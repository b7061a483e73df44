/*
 * Base for file commands: the name comes from the parameter or a file dialog, and the resolved
 * FileName is passed to execution and post-processing.
 */
namespace SafePLC.Core.Commands
{
    internal abstract class IOCommand : BaseCommand
    {
        protected abstract string ShowFileDialog();

        protected string FileName { get; set; }

        public override bool TryExecute(object parameter)
        {
            bool succeeded = OnPreExecute(parameter);
            if (succeeded)
                succeeded = OnExecute(FileName) && !IsAborted;
            // Always runs, flagged as aborted when pre-execute, execute or IsAborted fails.
            OnPostExecute(FileName, !succeeded);
            return succeeded;
        }

        protected override bool OnPreExecute(object parameter)
        {
            string fileName = parameter as string;
            if (!string.IsNullOrEmpty(fileName))
                FileName = fileName;
            else
                FileName = ShowFileDialog();

            return base.OnPreExecute(parameter) && !string.IsNullOrEmpty(FileName);
        }
    }
}
