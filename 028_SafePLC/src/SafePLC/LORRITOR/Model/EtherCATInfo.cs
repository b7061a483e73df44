using System.Xml.Serialization;

namespace SafePLC.LORRITOR.Model
{
    /// <summary>
    /// Root of an LORRITOR description file, read with XmlSerializer. Only the elements and
    /// attributes the import reads are mapped; all others are skipped on load.
    /// </summary>
    [XmlRoot("EtherCATInfo")]
    public class EtherCATInfo
    {
        /// <summary>
        /// Properties without attributes map to child elements of the same name.
        /// </summary>
        public EtherCATInfoVendor Vendor { get; set; }

        public EtherCATInfoDescriptions Descriptions { get; set; }
    }

    public class EtherCATInfoVendor
    {
        public string Id { get; set; }

        /// <summary>
        /// With no array wrapper, each repeated Name element becomes one item, one per LcId.
        /// </summary>
        [XmlElement("Name")]
        public NameType[] Name { get; set; }
    }

    public class EtherCATInfoDescriptions
    {
        /// <summary>
        /// Read from a Groups wrapper element holding Group children. An absent wrapper leaves the
        /// array null.
        /// </summary>
        [XmlArrayItem("Group")]
        public EtherCATInfoDescriptionsGroup[] Groups { get; set; }

        [XmlArrayItem("Device")]
        public EtherCATInfoDescriptionsDevice[] Devices { get; set; }

        [XmlArrayItem("Module")]
        public EtherCATInfoDescriptionsModule[] Modules { get; set; }
    }

    public class EtherCATInfoDescriptionsGroup
    {
        public string Type { get; set; }

        [XmlElement("Name")]
        public NameType[] Name { get; set; }
    }

    public class EtherCATInfoDescriptionsDevice
    {
        public EtherCATInfoDescriptionsDeviceType Type { get; set; }

        [XmlElement("Name")]
        public NameType[] Name { get; set; }

        public string GroupType { get; set; }

        [XmlElement("Profile")]
        public ProfileType[] Profile { get; set; }

        public EtherCATInfoDescriptionsDeviceSlots Slots { get; set; }

        /// <summary>
        /// The device image: a resource name, a file name or the bitmap bytes, told apart by
        /// ItemElementName.
        /// </summary>
        [XmlElement("Image16x14", typeof(string))]
        [XmlElement("ImageData16x14", typeof(byte[]), DataType = "hexBinary")]
        [XmlElement("ImageFile16x14", typeof(string))]
        [XmlChoiceIdentifier(nameof(ItemElementName))]
        public object Item { get; set; }

        /// <summary>
        /// Filled by the serializer from the element name; it is not an element itself.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType5 ItemElementName { get; set; }
    }

    /// <summary>
    /// The members must name the choice elements. XmlEnum maps the renamed ones, while
    /// ImageData16x14 relies on its own name.
    /// </summary>
    [XmlType(IncludeInSchema = false)]
    public enum ItemChoiceType5
    {
        [XmlEnum("Image16x14")]
        Image,
        ImageData16x14,
        [XmlEnum("ImageFile16x14")]
        ImageFile
    }

    public class EtherCATInfoDescriptionsDeviceType
    {
        [XmlAttribute]
        public string ProductCode { get; set; }

