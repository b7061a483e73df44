/*
 * Contract for objects identified by a Guid Id and carrying a Name.
 */
using System;

namespace SafePLC.Core.Interfaces
{
    internal interface IIdentifiable
    {
        Guid Id { get; }
        string Name { get; }
    }
}
