/*
 * Main view model contract. It reaches the document, browser, search, library, messages and log,
 * holds the action mode, and adds auto-recovery flags to the user settings it inherits.
 */
using SafePLC.Core;

namespace SafePLC.Core.Interfaces
{
    /// <summary>
    /// Main view model interface.
    /// </summary>
    public interface IMainVM : IUserSettings
    {
        IDocumentVM Document { get; }
        IBrowserVM Browser { get; }
        IGlobalSearchVM GlobalSearch { get; }
        ILibraryVM Library { get; }
        IMessageWindowVM MessageWindow { get; }
        ActionModes ActionMode { get; set; }
        ILogVM Log { get; }
        bool IsDeviceInterfaceMode { get; }
        bool IsAutoRecoveryBlocked { get; set; }
        bool IsAutoRecoveryPending { get; }
    }
}
