/*
 * Declares an empty data-contract model object type derived from ObjectM.
 */
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    internal class ExportTreeM:ObjectM
    {
    }
}
