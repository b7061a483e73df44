using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zip;
using SafePmt.Model;
using SafePmt.Model.Helpers;

/// <summary>
/// Writes a .pmt2 package with one int property (500, bounds 0..1000) on field Limit of PSC
/// element 1 (also compiled into SafePmt.Application.Core.Tests).
/// </summary>
static class PmtPackage
{
    public static string Write(string dir, ushort entryClassId = 0x7020, string normalization = "", string variables = "")
    {
        // IsCustomValueProvided makes 500, not OriginalValue 40, the value the tests read.
        // SetValue checks against the user bounds 0 and 1000.
        var property = new PmtExportablePropertyNumeric<int?>
        {
            Id = "IDP_Limit", ExportableName = "Limit", OriginalValue = 40, UserMinValue = 0, UserMaxValue = 1000,
            CustomValue = 500, IsCustomValueProvided = true,
            PMTOffsetTable = new PmtOffsetTable { TOCIndex = 1, EntryClassID = entryClassId, EntryIndex = 1, ByteOffset = 2, Encoding = 16, Normalization = normalization }
        };
        var sheet = new PmtExportableSheet { Name = "Sheet", NodeId = "Node", LogicalElements = new List<PmtExportableLogicalElement>
            { new PmtExportableLogicalElement("Lib", "PSC1", "PSC", new List<PmtExportableProperty> { property }) } };
        string path = Path.Combine(dir, "test.pmt2");
        using (var zip = new ZipFile())
        {
            // The metadata is written as UTF-16, and the other text entries as UTF-8.
            zip.AddEntry("PMTMetaDataView.xml", Encoding.Unicode.GetBytes(new PmtData(new List<PmtExportableSheet> { sheet }).PmtToString()));
            zip.AddEntry("Configuration.toc", TocImage.Sample());
            zip.AddEntry("StructureDefinition.xml", Encoding.UTF8.GetBytes(TocImage.StructureXml));
            // The variables text is inserted as raw XML, so it must be a well-formed fragment.
            zip.AddEntry("ExportTreeView.xml", Encoding.UTF8.GetBytes("<Tree><Normalization><Variables>" + variables + "</Variables><Definitions /></Normalization></Tree>"));
            zip.AddEntry("Library/Dispatch.xml", Encoding.UTF8.GetBytes("<Dispatch />"));
            // PmtFileTests reopens this same path after Save.
            zip.Save(path);
        }
        return path;
    }
}
