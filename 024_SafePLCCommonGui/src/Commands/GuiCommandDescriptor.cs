using System.Windows.Input;

namespace SafePLC.Common.Gui.Commands
{
    /// <summary>
    /// GUI command descriptor.
    /// It is the list of <see cref="GuiCommandDescriptor"/> (for example in <see cref="Behaviors.ElementCommandsBehavior"/>)
    /// that is used to create menu items.
    /// </summary>
    public struct GuiCommandDescriptor
    {
        /// <summary>
        /// Index is not read when ElementCommandsBehavior builds menu items. Entries appear in
        /// enumeration order.
        /// </summary>
        public int Index { get; set; }

        public string Title { get; set; }

        public ICommand Command { get; set; }

        public string IconKey { get; set; }

        public string LargeIconKey { get; set; }

        /// <summary>
        /// Key.None with ModifierKeys.None means the entry gets no shortcut and no gesture text.
        /// </summary>
        public Key Key { get; set; }

        public ModifierKeys Modifiers { get; set; }
    }
}
