using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Compiler;
using SafePLC.Core.Configuration;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using Xunit;
using TocHead = SafePLC.Core.Configuration.Toc.TocHead;

namespace SafePLC.Tests
{
    public class CompileJobTests
    {
        [Fact]
        public void CompiledTocHeadCarriesTheTocChecksumOfItsEntriesAndData()
        {
            // S is 6 bytes: an int at offset 0 and a ushort at offset 4.
            var structures = new Dictionary<string, Dictionary<string, CfgProperty2>>
            {
                ["S"] = new Dictionary<string, CfgProperty2>
                {
                    ["S.Value"] = new CfgProperty2 { Offset = 0, Size = 4, TypeString = "int" },
                    ["S.Flags"] = new CfgProperty2 { Offset = 4, Size = 2, TypeString = "ushort" }
                }
            };
            var head = new TocHead(0x0100);
            string error = "";
            // Entry 0x1001 holds 2 elements of S, so DATA[1] is the second one.
            Assert.True(head.AddTocElement("", "S", 0x1001, 2, structures, ref error), error);
            Assert.True(head.WriteData("ENTRY[0x1001].DATA[1].S.Value", 0x12345678, ref error), error);

            var image = new byte[head.GetSize()];
            Assert.True(head.FillData(0, image, ref error), error);

            // The checksum sits at byte 12 of the image and covers everything after the first 32
            // bytes. FillData also stores it in Crc.
            uint crc = BitConverter.ToUInt32(image, 12);
            Assert.Equal((uint)TocExtractor.TocHead.CreateCRC_TOC(image, 32, image.Length - 32), crc);
            Assert.Equal(crc, head.Crc);
        }

        [Fact]
        public void TocEntryWritesAUintValueAndRefusesAValueOutOfItsFieldsRange()
        {
            var structures = new Dictionary<string, Dictionary<string, CfgProperty2>>
            {
                ["S"] = new Dictionary<string, CfgProperty2>
                {
                    ["S.Flags"] = new CfgProperty2 { Offset = 0, Size = 2, TypeString = "USHORT" },
                    ["S.Level"] = new CfgProperty2 { Offset = 2, Size = 2, TypeString = "short" }
                }
            };
            var head = new TocHead(0x0100);
            string error = "";
            Assert.True(head.AddTocElement("", "S", 0x1001, 1, structures, ref error), error);

            // GetData is the entry's live buffer: the write below shows up in it.
            byte[] data = head.FindEntryRecursive(0x1001).GetData;
            // The type name is matched in capitals too, and 500 fits a ushort.
            Assert.True(head.WriteData("ENTRY[0x1001].DATA[0].S.Flags", 500u, ref error), error);
            Assert.Equal(500, BitConverter.ToUInt16(data, 0));
            // 40000 is above the short maximum of 32767. The write is refused and the field stays
            // 0.
            Assert.False(head.WriteData("ENTRY[0x1001].DATA[0].S.Level", 40000, ref error));
            Assert.Equal(0, BitConverter.ToInt16(data, 2));
        }

        [Fact]
        public void AnOffsetMarkedWithHIsReadAsHex()
        {
            var structures = new Dictionary<string, Dictionary<string, CfgProperty2>>();
            string error = "";
            Assert.True(ConfigurationParser2.ParseStructureDefinitions(
                System.Xml.Linq.XElement.Parse("<Structures><S Struct=\"1\"><Value Offset=\"1Ah\" ByteSize=\"2\" Type=\"USHORT\" /></S></Structures>"), structures, ref error), error);

            // The trailing h marks hex: 1Ah is 0x1A, which is 26.
            Assert.Equal(26, structures["S"].Values.Single().Offset);
        }

        [Fact]
        public void PmtConfigurationListsItsSlotsInIndexOrderUnderTheirChecksum()
        {
            var helper = CompilationHelper.NewInstance();
            // Four values go to slots 2, 1, 0, 1. The second value for slot 1 replaces the first,
            // leaving three slots.
            helper.AddConfigurationValue(2, 16, -5);
            helper.AddConfigurationValue(1, 32, 1000);
            helper.AddConfigurationValue(0, 32, 7);
            helper.AddConfigurationValue(1, 32, 1001);
            helper.SetConfigurationCRC();

            byte[] config = helper.GetPMTConfig();

            // The layout is a 12-byte header (count at byte 4, checksum at byte 8 over all bytes
            // after the header), then 8 bytes per slot: the index at +0 and the value at +4. Slot
            // 1's value is at 12 + 8 + 4 = 24.
            Assert.Equal(12 + 3 * 8, config.Length);
            Assert.Equal(3, BitConverter.ToInt16(config, 4));
            Assert.Equal((uint)TocExtractor.TocHead.CreateCRC_TOC(config, 12, config.Length - 12), BitConverter.ToUInt32(config, 8));
            Assert.Equal(new short[] { 0, 1, 2 }, new[] { BitConverter.ToInt16(config, 12), BitConverter.ToInt16(config, 20), BitConverter.ToInt16(config, 28) });
            Assert.Equal(1001, BitConverter.ToInt32(config, 24));
            Assert.Equal(-5, BitConverter.ToInt32(config, 32));

            // After clearing, only the 12-byte header is left.
            helper.ClearPMT();
            Assert.Equal(12, helper.GetPMTConfig().Length);
        }

