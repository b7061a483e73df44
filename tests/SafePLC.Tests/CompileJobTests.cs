using System;
using System.Collections.Generic;
using SafePLC.Core.Compiler;
using SafePLC.Core.Configuration;
using Xunit;
using TocHead = SafePLC.Core.Configuration.Toc.TocHead;

namespace SafePLC.Tests
{
    public class CompileJobTests
    {
        [Fact]
        public void CompiledTocHeadCarriesTheTocChecksumOfItsEntriesAndData()
        {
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
            Assert.True(head.AddTocElement("", "S", 0x1001, 2, structures, ref error), error);
            Assert.True(head.WriteData("ENTRY[0x1001].DATA[1].S.Value", 0x12345678, ref error), error);

            var image = new byte[head.GetSize()];
            Assert.True(head.FillData(0, image, ref error), error);

            uint crc = BitConverter.ToUInt32(image, 12);
            Assert.Equal((uint)TocExtractor.TocHead.CreateCRC_TOC(image, 32, image.Length - 32), crc);
            Assert.Equal(crc, head.Crc);
        }

        [Fact]
        public void PmtConfigurationListsItsSlotsInIndexOrderUnderTheirChecksum()
        {
            var helper = CompilationHelper.NewInstance();
            helper.AddConfigurationValue(2, 16, -5);
            helper.AddConfigurationValue(1, 32, 1000);
            helper.AddConfigurationValue(0, 32, 7);
            helper.AddConfigurationValue(1, 32, 1001);
            helper.SetConfigurationCRC();

            byte[] config = helper.GetPMTConfig();

            Assert.Equal(12 + 3 * 8, config.Length);
            Assert.Equal(3, BitConverter.ToInt16(config, 4));
            Assert.Equal((uint)TocExtractor.TocHead.CreateCRC_TOC(config, 12, config.Length - 12), BitConverter.ToUInt32(config, 8));
            Assert.Equal(new short[] { 0, 1, 2 }, new[] { BitConverter.ToInt16(config, 12), BitConverter.ToInt16(config, 20), BitConverter.ToInt16(config, 28) });
            Assert.Equal(1001, BitConverter.ToInt32(config, 24));
            Assert.Equal(-5, BitConverter.ToInt32(config, 32));

            helper.ClearPMT();
            Assert.Equal(12, helper.GetPMTConfig().Length);
        }
    }
}
