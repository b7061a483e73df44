/*
 * Library entry that acts as a folder for combo items rather than as a placeable object. Both
 * instance-creation overrides throw NotSupportedException, the icon is the folder icon from
 * Branding, and there is no description content. The CreateComboFolder factory fills Id,
 * DisplayName, the default item id and the item name property.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    class LibraryComboFolder : LibraryObject
    {
        #region Members to serialize
        #endregion

        /// <summary>
        /// Private setters keep these values fixed from outside the class. Within the class only
        /// CreateComboFolder assigns them.
        /// </summary>
        public string DefaultItemId { get; private set; }
        public string ItemNameProperty { get; private set; }

        public LibraryComboFolder() : base()
        {
        }

        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, ViewModel.Document.LogicalDeviceVM activeMaster)
        {
            // Any attempt to instantiate the folder fails immediately with an exception instead of
            // producing an object.
            throw new NotSupportedException("Not allowed create instance from folder definition");
        }

        public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, ViewModel.Document.LogicalDeviceVM activeMaster)
        {
            throw new NotSupportedException("Not allowed create instance from folder definition");
        }

        public override ImageSource GetIcon()
        {
            return Core.Branding.Icon_LibraryFolder_32;
        }

        public override System.Windows.FrameworkElement GetDescriptionContent()
        {
            // Callers receive null and must handle a folder that has no description content.
            return null;
        }

        /// <summary>
        /// All four values are stored as given, without checks for null or empty strings.
        /// </summary>
        public static LibraryComboFolder CreateComboFolder(string id, string displayNameIds, string defaultComboItemId, string itemNameProperty)
        {
            LibraryComboFolder folder = new LibraryComboFolder();
            folder.Id = id;
            folder.DisplayName = displayNameIds;
            folder.DefaultItemId = defaultComboItemId;
            folder.ItemNameProperty = itemNameProperty;

            return folder;
        }
    }


}
