using System;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.Messages
{
    /// <summary>
    /// Class SchemeChangedMessage.
    /// </summary>
    class SchemeChangedMessage : GenericMessage<ISchemeVM>
    {
        /// <summary>
        /// Gets the selected sheet.
        /// </summary>
        /// <value>The selected sheet.</value>
        public ISchemeVM SelectedSheet { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemeChangedMessage"/> class.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="notification">String that can be used as an identifier.</param>
        public SchemeChangedMessage(ISchemeVM content, string notification) : base(content)
        {
            // GenericMessage has no notification text, so the identifier is stored here to let
            // receivers filter on it.
            SelectedSheet = content;
            Identifier = notification;
        }

        public string Identifier { get; set; }
    }
}
