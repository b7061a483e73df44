/*
 * Two plain data holders with public fields and empty constructors and no logic. CIPdata repeats
 * the first six header fields of ENIPdata, from Command to Options, and then adds an interface
 * handle, a timeout, an item count, two type and length pairs, a service byte, a request path of
 * three segments and a configuration value.
 */
namespace IPAddressAdministrator
{
    public class ENIPdata
    {
        public ushort Command;
        public ushort Length;
        public uint SessionHandle;
        public uint Status;
        public ulong SenderContext;
        public uint Options;
        public ushort ProtocolVersion;
        public ushort OptionFlags;

        public ENIPdata()
        {

        }
    }

    public class CIPdata
    {
        public ushort Command;
        public ushort Length;
        public uint SessionHandle;
        public uint Status;
        public ulong SenderContext;
        public uint Options;
        public uint InterfaceHandle;
        public ushort Timeout;
        public ushort ItemCount;
        public ushort TypeID_NAI;
        public ushort Length_NAI;
        public ushort TypeID_UDI;
        public ushort Length_UDI;
        public byte Service;
        public byte RequestPathSize;
        public ushort PathSegment1;
        public ushort PathSegment2;
        public ushort PathSegment3;
        public uint ConfigurationControl;

        public CIPdata()
        {

        }
    }
}
