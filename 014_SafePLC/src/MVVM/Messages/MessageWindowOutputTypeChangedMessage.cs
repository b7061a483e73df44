/*
 * Carries a newly chosen message window output type from a sender to messenger subscribers,
 * exposing it as a typed property alongside the notification text.
 */
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core;

namespace SafePLC.MVVM.Messages
{
    /// <summary>
    /// Message about switching preferred <see cref="MessageWindowOutputType"/> for tracing information.
    /// </summary>
    class MessageWindowOutputTypeChangedMessage : NotificationMessage<MessageWindowOutputType>
    {
        public MessageWindowOutputType OutputType { get; }

        /// <summary>
        /// The sender is passed on to the base message, so receivers can tell where the switch came
        /// from.
        /// </summary>
        public MessageWindowOutputTypeChangedMessage(object sender, MessageWindowOutputType content, string notification) : base(sender, content, notification)
        {
            OutputType = content;
        }
    }
}
