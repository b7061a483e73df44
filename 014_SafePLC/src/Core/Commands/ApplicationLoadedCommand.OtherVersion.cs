using System;
using System.IO;
using System.Linq;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Runs at startup. It opens a test run or a file from the command line, and otherwise offers
    /// auto-recovery files.
    /// </summary>
    class ApplicationLoadedCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            var args = Environment.GetCommandLineArgs();
            bool doOpenDoc = false;

            // check if command line args
            if (args.Length > 1)
            {
                //test mode
                if (args.Any(arg => arg.ToLowerInvariant() == "/opentest"))
                {
                    Commands.OpenTestCommand.TryExecute(args);
                    doOpenDoc = true;
                }
                else
                {
                    //Commandline args are only the path
                    string path = args[1];
                    // check if its a file
                    if (System.IO.File.Exists(path) && Commands.OpenDocumentCommand.CanExecute(path))
                    {
                        Commands.OpenDocumentCommand.TryExecute(path);
                        doOpenDoc = true;
                    }
                }
            }

            // Recovery files are also offered when the given path did not exist or could not be
            // opened.
            if (!doOpenDoc)
            {
                System.IO.DirectoryInfo autoReadyDocDir = new System.IO.DirectoryInfo(AppInfo.Paths.AutoRecoveryTempDir);

                // if there is an auto recovery directory => look for auto-save-files
                if (autoReadyDocDir.Exists)
                {
                    // Lists only *.spl2 files at the top level of the directory, each with its
                    // name and last write time.
                    var fileNames = autoReadyDocDir.EnumerateFiles("*.spl2");
                    // if there are some auto-save-files show them in a list box
                    var autoReadyDocDirList = fileNames.Select(f => new Tuple<string, DateTime>(f.Name, f.LastWriteTime)).ToList();

                    if (autoReadyDocDirList.Any())
                    {
                        // ... and show the list
                        SafePlcApi.Current.SimpleDialogProvider.ShowAutoRecoveryListBox(autoReadyDocDirList);
                    }
                }
            }

            return true;

        }


        /// <summary>
        /// Left empty so that startup is not recorded in a script.
        /// </summary>
        protected override void WriteCommnadToScript(object parameter)
        {
            // Don't need to store this command in a script
        }
    }
}
