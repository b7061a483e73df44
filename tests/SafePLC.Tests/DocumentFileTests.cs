using SafePLCBase.Core.Utilities;
using Xunit;

namespace SafePLC.Tests
{
    // Inside the namespace: 002's global namespace Utils would hide an alias of the file.
    using Utils = SafePLC.Core.Utilities.Utils;

    public class DocumentFileTests
    {
        // The open and save commands pick their format by the extension; a SafePMT project is
        // opened from .pmt and written back as the packed .spl2 document.
        [Fact]
        public void ExtensionsChooseTheOpenAndSaveFormats()
        {
            Assert.Equal(DocumentFileExtension.K2S4, Utils.GetDocumentExtensionFromFileName("line.pmt"));
            Assert.Equal(DocumentFileExtension.SafePLC2, Utils.GetDocumentExtensionFromFileName("line.spl2"));
            Assert.Equal(DocumentFileExtension.SP2, Utils.GetDocumentExtensionFromFileName("Plant.SPL2"));
            Assert.Equal(DocumentFileExtension.SafePLC3, Utils.GetDocumentExtensionFromFileName("Plant.spl2l"));
            Assert.Equal(DocumentFileExtension.CompactXml, Utils.GetDocumentExtensionFromFileName("Plant.xml2"));
            Assert.Equal(DocumentFileExtension.unknown, Utils.GetDocumentExtensionFromFileName("Plant.5"));
            Assert.Equal(DocumentFileExtension.unknown, Utils.GetDocumentExtensionFromFileName("Plant"));
        }

        // The preselected filter of a dialog is the one of the file's extension; the open dialog
        // lists no PDF, so a PDF name falls back to the first filter.
        [Fact]
        public void FilterIndexPointsAtTheFilterOfTheExtension()
        {
            string[] save = Utils.GetDocumentFilterString(true).Split('|');
            Assert.Equal("*.pdf", save[2 * Utils.GetFilterIndexForFileDialog("Document.pdf", true) - 1]);
            string[] open = Utils.GetDocumentFilterString(false).Split('|');
            Assert.Equal("*.pmt", open[2 * Utils.GetFilterIndexForFileDialog(Utils.SaveDocumentSettingsToExtension(SaveDocumentSetting.Project)) - 1]);
            Assert.Equal(1, Utils.GetFilterIndexForFileDialog("Document.pdf"));
        }
    }
}
