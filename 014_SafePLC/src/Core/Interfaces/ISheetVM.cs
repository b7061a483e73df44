/*
 * A sheet's zoom, canvas and close command, plus a way to bring the sheet into view.
 */
using System.Windows.Input;

namespace SafePLC.Core.Interfaces
{
    public interface ISheetVM
    {
        double Zoom { get; set; }
        ICanvas MyCanvas { get; }
        ICommand CloseCommand { get; }
        void BringToView();
    }
}
