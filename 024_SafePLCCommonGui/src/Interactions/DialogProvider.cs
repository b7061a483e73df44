/*
 * Creates a centred DialogWindow, hidden from the taskbar, with title and size taken from a
 * descriptor; without an owner in the descriptor, the application's last active window becomes the
 * owner.
 */
using System.Linq;
using System.Windows;

namespace SafePLC.Common.Gui.Interactions
{
    public class DialogProvider : IDialogProvider
    {
        public Window GetDialogWindow(DialogWindowDescriptor descriptor)
        {
            var dialog = new DialogWindow
            {
                Title = descriptor.Title,
                Height = descriptor.DefaultHeight,
                Width = descriptor.DefaultWidth,
                Owner = descriptor.Owner ??
                        Application.Current.Windows.OfType<Window>()
                                   .LastOrDefault(x => x.IsActive),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false,
            };

            return dialog;
        }
    }
}
