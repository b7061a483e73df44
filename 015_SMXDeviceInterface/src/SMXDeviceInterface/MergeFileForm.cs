/*
 * Builds a dialog that collects three firmware images, labelled CPU A, CPU B and FPGA, and joins
 * them behind a fixed header into one .frm file. Each image comes from a raw binary file or from
 * an Intel HEX file. For a HEX file, the nested BinFile parser reads records line by line into
 * HexLine entries. It then flattens them into one DataRaw byte image that spans the lowest to the
 * highest address, with a validity flag per byte, and also slices that image into 128-byte
 * DataFlashPage blocks. The three button handlers store their images in CPUA_buf, CPUB_buf and
 * FPGA_buf, and the merge handler reads all three; merging does nothing until every one is loaded.
 * A table-driven CRC32 routine is shared with DataRaw.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace SMXDeviceInterface
{
    public class MergeFileForm : Form
    {
        private Button OKButton;
        private Button CPUAFileButton;
        private Button CPUBFileButton;
        private Button FPGAFileButton;
        private Button Mergebutton;
        private Label CPUAlabel;
        private Label CPUBlabel;
        private Label FPGAlabel;
        private Button KeyEditorbutton;
        /// <summary>
        /// Image for the first section of the merged file. It is null until CPUAFileButton_Click
        /// loads a file, and Mergebutton_Click reads it. It is public, so any code holding this
        /// form can read or replace it; the same holds for CPUB_buf and FPGA_buf.
        /// </summary>
        public byte[] CPUA_buf = null;
        public byte[] CPUB_buf = null;
        public byte[] FPGA_buf = null;
        /// <summary>
        /// Header bytes and the full merged image from the most recent merge. Both are rebuilt from
        /// scratch on every merge.
        /// </summary>
        private byte[] Header_buf = null;
        private byte[] MERGE_buf = null;
        /// <summary>
        /// One parsed data record. Location is the absolute address, meaning the record's 16-bit
        /// address plus the current extended linear offset. Length is the byte count, and pData
        /// holds the decoded bytes.
        /// </summary>
        private class HexLine
        {
            public UInt32 Location;
            public UInt32 Length;
            public byte[] pData;

            public HexLine(UInt32 loc, UInt32 length, byte[] pBuff)
            {
                this.Location = loc;
                this.Length = length;
                this.pData = pBuff;
            }
        }

        private class DataFlashPage
        {

            /// <summary>
            /// Page size used both for the size of each page buffer and for aligning page start
            /// addresses in GetFirstFlashPageAddress and RawDataToFlashPages.
            /// </summary>
            public const UInt32 FLASHPAGE_SIZE = 128;
            public UInt32 Address;
            public byte[] pData;

            /// <summary>
            /// A new page starts with 128 zero bytes. FillFlashPageFromRawData then overwrites the
            /// address and every byte.
            /// </summary>
            public DataFlashPage(UInt32 address = 0x00)
            {
                this.Address = address;
                this.pData = new byte[FLASHPAGE_SIZE];
            }

        }


        /// <summary>
        /// Contiguous image of a HEX file. pData[i] holds the byte at Address + i, and pValid[i] is
        /// true only if some data record wrote that byte. Bytes in gaps keep the padding value.
        /// </summary>
        private class DataRaw
        {

            public UInt32 Address;
            public byte[] pData;
            public bool[] pValid;

            public DataRaw()
            {
                this.Address = 0U;
                this.pData = null;
                this.pValid = null;
            }

            /// <summary>
            /// Both arrays must already be allocated, or this throws; HexLinesToRawData allocates
            /// them just before the call. Despite the name, data bytes are set to the padding
            /// argument, and every validity flag is cleared.
            /// </summary>
            public void InitDataToZero(byte padding)
            {
                for (int i = 0; i < this.pData.Length; i++)
                {
                    this.pData[i] = padding;
                }
                for (int i = 0; i < this.pValid.Length; i++)
                {
                    this.pValid[i] = false;
                }
            }

            /// <summary>
            /// CRC over the whole pData, including gap bytes that hold the padding value. The
            /// actualValue seed allows chaining: pass the result of one call as the seed of the
            /// next.
            /// </summary>
            public UInt32 CalculateCRC(UInt32 actualValue = 0x0000U)
            {

                return MergeFileForm.CreateCRC32(this.pData, actualValue);
            }

            /// <summary>
            /// CRC over a window of length bytes starting at absolute address addr. Example: with
            /// Address 0x1000, addr 0x1004 and length 8, indices 4 to 11 are used. Unwritten or
            /// out-of-range bytes count as 0, not as the padding value.
            /// </summary>
            public UInt32 CalculateCRC(UInt32 addr, UInt32 length, UInt32 actualCRC = 0x0000U)
            {

                byte[] tempArr = new byte[length];

                // The subtraction is done in Int64, so an addr below Address gives a negative
                // position instead of wrapping around to a huge unsigned value.
                Int64 position = (Int64)addr - this.Address;

                // An addr below Address is treated as Address, so bytes are taken from index 0
                // onward. The window is not shifted.
                if (position < 0)
                {
                    position = 0;
                }
                Int64 tempPosition = position;

                for (int i = 0; i < length; i++)
                {
                    // Positions past the end of the image, and bytes no record wrote, contribute
                    // 0. The window therefore always has exactly length bytes.
                    if (tempPosition < this.pData.Length)
                    {
                        if (this.pValid[tempPosition])
                        {
                            tempArr[i] = this.pData[tempPosition];
                        }
                        else
                        {
                            tempArr[i] = 0;
                        }
                    }
                    else
                    {
                        tempArr[i] = 0;
                    }
                    tempPosition++;
                }

                return MergeFileForm.CreateCRC32(tempArr, actualCRC);

            }
        }

        /// <summary>
        /// Parses one Intel HEX file. Callers use it in this order: Initialize, set Path, OpenFile,
        /// then ConvertFile. After that, DataRaw and DataFlashPageList hold the results. ReadFile
        /// stays open between OpenFile and ConvertFile.
        /// </summary>
        private class BinFile
        {

            /// <summary>
            /// Record type codes as they appear in the type field of an Intel HEX line. Only Data,
            /// EOF and ExtendedLinearAddress change what is stored.
            /// </summary>
            public enum RecordType
            {
                Data = 0,
                EOF = 1,
                ExtendedSegmentAddress = 2,
                StartSegmentAddress = 3,
                ExtendedLinearAddress = 4,
                StartLinearAddress = 5
            }

            public string Path = "";
            public List<HexLine> DataHexLineList;
            public List<DataFlashPage> DataFlashPageList;
            public bool Converted = false;
            public DataRaw DataRaw;
            public StreamReader ReadFile;
            /// <summary>
            /// Fill value for gaps in DataRaw. Initialize resets it to 0, so any other value must
            /// be set after Initialize and before ConvertFile.
            /// </summary>
            public byte padding = 0x00;

            public BinFile()
            {
                this.DataHexLineList = new List<HexLine>();
                this.DataFlashPageList = new List<DataFlashPage>();
                this.DataRaw = new DataRaw();
                this.Converted = false;
            }

            /// <summary>
            /// Replaces the lists and the raw image with empty ones, and drops the reader reference
            /// without closing it. Call it before reusing an instance for another file.
            /// </summary>
            public void Initialize()
            {
                this.DataHexLineList = new List<HexLine>();
                this.DataFlashPageList = new List<DataFlashPage>();
                this.DataRaw = new DataRaw();
                this.ReadFile = null;
                this.Path = "";
                this.Converted = false;
                this.padding = 0x00;
            }

            /// <summary>
            /// Clears Converted and opens Path for reading. Any exception, such as a missing file
            /// or a bad path, becomes a false return.
            /// </summary>
            public bool OpenFile()
            {
                this.Converted = false;
                try
                {
                    this.ReadFile = new StreamReader(this.Path);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Requires a successful OpenFile, because ReadFile is dereferenced without a null
            /// check. Converted ends up true only when every line up to the EOF record, or to the
            /// end of the file, parsed without error.
            /// </summary>
            public bool ConvertFile()
            {


                bool retVal = true;
                int lineNr = 0;
                string line;
                bool isLastLine;
                UInt32 addressOffset = 0x0000000;
                this.Converted = false;
                this.DataHexLineList.Clear();
                // Reading stops at the first line that fails to parse or at the first EOF record.
                // Lines after an EOF record are never read.
                while ((line = this.ReadFile.ReadLine()) != null)
                {
                    bool result = this.ConvertLine(line, ref addressOffset, out isLastLine);
                    lineNr++;
                    if (!result)
                    {
                        retVal = false;
                        break;
                    }
                    else
                    {
                        if (isLastLine)
                        {
                            break;
                        }
                    }
                }
                // The reader is closed on both the success and the failure path. The image and
                // pages are still built from whatever records parsed before a failing line.
                this.ReadFile.Close();
                this.HexLinesToRawData();
                this.RawDataToFlashPages();
                this.Converted = retVal;
                return retVal;
            }

            /// <summary>
            /// Decodes one record laid out as ':' + 2 hex digits of length + 4 of address + 2 of
            /// type + data + 2 of checksum. addressOffset carries the extended linear offset from
            /// line to line. isLast reports an EOF record.
            /// </summary>
            private bool ConvertLine(string line, ref UInt32 addressOffset, out bool isLast)
            {

                isLast = false;
                UInt32 Location;
                UInt32 Address = 0;
                byte Length = 0;
                byte RecordType = 0;
                byte[] data = null;
                byte CheckSum = 0;

                if (!line[0].Equals(':'))//Test if Startcondition is right
                {
                    return false;
                }

                // Fixed character positions are used: length at 1–2, address at 3–6 and type at
                // 7–8. The data field starts at position 9.
                string dumpString = line.Substring(1, 2);
                if (!byte.TryParse(dumpString, NumberStyles.HexNumber, null, out Length))
                {
                    Length = 0;
                    return false;
                }

                dumpString = line.Substring(3, 4);
                if (!UInt32.TryParse(dumpString, NumberStyles.HexNumber, null, out Address))
                {
                    Address = 0;
                    return false;
                }

                dumpString = line.Substring(7, 2);
                if (!byte.TryParse(dumpString, NumberStyles.HexNumber, null, out RecordType))
                {
                    RecordType = 0;
                    return false;
                }

                // Character index where the data field begins. Both the checksum position and the
                // data loop count from here.
                int checker = 9;

                int plus = 0;
                // Types 2 and 3, and any unknown type, leave plus at 0 and change nothing. Only
                // their checksum field is parsed.
                switch ((BinFile.RecordType)RecordType)
                {
                    case BinFile.RecordType.Data:
                        plus = Length;
                        break;

                    case BinFile.RecordType.EOF:
                        plus = 0;
                        isLast = true;
                        break;

                    case BinFile.RecordType.ExtendedSegmentAddress:
                        break;

                    case BinFile.RecordType.StartSegmentAddress:
                        break;

                    // The four hex digits at position 9 become the new upper 16 address bits. They
                    // apply to every later data record until the next type 4 record.
                    case BinFile.RecordType.ExtendedLinearAddress:
                        plus = 4;
                        if (!this.SetExtendedLinearAddress(line, ref addressOffset))
                        {
                            return false;
                        }
                        break;

                    case BinFile.RecordType.StartLinearAddress:
                        plus = 8;
                        break;
                }

                // The checksum field only has to parse as a hex byte. Its value is not compared
                // with anything.
                int Position = checker + plus;
                string dataLine = line.Substring(Position, 2);
                if (!byte.TryParse(dataLine, NumberStyles.HexNumber, null, out CheckSum))
                {
                    CheckSum = 0;
                    return false;
                }
                // Only data records are stored. Example: a record address of 0x0010 after an
                // extended linear value of 0x0800 gives Location 0x08000010.
                if (RecordType == 0)
                {
                    Location = Address + addressOffset;
                    data = new byte[Length];
                    // Each byte takes two hex characters, so byte k is read from characters 9 + 2k
                    // and 10 + 2k.
                    for (int i = 0; i < (Length * 2); i += 2)
                    {
                        string temp = line.Substring(i + checker, 2);
                        byte element;
                        if (!byte.TryParse(temp, NumberStyles.HexNumber, null, out element))
                        {
                            element = 0;
                            return false;
                        }
                        data[i / 2] = element;
                    }
                    HexLine storage = new HexLine(Location, (UInt32)Length, data);
                    this.DataHexLineList.Add(storage);
                }
                return true;
            }

            /// <summary>
            /// Sizes the image from the lowest to the highest written address. Example: records at
            /// 0x1000 and 0x1010, each 16 bytes long, give a highest address of 0x101F and an image
            /// of 32 bytes starting at 0x1000.
            /// </summary>
            private void HexLinesToRawData()
            {

                this.DataRaw = new DataRaw();
                UInt32 length = this.GetHighestAddress() - this.GetLowestAddress() + 1;
                this.DataRaw.Address = this.GetLowestAddress();
                this.DataRaw.pData = new byte[length];
                this.DataRaw.pValid = new bool[length];
                this.DataRaw.InitDataToZero(this.padding);

                // Lines are copied in file order, so where two records cover the same address, the
                // later record's byte wins.
                foreach (var element in this.DataHexLineList)
                {
                    UInt32 position = element.Location - this.DataRaw.Address;
                    for (int j = 0; j < element.Length; j++)
                    {
                        this.DataRaw.pData[position] = element.pData[j];
                        this.DataRaw.pValid[position] = true;
                        position++;
                    }
                }

            }

            /// <summary>
            /// Walks the raw image in 128-byte steps that line up with absolute 128-byte
            /// boundaries. It keeps only pages that contain at least one written byte.
            /// </summary>
            private void RawDataToFlashPages()
            {
                this.DataFlashPageList.Clear();
                UInt32 lastAddr = this.GetFirstFlashPageAddress();
                // Offset of the first aligned address within the image. Example: lowest address
                // 0x1010 gives first aligned address 0x1080 and an offset of 112.
                Int32 rawDataPosition = (Int32)(lastAddr - this.GetLowestAddress());
                // Stepping back one page covers the partial page before the first boundary. In the
                // example, 112 - 128 = -16, so the first page starts at address 0x1000. An already
                // aligned lowest address keeps offset 0.
                if (rawDataPosition > 0)
                {
                    rawDataPosition = rawDataPosition - (Int32)DataFlashPage.FLASHPAGE_SIZE;
                }

                while (rawDataPosition < this.DataRaw.pData.Length)
                {

                    // Pages with no written byte are skipped, so large gaps in the image produce
                    // no pages.
                    if (this.TestFlashPageInRawData(rawDataPosition))
                    {
                        DataFlashPage page = new DataFlashPage(0x00U);
                        this.FillFlashPageFromRawData(rawDataPosition, page);
                        this.DataFlashPageList.Add(page);
                    }

                    rawDataPosition = rawDataPosition + (Int32)DataFlashPage.FLASHPAGE_SIZE;

                }
            }

            /// <summary>
            /// Reads the four-digit value at position 9 and shifts it into the upper half. Example:
            /// 0x0800 becomes offset 0x08000000.
            /// </summary>
            private bool SetExtendedLinearAddress(string line, ref UInt32 addressOffset)
            {

                string dataString = line.Substring(9, 4);
                UInt32 address;
                if (!UInt32.TryParse(dataString, NumberStyles.HexNumber, null, out address))
                {
                    return false;
                }
                addressOffset = address << 16;

                return true;
            }

            /// <summary>
            /// Swaps each adjacent byte pair in place, so length must be even and no larger than
            /// pData.Length. An odd length throws on the last pair.
            /// </summary>
            private void ReverseBytes(byte[] pData, int length)
            {
                for (int i = 0; i < length; i = i + 2)
                {
                    byte reverse = pData[i];
                    pData[i] = pData[i + 1];
                    pData[i + 1] = reverse;
                }
            }

            /// <summary>
            /// Clips the page to the end of the image. A negative startPosition, from the first
            /// partial page, makes the leading indices throw; those throws are swallowed, so only
            /// the in-range part is tested.
            /// </summary>
            private bool TestFlashPageInRawData(int startPosition)
            {
                int length = (int)DataFlashPage.FLASHPAGE_SIZE;

                if ((startPosition + length) > this.DataRaw.pData.Length)
                {
                    length = this.DataRaw.pData.Length - startPosition;
                }


                for (int i = startPosition; i < (startPosition + length); i++)
                {
                    // Out-of-range indices below zero are ignored here rather than stopping the
                    // scan.
                    try
                    {
                        if (this.DataRaw.pValid[i])
                        {
                            return true;
                        }
                    }
                    catch
                    {
                    }
                }
                return false;
            }

            /// <summary>
            /// Fills a page from image position rawDataPosition, which may be negative for the
            /// first partial page. Example: position -16 with lowest address 0x1010 gives page
            /// address 0x1000. Image bytes 0 to 111 land in page slots 16 to 127.
            /// </summary>
            private void FillFlashPageFromRawData(int rawDataPosition, DataFlashPage dataFlashPage)
            {
                // The lowest address is cast to Int32 before the addition. If the sum is not
                // positive, the page address is set to 0.
                Int64 flashPageAddress = (rawDataPosition + (Int32)this.GetLowestAddress());

                if (flashPageAddress > 0)
                {
                    dataFlashPage.Address = (uint)flashPageAddress;
                }
                else
                {
                    dataFlashPage.Address = 0x00;
                }

                for (int i = 0; i < DataFlashPage.FLASHPAGE_SIZE; i++)
                {
                    // Slots before the image, after its end or at unwritten positions are set to
                    // 0, not to the padding value.
                    if (rawDataPosition >= 0 && rawDataPosition < this.DataRaw.pData.Length && this.DataRaw.pValid[rawDataPosition])
                    {
                        dataFlashPage.pData[i] = this.DataRaw.pData[rawDataPosition];
                    }
                    else
                    {
                        dataFlashPage.pData[i] = 0;
                    }
                    rawDataPosition++;
                }

            }




            /// <summary>
            /// Rounds the lowest address up to a multiple of 128. Example: 0x1010 becomes 0x1080,
            /// and 0x1000 stays 0x1000.
            /// </summary>
            private UInt32 GetFirstFlashPageAddress()
            {
                UInt32 address = this.GetLowestAddress();
                while ((address % DataFlashPage.FLASHPAGE_SIZE) != 0)
                {
                    address++;
                }
                return address;
            }

            /// <summary>
            /// Returns UInt32.MaxValue when no data record was parsed.
            /// </summary>
            private UInt32 GetLowestAddress()
            {
                UInt32 address = UInt32.MaxValue;
                foreach (var element in this.DataHexLineList)
                {
                    if (address > element.Location)
                    {
                        address = element.Location;
                    }
                }
                return address;
            }

            /// <summary>
            /// Takes the record with the highest Location and adds its length minus one. Example: a
            /// 16-byte record at 0x1010 gives 0x101F. If several records share that Location, the
            /// first one's length is used.
            /// </summary>
            private UInt32 GetHighestAddress()
            {
                UInt32 address = 0U;
                UInt32 lastLength = 0U;
                foreach (var element in this.DataHexLineList)
                {
                    if (address < element.Location)
                    {
                        address = element.Location;
                        lastLength = element.Length;
                    }
                }
                if (lastLength != 0)
                {
                    address += lastLength - 1;
                }
                return address;
            }

            /// <summary>
            /// Writes the raw image bytes, padding gaps included, to fileName. Any exception
            /// becomes a false return.
            /// </summary>
            public bool TestWriteToDisk(string fileName)
            {
                BinaryWriter writer = null;
                try
                {
                    writer = new BinaryWriter(File.OpenWrite(fileName));
                    writer.Write(this.DataRaw.pData);
                    writer.Flush();
                    writer.Close();
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Sequential layout of two UInt16 and six Int32 fields, which Marshal.SizeOf measures as
        /// 28 bytes. That size becomes the offset of the first image in the merged file.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Header
        {
            public UInt16 ID = 0x0002;
            public UInt16 ANZ_Files = 3;
            public Int32 Size_F1;
            public Int32 offset_F1;
            public Int32 Size_F2;
            public Int32 offset_F2;
            public Int32 Size_F3;
            public Int32 offset_F3;

            public Header()
            {
            }
        }

        /// <summary>
        /// A single instance is reused: every merge overwrites all six size and offset fields.
        /// </summary>
        private Header head = new Header();
        private System.ComponentModel.IContainer components = null;

        public MergeFileForm()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns false and an empty filename when the user cancels. Otherwise it returns the
        /// chosen path without opening the file.
        /// </summary>
        public bool LoadfileNameRequest(string Filter, out string filename)
        {
            OpenFileDialog LoadFileDialog = new OpenFileDialog();
            LoadFileDialog.Filter = Filter;
            filename = "";
            if (LoadFileDialog.ShowDialog() == DialogResult.Cancel)
            {
                return false;
            }
            else
            {
                filename = LoadFileDialog.FileName;
                return true;
            }
        }

        /// <summary>
        /// Returns the chosen file's bytes after skipping headerlength leading bytes. Example: a
        /// 100-byte file with headerlength 16 yields 84 bytes. It returns null on cancel.
        /// </summary>
        public static byte[] LoadfileRequest(string Filter, int headerlength, out string filename)
        {
            OpenFileDialog LoadFileDialog = new OpenFileDialog();
            LoadFileDialog.Filter = Filter;
            filename = "";
            if (LoadFileDialog.ShowDialog() == DialogResult.Cancel)
            {
                return null;
            }
            FileStream FileRead = null;

            FileRead = new FileStream(LoadFileDialog.FileName, FileMode.Open, FileAccess.Read);
            filename = LoadFileDialog.FileName;
            // A file not longer than the header yields null, while filename still holds the chosen
            // path.
            if (FileRead.Length <= headerlength)
            {
                FileRead.Close();
                return null;
            }
            byte[] data = new byte[FileRead.Length - headerlength];
            FileRead.Position = headerlength;
            FileRead.Read(data, 0, data.Length);
            FileRead.Close();
            return data;

        }

        /// <summary>
        /// Loads the first image. A .hex file is converted, and a .bin copy of the result is
        /// written beside it. A .bin file is read as it is.
        /// </summary>
        private void CPUAFileButton_Click(object sender, EventArgs e)
        {
            string path;
            if (!LoadfileNameRequest("Firmware Hex Files|*.hex|Firmware Bin Files|*.bin", out path))
            {
                return;
            }

            // The label shows the path before loading. If opening or converting fails, the label
            // shows the new file while CPUA_buf keeps its previous contents.
            CPUAlabel.Text = path;

            // The extension is compared in upper case, so .hex and .HEX both match. Any other
            // extension loads nothing.
            if (Path.GetExtension(path).ToUpper() == ".HEX")
            {

                BinFile m_Binary_file = new BinFile();

                m_Binary_file.Initialize();
                m_Binary_file.Path = path;
                if (!m_Binary_file.OpenFile())
                {
                    MessageBox.Show("The file could not be opened.");
                    return;
                }
                if (!m_Binary_file.ConvertFile())
                {
                    MessageBox.Show("The file contains an invalid record.");
                    return;
                }
                // The buffer is the parser's image array itself, starting at the lowest address in
                // the file. Gaps between records hold the padding value, 0 here.
                this.CPUA_buf = m_Binary_file.DataRaw.pData;


                // After the loop, Nulli holds the index of the last nonzero byte, or 0 when every
                // byte is zero.
                int Nulli = 0;

                for (int i = 0; i < CPUA_buf.Length; i++)
                {
                    if (CPUA_buf[i] != 0)
                    {
                        Nulli = i;
                    }
                }
                Array.Copy(CPUA_buf, 0, CPUA_buf, 0, Nulli);

                FileStream bin = null;
                // The .bin file goes in the same folder with the same base name, replacing any
                // existing file of that name.
                string name = Path.GetDirectoryName(path) + "\\" + Path.GetFileNameWithoutExtension(path) + ".bin";
                // Both branches leave a new, empty file: Create truncates an existing one and
                // CreateNew makes a missing one.
                if (File.Exists(name))
                {
                    bin = new FileStream(name, FileMode.Create);
                }
                else
                {
                    bin = new FileStream(name, FileMode.CreateNew);
                }
                bin.Write(CPUA_buf, 0, CPUA_buf.Length);
                bin.Close();

            }
            else if (Path.GetExtension(path).ToUpper() == ".BIN")
            {
                // The whole file becomes the image, with no header skipped.
                FileStream bin = null;
                bin = new FileStream(path, FileMode.Open, FileAccess.Read);
                CPUA_buf = new byte[bin.Length];
                bin.Position = 0;
                bin.Read(CPUA_buf, 0, CPUA_buf.Length);
                bin.Close();
            }
        }

        /// <summary>
        /// Same flow as CPUAFileButton_Click, but it fills CPUB_buf and CPUBlabel.
        /// </summary>
        private void CPUBFileButton_Click(object sender, EventArgs e)
        {
            string path;
            if (!LoadfileNameRequest("Firmware Hex Files|*.hex|Firmware Bin Files|*.bin", out path))
            {
                return;
            }

            CPUBlabel.Text = path;

            if (Path.GetExtension(path).ToUpper() == ".HEX")
            {

                BinFile m_Binary_file = new BinFile();

                m_Binary_file.Initialize();
                m_Binary_file.Path = path;
                if (!m_Binary_file.OpenFile())
                {
                    MessageBox.Show("The file could not be opened.");
                    return;
                }
                if (!m_Binary_file.ConvertFile())
                {
                    MessageBox.Show("The file contains an invalid record.");
                    return;
                }
                this.CPUB_buf = m_Binary_file.DataRaw.pData;


                int Nulli = 0;

                for (int i = 0; i < CPUB_buf.Length; i++)
                {
                    if (CPUB_buf[i] != 0)
                    {
                        Nulli = i;
                    }
                }
                Array.Copy(CPUB_buf, 0, CPUB_buf, 0, Nulli);

                FileStream bin = null;
                string name = Path.GetDirectoryName(path) + "\\" + Path.GetFileNameWithoutExtension(path) + ".bin";
                if (File.Exists(name))
                {
                    bin = new FileStream(name, FileMode.Create);
                }
                else
                {
                    bin = new FileStream(name, FileMode.CreateNew);
                }
                bin.Write(CPUB_buf, 0, CPUB_buf.Length);
                bin.Close();

            }
            else if (Path.GetExtension(path).ToUpper() == ".BIN")
            {
                FileStream bin = null;
                bin = new FileStream(path, FileMode.Open, FileAccess.Read);
                CPUB_buf = new byte[bin.Length];
                bin.Position = 0;
                bin.Read(CPUB_buf, 0, CPUB_buf.Length);
                bin.Close();
            }
        }

        /// <summary>
        /// Same flow as CPUAFileButton_Click, but it fills FPGA_buf and FPGAlabel.
        /// </summary>
        private void FPGAFileButton_Click(object sender, EventArgs e)
        {
            string path;
            if (!LoadfileNameRequest("Firmware Hex Files|*.hex|Firmware Bin Files|*.bin", out path))
            {
                return;
            }

            FPGAlabel.Text = path;

            if (Path.GetExtension(path).ToUpper() == ".HEX")
            {

                BinFile m_Binary_file = new BinFile();

                m_Binary_file.Initialize();
                m_Binary_file.Path = path;
                if (!m_Binary_file.OpenFile())
                {
                    MessageBox.Show("The file could not be opened.");
                    return;
                }
                if (!m_Binary_file.ConvertFile())
                {
                    MessageBox.Show("The file contains an invalid record.");
                    return;
                }
                this.FPGA_buf = m_Binary_file.DataRaw.pData;


                int Nulli = 0;

                for (int i = 0; i < FPGA_buf.Length; i++)
                {
                    if (FPGA_buf[i] != 0)
                    {
                        Nulli = i;
                    }
                }
                Array.Copy(FPGA_buf, 0, FPGA_buf, 0, Nulli);

                FileStream bin = null;
                string name = Path.GetDirectoryName(path) + "\\" + Path.GetFileNameWithoutExtension(path) + ".bin";
                if (File.Exists(name))
                {
                    bin = new FileStream(name, FileMode.Create);
                }
                else
                {
                    bin = new FileStream(name, FileMode.CreateNew);
                }
                bin.Write(FPGA_buf, 0, FPGA_buf.Length);
                bin.Close();

            }
            else if (Path.GetExtension(path).ToUpper() == ".BIN")
            {
                FileStream bin = null;
                bin = new FileStream(path, FileMode.Open, FileAccess.Read);
                FPGA_buf = new byte[bin.Length];
                bin.Position = 0;
                bin.Read(FPGA_buf, 0, FPGA_buf.Length);
                bin.Close();
            }
        }

        /// <summary>
        /// Does nothing until all three images are loaded. It then lays out the header, followed by
        /// CPU A, CPU B and FPGA back to back, and saves the result.
        /// </summary>
        private void Mergebutton_Click(object sender, EventArgs e)
        {

            if (this.CPUA_buf == null || this.CPUB_buf == null || this.FPGA_buf == null)
            {
                return;
            }
            // Each offset is the previous offset plus the previous size. Example: sizes 1000, 2000
            // and 3000 give offsets 28, 1028 and 3028, for a 6028-byte file.
            head.Size_F1 = this.CPUA_buf.Length;
            head.offset_F1 = Marshal.SizeOf(typeof(Header));
            head.Size_F2 = this.CPUB_buf.Length;
            head.offset_F2 = head.offset_F1 + this.CPUA_buf.Length;
            head.Size_F3 = this.FPGA_buf.Length;
            head.offset_F3 = head.offset_F2 + this.CPUB_buf.Length;
            // The header bytes are copied to the start of the merged buffer, ahead of the first
            // image at offset 28.
            Header_buf = Device.StructureToByteArray(head, 0);
            MERGE_buf = new byte[head.offset_F3 + this.FPGA_buf.Length];
            Array.Copy(Header_buf, MERGE_buf, Header_buf.Length);
            Array.Copy(CPUA_buf, 0, MERGE_buf, head.offset_F1, CPUA_buf.Length);
            Array.Copy(CPUB_buf, 0, MERGE_buf, head.offset_F2, CPUB_buf.Length);
            Array.Copy(FPGA_buf, 0, MERGE_buf, head.offset_F3, FPGA_buf.Length);
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "Firmware Merge File|*.frm";
            saveFileDialog1.FileName = "untitled.frm";
            // Cancelling the save keeps the built header and image in Header_buf and MERGE_buf but
            // writes nothing.
            if (saveFileDialog1.ShowDialog(this) == DialogResult.Cancel)
                return;

            FileStream m_stream = null;

            // An existing file is replaced completely; otherwise a new file is created.
            if (File.Exists(saveFileDialog1.FileName))
            {
                m_stream = new FileStream(saveFileDialog1.FileName, FileMode.Create);
            }
            else
            {
                m_stream = new FileStream(saveFileDialog1.FileName, FileMode.CreateNew);
            }
            m_stream.Write(MERGE_buf, 0, MERGE_buf.Length);
            m_stream.Close();
        }

        /// <summary>
        /// Empty click handlers wired to the CPU A and CPU B labels.
        /// </summary>
        private void CPUAlabel_Click(object sender, EventArgs e)
        {

        }

        private void CPUBlabel_Click(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Table-driven CRC over Buf, seeded with aktcrc_pol. No final XOR is applied, so the
        /// result of one call can be passed as the seed of the next to extend the CRC over more
        /// data. An empty Buf returns the seed unchanged.
        /// </summary>
        public static UInt32 CreateCRC32(byte[] Buf, UInt32 aktcrc_pol)
        {
            UInt64[] crctable ={  // CRC lookup table
	                        0x00000000, 0x77073096, 0xEE0E612C, 0x990951BA, 0x076DC419, 0x706AF48F,
	                        0xE963A535, 0x9E6495A3, 0x0EDB8832, 0x79DCB8A4, 0xE0D5E91E, 0x97D2D988,
	                        0x09B64C2B, 0x7EB17CBD, 0xE7B82D07, 0x90BF1D91, 0x1DB71064, 0x6AB020F2,
	                        0xF3B97148, 0x84BE41DE, 0x1ADAD47D, 0x6DDDE4EB, 0xF4D4B551, 0x83D385C7,
	                        0x136C9856, 0x646BA8C0, 0xFD62F97A, 0x8A65C9EC, 0x14015C4F, 0x63066CD9,
	                        0xFA0F3D63, 0x8D080DF5, 0x3B6E20C8, 0x4C69105E, 0xD56041E4, 0xA2677172,
	                        0x3C03E4D1, 0x4B04D447, 0xD20D85FD, 0xA50AB56B, 0x35B5A8FA, 0x42B2986C,
	                        0xDBBBC9D6, 0xACBCF940, 0x32D86CE3, 0x45DF5C75, 0xDCD60DCF, 0xABD13D59,
	                        0x26D930AC, 0x51DE003A, 0xC8D75180, 0xBFD06116, 0x21B4F4B5, 0x56B3C423,
	                        0xCFBA9599, 0xB8BDA50F, 0x2802B89E, 0x5F058808, 0xC60CD9B2, 0xB10BE924,
	                        0x2F6F7C87, 0x58684C11, 0xC1611DAB, 0xB6662D3D, 0x76DC4190, 0x01DB7106,
	                        0x98D220BC, 0xEFD5102A, 0x71B18589, 0x06B6B51F, 0x9FBFE4A5, 0xE8B8D433,
	                        0x7807C9A2, 0x0F00F934, 0x9609A88E, 0xE10E9818, 0x7F6A0DBB, 0x086D3D2D,
	                        0x91646C97, 0xE6635C01, 0x6B6B51F4, 0x1C6C6162, 0x856530D8, 0xF262004E,
	                        0x6C0695ED, 0x1B01A57B, 0x8208F4C1, 0xF50FC457, 0x65B0D9C6, 0x12B7E950,
	                        0x8BBEB8EA, 0xFCB9887C, 0x62DD1DDF, 0x15DA2D49, 0x8CD37CF3, 0xFBD44C65,
	                        0x4DB26158, 0x3AB551CE, 0xA3BC0074, 0xD4BB30E2, 0x4ADFA541, 0x3DD895D7,
	                        0xA4D1C46D, 0xD3D6F4FB, 0x4369E96A, 0x346ED9FC, 0xAD678846, 0xDA60B8D0,
	                        0x44042D73, 0x33031DE5, 0xAA0A4C5F, 0xDD0D7CC9, 0x5005713C, 0x270241AA,
	                        0xBE0B1010, 0xC90C2086, 0x5768B525, 0x206F85B3, 0xB966D409, 0xCE61E49F,
	                        0x5EDEF90E, 0x29D9C998, 0xB0D09822, 0xC7D7A8B4, 0x59B33D17, 0x2EB40D81,
	                        0xB7BD5C3B, 0xC0BA6CAD, 0xEDB88320, 0x9ABFB3B6, 0x03B6E20C, 0x74B1D29A,
	                        0xEAD54739, 0x9DD277AF, 0x04DB2615, 0x73DC1683, 0xE3630B12, 0x94643B84,
	                        0x0D6D6A3E, 0x7A6A5AA8, 0xE40ECF0B, 0x9309FF9D, 0x0A00AE27, 0x7D079EB1,
	                        0xF00F9344, 0x8708A3D2, 0x1E01F268, 0x6906C2FE, 0xF762575D, 0x806567CB,
	                        0x196C3671, 0x6E6B06E7, 0xFED41B76, 0x89D32BE0, 0x10DA7A5A, 0x67DD4ACC,
	                        0xF9B9DF6F, 0x8EBEEFF9, 0x17B7BE43, 0x60B08ED5, 0xD6D6A3E8, 0xA1D1937E,
	                        0x38D8C2C4, 0x4FDFF252, 0xD1BB67F1, 0xA6BC5767, 0x3FB506DD, 0x48B2364B,
	                        0xD80D2BDA, 0xAF0A1B4C, 0x36034AF6, 0x41047A60, 0xDF60EFC3, 0xA867DF55,
	                        0x316E8EEF, 0x4669BE79, 0xCB61B38C, 0xBC66831A, 0x256FD2A0, 0x5268E236,
	                        0xCC0C7795, 0xBB0B4703, 0x220216B9, 0x5505262F, 0xC5BA3BBE, 0xB2BD0B28,
	                        0x2BB45A92, 0x5CB36A04, 0xC2D7FFA7, 0xB5D0CF31, 0x2CD99E8B, 0x5BDEAE1D,
	                        0x9B64C2B0, 0xEC63F226, 0x756AA39C, 0x026D930A, 0x9C0906A9, 0xEB0E363F,
	                        0x72076785, 0x05005713, 0x95BF4A82, 0xE2B87A14, 0x7BB12BAE, 0x0CB61B38,
	                        0x92D28E9B, 0xE5D5BE0D, 0x7CDCEFB7, 0x0BDBDF21, 0x86D3D2D4, 0xF1D4E242,
	                        0x68DDB3F8, 0x1FDA836E, 0x81BE16CD, 0xF6B9265B, 0x6FB077E1, 0x18B74777,
	                        0x88085AE6, 0xFF0F6A70, 0x66063BCA, 0x11010B5C, 0x8F659EFF, 0xF862AE69,
	                        0x616BFFD3, 0x166CCF45, 0xA00AE278, 0xD70DD2EE, 0x4E048354, 0x3903B3C2,
	                        0xA7672661, 0xD06016F7, 0x4969474D, 0x3E6E77DB, 0xAED16A4A, 0xD9D65ADC,
	                        0x40DF0B66, 0x37D83BF0, 0xA9BCAE53, 0xDEBB9EC5, 0x47B2CF7F, 0x30B5FFE9,
	                        0xBDBDF21C, 0xCABAC28A, 0x53B39330, 0x24B4A3A6, 0xBAD03605, 0xCDD70693,
	                        0x54DE5729, 0x23D967BF, 0xB3667A2E, 0xC4614AB8, 0x5D681B02, 0x2A6F2B94,
	                        0xB40BBE37, 0xC30C8EA1, 0x5A05DF1B, 0x2D02EF8D
                                   };
            int i = 0;
            // The 64-bit working value never exceeds 32 bits, because every table entry fits in 32
            // bits and the shift only moves bits down. The final cast therefore loses nothing.
            UInt64 aktcrc = (UInt64)aktcrc_pol;

            for (i = 0; i < Buf.Length; i++)
            {
                // Per byte, the low 8 bits of the CRC XOR the input byte select a table entry, and
                // that entry is XORed with the CRC shifted right by 8.
                aktcrc = crctable[(aktcrc ^ Buf[i]) & 0xFF] ^ (aktcrc >> 8);
            }

            return (UInt32)aktcrc;

        }



        /// <summary>
        /// Opens the key editor modally and passes it this form, which exposes the three public
        /// image buffers.
        /// </summary>
        private void KeyEditorbutton_Click(object sender, EventArgs e)
        {
            KeyEditorForm Window = new KeyEditorForm(this);
            Window.ShowDialog();
        }

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the buttons and labels and wires their click handlers. FPGAlabel gets
        /// no click handler, unlike the other two labels.
        /// </summary>
        private void InitializeComponent()
        {
            this.OKButton = new System.Windows.Forms.Button();
            this.CPUAFileButton = new System.Windows.Forms.Button();
            this.CPUBFileButton = new System.Windows.Forms.Button();
            this.FPGAFileButton = new System.Windows.Forms.Button();
            this.Mergebutton = new System.Windows.Forms.Button();
            this.CPUAlabel = new System.Windows.Forms.Label();
            this.CPUBlabel = new System.Windows.Forms.Label();
            this.FPGAlabel = new System.Windows.Forms.Label();
            this.KeyEditorbutton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OKButton.Location = new System.Drawing.Point(370, 194);
            this.OKButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(100, 28);
            this.OKButton.TabIndex = 8;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CPUAFileButton
            // 
            this.CPUAFileButton.Location = new System.Drawing.Point(24, 26);
            this.CPUAFileButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.CPUAFileButton.Name = "CPUAFileButton";
            this.CPUAFileButton.Size = new System.Drawing.Size(100, 28);
            this.CPUAFileButton.TabIndex = 9;
            this.CPUAFileButton.Text = "CPUA";
            this.CPUAFileButton.UseVisualStyleBackColor = true;
            this.CPUAFileButton.Click += new System.EventHandler(this.CPUAFileButton_Click);
            // 
            // CPUBFileButton
            // 
            this.CPUBFileButton.Location = new System.Drawing.Point(24, 62);
            this.CPUBFileButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.CPUBFileButton.Name = "CPUBFileButton";
            this.CPUBFileButton.Size = new System.Drawing.Size(100, 28);
            this.CPUBFileButton.TabIndex = 10;
            this.CPUBFileButton.Text = "CPUB";
            this.CPUBFileButton.UseVisualStyleBackColor = true;
            this.CPUBFileButton.Click += new System.EventHandler(this.CPUBFileButton_Click);
            // 
            // FPGAFileButton
            // 
            this.FPGAFileButton.Location = new System.Drawing.Point(24, 98);
            this.FPGAFileButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.FPGAFileButton.Name = "FPGAFileButton";
            this.FPGAFileButton.Size = new System.Drawing.Size(100, 28);
            this.FPGAFileButton.TabIndex = 11;
            this.FPGAFileButton.Text = "FPGA";
            this.FPGAFileButton.UseVisualStyleBackColor = true;
            this.FPGAFileButton.Click += new System.EventHandler(this.FPGAFileButton_Click);
            // 
            // Mergebutton
            // 
            this.Mergebutton.Location = new System.Drawing.Point(24, 134);
            this.Mergebutton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Mergebutton.Name = "Mergebutton";
            this.Mergebutton.Size = new System.Drawing.Size(100, 28);
            this.Mergebutton.TabIndex = 12;
            this.Mergebutton.Text = "Merge/Save";
            this.Mergebutton.UseVisualStyleBackColor = true;
            this.Mergebutton.Click += new System.EventHandler(this.Mergebutton_Click);
            // 
            // CPUAlabel
            // 
            this.CPUAlabel.AutoSize = true;
            this.CPUAlabel.Location = new System.Drawing.Point(132, 32);
            this.CPUAlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.CPUAlabel.Name = "CPUAlabel";
            this.CPUAlabel.Size = new System.Drawing.Size(75, 17);
            this.CPUAlabel.TabIndex = 13;
            this.CPUAlabel.Text = "CPU A File";
            this.CPUAlabel.Click += new System.EventHandler(this.CPUAlabel_Click);
            // 
            // CPUBlabel
            // 
            this.CPUBlabel.AutoSize = true;
            this.CPUBlabel.Location = new System.Drawing.Point(132, 68);
            this.CPUBlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.CPUBlabel.Name = "CPUBlabel";
            this.CPUBlabel.Size = new System.Drawing.Size(75, 17);
            this.CPUBlabel.TabIndex = 14;
            this.CPUBlabel.Text = "CPU B File";
            this.CPUBlabel.Click += new System.EventHandler(this.CPUBlabel_Click);
            // 
            // FPGAlabel
            // 
            this.FPGAlabel.AutoSize = true;
            this.FPGAlabel.Location = new System.Drawing.Point(132, 104);
            this.FPGAlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.FPGAlabel.Name = "FPGAlabel";
            this.FPGAlabel.Size = new System.Drawing.Size(71, 17);
            this.FPGAlabel.TabIndex = 15;
            this.FPGAlabel.Text = "FPGA File";
            // 
            // KeyEditorbutton
            // 
            this.KeyEditorbutton.Location = new System.Drawing.Point(24, 170);
            this.KeyEditorbutton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.KeyEditorbutton.Name = "KeyEditorbutton";
            this.KeyEditorbutton.Size = new System.Drawing.Size(100, 28);
            this.KeyEditorbutton.TabIndex = 16;
            this.KeyEditorbutton.Text = "Key Editor";
            this.KeyEditorbutton.UseVisualStyleBackColor = true;
            this.KeyEditorbutton.Click += new System.EventHandler(this.KeyEditorbutton_Click);
            // 
            // MergeFileForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(483, 235);
            this.Controls.Add(this.KeyEditorbutton);
            this.Controls.Add(this.FPGAlabel);
            this.Controls.Add(this.CPUBlabel);
            this.Controls.Add(this.CPUAlabel);
            this.Controls.Add(this.Mergebutton);
            this.Controls.Add(this.FPGAFileButton);
            this.Controls.Add(this.CPUBFileButton);
            this.Controls.Add(this.CPUAFileButton);
            this.Controls.Add(this.OKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "MergeFileForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Merge Firmware Files";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
