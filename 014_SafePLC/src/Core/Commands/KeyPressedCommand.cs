/*
 * Unboxes the command parameter as a Key, raises MainVM's key-pressed event with it and returns
 * true.
 */
using System.Windows.Input;

namespace SafePLC.Core.Commands
{
    internal sealed class KeyPressedCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            Key key = (Key)parameter;
            MainVM.InvokeKeyPressedEvent(key);
            return true;
        }
    }
}
