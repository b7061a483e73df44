using System.Reflection;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document.Properties;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
    /// <summary>
    /// View model of an exported property: a property of another element (the owner) that an
    /// element shows and edits as if it were its own. Reads and writes go to the owner.
    /// </summary>
    internal class PropertyReferenceVM
    {
        public PropertyReferenceVM(string key, ElementObjectVM owner, string propertyId)
        {
            Key = key;
            Owner = owner;
            PropertyId = propertyId;
        }

        /// <summary>Key of the reference, as made by PropertyReferenceM.GetKey.</summary>
        public string Key { get; private set; }

        /// <summary>The element that holds the property.</summary>
        public ElementObjectVM Owner { get; private set; }

        public string PropertyId { get; private set; }

        /// <summary>Property names of references start with the reference prefix.</summary>
        public static bool IsPropertyReferenceName(string name)
        {
            return name != null && name.StartsWith(PropertyReferenceM.PropReferencePrefix);
        }

        /// <summary>Valid while the owner still stands in the document (has a parent).</summary>
        public bool IsValid()
        {
            return Owner != null && Owner.ModelAsElementObjectM != null && Owner.ModelAsElementObjectM.ParentM != null;
        }

        public bool HasProperty()
        {
            return IsValid() && Owner.HasProperty(PropertyId);
        }

        /// <summary>The owner's property: a BaseProperty, or the PropertyInfo of a static property.</summary>
        public object GetProperty()
        {
            return Owner.GetProperty(PropertyId);
        }

        /// <summary>Reads the value like the owner's indexer does for the same suffixes.</summary>
        public object GetValue(bool withUnit, bool withValueValidation, bool withTooltip)
        {
            object property = GetProperty();
            BaseProperty prop = property as BaseProperty;
            if (prop != null)
            {
                if (withUnit) return prop.PropertyGridValue;
                if (withValueValidation) return prop.ValueValidation();
                if (withTooltip) return prop.Tooltip();
                return prop.Value;
            }
            PropertyInfo info = property as PropertyInfo;
            return info != null ? info.GetValue(Owner, null) : null;
        }

        public void SetValue(object value)
        {
            Owner[PropertyId] = value;
        }
    }
}
