/*
 * Models a visual canvas item and can list every VisualConnectorM found among its descendants.
 */
using System.Windows;
using System.Collections.Generic;

using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

using System.Linq;
using SafePLC.MVVM.Model.Document;

namespace SafePLC.MVVM.Model
{
	[DataContract(IsReference = false)]
	internal class VisualItemM : VisualCanvasItemM
	{
		public VisualItemM(int version, ElementData elementData, VisualData visualData)
			: base(version, elementData, visualData)
		{

		}

		public override ICloneableObj Clone(CloneMgr mgr)
		{
			return (VisualItemM)base.Clone(mgr);
		}

		public IEnumerable<VisualConnectorM> GetAllVisualConnectors()
		{
			var list = new List<ObjectM>();
			// The predicate keeps only VisualConnectorM objects, which lets the Cast below succeed
			// for each element.
			GetAllDescendants(list, child => child is VisualConnectorM);
			return list.Cast<VisualConnectorM>(); 
		}
	}
}
