/*
 * Calculation dialog contract: a numeric result plus a store command.
 */
using System.Windows.Input;
using SafePLCDialogs.Dialogs;

namespace SafePLCDialogs.Interfaces
{
    internal interface ICalculationDialogVM
    {
        ICommand StoreCommand { get; }
        double Result { get; }
    }
}
