/*
 * Object key and value pair that DataContractSerializer writes by value. The KnownType list names
 * the property and category types that can be resolved when they appear as Key or Value.
 */
using System.Runtime.Serialization;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Base.Properties;
using SafePLC.MVVM.Model.PropertyGrid;
using SafePLC.MVVM.ViewModel.Network.Connections;
using SafePLC.MVVM.ViewModel.Document.Networks;
using SafePLC.MVVM.Model.Base.Objects;
using SafePLC.MVVM.ViewModel.Document.Blocks;
using SafePLC.MVVM.ViewModel.Document.Networks.Base;

namespace SafePLC.Core.UndoFw
{
    [DataContract(IsReference = false)]
    [KnownType(typeof(PropertyBool))]
    [KnownType(typeof(PropertyEnum))]
    [KnownType(typeof(PropertyString))]
    [KnownType(typeof(PropertyIcon))]
    [KnownType(typeof(PropertyContent))]
    [KnownType(typeof(PropertyInt))]
    [KnownType(typeof(PropertyUInt))]
    [KnownType(typeof(PropertyFloat))]
    [KnownType(typeof(ChildCategory))]
    [KnownType(typeof(ChildrenArrayCategory))]
    [KnownType(typeof(PropertyGridCategory))]
    public struct DictionaryEntry2
    {
        /// <summary>
        /// Both members are typed object, so their runtime types must be among the known types or
        /// otherwise known to the serializer.
        /// </summary>
        [DataMember] private object _key;
        [DataMember] private object _value;

        public DictionaryEntry2(object key, object value)
        { _key = key; _value = value; }

        public object Key { get { return _key; } set { _key = value; } }

        public object Value { get { return _value; } set { _value = value; } }
    }

}
