/*
 * Base for a browser node's context-menu entry: a display name plus the command it runs.
 */
using System.Windows.Input;

namespace SafePmt.Application.Views.Actions;

public abstract class BrowserNodeAction
{
    public BrowserNodeAction(string name, ICommand command)
    {
        this.Name = name;
        this.Command = command;
    }

    public string Name { get; }

    public ICommand Command { get; }
}
