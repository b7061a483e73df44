/*
 * Tree view data presentation modes; each carries a Description attribute equal to its name.
 */
using System.ComponentModel;

namespace SafePLC.Core
{
    public enum TreeViewDataViewPresentation
    {
        [Description("Default")]
        Default,
        [Description("Hierarchy")]
        Hierarchy,
    }
    
}
