/*
 * Cloneable holder that attributes are added to, removed from and enumerated; IObjAttrib.Parent is
 * typed to it.
 */
using System.Collections.Generic;

namespace SafePLC.MVVM.Model
{
    interface IAttribContainer : SafePLC.Core.ICloneableObj
    {
        void AddAttrib(IObjAttrib attrib);
        void RemoveAttrib(IObjAttrib attrib);
        IEnumerable<IObjAttrib> Attribs { get; }
    }
}
