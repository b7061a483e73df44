/*
 * Describes a stored library group: export clones a group into the group store, skipping its title
 * item and connection items wired to the group's own sheet, while insertion builds a new group
 * model, places its visual elements at the insert point and relinks library references.
 */
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
	internal class LibraryStoredGroup : LibraryStoredObject
	{
		#region Properties
		public override bool IsUserObject
		{
			get { return HasLogicalType("StoredUserGroup"); }
		}

		public override Type DeserializedObjectType
		{
			get { return typeof(LogicalGroupM); }
		}

		public override LogicalElementM PreviewElementM
		{
			// Each read builds a new model instance; the result is null if that instance is not a
			// LogicalElementM.
			get { return CreateModelInstance() as LogicalElementM; }
		}

		public override ElementTypes ElementType
		{
			get { return ElementTypes.StoredGroup; }
		}
		#endregion

		public static bool ExportToLibrary(LogicalGroupM model, out string name, bool overrideExisting = false, string title = "IDS_Export_To_Library")
		{
			// The sheet comes from the first VisualGroupM; First throws if the group has none.
			SheetM visualGroupSheetM = model.VisualElementsM.OfType<VisualGroupM>().First().GetFirstAncestorAs<SheetM>();
			Predicate<ICloneableObj> cloneFilter = obj =>
				{
					// It is not neccessary to copy title (ie. name of group)
					if (obj is VisualTitleItemM)
						return false;

					// It is neccessary to exclude connections for signals (ie. own sheet connectors and external connections)
					IConItem conItemM = obj as IConItem;
					if (conItemM != null && !(conItemM is VisualConnectorM))
					{
						// An item without a connection gives a null sheet, so it is kept unless
						// the group's sheet is also null.
						SheetM conSheetM = conItemM.ConnectionM != null ? conItemM.ConnectionM.Owner.GetFirstAncestorAs<SheetM>() : null;
						if (conSheetM == visualGroupSheetM)
							return false;
					}

					return true;
				};
			return ExportToLibrary(model, cloneFilter, ElementTypes.StoredGroup, "IDE_StoredGroup_", "StoredGroup", PropertiesProvider.PathUserGroups, SafePlcApi.Current.LibraryProvider.GetPathToGroupStore(),
				"IDS_Group", "IDS_Group_Store", "HELP_LIB_GROUPS", out name, overrideExisting, title);
		}

		#region LibraryObject - Overrides
		public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint, SchemeTypeM requestTo, bool preview, 
			ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, LogicalDeviceVM activeMaster)
		{
			LogicalGroupM logicalGroupM = CreateModelInstance() as LogicalGroupM;
			// Callers get null here, not an empty list.
			if (logicalGroupM == null) return null;

			// Change position
			foreach (VisualElementM ve in logicalGroupM.VisualElementsM)
			{
				// Every visual element gets the same absolute position, e.g. insert point (100,
				// 40) sets each to X=100, Y=40.
				ve.VisualData.SetAbsPosX(insertPoint.X);
				ve.VisualData.SetAbsPosY(insertPoint.Y);
			}

			logicalGroupM.SetReferencesToLibraryObjects();

			return new List<ObjectM>() { logicalGroupM };
		}
		#endregion
	}
}
