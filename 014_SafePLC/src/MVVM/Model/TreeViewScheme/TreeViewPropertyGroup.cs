/*
 * Named group of tree-view properties that can be compared by content. The constructor takes a
 * writable list and records the category and runtime type of the first property that is not a
 * PropertyEmpty. It then replaces every PropertyEmpty in that same list with an empty copy of that
 * property, so no PropertyEmpty remains in Properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.Core;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    class TreeViewPropertyGroup : ITreeViewPropertyGroup
    {
        public string Name { get; set; }
        public Type Type { get; }
        public string CategoryName { get; }

        public IEnumerable<ITreeViewBaseProperty> Properties { get; set; }

        public bool IsEqual(ITreeViewPropertyGroup toComparePropertyGroup)
        {
            if (toComparePropertyGroup == null)
            {
                return false;
            }
            // True when the counts match and each of this group's properties has an IsEqual match
            // in the other group. Matches are not paired one-to-one.
            return Properties.Count() == toComparePropertyGroup.Properties.Count()
                   && Properties.All(p => toComparePropertyGroup.Properties.Any(s=> s.IsEqual(p)));
        }

        public TreeViewPropertyGroup(string name, IList<ITreeViewBaseProperty> properties)
        {
            Name = name;
            Properties = properties;
            var (category, type) = GetCategoryNameAndType(properties);
            if (category != null || type != null)
            {
                CategoryName = category;
                Type = type;
            }
        }

        private (string Category, Type Type) GetCategoryNameAndType(IList<ITreeViewBaseProperty> properties)
        {
            (string Category, Type Type) result = default((string Category, Type Type));
            // An empty list leaves both values null, so CategoryName and Type stay null.
            if (properties.Any())
            {
                // Example: [PropertyEmpty, PropertyName, PropertyEmpty] picks the PropertyName,
                // and the loop turns both empties into PropertyName copies from GetEmpty. A
                // non-empty list holding only PropertyEmpty items throws.
                var propertire = properties.FirstOrDefault(d => d.GetType() != typeof(PropertyEmpty));

                if (propertire == null)
                {
                    throw new Exception("Can't find value property in property group");
                }

                result.Category = propertire?.PropertyGridCategory?.DisplayName;
                result.Type = propertire.GetType();

                for (int i = 0; i < properties.Count; ++i)
                {
                    if (properties[i] is PropertyEmpty)
                    {
                        properties[i] = propertire.GetEmpty();
                    }
                }
            }
            return result;
        }
    }
}
