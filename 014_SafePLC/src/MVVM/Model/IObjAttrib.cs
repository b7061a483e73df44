/*
 * Cloneable attribute with a settable parent container and a Disconnect method.
 */
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
    interface IObjAttrib : SafePLC.Core.ICloneableObj
    {
        IAttribContainer Parent { get; set; }
        void Disconnect();
    }
}
