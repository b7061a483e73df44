/*
 * Plain settable data holder: a byte offset, bit offset and bit length together with a DataList
 * string and a DataType, with no validation.
 */
namespace SafePLC.Core.Configuration
{
    class CfgProperty
    {
        public int ByteOffs { get; set; }
        public int BitOffs { get; set; }
        public int BitLength { get; set; }
        public string DataList { get; set; }
        public DataType DataType { get; set; }

        public CfgProperty()
        {

        }
    }
}