        // A script's StoreData into a named variable, with no path, appends the bytes of its
        // parameter to that variable; the first one finds it empty, as parsing the script left it.
        [Fact]
        public void StoreDataAppendsTheBytesOfEachParameterToItsVariable()
        {
            var inputs = new Dictionary<string, object>();
            string error = "";
            BaseCode code = BaseCode.Parse(System.Xml.Linq.XDocument.Parse(
                "<Code><StoreData To=\"Data\" Path=\"\" Parameter=\"7\"/><StoreData To=\"Data\" Path=\"\" Parameter=\"200\"/></Code>").Root,
                inputs, ref error, null);
            inputs["ConfigurationMapping"] = new ConfigurationMapping(new Dictionary<string, CfgProperty2>(), "cfg");

            code.Evaluate(inputs, null, null, ref error);

            // Each parameter is stored as one byte: 7, then 200.
            Assert.Equal(new byte[] { 7, 200 }, inputs["Data"]);
        }
    }

    /// <summary>
    /// The compile command's work behind its hardlock check, on a project made with the test
    /// library's master (configurations Toc and Plc) and blocks AND (E.1 and E.2 to Out) and OUT
    /// (In to A.1).
    /// </summary>
    [Collection("UndoRoot")]
    public class CompileCommandTests : IDisposable
    {
        private readonly string _libraryPath;

        public CompileCommandTests()
        {
            CoreSession.Enter();
            // The library path is saved here so that Dispose can restore it.
            _libraryPath = AppInfo.PathSettings.LibraryNewDocumentFullPath;
        }

        public void Dispose()
        {
            // The other tests go on with a new document of the library they began with.
            AppInfo.PathSettings.LibraryNewDocumentFullPath = _libraryPath;
            Commands.NewDocumentCommand.TryExecute(null);
            CoreSession.Leave();
        }

        [Fact]
        public void ConnectedBlocksCompileIntoTheProgramAndTocOfTheMaster()
        {
            SheetVM sheet;
            LogicalDeviceVM master = NewProject(out sheet, "ID_Block_And", "ID_Block_Out");
            var connectors = sheet.GetAllDescendantsAs<VisualConnectorVM>().ToList();
            Assert.NotNull(sheet.ConnectionManagerVM.CreateConnection(connectors.Single(c => !c.IsInput), connectors.Single(c => c.IsInput)));

            InlineCompilerResult result;
            string status = Compile(master, out result);

            Assert.False(result.ErrorOccured, result.Text);
            Assert.True(string.IsNullOrEmpty(status), status);
            // Plc_len 5, then OpCode, OperandCode, BitAddress, DeviceAddress, Index of LD E.1,
            // AND E.2, ST MX.1 (the connection), LD MX.1, ST A.1; Index counts down to 1.
            Assert.Equal(new byte[] { 5, 0, 1, 1, 1, 0, 0, 5, 2, 1, 2, 0, 0, 4, 3, 3, 1, 0, 0, 3, 1, 3, 1, 0, 0, 2, 3, 2, 1, 0, 0, 1 },
                master.ModelAsLogicalDeviceM.DeviceConfiguration["Plc"]);
            byte[] toc = master.ModelAsLogicalDeviceM.DeviceConfiguration["Toc"];
            Assert.Equal((uint)TocExtractor.TocHead.CreateCRC_TOC(toc, 32, toc.Length - 32), BitConverter.ToUInt32(toc, 12));
            // The TOC checksum follows the same rule as in the TocHead test: it is at byte 12 and
            // covers everything after the first 32 bytes.
            Assert.Equal(7, BitConverter.ToInt32(toc, 42)); // the master's IDP_Device_Id in its entry
        }

        [Fact]
        public void AnUnconnectedRequiredInputFailsTheCompilation()
        {
            SheetVM sheet;
            LogicalDeviceVM master = NewProject(out sheet, "ID_Block_Out");

            InlineCompilerResult result;
            Compile(master, out result);

            Assert.True(result.ErrorOccured);
            // The message carries the resource key of the text.
            Assert.Contains("IDS_Error_Connector_Not_Connected", result.Text);
        }

        private static int[] Ints(byte[] data)
        {
            // The bytes are read as consecutive 4-byte ints. A remainder shorter than 4 bytes is
            // dropped.
            return Enumerable.Range(0, data.Length / 4).Select(i => BitConverter.ToInt32(data, i * 4)).ToArray();
        }

        // A table property is sent as its cells back to back, as many rows as asked for: the last
        // cell is sent too, in the plain and in the PRF layout.
        [Fact]
        public void TableDataHoldsTheLastCellOfTheRequestedRows()
        {
            // One column with default 5 and two rows give the two cells 5 and 5. The last one must
            // be sent too.
            var table = new Table(new[] { new ColumnDefinition { DefaultValue = 5 } }, 2);
            table.AddRow();
            table.AddRow();

            Assert.Equal(new[] { 5, 5 }, Ints(table.GetData(2)));
            Assert.Equal(new[] { 5, 5 }, Ints(table.GetPRFTableData(2)));
        }

