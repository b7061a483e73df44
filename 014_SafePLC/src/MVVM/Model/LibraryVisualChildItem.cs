/*
 * Creates visual child item models from a library element. CreateInstances lets the base build the
 * list and then stamps each VisualChildItemM in it with the scheme it is dropped on.
 */
using System.Collections.Generic;
using System.Linq;

namespace SafePLC.MVVM.Model
{
	class LibraryVisualChildItem : LibraryElement
	{
		protected override ObjectM CreateInstance(VisualData visualData, 
			ElementData elementData, ObjectM logicalParent, ViewModel.Document.LogicalDeviceVM activeMaster)
		{
			return new VisualChildItemM(Version, elementData, visualData);
		}

		public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, System.Windows.Point insertPoint, 
			SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, ViewModel.Document.LogicalDeviceVM activeMaster)
		{
			// The base always gets NotDefined, whatever requestTo is, so no scheme filtering
			// happens there; the scheme is applied only in the loop below.
			var lst = base.CreateInstances(library, insertPoint, SchemeTypeM.NotDefined, preview, logicalParent, 
				visualParent, childCat, activeMaster);

			// When no scheme is requested, the element's first drop scheme is used.
			var targetScheme = requestTo == SchemeTypeM.NotDefined ? this.GetFirstDropSchemeType() : requestTo;

		    foreach (var childLibItem in lst.OfType<VisualChildItemM>())
			{
			    childLibItem.DropTarget = targetScheme;
			}

			return lst;				
		}
	}
}
