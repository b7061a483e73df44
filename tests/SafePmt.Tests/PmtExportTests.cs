using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SafePmt.Model;
using SafePmt.Model.Helpers;
using SafePmt.Model.Normalization;
using Xunit;

namespace SafePmt.Tests
{
    public class PmtExportTests
    {
        [Fact]
        public void PmtFileIsReadBack()
        {
            // Range 0..9 and byte offset 4 must all come back after the file is read, so the
            // export has to keep the limits and the offset table, not just the value.
            var speed = new PmtExportablePropertyNumeric<int?> { Id = "p1", OriginalValue = 5, UserMinValue = 0, UserMaxValue = 9, PMTOffsetTable = new PmtOffsetTable { Name = "t", ByteOffset = 4 } };
            Assert.True(speed.TrySetCustomValue((int?)7));
            var on = new PmtExportablePropertyBoolean { Id = "p2", ValueBool = true };
            var mode = new PmtExportablePropertyEnum { Id = "p3", ValueEnum = "A", Values = new List<string> { "A", "B" } };
            Assert.True(mode.TrySetCustomValue("B"));
            var data = new PmtData(new List<PmtExportableSheet> {
                new PmtExportableSheet("n1", "Sheet 1", new List<PmtExportableLogicalElement> {
                    new PmtExportableLogicalElement("lib", "m1", "Axis", new List<PmtExportableProperty> { speed, on, mode }) }) });

            // The file is deleted before the asserts run, so a failing assert does not leave it in
            // the temp folder.
            var path = Path.GetTempFileName();
            data.ToPmtFile(path);
            PmtData read;
            using (var f = File.OpenRead(path))
                read = (PmtData)new XmlSerializer(typeof(PmtData)).Deserialize(f);
            File.Delete(path);

            var props = read.ExportableProperties;
            Assert.Equal(3, props.Count);
            // Properties keep both their order and their concrete generic type through the round
            // trip.
            var readSpeed = Assert.IsType<PmtExportablePropertyNumeric<int?>>(props[0]);
            Assert.Equal(7, readSpeed.CustomValue);
            Assert.Equal(9, readSpeed.UserMaxValue);
            Assert.Equal(4, readSpeed.PMTOffsetTable.ByteOffset);
            var readOn = Assert.IsType<PmtExportablePropertyBoolean>(props[1]);
            Assert.True(readOn.ValueBool);
            // A property that was never given a custom value reads back with IsCustomValueProvided
            // still null.
            Assert.Null(readOn.IsCustomValueProvided);
            Assert.Equal("B", Assert.IsType<PmtExportablePropertyEnum>(props[2]).CustomValue);
        }

        [Fact]
        public void CustomValueOfWrongTypeIsRefused()
        {
            // TrySetCustomValue checks the runtime type. An int is refused by a double? property,
            // and the refusal leaves IsCustomValueProvided null. Null is accepted by the nullable
            // numeric and counts as provided. The boolean refuses null, and the string refuses an
            // int.
            var d = new PmtExportablePropertyNumeric<double?>();
            Assert.False(d.TrySetCustomValue(3));
            Assert.Null(d.IsCustomValueProvided);
            Assert.True(d.TrySetCustomValue(null));
            Assert.True(d.IsCustomValueProvided);
            Assert.False(new PmtExportablePropertyBoolean().TrySetCustomValue(null));
            Assert.False(new PmtExportablePropertyString().TrySetCustomValue(1));
        }

        [Fact]
        public void SheetsAfterTheFirstAndTheSheetNodeAreNotExported()
        {
            // Only the first sheet is exported. Within it, the element whose first argument equals
            // the sheet's first argument ("n1") is skipped, so only "own" remains.
            var p = new PmtExportableProperty { Id = "own" };
            var data = new PmtData(new List<PmtExportableSheet> {
                new PmtExportableSheet("n1", "s", new List<PmtExportableLogicalElement> {
                    new PmtExportableLogicalElement("n1", "m0", "Sheet node", new List<PmtExportableProperty> { new PmtExportableProperty { Id = "node" } }),
                    new PmtExportableLogicalElement("lib", "m1", "e", new List<PmtExportableProperty> { p }) }),
                new PmtExportableSheet("n2", "t", new List<PmtExportableLogicalElement> {
                    new PmtExportableLogicalElement("lib", "m2", "e", new List<PmtExportableProperty> { new PmtExportableProperty() }) }) });
            Assert.Equal(new[] { p }, data.ExportableProperties);
        }

        [Fact]
        public void NormalizationDataRoundTrips()
        {
            // The asserts read the definition arguments back as ClassID 255, Offset 8 and
            // BitLength 16.
            var data = new NormalizationData(
                new List<NormalizationVariable> { new NormalizationVariable { Name = "v", Formula = "x*2" } },
                new List<NormalizationDefinition> { new NormalizationDefinition("d", 1, 2, 255, 8, 16) });
            var serializer = new XmlSerializer(typeof(NormalizationData));
            var sw = new StringWriter();
            serializer.Serialize(sw, data);
            // ClassID is written as four hex digits, so 255 becomes "0x00FF". Reading it back must
            // parse this form.
            Assert.Contains("ClassID=\"0x00FF\"", sw.ToString());

            var read = (NormalizationData)serializer.Deserialize(new StringReader(sw.ToString()));
            Assert.Equal("x*2", read.Variables[0].Formula);
            var def = read.Definitions[0];
            Assert.Equal(255, def.ClassID);
            Assert.Equal(8, def.Offset);
            Assert.Equal(16, def.BitLength);
        }
    }
}
