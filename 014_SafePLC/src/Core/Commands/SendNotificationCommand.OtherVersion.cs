/*
 * Broadcasts its string parameter as a NotificationMessage through the default MVVM Light
 * messenger, and writes nothing to the command script.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace SafePLC.Core.Commands
{
    class SendNotificationCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            // Null, empty and non-string parameters all throw ArgumentNullException.
            if (string.IsNullOrEmpty(parameter as string))
            {
                throw new ArgumentNullException("parameter");
            }
            Messenger.Default.Send(new NotificationMessage((string)parameter));

            return true;
        }

        protected override void WriteCommnadToScript(object parameter)
        {
        }
    }
}
