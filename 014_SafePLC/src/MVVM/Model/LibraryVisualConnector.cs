/*
 * Builds visual connector models from a copy of the library element's data returned by CloneMgr.
 * The inherited single-instance factory is closed off, so connectors come only from two paths
 * here: a direct overload that sets direction, type, orientation and offset, and CreateInstances
 * for drops, which takes visual data from the child category.
 */
using System;
using System.Collections.Generic;
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
	class LibraryVisualConnector : LibraryVisualChildItem
	{
		/// <summary>
		/// Throws so that any inherited creation path calling this factory fails at once instead of
		/// producing a connector without its settings.
		/// </summary>
		protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, ViewModel.Document.LogicalDeviceVM activeMaster)
		{
			throw new NotSupportedException("Not allowed create instance with this method");
		}

		public ObjectM CreateInstance(bool isInput, string type, Orientation orientation, double offset)
		{
			CloneMgr clEd = new CloneMgr(null, true);
			ElementData elementData = (ElementData)clEd.Clone(this.ElementData);

			VisualConnectorM visualConnectorM = new VisualConnectorM(this.Version, elementData, new VisualData(null));

			// Each property is set only when the element data defines it; a missing property is
			// skipped without error. The direction is stored as the string "Input" or "Output".
			if (visualConnectorM.HasDynamicProperty("IDP_BaseConnector_Inp_Out"))
			{
				visualConnectorM.Property("IDP_BaseConnector_Inp_Out").Value = isInput ? "Input" : "Output";
			}

			if (visualConnectorM.HasDynamicProperty("IDP_BaseConnector_Type"))
			{
				visualConnectorM.Property("IDP_BaseConnector_Type").Value = type;
			}

			if (visualConnectorM.HasDynamicProperty("IDP_ChildrenArrayProp_Orientation"))
			{
				// The orientation is stored as its enum name; the offset is stored as a double.
				visualConnectorM.Property("IDP_ChildrenArrayProp_Orientation").Value = orientation.ToString();
			}

			if (visualConnectorM.HasDynamicProperty("IDP_ChildrenArrayProp_Offset"))
			{
				visualConnectorM.Property("IDP_ChildrenArrayProp_Offset").Value = offset;
			}

			return visualConnectorM;
		}

		public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, System.Windows.Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, ViewModel.Document.LogicalDeviceVM activeMaster)
		{
			CloneMgr clEd = new CloneMgr(null, true);
			ElementData elementData = (ElementData)clEd.Clone(this.ElementData);

			CloneMgr clVist = new CloneMgr(null, true);
			// Without a child category, an empty VisualData is used. Point, scheme and preview
			// arguments are not used, and the result is always a single connector.
			VisualData visualData = childCat != null ? (VisualData)clVist.Clone(childCat.VisualData) : new VisualData(null);

			VisualConnectorM visualConnectorM = new VisualConnectorM(this.Version, elementData, visualData);

			return new List<ObjectM>() { visualConnectorM };
		}
	}
}
