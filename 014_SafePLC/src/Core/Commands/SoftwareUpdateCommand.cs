/*
 * Opens a fixed product web page with the system's default handler; any error while starting it is
 * swallowed, and the command still reports success.
 */
using System;
using System.Diagnostics;

namespace SafePLC.Core.Commands
{
    internal sealed class SoftwareUpdateCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            try
            {
                Process.Start("https://products.vendor.example/de_DE/product/59/psc1-a-91-safeplc2");
            }
            catch(Exception e)
            {
            }
            return true;
        }
    }
}
