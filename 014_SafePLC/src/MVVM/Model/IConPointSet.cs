/*
 * Exposes connection points as a List, which callers can change directly.
 */
using System.Collections.Generic;

namespace SafePLC.MVVM.Model
{
    interface IConPointSet
    {
        List<IConPoint> ConPoints { get; }
    }
}
