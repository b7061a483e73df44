/*
 * Reads a module description stored as XML text and generates XML elements from it. From the BOOL
 * entries of RxPdo and TxPdo it builds connector override properties and I/O code fragments; from
 * the SafetyParaMapping entries it builds property definitions with ranges, a property grid
 * grouped by index, and a script that serializes parameters into a byte area and derives a CRC.
 * Every generator reads the same lazily parsed XmlModule, so ModuleContent must be set before any
 * of them runs. The property, grid and script generators take their entries from one selection
 * method and build ids the same way, so they refer to the same properties. The script helpers
 * append elements in execution order and share script variables such as _index and _ParamCount.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PrilaVo.Core
{
    public class Module
    {
        /// <summary>
        /// Cache for the parsed root of ModuleContent. It is filled on the first read of XmlModule
        /// and never cleared, so setting ModuleContent later does not change what the generators
        /// see.
        /// </summary>
        private XElement _xmlModule;
        public String ModuleIdent{ get; set;}
        public String VendorId { get; set; }
        public String ProductCode { get; set; }
        public String Revision { get; set; }
        public String ModuleClass { get; set; }
        public int DeviceId { get; set; }
        public int DeviceSlotId { get; set; }
        public XElement DeviceSlotContent { get; set; }
        public String ModuleContent { get; set; }
        public String ModuleName { get; set; }

        public XElement XmlModule
        {
            get
            {
                if (_xmlModule == null)
                {
                    // Parsing keeps line info on the nodes. A ModuleContent that is null or not
                    // well-formed XML throws here on first access, not at assignment.
                    _xmlModule = XDocument.Parse(ModuleContent, LoadOptions.SetLineInfo).Root;
                }
                return _xmlModule;
            }
        }

        public int ModuleIdentInt()
        {
            // Delegates the conversion to the model's parser on every call; nothing is cached.
            return LORRITORModel.parseModuleIdent(ModuleIdent);
        }

        public int Appparalength { get; set; }

        /// <summary>
        /// Chooses a fixed hex string from the (LengthIn, LengthOut) pair, and both lengths must
        /// match a listed pair exactly. For example, LengthIn 8 with LengthOut 4 gives "0x6203",
        /// while 8 with 8 gives "0x620F".
        /// </summary>
        public string MACAdresse
        {
            get
            {
                if (LengthIn == 2 && LengthOut == 2)
                {
                    return "0x6202";
                }
                else if (LengthIn == 8 && LengthOut == 4)
                {
                    return "0x6203";
                }
                else if (LengthIn == 22 && LengthOut == 8)
                {
                    return "0x6204";
                }
                else if (LengthIn == 10 && LengthOut == 10)
                {
                    return "0x6205";
                }
                else if (LengthIn == 12 && LengthOut == 12)
                {
                    return "0x620B";
                }
                else if (LengthIn == 6 && LengthOut == 6)
                {
                    return "0x620E";
                }
                else if (LengthIn == 8 && LengthOut == 8)
                {
                    return "0x620F";
                }
                else if (LengthIn == 7 && LengthOut == 7)
                {
                    return "0x6214";
                }
                else
                {
                    // Any pair not listed above falls through to this value, including the default
                    // 0 and 0.
                    return "0x6190";
                }
            }
        }

        public int LengthIn { get; set; }
        public int LengthOut { get; set; }
        public String[] SpeedOrPositionArray { get; internal set; }
        public List<String> SiblingsModuleIdents { get; internal set; }
        /// <summary>
        /// Walks every RxPdo block and counts the entries whose DataType is BOOL, numbering them
        /// from 1 in document order, and returns that count. ChildrenArray must already hold an
        /// OverrideProperties child, and every counted entry needs a Name, or this throws.
        /// </summary>
        public int getCountEntryInRxPdo(XElement ChildrenArray)
        {
            List<XElement> defaultValueList = new List<XElement>();
            List<XElement> varList = new List<XElement>();
	        int index = 0;
	        foreach (XElement RxPdo in XmlModule.Elements("RxPdo")) {
		        foreach (XElement child in RxPdo.Elements()) {
			        if (child.Name.LocalName.Equals("Entry") && child.Element("DataType") != null && child.Element("DataType").Value.Equals("BOOL")) {
				        index++;
				        // Connector ids are added at once, while labels and label texts go into
				        // local lists that are added after the loop. OverrideProperties therefore
				        // gets all ids first, then all signal labels, then all texts; two BOOL
				        // entries give Input1, Input2, then 1, 2, then the two names.
				        ChildrenArray.Element("OverrideProperties").Add(addIO("IDP_Connector_Id", index, "Input" + index));
				        defaultValueList.Add(addIO("IDP_Signal_Label", index, "" + index));
				        // Only the literal prefix "Axis 1 " is removed from the label text, and
				        // only in the copy used for the label; the Name in the module XML stays as
				        // it is.
				        varList.Add(addIO("IDP_LabelText", index, child.Element("Name").Value.Replace("Axis 1 ", "")));
				        Regex entryToDelete = new Regex("Axis " + "." + " ");
				        entryToDelete.Replace(child.Element("Name").Value, "");
			        }
		        }
	        }
            ChildrenArray.Element("OverrideProperties").Add(defaultValueList);
            ChildrenArray.Element("OverrideProperties").Add(varList);
            return index;
        }
        /// <summary>
        /// Same walk as the RxPdo count, but over TxPdo blocks, naming connectors Output1 to
        /// OutputN. It also adds one IDP_Preset_Symbol_Address entry per output, whose value is the
        /// id of the PropertyString that getCodeOutputs builds for the same number.
        /// </summary>
        public int getCountEntryInTxPdo(XElement ChildrenArray)
        {
            List<XElement> defaultValueList = new List<XElement>();
            List<XElement> varList = new List<XElement>();
            List<XElement> valList = new List<XElement>();
            int index = 0;
            foreach (XElement RxPdo in XmlModule.Elements("TxPdo"))
            {
                foreach (XElement child in RxPdo.Elements())
                {
                    if (child.Name.LocalName.Equals("Entry") && child.Element("DataType") != null && child.Element("DataType").Value.Equals("BOOL"))
                    {
                        index++;
                        ChildrenArray.Element("OverrideProperties").Add(addIO("IDP_Connector_Id", index, "Output" + index));
                        valList.Add(addIO("IDP_Preset_Symbol_Address", index, "IDP_Preset_Symbol_Address_" + index));
                        defaultValueList.Add(addIO("IDP_Signal_Label", index, "" + index));
                        varList.Add(addIO("IDP_LabelText", index, child.Element("Name").Value.Replace("Axis 1 ", "")));
                        Regex entryToDelete = new Regex("Axis " + "." + " ");
                        entryToDelete.Replace(child.Element("Name").Value, "");
                    }
                }
            }
            // Resulting order in OverrideProperties: output connector ids, then preset address
            // references, then signal labels, then label texts.
            ChildrenArray.Element("OverrideProperties").Add(valList);
            ChildrenArray.Element("OverrideProperties").Add(defaultValueList);
            ChildrenArray.Element("OverrideProperties").Add(varList);
            return index;
        }
        /// <summary>
        /// Builds one input code fragment per BOOL entry in RxPdo, numbered like
        /// getCountEntryInRxPdo so that "InputN" names the same connector. bitIndex is the bit
        /// offset of each BOOL within the process data.
        /// </summary>
        public List<XElement> getCodeInputs()
        {
            List<XElement> defaultValueList = new List<XElement>();
            int index = 0;
            int bitIndex = 0;
            foreach (XElement RxPdo in XmlModule.Elements("RxPdo"))
            {
                foreach (XElement child in RxPdo.Elements())
                {
                    if (child.Name.LocalName.Equals("Entry") && child.Element("DataType") != null && child.Element("DataType").Value.Equals("BOOL"))
                    {
                        // index counts only BOOL entries for the connector name, while bitIndex
                        // also counts padding bits.
                        index++;
                        defaultValueList.Add(addCodeInput("Input" + index, bitIndex));
                        bitIndex++;
                    }
                    else if (child.Element("DataType") == null && child.Element("BitLen") != null)
                    {
                        bitIndex = bitIndex + int.Parse(child.Element("BitLen").Value);
                    }
                }
            }
            return defaultValueList;
        }

        /// <summary>
        /// Output counterpart over TxPdo. Offsets are counted the same way, and the output number
        /// passed on matches the Output numbering and the preset address ids from
        /// getCountEntryInTxPdo.
        /// </summary>
        public List<XElement> getCodeOutputs()
        {
            List<XElement> defaultValueList = new List<XElement>();
            int index = 0;
            int bitIndex = 0;
            foreach (XElement RxPdo in XmlModule.Elements("TxPdo"))
            {
                foreach (XElement child in RxPdo.Elements())
                {
                    if (child.Name.LocalName.Equals("Entry") && child.Element("DataType") != null && child.Element("DataType").Value.Equals("BOOL"))
                    {
                        index++;
                        defaultValueList.Add(addCodeOutput(index, bitIndex));
                        bitIndex++;
                    }
                    else if (child.Element("DataType") == null && child.Element("BitLen") != null)
                    {
                        bitIndex = bitIndex + int.Parse(child.Element("BitLen").Value);
                    }
                }
            }
            return defaultValueList;
        }

        /// <summary>
        /// Builds one property definition per selected SafetyParaMapping entry that has a DataType.
        /// The display name is "SubIndex: Name", and the id is formed the same way as in
        /// getDefPropertyGrid and getDefCode, so all three refer to the same property.
        /// </summary>
        public List<XElement> getDefProperties()
        {
            List<XElement> ChildrenArray = new List<XElement>();
            foreach (XElement child in getSafyParaMappingEntries())
            {
                if (child.Element("DataType") != null)
                {
                    String displayName = child.Element("SubIndex").Value + ": " + child.Element("Name").Value;
                    Regex entryToReplace = new Regex(charsBlacklist);
                    // Example: Name "Speed, max." with Index "#x2001" and SubIndex "1" gives
                    // "IDP_Speed__max__#x2001_1". Blacklisted characters become "_", and square
                    // brackets then become "-".
                    String id = "IDP_" + entryToReplace.Replace(child.Element("Name").Value, "_") + "_" + child.Element("Index").Value + "_" + child.Element("SubIndex").Value;
                    id = id.Replace('[', '-');
                    id = id.Replace(']', '-');
                    // A dictionary data type is looked up by turning the index into a type name,
                    // so "#x2001" becomes "DT2001". When none matches, the entry's own DataType
                    // element is used.
                    XElement definedDataType = parseDataType(child.Element("Index").Value.Replace("#x", "DT"), child.Element("SubIndex").Value);
                    if (definedDataType == null)
                    {
                        definedDataType = child.Element("DataType");
                    }
                    if (definedDataType != null)
                    {
                        String dataTypeName = "";
                        // Reference comparison that is true only when the fallback above was
                        // taken. In that case the type name is the element text; otherwise it
                        // comes from the found type's Name child.
                        if(definedDataType == child.Element("DataType")){
                            dataTypeName = child.Element("DataType").Value;
                        }else{
                            dataTypeName = definedDataType.Element("Name").Value;
                        }
                        XElement defaultForParsingValue = parseDefaultValue(child.Element("Index").Value, child.Element("SubIndex").Value);

                        // These start values mark "not found in the dictionary" and are replaced
                        // by defaults after parsing.
                        String minValue = "-1";
                        double maxValue = 0;
                        String defValue = "-2";

                        if(defaultForParsingValue != null){
                            XElement minData = defaultForParsingValue.Element("MinData");
                            XElement maxData = defaultForParsingValue.Element("MaxData");
                            XElement defaultData = defaultForParsingValue.Element("DefaultData");
                            if(minData != null){
                                long parse = 0;
                                // Each value is first reversed in two-character groups by
                                // reorganizeHEX and then read as hex; if that fails, the string is
                                // parsed as decimal. Example: MinData "0A00" becomes "000A" and
                                // yields 10.
                                String valueOrg = reorganizeHEX(minData.Value);
                                try{
                                    if(long.TryParse(valueOrg, System.Globalization.NumberStyles.HexNumber, null, out parse)){
                                        minValue = "" + parse;
                                    }else{
                                        minValue = "" + long.Parse(valueOrg);
                                    }
                                    
                                }catch(Exception){
                                    minValue = "" + long.Parse(valueOrg);
                                }
                            }
                            if(maxData != null){
                                long parse = 0;
                                String valueOrg = reorganizeHEX(maxData.Value);
                                try{
                                    if(long.TryParse(valueOrg, System.Globalization.NumberStyles.HexNumber, null, out parse)){
                                        maxValue = parse;
                                    }else{
                                        maxValue = long.Parse(valueOrg);
                                    }
                                }catch(Exception){
                                    maxValue = long.Parse(valueOrg);
                                }
                            }
                            if(defaultData != null){
                                long parse = 0;
                                String valueOrg = reorganizeHEX(defaultData.Value);
                                try{
                                    if(long.TryParse(valueOrg, System.Globalization.NumberStyles.HexNumber, null, out parse)){
                                        defValue = "" + parse;
                                    }else{
                                        defValue = "" + long.Parse(valueOrg);
                                    }
                                }catch(Exception){
                                    defValue = "" + long.Parse(valueOrg);
                                }
                            }
                        }
                        
	                    // Defaults are minimum 0, default 0, and as maximum the largest unsigned
	                    // value of the entry's bit length; BitLen 16 gives 2^16 - 1 = 65535. This
	                    // needs a BitLen child on the entry.
	                    if (minValue.Equals("-1")) {
		                    minValue = "0";
	                    }
	                    if (maxValue == 0) {
		                    maxValue = Math.Pow(2,int.Parse(child.Element("BitLen").Value))  - 1;
	                    }
	                    if (defValue.Equals("-2")) {
		                    defValue = "0";
	                    }	

                        // The kind of property is chosen in this order. An enumeration when the
                        // type has a BaseType. A float when the maximum exceeds int.MaxValue; a
                        // 32-bit entry with no MaxData gets 4294967295. An integer when the type
                        // name contains "int" or "word" in any case. A bool for "BOOL". Any other
                        // type adds nothing.
                        if(definedDataType != null && definedDataType.Element("BaseType") != null)
                        {//Enumeration
                            ChildrenArray.Add(addDefPropertyEnum(id, displayName, definedDataType, defValue));
                        }
                        else if (maxValue > 2147483647)
                        {//Float
                            ChildrenArray.Add(addDefPropertyNum("Float", id, displayName, defValue, minValue, maxValue.ToString()));
                        }
                        else if (dataTypeName.ToLower().Contains("int") || dataTypeName.ToLower().Contains("word"))
                        {//Int
                            ChildrenArray.Add(addDefPropertyNum("Int", id, displayName, defValue, minValue, maxValue.ToString()));
                        }else if (dataTypeName.Equals("BOOL")){//Bool
                            // Bool properties get no Minimum or Maximum, and so no range
                            // validation element either.
                            ChildrenArray.Add(addDefPropertyNum("Bool", id, displayName, defValue, null, null));
                        }
                    }
                }
            }
            return ChildrenArray;
        }

        /// <summary>
        /// Groups the ids of all selected entries into one Category per Index, in first-seen order.
        /// The category display name is the index with "#" turned into "0", so "#x2001" becomes
        /// "0x2001". Later entries with that index are appended to the existing category by
        /// matching on that name.
        /// </summary>
        public List<XElement> getDefPropertyGrid()
        {
            List<XElement> ChildrenArray = new List<XElement>();

            foreach (XElement child in getSafyParaMappingEntries())
            {
                if (child.Element("Index") != null && child.Element("Name") != null && child.Element("SubIndex") != null)
                {                   
                    bool inserted = false;
                    Regex entryToReplace = new Regex(charsBlacklist);
                    // Linear search over the categories built so far. A repeated index adds its
                    // property to the matching category instead of creating a second one.
                    foreach (XElement tempItem in ChildrenArray)
                    {                        
                        if (tempItem.Attribute("DisplayName") != null && tempItem.Attribute("DisplayName").Value == child.Element("Index").Value.Replace("#", "0"))
                        {
                            String prop = "IDP_" + entryToReplace.Replace(child.Element("Name").Value, "_") + "_" + child.Element("Index").Value + "_" + child.Element("SubIndex").Value;
                            prop = prop.Replace('[', '-');
                            prop = prop.Replace(']', '-');
                            XElement urlp = new XElement("Property");
                                urlp.Value = prop;
                                tempItem.Add(urlp);
                            inserted = true;
                        }
                    }

                    if (!inserted)
                    {                       
                        XElement urlc = new XElement("Category");
                        urlc.SetAttributeValue("Id", "IDC_" + child.Element("Index").Value.Replace("#", "0"));
                        urlc.SetAttributeValue("DisplayName", child.Element("Index").Value.Replace("#", "0"));
                        urlc.SetAttributeValue("ExpandedByDefault", "True");
                        String prop = "IDP_" + entryToReplace.Replace(child.Element("Name").Value, "_") + "_" + child.Element("Index").Value + "_" + child.Element("SubIndex").Value;
                        prop = prop.Replace('[', '-');
                        prop = prop.Replace(']', '-');
                        XElement urlpp = new XElement("Property");
                            urlpp.Value = prop;
                            urlc.Add(urlpp);
                        ChildrenArray.Add(urlc);
                    }
                }                
            }

            return ChildrenArray;
        }

        /// <summary>
        /// Builds, as a flat list of elements, the script that serializes the parameter entries
        /// into the byte area and _data, then derives a CRC and writes it back. The script
        /// variables _index, _ParamCount, _RealIndex, _byte and _data are shared between the parts
        /// built here and by the helpers below. The order of appended elements is the order in
        /// which the steps run.
        /// </summary>
        public List<XElement> getDefCode()
        {
            List<XElement> ChildrenArray = new List<XElement>();
            List<String> noOverwrite = new List<String>();
            //for each entry that is NOT BOOL begin
            foreach (XElement child in getSafyParaMappingEntries())
            {
                // The first pass covers entries without a DataType as well as non-BOOL ones. BOOL
                // entries are left out of both passes.
                if (child.Element("DataType") == null || child.Element("DataType").Value != "BOOL")
                {
                    int bitLength = 0;
                    if (child.Element("BitLen") != null)
                    {
                        bitLength = int.Parse(child.Element("BitLen").Value);
                    }
                    String index = child.Element("Index").Value;
                    // Entries with index "#x0" produce only zero bytes in _data: one Set and
                    // StoreData pair per started 8 bits. BitLen 16 gives two pairs, and a missing
                    // BitLen gives none.
                    if (index.Equals("#x0"))
                    {
                        //Hack b.c. the devices are not matching in SafetyParaMapping and SRA_Paramater => Skip all entries of index 0x0 in SafetyParaMapping and Parameterise the byte entries as in the SRA_Paramater
                        while (bitLength > 0)
                        {
                            XElement workaroundParse = new XElement("Set");
                            workaroundParse.SetAttributeValue("To", "_byte");
                            workaroundParse.SetAttributeValue("Type", "UInt32");
                            workaroundParse.Value = "0 BIT_AND 0xff";
                            ChildrenArray.Add(workaroundParse);
                            XElement workaroundParseWrite = new XElement("StoreData");
                            workaroundParseWrite.SetAttributeValue("Path", "");
                            workaroundParseWrite.SetAttributeValue("Parameter", "{_byte}");
                            workaroundParseWrite.SetAttributeValue("To", "_data");
                            ChildrenArray.Add(workaroundParseWrite);
                            bitLength -= 8;
                        }
                        if(!noOverwrite.Contains(index)){
                            noOverwrite.Add(index);
                        }
                    }
                    else
                    {
                        if(!noOverwrite.Contains(index)){
                            noOverwrite.Add(index);
                        }
                        Regex entryToReplace = new Regex(charsBlacklist);
                        String id = "IDP_" + entryToReplace.Replace(child.Element("Name").Value, "_") + "_" + child.Element("Index").Value + "_" + child.Element("SubIndex").Value;
                        id = id.Replace('[', '-');
                        id = id.Replace(']', '-');
                        // Guard on every written parameter: the step runs only when _index is
                        // below 256 and the user changed the property. The generated code then
                        // writes the index bytes, subindex and length through addDefCode.
                        XElement ifIsAssigned = new XElement("If");
                        XElement ifAndIsNumberIsAssigned = new XElement("And");
                        ifIsAssigned.Add(ifAndIsNumberIsAssigned);
                        XElement isNumber = new XElement("Less");
                        isNumber.Value = "256";
                        isNumber.SetAttributeValue("Left", "{_index}");
                        ifAndIsNumberIsAssigned.Add(isNumber);
                        XElement isAssigned = new XElement("Equal");
                        isAssigned.Value = "True";
                        isAssigned.SetAttributeValue("Left", "{" + id + ".UserDefined}");
                        ifAndIsNumberIsAssigned.Add(isAssigned);
                        XElement ifIsNotAssigned = addDefCode(id, child.Element("Index").Value, child.Element("SubIndex").Value, child.Element("BitLen").Value);
                        ifIsAssigned.Add(ifIsNotAssigned);
                        ChildrenArray.Add(ifIsAssigned);
                        // Splits the value into bytes. BitLen 32 gives multi 4, so _byte holds the
                        // value masked to 0xffffffff and _byte1 its low byte. _byte2 to _byte4
                        // take the value divided by 256, 65536 and 16777216, each masked to 0xff,
                        // which gives little-endian order.
                        int multi = int.Parse(child.Element("BitLen").Value) / 8;
                        ChildrenArray.Add(addSetByte(0, id, -1, multi));//Note: Not ideal can lead to Float but works,
                        ChildrenArray.Add(addSetByte(1, "_byte", -1));
                        for (int i = 2; i <= multi; i++)
                        {
                            ChildrenArray.Add(addSetByte(i, "_byte", Math.Pow(2, (double)(i - 1) * 8)));
                        }

                        // Every byte of the value is appended to _data outside the guard above, so
                        // _data gets these bytes whether or not the parameter was written.
                        for (int i = 1; i <= multi; i++)
                        {
                            XElement copyTempValIntoByteArray = new XElement("StoreData");
                            copyTempValIntoByteArray.Value = "";
                            copyTempValIntoByteArray.SetAttributeValue("Path", "");
                            copyTempValIntoByteArray.SetAttributeValue("Parameter", "{_byte" + i + "}");
                            copyTempValIntoByteArray.SetAttributeValue("To", "_data");
                            ChildrenArray.Add(copyTempValIntoByteArray);
                        }                        
                    }                    
                }                
            }
            // Added once after the first pass, so _index moves one step past the last written byte
            // before the write pass starts.
            XElement paramCounterInc = new XElement("Set");
            paramCounterInc.SetAttributeValue("To", "_index");
            paramCounterInc.Value = "{_index} + 1";
            ChildrenArray.Add(paramCounterInc);

            //---------------------------------------------------
            //SafetyParaMapping WRITE begin
            foreach (XElement child in getSafyParaMappingEntries())
            {
                if (child.Element("DataType") != null && !(child.Element("DataType").Value == "BOOL"))
                {
                    Regex entryToReplace = new Regex(charsBlacklist);
                    String id = "IDP_" + entryToReplace.Replace(child.Element("Name").Value, "_") + "_" + child.Element("Index").Value + "_" + child.Element("SubIndex").Value;
                    id = id.Replace('[', '-');
                    id = id.Replace(']', '-');
                    XElement ifIsAssigned = new XElement("If");
                    XElement ifAndIsNumberIsAssigned = new XElement("And");
                    ifIsAssigned.Add(ifAndIsNumberIsAssigned);
                    XElement isNumber = new XElement("Less");
                    isNumber.Value = "256";
                    isNumber.SetAttributeValue("Left", "{_index}");
                    ifAndIsNumberIsAssigned.Add(isNumber);
                    XElement isAssigned = new XElement("Equal");
                    isAssigned.Value = "True";
                    isAssigned.SetAttributeValue("Left", "{" + id + ".UserDefined}");
                    ifAndIsNumberIsAssigned.Add(isAssigned);
                    XElement ifIsNotAssigned = addDefWriteCode(id, child.Element("Index").Value, child.Element("SubIndex").Value, child.Element("BitLen").Value);
                    ifIsAssigned.Add(ifIsNotAssigned);
                    ChildrenArray.Add(ifIsAssigned);
                }
            }
            //SafetyParaMapping WRITE end
            //---------------------------------------------------
            XElement CRCFunction = new XElement("CRCFunction");
            CRCFunction.Value = "";
            CRCFunction.SetAttributeValue("Dll", "Configuration.dll");
            CRCFunction.SetAttributeValue("Function", "Configuration.CRCCalculator.UniversalCRC32");
            CRCFunction.SetAttributeValue("Polynomial", "0x814141AB");
            CRCFunction.SetAttributeValue("structName", "_data");
            ChildrenArray.Add(CRCFunction);

            // Splits the 32-bit result into two 16-bit halves. Example: Acc 0x12345678 gives _crc1
            // 0x5678 and _crc2 0x1234.
            paramCounterInc = new XElement("Set");
            paramCounterInc.Value = "{Acc} BIT_AND 0xffff";
            paramCounterInc.SetAttributeValue("To", "_crc1");
            paramCounterInc.SetAttributeValue("Type", "Int32");
            ChildrenArray.Add(paramCounterInc);

            paramCounterInc = new XElement("Set");
            paramCounterInc.Value = "({Acc} / 65536) BIT_AND 0xffff";
            paramCounterInc.SetAttributeValue("To", "_crc2");
            paramCounterInc.SetAttributeValue("Type", "Int32");
            ChildrenArray.Add(paramCounterInc);

            // When both halves are zero, appparalen is written as 0.
            XElement ifIsAssignned5 = new XElement("If");
            XElement ifAndIsRessigne5 = new XElement("And");
            XElement isNumber5 = new XElement("Equal");
            isNumber5.Value = "0";
            isNumber5.SetAttributeValue("Left", "{_crc1}");
            ifAndIsRessigne5.Add(isNumber5);
            isNumber5 = new XElement("Equal");
            isNumber5.Value = "0";
            isNumber5.SetAttributeValue("Left", "{_crc2}");
            ifAndIsRessigne5.Add(isNumber5);
            ifIsAssignned5.Add(ifAndIsRessigne5);

            XElement XML_Writeint_6 = new XElement("WriteInt");
            XML_Writeint_6.Value = "0";
            XML_Writeint_6.SetAttributeValue("Path", "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.SafePara.appparalen");
            ifIsAssignned5.Add(XML_Writeint_6);
            ChildrenArray.Add(ifIsAssignned5);

            // When no parameter was written (_ParamCount is 0), Block_Nr is set to 0.
            ifIsAssignned5 = new XElement("If");
            isNumber5 = new XElement("Equal");
            isNumber5.Value = "0";
            isNumber5.SetAttributeValue("Left", "{_ParamCount}");
            ifIsAssignned5.Add( isNumber5);

            XML_Writeint_6 = new XElement("WriteInt");
            XML_Writeint_6.Value = "0";
            XML_Writeint_6.SetAttributeValue("Path", "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.Block_Nr");
            ifIsAssignned5.Add(XML_Writeint_6);
            ChildrenArray.Add( ifIsAssignned5);

            // The two CRC halves go to consecutive ApplicationPara slots, starting at the position
            // computed by getApplicationParaIndex.
            XML_Writeint_6 = new XElement("WriteInt");
            XML_Writeint_6.Value = "{_crc1}";
            int AppParaCrcIndex = getApplicationParaIndex();
            XML_Writeint_6.SetAttributeValue("Path", "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.SafePara.ApplicationPara[" + AppParaCrcIndex + "]");
            ChildrenArray.Add(XML_Writeint_6);
            XML_Writeint_6 = new XElement("WriteInt");
            XML_Writeint_6.Value = "{_crc2}";
            AppParaCrcIndex++;
            XML_Writeint_6.SetAttributeValue("Path", "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.SafePara.ApplicationPara[" + AppParaCrcIndex + "]");
            ChildrenArray.Add(XML_Writeint_6);
            
            // Byte[0] gets five times the number of written parameters, the same step size used
            // for each parameter's offset in addDefWriteCode.
            XML_Writeint_6 = new XElement("WriteInt");
            XML_Writeint_6.Value = "{_ParamCount} * 5";
            XML_Writeint_6.SetAttributeValue("Path", "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x1010].DATA[0].T_SRA_ENTRY.Byte[0]");
            ChildrenArray.Add(XML_Writeint_6);

            // The full CRC value is also stored in the IDP_CRC_SRA property.
            paramCounterInc = new XElement("Set");
            paramCounterInc.Value = "{Acc}";
            paramCounterInc.SetAttributeValue("Property", "IDP_CRC_SRA");
            ChildrenArray.Add(paramCounterInc);

            return ChildrenArray;
        }

        /// <summary>
        /// Turns a hex string into bytes, two digits per byte, so "0AFF" gives 0x0A and 0xFF. With
        /// an odd length, the last two-character substring runs past the end and throws.
        /// </summary>
        private static byte[] StringToByteArray(String hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }
        /// <summary>
        /// Selects the parameter entries that all the SafetyParaMapping generators use. It reads
        /// every SafetyParaMapping block that has an SRA_Parameter attribute and keeps the entries
        /// with Index, SubIndex, BitLen and Name. Entries with Index "#x0" are also kept, even if
        /// other children are missing.
        /// </summary>
        private List<XElement> getSafyParaMappingEntries()
        {
            List<XElement> entries = new List<XElement>();
            foreach (XElement child in XmlModule.Elements("SafetyParaMapping"))
            {
                if (child.Attribute("SRA_Parameter") != null)
                {
                    foreach (XElement entry in child.Elements("Entry"))
                    {
                        if ((entry.Element("Index") != null && entry.Element("SubIndex") != null && entry.Element("BitLen") != null && entry.Element("Name") != null)
                            || (entry.Element("Index") != null && entry.Element("Index").Value.Equals("#x0")))
                        {// the second case is a workaround since alot of SafetyParaMapping are missing the enty with index 0
                            entries.Add(entry);
                        }
                    }
                }
            }
            // Fallback when nothing matched. Only the first SafetyParaMapping block is scanned,
            // and its first three entries are skipped. Entries whose index is "#x0000" or equals
            // the index of the second entry are also left out.
            if (entries.Count == 0)
            {//Not found brute force
                int tempCounter = 0;
                String lastIndex = "";
                if (XmlModule.Element("SafetyParaMapping") != null)
                {
                    foreach (XElement child in XmlModule.Element("SafetyParaMapping").Elements("Entry"))
                    {
                        if (tempCounter == 1 && child.Element("Index") != null)
                        {
                            lastIndex = child.Element("Index").Value;
                        }
                        if (tempCounter > 2 && child.Element("Index") != null && child.Element("SubIndex") != null && child.Element("BitLen") != null && child.Element("Name") != null && child.Element("Index").Value != "#x0000" && child.Element("Index").Value != lastIndex)
                        {
                            entries.Add(child);
                        }
                        tempCounter++;
                    }
                }
                //End Brute force
            }
            return entries;
        }

        /// <summary>
        /// Builds a Property element with Id and Index attributes and the value as text; used for
        /// the per-connector override entries.
        /// </summary>
        private XElement addIO(String id, int index, String value)
        {
            XElement res = new XElement("Property");
            res.SetAttributeValue("Id", id);
            res.SetAttributeValue("Index", index);
            res.SetValue(value);
            return res;
        }

        /// <summary>
        /// Produces an If whose code runs only when both the connector's symbol address and the
        /// parent's logical device address are non-empty. The added code loads the connector's
        /// symbol address and stores it to that bit of SDCIn, so bit offset 3 gives "ST
        /// SDCIn{IDP_Index2}.3".
        /// </summary>
        private XElement addCodeInput(String inputName, int index)
        {
            XElement _if = new XElement("If");
            XElement _and = new XElement("And");
            _if.Add(_and);
            XElement _IsNotNullInp = new XElement("IsNotNullAndNotEmpty");
            _and.Add(_IsNotNullInp);
            XElement _IsNotNullLogAdr = new XElement("IsNotNullAndNotEmpty");
            _and.Add(_IsNotNullLogAdr);

            XElement _Add = new XElement("Add");
            _if.Add(_Add);

            _IsNotNullInp.Value = "{Connectors[" + inputName + "].IDP_Symbol_Address}";
            _IsNotNullLogAdr.Value = "{Parent.IDP_LogDevAddr}";
            _Add.Value = "LD (Connectors[" + inputName + "].IDP_Symbol_Address)\n\t\t\t\tST SDCIn{IDP_Index2}." + index + "\n\t\t\t\t";
            
            return _if;
        }

        /// <summary>
        /// Produces the PropertyString that the preset address entries refer to. When the parent's
        /// logical device address is set, its default value is the output symbol address followed
        /// by "." and the bit offset.
        /// </summary>
        private XElement addCodeOutput(int id, int bitIndex)
        {
            XElement _p = new XElement("PropertyString");
            _p.SetAttributeValue("Id", "IDP_Preset_Symbol_Address_" + id);

            XElement _def = new XElement("DefaultValue");
            _p.Add(_def);

            XElement _if = new XElement("If");
            _def.Add(_if);

            XElement _IsNotNull = new XElement("IsNotNull");
            _if.Add(_IsNotNull);
            XElement _Return = new XElement("Return");
            _if.Add(_Return);

            _IsNotNull.Value = "{Parent.IDP_LogDevAddr}";
            _Return.Value = "{IDP_OutputSymbolAddress}{IDP_OutputSymbolAddressIndex}." + bitIndex;

            return _p;
        }

        /// <summary>
        /// Reverses the order of two-character groups, so "11223344" becomes "44332211"; a
        /// two-character value is returned as is. The input length must be even, or the substring
        /// at the front goes out of range.
        /// </summary>
        String reorganizeHEX(String value) {
            if (value.Length == 2) {
                return value;
            }
	        int c = value.Length - 2;
	        String parse = value.Substring(c, 2);
	        c -= 2;
            while (parse.Length < value.Length)
            {
                parse += value.Substring(c, 2);
                c -= 2;
            }
            return parse;
        }

        /// <summary>
        /// Finds where the CRC goes in ApplicationPara, counted in 16-bit words. Only the first
        /// SafetyParaMapping block without SRA_Parameter is read, and its first three entries are
        /// skipped. The bit lengths of the following non-CRC entries are summed until an entry is
        /// met whose name contains both "CRC" and "SRA", whose BitLen is 32, and which starts
        /// within the first 64 bits.
        /// </summary>
        int getApplicationParaIndex()
        {
            int bitIndex = 0;
            foreach (XElement XmlBlock in XmlModule.Elements("SafetyParaMapping"))
            {
                if (XmlBlock.Attribute("SRA_Parameter") == null)
                {
                    int counter = 0;
                    foreach (XElement entry in XmlBlock.Elements("Entry"))
                    {
                        if (counter > 2)
                        {
                            if (!entry.Element("Name").Value.Contains("CRC") || !entry.Element("Name").Value.Contains("SRA"))
                            {
                                bitIndex += int.Parse(entry.Element("BitLen").Value);
                            }
                            if (entry.Element("Name").Value.Contains("CRC") && entry.Element("Name").Value.Contains("SRA")
                                && bitIndex <= 64 && int.Parse(entry.Element("BitLen").Value) == 32)
                            {
                                // Example: two 16-bit entries before the 32-bit CRC entry sum to
                                // 32 bits, which gives slot 2; the caller then writes the halves
                                // to slots 2 and 3.
                                return bitIndex / 16;
                            }                        
                        }
                        counter++;
                    }
                    // Returns after the first such block whether or not a CRC entry was found. 0
                    // is also the result when no such block exists.
                    return 0;
                }
            }

            return 0;
        }

        /// <summary>
        /// Looks up the dictionary object with the given index and returns the Info element that
        /// holds MinData, MaxData and DefaultData for the subindex, or null. The subindex must be a
        /// decimal number, or int.Parse throws.
        /// </summary>
        XElement parseDefaultValue(String index, String subIndex)
        {
            int wantedSubIndex = int.Parse(subIndex);
            int subIndexCounter = 0;
            foreach (XElement dtdObject in XmlModule.Element("Profile").Elements("Dictionary").Elements("Objects").Elements("Object"))
            {//Check in the dictionary if we have already an subItem declared                                        
                if (dtdObject.Element("Index").Value.Equals(index))
                {
                    if (dtdObject.Elements("Info").Any() && dtdObject.Element("Info").Elements("SubItem").Any())
                    {
                        foreach (XElement info in dtdObject.Element("Info").Elements("SubItem"))
                        {
                            // A SubItem named "#x0" is not counted, so subindex 0 matches the item
                            // after it. With items "#x0", A and B, subindex 1 returns B.
                            if (info.Element("Name").Value.Equals("#x0"))
                            {
                                subIndexCounter--;
                            }
                            if (subIndexCounter == wantedSubIndex)
                            {
                                return info.Element("Info");
                            }
                            subIndexCounter++;
                        }
                    }
                    else
                    {
                        // For an object without sub-items, only subindex "0" matches, and the
                        // object's own Info is returned.
                        if (subIndex.Equals("0"))
                        {
                            return dtdObject.Element("Info");
                        }
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// Two-step lookup. It finds the data type named dataTypeName, takes the Type of its
        /// SubItem whose SubIdx text equals subIndex exactly, and returns the data type with that
        /// name. It returns null when any step finds nothing.
        /// </summary>
        XElement parseDataType(String dataTypeName, String subIndex)
        {
            foreach (XElement dtd in XmlModule.Element("Profile").Elements("Dictionary").Elements("DataTypes").Elements("DataType"))
            {//Check in the dictionary if we have already an subItem declared
                if (dtd.Element("Name").Value.Equals(dataTypeName))
                {
                    foreach (XElement subItem in dtd.Elements("SubItem"))
                    {                        
                        if (subItem.Element("SubIdx") != null && subItem.Element("SubIdx").Value.Equals(subIndex))
                        {//Find correct defininition
                            String dataTypeName2 = subItem.Element("Type").Value;
                            foreach (XElement dtd2 in XmlModule.Element("Profile").Elements("Dictionary").Elements("DataTypes").Elements("DataType"))
                            {
                                if (dataTypeName2.Equals(dtd2.Element("Name").Value))
                                {
                                    return dtd2;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Each EnumInfo of the type becomes a listed value, with its Text as display name and its
        /// Enum as value.
        /// </summary>
        XElement addDefPropertyEnum(String id, String displayName, XElement DataType, String defValue)
        {
            XElement defProp = new XElement("PropertyEnum");
            defProp.SetAttributeValue("Id", id);
            defProp.SetAttributeValue("DisplayName", displayName);

            XElement listedValues = new XElement("ListedValues");
            defProp.Add(listedValues);

            foreach (XElement child in DataType.Elements("EnumInfo"))
            {
                XElement value = new XElement("Value");
                value.SetAttributeValue("DisplayName", child.Element("Text").Value);
                value.Value = child.Element("Enum").Value;
                listedValues.Add(value);
            }
            XElement defaultValue = new XElement("DefaultValue");
            defProp.Add(defaultValue);
            defaultValue.Value = defValue;

            return defProp;
        }

        /// <summary>
        /// The element name is "Property" plus type, such as "PropertyInt". Minimum and Maximum are
        /// optional, and the range validation element is added only when both are given.
        /// </summary>
        XElement addDefPropertyNum(String type, String id, String displayName, String defVal, String min, String max)
        {
            XElement defProp = new XElement("Property" + type);
            defProp.SetAttributeValue("Id", id);
            defProp.SetAttributeValue("DisplayName", displayName);
            XElement defaultValue = new XElement("DefaultValue");
            defProp.Add(defaultValue);
            defaultValue.Value = defVal.ToString();
            if (min != null)
            {
                XElement minimum = new XElement("Minimum");
                defProp.Add(minimum);
                minimum.Value = min.ToString();
            }
            if (max != null)
            {
                XElement maximum = new XElement("Maximum");
                defProp.Add(maximum);
                maximum.Value = max.ToString();
            }
            if (min != null && max != null)
            {
                XElement inputVal = new XElement("InputValidationCloseRange");
                defProp.Add(inputVal);

            }

            return defProp;
        }

        /// <summary>
        /// The string overload parses BitLen and passes whole bytes, so "32" becomes 4. The int
        /// overload's bitLen is therefore a byte count.
        /// </summary>
        XElement addDefCode(String id, String index, String subIndex, String bitLen)
        {
            return addDefCode(id, index, subIndex, int.Parse(bitLen) / 8);
        }
        /// <summary>
        /// Emits the header of one parameter record. Each write goes to Byte[_index] after _index
        /// has been raised by one, with one more step at the end. For index "#x2001" the bytes are
        /// "0x01" then "0x20" (low byte first), then the subindex, then the byte count. The index
        /// needs at least six characters.
        /// </summary>
        XElement addDefCode(String id, String index, String subIndex, int bitLen)
        {
            XElement _if = new XElement("Code");
            _if.Add(addSetPlus1());
            _if.Add(addWriteInt("0x" + index.Substring(4, 2)));
            _if.Add(addSetPlus1());
            _if.Add(addWriteInt("0x" + index.Substring(2, 2)));
            _if.Add(addSetPlus1());
            _if.Add(addWriteInt(subIndex));
            _if.Add(addSetPlus1());
            _if.Add(addWriteInt(bitLen.ToString()));
            _if.Add(addSetPlus1());

            return _if;
        }
        XElement addDefWriteCode(String id, String index, String subIndex, String bitLen)
        {
            return addDefWriteCode(id, index, subIndex, int.Parse(bitLen) / 8);
        }
        /// <summary>
        /// Builds the value part of a parameter record. It raises _ParamCount and stores the
        /// current _index at Byte[_ParamCount * 5], so the first written parameter uses Byte[5]. It
        /// then splits the value into bytes as in the first pass and writes each byte at
        /// Byte[_index], raising _index after each.
        /// </summary>
        XElement addDefWriteCode(String id, String index, String subIndex, int bitLen)
        {
            XElement _if = new XElement("Code");

            XElement incParamCount = new XElement("Set");
            incParamCount.SetAttributeValue("To", "_ParamCount");
            incParamCount.Value = "{_ParamCount} + 1";
            _if.Add(incParamCount);

            XElement setOffset = new XElement("Set");
            setOffset.SetAttributeValue("To", "_OffsetIndex");
            setOffset.Value = "{_ParamCount} * 5";
            _if.Add(setOffset);

            XElement setBitLen = new XElement("WriteInt");
            setBitLen.SetAttributeValue("Path", "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x1010].DATA[0].T_SRA_ENTRY.Byte[{_OffsetIndex}]");
            setBitLen.Value = "{_index}";
            _if.Add(setBitLen);
            _if.Add(addSetByte(0, id, -1, bitLen));
            _if.Add(addSetByte(1, "_byte", -1));
            for (int i = 2; i <= bitLen; i++)
            {
                _if.Add(addSetByte(i, "_byte", Math.Pow(2, (double)(i - 1) * 8)));
            }

            for (int i = 1; i <= bitLen; i++)
            {
                _if.Add(addWriteInt("{_byte" + i + "}"));
                _if.Add(addSetPlus1());
            }

            return _if;
        }

        /// <summary>
        /// byteId 0 targets _byte, typed Float; other ids target _byte1 and onwards, typed UInt32.
        /// With bitLen above 0, the value is masked to that many bytes, so 2 gives 0xffff.
        /// Otherwise a divVal of -1 means no division, and any other divisor shifts the wanted byte
        /// down before masking with 0xff.
        /// </summary>
        XElement addSetByte(int byteId, String id, double divVal, int bitLen = 0)
        {
            XElement _set = new XElement("Set");
            if (byteId != 0)
            {
                _set.SetAttributeValue("To", "_byte" + byteId);
            }
            else
            {
                _set.SetAttributeValue("To", "_byte");
            }
            if (byteId != 0)
            {
                _set.SetAttributeValue("Type", "UInt32");
            }
            else
            {
                _set.SetAttributeValue("Type", "Float");
            }

            if (bitLen == 0)
            {
                if (divVal == -1)
                {
                    _set.Value = "{" + id + "} BIT_AND 0xff";
                }
                else
                {
                    _set.Value = "({" + id + "} / " + divVal + ") BIT_AND 0xff";
                }
            }
            else
            {
                String anding = "0x";
                for (int i = 0; i < bitLen; i++)
                {
                    anding += "ff";
                }
                _set.Value = "{" + id + "}" + "BIT_AND " + anding;
            }

            return _set;
        }

        /// <summary>
        /// Returns the step that increments _index, the script's byte position counter.
        /// </summary>
        object addSetPlus1()
        {
            XElement incIndex = new XElement("Set");
            incIndex.SetAttributeValue("To", "_index");
            incIndex.Value = "{_index} + 1";
            return incIndex;
        }

        /// <summary>
        /// Writes the value into the byte area at the current _index.
        /// </summary>
        XElement addWriteInt(String value)
        {
            XElement saveSettingsTo = new XElement("WriteInt");
            saveSettingsTo.SetAttributeValue("Path", "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x1010].DATA[0].T_SRA_ENTRY.Byte[{_index}]");
            saveSettingsTo.Value = value;
            return saveSettingsTo;
        }

        /// <summary>
        /// Characters that are replaced by "_" in names when ids are built; the pattern is a regex
        /// character class.
        /// </summary>
        String charsBlacklist = "[*'\",.&#^@/]";
    }
}
