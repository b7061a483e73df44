using System.IO;

namespace DranoVex.Common.TocParser.Model
{
    /// <summary>
    /// The configuration entry (class 0x1000): the root head, whose children are the devices.
    /// </summary>
    public class ConfigEntry : TocDevice
    {
        public const string ConfigName = "Configuration";

        public ConfigEntry(TocFile tocFile, ushort? classId, TocHead head, ITocEntry parent) : base(tocFile, classId, head, parent)
        {
            Name = ConfigName;
        }

        public override void Read(BinaryReader binaryReader)
        {
            this.ReadHeadChildren(binaryReader);
        }
    }

    public partial class TocDeviceMaster
    {
        public override void Read(BinaryReader binaryReader)
        {
            this.ReadHeadChildren(binaryReader);
        }
    }

    public partial class TocDeviceSlave
    {
        public override void Read(BinaryReader binaryReader)
        {
            this.ReadHeadChildren(binaryReader);
        }
    }

    internal static class TocDeviceReadExtensions
    {
        /// <summary>
        /// Takes the reader's position as the head's offset, then reads each child at the offset
        /// the file reader gave it.
        /// </summary>
        public static void ReadHeadChildren(this TocDevice device, BinaryReader binaryReader)
        {
            device.ReaderOffset = binaryReader.BaseStream.Position;
            foreach (var child in device.Children)
            {
                binaryReader.BaseStream.Position = child.ReaderOffset;
                child.Read(binaryReader);
            }
            binaryReader.BaseStream.Position = device.ReaderOffset;
        }
    }
}
