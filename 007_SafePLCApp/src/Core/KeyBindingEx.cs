/*
 * A key binding whose command and gesture both come from one bindable command object. Assigning
 * CommandReference copies the object into Command and, when it carries a gesture, into Gesture.
 */
using SafePLC.Core.Commands;
using System.Windows;
using System.Windows.Input;

namespace SafePLCApp.Core
{
    class KeyBindingEx : KeyBinding
    {
        public static readonly DependencyProperty CommandReferenceProperty = DependencyProperty.Register("CommandReference", typeof(IBaseCommand), typeof(KeyBindingEx), new PropertyMetadata(OnCommandReferenceChanged));

        public IBaseCommand CommandReference
        {
            get { return (IBaseCommand)GetValue(CommandReferenceProperty); }
            set { SetValue(CommandReferenceProperty, value); }
        }

        private static void OnCommandReferenceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback only touches the base KeyBinding members, so casting to the base type
            // is enough.
            var keyBinding = (KeyBinding)d;
            var command = (IBaseCommand)e.NewValue;

            keyBinding.Command = command;
            // A null command clears Command but leaves the previous Gesture in place. A command
            // without a gesture also keeps the old gesture.
            if (command != null && command.Gesture != null)
                keyBinding.Gesture = command.Gesture;
        }
    }
}
