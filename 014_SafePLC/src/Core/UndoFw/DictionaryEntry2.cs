/*
 * Holds a key/value pair of untyped objects that DataContractSerializer can write and read.
 * Because both fields are declared as object, the KnownType list names the concrete classes the
 * serializer accepts in them.
 */
using System.Runtime.Serialization;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.UndoFw
{
    [DataContract]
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
        /// The private fields carry DataMember, so serialization reads and writes them directly
        /// rather than through the properties.
        /// </summary>
        [DataMember]
        private object _key;

        [DataMember]
        private object _value;

        public DictionaryEntry2(object key, object value)
        {
            _key = key;
            _value = value;
        }

        public object Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
