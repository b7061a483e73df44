/*
 * Contract for the message boxes and warning and error notices the base library shows;
 * SafePlcBaseResources keeps the instance passed to its Initialize.
 */
using System.Windows;
using System.Windows.Controls;


namespace SafePLCBase.Interfaces
{
    /// <summary>
    /// interface providing simple dialogs to the view (MessageBoxes & co)
    /// </summary>
    public interface ISimpleDialogPublic
    {
        
        MessageBoxResult ShowMessageBox(string idsMessage);
        MessageBoxResult ShowMessageBox(string idsMessage, string idsTitle);
        MessageBoxResult ShowMessageBox(string idsMessage, string idsTitle, MessageBoxButton button);
        MessageBoxResult ShowMessageBox(string idsMessage, string idsTitle, MessageBoxButton button, MessageBoxImage icon);

        /// <summary>
        /// writeToLogAndOutput is true unless a caller passes false.
        /// </summary>
        void ShowWarning(string idsMessage, bool writeToLogAndOutput = true);
        void ShowError(string idsMessage, bool writeToLogAndOutput = true);
    }
}
