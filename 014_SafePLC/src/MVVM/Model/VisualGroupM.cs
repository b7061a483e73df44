/*
 * A visual item type that adds no members of its own; its constructor only passes the version,
 * element data and visual data to VisualItemM.
 */
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model
{
  [DataContract(IsReference = false)]
  internal class VisualGroupM : VisualItemM
  {
    public VisualGroupM(int version, ElementData elementData, VisualData visualData) : base(version, elementData, visualData)
    {
    }
  }
}
