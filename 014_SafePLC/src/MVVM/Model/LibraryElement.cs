using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;


namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Defines element node with possible child structures.
    /// </summary>
    internal class LibraryElement : LibraryObject
    {
        #region PROPERTIES

        /// <summary>
        /// Gets or sets element definition data.
        /// It covers all data which are stored in some configuration.
        /// </summary>
        public ElementData ElementData { get; set; }

        /// <summary>
        /// Gets or sets library element defininition
        /// </summary>
        public LibraryElementData LibraryElementData { get; set; }

        /// <summary>
        /// Gets or sets children used for visualisation and defined by Category class.
        /// </summary>
        public ObservableCollection<BaseCategory> CanvasChildren { get; set; }

        /// <summary>
        /// Gets or sets type of valid drop schemes.
        /// </summary>
        public SchemeTypeM[] DropSchemes { get; set; }

        /// <summary>
        /// Gets or sets whether DropAllowd on canvas
        /// </summary>
        public bool DropAllowed { get; set; }

        /// <summary>
        /// String without processing property values.
        /// </summary>
        public string DesignXaml { get; set; }

       

        /// <summary>
        /// Gets the tooltip xaml
        /// </summary>
        public string TooltipXaml { get; set; }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the LibraryElement class.
        /// </summary>
        public LibraryElement()
        {
            ElementData = new ElementData();
            LibraryElementData = new LibraryElementData();
            this.CanvasChildren = new ObservableCollection<BaseCategory>();
        }

        #endregion CONSTRUCTORS

        #region METHODS

        /// <summary>
        /// Creates the instances from the library object
        /// </summary>
        /// <param name="insertPoint"></param>
        /// <param name="requestTo"></param>
        /// <param name="preview"></param>
        /// <param name="logicalParent"></param>
        /// <param name="visualParent"></param>
        /// <param name="childCat"></param>
        /// <param name="activeMaster"></param>
        /// <returns></returns>
        public override IEnumerable<ObjectM> CreateInstances(
            LibraryProvider library,
            Point insertPoint,
            SchemeTypeM requestTo,
            bool preview,
            ObjectM logicalParent,
            ObjectM visualParent,
            ChildCategory childCat,
            LogicalDeviceVM activeMaster)
        {
            // if parent scheme type is not same as expected or is not listed among dropSchemes
            if (requestTo != SchemeTypeM.NotDefined && !IsDropSchemesNullOrEmpty() && !IsInDropSchemes(requestTo))
            {
                // A parent scheme of NotDefined, or a null or empty DropSchemes, skips this check,
                // so the element can be dropped anywhere in those cases.
                return null;
            }

            // let the childCat null visuals be initialized
            VisualData visualData; 
            // A child category without its own visual data falls back to a fresh VisualData placed
            // at the insert point.
            if (childCat == null || childCat.VisualData == null)
            {
                // will use node {visualData}
                visualData = new VisualData();
                // The cast keeps the same X and Y values, so a drop at (120, 40) gives AbsPos
                // (120, 40).
                visualData.AbsPos = (Vector)insertPoint;
            }
            else
            {
                // replace visualData node with special visualData from childCategory
                visualData = (VisualData)new CloneMgr().Clone(childCat.VisualData);
            }

            string fullParsingErrors = null;
            // Elements that are not fully parsed produce null instead of an empty list, so callers
            // must check for null as well as for an empty result.
            if (!SafePlcApi.Current.LibraryProvider.IsFullyParsed(this, ref fullParsingErrors, parse: true))
            {
                return null;
            }

            // Each instance gets its own copy of the element data; editing the instance must not
            // change the library template.
            ElementData elementData = (ElementData)new CloneMgr().Clone(this.ElementData);

            ObjectM objM = this.CreateInstance(visualData, elementData, logicalParent, activeMaster);
            // When created from a child category, the instance id is taken from the category id;
            // top-level drops keep the id set by CreateInstance.
            if (objM is ElementObjectM && childCat != null)
            {
                (objM as ElementObjectM).InstanceId = childCat.Id;
            }

            List<ObjectM> result = new List<ObjectM>();

            if (objM != null)
            {
                // Only one of these two parents gets set. Visual objects become the visual parent
                // of their children and logical objects the logical parent, so children are
                // attached along the matching chain.
                ObjectM logParent = null;
                ObjectM visParent = null;
                // core should be able to handle connections via arrays.
                // Now it doesn`t..
                // It handles only some advanced relationship schemes based on parent-attachChild mechanism.
                // And therefore it is hardcoded here - with inspection of elements type.
                if (objM is VisualElementM)
                {
                    if (visualParent != null)
                    {
                        visualParent.AttachChild(objM);
                    }
                    // A visual item is also registered with a logical element parent, in addition
                    // to being attached to its visual parent.
                    if (objM is VisualItemM && logicalParent != null && logicalParent is LogicalElementM) { (logicalParent as LogicalElementM).AddVisualChild(objM as VisualItemM); }
                    visParent = objM;
                }
                else if (objM is LogicalElementM)
                {
                    if (logicalParent != null)
                    {
                        logicalParent.AttachChild(objM);
                    }
                    logParent = objM;
                }

                // recursive processing
                foreach (BaseCategory cat in this.CanvasChildren)
                {
                    // Children are always created with a null child category, so they get a
                    // default VisualData at (0, 0) unless their own category supplies one.
                    cat.AddChildToObjectM(library, logParent, visParent, null);
                }

                // Only the top object goes into the result; the children are reachable through the
                // attach relations made above.
                result.Add(objM);
            }

            // A null object from CreateInstance yields an empty list here, which differs from the
            // null returned by the early exits.
            return result;
        }

        /// <summary>
        /// Checks if current element can accept given element type.
        /// If so, returns true, false otherwise.
        /// Function call used e.g. for checking drop validity on canvas.
        /// </summary>
        /// <param name="type">Element type we want to check validity.</param>
        /// <returns>True if it can, false otherwise</returns>
        public bool IsInDropSchemes(SchemeTypeM type)
        {
            if (this.DropSchemes == null)
            {
                // Unlike IsDropSchemesNullOrEmpty, a null array here means nothing is accepted.
                // CreateInstances checks the null-or-empty case first, so that path never reaches
                // this branch.
                return false; // used for deserialize, in which case we should not allow inserting anything
            }

            return this.DropSchemes.Contains(type);
        }

        /// <summary>
        /// Checks if current drop schemes are null or empty array
        /// </summary>
        /// <returns></returns>
        public bool IsDropSchemesNullOrEmpty()
        {
            return this.DropSchemes == null || this.DropSchemes.Length == 0;
        }

        /// <summary>
        /// Returns first drop scheme type, or NotDefined if drop schemes are empty
        /// </summary>
        /// <returns></returns>
        public SchemeTypeM GetFirstDropSchemeType()
        {
            if (this.DropSchemes == null || this.DropSchemes.Length == 0)
                return SchemeTypeM.NotDefined;

            // The array order matters: the first entry acts as the default scheme.
            return this.DropSchemes[0];
        }

        /// <summary>
        /// Returns elements in child elements arrays for given associated property
        /// </summary>
        /// <param name="associatedProp">Property id</param>
        /// <returns>Child categories</returns>
        public IEnumerable<BaseCategory> GetChildrenArrayForAssocProperty(string associatedProp)
        {
            List<BaseCategory> childCategories = new List<BaseCategory>();

            // fetch all child categories
            foreach (BaseCategory category in this.CanvasChildren)
            {
                // Each category appends its matches to the shared list, so results keep the order
                // of CanvasChildren.
                category.ChildrenArrayForAssocProperty(associatedProp, ref childCategories);
            }

            return childCategories;
        }

        /// <summary>
        /// Returns elements in child elements arrays for given list of associated library object ids
        /// </summary>
        /// <param name="associatedLibraryObjectIds">Associated library object ids</param>
        /// <returns>Child categories</returns>
        public IEnumerable<BaseCategory> GetChildrenArrayForAssociatedLibraryObjectId(List<string> associatedLibraryObjectIds)
        {
            List<BaseCategory> childCategories = new List<BaseCategory>();

            // fetch all child categories
            foreach (string libraryObjectId in associatedLibraryObjectIds)
            {
                // The outer loop runs over the ids, so results are grouped by id in the given
                // order, and a category matching two ids is added twice.
                foreach (BaseCategory category in this.CanvasChildren)
                {
                    category.ChildrenArrayForAssociatedLibraryObjectId(libraryObjectId, ref childCategories);
                }
            }

            return childCategories;
        }

        /// <summary>
        /// Returns all child elements arrays
        /// </summary>
        /// <returns>Child elements arrays</returns>
        public List<ChildrenArrayCategory> GetAllChildrenArrayCategories()
        {
            List<ChildrenArrayCategory> cat = new List<ChildrenArrayCategory>();

            // fetch all construction configuration categories
            foreach (BaseCategory category in this.CanvasChildren)
            {
                category.GetAllChildrenArrayCategories(ref cat);
            }

            return cat;
        }


        /// <summary>
        /// Returns all child elements 
        /// </summary>
        /// <returns>Child elements arrays</returns>
        public List<ChildCategory> GetAllChildCategories()
        {
            List<ChildCategory> cat = new List<ChildCategory>();

            // fetch all construction configuration categories
            foreach (BaseCategory category in this.CanvasChildren)
            {
               category.GetAllChildCategories(ref cat);
            }

            return cat;
        }

        /// <summary>
        /// Returns ids of elements in children element arrays
        /// </summary>
        /// <returns>Child elements arrays ids</returns>
        public List<string> GetChildrenArrayCategoriesIds()
        {
            List<string> cat = new List<string>();

            // fetch all child elements arrays
            foreach (BaseCategory category in this.CanvasChildren)
            {
                category.ChildrenArrayCategoriesIds(ref cat);
            }

            return cat;
        }

        /// <summary>
        /// Checks if library element has childrenArray for given property
        /// </summary>
        /// <param name="associatedProp">Property id</param>
        /// <returns>True if has array for given property, false otherwise</returns>
        public bool HasChildrenArrayForAssocProperty(string associatedProp)
        {
            // This builds the whole list just to test for any entry; an empty or unknown id gives
            // false.
            if (GetChildrenArrayForAssocProperty(associatedProp).Count() > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the property definition.
        /// </summary>
        /// <param name="libProp">The library property.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public override BaseProperty GetPropertyDefinition(LibraryBaseProperty libProp, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            if (this.ElementData != null)
            {
                // Definitions stored on the element take precedence over those inherited from
                // parent nodes.
                BaseProperty prop = this.ElementData.Property(id);
                if (prop != null)
                {
                    // A clone is returned, so callers may change the property without touching the
                    // library definition. A null libProp keeps the clone's existing
                    // LibraryProperty.
                    BaseProperty newProp = (BaseProperty)new CloneMgr().Clone(prop);
                    if (libProp != null)
                    {
                        newProp.LibraryProperty = libProp;
                    }
                    return newProp;
                }
            }

            if (Parent == null)
                return null;

            // Lookup walks up the library tree and ends with null at the root.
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

            // Local library properties take precedence; otherwise the search continues up the
            // tree, as in GetPropertyDefinition.
            if (this.LibraryElementData != null && this.LibraryElementData.LibraryProperties.ContainsKey(id))
            {
                return this.LibraryElementData.LibraryProperties[id];
            }

            if (Parent == null)
                return null;

            return Parent.GetLibraryPropertyDefinition(id);
        }

        /// <summary>
        /// Implemented in derived classes
        /// </summary>
        /// <returns>Ids of children properties</returns>
        public virtual IEnumerable<string> GetPropertiesNeededForConnectionsUpdate()
        {
            // The base element needs no properties for connection updates; derived types override
            // this.
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Gets the description content for current element, null if not defined
        /// </summary>
        /// <returns>Framework element</returns>
        public override FrameworkElement GetDescriptionContent()
        {
            ILibrarySystem libSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            if (libSystem == null)
            {
                return null;
            }

            // A missing library system or description file gives null, meaning this element has no
            // description.
            string xamlContent = libSystem.GetDescriptionFile(Path, "desc", "xaml");
            if (xamlContent == null)
            {
                return null;
            }

            string xamlError = "";
            // Parse errors are not reported; a failed parse shows up only through the returned
            // element.
            return libSystem.ParseXaml<FrameworkElement>(xamlContent, ref xamlError);
        }

        #endregion METHODS
    }
}