        // A table of text cells sends each cell as a value of its column's type.
        [Fact]
        public void TextTableDataHoldsTheValuesOfItsCells()
        {
            // The text cells are sent as ints, because that is the type of their column's default.
            var table = new TableString(new[] { new ColumnDefinition { DefaultValue = 5 } }, 2);
            table.AddRow();
            table.AddRow();

            Assert.Equal(new[] { 5, 5 }, Ints(table.GetData(2)));
            Assert.Equal(new[] { 5, 5 }, Ints(table.GetPRFTableData(2)));
        }

        [Fact]
        public void APmtValueIsMergedIntoTheLastValueWrittenToItsPath()
        {
            var mapping = new ConfigurationMappingToc(new Dictionary<string, CfgProperty2>(), "toc");
            mapping.StructureDefinitions = new Dictionary<string, Dictionary<string, CfgProperty2>>
            {
                ["S"] = new Dictionary<string, CfgProperty2> { ["S.Value"] = new CfgProperty2 { Offset = 0, Size = 4, TypeString = "int" } }
            };
            // The head entry is added before the entry that holds S.
            mapping.AddTocElement("", TocHead.HeadStructureType, 0x0100, 1);
            mapping.AddTocElement("", "S", 0x1001, 1);
            string error = "";
            const string path = "ENTRY[0x1001].DATA[0].S.Value";
            // Only the last of the three writes, 0x30, remains.
            foreach (int value in new[] { 0x10, 0x20, 0x30 })
                mapping.SetPropertyValue(null, path, value, ref error);
            // the parameter tool's value takes the lowest 4 bits
            mapping.SetPMTPropertyValue(path, 0x5, 4);

            byte[] toc;
            Assert.True(mapping.CompileTocArray(out toc, null, ref error), error);
            // The low 4 bits of 0x30 are zero and are replaced by 5, which gives 0x35.
            Assert.Equal(0x35, BitConverter.ToInt32(mapping.GetTocEntry("S").GetData, 0));
        }

        [Fact]
        public void AnInputOfTheMasterWithoutSuchAPropertyKeepsItsGivenValue()
        {
            SheetVM sheet;
            LogicalDeviceVM master = NewProject(out sheet);

            // A name the master has no property for leaves the given value unchanged.
            var result = SafePLC.Core.Compiler.LORRITOR.LORRITORCompiler.evaluateInputs(
                new Dictionary<string, object> { ["Device[0].IDP_Not_There"] = 7 }, master);

            Assert.Equal(7, result["Device[0].IDP_Not_There"]);
        }

        /// <summary>A new document with the test master on the network and the blocks on its functional sheet.</summary>
        private static LogicalDeviceVM NewProject(out SheetVM sheet, params string[] blocks)
        {
            // New documents use the Compile library of the test library path. Dispose puts the
            // former one back.
            PropertiesProvider.LibraryNewDocumentFullPath = Path.Combine(CoreSession.TestLibraryPath, "Compile");
            Assert.True(Commands.NewDocumentCommand.TryExecute(null));
            DocumentVM doc = CoreSession.Main.DocVM;
            doc.GetSchemeChildByType(SchemeTypeM.Network).ChildrenVMReadOnly.OfType<SheetVM>().First().DoLibraryDrop("ID_Dev_Test", new Point(100, 100)).ToList();
            sheet = doc.GetSchemeChildByType(SchemeTypeM.Functional).ChildrenVMReadOnly.OfType<SheetVM>().First();
            for (int i = 0; i < blocks.Length; i++)
                sheet.DoLibraryDrop(blocks[i], new Point(100 + 300 * i, 100)).ToList();
            // The project must have exactly one master device.
            return doc.LogicalTreeVM.RealMasterDevicesVM.Single();
        }

        /// <summary>What CompileCommand does for a master after its hardlock check (no slot defragmentation: the project has no resources).</summary>
        private static string Compile(LogicalDeviceVM master, out InlineCompilerResult forLogic)
        {
            string status = null;
            // Status collects any error text, and null or empty means success.
            var configurationMgr = new ConfigurationMgr(master, null, ref status);
            Assert.True(string.IsNullOrEmpty(status), status);
            // The configuration is reset before it is prepared, as the command does.
            configurationMgr.ResetConfiguration(master);
            Assert.True(configurationMgr.OpCodeCompiler.PrepareConfiguration(master, configurationMgr, ref status), status);
            forLogic = new InlineCompilerResult();
            forLogic.Initialize(CoreSession.Main.DocVM);
            var assemblerResults = new InlineCompilerResult();
            assemblerResults.Initialize(CoreSession.Main.DocVM);
            SchemeCompiler.GetCompilerResult(configurationMgr, master, forLogic, assemblerResults);
            // The configuration is written only when the logic compiled. Otherwise status stays
            // null and the caller checks the result instead.
            if (!forLogic.ErrorOccured)
                Assert.True(configurationMgr.Write(master, forLogic.Text, null, ref status), status);
            return status;
        }
    }
}
