using System.Collections.Generic;

namespace DranoVex.Common.TocParser.Model
{
    /// <summary>
    /// A TOC file: its path and the top-level entries parsed from it.
    /// </summary>
    public abstract class TocFile
    {
        public string FilePath { get; }

        public List<ITocEntry> Entries { get; } = new List<ITocEntry>();

        protected TocFile(string filePath)
        {
            FilePath = filePath;
        }
    }

    /// <summary>
    /// A binary TOC image (Configuration.toc).
    /// </summary>
    public class TocBinFile : TocFile
    {
        public TocBinFile(string filePath) : base(filePath)
        {
        }
    }

    /// <summary>
    /// The origin side of an origin/compare pair of binary TOC images.
    /// </summary>
    public class TocBinFileOrigin : TocBinFile
    {
        public TocBinFile CompareFile { get; }

        public TocBinFileOrigin(string filePath, TocBinFile compareFile) : base(filePath)
        {
            CompareFile = compareFile;
        }
    }

    /// <summary>
    /// The structure definitions (StructureDefinition.xml) the TOC image is read against.
    /// </summary>
    public class HeaderStructuresDataFile
    {
        public string FilePath { get; }

        public System.Xml.XmlDocument Document { get; }

        public HeaderStructuresDataFile(string filePath, System.Xml.XmlDocument document)
        {
            FilePath = filePath;
            Document = document;
        }
    }
}
