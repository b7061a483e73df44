/*
 * Persists the config and structure byte arrays as temporary files, then drives an ITocFileReader
 * over those paths. The reader calls run in order: load the binary TOC pair, load the structure
 * definitions, derive struct entries from them, and parse the binary file with those entries. Only
 * the loaded binary file is exposed afterwards.
 */
using System.Collections.Generic;
using System.IO;
using DranoVex.Common.TocParser.Model;
using DranoVex.Common.TocParser.Service;

namespace DranoVex.Common.TocParser.Conversion
{
    public class TocReader
    {
        /// <summary>
        /// Remains null until Init completes, so TocBinFile returns null before then.
        /// </summary>
        private TocBinFileOrigin _tocBinFile;
        private HeaderStructuresDataFile _headerStructuresDataFile;
        private List<TocContentStruct> _structTocEntries;
        private ITocFileReader _tocReader;

        public TocReader()
        {
            _tocReader = new TocFileReader();
        }

        /// <summary>
        /// Each call overwrites the same fixed temp file names and replaces all loaded state.
        /// </summary>
        public void Init(byte[] config, byte[] structure)
        {
            //Save to files 

            string tempPath = Path.GetTempPath();
            string outputPathConfig = Path.Combine(tempPath,"config.toc");
            string outputPathStructure = Path.Combine(tempPath, "structure.xml");

            using (FileStream fs = new FileStream(outputPathConfig,FileMode.Create))
            {
                using (BinaryWriter writer = new BinaryWriter(fs))
                {
                    writer.Write(config, 0, config.Length);
                }
                fs.Close();
            }

            using (FileStream fs = new FileStream(outputPathStructure, FileMode.Create))
            {
                using (BinaryWriter writer = new BinaryWriter(fs))
                {
                    writer.Write(structure, 0, structure.Length);
                }
                fs.Close();
            }


            // The order matters: ParseTocBinFile needs both the loaded binary file and the entries
            // derived from the structure file.
            _tocBinFile = _tocReader.GetTocBinFilePair(outputPathConfig, outputPathConfig);
            _headerStructuresDataFile = _tocReader.GetHeaderStructuresDataFile(outputPathStructure);
            _structTocEntries = _tocReader.GetTocEntriesFromHeaderStructuresDataFile(_headerStructuresDataFile);
            _tocReader.ParseTocBinFile(_tocBinFile, _structTocEntries);

        }

        public TocBinFileOrigin TocBinFile => _tocBinFile;
    }
}
