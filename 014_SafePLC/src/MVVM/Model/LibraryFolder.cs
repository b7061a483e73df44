using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Defines a directory node
    /// </summary>
    internal class LibraryFolder : LibraryObject
    {

        #region -- properties --
        /// <summary>
        /// Gets folder resource dictionaries
        /// </summary>
        public List<string> ResourceDictionaries { get; private set; }

        /// <summary>
        /// Gets or sets filter groups (specific filter groups for specific properties, which are not from common group)
        /// </summary>
        public List<FilterGroup> FilterGroups { get; private set; }
        #endregion -- properties --

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the LibraryFolder class.
        /// </summary>
        public LibraryFolder()
        {
            ResourceDictionaries = new List<string>();
            FilterGroups = new List<FilterGroup>();
        }

        #endregion CONSTRUCTORS

        #region -- methods --

        /// <summary>
        /// Instances cannot be created from a folder definition.
        /// </summary>
        /// <param name="visualData">Visual data</param>
        /// <param name="elementData">Element data</param>
        /// <param name="logicalParent">Logical parent</param>
        /// <param name="activeMaster">Active deivice</param>
        /// <returns>Object model</returns>
        protected override ObjectM CreateInstance(VisualData visualData, 
            ElementData elementData, 
            ObjectM logicalParent,
            LogicalDeviceVM activeMaster)
        {
            // Folders only group and define shared properties, so both creation paths throw.
            throw new NotSupportedException("Not allowed create instance from folder definition");
        }

        /// <summary>
        /// Creates the instances from library element
        /// </summary>
        /// <param name="insertPoint">Canvas insert point</param>
        /// <param name="requestTo">Request to</param>
        /// <param name="preview">Preview</param>
        /// <param name="logicalParent">Logical parent</param>
        /// <param name="visualParent">Visual parent</param>
        /// <param name="childCat">Child category</param>
        /// <param name="activeMaster">Active device</param>
        /// <returns></returns>
        public override IEnumerable<ObjectM> CreateInstances(
            LibraryProvider library,
            System.Windows.Point insertPoint,
            SchemeTypeM requestTo,
            bool preview,
            ObjectM logicalParent,
            ObjectM visualParent,
            ChildCategory childCat,
            LogicalDeviceVM activeMaster)
        {
            throw new NotSupportedException("Not allowed create instance from folder definition");
        }

        /// <summary>
        /// Definition of element properties, stored on this level, could be then used by 
        /// lower nodes.
        /// Only the root nodes is allowed to store property definitions.
        /// Theoretically, it can be stored on lowest nodes, but got confused by multiple elements,
        /// so it is restricted only on root nodes.
        /// 
        /// </summary>
        public Dictionary<string, BaseProperty> PropertyDefinitions
        {
            get
            {
                return _propertyDefinitions;
            }
        }

        /// <summary>
        /// Adding definition, named properties, to local dictionary.
        /// </summary>
        /// <param name="prop"></param>
        public bool AddPropertyDefinition(BaseProperty prop)
        {
            if (prop == null || string.IsNullOrEmpty(prop.Id))
            {
                return false;
            }

            if (_propertyDefinitions.ContainsKey(prop.Id))
            {
                // The first definition wins; later duplicates are logged and rejected with false.
                SafePlcApi.Current.Log.AddWarning("Duplicate property definition found. Property name: " + prop.Id, true, true, false);
                return false;
            }

            _propertyDefinitions[prop.Id] = prop;
            return true;
        }

        /// <summary>
        /// Adding definition, named properties, to local dictionary.
        /// </summary>
        /// <param name="prop"></param>
        public void AddLibraryPropertyDefinition(LibraryBaseProperty prop)
        {
            if (prop == null || string.IsNullOrEmpty(prop.Id))
            {
                return;
            }

            // As with property definitions, the first one is kept, but this method reports nothing
            // to the caller.
            if (_libraryPropertyDefinitions.ContainsKey(prop.Id))
            {
                SafePlcApi.Current.Log.AddWarning("Duplicate library property definition found. Property name: " + prop.Id, true, true, false);
                return;
            }

            _libraryPropertyDefinitions[prop.Id] = prop;
        }

        /// <summary>
        /// Returns first definition, named properties, from dictionaries chain.
        /// Chain is recursively processed, until first occurence is found.
        /// Null returned, when definition is not found.
        /// </summary>
        /// <param name="id">Property name</param>
        /// <param name="libProp">Library property</param>
        /// <returns>
        /// Definition of element properties
        /// </returns>
        public override BaseProperty GetPropertyDefinition(LibraryBaseProperty libProp, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            if (_propertyDefinitions != null && _propertyDefinitions.ContainsKey(id))
            {
                // The stored definition is cloned each time, so every instance receives its own
                // property object.
                BaseProperty newProp = (BaseProperty)new CloneMgr().Clone(_propertyDefinitions[id]);
                if (libProp != null)
                {
                    newProp.LibraryProperty = libProp;
                }
                return newProp;
            }

            if (Parent == null)
                return null;

            // A folder delegates to its parent, so a definition on a higher folder serves every
            // node below it that does not define the id itself.
            return Parent.GetPropertyDefinition(libProp, id);
        }

        /// <summary>
        /// Gets the library property definition.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public override LibraryBaseProperty GetLibraryPropertyDefinition(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            if (_libraryPropertyDefinitions != null && _libraryPropertyDefinitions.ContainsKey(id))
            {
                return _libraryPropertyDefinitions[id];
            }

            if (Parent == null)
                return null;

            return Parent.GetLibraryPropertyDefinition(id);
        }

        /// <summary>
        /// Returns the image source.
        /// </summary>
        /// <returns>System.Windows.Media.ImageSource.</returns>
        public override System.Windows.Media.ImageSource GetIcon()
        {
            // The keys must match the icon names used in library data exactly; a null or unknown
            // name falls back to the generic folder icon.
            switch (this.LibraryIcon)
            {
                case "Icon_MasterDevice_32":
                    return Branding.Icon_LibraryFolderMasterDevice_32;
                case "Icon_SlaveDevice_32":
                    return Branding.Icon_LibraryFolderSlaveDevice_32;
                case "Icon_Complex_Peripherals_32":
                    return Branding.Icon_Complex_Peripherals_32;
                case "Icon_Input_Peripherals_32":
                    return Branding.Icon_Input_Peripherals_32;
                case "Icon_Output_Peripherals_32":
                    return Branding.Icon_Output_Peripherals_32;
                case "Icon_Encoder_Peripherals_32":
                    return Branding.Icon_Encoder_Peripherals_32;
                case "Icon_SDBusGroup_Folder_32":
                    return Branding.Icon_SDBusGroup_Folder_32;
                case "Icon_Communication_32":
                    return Branding.Icon_Communication_32;
                case "Icon_Group_32":
                    return Branding.Icon_Group_32;
                case "Icon_Logic_32":
                    return Branding.Icon_Logic_32;
                case "Icon_Safe_Functions_32":
                    return Branding.Icon_Safe_Functions_32;
                case "Icon_Axis_32":
                    return Branding.Icon_Axis_32;
                case "Icon_Terminals_32":
                    return Branding.Icon_Terminals_32;
            }

            return Branding.Icon_LibraryFolder_32;
        }

        /// <summary>
        /// Gets the description content for current folder, null because does not exist on folder level
        /// </summary>
        /// <returns></returns>
        public override System.Windows.FrameworkElement GetDescriptionContent()
        {
            return null;
        }

        /// <summary>
        /// Create new returnable library folder
        /// </summary>
        /// <param name="id">Library folder id</param>
        /// <param name="ids">Library folder IDS</param>
        /// <param name="icon">Libaray folder icon path</param>
        /// <param name="helpKeyword">Library folder help keyword </param>
        /// <returns></returns>
        public static LibraryFolder CreateLibraryFolder(string id, string ids, string icon, string helpKeyword)
        {
            // The ids argument becomes the display name.
            return new LibraryFolder() { Id = id, DisplayName = ids, LibraryIcon = icon, HelpKeyword = helpKeyword };
        }
        #endregion -- methods --

        #region -- fields --

        private Dictionary<string, BaseProperty> _propertyDefinitions = new Dictionary<string, BaseProperty>();

         private Dictionary<string, LibraryBaseProperty> _libraryPropertyDefinitions = new Dictionary<string, LibraryBaseProperty>();
        #endregion -- fields --
    }
}
