using GalaSoft.MvvmLight.Messaging;

namespace SafePLC.MVVM.Messages
{
    /// <summary>
    /// Defines a message type responsible for reporting changes of application mode, e.g. offline/online/interface mode.
    /// </summary>
    class InterfaceModeChangedMessage : NotificationMessage<bool>
    {
        /// <summary>
        /// True when interface mode is active; it is set from the content and can still be changed
        /// afterwards.
        /// </summary>
        public bool IsInterfaceMode { get; set; }

        public InterfaceModeChangedMessage(bool content, string notification) : base(content, notification)
        {
            IsInterfaceMode = content;
        }
    }
}
