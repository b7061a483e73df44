/*
 * Library entry representing a folder of combo items. It refuses instance creation from either
 * override with NotSupportedException, shows the folder icon from Branding and offers no
 * description content. CreateComboFolder is the way to populate its id, display name, default item
 * id and item name property.
 */
using System;
using SafePLC.MVVM.ViewModel.Document;
using System.Collections.Generic;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SafePLC.MVVM.Model
{
    class LibraryComboFolder : LibraryObject
    {
        /// <summary>
        /// Settable only inside the class. Of the code here, only CreateComboFolder assigns them.
        /// </summary>
        public string DefaultItemId { get; private set; }
        public string ItemNameProperty { get; private set; }

        public LibraryComboFolder()
        {
        }

        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, LogicalDeviceVM activeMaster)
        {
            // Folders can never be placed, so both creation paths throw.
            throw new NotSupportedException("Not allowed create instance from folder definition");
        }

        public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, LogicalDeviceVM activeMaster)
        {
            throw new NotSupportedException("Not allowed create instance from folder definition");
        }

        public override ImageSource GetIcon()
        {
            return Branding.Icon_LibraryFolder_32;
        }

        public override FrameworkElement GetDescriptionContent()
        {
            // A null description means callers must cope with a folder that shows nothing.
            return null;
        }

        public static LibraryComboFolder CreateComboFolder(string id, string displayNameIds, string defaultComboItemId, string itemNameProperty)
        {
            // The object initializer can set the private-setter properties because it runs inside
            // the class. Null arguments are stored unchanged.
            return new LibraryComboFolder()
            {
                Id = id,
                DisplayName = displayNameIds,
                DefaultItemId = defaultComboItemId,
                ItemNameProperty = itemNameProperty
            };
        }
    }
}
