/*
 * Gives a view model a command that closes its window, along with a flag telling whether closing
 * is allowed.
 */
using System.Windows.Input;

namespace SafePmt.Application.Views.Common
{
    internal interface IClosableViewModel
    {
        ICommand CloseCommand { get; }
        /// <summary>
        /// Возможность закрытия окна.
        /// </summary>
        bool CanClose { get; }
    }
}
