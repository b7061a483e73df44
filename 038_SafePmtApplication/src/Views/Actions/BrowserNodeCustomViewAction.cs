/*
 * A browser node action that also carries an associated object id, passed in at construction and
 * exposed unchanged.
 */
using System.Windows.Input;

namespace SafePmt.Application.Views.Actions;

public class BrowserNodeCustomViewAction : BrowserNodeAction
{
    public BrowserNodeCustomViewAction(string name, ICommand command, string associatedObjectId)
        : base(name, command)
    {
        AssociatedObjectId = associatedObjectId;
    }

    public string AssociatedObjectId { get; }
}
