/*
 * Acts as a container of a document's schemes that forwards close requests up to its parent and
 * finds a scheme by its type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
	// Визуальное дерево - содержит все схемы и ничего больше
	internal class VisualTreeVM : ObjectVM
	{
		public VisualTreeVM(Model.VisualTreeM visualTreeM, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
			: base(visualTreeM, modelToViewModelMap) {}

		public override ImageSource Icon { get { return null; } }
	
		public override string DefaultNameIDS { get { return "IDS_VisualTree"; } }

		public override bool CanBeDeletedByUser	{ get { return false; } }

		public override void OnChildRequestClose(ObjectVM child)
		{
			// Close requests are not handled here; they go to the parent unchanged.
			ParentVM.OnChildRequestClose(child);
		}

		public SchemeVM GetChildSchemeByType(Model.SchemeTypeM type)
		{
			// Returns the first scheme of that type, or null if there is none.
			return ChildrenVMReadOnly.OfType<SchemeVM>().FirstOrDefault(scheme => scheme.SchemeType == type);
		}
	}
}
