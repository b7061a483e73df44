using System.Linq;
using System.Text;
using DranoVex.Common.TocParser.Conversion;
using DranoVex.Common.TocParser.Exceptions;
using DranoVex.Common.TocParser.Model;
using Xunit;

public class TocReaderTests
{
    static TocBinFileOrigin Read(byte[] image)
    {
        var reader = new TocReader();
        reader.Init(image, Encoding.UTF8.GetBytes(TocImage.StructureXml));
        return reader.TocBinFile;
    }

    [Fact]
    public void ReadsConfigurationDevicesAndStructFields()
    {
        byte[] image = TocImage.Sample();
        ITocEntry config = Read(image).Entries.Single();

        Assert.IsType<ConfigEntry>(config);
        Assert.Equal((ushort)0x1000, config.ClassId);
        Assert.Equal(new ushort?[] { 1, 2 }, config.Children.Select(c => c.ClassId));
        Assert.IsType<TocDeviceMaster>(config.Children[0]);
        Assert.IsType<TocDeviceSlave>(config.Children[1]);

        ITocEntry master = config.Children[0];
        var psc1 = master.Children.Single(c => c.ClassId == 0x7020 && c.DataIndex == 1);
        var limit = (TocEntryStructFieldUshort)psc1.Children.Single(f => f.Name == "Limit");
        Assert.Equal(40, limit.Value);
        Assert.Equal(30, image[psc1.ReaderOffset]);
        Assert.Equal(psc1.ReaderOffset + 2, limit.ReaderOffset);
        Assert.Equal(master.ReaderOffset, master.Head.ReaderOffset);
        Assert.Equal(48, master.Head.Binary.DataOffset);

        var lines = config.GetStringComposition("");
        Assert.Contains("Configuration.Master device.PSC_TYP.DATA[1].Limit = 0x0028", lines);
    }

    [Fact]
    public void EntriesWithoutDefinitionAreUnknownOncePerElement()
    {
        ITocEntry config = Read(TocImage.Sample()).Entries.Single();

        var unknown = config.GetUnknownEntries();
        Assert.Equal(2, unknown.Count);
        Assert.All(unknown, u => Assert.Equal((ushort)0x4040, u.ClassId));
        Assert.Equal(58, unknown[1].Binary.Length);
        Assert.Equal(unknown[0].OffsetInFile + 58, unknown[1].OffsetInFile);
    }

    [Fact]
    public void AnImageWithoutHeadIsRejected()
    {
        byte[] image = TocImage.Sample();
        image[0] = 0;
        image[1] = 0x20;
        Assert.Throws<ParseException>(() => Read(image));
    }
}
