/*
 * Represents a library entry for a stored complex profile, which deserializes to a
 * ComplexProfileM. Preview and insertion each build a fresh instance from the stored data and use
 * its ComplexDevice. ExportToLibrary writes a profile through the shared base export, and
 * CreateInstances positions the new device's network items before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document;


namespace SafePLC.MVVM.Model
{
	internal class LibraryStoredProfile : LibraryStoredObject
	{
		public override bool IsUserObject
		{
			get
			{
				// Entries that have the StoredUserProfile logical type count as user objects.
				return this.HasLogicalType("StoredUserProfile");
			}
		}

		public override Type DeserializedObjectType { get { return typeof(ComplexProfileM); } }

		public override LogicalElementM PreviewElementM
		{
			get
			{
				// Builds a new instance on every read and returns null when the stored data is not
				// a ComplexProfileM.
				ComplexProfileM complexProfile = this.CreateModelInstance() as ComplexProfileM;
				if (complexProfile != null)
				{
					return complexProfile.ComplexDevice;
				}
				else
				{
					return null;
				}
			}
		}

		public override ElementTypes ElementType { get { return ElementTypes.StoredProfile; } }


		public static bool ExportToLibrary(ComplexProfileM model, bool overrideExisting = false)
		{
			// Leaves visual title items out of the export and keeps every other cloneable object.
			Predicate<ICloneableObj> excludePackConn = (obj) => !(obj is VisualTitleItemM);

			return LibraryStoredObject.ExportToLibrary(model, excludePackConn, ElementTypes.StoredProfile
				, "IDE_StoredProfile_", "StoredProfile", PropertiesProvider.PathUserComplexProfiles
				, SafePlcApi.Current.LibraryProvider.GetPathToComplexProfilesStore(), "IDS_Complex_Profile", "IDS_Profiles_Store", null, overrideExisting);
		}

		public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, System.Windows.Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, LogicalDeviceVM activeMaster)
		{
			ComplexProfileM profile = this.CreateModelInstance() as ComplexProfileM;
			if (profile == null)
			{
				// Returns null rather than an empty list when deserialization fails.
				return null;
			}

			// Moves only the visual items whose drop target is the network scheme, and gives all
			// of them the same absolute position.
			IEnumerable<VisualItemM> visualItems = profile.ComplexDevice.VisualItemsM.Where(visChild => visChild.DropTarget == SchemeTypeM.Network);
			foreach (VisualItemM visualItem in visualItems)
			{
				visualItem.VisualData.SetAbsPosX(insertPoint.X);
				visualItem.VisualData.SetAbsPosY(insertPoint.Y);
			}

			// The device gets a link back to its profile before it resolves references to library
			// objects, and it is then returned as the only instance.
			profile.ComplexDevice.ComplexProfileCache = profile;
			profile.ComplexDevice.SetReferencesToLibraryObjects();

			return new List<ObjectM> { profile.ComplexDevice };
		}
	}
}
