using System;
using GalaSoft.MvvmLight.Messaging;

namespace SafePLC.MVVM.Messages
{
    /// <summary>
    /// Message which notifies about a change in the UI for <see cref="ElementObjectVM"/>, e.g. its label position changed.
    /// </summary>
    class ElementObjectVmPropertyChangedMessage : NotificationMessage<Guid>
    {
        /// <summary>
        /// Id of the element view model whose UI state changed; it equals the message content.
        /// </summary>
        public Guid Id { get; }

        public ElementObjectVmPropertyChangedMessage(Guid content, string notification) : base(content, notification)
        {
            Id = content;
        }
    }
}
