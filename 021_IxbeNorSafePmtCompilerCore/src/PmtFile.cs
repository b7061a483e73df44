/*
 * Opens a .pmt2 zip archive and reads the metadata view, configuration, structure definitions,
 * dispatch file and normalization element from its entries. It validates them and turns the single
 * exportable sheet into PmtFileElement objects with converted PmtProperty children. Compile passes
 * the raw byte arrays and those elements to CompilationService, writing next to the archive unless
 * another directory is given. Save rewrites only the metadata entry from the in-memory metadata
 * view. All checks run in the constructor, so an existing instance has non-empty dispatch and
 * configuration data, normalization bytes and exactly one exportable sheet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using IxbeNor.SafePmt.Compiler.Core.Extensions;
using IxbeNor.SafePmt.Compiler.Core.Services;
using IxbeNor.SafePmt.Compiler.Core.Exceptions;
using Ionic.Zip;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using SafePmt.Model;
using SafePmt.Model.Helpers;
using SafePmt.Model.Interfaces;
using CompilationService = IxbeNor.SafePmt.Compiler.Core.Services.CompilationService;

namespace IxbeNor.SafePmt.Compiler.Core
{
    public class PmtFile
{
    private const string PmtFileExtension = ".pmt2";
    private readonly byte[] _configuration;
    private readonly byte[] _structureDefinitions;
    private readonly byte[] _dispatchFile;
    private readonly byte[] _normalization;
    private readonly IStringLocalizer _loc;
    private readonly ILogger _logger;

    private string _filePath;

    private readonly IPmtData _metaDataView;

    /// <summary>
    /// Fixed folder name under the system temp path, used to stage the metadata file while saving.
    /// </summary>
    private const string TempFileDirName = "11B62D1FE49B4826A73BECE3A787C60A";

    /// <summary>
    /// A null or empty path saves back to the current file. Otherwise the result goes to path,
    /// which then becomes _filePath for later saves and for Compile's default output folder.
    /// </summary>
    public void Save(string path = null)
    {
        path = string.IsNullOrEmpty(path) ? _filePath : path;
        string direcotryPath = null;

        try
        {
            // The archive is always read from the currently loaded file, so saving to a new path
            // carries every other entry over unchanged.
            var zipFilePath = _filePath;
                
            using (var zip = ZipFile.Read(zipFilePath, new ReadOptions{Encoding = Encoding.UTF8}))
            {
                // The old metadata entry is removed first so the fresh file added below does not
                // sit beside a second entry of the same name.
                var metaDataEntry = zip.Entries.FirstOrDefault(x => x.FileName == "PMTMetaDataView.xml");
                if (metaDataEntry != null)
                {
                    zip.RemoveEntry(metaDataEntry);
                }

                direcotryPath = Path.Combine(Path.GetTempPath(), TempFileDirName);
                var exportFile = Path.Combine(direcotryPath, "PMTMetaDataView.xml");

                // Wiped and recreated so leftovers from an earlier run cannot mix in. The finally
                // block removes the folder again whether or not saving succeeds.
                if (Directory.Exists(direcotryPath))
                {
                    Directory.Delete(direcotryPath, true);
                }
                
                Directory.CreateDirectory(direcotryPath);

                var data = _metaDataView.PmtToString();
                // Serialized as UTF-16 little-endian text.
                var bytes = Encoding.Unicode.GetBytes(data);

                File.WriteAllBytes(exportFile, bytes);

                // An empty in-archive folder puts the file at the root under its own name,
                // matching the name the constructor looks for.
                zip.AddFile(exportFile, "");

                zip.Save(path);

                _filePath = path;
            }
        }
        finally
        {
            if (direcotryPath != null && Directory.Exists(direcotryPath))
            {
                Directory.Delete(direcotryPath, true);
            }

        }
    }

        public IEnumerable<PmtFileElement> Elements { get; }

        /// <summary>
        /// The output folder defaults to the archive's folder, so "dir/a.pmt2" compiles into "dir".
        /// </summary>
        public CompilationResult Compile(string outputDirectoryPath = null)
        {
            var compilationInData = new CompilationService.CompilationInData(_configuration, _structureDefinitions, _dispatchFile, _normalization, Elements);

            var service = new CompilationService(_loc, _logger);
            return service.Compile(compilationInData, outputDirectoryPath ?? Path.GetDirectoryName(_filePath));
        }

        /// <summary>
        /// Returns null when no entry has exactly this name, compared case-sensitively and with
        /// forward slashes as in "Library/Dispatch.xml". Otherwise returns the entry's decompressed
        /// bytes.
        /// </summary>
        private static byte[] GetByteContent(ZipFile zip, string fileName)
        {
            var entry = zip.Entries.FirstOrDefault(x => x.FileName == fileName);

            if (entry == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                entry.Extract(stream);
                stream.Position = 0;
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Uses the same lookup as GetByteContent but parses the entry as XML. A missing entry and
        /// malformed XML both give null, so callers cannot tell them apart.
        /// </summary>
        private static XElement GetXElementContent(ZipFile zip, string fileName)
        {
            var entry = zip.Entries.FirstOrDefault(x => x.FileName == fileName);

            if (entry == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                entry.Extract(stream);
                stream.Position = 0;
                try
                {
                    return XDocument.Load(stream).Root;
                }
                // Since some legacy file configurations caused an XmlException, we validate it here.
                catch (XmlException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// A missing metadata document yields an empty PmtData instead of null, leaving the
        /// constructor's checks to decide whether it is usable.
        /// </summary>
        private static IPmtData GetMetaData(XNode root)
        {
            if (root == null)
            {
                return new PmtData();
            }

            var serializer = new XmlSerializer(typeof(PmtData));

            using (var reader = root.CreateReader())
            {
                return serializer.Deserialize(reader) as IPmtData;
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and each failure throws: null localizer, missing file,
        /// wrong extension and unreadable archive first. Then come empty dispatch, a sheet count
        /// other than one, empty configuration, missing normalization and finally any null
        /// converted property.
        /// </summary>
        public PmtFile(string filePath, IStringLocalizer loc, ILogger logger = null)
        {
            _logger = logger;
            // Checked first because every later error message is looked up through the localizer.
            _loc = loc ?? throw new ArgumentException("IStringLocalizer doesn't set");

            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(string.Format(loc.L("IDS_Pmt_Compiler_File_Not_Found"), filePath));
            }

            // GetExtension keeps the case, so "plan.PMT2" is rejected along with any name not
            // ending exactly in ".pmt2".
            if (Path.GetExtension(filePath) != PmtFileExtension)
            {
                throw new InvalidEnumArgumentException(loc.L("IDS_Pmt_Compiler_File_Not_Found"));
            }

            _filePath = filePath;

            XElement pmtExportFile;
            
            try
            {
                // StructureDefinition.xml is read but never validated, so _structureDefinitions
                // may be null when it reaches Compile.
                using (var zip = ZipFile.Read(filePath))
                {
                    //ZipFile with low reading speed, so we should call the methods ones
                    _metaDataView = GetMetaData(GetXElementContent(zip, "PMTMetaDataView.xml"));
                    _configuration = GetByteContent(zip, "Configuration.toc");
                    _structureDefinitions = GetByteContent(zip, "StructureDefinition.xml");

                    pmtExportFile = GetXElementContent(zip, "ExportTreeView.xml");
                    _dispatchFile = GetByteContent(zip, "Library/Dispatch.xml");
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading, including metadata deserialization, is rethrown with
                // only the original message; the original exception is not attached.
                throw new OpenPmtException(string.Format(loc.L("IDS_Pmt_Compiler_Unable_Open_PMT"), ex.Message));
            }

            if (_dispatchFile == null || !_dispatchFile.Any())
            {
                throw new InvalidPmtDataException(loc.L("IDS_Pmt_Compiler_PMT2_Dispatch_Not_Exists"));
            }

            // Exactly one sheet is required because GetPmtElements reads only the first.
            if(_metaDataView == null || _metaDataView.ExportableSheets.Count != 1)
            { 
                throw new InvalidPmtDataException(loc.L("IDS_Pmt_Compiler_Unable_Open_PMT"));
            }

            if (_configuration == null || !_configuration.Any())
            {
                throw new InvalidPmtDataException(loc.L("IDS_Pmt_Compiler_PMT2_Configuration_Not_Exists"));
            }

            // The normalization data is the whole Normalization element of the ExportTreeView
            // root, tags included, as text. A missing or malformed ExportTreeView.xml also arrives
            // here as null and is rejected.
            var normalizationString = pmtExportFile?.Element("Normalization")?.ToString();

            if (string.IsNullOrEmpty(normalizationString))
            {
                throw new InvalidPmtDataException(loc.L("IDS_Pmt_Compiler_PMT2_Normalization_Not_Exists"));
            }

            _normalization = Encoding.UTF8.GetBytes(normalizationString);
            // Copying into a list runs the lazy iterator once. Enumerating it again would build
            // new element and property objects, so this keeps the null check below and every
            // caller on the same instances.
            Elements = new List<PmtFileElement>(GetPmtElements(_metaDataView));
            
            // A single null among the converted properties rejects the whole file.
            if (Elements.SelectMany(h => h.Properties).Any(p => p == null))
            {
                throw new InvalidDataException(_loc.L("IDS_Pmt_Compiler_Unable_Convert_PMT_Property"));
            }
        }

        private IEnumerable<PmtFileElement> GetPmtElements(IPmtData pmtData)
        {
            // A logical element keeps only properties that also appear in the data's top-level
            // exportable property list. Elements left with none are skipped.
            var elements = pmtData.ExportableSheets.First().LogicalElements.Select(ee => new
                {Element = ee, Properties = ee.ExportableProperties.Where(g => pmtData.ExportableProperties.Any(ep => ep == g))}).Where(d => d.Properties.Any());
            
            foreach (var logicalElement in elements)
            {
               var properties = new List<PmtProperty>();

               foreach (var property in logicalElement.Properties)
               {
                   var pmtProperty = property.ToPmtProperty(_loc);
                   properties.Add(pmtProperty);
               }

               // The element needs its finished property list when it is constructed, so each
               // property's Owner is filled in afterwards. Property equality and hashing depend on
               // it.
               var element = new PmtFileElement(logicalElement.Element.Id, logicalElement.Element.DisplayName, properties);

               foreach (var pmtProperty in properties)
               {
                   pmtProperty.Owner = element;
               }

               yield return element;
            }
        }
    }
}
