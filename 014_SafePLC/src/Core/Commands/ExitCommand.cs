/*
 * Closes the main window, then forces the process to exit five seconds later even if shutdown
 * stalls.
 */
using System;
using System.Windows;

namespace SafePLC.Core.Commands
{
    internal sealed class ExitCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            Application.Current.MainWindow.Close();

            //Explicitly shutdown application after 5 seconds
            new System.Threading.Thread(() =>
            {
                // Marked as background so this thread does not keep the process alive if shutdown
                // finishes first.
                System.Threading.Thread.CurrentThread.IsBackground = true;
                System.Threading.Thread.Sleep(5000);
                Environment.Exit(0);
            }).Start();
            return true;
        }
    }
}
