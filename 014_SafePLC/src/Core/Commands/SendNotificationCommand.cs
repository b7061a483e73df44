/*
 * Sends the string parameter as a NotificationMessage on the default MVVM Light messenger; the
 * command is never written to the script.
 */
using GalaSoft.MvvmLight.Messaging;
using System;

namespace SafePLC.Core.Commands
{
    class SendNotificationCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            // An empty or non-string parameter throws ArgumentNullException, with the parameter's
            // own text used as the parameter name.
            if (string.IsNullOrEmpty(parameter as string))
                throw new ArgumentNullException(parameter.ToString());
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(parameter as string));
            return true;
        }

        protected override void WriteCommnadToScript(object parameter)
        {
            //do not need to write SendNotificationCommand to script file
        }
    }
}
