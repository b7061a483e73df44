/*
 * Collects the default, minimum and maximum values for one PDO entry. It finds the module's
 * profile objects whose index matches the entry's index, then reads each object's Info items. Each
 * matching object is wrapped in an accessor. The accessor turns its Info items into typed
 * accessors: raw byte data, string values, or nested sub-items that recursively hold their own
 * accessors. Values come first from sub-items whose name contains the entry name, then from the
 * item at the entry's numeric sub-index. Every value goes into one dictionary keyed by the item
 * kind, where the first value stored for a key wins. A separate lookup resolves the entry's
 * sub-item data type from the profile's data types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SafePLC.LORRITOR.Import.Result;

namespace SafePLC.LORRITOR.Model.Extensions
{
    /// <summary>
    ///   Collects maximum, minimum, and default parameter values of all configurable parameters derived from the LORRITOR description module.
    /// </summary>
    public static class EtherCATInfoDescriptionsModuleParameterValuesCollector
    {
        /// <summary>
        /// Returns an empty dictionary, never null, when no profile object matches. Keys are
        /// item-kind names such as "MaxValue" or "DefaultData". Byte-kind values are byte arrays
        /// and value-kind values are strings.
        /// </summary>
        public static Dictionary<string, object> CollectValues(IPrilaVoModule module, PdoTypeEntry entry)
        {
            var name = entry.Name.FirstOrDefault().Value;
            var index = entry.Index.Value;
            var subIndex = entry.SubIndex;

            var collectedValues = new Dictionary<string, object>();

            var profileObjects = FindProfileObjects(module, index);

            if (profileObjects == null)
            {
                return collectedValues;
            }

            var profileObjectAccessors = profileObjects
                .Select(x => new ProfileObjectAccessor(x.SourceObject))
                .ToList();

            // Name matches run before the sub-index lookup and existing keys are never
            // overwritten, so name matches take precedence. For example, if a name-matched
            // sub-item gives MaxValue "10" and the sub-index item gives MaxValue "20", the result
            // holds "10".
            profileObjectAccessors.ForEach(x => x.CollectParameterValuesByName(name, ref collectedValues));
            profileObjectAccessors.ForEach(x => x.CollectParameterValues(subIndex, ref collectedValues));

            return collectedValues;
        }

        /// <summary>
        /// Returns null when no profile object matches, its type has no data type or items, or no
        /// sub-item has the entry's sub-index.
        /// </summary>
        public static SubItemType FindProfileDataTypeForEntry(IPrilaVoModule module, PdoTypeEntry entry)
        {
            var index = entry.Index.Value;
            var subIndex = entry.SubIndex;

            var profileObjects = FindProfileObjects(module, index);

            if (profileObjects != null)
            {
                profileObjects
                    .Select(x => new ProfileObjectAccessor(x.SourceObject))
                    .ToList();

                // Only the first matching profile object decides the data type.
                var profileObject = profileObjects.First();
                var dataType = module.Profile.DataTypes.FirstOrDefault(dt => dt.Name == profileObject.SourceObject.Type);

                if (dataType?.Items != null)
                {
                    // Only sub-items are matched; the items of an enumeration type are not.
                    var profileDataType = dataType.Items.OfType<SubItemType>().Where(sub => sub.SubIdx == subIndex).FirstOrDefault();
                    if (profileDataType == null)
                    {
                        return null;
                    }

                    return profileDataType;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null rather than an empty sequence when nothing matches; both public methods
        /// above check for null.
        /// </summary>
        public static IEnumerable<IPrilaVoModuleProfileObject> FindProfileObjects(IPrilaVoModule module, string index)
        {
            var profileObject = module.Profile.Objects.Where(x => x.Index == index);
            if (!profileObject.Any())
            {
                return null;
            }

            return profileObject;
        }

        /// <summary>
        /// Common shape for one Info item: it can add its values to a shared collector, report
        /// whether it should be dropped, and test a name.
        /// </summary>
        private abstract class ProfileObjectInfoAccessor
        {
            public abstract void CollectParameterValues(ref Dictionary<string, object> collector);

            public abstract bool IsEmpty();

            public abstract bool ContainName(string name);
        }

        /// <summary>
        /// Wraps one profile object and holds the accessors built from its Info items, in document
        /// order, minus the dropped ones.
        /// </summary>
        private class ProfileObjectAccessor
        {
            private readonly ObjectType _profileObject;
            private readonly IList<ProfileObjectInfoAccessor> _infoAccessors;

            public ProfileObjectAccessor(ObjectType profileObject)
            {
                _profileObject = profileObject;
                _infoAccessors = InitializeInfoAccessors();
            }

            /// <summary>
            /// The sub-index is used as a position in the filtered accessor list. If it does not
            /// parse as an integer, or lies at or beyond the list's end, nothing is collected.
            /// </summary>
            public void CollectParameterValues(string subIndex, ref Dictionary<string, object> collector)
            {
                var parseResul = int.TryParse(subIndex, out var index);

                if (!parseResul)
                {
                    return;
                }

                if (_infoAccessors.Count <= index)
                {
                    return;
                }

                // Dropped items shift the positions. For example, Info items [sub-item "#x0",
                // sub-item "A", sub-item "B"] give accessors [A, B], so sub-index "1" selects B.
                var info = _infoAccessors[index];

                info.CollectParameterValues(ref collector);
            }

            /// <summary>
            /// An empty or null name collects nothing. Otherwise every item whose name contains the
            /// given text adds its values, in order.
            /// </summary>
            public void CollectParameterValuesByName(string name, ref Dictionary<string, object> collector)
            {
                if (string.IsNullOrEmpty(name))
                {
                    return;
                }

                foreach (var info in _infoAccessors.Where(info => info.ContainName(name)))
                {
                    info.CollectParameterValues(ref collector);
                }
            }

            /// <summary>
            /// ItemsElementName and Items are read as parallel arrays: the kind at position i
            /// describes the item at position i. A missing Info gives an empty list.
            /// </summary>
            private IList<ProfileObjectInfoAccessor> InitializeInfoAccessors()
            {
                var result = new List<ProfileObjectInfoAccessor>();
                var info = _profileObject.Info;

                var count = info?.ItemsElementName.Length ?? 0;

                for (var i = 0; i < count; i++)
                {
                    var elementType = info.ItemsElementName[i];
                    var elementData = info.Items[i];

                    var accessor = ProfileObjectInfoAccessorFactory.GetProfileObjectInfoAccessor(elementType, elementData);
                    if (!accessor.IsEmpty())
                    {
                        result.Add(accessor);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Maps each item kind to its accessor. An unlisted kind throws, which aborts building the
        /// whole enclosing object's accessor list.
        /// </summary>
        private static class ProfileObjectInfoAccessorFactory
        {
            public static ProfileObjectInfoAccessor GetProfileObjectInfoAccessor(ItemsChoiceType1 elementType, object elementData)
            {
                switch (elementType)
                {
                    case ItemsChoiceType1.DefaultData:
                    case ItemsChoiceType1.MaxData:
                    case ItemsChoiceType1.MinData:
                        return new DataProfileObjectInfoAccessor(elementType, (byte[])elementData);
                    case ItemsChoiceType1.DefaultString:
                    case ItemsChoiceType1.DefaultValue:
                    case ItemsChoiceType1.MaxValue:
                    case ItemsChoiceType1.MinValue:
                        return new StringProfileObjectInfoAccessor(elementType, (string)elementData);
                    case ItemsChoiceType1.SubItem:
                        return new SubItemProfileObjectInfoAccessor((ObjectInfoTypeSubItem)elementData);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            private class DataProfileObjectInfoAccessor : ProfileObjectInfoAccessor
            {
                private readonly ItemsChoiceType1 _type;
                private readonly byte[] _data;

                public DataProfileObjectInfoAccessor(ItemsChoiceType1 type, byte[] data)
                {
                    _type = type;
                    _data = data;
                }

                /// <summary>
                /// Adds the byte array under the kind's name only if that key is still free.
                /// </summary>
                public override void CollectParameterValues(ref Dictionary<string, object> collector)
                {
                    var key = _type.ToString();
                    if (!collector.ContainsKey(key))
                    {
                        collector.Add(key, _data);
                    }
                }

                public override bool IsEmpty()
                {
                    return false;
                }

                public override bool ContainName(string name)
                {
                    return false;
                }
            }

            private class StringProfileObjectInfoAccessor : ProfileObjectInfoAccessor
            {
                private readonly ItemsChoiceType1 _type;
                private readonly string _data;

                public StringProfileObjectInfoAccessor(ItemsChoiceType1 type, string data)
                {
                    _type = type;
                    _data = data;
                }

                /// <summary>
                /// Adds the string under the kind's name only if that key is still free.
                /// </summary>
                public override void CollectParameterValues(ref Dictionary<string, object> collector)
                {
                    var key = _type.ToString();
                    if (!collector.ContainsKey(key))
                    {
                        collector.Add(key, _data);
                    }
                }

                public override bool IsEmpty()
                {
                    return false;
                }

                public override bool ContainName(string name)
                {
                    return false;
                }
            }

            /// <summary>
            /// A sub-item holds its own child accessors. Collecting from it adds all children's
            /// values to the same collector, recursing through nested sub-items.
            /// </summary>
            private class SubItemProfileObjectInfoAccessor : ProfileObjectInfoAccessor
            {
                private readonly ObjectInfoTypeSubItem _data;
                private readonly IList<ProfileObjectInfoAccessor> _infoAccessors;

                public SubItemProfileObjectInfoAccessor(ObjectInfoTypeSubItem data)
                {
                    _data = data;
                    _infoAccessors = InitializeInfoAccessors();
                }

                public override void CollectParameterValues(ref Dictionary<string, object> collector)
                {
                    foreach (var accessor in _infoAccessors)
                    {
                        accessor.CollectParameterValues(ref collector);
                    }
                }

                public override bool IsEmpty()
                {
                    // True only for a sub-item named exactly "#x0". Only the top-level list in
                    // ProfileObjectAccessor drops these; nested sub-items are kept whatever their
                    // name.
                    return _data.Name == "#x0";
                }

                public override bool ContainName(string name)
                {
                    // This is a case-sensitive substring test, so the name "Speed" also matches a
                    // sub-item named "SpeedLimit".
                    return _data.Name.Contains(name);
                }

                private IList<ProfileObjectInfoAccessor> InitializeInfoAccessors()
                {
                    var result = new List<ProfileObjectInfoAccessor>();
                    var info = _data.Info;

                    // A sub-item without items yields an empty child list and collects nothing.
                    if (info.ItemsElementName == null || info.Items == null)
                    {
                        return result;
                    }

                    var count = info.ItemsElementName.Length;
                    for (var i = 0; i < count; i++)
                    {
                        var elementType = info.ItemsElementName[i];
                        var elementData = info.Items[i];

                        var accessor = GetProfileObjectInfoAccessor(elementType, elementData);
                        result.Add(accessor);
                    }

                    return result;
                }
            }
        }
    }
}
