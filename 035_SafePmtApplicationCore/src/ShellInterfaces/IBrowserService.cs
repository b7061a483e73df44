/*
 * Exposes the ids of PMT elements in the browser's order.
 */
using System.Collections.Generic;

namespace SafePmt.Application.Core.ShellInterfaces
{
    public interface IBrowserService
    {
        IEnumerable<string> OrderedPmtElementsIds { get; }
    }
}
