/*
 * Declares an abstract serializable base for canvas items that adds no members of its own and only
 * forwards the version, element data and visual data to its visual element base.
 */
using System.Windows;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model.Library;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.ViewModel.Document;
namespace SafePLC.MVVM.Model.Document
{
    [DataContract]
    abstract class VisualCanvasItemM : VisualElementM
    {
        #region constructors

        protected VisualCanvasItemM(int version, ElementData elementData, VisualData visualData)
            : base(version, elementData, visualData)
        {
        }

        #endregion
    }
}
