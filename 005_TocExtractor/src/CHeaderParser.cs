/*
 * Turns C header text made of typedef structs into a tree of data objects and writes it out as
 * text and XML. Parse and ParseFromString both run the same steps: strip comments, trim lines and
 * expand tabs, resolve numeric #defines inside array brackets, then scan for each typedef struct
 * in turn. Each parsed struct is stored in _structs under its typedef name, and later structs
 * build on earlier ones by cloning them. Parse, LoadBinFile and WriteOutputWithData pick one root
 * struct from a fixed list of names. They must run in that order, because the other two refuse a
 * root whose offsets Parse has not computed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace TocExtractor {
    public class CHeaderParser {
        /// <summary>
        /// Parsed structs keyed by the name after the closing brace. A field whose type is a struct
        /// can only be built from an entry already here, so a struct must be defined before it is
        /// used. Structs returns this same dictionary.
        /// </summary>
        private Dictionary<string, CStruct> _structs = new Dictionary<string, CStruct>();
        public Dictionary<string, CStruct> Structs {
            get { return _structs; }
        }

        /// <summary>
        /// Parses the header, picks a root struct and computes its offsets. When outputName is
        /// given, it writes the cleaned header (.h), a text listing (.txt) and an XML tree (.xml),
        /// each two folders above the working directory.
        /// </summary>
        public void Parse(string filename, string outputName = null, string rootName = null) {
            List<string> lines = new List<string>();
            // It wants to parse from string
            if (filename.StartsWith("\r\n")) {
                lines = filename.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).ToList();
            }
            else {
                if (!ReadStringList(filename, lines)) {
                    return;
                }
            }
            // Comments go first so that braces, semicolons or #defines inside them are never seen
            // by the later steps. Defines are resolved before struct scanning so that array
            // lengths are already numbers.
            RemoveComments(lines);
            RemovewhiteCharactersAndReplaceTabs(lines);
            ReplaceDefines(lines);

            // Clearing matters because CreateCsStructure adds with Dictionary.Add, which throws on
            // a name parsed by an earlier call.
            _structs.Clear();
            CreateCsStructure(lines);
            CStruct rootStruct = null;
            // Each later check overwrites the earlier choice, so the last name present in this
            // list wins. For example, a header with both SMX_PARAM1_TYP and NETWORK uses NETWORK.
            if (_structs.ContainsKey("SMXTransfer_TYP")) {
                rootStruct = _structs["SMXTransfer_TYP"];
            }

            if (_structs.ContainsKey("SMX_PARAM1_TYP")) {
                rootStruct = _structs["SMX_PARAM1_TYP"];
            }

            if (_structs.ContainsKey("SMX_PARAM2_TYP")) {
                rootStruct = _structs["SMX_PARAM2_TYP"];
            }

            // The offset stays at 500 only when the root is one of the three SMX names above.
            // Every later root in the list resets it to 0.
            int startOffset = 500;
            if (_structs.ContainsKey("T_SDBUS")) {
                startOffset = 0;
                rootStruct = _structs["T_SDBUS"];
            }

            if (_structs.ContainsKey("SMMC")) {
                startOffset = 0;
                rootStruct = _structs["SMMC"];
            }

            if (_structs.ContainsKey("NETWORK")) {
                startOffset = 0;
                rootStruct = _structs["NETWORK"];
            }

            if (_structs.ContainsKey("PRF_Transfer")) {
                startOffset = 0;
                rootStruct = _structs["PRF_Transfer"];
            }

            if (_structs.ContainsKey("SMF_Transfer")) {
                startOffset = 0;
                rootStruct = _structs["SMF_Transfer"];
            }

            // If none of the known root names was parsed, rootStruct is still null here and
            // parsing stops after reporting it.
            if (rootStruct == null) {
                Console.WriteLine("No known root struct was parsed.");
                return;
            }
            // Offsets must be computed here, because LoadBinFile and WriteOutputWithData check
            // OffsetComputed on the same root object.
            rootStruct.ComputeOffsets(ref startOffset);

            if (!string.IsNullOrEmpty(outputName)) {
                // The .h copy is written with blank lines dropped, so it shows the header after
                // comments and #define, #ifndef and #endif lines were removed and bracket defines
                // were replaced by numbers.
                WriteStringList("..\\..\\" + outputName + ".h", lines, false);

                List<string> outLines = new List<string>();
                rootStruct.CreateOutputTxt("", outLines, true, rootName, false);
                WriteStringList("..\\..\\" + outputName + ".txt", outLines, true);

                XmlDocument doc = new XmlDocument();
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
                rootStruct.FillXmlDocument(doc, null, -1);
                doc.Save("..\\..\\" + outputName + ".xml");
            }
        }


        /// <summary>
        /// Runs the same cleanup as Parse on in-memory text, but lays out every parsed struct on
        /// its own from offset 0, with no root choice. The XML of each struct is appended to
        /// output, followed by a blank line. Appending to a null output starts from an empty
        /// string.
        /// </summary>
        public void ParseFromString(string input, ref string output) {
            List<string> lines = new List<string>();
            lines = input.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).ToList();
            RemoveComments(lines);
            RemovewhiteCharactersAndReplaceTabs(lines);
            ReplaceDefines(lines);

            _structs.Clear();
            CreateCsStructure(lines);
            // startOffset is reset inside the loop, so each struct's offsets start at 0 no matter
            // which struct came before.
            foreach (var pair in _structs) {
                int startOffset = 0;
                CStruct st = pair.Value;
                st.ComputeOffsets(ref startOffset);

                XmlDocument doc = new XmlDocument();
                st.FillXmlDocument(doc, null, -1);
                MemoryStream stream = new MemoryStream();
                doc.Save(stream);
                // The saved stream is decoded as ASCII, so any character outside ASCII in names or
                // values comes out as '?'.
                output += Encoding.ASCII.GetString(stream.ToArray());
                output += "\r\n\r\n";
            }
        }

        /// <summary>
        /// Fills the root struct with values from a binary file. It uses the same root order as
        /// Parse and needs Parse to have computed the offsets first.
        /// </summary>
        public void LoadBinFile(string fileName) {
            CStruct rootStruct = null;
            if (_structs.ContainsKey("SMXTransfer_TYP")) {
                rootStruct = _structs["SMXTransfer_TYP"];
            }

            if (_structs.ContainsKey("SMX_PARAM1_TYP")) {
                rootStruct = _structs["SMX_PARAM1_TYP"];
            }

            if (_structs.ContainsKey("SMX_PARAM2_TYP")) {
                rootStruct = _structs["SMX_PARAM2_TYP"];
            }

            if (_structs.ContainsKey("T_SDBUS")) {
                rootStruct = _structs["T_SDBUS"];
            }

            if (_structs.ContainsKey("SMMC")) {
                rootStruct = _structs["SMMC"];
            }

            if (_structs.ContainsKey("NETWORK")) {
                rootStruct = _structs["NETWORK"];
            }

            if (_structs.ContainsKey("PRF_Transfer")) {
                rootStruct = _structs["PRF_Transfer"];
            }

            if (_structs.ContainsKey("SMF_Transfer")) {
                rootStruct = _structs["SMF_Transfer"];
            }

            if (rootStruct == null) {
                Console.WriteLine("SMXTransfer_TYP was not parsed yet.");
                return;
            }

            if (!rootStruct.OffsetComputed) {
                Console.WriteLine("SMXTransfer_TYP offset was not computed yet.");
                return;
            }

            FileInfo fInfo = new FileInfo(fileName);
            long fileLenght = fInfo.Length;
            // The file size must equal the root's end offset exactly. A root ending at 1200 needs
            // a 1200-byte file, and any other size is reported and nothing is read.
            if (fileLenght != rootStruct.GetEndOffset()) {
                Console.WriteLine("Lenght are different. Struct end offset is: " +
                                    rootStruct.GetEndOffset().ToString() + " and binary file " + fileName +
                                    " lenght is: " + fileLenght.ToString());
                return;
            }

            // The root struct reads its own fields from the reader. The using block closes the
            // file even if that read throws.
            using (BinaryReader reader = new BinaryReader(File.Open(fileName, FileMode.Open))) {
                rootStruct.LoadBinFile(reader);
            }
        }

        /// <summary>
        /// Writes the text listing again after LoadBinFile, using the same root order. The final
        /// true passed to CreateOutputTxt is the only difference from the listing in Parse.
        /// outputName is used as given here, without the two-folder prefix Parse adds.
        /// </summary>
        public void WriteOutputWithData(string outputName, string rootName = null) {
            CStruct rootStruct = null;
            if (_structs.ContainsKey("SMXTransfer_TYP")) {
                rootStruct = _structs["SMXTransfer_TYP"];
            }

            if (_structs.ContainsKey("SMX_PARAM1_TYP")) {
                rootStruct = _structs["SMX_PARAM1_TYP"];
            }

            if (_structs.ContainsKey("SMX_PARAM2_TYP")) {
                rootStruct = _structs["SMX_PARAM2_TYP"];
            }

            if (_structs.ContainsKey("T_SDBUS")) {
                rootStruct = _structs["T_SDBUS"];
            }

            if (_structs.ContainsKey("SMMC")) {
                rootStruct = _structs["SMMC"];
            }

            if (_structs.ContainsKey("NETWORK")) {
                rootStruct = _structs["NETWORK"];
            }

            if (_structs.ContainsKey("PRF_Transfer")) {
                rootStruct = _structs["PRF_Transfer"];
            }

            if (_structs.ContainsKey("SMF_Transfer")) {
                rootStruct = _structs["SMF_Transfer"];
            }

            if (rootStruct == null) {
                Console.WriteLine("SMXTransfer_TYP was not parsed yet.");
                return;
            }

            if (!rootStruct.OffsetComputed) {
                Console.WriteLine("SMXTransfer_TYP offset was not computed yet.");
                return;
            }

            List<string> outLines = new List<string>();
            rootStruct.CreateOutputTxt("", outLines, true, rootName, true);
            WriteStringList(outputName + ".txt", outLines, true);
        }

        /// <summary>
        /// Reads structs one after another, starting each search at the ';' that closed the
        /// previous struct. The first null from ParseStruct ends the scan. This includes a struct
        /// whose name is not on the same line as its closing brace, so no struct after it is read.
        /// </summary>
        private void CreateCsStructure(List<string> lines) {
            int currentRow = 0;
            int currentPos = 0;
            CStruct parsedStructure = null;
            do {
                int outLine, outPos;
                parsedStructure = ParseStruct(lines, currentRow, currentPos, out outLine, out outPos);
                if (parsedStructure != null) {
                    currentRow = outLine;
                    currentPos = outPos;
                    // A second struct with the same name makes Add throw ArgumentException.
                    _structs.Add(parsedStructure.Name, parsedStructure);
                }
            }
            while (parsedStructure != null);
        }

        /// <summary>
        /// Finds the next "typedef struct", then the first '{' after it, the first '}' after that
        /// and the first ';' after that. It builds one CStruct from the fields in between. It
        /// returns null when any of these is missing, when the name is empty, or when '}' and the
        /// name's ';' are on different lines.
        /// </summary>
        private CStruct ParseStruct(List<string> lines, int startLine, int startPos, out int outLine, out int outPos) {
            int typedefStruct_Line = -1;
            int typedefStruct_Pos = -1;
            // Find first typedef struct
            if (!FindString(lines, @"typedef struct", startLine, startPos, out typedefStruct_Line, out typedefStruct_Pos)) {
                outLine = -1;
                outPos = -1;
                return null;
            }
            int structStartLine = -1;
            int structStartPos = -1;
            // Find first '{'
            if (!FindString(lines, @"{", typedefStruct_Line, typedefStruct_Pos, out structStartLine, out structStartPos)) {
                outLine = -1;
                outPos = -1;
                return null;
            }
            int structEndLine = -1;
            int structEndPos = -1;
            // Find first '}'
            if (!FindString(lines, @"}", structStartLine, structStartPos, out structEndLine, out structEndPos)) {
                outLine = -1;
                outPos = -1;
                return null;
            }
            // Find the first ';' after the '}'
            int lastSemcolRow = -1;
            int lastSemicolPos = -1;
            if (!FindString(lines, @";", structEndLine, structEndPos, out lastSemcolRow, out lastSemicolPos)) {
                outLine = -1;
                outPos = -1;
                return null;
            }
            // These are set before the name checks, so the caller learns where the next search
            // would start even on success paths that return the struct.
            outLine = lastSemcolRow;
            outPos = lastSemicolPos;

            CStruct retVal = new CStruct();
            retVal.CDataType = CDataType.DataType_Struct;

            // Only when the '}' and the closing ';' are in the same line
            if (structEndLine == lastSemcolRow) {
                // The name is the text between '}' and ';'. For "} AXIS_TYP;" that gives "
                // AXIS_TYP", which is then trimmed to "AXIS_TYP".
                retVal.Name = lines[structEndLine].Substring(structEndPos + 1, lastSemicolPos - structEndPos - 1);
                retVal.Name = retVal.Name.Trim();
                retVal.TypeName = retVal.Name;
                if (string.IsNullOrEmpty(retVal.Name))
                    return null;
            }
            else {
                return null;
            }

            // The body is rebuilt line by line: the text after '{' on the first line, the text
            // before '}' on the last, and whole lines in between.
            for (int i = structStartLine; i <= structEndLine; i++) {
                string currentLine = "";
                if (i == structStartLine) {
                    currentLine += lines[i].Substring(structStartPos + 1);
                }
                else if (i == structEndLine) {
                    currentLine += lines[i].Substring(0, structEndPos);
                }
                else {
                    // This is whole line
                    currentLine += lines[i];
                }
                // Each ';'-separated piece is one declaration. A piece with a single token or
                // none, such as a word left over without a type, is skipped.
                string[] substrings = currentLine.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < substrings.Length; j++) {
                    string[] typeAndVariable = substrings[j].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (typeAndVariable.Length != 1 && typeAndVariable.Length != 0) {
                        // Need to handle 'unsigned char' type
                        string typeName = typeAndVariable[0];
                        // Every token but the last forms the type. For "unsigned char flags[4]"
                        // the type is "unsigned char" and the variable is "flags[4]".
                        for (int k = 1; k < typeAndVariable.Length - 1; k++) {
                            typeName += " " + typeAndVariable[k];
                        }

                        CDataType cType = StaticFunctions.GetCDataType(typeName);
                        string variableName = typeAndVariable[typeAndVariable.Length - 1];
                        // An opening bracket without a closing one, or a closing bracket alone,
                        // skips the field through continue. For "buf[4][8]" the two lengths become
                        // 4 and 8.
                        int posBeginSquareBracket = variableName.IndexOf("[");
                        int posEndSquareBracket = variableName.IndexOf("]");

                        int arrayLenght = -1;
                        int arrayLenght2 = -1;
                        if (posBeginSquareBracket != -1) {
                            if (posEndSquareBracket == -1) {
                                continue;
                            }

                            // A length that is not a number yields 0, not -1 (see GetArrayLength).
                            // The second bracket is then not examined, and the field falls through
                            // as a one-dimensional array with no elements.
                            arrayLenght = GetArrayLength(variableName, posBeginSquareBracket, posEndSquareBracket);
                            if (arrayLenght >= 1 && variableName.Length > posEndSquareBracket) {
                                int posBeginSecondSquareBracket = variableName.IndexOf("[", posEndSquareBracket + 1);
                                int posEndSecondSquareBracket = variableName.IndexOf("]", posEndSquareBracket + 1);

                                if (posBeginSecondSquareBracket != -1) {
                                    if (posEndSecondSquareBracket == -1) {
                                        continue;
                                    }

                                    arrayLenght2 = GetArrayLength(variableName, posBeginSecondSquareBracket,
                                                                    posEndSecondSquareBracket);
                                }
                            }
                            // Only a positive first length strips the brackets. For "buf[4][8]"
                            // the name becomes "buf", while a zero-length field keeps its brackets
                            // in the name.
                            if (arrayLenght >= 1) {
                                variableName = variableName.Substring(0, posBeginSquareBracket);
                            }
                        }
                        else if (posEndSquareBracket != -1) {
                            continue;
                        }
                        // Structure
                        if (cType == CDataType.DataType_Struct) {
                            // A struct type not yet in _structs adds no field at all, and no
                            // message is given.
                            if (_structs.ContainsKey(typeName)) {
                                // The registered definition is cloned for this field and the clone
                                // is given the field's name.
                                CStruct newStruct = _structs[typeName].Clone() as CStruct;
                                if (arrayLenght == -1) {
                                    newStruct.Name = variableName;
                                    retVal.DataList.Add(newStruct);
                                }
                                else if (arrayLenght2 == -1) {
                                    // A one-dimensional struct array holds one clone per element,
                                    // each named after the field. For "AXIS_TYP axis[3]" that
                                    // means three clones named "axis".
                                    CArray newArray = new CArray();
                                    newArray.Name = variableName;
                                    newArray.CDataType = CDataType.DataType_Array;
                                    for (int k = 0; k < arrayLenght; k++) {
                                        CStruct singleStruct = newStruct.Clone() as CStruct;
                                        singleStruct.Name = variableName;
                                        newArray.DataList.Add(singleStruct);
                                    }
                                    retVal.DataList.Add(newArray);
                                }
                                else {
                                    // Twoo dimension
                                    CArray2 newArray = new CArray2();
                                    // A two-dimensional array keeps a single element template plus
                                    // row and column counts instead of one object per element. For
                                    // "AXIS_TYP m[2][3]" that gives RowCount 2, ColumnCount 3 and
                                    // one clone.
                                    newArray.Name = variableName;
                                    newArray.CDataType = CDataType.DataType_Array;
                                    newArray.RowCount = arrayLenght;
                                    newArray.ColumnCount = arrayLenght2;
                                    CStruct singleStruct = newStruct.Clone() as CStruct;
                                    singleStruct.Name = variableName;
                                    newArray.DataDefinition = singleStruct;
                                    retVal.DataList.Add(newArray);
                                }
                            }
                        }
                        else {
                            // Normal data
                            if (arrayLenght == -1) {
                                // A plain scalar field keeps the type text as written (for example
                                // "unsigned char") alongside the type StaticFunctions.GetCDataType
                                // derived from it.
                                CData newData = new CData();
                                newData.Name = variableName;
                                newData.CDataType = cType;
                                newData.TypeName = typeName;
                                retVal.DataList.Add(newData);
                            }
                            else if (arrayLenght2 == -1) {
                                // A one-dimensional scalar array holds one CData per element, and
                                // each element carries the field's name and type.
                                CArray newArray = new CArray();
                                newArray.Name = variableName;
                                newArray.TypeName = typeName;
                                newArray.CDataType = CDataType.DataType_Array;
                                for (int k = 0; k < arrayLenght; k++) {
                                    CData singleNormalData = new CData();
                                    singleNormalData.Name = variableName;
                                    singleNormalData.CDataType = cType;
                                    singleNormalData.TypeName = typeName;
                                    newArray.DataList.Add(singleNormalData);
                                }
                                retVal.DataList.Add(newArray);
                            }
                            else {
                                // Two dimension
                                CArray2 newArray = new CArray2();
                                // As with struct arrays, a two-dimensional scalar array holds one
                                // CData template, not RowCount times ColumnCount elements.
                                newArray.Name = variableName;
                                newArray.TypeName = typeName;
                                newArray.CDataType = CDataType.DataType_Array;
                                newArray.RowCount = arrayLenght;
                                newArray.ColumnCount = arrayLenght2;
                                CData singleData = new CData();
                                singleData.Name = variableName;
                                singleData.CDataType = cType;
                                singleData.TypeName = typeName;
                                newArray.DataDefinition = singleData;
                                retVal.DataList.Add(newArray);
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Parses the text between the brackets as a decimal integer. Int32.TryParse writes 0 when
        /// it fails, so the initial -1 never survives: "[MAX]" left unresolved gives 0 and "[12]"
        /// gives 12.
        /// </summary>
        private int GetArrayLength(string variableName, int posBeginSquareBracket, int posEndSquareBracket) {
            int retVal = -1;
            Int32.TryParse(
                variableName.Substring(posBeginSquareBracket + 1, posEndSquareBracket - posBeginSquareBracket - 1), out retVal);
            return retVal;
        }

        private void RemoveComments(List<string> lines) {
            // Remove comments '//'
            bool inBlockComment = false;
            for (int i = 0; i < lines.Count; i++) {
                int scanPos = 0;
                while (scanPos < lines[i].Length) {
                    if (inBlockComment) {
                        int closePos = lines[i].IndexOf(@"*/", scanPos);
                        if (closePos == -1) {
                            break;
                        }
                        inBlockComment = false;
                        scanPos = closePos + 2;
                        continue;
                    }
                    int findPos = lines[i].IndexOf(@"//", scanPos);
                    int openPos = lines[i].IndexOf(@"/*", scanPos);
                    if (findPos != -1 && (openPos == -1 || findPos < openPos)) {
                        lines[i] = lines[i].Substring(0, findPos);
                        break;
                    }
                    if (openPos == -1) {
                        break;
                    }
                    inBlockComment = true;
                    scanPos = openPos + 2;
                }
            }

            int currentRow = 0;
            int currentPos = 0;
            bool finish = false;
            do {
                int beginCommentRow = -1;
                int beginCommentPos = -1;
                int endCommentRow = -1;
                int endCommentPos = -1;
                if (FindString(lines, @"/*", currentRow, currentPos, out beginCommentRow, out beginCommentPos)) {
                    if (FindString(lines, @"*/", beginCommentRow, beginCommentPos, out endCommentRow, out endCommentPos)) {
                        ClearTextBlock(lines, beginCommentRow, beginCommentPos, endCommentRow, endCommentPos + 2);
                        currentRow = endCommentRow;
                        // The search restarts at the start of the closing line, because that line
                        // has just been shortened and old positions no longer fit it.
                        currentPos = 0;
                    }
                    else {
                        finish = true;
                    }
                }
                else {
                    finish = true;
                }
            }
            while (!finish);
        }

        /// <summary>
        /// Trailing whitespace is trimmed and each tab becomes four spaces. Field splitting later
        /// splits on spaces anyway, so this does not change tokens.
        /// </summary>
        private void RemovewhiteCharactersAndReplaceTabs(List<string> lines) {
            for (int i = 0; i < lines.Count; i++) {
                lines[i] = lines[i].TrimEnd(null);
            }
            for (int i = 0; i < lines.Count; i++) {
                lines[i] = lines[i].Replace("\t", "    ");
            }
        }

        /// <summary>
        /// Collects numeric #define values, blanks every #define line, puts the numbers in place of
        /// define names inside brackets, and blanks lines that start with #ifndef or #endif.
        /// </summary>
        private void ReplaceDefines(List<string> lines) {
            Dictionary<string, int> defineNumDic = new Dictionary<string, int>();

            for (int i = 0; i < lines.Count; i++) {
                // Every #define line is blanked after this check, including ones that are not
                // numeric or do not have exactly three tokens.
                if (lines[i].IndexOf("#define ") != -1 || lines[i].IndexOf("#define\t") != -1) {
                    string[] splittedSubstring = lines[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // Only the "#define NAME VALUE" form is read. A value such as "(8u)" loses its
                    // parentheses and then its suffix, which leaves 8.
                    if (splittedSubstring.Length == 3) {
                        // A value in parentheses, such as '(8u)', is read without them
                        splittedSubstring[2] = splittedSubstring[2].Trim('(', ')');
                        // Cut 'u'
                        if (splittedSubstring[2].EndsWith("u") || splittedSubstring[2].EndsWith("U")) {
                            // A value that is only "u" keeps its single character and then fails
                            // to parse.
                            if (splittedSubstring[2].Length > 1) {
                                splittedSubstring[2] = splittedSubstring[2].Substring(0, splittedSubstring[2].Length - 1);
                            }
                        }
                        // Two formats
                        // first:    '1234'
                        // second:   '0x1234'
                        int parsedValue = 0;
                        // Decimal is tried first, then a value starting with "0x" is parsed as
                        // hex, so "0x10" gives 16. Anything else is left out of the table.
                        if (Int32.TryParse(splittedSubstring[2], out parsedValue) ||
                            (splittedSubstring[2].StartsWith("0x", StringComparison.CurrentCultureIgnoreCase) &&
                            Int32.TryParse(splittedSubstring[2].Substring(2),
                                            System.Globalization.NumberStyles.HexNumber,
                                            System.Globalization.CultureInfo.CurrentCulture,
                                            out parsedValue))) {
                            // Had to do this because sometimes there will be same define number with different value
                            if (defineNumDic.ContainsKey(splittedSubstring[1])) {
                                // When a name is defined more than once, the last definition read
                                // wins.
                                defineNumDic[splittedSubstring[1]] = parsedValue;
                            }
                            else {
                                defineNumDic.Add(splittedSubstring[1], parsedValue);
                            }
                        }
                    }
                    // Remove all defines
                    lines[i] = "";
                }
            }
            // Defines are replaced only after every #define has been read, so a define may appear
            // below the struct that uses it.
            for (int i = 0; i < lines.Count; i++) {
                lines[i] = ReplaceDefinesInSquareBracket(lines[i], defineNumDic);
            }
            for (int i = 0; i < lines.Count; i++) {
                // Only lines that start with these directives in the first column are blanked.
                if (lines[i].IndexOf("#ifndef") == 0 || lines[i].IndexOf("#endif") == 0) {
                    lines[i] = "";
                }
            }
        }


        /// <summary>
        /// Replaces a define name between the first '[' and the first ']' of a row with its number.
        /// Later bracket pairs are handled by recursion. With A=4 and B=8, "m[A][B]" becomes
        /// "m[4][8]". Names missing from the table stay as they are.
        /// </summary>
        private string ReplaceDefinesInSquareBracket(string row, Dictionary<string, int> defineNumDic) {
            int firstIndex = row.IndexOf('[');
            int lastIndex = row.IndexOf(']');
            if (firstIndex == -1 && lastIndex == -1) {
                return row;
            }
            if (firstIndex == -1) {
                return row;
            }
            if (lastIndex == -1) {
                return row;
            }
            if (firstIndex > lastIndex) {
                return row;
            }
            // The rest of the row from the second '[' is handled first. This does not move
            // firstIndex or lastIndex, because both lie before that point.
            int secondFirstIndex = row.IndexOf('[', firstIndex + 1);
            if (secondFirstIndex != -1) {
                // Recursively replace defines
                row = row.Substring(0, secondFirstIndex) + ReplaceDefinesInSquareBracket(row.Substring(secondFirstIndex), defineNumDic);
            }
            // An empty pair "[]" is left as it is.
            string find = row.Substring(firstIndex + 1, lastIndex - firstIndex - 1);
            if (!string.IsNullOrEmpty(find)) {
                if (defineNumDic.ContainsKey(find)) {
                    // String.Replace changes every "[NAME]" in the row, not only the first.
                    row = row.Replace("[" + find + "]", "[" + defineNumDic[find].ToString() + "]");
                }
            }
            return row;
        }

        /// <summary>
        /// Returns the first match at or after startPos on startLine, or anywhere on the later
        /// lines. On failure it sets both outputs to -1 and returns false.
        /// </summary>
        private bool FindString(List<string> lines, string str, int startLine, int startPos, out int outLine, out int outPos) {
            for (int i = startLine; i < lines.Count; i++) {
                int findPos = -1;
                if (i == startLine) {
                    // First line starts from specified 'startPos'
                    findPos = lines[i].IndexOf(str, startPos);
                }
                else {
                    findPos = lines[i].IndexOf(str);
                }
                // findPos != -1 means that something was found
                if (findPos != -1) {
                    outLine = i;
                    outPos = findPos;
                    return true;
                }
            }
            // Nothing found
            outLine = -1;
            outPos = -1;
            return false;
        }

        /// <summary>
        /// Blanks text from posBegin on the first line up to posEnd on the last line. For a
        /// single-line block, text before posBegin and from posEnd on is kept.
        /// </summary>
        private void ClearTextBlock(List<string> lines, int lineBegin, int posBegin, int lineEnd, int posEnd) {
            for (int i = lineBegin; i <= lineEnd; i++) {
                // A block end past the last line stops clearing instead of indexing past the list.
                if (i >= lines.Count) {
                    break;
                }
                if (i == lineBegin && i == lineEnd) {
                    lines[i] = lines[i].Substring(0, posBegin) + lines[i].Substring(posEnd);
                }
                else if (i == lineBegin) {
                    lines[i] = lines[i].Substring(0, posBegin);
                }
                else if (i == lineEnd) {
                    lines[i] = lines[i].Substring(posEnd);
                }
                else {
                    lines[i] = "";
                }
            }
        }

        /// <summary>
        /// Reads the file with code page 850 into vStrings. Any exception returns false, and so
        /// does a file with no lines, which Parse treats as nothing to do.
        /// </summary>
        private static bool ReadStringList(string sFileName, List<string> vStrings) {
            try {
                string line = null;
                using (var reader = new StreamReader(sFileName, Encoding.GetEncoding(850))) {
                    line = reader.ReadLine();
                    while (line != null) {
                        vStrings.Add(line);
                        line = reader.ReadLine();
                    }
                }
            }
            catch {
                return false;
            }
            return (vStrings.Count != 0);
        }

        /// <summary>
        /// Writes the lines with code page 850 and overwrites any existing file. Exceptions are
        /// swallowed.
        /// </summary>
        private static bool WriteStringList(string sFileName, List<string> vStrings, bool saveEmptyLines) {
            try {
                using (var sw = new StreamWriter(sFileName, false, Encoding.GetEncoding(850))) {
                    for (int i = 0; i < vStrings.Count; i++) {
                        // With saveEmptyLines false, lines that are only whitespace are left out.
                        if (saveEmptyLines || vStrings[i].Trim().Length != 0) {
                            // The last line gets no line terminator, so the file does not end with
                            // a newline.
                            if (i == vStrings.Count - 1) {
                                sw.Write(vStrings[i]);
                            }
                            else {
                                sw.WriteLine(vStrings[i]);
                            }
                        }
                    }
                }
            }
            catch {
                return false;
            }
            return false;
        }
    }
}
