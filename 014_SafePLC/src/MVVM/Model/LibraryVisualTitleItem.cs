/*
 * Library element that creates VisualTitleItemM instances. When placing them, it returns null for
 * a requested scheme that is missing from a non-empty drop list. Otherwise it sets each created
 * item's drop target to the first allowed drop scheme.
 */
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;
using System.Windows;


namespace SafePLC.MVVM.Model
{
	class LibraryVisualTitleItem : LibraryElement
	{
        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, LogicalDeviceVM activeMaster)
		{
			return new VisualTitleItemM(Version, elementData, visualData);
		}

		#region LibraryObject - Overrides
        public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, LogicalDeviceVM activeMaster)
        {
			// Check drop position (may be unused - needs to have DropSchemes set)
            if (requestTo != SchemeTypeM.NotDefined &&
                !IsDropSchemesNullOrEmpty() && !IsInDropSchemes(requestTo))
                return null;
            Point pos = insertPoint;
            IEnumerable<ObjectM> models = base.CreateInstances(library, pos, requestTo, preview, logicalParent, visualParent, childCat, activeMaster);
			// A null result from the base is passed on, so callers get the same null as for a
			// rejected scheme.
			if (models == null) return null;
            // Every item gets the same target, the first entry of the drop list.
            foreach (ObjectM item in models)
                ((VisualTitleItemM)item).DropTarget = GetFirstDropSchemeType();
            return models;
        }
		#endregion
	}
}
