/*
 * Read-only holder for one logical element: its id, display name and converted properties, created
 * only inside this assembly.
 */
using System.Collections.Generic;

namespace IxbeNor.SafePmt.Compiler.Core
{
    public class PmtFileElement
{
    public string Id { get; }

    public string Name { get; }

    public IEnumerable<PmtProperty> Properties { get; }

    internal PmtFileElement(string id, string name, IEnumerable<PmtProperty> properties)
    {
        Id = id;
        Name = name;
        Properties = properties;
    }
}
}
