/*
 * Represents a library entry for a stored complex profile, which deserializes to a
 * ComplexProfileM. Preview and insertion both create a fresh instance from the stored data and use
 * its ComplexDevice. ExportToLibrary passes the profile to the shared base export with this entry
 * type's resource keys and store paths. CreateInstances moves the new device's network-facing
 * visual items to the insertion point and links the device back to its profile.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System;
using System.Windows.Controls;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;
using System.Collections;


namespace SafePLC.MVVM.Model
{
    internal class LibraryStoredProfile : LibraryStoredObject
    {
        public override bool IsUserObject
        {
            // Entries that have the StoredUserProfile logical type count as user objects.
            get { return HasLogicalType("StoredUserProfile"); }
        }

        public override Type DeserializedObjectType
        {
            get { return typeof(ComplexProfileM); }
        }

        public override LogicalElementM PreviewElementM
        {
            get
            {
                // A new instance is created on every read, so each preview gets its own device.
                // The result is null when the stored data is not a ComplexProfileM.
                var newProfile = CreateModelInstance() as ComplexProfileM;
                return newProfile == null ? null : newProfile.ComplexDevice;
            }
        }

        public override ElementTypes ElementType
        {
            get { return ElementTypes.StoredProfile; }
        }

        public static bool ExportToLibrary(ComplexProfileM model, bool overrideExisting = false)
        {
            // Visual title items are left out of the exported copy, and every other cloneable
            // object is kept.
            Predicate<ICloneableObj> objSelector = obj => !(obj is VisualTitleItemM);
            string defaultFileName;
            return ExportToLibrary(model, objSelector, ElementTypes.StoredProfile, "IDE_StoredProfile_", "StoredProfile",
                PropertiesProvider.PathUserComplexProfiles, SafePlcApi.Current.LibraryProvider.GetPathToComplexProfilesStore(),
                "IDS_Complex_Profile", "IDS_Profiles_Store", null, out defaultFileName, overrideExisting, "IDS_Export_To_Library");
        }

        public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, LogicalDeviceVM activeMaster)
        {
            ComplexProfileM newProfile = CreateModelInstance() as ComplexProfileM;
            if (newProfile == null)
            {
                // Returns null rather than an empty list when deserialization fails.
                return null;
            }
            // Only items dropped on the network scheme are moved, and all of them get the same
            // absolute position as the insertion point.
            foreach (var visChild in newProfile.ComplexDevice.VisualItemsM.Where(visChild => visChild.DropTarget == SchemeTypeM.Network))
            {
                visChild.VisualData.SetAbsPosX(insertPoint.X);
                visChild.VisualData.SetAbsPosY(insertPoint.Y);
            }
            // The profile link is set before references to library objects are resolved, and the
            // device is returned as the only instance.
            newProfile.ComplexDevice.ComplexProfileCache = newProfile;
            newProfile.ComplexDevice.SetReferencesToLibraryObjects();
            return new List<ObjectM> {newProfile.ComplexDevice};
        }
    }
}
