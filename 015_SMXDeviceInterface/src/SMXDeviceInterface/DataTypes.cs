using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SMXDeviceInterface
{
    /// <summary>
    /// The project description (plant, customer, supplier ... with a lock flag each) and the
    /// switches of the PMT (what a PMT user may send, save and report).
    /// </summary>
    public class Description
    {
        public string Installation = "", Customer = "", Supplier = "", Installer = "", Version = "";
        public string Phone1 = "", Phone2 = "", Phone3 = "", Phone4 = "";
        public string Fax1 = "", Fax2 = "", Fax3 = "", Fax4 = "";
        public string AKZ = "", FunctionalCharacteristic = "", Desc = "", EndCustomer = "", Labelling = "";
        public string Location = "", InstallerDesc = "", Configuration = "", Date = "", Hardware = "";

        public bool InstallationLock, CustomerLock, SupplierLock, InstallerLock, VersionLock;
        public bool PhoneLock1, PhoneLock2, PhoneLock3, PhoneLock4;
        public bool FaxLock1, FaxLock2, FaxLock3, FaxLock4;
        public bool AKZLock, FunctionalCharacteristicLock, DescLock, EndCustomerLock, LabellingLock;
        public bool LocationLock, InstallerDescLock, ConfigurationLock, DateLock, HardwareLock;

        public bool PMTSaveProject, PMTSendConfiguration, PMTSendPRF, PMTSendPDF, PMTSendSMF;
        public bool PMTGeneratePMTReport, PMTGenerateCompleteReport, PMTLockConfiguration, PMTAllowCP;
        public string PMTGeneratePMTReportType;

        /// <summary>Descriptions the host program defines, written instead of the fixed ones.</summary>
        public IEnumerable<DynamicDescription> DynamicDescriptions = new List<DynamicDescription>();
    }

    /// <summary>One description of the host program: value, lock, and its keys in report and XML.</summary>
    public class DynamicDescription
    {
        public string Value;
        public string IsLocked;
        public string ReportKey;
        public string XmlValueKey;
        public string XmlLockKey;
    }

    /// <summary>
    /// A class ID of the TOC (CLASSID_DEF of the device description): its struct, the PMT
    /// category and name it is shown under, and the sub structures that have their own ID.
    /// </summary>
    public class ClassID_Def
    {
        public int ID;
        public string Name = "";
        public string PMT_name = "";
        public string PMT_Cat = "";
        public string CStruct = "";
        public List<ClassID_Def> Sub_Struct = new List<ClassID_Def>();
    }

    /// <summary>
    /// A tab control whose pages keep their size; the tabs are drawn by the control.
    /// </summary>
    public class FixedTabControl : TabControl
    {
        public FixedTabControl()
        {
            SizeMode = TabSizeMode.Fixed;
            ItemSize = new Size(120, 22);
        }
    }

    /// <summary>
    /// Reads values out of a configuration buffer: bytes, and bit fields. Offsets count from the
    /// end of the 500-byte header, as the offsets of the device description do (Parameter.Save
    /// writes at ByteOffs + 500).
    /// </summary>
    public class BinFileHandler
    {
        public const int HeaderLength = 500;
        private byte[] mData;

        public BinFileHandler(byte[] data)
        {
            mData = data;
        }

        /// <summary>Value of a bit field: bitLength bits from bit bitOffset on.</summary>
        public class BitValue
        {
            private readonly ulong mValue;
            public BitValue(ulong value) { mValue = value; }
            public double ToDouble() { return mValue; }
            public bool ToBool() { return mValue != 0; }
        }

        public Tools.BinData GetOffset(int offset, int length)
        {
            return new Tools.BinData(ref mData, HeaderLength + offset, length);
        }

        public byte[] Getbytes(int offset, int length)
        {
            byte[] result = new byte[length];
            System.Array.Copy(mData, HeaderLength + offset, result, 0, length);
            return result;
        }

        /// <summary>The bits are counted from the lowest bit of the byte at offset (little endian).</summary>
        public BitValue GetOffsetBit(int offset, int bitOffset, int bitLength)
        {
            offset += HeaderLength;
            ulong raw = 0;
            int bytes = (bitOffset + bitLength + 7) / 8;
            for (int i = 0; i < bytes && i < 8 && offset + i < mData.Length; i++)
                raw |= (ulong)mData[offset + i] << (8 * i);
            raw >>= bitOffset;
            if (bitLength < 64) raw &= (1UL << bitLength) - 1;
            return new BitValue(raw);
        }
    }

}
