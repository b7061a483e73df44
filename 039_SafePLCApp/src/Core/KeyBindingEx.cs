/*
 * Lets a key binding take a command object that carries its own key gesture: setting
 * CommandReference copies the command into Command and, when the command has one, its Gesture, so
 * the binding needs no key declared separately.
 */
using System.Windows;
using System.Windows.Input;
using SafePLC.Core.Commands;

namespace SafePLCApp.Core
{
    internal class KeyBindingEx : KeyBinding
    {
        public static readonly DependencyProperty CommandReferenceProperty =
                   DependencyProperty.Register("CommandReference", typeof(IBaseCommand), typeof(KeyBindingEx),
                   new PropertyMetadata(new PropertyChangedCallback(OnCommandReferenceChanged)));

        private static void OnCommandReferenceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var keyBinding = (KeyBinding)d;
            // Setting the property to null clears Command but keeps whatever Gesture was set
            // before.
            var command = (IBaseCommand)e.NewValue;
            keyBinding.Command = command;
            if (command != null && command.Gesture != null)
            {
                keyBinding.Gesture = command.Gesture;
            }
        }

        public IBaseCommand CommandReference
        {
            get { return (IBaseCommand)GetValue(CommandReferenceProperty); }
            set { SetValue(CommandReferenceProperty, value); }
        }
    }
}
