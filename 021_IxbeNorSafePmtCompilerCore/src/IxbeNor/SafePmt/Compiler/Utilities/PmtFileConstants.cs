/*
 * Gathers the fixed names of files and directories, plus one element name, as public string
 * constants; the class has no state or behaviour.
 */
namespace IxbeNor.SafePmt.Compiler.Utilities
{
    /// <summary>
    /// Because these values are const, each one is compiled into every assembly that uses it, so a
    /// changed value reaches other assemblies only when they are rebuilt.
    /// </summary>
    public class PmtFileConstants
    {
        public const string IconsDirectoryName = "Image";
        public const string LibraryDirectoryName = "Library";
        public const string ContentTypesFileName = "[Content_Types].xml";
        public const string ConfigurationFileName = "Configuration.toc";
        public const string CrcTableFileName = "CRCTable.bin";
        public const string ExportTreeViewFileName = "ExportTreeView.xml";
        public const string MetaDataViewFileName = "PMTMetaDataView.xml";
        public const string StructureDefinitionFileName = "StructureDefinition.xml";
        public const string DispatchFileName = "Dispatch.xml";
        public const string ResourcesDirectoryName = "Resources";
        public const string TempDirectoryName = "11B62D1FE49B4826A73BECE3A787C60A";
        public const string TempViewsDirectoryName = "11B62D1FE49B4826A73BECE3A787C60B";
        public const string TempReportsDirectoryName = "11B62D1FE49B4826A73BECE3A787C60C";
        /// <summary>
        /// These two names end with '/', unlike the directory names above.
        /// </summary>
        public const string ViewsDirectoryName = "Views/";
        public const string ReportDirectoryName = "Report/";
        public const string NormalizationElement = "Normalization";
    }
}
