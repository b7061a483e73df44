using GalaSoft.MvvmLight.Messaging;

using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Messages
{
    /// <summary>
    /// Message that is send to the property grid that a document element has requested to be shown there  
    /// </summary>
    internal class ShowInPropertyGridMessage : GenericMessage<ElementObjectVM>
    {
        public ShowInPropertyGridMessage(ElementObjectVM content) : base(content)
        {
            // Only this constructor sets Identifier to empty. The other two leave it null, so
            // receivers comparing it should allow for both.
            Identifier = string.Empty;
        }

        public ShowInPropertyGridMessage(object sender, ElementObjectVM content) : base(sender, content)
        {
        }

        public ShowInPropertyGridMessage(object sender, object target, ElementObjectVM content) : base(sender, target, content)
        {
        }

        /// <summary>
        /// Optional identifier to distinguish between different message identifications
        /// </summary>
        public string Identifier { get; set; }
    }
}
