using System.Windows;

namespace SafePLCBase.Interfaces
{
    /// <summary>
    /// interface providing an owner window for dialogs (ShowDialog())
    /// </summary>
    public interface IWindowProvider
    {
        /// <summary>
        /// Gives the window used as owner when a dialog is shown with ShowDialog().
        /// </summary>
        Window GetWindow();
    }
}
