/*
 * Common identity of TOC items: name, class ID, parent entry and associated file.
 */
namespace DranoVex.Common.TocParser.Model
{
    public interface IToc
    {
        TocFile AssociatedTocFile { get; set; }
        string Name { get; }

        bool IsOriginToc();

        ushort? ClassId { get; }

        ITocEntry Parent { get; }
    }
}
