/*
 * Registers command descriptors for the application menu, then creates the registered commands on
 * a given window.
 */
using System.Windows;
using SafePLC.Common.Gui.Commands;

namespace SafePLC.Common.Gui.Interactions.Ribbon
{
    public interface IRibbonManager
    {
        void RegisterGuiCommandInApplicationMenu(GuiCommandDescriptor descriptor);

        void CreateRegisteredCommands(Window window);
    }
}
