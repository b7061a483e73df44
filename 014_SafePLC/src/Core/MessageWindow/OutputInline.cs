/*
 * A message-window text Run that also carries a MessageKind, held in a dependency property whose
 * default is Normal.
 */
using static AlneZo.SharedEnums;
using System.Windows;
using System.Windows.Documents;

namespace SafePLC.Core.MessageWindow
{
    class OutputInline : Run
    {
        public MessageKind Kind
        {
            get { return (MessageKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }

        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register("Kind", typeof(MessageKind), typeof(OutputInline), new PropertyMetadata(MessageKind.Normal));

        public OutputInline(string text, MessageKind kind)
        {
            this.Text = text;
            this.Kind = kind;
            // TryFindResource returns null when the key is missing, and the as-cast gives null for
            // a resource that is not a Style, so the Run keeps its default style.
            this.Style = Application.Current.TryFindResource("OutputInlineStyle") as Style;
        }
    }
}
