using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using PrilaVo.Core;
using Xunit;

namespace PrilaVo.Tests
{
    public class ImporterTests
    {
        // A device whose slot allows module 6202 by ident, plus module 7000 that no slot names.
        const string Esi = @"<EtherCATInfo><Vendor><Id>#x0000001A</Id></Vendor><Descriptions>
<Devices><Device><Type ProductCode='#x00001234' RevisionNo='#x00020000'>Drive</Type><Name>Drive A</Name>
<Slots><Slot><Name>S1</Name><ModuleIdent>#x00006202</ModuleIdent></Slot></Slots></Device></Devices>
<Modules>
<Module Crc32='#x11111111'><Type ModuleIdent='#x00006202' ModuleClass='Safe'>Safe A</Type><Name>Safe A</Name>
<RxPdo><Entry><Index>#xE600</Index><BitLen>8</BitLen><Name>FSoE Command</Name><DataType>USINT</DataType></Entry>
<Entry><Index>#x6640</Index><BitLen>1</BitLen><Name>STO</Name><DataType>BOOL</DataType></Entry>
<Entry><Index>#x0</Index><BitLen>15</BitLen></Entry></RxPdo>
<TxPdo><Entry><Index>#xE700</Index><BitLen>8</BitLen><Name>FSoE Command</Name><DataType>USINT</DataType></Entry>
<Entry><Index>#x6641</Index><BitLen>1</BitLen><Name>SS1 active</Name><DataType>BOOL</DataType></Entry>
<Entry><Index>#x0</Index><BitLen>15</BitLen></Entry></TxPdo>
<SafetyParaMapping><Entry><BitLen>16</BitLen></Entry><Entry><BitLen>16</BitLen></Entry><Entry><BitLen>16</BitLen></Entry><Entry><BitLen>32</BitLen></Entry></SafetyParaMapping>
</Module>
<Module Crc32='#x22222222'><Type ModuleIdent='#x00007000'>Other</Type><Name>Other</Name>
<TxPdo><Entry><Index>#xE700</Index><BitLen>8</BitLen><Name>FSoE Command</Name><DataType>USINT</DataType></Entry>
<Entry><Index>#x6650</Index><BitLen>32</BitLen><Name>Position</Name><DataType>DINT</DataType></Entry>
<Entry><Index>#x6651</Index><BitLen>16</BitLen><Name>Speed</Name><DataType>INT</DataType></Entry></TxPdo></Module>
<Module><Type ModuleIdent='#x00006202'>No crc</Type><Name>No crc</Name></Module>
</Modules></Descriptions></EtherCATInfo>";

