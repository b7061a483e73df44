/*
 * Adds no members of its own. It passes version, element data and visual data on to VisualElementM
 * and is the base type of VisualConnectorM.
 */
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;


namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
	internal class VisualChildItemM : VisualElementM
	{
		public VisualChildItemM(int version, ElementData elementData, VisualData visualData)
			: base(version, elementData, visualData)
		{

		}
	}

}
