/*
 * Holds an ordered sequence of element ids that only code in the same assembly can assign.
 */
using System.Collections.Generic;
using SafePmt.Application.Core.ShellInterfaces;

namespace SafePmt.Application.Views.Browser
{
    internal class BrowserService : IBrowserService
    {
        public IEnumerable<string> OrderedPmtElementsIds { get; internal set; }
    }
}
