/*
 * Declares an empty, non-reference data-contract model type derived from ObjectM, with a
 * parameterless constructor.
 */
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using System.Windows;


namespace SafePLC.MVVM.Model
{
  [DataContract(IsReference = false)]
  class ExportTreeM : ObjectM
  {
    public ExportTreeM()
    {
    }
  }
}
