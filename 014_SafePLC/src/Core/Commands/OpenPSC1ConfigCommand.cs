/*
 * Hands a fixed web address to Process.Start when run; any failure to launch is caught and
 * ignored, and the command always reports success.
 */
using SafePLC;
using SafePLC.Core.UndoFw;
using System;
using System.Diagnostics;

namespace SafePLC.Core.Commands
{
    internal sealed class OpenPSC1ConfigCommand : UndoBaseCommand
    {
        public OpenPSC1ConfigCommand()
            : base("Open PSC1 Config")
        {
        }

        protected override bool OnExecute(object parameter)
        {
            try
            {
                Process.Start("https://psc1.example/");
            }
            catch (Exception)
            {
            }
            return true;
        }
    }
}
