/*
 * Reader contract whose methods TocReader.Init calls in sequence: load the binary pair, load the
 * structure file, derive struct entries, then parse the binary file using those entries.
 */
using System.Collections.Generic;

namespace DranoVex.Common.TocParser.Model
{
    public interface ITocFileReader
    {
        TocBinFileOrigin GetTocBinFilePair(string originFilePath, string compareFilePath);

        HeaderStructuresDataFile GetHeaderStructuresDataFile(string headerStructDataFilePath);

        List<TocContentStruct> GetTocEntriesFromHeaderStructuresDataFile(HeaderStructuresDataFile dataFile);

        void ParseTocBinFile(TocBinFile tocBinFile, List<TocContentStruct> _structTocEntries);
    }
}
