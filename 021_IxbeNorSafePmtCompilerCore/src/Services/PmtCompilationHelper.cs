/*
 * Patches parameter values into a binary TOC configuration image and builds a PMT parameter table
 * that records each change. Callers load the config, structure and normalization inputs through
 * PackFileToLayout and register targets with AddStruct and AddTocValue. Compile then parses the
 * image with TocReader and copies it into _newConfig. For each export value it locates the field,
 * normalizes the float to an integer, merges its low encoding bits into the stored value and
 * writes the bytes back. Each written value also goes into PmtConfig, followed by two recalculated
 * entry CRCs and a CRC over the serialized table, and GetFileFromLayout and GetPmtConfig return
 * the results after Compile.
 */
using IxbeNor.SafePmt.Compiler.Parser;
using IxbeNor.SafePmt.Compiler.Utilities;
using IxbeNor.SafePmt.Compiler.Core.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using DranoVex.Common.TocParser.Conversion;
using DranoVex.Common.TocParser.Model;
using SafePmt.Model.Normalization;
using SafePmt.Model.Normalization.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace IxbeNor.SafePmt.Compiler.Core.Services
{
    /// <summary>
    /// State is shared across calls, so the order is: load inputs, add values, Compile, then read
    /// results. Compile rebuilds PmtConfig but keeps the queued export lists.
    /// </summary>
    internal class PmtCompilationHelper
    {
        /// <summary>
        /// Size in bytes of a TOC entry head. CRC ranges start this many bytes past the head, and
        /// the same number is stored as the encoding of the two CRC parameters.
        /// </summary>
        private const int SizeHead = 32;
        /// <summary>
        /// Distance back from the end of the head to the 4-byte CRC slot, so the CRC lands 12 bytes
        /// into the head (32 - 20).
        /// </summary>
        private const int IndexCrCinHead = 20;

        /// <summary>
        /// Fallback normalizer names, matched by substring against StructPath when no formula
        /// variable applies; ReverseFloat is tested first.
        /// </summary>
        private const string NormReverseFloat = "ReverseFloat";
        private const string NormFloatToBytes = "FloatToBytes";

        private readonly ILogger _logger;
        private readonly IStringLocalizer _loc;
        /// <summary>
        /// _config keeps the unmodified input image; Compile copies it into _newConfig, so patches
        /// never touch these bytes.
        /// </summary>
        private readonly List<byte> _config = new List<byte>();
        private readonly List<byte> _structure = new List<byte>();

        /// <summary>
        /// Patched output image; stays null until Compile gets past its input checks.
        /// </summary>
        private byte[] _newConfig;
        /// <summary>
        /// Set only by the "normalization" input. NormalizeValue dereferences it, so it must be
        /// loaded before compiling values that carry a StructPath.
        /// </summary>
        private INormalizationData _normalizationData;
        /// <summary>
        /// Highest TocIndex passed to AddStruct; the two CRC parameters are placed one and two
        /// above it. AddTocValue does not raise it.
        /// </summary>
        private ushort _maxTocIndex;

        internal List<CompilationService.TocElementItem> TocElementItems { get; }

        internal Dictionary<CompilationService.TocElementItem, XmlNode> TocElementItemsStructures { get; }

        internal List<PmtExportStruct> PmtExportStructs { get; private set; }

        internal List<PmtExportValue> PmtExportValues { get; private set; }

        internal PmtConfig PmtConfig { get; private set; }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Seeds PmtConfig with class id 0x1004 and flags 1, the same header Compile rebuilds, so
        /// parameters added before Compile are dropped when Compile replaces it.
        /// </summary>
        internal PmtCompilationHelper(ILogger logger, IStringLocalizer localizer)
        {
            _loc = localizer ?? throw new ArgumentNullException(nameof(localizer));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            TocElementItems = new List<CompilationService.TocElementItem>();
            TocElementItemsStructures = new Dictionary<CompilationService.TocElementItem, XmlNode>();
            IsInitialized = false;

            PmtExportStructs = new List<PmtExportStruct>();
            PmtExportValues = new List<PmtExportValue>();
            PmtConfig = new PmtConfig
            {
                KlassenId = 0x1004,
                GeneralFlags = 1
            };

            IsInitialized = true;
        }

        /// <summary>
        /// Besides recording the target, tracks the highest TocIndex for the CRC parameter indexes.
        /// entryClassId is truncated to 16 bits, so 0x11004 becomes 0x1004.
        /// </summary>
        public void AddStruct(ushort tocIndex, int entryClassId, ushort entryIndex, ushort offset, ushort encoding)
        {
            var pmtExportStruct = new PmtExportStruct
            {
                TocIndex = tocIndex,
                EntryClassId = (ushort)entryClassId,
                EntryIndex = entryIndex,
                Offset = offset,
                Encoding = encoding
            };

            PmtExportStructs.Add(pmtExportStruct);
            if (_maxTocIndex < tocIndex) _maxTocIndex = tocIndex;
        }

        /// <summary>
        /// The double is narrowed to float here, so precision beyond float's roughly seven
        /// significant digits is lost before normalization.
        /// </summary>
        public void AddTocValue(ushort tocIndex, int entryClassId, ushort entryIndex, ushort offset, ushort encoding,
            string structPath, double value)
        {
            var pmtExportValue = new PmtExportValue
            {
                TocIndex = tocIndex,
                EntryClassId = (ushort)entryClassId,
                EntryIndex = entryIndex,
                Offset = offset,
                Encoding = encoding,
                StructPath = structPath,
                Value = (float)value
            };

            PmtExportValues.Add(pmtExportValue);
        }

        /// <summary>
        /// Inserts or replaces the table entry with this index. Indexes stay unique because an
        /// existing entry with the same index is removed first, which also keeps the dictionary Add
        /// from throwing. Index 0 goes to the front and any other index to the end, so replacing
        /// index 5 in [0,5,7] yields [0,7,5].
        /// </summary>
        public void AddConfigurationValue(short indexParams , short encoding, int value)
        {
            var insert = new Parameter
            {
                Index = (ushort) indexParams,
                Encoding = (ushort) encoding,
                Value = (uint) value
            };

            if (PmtConfig.ParamValues == null)
            {
                // First entry: the table becomes a one-element array.
                PmtConfig.ParamValues = new[] {insert};
            }
            else
            {
                var values = new List<Parameter>();
                var dictionary = new Dictionary<int, Parameter>();

                for (var i = 0; i < PmtConfig.ParamValues.Count(); i++)
                {
                    values.Add(PmtConfig.ParamValues[i]);
                    dictionary.Add(PmtConfig.ParamValues[i].Index, PmtConfig.ParamValues[i]);
                }

                if (dictionary.TryGetValue(insert.Index, out var valueToReplace))
                {
                    values.Remove(valueToReplace);
                }

                if (indexParams == 0)
                {
                    values.Insert(0, insert);
                }
                else
                {
                    values.Add(insert);
                }

                PmtConfig.ParamValues = values.ToArray();
            }
            // A replaced index keeps the count, so Count always matches the table.
            PmtConfig.Count = (short)PmtConfig.ParamValues.Length;
        }

        /// <summary>
        /// CRC over the serialized header and parameters without the trailing CRC field, so it has
        /// to be taken after the last AddConfigurationValue call.
        /// </summary>
        private uint GetConfigurationCrc()
        {
            var config = GetPmtConfigWithoutCrc().ToArray();
            var crc = Crc.CalculateTocCrc(config, 0, config.Length);
            return (uint)crc;
        }

        /// <summary>
        /// Resets the queued structs, values and index maximum; the input images, normalization
        /// data and PmtConfig are kept.
        /// </summary>
        public void ClearPmt()
        {
            PmtExportStructs = new List<PmtExportStruct>();
            PmtExportValues = new List<PmtExportValue>();
            _maxTocIndex = 0;
        }

        /// <summary>
        /// Only logs and returns when the config or structure image is missing. Any exception is
        /// logged by its message and rethrown, so the caller still sees the original failure.
        /// </summary>
        public void Compile(string param)
        {
            try
            {
                if (!_config.Any())
                {
                    _logger?.LogInformation(_loc.L("IDS_Pmt_Compiler_Compilation_Message_1"));
                    return;
                }

                if (!_structure.Any())
                {
                    _logger?.LogInformation(_loc.L("IDS_Pmt_Compiler_Compilation_Message_2"));
                    return;
                }

                // Parsing happens before the copy, so a parse failure leaves the previous
                // _newConfig in place.
                var toc = ParseConfigurationFile(_config.ToArray(), _structure.ToArray());
                _newConfig = _config.ToArray();

                // A fresh table on each compile (Count 0, no parameters) keeps repeated compiles
                // from accumulating entries.
                PmtConfig = new PmtConfig
                {
                    KlassenId = 0x1004,
                    GeneralFlags = 1,
                    Count = 0
                };

                // Writes into _newConfig in place.
                PutPmtValuesToConfig(toc, ref _newConfig);
            }
            catch (Exception exception)
            {
                _logger?.LogError(exception.Message);
                throw;
            }
        }

        /// <summary>
        /// Takes one input file of the compilation: "config" (the TOC image), "structure" (the
        /// structure definitions) or "normalization" (the Normalization element of the export tree).
        /// </summary>
        public void PackFileToLayout(string name, byte[] data)
        {
            // Unknown names are ignored; each recognised name replaces the earlier input of that
            // kind.
            switch (name)
            {
                case "config":
                    _config.Clear();
                    _config.AddRange(data);
                    break;
                case "structure":
                    _structure.Clear();
                    _structure.AddRange(data);
                    break;
                case "normalization":
                    using (var stream = new System.IO.MemoryStream(data))
                    {
                        // Deserializes as NormalizationData with root element Normalization;
                        // XmlSerializer throws InvalidOperationException on malformed input.
                        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(NormalizationData), new System.Xml.Serialization.XmlRootAttribute("Normalization"));
                        _normalizationData = (INormalizationData)serializer.Deserialize(stream);
                    }
                    break;
            }
        }

        public byte[] GetFileFromLayout(string filePath)
        {
            // Case-sensitive substring test: any path containing newConfig gets the patched image,
            // which is null before a successful Compile.
            if (!filePath.Contains("newConfig")) return null;
            return _newConfig;
        }

        /// <summary>
        /// Builds the entry tree that PutPmtValuesToConfig searches; both images go to
        /// TocReader.Init together.
        /// </summary>
        private static TocBinFileOrigin ParseConfigurationFile(byte[] config, byte[] structure)
        {
            var tocReader = new TocReader();
            tocReader.Init(config, structure);
            return tocReader.TocBinFile;
        }

        private void PutPmtValuesToConfig(TocBinFileOrigin tocBinFileOrigin, ref byte[] newConfig)
        {
            // Entry 0x1000 and its 0x1 child must exist. Later lookups and the CRC steps
            // dereference them, so a missing one surfaces as an exception that Compile logs and
            // rethrows.
            var io = tocBinFileOrigin.Entries.FirstOrDefault(entry => entry.ClassId == 0x1000);
            var ioParams = io?.Children.FirstOrDefault(entry => entry.ClassId == 0x1);

            _logger?.LogInformation(_loc.L("IDS_Pmt_Compiler_Compilation_Message_3"));
            _logger?.LogInformation(_loc.L("IDS_Pmt_Compiler_Compilation_Message_4"));

            // Values are handled independently: a lookup or normalization failure is logged and
            // skips only that value, leaving its bytes unchanged.
            foreach (var activeIndex in PmtExportValues)
            {
                //Get Value in Toc
                var (tocEntry, message) =
                    GetValueFromToc(ioParams, activeIndex.EntryClassId, activeIndex.EntryIndex, activeIndex.Offset);

                if (!string.IsNullOrEmpty(message))
                {
                    _logger?.LogError(message);
                    continue;
                }

                // Current field value widened to long; unsupported field types read as 0.
                var tocValue = ConvertTocValueToLong(tocEntry);

                //Normalization from float to int
                var (newValue, normalizationMsg) =
                    NormalizeValue(io, activeIndex.Value, activeIndex.StructPath);

                if (!string.IsNullOrEmpty(normalizationMsg))
                {
                    _logger?.LogError(normalizationMsg);
                    continue;
                }

                //Apply Encoding --> new value here
                var newByteValue = CalculateNewValue(tocValue, newValue, tocEntry.ByteSize, activeIndex.Encoding);

                var isTocValueChanged = tocValue != newByteValue ? "   *   " : "";
                var tocEntryLog = string.Format("    {0}          \t 0x{1:X4}    \t {2}      \t 0x{3:X8}   \t 0x{4:X8}   \t  {5}",
                    activeIndex.TocIndex,
                    activeIndex.EntryClassId, activeIndex.Offset, tocValue, newByteValue, isTocValueChanged);
                _logger?.LogInformation(tocEntryLog);

                // BitConverter gives the long's 8 bytes in machine byte order, and only the first
                // ByteSize of them are copied to the field's offset. On a little-endian machine a
                // 2-byte field therefore receives the two low-order bytes.
                tocValue = newByteValue;

                //Modify newValue in newConfig
                System.Array.Copy(BitConverter.GetBytes(tocValue), 0, newConfig, (int)tocEntry.ReaderOffset,
                    (int)tocEntry.ByteSize);
                // The table records the merged value, not the normalized input, cast to int and
                // stored as uint.
                AddConfigurationValue((short) activeIndex.TocIndex, (short) activeIndex.Encoding, (int) tocValue);
            }

            _logger?.LogInformation(_loc.L("IDS_Pmt_Compiler_Compilation_Message_5"));

            //Recalculate IO-Parameters CRC
            var ioParamIndex = (short) (_maxTocIndex + 1);
            // CRC parameters follow the highest AddStruct index, so a maximum of 7 gives indexes 8
            // and 9.
            var configIndex = (short) (_maxTocIndex + 2);

            // This CRC is written into newConfig before the 0x1000 CRC is taken, so the parent CRC
            // includes it when the 0x1 child lies inside the parent's range.
            var crcIoParams = CalculateCrc(ioParams, newConfig);
            AddConfigurationValue(ioParamIndex, SizeHead, (int) crcIoParams);
            _logger?.LogInformation(_loc.L("IDS_Pmt_Compiler_Compilation_Message_6", "0x0001", crcIoParams.ToString("X4")));

            //Recalculate Config CRC
           var crcConfig = CalculateCrc(io, newConfig);
           AddConfigurationValue(configIndex, SizeHead, (int) crcConfig);
           _logger?.LogInformation(_loc.L("IDS_Pmt_Compiler_Compilation_Message_6", "0x1000", crcConfig.ToString("X4")));

            //Config-CRC
            PmtConfig.Crc = GetConfigurationCrc();
            _logger?.LogInformation(_loc.L("IDS_Pmt_Compiler_Compilation_Message_7", PmtConfig.Crc.ToString("X4")));
        }

        /// <summary>
        /// The CRC covers the entry data after its 32-byte head, from head offset + 32 for DataLen
        /// + DataOffset - 32 bytes. The 4-byte result is written back at head offset + 12, so a
        /// head at 0x100 gives a range starting at 0x120 and a CRC slot at 0x10C..0x10F.
        /// </summary>
        private static uint CalculateCrc(ITocEntry tocEntry, byte[] config)
        {
            var start = (int)tocEntry.Head.ReaderOffset + SizeHead;
            var length = tocEntry.Head.Binary.DataLen + tocEntry.Head.Binary.DataOffset - SizeHead;
            var crc = Crc.CalculateTocCrc(config, start, length);
            var newCrc = BitConverter.GetBytes((uint) crc);

            System.Array.Copy(newCrc, 0, config, start - IndexCrCinHead, newCrc.Length);
            return (uint)crc;
        }

        /// <summary>
        /// Example: size 2 and encoding 8 give mask ~0xFF, and old 0x1234 with new 0x56 yields
        /// 0x1256. Encoding 0 returns the old value unchanged. Encoding 32 takes all of newValue,
        /// because the mask then comes back as 0.
        /// </summary>
        private long CalculateNewValue(long value, long newValue, ushort size, ushort encoding)
        {
            var mask = GetMask(size, encoding);
            // The int mask is sign-extended to long, so bits above 31 of the old value are also
            // kept when the encoding is below 32.
            newValue &= ~mask;
            value &= mask;
            value |= newValue;
            return value;
        }

        /// <summary>
        /// Returns the complement of encoding low-order one bits, i.e. the bits to keep from the
        /// old value. An encoding wider than the field, such as 17 for a 2-byte field, throws.
        /// </summary>
        private int GetMask(int maxDataSize, int encoding)
        {
            var maxMaskSize = maxDataSize * 8;
            if (encoding > maxMaskSize) throw new NotImplementedException(_loc.L("IDS_Pmt_Compiler_Compilation_Message_8"));

            var mask = 0;
            for (var i = 0; i < encoding; i++)
            {
                mask |= 1 << i;
            }

            return ~mask;
        }

        /// <summary>
        /// Finds the child with matching class id and data index, then the field whose absolute
        /// position equals that child's ReaderOffset plus offset; a child at 0x200 with offset 4
        /// needs a field at 0x204. A failure comes back as a localized message with a null field,
        /// not as an exception.
        /// </summary>
        private (TocEntryStructField, string) GetValueFromToc(ITocEntry itocEntry, ushort classId, ushort dataIndex, ushort offset)
        {
            var tocEntry = itocEntry.Children.FirstOrDefault(en => en.ClassId == classId && en.DataIndex == dataIndex);
            if (tocEntry == null)
            {
                var message = _loc.L("IDS_Pmt_Compiler_Compilation_Message_9", classId.ToString("X4"), dataIndex.ToString("X4"));
                return (null, message);
            }

            var entryStructOffset = tocEntry.ReaderOffset + offset;

            var x = FindEntry(tocEntry, entryStructOffset);
            if (x != null) return (x, string.Empty);

            var errorMsg = _loc.L("IDS_Pmt_Compiler_Compilation_Message_10", 
                classId.ToString("X4"), dataIndex.ToString("X4"), offset.ToString("X4"));
            return (null, errorMsg);
        }

        /// <summary>
        /// Searches depth-first through nested TocContentStruct children. The first field starting
        /// at exactly this offset wins; a field that merely spans the offset is not matched.
        /// </summary>
        private static TocEntryStructField FindEntry(ITocEntry tocEntry, long offset)
        {
            foreach (var x in tocEntry.Children)
            {
                switch (x)
                {
                    case TocEntryStructField field:
                        if (field.ReaderOffset == offset) return field;
                        break;
                    case TocContentStruct tocContentStruct:
                    {
                        var result = FindEntry(tocContentStruct, offset);
                        if (result != null) return result;
                        break;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only these six field types are read, and any other entry yields 0.
        /// </summary>
        private static long ConvertTocValueToLong(ITocEntry tocEntry)
        {
            long value = 0;
            switch (tocEntry)
            {
                case TocEntryStructFieldUlong tocEntryUlong:
                    value = tocEntryUlong.Value;
                    break;
                case TocEntryStructFieldUchar tocEntryUchar:
                    value = tocEntryUchar.Value;
                    break;
                case TocEntryStructFieldUshort tocEntryUshort:
                    value = tocEntryUshort.Value;
                    break;
                case TocEntryStructFieldShort tocEntryShort:
                    value = tocEntryShort.Value;
                    break;
                case TocEntryStructFieldByte tocEntryByte:
                    value = tocEntryByte.Value;
                    break;
                case TocEntryStructFieldInt tocEntryInt:
                    value = tocEntryInt.Value;
                    break;
                default:
                    break;
            }

            return value;
        }

        /// <summary>
        /// An empty normalizer truncates toward zero, so 2.7 becomes 2. Otherwise a matching
        /// variable supplies a formula, and without one the normalizer name selects a float bit
        /// conversion.
        /// </summary>
        private (long, string) NormalizeValue(ITocEntry tocEntry, float value, string normalizer)
        {
            if (string.IsNullOrEmpty(normalizer)) return ((long) value, string.Empty);

            var dict = new Dictionary<string, object>();
            // Substring match: the first variable whose Name contains the normalizer is used, so a
            // short normalizer can match a longer variable name.
            var variable = _normalizationData.Variables.FirstOrDefault(v => v.Name.Contains(normalizer));

            if (variable != null && !string.IsNullOrEmpty(variable.Formula))
            {
                var exp = variable.Formula;
                try
                {
                    var expressionParser = new IxbeNor.SafePmt.Compiler.Parser.ExprParser();

                    // Formula variables are written in braces. Those whose name contains Value
                    // receive the input, and the rest are read from the TOC through a
                    // normalization definition.
                    expressionParser.AddVariableMarks("{", "}");
                    var variablesInput = expressionParser.ExtractVariables(exp);
                    foreach (var varInput in variablesInput)
                    {
                        if (varInput.Contains("Value"))
                        {
                            expressionParser.AddVariable(varInput, value);
                            dict.Add(varInput, value);
                        }
                        else
                        {
                            //Add normalization value
                            var definition =
                                _normalizationData.Definitions.FirstOrDefault(def => def.Name.Contains(varInput));
                            if (definition != null)
                            {
                                var (normValue, msg) = GetNormalizationValue(tocEntry, definition);
                                if (!string.IsNullOrEmpty(msg)) return (0, msg);

                                expressionParser.AddVariable(varInput, normValue);
                                dict.Add(varInput, normValue);
                            }
                            else
                            {
                                return (0, _loc.L("IDS_Pmt_Compiler_Compilation_Message_15", varInput));
                            }
                        }
                    }

                    // dict hands every resolved input to the holder that handles the parser's
                    // UserVariableEvent; the holder's Error is checked after parsing.
                    var userVariableHolder = new UserVariableHolder(_loc) {Inputs = dict};
                    expressionParser.UserVariableEvent +=
                        userVariableHolder.UserVariableHandler;

                    // Math.Round with zero digits rounds midpoints to even, so 2.5 gives 2 and 3.5
                    // gives 4.
                    var result = (long)Math.Round(expressionParser.Parse(exp), 0);
                    // A variable the parser could not resolve rejects the value.
                    if (!string.IsNullOrEmpty(userVariableHolder.Error)) return (0, userVariableHolder.Error);
                    return (result, string.Empty);
                }
                catch (ArithmeticException e)
                {
                    // Only arithmetic errors become a message; other parser exceptions propagate
                    // up to Compile.
                    return (0, e.Message);
                }
            }

            // ReverseFloat is checked before FloatToBytes, so a name containing both uses the half
            // swap.
            if (normalizer.Contains(NormReverseFloat))
                return ((long) ReverseFloat(value), string.Empty);
            if (normalizer.Contains(NormFloatToBytes))
                return ((long) FloatToBytes(value), string.Empty);
            return (0, _loc.L("IDS_Pmt_Compiler_Compilation_Message_16", normalizer));
        }

        //Normalization: Include fixed Toc-Structures in the PMT
        private (long, string) GetNormalizationValue(ITocEntry tocEntry, INormalizationDefinition definition)
        {
            // Looks among the children of the passed entry (the 0x1000 entry here) for the class
            // named by ToCHeader, then reads the field by the definition's class, struct index and
            // offset. A null entry falls through to the not-found message.
            var entry = tocEntry?.Children.FirstOrDefault(en => en.ClassId == definition.ToCHeader);
            if (entry != null)
            {
                var (result, msg) = GetValueFromToc(entry, definition.ClassID, definition.StructIndex, definition.Offset);
                if (!string.IsNullOrEmpty(msg)) return (0, msg);

                return (ConvertTocValueToLong(result), string.Empty);
            }
            return (0, _loc.L("IDS_Pmt_Compiler_Compilation_Message_17", definition.ToCHeader));
        }

        private static uint ReverseFloat(float value)
        {
            // Swaps the two 16-bit halves of the float's bytes while keeping the order within each
            // pair, so bytes a b c d become c d a b. On a little-endian machine 1.0f (0x3F800000)
            // becomes 0x00003F80.
            var floatVals = BitConverter.GetBytes(value);
            var temp = floatVals[0];
            floatVals[0] = floatVals[2];
            floatVals[2] = temp;
            temp = floatVals[1];
            floatVals[1] = floatVals[3];
            floatVals[3] = temp;
            return BitConverter.ToUInt32(floatVals, 0);
        }

        /// <summary>
        /// Raw IEEE 754 bit pattern; for example, 1.0f gives 0x3F800000.
        /// </summary>
        private static uint FloatToBytes(float value) => BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);

        public byte[] GetPmtConfig()
        {
            // Appends the 4-byte Crc as stored, which stays 0 until a Compile has run to its end.
            var configBytes = GetPmtConfigWithoutCrc();

            configBytes.AddRange(BitConverter.GetBytes(PmtConfig.Crc));
            return configBytes.ToArray();
        }

        /// <summary>
        /// Layout: four 2-byte header fields (8 bytes), then 8 bytes per parameter (2-byte index,
        /// 2-byte encoding, 4-byte value), in BitConverter's machine byte order. Three parameters
        /// give 32 bytes, or 36 with the CRC.
        /// </summary>
        private List<byte> GetPmtConfigWithoutCrc()
        {
            var configBytes = new List<byte>();
            configBytes.AddRange(BitConverter.GetBytes(PmtConfig.KlassenId));
            configBytes.AddRange(BitConverter.GetBytes(PmtConfig.GeneralFlags));
            configBytes.AddRange(BitConverter.GetBytes(PmtConfig.Count));
            configBytes.AddRange(BitConverter.GetBytes(PmtConfig.Free));

            // A null table serializes as the 8-byte header alone.
            if (PmtConfig.ParamValues != null)
            {
                foreach (var param in PmtConfig.ParamValues)
                {
                    configBytes.AddRange(BitConverter.GetBytes(param.Index));
                    configBytes.AddRange(BitConverter.GetBytes(param.Encoding));
                    configBytes.AddRange(BitConverter.GetBytes(param.Value));
                }
            }
            return configBytes;
        }
    }

    /// <summary>
    /// AddConfigurationValue keeps Count equal to the number of ParamValues. Free is serialized but
    /// not set anywhere in this class.
    /// </summary>
    internal class PmtConfig
    {
        public short KlassenId { get; set; }
        public short GeneralFlags { get; set; }
        public short Count { get; set; } = 0x00;
        public short Free { get; set; } = 0x00;
        /// <summary>
        /// A public field rather than a property; AddConfigurationValue replaces the whole array on
        /// every change.
        /// </summary>
        public Parameter[] ParamValues;
        public uint Crc { get; set; } = 0;
    }

    /// <summary>
    /// Serialized as exactly 8 bytes per entry by GetPmtConfigWithoutCrc.
    /// </summary>
    internal class Parameter
    {
        public ushort Index { get; set; }
        public ushort Encoding { get; set; }
        public uint Value { get; set; }
    }

    /// <summary>
    /// Recorded by AddStruct; within this class only its TocIndex affects compilation, through the
    /// CRC parameter indexes.
    /// </summary>
    internal class PmtExportStruct
    {
        public ushort TocIndex { get; set; }
        public ushort EntryClassId { get; set; }
        public ushort EntryIndex { get; set; }
        public ushort Offset { get; set; }
        public ushort Encoding { get; set; }
    }

    /// <summary>
    /// StructPath selects the normalizer for Value, and Encoding is the number of low-order bits of
    /// the TOC field that the normalized Value replaces.
    /// </summary>
    internal class PmtExportValue
    {
        public ushort TocIndex { get; set; }
        public ushort EntryClassId { get; set; }
        public ushort EntryIndex { get; set; }
        public ushort Offset { get; set; }
        public ushort Encoding { get; set; }
        public string StructPath { get; set; }
        /// <summary>
        /// Set from the double passed to AddTocValue, after narrowing to float.
        /// </summary>
        public float Value { get; internal set; }
    }
}
