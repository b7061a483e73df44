using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// This category provides a way to show a repeatable number of the same objects
    /// (children) in a single block. So the logical internal structure can be described
    /// in detail, but the presentation can be simple and much lighter.
    /// </summary>
    [DataContract]
    internal class ChildrenArrayCategory : ChildCategory
    {
        /// <summary>
        /// Defines either a fixed number or a reference to a property that determines the 
        /// number of children. If the string can be parsed as an integer, this value is
        /// the number of children. If the value cannot be parsed as an integer, then it is
        /// the ID of a property that contains the value for the number of children.
        /// 
        /// Example : "130" or "IDP_XX_Value"
        /// </summary>
        [DataMember]
        private string _childrenNumber;

        /// <summary>
        /// Defines the children organization on parent object: in line or superposed.
        /// </summary>
        [DataMember]
        private SafePLC.Core.Orientation _location;

        /// <summary>
        /// Defines the offset between two adjacent children.
        /// </summary>
        [DataMember]
        private double _offset;

        public string ChildrenNumber
        {
            get { return _childrenNumber; }
            set
            {
                if (_childrenNumber == value)
                    return;

                Undo.OnChangingField(this, "_childrenNumber", _childrenNumber, value, true, true);
                _childrenNumber = value;
            }
        }

        public SafePLC.Core.Orientation Location
        {
            get { return _location; }
            set
            {
                if (_location == value)
                    return;

                Undo.OnChangingField(this, "_location", _location, value, true, true);
                _location = value;
            }
        }

        public double Offset
        {
            get { return _offset; }
            set
            {
                if (_offset == value)
                    return;

                Undo.OnChangingField(this, "_offset", _offset, value, true, true);
                _offset = value;
            }
        }

        /// <summary>
        /// Creates childNumber children. Logical elements attach to logicalParentM, all others to
        /// visualParentM. Early exits return list as given; otherwise a new list holding only the
        /// created children is returned.
        /// </summary>
        public override List<ObjectM> AddChildToObjectM(LibraryProvider library, ObjectM logicalParentM, ObjectM visualParentM, List<ObjectM> list = null)
        {
            if (list == null)
                list = new List<ObjectM>();
            if (library == null)
                return list;

            if (visualParentM == null && logicalParentM == null)
                return list;            // Can't do anything: no parent

            // Children are placed at the visual parent's absolute position, or at the origin when
            // the parent is not a VisualElementM.
            var mousePoint = new Point();

            if (visualParentM is VisualElementM)
            {
                mousePoint.X = (visualParentM as VisualElementM).VisualData.AbsPosInParent.X;
                mousePoint.Y = (visualParentM as VisualElementM).VisualData.AbsPosInParent.Y;
            }

            var childNumber = 0;
            var fromProperty = false;
            // The visual parent is preferred for reading the count; the logical parent is used
            // only when there is no visual one.
            if (visualParentM != null)
            {
                BaseProperty prop = null;
                if (!GetChildNumber(visualParentM, ref childNumber, ref fromProperty, ref prop))
                    return list;           // Can't determine number of children
            }
            else
            {
                BaseProperty prop = null;
                if (!GetChildNumber(logicalParentM, ref childNumber, ref fromProperty, ref prop))
                    return list;        // Can't determine number of children
            }

            var retList = new List<ObjectM>();
            // A count of zero or less creates nothing. The order property is 1-based and is added
            // before InitializeChildIstance, which reads it to match indexed overrides.
            for (var i = 0; i < childNumber; i++)
            {
                var newInstance = CreateOneChildInstance(mousePoint, SchemeTypeM.NotDefined);
                // A library ID that yields no instance or several is skipped, so fewer than
                // childNumber children can result.
                if (newInstance == null)
                    continue;

                if (newInstance is LogicalElementM)
                {
                    if (logicalParentM != null)
                        logicalParentM.AttachChild(newInstance);
                }
                else
                {
                    if (visualParentM != null)
                        visualParentM.AttachChild(newInstance);
                }

                // Add order property
                AddNewProperty(newInstance, "IDP_ChildrenArrayProp_OrderNumber", PropertyType.PropertyInt, i + 1);

                // Mark this child instance as child of children array category.
                InitializeChildIstance(newInstance);

                // Add the child to the resulting list
                retList.Add(newInstance);
            }

            return retList;
        }

        /// <summary>
        /// The count comes from ChildrenNumber, read in this order: as an integer or hex literal,
        /// then as a digits-only invariant number, then as the ID of an Int, Float or UInt property
        /// on the parent. Returns false if none applies. property and parsedFromProperty are set
        /// only in the property case.
        /// </summary>
        public bool GetChildNumber(ObjectM parentM,
            ref int childNumber, ref bool parsedFromProperty, ref BaseProperty property)
        {
            childNumber = 0;
            parsedFromProperty = false;

            var doubleChildNumber = 0.0;
            var propPresent = false; // Property exists

            if (MathUtils.TryParseIntegerOrHexNumber(ChildrenNumber, out childNumber))
            {
                propPresent = true; // integer, not property, is ok.
            }
            else if (double.TryParse(ChildrenNumber, NumberStyles.None, CultureInfo.InvariantCulture, out doubleChildNumber))
            {
                childNumber = (int)doubleChildNumber;
                propPresent = true;
            }
            else
            {
                // Get number from corresponding property
                BaseProperty prop = null;
                if (parentM is ElementObjectM)
                    prop = (parentM as ElementObjectM).Property(ChildrenNumber);

                if (prop is PropertyInt)
                {
                    // Float values are truncated, so 2.9 gives 2 children.
                    childNumber = (int)prop.Value;
                    propPresent = true;
                }
                else if (prop is PropertyFloat)
                {
                    childNumber = (int)(double)prop.Value;
                    propPresent = true;
                }
                else if (prop is PropertyUInt)
                {
                    childNumber = (int)(uint)prop.Value;
                    propPresent = true;
                }

                if (propPresent)
                {
                    property = prop;
                    parsedFromProperty = true;
                }
            }

            return propPresent;
        }

        /// <summary>
        /// Creates a new instance of children array element.
        /// </summary>
        /// 
        /// <returns>A new instance from a library.</returns>
        public ObjectM NewInstanceFromChildrenArray()
        {
            return CreateOneChildInstance(new Point(), SchemeTypeM.NotDefined);
        }

        /// <summary>
        /// Creates one instance of a given element.
        /// </summary>
        private ObjectM CreateOneChildInstance(Point mousePoint, SchemeTypeM requestTo)
        {
            // Create a instance from a library.
            var newInstances = ElementObjectM.CreateInstances(LibraryObjectId, mousePoint, requestTo, false, null, null, this);
            // Exactly one instance is required; zero or several return null.
            if (newInstances == null || (newInstances.Count() != 1))
                return null;

            var newInstance = newInstances.FirstOrDefault();
            return newInstance;
        }

        public override void InitializeChildIstance(ObjectM objectM)
        {
            if (!(objectM is ElementObjectM))
                return;

            // InstanceId ties the child back to this category.
            var visEl = (ElementObjectM)objectM;

            // The model of the object shall have id of this category
            visEl.InstanceId = Id;
            var orderNum = -1;
            if (visEl.HasDynamicProperty("IDP_ChildrenArrayProp_OrderNumber"))
                orderNum = (int)visEl["IDP_ChildrenArrayProp_OrderNumber"];

            // An override with a negative index applies to every child. A child without an order
            // number receives every override. Index 2 applies only to the child with order number
            // 2.
            foreach (var ovrProp in OverrideProps)
            {
                // Override only when the index matches the order number
                if (ovrProp.Index < 0 || orderNum < 0 || ovrProp.Index == orderNum)
                    OverrideProperty(objectM, ovrProp.PropertyId, ovrProp.NewValue);
            }

            // Existing orientation and offset properties are overwritten and missing ones are
            // added, so initializing the same child again gives the same result.
            if (visEl.HasDynamicProperty("IDP_ChildrenArrayProp_Orientation"))
            {
                if (!OverrideProperty(objectM, "IDP_ChildrenArrayProp_Orientation", Location.ToString()))
                {
                }
            }
            else
                AddNewProperty(objectM, "IDP_ChildrenArrayProp_Orientation", PropertyType.PropertyEnum, Location.ToString());

            if (visEl.HasDynamicProperty("IDP_ChildrenArrayProp_Offset"))
                OverrideProperty(objectM, "IDP_ChildrenArrayProp_Offset", Offset);
            else
                AddNewProperty(objectM, "IDP_ChildrenArrayProp_Offset", PropertyType.PropertyFloat, Offset);
        }

        public override void ChildrenArrayCategoriesIds(ref List<string> categoriesIds)
        {
            categoriesIds.Add(Id);
        }

        public override void ChildrenArrayForAssocProperty(string associatedProp, ref List<BaseCategory> categories)
        {
            // Matches only when ChildrenNumber holds exactly this property ID.
            if (ChildrenNumber == associatedProp)
                categories.Add(this);
        }

        public override void ChildrenArrayForAssociatedLibraryObjectId(string associatedLibraryObjectId, ref List<BaseCategory> categories)
        {
            if (LibraryObjectId == associatedLibraryObjectId)
                categories.Add(this);
        }
    }
}
