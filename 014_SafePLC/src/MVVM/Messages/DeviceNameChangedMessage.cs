using System;
using GalaSoft.MvvmLight.Messaging;

namespace SafePLC.MVVM.Messages
{
    /// <summary>
    /// Defines a message type responsible for reporting changes of names for devices that were made in a device group tree (browser).
    /// Evaluators of this message may need to update other parts of the code base which uses an outdated name.
    /// </summary>
    class DeviceNameChangedMessage : NotificationMessage<(Guid, string)>
    {
        /// <summary>
        /// The device id and the new name come from the tuple content and are copied into separate
        /// properties so handlers do not need tuple fields.
        /// </summary>
        public Guid DeviceId { get; private set; }

        /// <summary>
        /// When an item gets renamed, the new name will be stored here.
        /// </summary>
        public string NewName { get; private set; }

        public DeviceNameChangedMessage((Guid, string) idAndName, string notification) : base(idAndName, notification)
        {
            DeviceId = idAndName.Item1;
            NewName = idAndName.Item2;
        }
    }
}