        /// <summary>
        /// Each call writes its own temp file. newSlave decides whether modules that no slot names
        /// are listed too.
        /// </summary>
        static LORRITORModel Load(bool newSlave, string text = Esi)
        {
            string path = Path.Combine(Path.GetTempPath(), "importer-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, text);
            return new LORRITORModel(path, "esi.xml", "EtherCATInfo", newSlave);
        }

        [Fact]
        public void ImporterWindowOpensAndListsTheDeviceModulesOfAnEsi()
        {
            using (LORRITORForm form = new LORRITORForm(null))
            {
                Assert.Equal("LORRITOR import", form.Text);
                // A fresh form does not allow import.
                Assert.False(form.ImportLORRITORButton.Enabled);
            }
            LORRITORModel model = Load(true);
            TreeNode group = model.ModulesGroups.Single();
            Assert.Equal("Drive A", group.Text);
            Module module = (Module)group.Nodes.Cast<TreeNode>().Single().Tag;
            Assert.Equal("Safe A", module.XmlModule.Element("Name").Value);
            // The vendor id #x0000001A comes out as decimal 26, while the product code and
            // revision keep their source text.
            Assert.Equal(new[] { "26", "#x00001234", "#x00020000" }, new[] { module.VendorId, module.ProductCode, module.Revision });
            Assert.Equal(new[] { "#x00006202" }, module.SiblingsModuleIdents.ToArray());
            // Safe data without the FSoE frame: 16 bits each way, and the entries after the first three parameters.
            Assert.Equal(new[] { 2, 2, 4 }, new[] { module.LengthIn, module.LengthOut, module.Appparalength });
            // 8 + 1 + 15 = 24 bits less the 8-bit FSoE command leaves 16 bits, which is 2 bytes.
            // The fourth parameter's 32 bits are 4 bytes. MACAdresse drops the leading zeros:
            // #x00006202 becomes 0x6202.
            Assert.Equal("0x6202", module.MACAdresse);
            // The safe module has no position or speed entry, so only None is offered.
            Assert.Equal(new[] { "None" }, module.SpeedOrPositionArray);
        }

        [Fact]
        public void ExistingSlaveAlsoListsModulesNoSlotNames()
        {
            // With false the file name becomes an extra group for the modules that no slot names.
            Assert.Equal(new[] { "Drive A", "esi.xml" }, Load(false).ModulesGroups.Select(g => g.Text).ToArray());
            Module other = Load(false).AllModules.Single(m => m.ModuleIdent == "#x00007000");
            // The unslotted module has no device, so it has no product code.
            Assert.Null(other.ProductCode);
            // The FSoE Command entry is not offered; the named 32- and 16-bit entries are.
            Assert.Equal(new[] { "None", "Position", "Speed" }, other.SpeedOrPositionArray);
            // A new slave keeps only the slotted module with a Crc32; the module without one is
            // not counted.
            Assert.Equal(1, Load(true).AllModules.Count());
        }

        [Fact]
        public void ParameterTypeAndDefaultComeFromTheModulesOwnDictionary()
        {
            // Object 8000:01 is typed through DT8000 as the enumeration DT_Mode; its default is stored little-endian.
            string esi = Esi.Replace("<SafetyParaMapping>", @"<Profile><Dictionary><DataTypes>
<DataType><Name>DT8000</Name><SubItem><SubIdx>1</SubIdx><Name>Mode</Name><Type>DT_Mode</Type></SubItem></DataType>
<DataType><Name>DT_Mode</Name><BaseType>USINT</BaseType><EnumInfo><Text>Off</Text><Enum>0</Enum></EnumInfo><EnumInfo><Text>On</Text><Enum>1</Enum></EnumInfo></DataType>
</DataTypes><Objects><Object><Index>#x8000</Index><Name>Parameters</Name><Info>
<SubItem><Name>SubIndex 000</Name><Info><DefaultData>01</DefaultData></Info></SubItem>
<SubItem><Name>Mode</Name><Info><DefaultData>0100</DefaultData></Info></SubItem></Info></Object></Objects></Dictionary></Profile>
<SafetyParaMapping SRA_Parameter='1'><Entry><Index>#x8000</Index><SubIndex>1</SubIndex><BitLen>16</BitLen><Name>Mode</Name><DataType>UINT</DataType></Entry>");
            Module module = Load(true, esi).AllModules.Single();
            XElement mode = module.getDefProperties().Single();
            Assert.Equal("PropertyEnum", mode.Name.LocalName);
            Assert.Equal(new[] { "Off", "On" }, mode.Descendants("Value").Select(v => v.Attribute("DisplayName").Value).ToArray());
            // DefaultData 0100 is read little-endian as bytes 01 00, which gives 1.
            Assert.Equal("1", mode.Element("DefaultValue").Value);
        }

        [Fact]
        public void ModuleIdentsAreHexWithPrefixElseDecimal()
        {
            // The #x and 0x prefixes mean hex, in either case. Without a prefix the text is
            // decimal, so 131072 is not read as hex, and null gives 0.
            Assert.Equal(0x6202, LORRITORModel.parseModuleIdent("#x00006202"));
            Assert.Equal(0x1A, LORRITORModel.parseModuleIdent("0x1a"));
            Assert.Equal(131072, LORRITORModel.parseModuleIdent("131072"));
            Assert.Equal(0, LORRITORModel.parseModuleIdent(null));
        }

        [Fact]
        public void FileWithAnotherRootGivesNoTemplate()
        {
            // A wrong root gives no template and no groups, without throwing.
            LORRITORModel model = Load(true, "<Other/>");
            Assert.Null(model.LORRITORTemplate);
            Assert.Empty(model.ModulesGroups);
        }
    }
}
