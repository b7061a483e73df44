/*
 * Holds two static lookups: a table from ushort class IDs to type names, and a shared
 * CHeaderParser. The table is built either from the child elements of a "ClassID_Def" XML element
 * or, when that element or the node is missing, from a built-in list. In both cases IDs 1 to 4095
 * map to "HEAD". The parser is filled by running ParseFromString on the header text in
 * TocHeaderStrings.tocHeader. Both are null until one of their initializers is called.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace TocExtractor {
    public class ClassIdToClassName {
        /// <summary>
        /// Maps a class ID to a type name. Several IDs may share one name.
        /// </summary>
        public static Dictionary<ushort, string> ClassIdToClassNameMap;

        /// <summary>
        /// After InitializecHeaderParser, its Structs holds every struct parsed from the built-in
        /// header.
        /// </summary>
        public static CHeaderParser cHeaderParser;

        /// <summary>
        /// Each child element's name becomes the class name, and its "ID" child holds the ID in
        /// hex. A null node or a missing "ClassID_Def" falls back to the built-in table.
        /// </summary>
        public static void InitializeClassIdToClassNameMap(XmlNode document) {
            if (document == null || document["ClassID_Def"] == null) {
                InitializeClassIdToClassNameMap();
                return;
            }
            ClassIdToClassNameMap = new Dictionary<ushort, string>();
            // Read the ClassId definitions
            foreach (XmlNode classDef in document["ClassID_Def"].ChildNodes) {
                ushort id = 0;
                // Only a lowercase "0x" is removed: "0x1000" parses as 4096, while "0X1000" fails
                // and the entry is skipped. Children with no "ID" element, such as comments, are
                // skipped too.
                if (classDef["ID"] != null && ushort.TryParse(classDef["ID"].InnerText.Replace("0x", ""),
                                    NumberStyles.HexNumber,
                                    NumberFormatInfo.InvariantInfo, out id)) {
                    // With a duplicate ID, the first entry in document order is kept.
                    if (!ClassIdToClassNameMap.ContainsKey(id)) {
                        if (classDef.Name != null)
                            ClassIdToClassNameMap.Add(id, classDef.Name);
                    }
                }
            }

            // IDs 1 to 4095 are always heads, so they replace any XML entry in that range.
            ClassIdToClassNameMap[(ushort)1] = "HEAD";
            // Indexer assignment is used instead of Add, so XML entries in this range are
            // overwritten instead of making the call throw.
            for (ushort i = 2; i <= 4095; i++) {
                ClassIdToClassNameMap[i] = "HEAD";
            }
        }

        /// <summary>
        /// Built-in table used when no XML definitions are given. Unlike the XML path, it also maps
        /// 4096 to "HEAD". Each key is added once, because Add throws on a repeated key.
        /// </summary>
        public static void InitializeClassIdToClassNameMap() {
            ClassIdToClassNameMap = new Dictionary<ushort, string>();
            ClassIdToClassNameMap.Add((ushort)1, "HEAD");
            for (ushort i = 2; i <= 4095; i++) {
                ClassIdToClassNameMap.Add(i, "HEAD");
            }
            ClassIdToClassNameMap.Add((ushort)4096, "HEAD");
            ClassIdToClassNameMap.Add((ushort)12304, "DEVICEDESCRIPTOR_TYP");
            ClassIdToClassNameMap.Add((ushort)20496, "DEVICE_EA_TYP");
            ClassIdToClassNameMap.Add((ushort)20497, "SMX100_BASIS_IO_TYP");
            ClassIdToClassNameMap.Add((ushort)20544, "DEVICE_Analog_Typ");
            ClassIdToClassNameMap.Add((ushort)20512, "F_In_Typ");
            ClassIdToClassNameMap.Add((ushort)20592, "F_Out_Typ");
            ClassIdToClassNameMap.Add((ushort)8352, "PLC_Timer_Typ");
            ClassIdToClassNameMap.Add((ushort)8368, "RESTART_BLOCK_Typ");
            ClassIdToClassNameMap.Add((ushort)8400, "CONFBOOL_BLOCK_Typ");
            ClassIdToClassNameMap.Add((ushort)8416, "CONF_FLIPFLOP_Typ");
            ClassIdToClassNameMap.Add((ushort)8336, "SMX100_PLC_TYP");
            ClassIdToClassNameMap.Add((ushort)16416, "LINKTABLE_Typ");
            ClassIdToClassNameMap.Add((ushort)16448, "FSoE_Typ");
            ClassIdToClassNameMap.Add((ushort)12352, "PARAM1_TYP");
            ClassIdToClassNameMap.Add((ushort)8384, "SMX100PARAM2_HEADER_TYP");
            ClassIdToClassNameMap.Add((ushort)8496, "TKrsConfigData_Header");

            // Safe drive functions
            ClassIdToClassNameMap.Add((ushort)28704, "PSC_TYP");
            ClassIdToClassNameMap.Add((ushort)28736, "ELC_TYP");
            ClassIdToClassNameMap.Add((ushort)28752, "OLC_TYP");
            ClassIdToClassNameMap.Add((ushort)28800, "DMC_TYP");
            ClassIdToClassNameMap.Add((ushort)28832, "JSS_TYP");
            ClassIdToClassNameMap.Add((ushort)28720, "ESS_TYP");
            ClassIdToClassNameMap.Add((ushort)28768, "ZSC_TYP");
            ClassIdToClassNameMap.Add((ushort)28784, "MSC_TYP");
            // SLA_TYP is reached from three IDs: 29024, 29040 and 29088.
            ClassIdToClassNameMap.Add((ushort)29024, "SLA_TYP");
            ClassIdToClassNameMap.Add((ushort)29040, "SLA_TYP");
            ClassIdToClassNameMap.Add((ushort)29072, "SRS_TYP");
            ClassIdToClassNameMap.Add((ushort)28960, "SRX_TYP");
            ClassIdToClassNameMap.Add((ushort)28688, "EDM_TYP");
            ClassIdToClassNameMap.Add((ushort)16512, "FBUS_SLAVE");
            ClassIdToClassNameMap.Add((ushort)24592, "AXIS_TYP");
            ClassIdToClassNameMap.Add((ushort)28912, "DEM_TYP");
            ClassIdToClassNameMap.Add((ushort)29088, "SLA_TYP");

            ClassIdToClassNameMap.Add((ushort)4098, "SRA");
            ClassIdToClassNameMap.Add((ushort)24597, "Robot");
            ClassIdToClassNameMap.Add((ushort)29968, "SCU_SLAVE_WITH_SAFEDATA");
            ClassIdToClassNameMap.Add((ushort)24656, "EOS_TYP");
        }

        public static void InitializecHeaderParser(XmlNode document) {

        }

        /// <summary>
        /// The text written by ParseFromString is discarded. Only the parsed structs left in
        /// cHeaderParser are kept.
        /// </summary>
        public static void InitializecHeaderParser() {
            string parserOutput = null;
            cHeaderParser = new CHeaderParser();
            cHeaderParser.ParseFromString(TocHeaderStrings.tocHeader, ref parserOutput);
        }
    }
}
