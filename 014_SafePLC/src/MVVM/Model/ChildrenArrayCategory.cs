using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// The category which represents one child library object, which can have multiple instances when added
    /// to the document (allows adding multiple children into one logic or visual parent object).
    /// </summary>
    [DataContract(IsReference = false)]
    class ChildrenArrayCategory : ChildCategory
    {
        /// <summary>
        /// Determines the number of childs to be added. This can be hardcoded number or a property of the parent.
        /// </summary>
        [DataMember]
        private String _childrenNumber;

        /// <summary>
        /// Orientation of the children array.
        /// </summary>
        [DataMember]
        private Orientation _location;

        /// <summary>
        /// Offset between two grid children
        /// </summary>
        [DataMember]
        private double _offset;
        
        /// <summary>
        /// Determines the number of childs to be added. This can be hardcoded number or a property of the parent.
        /// </summary>
        public string ChildrenNumber
        {
            get { return _childrenNumber; }
            set 
            {
                if (_childrenNumber == value) { return; }
                Undo.OnChangingField(this, "_childrenNumber", _childrenNumber, value);
                _childrenNumber = value;
            }
        }

        /// <summary>
        /// Orientation applied to every created child, stored as its orientation property in
        /// InitializeChildIstance.
        /// </summary>
        public Orientation Location
        {
            get { return _location; }
            set
            {
                if (_location == value)
                {
                    return;
                }
                Undo.OnChangingField(this, "_location", _location, value);
                _location = value;
            }
        }

        /// <summary>
        /// Spacing handed to each created child as its offset property; equal values are ignored so
        /// no empty undo step is recorded.
        /// </summary>
        public double Offset
        {
            get { return _offset; }
            set
            {
                if (_offset == value)
                {
                    return;
                }
                Undo.OnChangingField(this, "_offset", _offset, value);
                _offset = value;
            }
        }

        /// <summary>
        /// Returns null unless the library object yields exactly one instance, so a multi-object
        /// library entry can never be used as an array child.
        /// </summary>
        private ObjectM CreateOneChildInstance(Point mousePoint, SchemeTypeM requestTo)
        {
            var objects = ElementObjectM.CreateInstances(this.LibraryObjectId, mousePoint, requestTo, false, null, null, this, null);
            if (objects == null || objects.Count() != 1)
            {
                return null;
            }
            return objects.FirstOrDefault();
        }
        /// <summary>
        /// Creates ChildrenNumber instances and attaches each to the matching parent. Logical
        /// children go to the logical parent and all others to the visual parent, and a child whose
        /// parent is null is still returned unattached. An empty list comes back when library is
        /// null, both parents are null or the count cannot be resolved.
        /// </summary>
        public override List<ObjectM> AddChildToObjectM(LibraryProvider library, ObjectM logicalParentM, ObjectM visualParentM, List<ObjectM> list = null)
        {
            if (list == null)
            {
                list = new List<ObjectM>();
            }

            if(library == null)
            {
                return list;
            }

            if(visualParentM == null && logicalParentM == null)
            {
                return list;
            }

            // fetch logical and visual parents
            
            Point visualParent = new Point();
			// Children are created at the visual parent's absolute position; for a parent that is
			// not visual they start at the origin.
			if (visualParentM is VisualElementM)
			{
			visualParent.X = (visualParentM as VisualElementM).VisualData.AbsPosInParent.X;
			visualParent.Y = (visualParentM as VisualElementM).VisualData.AbsPosInParent.Y;
			}

            // get the number of child objects to instantiate
            int childNumber = 0;
            bool parsedFromProperty = false;
            BaseProperty property = null;
            // The visual parent wins for count resolution when both parents are given, so a
            // property named by ChildrenNumber must exist on it.
            if(visualParentM != null)
            {
                if(! GetChildNumber(visualParentM, ref childNumber, ref parsedFromProperty, ref property))
                {
                    return list;
                }
            }
            else
            {
                if(! GetChildNumber(logicalParentM, ref childNumber, ref parsedFromProperty, ref property))
                {
                    return list;
                }
            }

            // instantiate the child objects
            for(int i = 0; i < childNumber; ++i)
            {
                // A failed instance is skipped and does not shift numbering, so order numbers can
                // have gaps.
                ObjectM child = CreateOneChildInstance(visualParent, SchemeTypeM.NotDefined);
                if(child == null)
                {
                    continue;
                }

                if(child is LogicalElementM)
                {
                    if(logicalParentM != null)
                    {
                        logicalParentM.AttachChild(child);
                    }
                }
                else
                {
                    if(visualParentM != null)
                    {
                        visualParentM.AttachChild(child);
                    }
                }
                // add new dynamic property containing the children order number
                ChildCategory.AddNewProperty(child, "IDP_ChildrenArrayProp_OrderNumber", PropertyType.PropertyInt, i + 1);

                InitializeChildIstance(child);

                list.Add(child);
            }

            return list;
        }

        /// <summary>
        /// Resolves ChildrenNumber as an integer or hex literal first, then as a plain unsigned
        /// decimal, then as the name of an int, uint or float property on the parent. Example:
        /// "3.7" yields 3 because the cast truncates. Property is written only on the property
        /// path, and false is returned when nothing matches.
        /// </summary>
        public bool GetChildNumber(ObjectM parentM ,ref int childNumber, ref bool parsedFromProperty, ref BaseProperty property)
        {
            childNumber = 0;
            parsedFromProperty = false;

            double doubleVal = 0;
            bool success = false;
            if(MathUtils.TryParseIntegerOrHexNumber(ChildrenNumber, out childNumber))
            {
                success = true;
            }
            else if(Double.TryParse(ChildrenNumber, NumberStyles.None, CultureInfo.InvariantCulture, out doubleVal))
            {
                // NumberStyles.None rejects signs, so a negative literal cannot reach this branch;
                // truncation drops the fraction.
                childNumber = (int)doubleVal;
                success = true;
            }
            else
            {
                BaseProperty parsedProperty = null;
                if(parentM is ElementObjectM)
                {
                    parsedProperty = ((ElementObjectM)parentM).Property(ChildrenNumber);
                }

                if(parsedProperty is PropertyInt)
                {
                    childNumber = (int)((PropertyInt)parsedProperty).Value;
                    success = true;
                }
                else if(parsedProperty is PropertyUInt)
                {
                    // A uint above int.MaxValue wraps negative in the cast, and the creation loop
                    // then makes no children.
                    childNumber = (int)((PropertyUInt)parsedProperty).Value;
                    success = true;
                }
                else if(parsedProperty is PropertyFloat)
                {
                    childNumber = (int)((PropertyFloat)parsedProperty).Value;
                    success = true;
                }

                if(success)
                {
                    property = parsedProperty;
                    parsedFromProperty = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Creates one unattached child at the origin, or null when the library object does not
        /// yield exactly one instance.
        /// </summary>
        public ObjectM NewInstanceFromChildrenArray()
        {
            return CreateOneChildInstance(new Point(), SchemeTypeM.NotDefined);
        }

        public override void InitializeChildIstance(ObjectM objectM)
        {
            // initialize childerns with Id of a category which created them
            // the category Id will be then used by the "embedded compiler" to determine whether
            // "override properties" from the category should be applied on a specific child

            if (!(objectM is ElementObjectM))
            {
                return;
            }
            var elementM = (ElementObjectM)objectM;

            // store id of this category to the created child
            elementM.InstanceId = this.Id;
            
            // get the order number
            int orderNumber = -1;
            // Order numbers start at 1; -1 marks a child not created by the array loop, and every
            // override then applies to it.
            if(elementM.HasDynamicProperty("IDP_ChildrenArrayProp_OrderNumber"))
            {
                orderNumber = (int)elementM["IDP_ChildrenArrayProp_OrderNumber"];
            }

            // override the children properties according to the category setting
            foreach(var ovrd in OverrideProps)
            {
                // the override will be applied either if the order number (starting at 1) mathes the index or
                // if index is undefined or order number is undefined
                if( (ovrd.Index < 0) || (orderNumber < 0) || (ovrd.Index == orderNumber))
                {
                    ChildrenArrayCategory.OverrideProperty(objectM, ovrd.PropertyId, ovrd.NewValue);
                }
            }

            // if children defines the orientation of itself, override it
            if(elementM.HasDynamicProperty("IDP_ChildrenArrayProp_Orientation"))
            {
                if(ChildrenArrayCategory.OverrideProperty(objectM, "IDP_ChildrenArrayProp_Orientation", this.Location.ToString()) == false)
                {
                    // pro debugovani posledni override property zapsal nejaky error
                }
            }
            else
            {
                // the orientation ins't defined in library, create it
                ChildrenArrayCategory.AddNewProperty(objectM, "IDP_ChildrenArrayProp_Orientation", PropertyType.PropertyEnum, this.Location.ToString());
            }

            // if children defines the offset of itself, override it
            if(elementM.HasDynamicProperty("IDP_ChildrenArrayProp_Offset"))
            {
                ChildrenArrayCategory.OverrideProperty(objectM, "IDP_ChildrenArrayProp_Offset", this.Offset);
            }
            else
            {
                // the offset ins't defined in library, create it
                ChildrenArrayCategory.AddNewProperty(objectM, "IDP_ChildrenArrayProp_Offset", PropertyType.PropertyFloat, this.Offset);
            }        
        }        
        /// <summary>
        /// Each array category reports its own Id; callers collect these across categories.
        /// </summary>
        public override void ChildrenArrayCategoriesIds(ref List<string> categoriesIds)
        {
            categoriesIds.Add(this.Id);
        }

        /// <summary>
        /// Matches only when ChildrenNumber is exactly the property name, so literal counts never
        /// match.
        /// </summary>
        public override void ChildrenArrayForAssocProperty(string associatedProp, ref List<BaseCategory> categories)
        {
            if(this.ChildrenNumber == associatedProp)
            {
                categories.Add(this);
            }
        }

        public override void ChildrenArrayForAssociatedLibraryObjectId(string associatedLibraryObjectId, ref List<BaseCategory> categories)
        {
            if(this.LibraryObjectId == associatedLibraryObjectId)
            {
                categories.Add(this);
            }
        }
    }
}
