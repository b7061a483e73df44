/*
 * Library element for visual items. CreateInstance picks the model class from the type of the
 * logical parent. CreateInstances rejects schemes the element does not accept, shifts the insert
 * point by OffsetToCursor, lets the base build the models, and then sets the drop target scheme on
 * the resulting visual items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SafePLC.MVVM.Model
{
	class LibraryVisualItem : LibraryElement
	{
		#region Properies

		/// <summary>
		/// Left at its default, this is the zero vector, so objects are placed exactly at the
		/// cursor.
		/// </summary>
		private Vector _offsetToCursor;

		/// <summary>
		/// Set vector which offset new created object to cursor.
		/// </summary>
		public Vector OffsetToCursor
		{
			get { return _offsetToCursor; }
			set { _offsetToCursor = value; }
		}

		#endregion

		protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, ViewModel.Document.LogicalDeviceVM activeMaster)
		{
			// Checked in order and the first match wins; any other parent, including null, gives a
			// plain VisualItemM.
			if (logicalParent is LogicalTerminalInM)
			{
				return new VisualTerminalInM(this.Version, elementData, visualData);
			}
			else if (logicalParent is LogicalTerminalOutM)
			{
				return new VisualTerminalOutM(this.Version, elementData, visualData);
			}
			else if (logicalParent is LogicalGroupM)
			{
				return new VisualGroupM(this.Version, elementData, visualData);
			}
			else
			{
				return new VisualItemM(this.Version, elementData, visualData);
			}
		}

		public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, System.Windows.Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, ViewModel.Document.LogicalDeviceVM activeMaster)
		{
			// A requested scheme outside the element's drop list yields null, not an empty list. A
			// null or empty drop list accepts any scheme.
			if (requestTo != SchemeTypeM.NotDefined && this.IsDropSchemesNullOrEmpty() == false &&
				this.IsInDropSchemes(requestTo) == false)
			{
				return null;
			}

			SchemeTypeM targetScheme = requestTo == SchemeTypeM.NotDefined ? 
				this.GetFirstDropSchemeType() : requestTo;

			// Example: insertPoint (100,50) with offset (-8,-8) gives (92,42).
			Point pt = insertPoint + this.OffsetToCursor;
			
			// Unlike LibraryVisualChildItem, the original requestTo is passed on to the base.
			var lst = base.CreateInstances(library, pt, requestTo, preview, logicalParent, visualParent,
				childCat, activeMaster);

			if (lst == null)
				return lst;

			foreach (ObjectM obj in lst)
			{
				// For a logical element, only its VisualItemM visuals get the target. A bare
				// VisualItemM gets it directly, and other objects are left unchanged.
				if (obj is LogicalElementM)
				{
					foreach (VisualItemM visObj in (obj as LogicalElementM).VisualElementsM.OfType<VisualItemM>())
					{
						visObj.DropTarget = targetScheme;
					}
				}
				else if (obj is VisualItemM)
				{
					(obj as VisualItemM).DropTarget = targetScheme;
				}
			}

			return lst;
		}
	}
}