        [XmlAttribute]
        public string RevisionNo { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    public class EtherCATInfoDescriptionsDeviceSlots
    {
        [XmlElement("Slot")]
        public SlotType[] Slot { get; set; }
    }

    public class SlotType
    {
        [XmlElement("Name")]
        public NameType[] Name { get; set; }

        /// <summary>
        /// ModuleIdent and ModuleClass elements land in one array in document order, and the item
        /// type tells them apart.
        /// </summary>
        [XmlElement("ModuleIdent", typeof(SlotTypeModuleIdent))]
        [XmlElement("ModuleClass", typeof(SlotTypeModuleClass))]
        public object[] Items { get; set; }
    }

    public class SlotTypeModuleIdent
    {
        [XmlAttribute]
        public string Default { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    public class SlotTypeModuleClass
    {
        [XmlAttribute]
        public string Class { get; set; }
    }

    public class EtherCATInfoDescriptionsModule
    {
        [XmlAttribute]
        public string Crc32 { get; set; }

        public ModuleTypeType Type { get; set; }

        [XmlElement("Name")]
        public NameType[] Name { get; set; }

        [XmlElement("RxPdo")]
        public PdoType[] RxPdo { get; set; }

        [XmlElement("TxPdo")]
        public PdoType[] TxPdo { get; set; }

        [XmlElement("SafetyParaMapping")]
        public PdoType[] SafetyParaMapping { get; set; }

        public ProfileType Profile { get; set; }
    }

    public class ModuleTypeType
    {
        [XmlAttribute]
        public string ModuleIdent { get; set; }

        [XmlAttribute]
        public string ModuleClass { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    public class PdoType
    {
        /// <summary>
        /// An absent attribute reads as false. XML booleans accept "true", "false", "1" and "0".
        /// </summary>
        [XmlAttribute]
        public bool Fixed { get; set; }

        [XmlAttribute]
        public bool SRA_Parameter { get; set; }

        public IndexType Index { get; set; }

        [XmlElement("Name")]
        public NameType[] Name { get; set; }

        [XmlElement("Entry")]
        public PdoTypeEntry[] Entry { get; set; }
    }

    public class PdoTypeEntry
    {
        public IndexType Index { get; set; }

        public string SubIndex { get; set; }

        /// <summary>
        /// Text that is not an integer fails the whole deserialization, not just this entry.
        /// </summary>
        public int BitLen { get; set; }

        [XmlElement("Name")]
        public NameType[] Name { get; set; }

        public PdoTypeEntryDataType DataType { get; set; }
    }

    public class PdoTypeEntryDataType
    {
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// An object or entry index as written in the file, e.g. "#x6000".
    /// </summary>
    public class IndexType
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class NameType
    {
        [XmlAttribute]
        public string LcId { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    public class ProfileType
    {
        /// <summary>
        /// The object dictionary, or the name of the file holding it (string) when it was not
        /// merged into the document.
        /// </summary>
        [XmlElement("Dictionary", typeof(DictionaryType))]
        [XmlElement("DictionaryFile", typeof(string))]
        public object Item { get; set; }
    }

    public class DictionaryType
    {
        [XmlArrayItem("DataType")]
        public DataTypeType[] DataTypes { get; set; }

        [XmlArrayItem("Object")]
        public ObjectType[] Objects { get; set; }
    }

    public class DataTypeType
    {
        public string Name { get; set; }

        public string BaseType { get; set; }

        public int BitSize { get; set; }

        /// <summary>
        /// SubItem and EnumInfo children share one array in document order and are told apart by
        /// type.
        /// </summary>
        [XmlElement("SubItem", typeof(SubItemType))]
        [XmlElement("EnumInfo", typeof(EnumInfoType))]
        public object[] Items { get; set; }
    }

    public class SubItemType
    {
        public string SubIdx { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public int BitSize { get; set; }

        public FlagsType Flags { get; set; }
    }

    public class FlagsType
    {
        public AccessType Access { get; set; }
    }

    public class AccessType
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class EnumInfoType
    {
        [XmlElement("Text")]
        public NameType[] Text { get; set; }

        public string Enum { get; set; }
    }

    public class ObjectType
    {
        public IndexType Index { get; set; }

        [XmlElement("Name")]
        public NameType[] Name { get; set; }

        public string Type { get; set; }

        public int BitSize { get; set; }

        public ObjectInfoType Info { get; set; }
    }

    /// <summary>
    /// Default, minimum and maximum values of an object and its sub-items, in file order;
    /// ItemsElementName names the element each item came from.
    /// </summary>
    public class ObjectInfoType
    {
        /// <summary>
        /// Four string and three byte-array elements share types, so ItemsElementName[i] names the
        /// element of Items[i], and the two arrays stay parallel. hexBinary text becomes raw bytes:
        /// "FEFF" gives FE FF.
        /// </summary>
        [XmlElement("DefaultString", typeof(string))]
        [XmlElement("DefaultValue", typeof(string))]
        [XmlElement("MinValue", typeof(string))]
        [XmlElement("MaxValue", typeof(string))]
        [XmlElement("DefaultData", typeof(byte[]), DataType = "hexBinary")]
        [XmlElement("MinData", typeof(byte[]), DataType = "hexBinary")]
        [XmlElement("MaxData", typeof(byte[]), DataType = "hexBinary")]
        [XmlElement("SubItem", typeof(ObjectInfoTypeSubItem))]
        [XmlChoiceIdentifier(nameof(ItemsElementName))]
        public object[] Items { get; set; }

        [XmlIgnore]
        public ItemsChoiceType1[] ItemsElementName { get; set; }
    }

    /// <summary>
    /// The members need no XmlEnum because their names equal the element names; renaming one breaks
    /// the mapping.
    /// </summary>
    [XmlType(IncludeInSchema = false)]
    public enum ItemsChoiceType1
    {
        DefaultData,
        DefaultString,
        DefaultValue,
        MaxData,
        MaxValue,
        MinData,
        MinValue,
        SubItem
    }

    public class ObjectInfoTypeSubItem
    {
        public string Name { get; set; }

        /// <summary>
        /// Each sub-item's Info repeats the same structure, nested.
        /// </summary>
        public ObjectInfoType Info { get; set; }
    }
}
