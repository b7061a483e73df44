/*
 * Defines VisualTerminalOutM as a separate VisualItemM type with no members of its own; its
 * constructor only forwards version, element data and visual data.
 */
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;


namespace SafePLC.MVVM.Model
{
	[DataContract(IsReference = false)]
	internal class VisualTerminalOutM : VisualItemM
	{
		public VisualTerminalOutM(int version, ElementData elementData, VisualData visualData)
			: base(version, elementData, visualData)
		{

		}
	}
}
