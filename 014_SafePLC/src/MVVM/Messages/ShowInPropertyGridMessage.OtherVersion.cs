/*
 * Carries an element view model through the MvvmLight messenger, with an optional sender and
 * target. Receivers can use the Identifier string to tell messages apart.
 */
using GalaSoft.MvvmLight.Messaging;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Messages
{
    internal class ShowInPropertyGridMessage : GenericMessage<ElementObjectVM>
    {
        public ShowInPropertyGridMessage(ElementObjectVM content)
            : base(content)
        {
            // Only this constructor sets Identifier to empty; the other two leave it null.
            Identifier = string.Empty;
        }

        public ShowInPropertyGridMessage(object sender, ElementObjectVM content)
            : base(sender, content)
        {
        }

        public ShowInPropertyGridMessage(object sender, object target, ElementObjectVM content)
            : base(sender, target, content)
        {
        }

        public string Identifier { get; set; }
    }
}
