/*
 * Takes a boxed Key as its parameter, forwards it to MainVM.InvokeKeyPressedEvent and always
 * reports success. Any other parameter type throws on the cast.
 */
using System.Windows.Input;
using SafePLC.MVVM.View.Library.Tabs;
using SafePLC.Core.GlobalObjects;
namespace SafePLC.Core.Commands
{
    internal sealed class KeyPressedCommand : BaseCommand
    {

        protected override bool OnExecute(object parameter)
        {
            
            Key key = (Key) parameter;
            MainVM.InvokeKeyPressedEvent(key);
            return true;
        }

    }
}
