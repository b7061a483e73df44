/*
 * A text run for the message window that stores its MessageKind as a dependency property, so the
 * application's OutputInlineStyle can style runs by kind through bindings or triggers.
 */
using System.Windows;
using System.Windows.Documents;
using AlneZo.Messages;
using AlneZo.SharedEnums;

namespace SafePLC.Core.MessageWindow
{
    class OutputInline : Run
    {
        public static readonly DependencyProperty KindProperty =
           DependencyProperty.Register(nameof(Kind), typeof(MessageKind), typeof(OutputInline), new PropertyMetadata(default(MessageKind)));

        public MessageKind Kind
        {
            get { return (MessageKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }

        public OutputInline(string text, MessageKind kind)
        {
            Text = text;
            Kind = kind;
            // If the resource is missing, TryFindResource returns null and the run keeps the
            // default style.
            Style = Application.Current.TryFindResource("OutputInlineStyle") as Style;
        }
    }



}
