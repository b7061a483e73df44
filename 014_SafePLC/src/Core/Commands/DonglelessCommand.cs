/*
 * Starts Dongleless.exe from the executing folder with the argument "2" when that file exists;
 * true is returned whether or not it was found.
 */
using System.IO;

namespace SafePLC.Core.Commands
{
    internal sealed class DonglelessCommand : BaseCommand
    {

        protected override bool OnExecute(object parameter)
        {
            if (File.Exists(AppInfo.Paths.ExecutingDir + @"\Dongleless.exe"))
            {
                System.Diagnostics.Process.Start(AppInfo.Paths.ExecutingDir + @"\Dongleless.exe", "2");
            }
            return true;
        }
    }
}
