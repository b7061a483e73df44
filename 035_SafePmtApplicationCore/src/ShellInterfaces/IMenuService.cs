/*
 * Menu entries carry a parent, a title and a command; the service takes them one at a time.
 */
using System.Windows.Input;

namespace SafePmt.Application.Core.ShellInterfaces
{
    public interface IMenuItem
    {
        string Parent { get; set; }
        string Title { get; set; }
        ICommand Command { get; set; }
    }
    
    public interface IMenuService
    {
        void Add(IMenuItem item);
    }
}
