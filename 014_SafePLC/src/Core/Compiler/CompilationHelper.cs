using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Ionic.Zip;
using SafePLC.Core.Configuration;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Compiler
{
    /// <summary>
    /// The compiler as the device interface uses it. The layout is the set of files packed into the
    /// document (configuration images, TOCs, their checksums, export descriptions); the export
    /// and PMT data collected here are merged into the TOC of the next compilation.
    /// </summary>
    internal class CompilationHelper : SMXDeviceInterface.ICompilationHelper
    {
        private static CompilationHelper _instance;

        /// <summary>The document whose files form the layout; null means the open document.</summary>
        private readonly DocumentM _document;

        private readonly SortedDictionary<short, Parameter> _configurationValues = new SortedDictionary<short, Parameter>();
        private readonly PMT_Config _pmtConfig = new PMT_Config();

        private CompilationHelper(DocumentM document)
        {
            _document = document;
        }

        /// <summary>True once an export TOC element was added; the next compilation merges the export then.</summary>
        public bool isInitialized { get; private set; }

        public List<PMT_ExportStruct> PMT_ExportStructs { get; } = new List<PMT_ExportStruct>();

        public List<PMT_ExportValue> PMT_ExportValues { get; } = new List<PMT_ExportValue>();

        public List<TocElementItem> TocElementItems { get; } = new List<TocElementItem>();

        /// <summary>The structure definitions of the export TOC elements.</summary>
        public XElement xElement { get; private set; }

        public static CompilationHelper Instance()
        {
            return _instance ?? (_instance = new CompilationHelper(null));
        }

        /// <summary>
        /// Starts again with no export data, for the layout of the given document (null: the open
        /// document).
        /// </summary>
        public static CompilationHelper NewInstance(DocumentM document = null)
        {
            _instance = new CompilationHelper(document);
            return _instance;
        }

        public SMXDeviceInterface.ICompilationHelper StaticInstance()
        {
            return Instance();
        }

        private DocumentM Layout
        {
            get { return _document ?? SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM; }
        }

        public bool ContainsFile(string fileName)
        {
            return Layout.ContainsFile(fileName);
        }

        public byte[] GetFileFromLayout(string fileName)
        {
            return Layout.GetDocumentContent(fileName);
        }

        public void PackFileToLayout(string fileName, byte[] data)
        {
            Layout.AddDocument(fileName, data);
        }

        /// <summary>Value of a PMT configuration slot; a slot set again keeps the last value.</summary>
        public void AddConfigurationValue(short index, short encoding, int value)
        {
            _configurationValues[index] = new Parameter { Index = index, Encoding = encoding, Value = value };
        }

        public void AddStruct(ushort tocIndex, int classId, ushort index, ushort offset, ushort length)
        {
            PMT_ExportStructs.Add(new PMT_ExportStruct { TocIndex = tocIndex, EntryClassId = classId, EntryIndex = index, Offset = offset, Encoding = length });
        }

        /// <summary>
        /// The export TOC element: structureDefinitions holds the struct definitions it uses, the
        /// element goes to path with count entries of structName.
        /// </summary>
        public void AddTocElement(XmlNode tocStructure, string path, string structName, ushort classId, ushort count)
        {
            if (tocStructure != null)
            {
                xElement = XElement.Parse(tocStructure.OuterXml);
            }
            TocElementItems.Add(new TocElementItem(path, structName, classId, count));
            _pmtConfig.KlassenID = (short)classId;
            isInitialized = true;
        }

        public void AddTocValue(ushort tocIndex, int classId, ushort index, ushort offset, ushort encoding, string structPath, double value)
        {
            PMT_ExportValues.Add(new PMT_ExportValue
            {
                TocIndex = tocIndex,
                EntryClassId = classId,
                EntryIndex = index,
                Offset = offset,
                Encoding = encoding,
                StructPath = structPath,
                Value = (int)value
            });
        }

        public void Clear()
        {
            ClearPMT();
            isInitialized = false;
        }

        /// <summary>Drops the export data collected so far, so an export is built again from scratch.</summary>
        public void ClearPMT()
        {
            PMT_ExportStructs.Clear();
            PMT_ExportValues.Clear();
            TocElementItems.Clear();
            xElement = null;
            _configurationValues.Clear();
            _pmtConfig.CRC = 0;
        }

        /// <summary>Compiles the open document for the target (ExportDataClass.Export or .PMT).</summary>
        public void Compile(string target)
        {
            SafePLC.Core.Commands.Commands.CompileCommand.Execute(target);
        }

        public string GetLocalizationString(string id)
        {
            return LocalizationMgr.GetString(id);
        }

        public string ShowFileDialogPMT()
        {
            return ShowFileDialogPMT(false);
        }

        /// <summary>Asks where to save a PMT file (a PMT package when isPackage is set); null when cancelled.</summary>
        public string ShowFileDialogPMT(bool isPackage)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = isPackage ? "Pmt Package Files|*.Pmt" : "PMT (*.pmt)|*.pmt",
                DefaultExt = "pmt",
                OverwritePrompt = true
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>Writes the files of the layout into one PMT file (a zip of them).</summary>
        public void SavePMTFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            using (var zip = new ZipFile())
            {
                foreach (var name in Layout.PackedFileNames)
                {
                    zip.AddEntry(name, Layout.GetDocumentContent(name));
                }
                zip.Save(path);
            }
        }

        public uint getCRC(byte[] data)
        {
            return (uint)Utilities.LibraryFunctions.CreateCRC_TOC(data, 0, data.Length);
        }

        /// <summary>The checksum over the parameter part of the PMT configuration (everything after the CRC).</summary>
        public void SetConfigurationCRC()
        {
            var parameters = GetParameterBytes();
            _pmtConfig.CRC = (uint)Utilities.LibraryFunctions.CreateCRC_TOC(parameters, 0, parameters.Length);
        }

        /// <summary>
        /// The PMT configuration: KlassenID, GeneralFlags, count, free (16 bit each), CRC (32 bit),
        /// then per slot in index order Index, Encoding (16 bit) and Value (32 bit), little endian.
        /// </summary>
        public byte[] GetPMTConfig()
        {
            _pmtConfig.ParamValues = _configurationValues.Values.ToArray();
            _pmtConfig.count = (short)_pmtConfig.ParamValues.Length;
            _pmtConfig.free = 0;

            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(_pmtConfig.KlassenID);
                writer.Write(_pmtConfig.GeneralFlags);
                writer.Write(_pmtConfig.count);
                writer.Write(_pmtConfig.free);
                writer.Write(_pmtConfig.CRC);
                writer.Write(GetParameterBytes());
                writer.Flush();
                return stream.ToArray();
            }
        }

        private byte[] GetParameterBytes()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                foreach (var parameter in _configurationValues.Values)
                {
                    writer.Write(parameter.Index);
                    writer.Write(parameter.Encoding);
                    writer.Write(parameter.Value);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
