/*
 * Creates VisualTextItemM models. It applies the same drop-scheme check and target stamping as
 * LibraryVisualItem, but without any cursor offset.
 */
using System.Collections.Generic;
using SafePLC.MVVM.Model.Document;

namespace SafePLC.MVVM.Model
{
	class LibraryVisualTextItem : LibraryElement
	{
		protected override ObjectM CreateInstance(VisualData visualData, 
			ElementData elementData, ObjectM logicalParent, ViewModel.Document.LogicalDeviceVM activeMaster)
		{
			return new VisualTextItemM(this.Version, elementData, visualData);
		}

		public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, System.Windows.Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, ViewModel.Document.LogicalDeviceVM activeMaster)
		{
			if (requestTo != SchemeTypeM.NotDefined && this.IsDropSchemesNullOrEmpty() == false &&
				this.IsInDropSchemes(requestTo) == false)
			{
				// A scheme outside a non-empty drop list gives null.
				return null;
			}

			var targetScheme = requestTo == SchemeTypeM.NotDefined ?
				this.GetFirstDropSchemeType() : requestTo;

			var pt = insertPoint;

			var lst = base.CreateInstances(library, pt, requestTo, preview, logicalParent, visualParent,
				childCat, activeMaster);

			if (lst == null)
				return null;

			// The loop casts each item, so any object in the list that is not a VisualTextItemM
			// throws InvalidCastException.
			foreach (VisualTextItemM visObj in lst)
			{
				visObj.DropTarget = targetScheme;
			}

			return lst;
		}
	}
}
