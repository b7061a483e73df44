/*
 * Abstract serializable base for canvas items that adds nothing beyond forwarding its constructor
 * arguments.
 */
namespace SafePLC.MVVM.Model.Document
{
    using System.Runtime.Serialization;

    [DataContract(IsReference = false)]
    internal abstract class VisualCanvasItemM : VisualElementM
    {
        protected VisualCanvasItemM(int version, ElementData elementData, VisualData visualData) : base(version, elementData, visualData)
        {
        }
    }
}
