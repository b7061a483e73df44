/*
 * Exposes the loaded PMT model and commands for opening, saving and save-as.
 */
using System.Windows.Input;
using SafePmt.Application.Core.Pmt.Model;

namespace SafePmt.Application.Core.Pmt
{
    public interface IPmtService
    {
        IPmtModel Pmt { get; }

        ICommand OpenPmtCommand { get; }
        ICommand SavePmtCommand { get; }
        ICommand SavePmtAsCommand { get; }
    }
}
