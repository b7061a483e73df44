/*
 * Turns an EtherCAT module description into XML fragments for a device library: override
 * properties for the functional input and output connectors, typed property definitions and a
 * categorised property grid for the safety parameters, and a list of script-like code elements
 * (Set, WriteInt, If, StoreData, CRCFunction, AddTocElement). Each public extension method reads
 * the module's PDO entries, SafetyParaMapping and profile data types and builds XElements through
 * the private builders below. The code produced by getDefCode is order-sensitive: it relies on
 * runtime variables such as _index, _ParamCount, _wordN, _byteN, _data and Acc being set by
 * earlier elements, and on each table-of-contents element coming before the writes that target its
 * class. The public static ModuleInfo table and DefaultModuleInfo are shared mutable state read by
 * GetMACAdresse.
 */
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Helpers;
using SafePLC.LORRITOR.Import.Result;
using SafePLC.LORRITOR.Model.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SafePLC.LORRITOR.Model.Extensions
{
    /// <summary>
    /// Stateless apart from the two public static fields; every builder returns new XElements or
    /// appends to a list or element passed in by the caller.
    /// </summary>
    public static class EtherCATInfoModelLegacyExtensions
    {
        /// <summary>
        /// Ident returned by GetMACAdresse when no ModuleInfo row matches both process-data
        /// lengths.
        /// </summary>
        public static string DefaultModuleInfo = "0x6190";

        /// <summary>
        /// Searched top to bottom by GetMACAdresse, and the first row whose LengthIn and LengthOut
        /// both equal the module's input and output lengths wins, so several rows can share one
        /// ident (for example lengths 2/0 and 0/2 both give "0x6202"). Because the list is public
        /// and mutable, a change made anywhere affects every later call.
        /// </summary>
        public static List<LengthInfo> ModuleInfo =
            new List<LengthInfo>()
            {
                new LengthInfo(){ModuleIdent = "0x6200", LengthIn = 1, LengthOut = 1},
                new LengthInfo(){ModuleIdent = "0x6200", LengthIn = 1, LengthOut = 0},
                new LengthInfo(){ModuleIdent = "0x6200", LengthIn = 0, LengthOut = 1},
                new LengthInfo(){ModuleIdent = "0x6202", LengthIn = 2, LengthOut = 2},
                new LengthInfo(){ModuleIdent = "0x6202", LengthIn = 2, LengthOut = 0},
                new LengthInfo(){ModuleIdent = "0x6202", LengthIn = 0, LengthOut = 2},
                new LengthInfo(){ModuleIdent = "0x6203", LengthIn = 8, LengthOut = 4},
                new LengthInfo(){ModuleIdent = "0x6204", LengthIn = 22, LengthOut = 8},
                new LengthInfo(){ModuleIdent = "0x6205", LengthIn = 10, LengthOut = 10},
                new LengthInfo(){ModuleIdent = "0x6206", LengthIn = 12, LengthOut = 8},
                new LengthInfo(){ModuleIdent = "0x620B", LengthIn = 12, LengthOut = 12},
                new LengthInfo(){ModuleIdent = "0x620C", LengthIn = 8, LengthOut = 8},
                new LengthInfo(){ModuleIdent = "0x620D", LengthIn = 4, LengthOut = 4},
                new LengthInfo(){ModuleIdent = "0x620E", LengthIn = 6, LengthOut = 6},
                new LengthInfo(){ModuleIdent = "0x620F", LengthIn = 8, LengthOut = 8},
                new LengthInfo(){ModuleIdent = "0x6211", LengthIn = 12, LengthOut = 4},
                new LengthInfo(){ModuleIdent = "0x6212", LengthIn = 14, LengthOut = 4},
                new LengthInfo(){ModuleIdent = "0x6213", LengthIn = 12, LengthOut = 2},
                new LengthInfo(){ModuleIdent = "0x6217", LengthIn = 66, LengthOut = 66},
                new LengthInfo(){ModuleIdent = "0x6218", LengthIn = 8, LengthOut = 6},
                new LengthInfo(){ModuleIdent = "0x6219", LengthIn = 8, LengthOut = 2},
                new LengthInfo(){ModuleIdent = "0x621A", LengthIn = 14, LengthOut = 14},
                new LengthInfo(){ModuleIdent = "0x621B", LengthIn = 16, LengthOut = 16},
                new LengthInfo(){ModuleIdent = "0x621C", LengthIn = 6, LengthOut = 4},
            };

        /// <summary>
        /// Class id used for the SRA_ENTRY_APP table-of-contents element and for its WriteInt paths
        /// in the path ENTRY[...].
        /// </summary>
        private const string classId_SRA_ENTRY = "0x1003";
        /// <summary>
        /// Class id shared by the T_SRA_ENTRY table-of-contents element and all of its byte writes;
        /// both must use the same value for the writes to address the reserved entry.
        /// </summary>
        private const string classId_T_SRA_ENTRY = "0x1010";
        /// <summary>
        /// Offset between application word numbers and ApplicationPara slots: word i is written to
        /// slot i - 3 - 1, so _word4 goes to ApplicationPara[0] and _word5 to ApplicationPara[1].
        /// </summary>
        private const int appParaIndexInEntry = 3;
        /// <summary>
        /// Byte-length threshold: an application parameter length below 12 is written straight into
        /// FSoE_Typ.SafePara.ApplicationPara, while 12 or more is spread over SRA_ENTRY_APP
        /// instances.
        /// </summary>
        private const int appParaSizeInConfiguration = 12;

        /// <summary>
        /// Compared with Contains, so any data type whose name includes this text is skipped, not
        /// only an exact match.
        /// </summary>
        private const string notSupportDataType = "STRING";
       

        /// <summary>
        /// Numbers the single-bit BOOL or BIT entries of the RxPdo list from 1 and returns that
        /// count. Connector-id properties are appended to ChildrenArray's OverrideProperties child
        /// during the loop, while signal labels and label texts are gathered and appended after it,
        /// so the child ends up holding all connector ids, then all labels, then all label texts.
        /// ChildrenArray must already contain an OverrideProperties element; otherwise Element
        /// returns null and the Add call throws.
        /// </summary>
        public static int getCountEntryForFunctionalInputs(this EtherCATInfoDescriptionsModule module
            , XElement ChildrenArray
            )
        {
            List<XElement> defaultProIn = new();
            List<XElement> readOnlyIn = new();
         
            int countIn = 0;
            // A null RxPdo gives an empty sequence, and PDOs with a null Entry array are skipped,
            // so a module without inputs returns 0 and only appends the two empty lists.
            foreach (var pdo in module.RxPdo?.Where(e => e.Entry != null) ?? Array.Empty<PdoType>())
            {
                foreach (var entry in pdo.Entry.Where(e => entryIsBool(e)))
                {
                    countIn++;

                    // For the third matching entry this adds Property Id="IDP_Connector_Id"
                    // Index="3" with text "Input3"; the "InputN" names match the connector names
                    // that getCodeForInputs refers to.
                    ChildrenArray.Element("OverrideProperties").Add(addIO("IDP_Connector_Id", countIn, "Input" + countIn));
                    defaultProIn.Add(addIO("IDP_Signal_Label", countIn, countIn.ToString()??""));

                    // The label text is the value of the entry's last Name element with the exact
                    // text "Axis 1 " removed, so "Axis 1 Enable" becomes "Enable", while "Axis 2
                    // Enable" is kept unchanged.
                    readOnlyIn.Add(addIO("IDP_LabelText", countIn, entry.Name.Last().Value.Replace("Axis 1 ", "")));
                    string _result = Regex.Replace(entry.Name.Last().Value, @"Axis . ", "");
                }
            }
            // Appended only after the loop, which keeps each property kind grouped together
            // instead of interleaved per entry.
            ChildrenArray.Element("OverrideProperties").Add(defaultProIn);
            ChildrenArray.Element("OverrideProperties").Add(readOnlyIn);
            return countIn;
        }

        /// <summary>
        /// Works the same way as the input variant over TxPdo, but names connectors "OutputN" and
        /// also emits an IDP_Preset_Symbol_Address property per entry. The OverrideProperties child
        /// receives connector ids first, then preset symbol addresses, signal labels and label
        /// texts, and the method returns the number of single-bit output entries.
        /// </summary>
        public static int getCountEntryForFunctionalOutputs(this EtherCATInfoDescriptionsModule module
            , XElement ChildrenArray
            /*IDP_Connector_Id/IDP_Signal_Label/IDP_LabelText*/
            )
        {
            List<XElement> defaultProIn = new();
            List<XElement> readOnlyIn = new();
            List<XElement> readOnlyOut = new();
            int countOut = 0;
            foreach (var pdo in module.TxPdo?.Where(e => e.Entry != null) ?? Array.Empty<PdoType>())
            {
                foreach (var entry in pdo.Entry.Where(e => entryIsBool(e)))
                {
                    countOut++;
                    ChildrenArray.Element("OverrideProperties").Add(addIO("IDP_Connector_Id", countOut, "Output" + countOut));
                    // The text "IDP_Preset_Symbol_Address_N" has the same form as the Id of the
                    // PropertyString that addCodeOutput builds for output number N.
                    readOnlyOut.Add(addIO("IDP_Preset_Symbol_Address", countOut, "IDP_Preset_Symbol_Address_" + countOut));

                    defaultProIn.Add(addIO("IDP_Signal_Label", countOut, countOut.ToString() ?? ""));

                    readOnlyIn.Add(addIO("IDP_LabelText", countOut, entry.Name.Last().Value.Replace("Axis 1 ", "")));
                    string _result = Regex.Replace(entry.Name.Last().Value, @"Axis . ", "");
                }
            }
            ChildrenArray.Element("OverrideProperties").Add(readOnlyOut);
            ChildrenArray.Element("OverrideProperties").Add(defaultProIn);
            ChildrenArray.Element("OverrideProperties").Add(readOnlyIn);
            return countOut;
        }


        /// <summary>
        /// Numbers only the process-data input entries whose Size is 1; entries of any other size
        /// are skipped and do not advance the count. Entry number N is tied to connector "InputN"
        /// and to the entry's bit Position.
        /// </summary>
        public static List<XElement> getCodeForInputs(this IPrilaVoModule module)
        {
            List<XElement> codes = new List<XElement>();
            int count = 0;
            foreach (var procIn in module.ProcessDataInputs.ProcessDataEntries)
            {
                if (procIn.Size == 1)
                {
                    count++;
                    codes.Add(addCodeInput("Input" + count, procIn.Position));
                }
            }
            return codes;
        }

        /// <summary>
        /// Same numbering rule as getCodeForInputs, but it yields PropertyString elements with Ids
        /// IDP_Preset_Symbol_Address_1, _2, ... whose default values point at each single-bit
        /// output's position.
        /// </summary>
        public static List<XElement> getCodeForOutputs(this IPrilaVoModule module)
        {
            List<XElement> codes = new List<XElement>();
            int count = 0;
            foreach (var procOut in module.ProcessDataOutputs.ProcessDataEntries)
            {
                if (procOut.Size == 1)
                {
                    count++;
                    codes.Add(addCodeOutput(count, procOut.Position));
                }
            }
            return codes;
        }

        /// <summary>
        /// Builds one property definition per SafetyParaMapping entry that passes entryIsNotEmpty
        /// and is not a STRING type. An entry whose profile data type cannot be resolved produces
        /// nothing. A null SafetyParaMapping returns an empty list.
        /// </summary>
        public static List<XElement> getDefProperties(this IPrilaVoModule module)
        {

            List<XElement> properties = new List<XElement>();
            EtherCATInfoDescriptionsModule sourceModule = module.SourceModule;
            IEnumerable<IPrilaVoModuleProfileDataType> dataTypes = module.Profile.DataTypes;

            if (sourceModule.SafetyParaMapping != null)
            {
                foreach (var safe in sourceModule.SafetyParaMapping)
                {
                    foreach (var entry in safe.Entry)
                    {
                        if (entryIsNotEmpty(entry))
                        {
                            if (entry.DataType != null && entry.DataType.Value != null && entry.DataType.Value.Contains(notSupportDataType))
                            {
                                continue;
                            }
                            // For SubIndex "3" and first name "Limit" the display name is "3:
                            // Limit".
                            string entryDisplayName = entry.SubIndex + ": " + entry.Name.FirstOrDefault().Value;
                            string id = calculateId(entry.Name.FirstOrDefault().Value, entry.Index.Value, entry.SubIndex);
                           
                            Dictionary<string, object> valuesCollector = EtherCATInfoDescriptionsModuleParameterValuesCollector.CollectValues(module, entry);

                            // The type named on the entry is looked up by exact name. If
                            // FindProfileDataTypeForEntry returns an override, its type replaces
                            // that lookup even when the override type is missing from the profile,
                            // in which case typeOnEntry becomes null and the entry is skipped.
                            IPrilaVoModuleProfileDataType typeOnEntry = dataTypes.FirstOrDefault(dt => dt.Name == entry.DataType.Value);
                            SubItemType typeOverride = EtherCATInfoDescriptionsModuleParameterValuesCollector.FindProfileDataTypeForEntry(module, entry);
                            if (typeOverride != null)
                            {
                                typeOnEntry = dataTypes.FirstOrDefault(dt => dt.Name == typeOverride.Type);
                            }

                            if (typeOnEntry != null)
                            {
                                // A data type with a BaseType is emitted as an enum, and its
                                // default is decoded with the base type rather than with the enum
                                // type itself.
                                if (typeOnEntry.BaseType != null) //is Enum?, create Enum
                                {
                                    string defenitionValue = null;

                                    convertBytesToValue(typeOnEntry.BaseType, "Default", valuesCollector, out defenitionValue);

                                    properties.Add(addDefPropertyEnum(id, entryDisplayName, typeOnEntry, defenitionValue));
                                }
                                else //num or datatime
                                {
                                    string dataTypeString, defVal;
                                    // convertBytesToValue returns "DT" either when no key
                                    // containing "Default" exists or when the type is unknown to
                                    // LORRITORValueTypes; the branch at the "DT" check tells these
                                    // two cases apart.
                                    dataTypeString = convertBytesToValue(typeOnEntry.Name, "Default", valuesCollector, out defVal);

                                    string min;
                                    convertBytesToValue(typeOnEntry.Name, "Min", valuesCollector, out min);
                                    // A missing minimum falls back to "0".
                                    if (min == null)
                                    {
                                        min = "0";
                                    }

                                    string max;
                                    convertBytesToValue(typeOnEntry.Name, "Max", valuesCollector, out max);
                                    // A missing maximum falls back to 2 to the power of BitSize,
                                    // so a 16-bit type gets "65536".
                                    if (max == null)
                                    {
                                        max = Math.Pow(2, typeOnEntry.BitSize).ToString();
                                    }

                                    // When the type is known but no default value exists,
                                    // convertBytesToValue returned "DT" before its own lookup, so
                                    // the lookup is repeated here and the property gets that
                                    // result type with a default of "0". If the type is unknown as
                                    // well, no property is added for the entry.
                                    if (dataTypeString == "DT")
                                    {
                                        LORRITORValueTypes.LORRITORValueType lorritorValueType = LORRITORValueTypes.GetLORRITORValueType(typeOnEntry.Name);
                                        if (lorritorValueType != null)
                                        {
                                            dataTypeString = lorritorValueType.ResultTypeName;
                                            properties.Add(addDefPropertyNum(dataTypeString, id, entryDisplayName, "0", min, max));
                                        }
                                    }
                                    else
                                    {
                                        // The element name is "Property" followed by the result
                                        // type name, so a result type name of X produces an
                                        // element named PropertyX.
                                        properties.Add(addDefPropertyNum(dataTypeString, id, entryDisplayName, defVal, min, max));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return properties;
        }

        /// <summary>
        /// Groups the same filtered entries as getDefProperties into expanded Category elements,
        /// one per object index. Each Property carries the calculateId value, so the grid lines up
        /// with the definitions from getDefProperties. A null SafetyParaMapping gives an empty
        /// list.
        /// </summary>
        public static List<XElement> getDefPropertyGrid(this IPrilaVoModule module) 
        {
            List<XElement> properties = new List<XElement>();
            EtherCATInfoDescriptionsModule sourceModule = module.SourceModule;
            Dictionary<string, XElement> categoriesId2category = new();
            if (sourceModule.SafetyParaMapping != null)
            {
                foreach (var safe in sourceModule.SafetyParaMapping)
                {
                    foreach (var entry in safe.Entry)
                    {
                        if (entryIsNotEmpty(entry))
                        {
                            if (entry.DataType != null && entry.DataType.Value != null && entry.DataType.Value.Contains(notSupportDataType))
                            {
                                continue;
                            }
                            IPrilaVoModuleProfileDataType dataTypeOnEntry = null;

                            SubItemType typeOverride = EtherCATInfoDescriptionsModuleParameterValuesCollector.FindProfileDataTypeForEntry(module, entry);

                            Dictionary<string, string> properties2 = new Dictionary<string, string>();
                            // ReadOnly is set only when a profile override exists and its access
                            // text contains "ro". An override without Flags or Access makes this
                            // line throw.
                            if (typeOverride != null && typeOverride.Flags.Access.Value.Contains("ro"))
                            {
                                properties2.Add("ReadOnly", "True");
                            }

                            // "#" is replaced by "0" so that index "#x2001" gives category id
                            // "IDC_0x2001"; entries that share an index therefore land in the same
                            // category.
                            string categoryId = "IDC_" + entry.Index.Value.Replace("#", "0");
                            XElement propertyElement = createProperty(properties2,
                                value: calculateId(entry.Name.FirstOrDefault().Value, entry.Index.Value, entry.SubIndex)
                                );

                            // The first entry seen for an index creates the category, and later
                            // entries with that index are only appended to it.
                            if (categoriesId2category.ContainsKey(categoryId))
                            {
                                categoriesId2category[categoryId].Add(propertyElement);
                            }
                            else
                            {
                                XElement category = new XElement("Category");
                                category.SetAttributeValue("Id", categoryId);
                                // The display name starts as the index with "#" replaced, for
                                // example "0x2001", and the name of the first matching profile
                                // object is appended when one is found.
                                string categoryDisplayName = entry.Index.Value.Replace("#", "0");

                                var profileObjects = EtherCATInfoDescriptionsModuleParameterValuesCollector.FindProfileObjects(module, entry.Index.Value);
                                if (profileObjects != null && profileObjects.Any())
                                {
                                    categoryDisplayName = categoryDisplayName + " " + profileObjects.First().Name;
                                }

                                category.SetAttributeValue("DisplayName", categoryDisplayName);
                                category.SetAttributeValue("ExpandedByDefault", "True");
                                category.Add(propertyElement);
                                categoriesId2category.Add(categoryId, category);
                            }
                        }
                    }
                }
            }
            properties.AddRange(categoriesId2category.Values);
            return properties;
        }

        /// <summary>
        /// Looks among the direct children of element for those with Id IDCH_SSIAbsolut and
        /// IDCH_Axis1, adds the matching extra properties to each, and switches the axis child's
        /// LibraryObjectId depending on whether Speed or Position is set. Every direct child must
        /// have an Id attribute, and the found children need an OverrideProperties element and a
        /// LibraryObjectId attribute; otherwise the null result makes these lines throw.
        /// </summary>
        public static void getDefPropertyForChildren(this IPrilaVoModule module, XElement element) 
        {
            var dSSIItem = element.Elements().FirstOrDefault(e => e.Attribute("Id").Value == "IDCH_SSIAbsolut");
            if (dSSIItem != null) dSSIItem.Element("OverrideProperties").Add(getProperyforChildSSI(module));
            var dAxisItem = element.Elements().FirstOrDefault(e => e.Attribute("Id").Value == "IDCH_Axis1");
            if (dAxisItem != null)
            {
                dAxisItem.Element("OverrideProperties").Add(getProperyforChildAxis(module));
                 // The same Speed-or-Position test as in getProperyforChildAxis, so the TR variant
                 // of the library object is chosen exactly when the axis properties were added.
                 if(!string.IsNullOrEmpty(module.Speed) || !string.IsNullOrEmpty(module.Position))
                {

                    dAxisItem.Attribute("LibraryObjectId").Value = "IDE_TR_Profile_Axis_Ch";
                }
                else
                {
                    dAxisItem.Attribute("LibraryObjectId").Value = "IDE_Profile_Axis_Ch";
                }
            }
        }

        /*Properties: IDP_UseSCPResolution & IDP_WriteConfiguration*/
        private static List<XElement> getProperyforChildSSI(this IPrilaVoModule module) //IDCH_SSIAbsolut
        {
            // Always returns exactly one property: IDP_UseSCPResolution "True" when Speed or
            // Position is set, otherwise IDP_WriteConfiguration "False".
            List<XElement> properties = new List<XElement>();
            if (!string.IsNullOrEmpty(module.Speed) || !string.IsNullOrEmpty(module.Position))
            {
                properties.Add(createProperty(new Dictionary<string, string>() { { "Id", "IDP_UseSCPResolution" } }, "True"));
            }
            else
            {
                properties.Add(createProperty(new Dictionary<string, string>() { { "Id", "IDP_WriteConfiguration" } }, "False"));
            }
            return properties;
        }

        /*Properties: IDP_Instance, IDP_StartPos0, IDP_StartSpeed0, IDP_SwapType, IDP_Show_User_Unit_Assignment */
        private static List<XElement> getProperyforChildAxis(this IPrilaVoModule module) //IDCH_Axis1
        {
            // Returns nothing when neither Speed nor Position is set. When both are set it returns
            // the five base properties, when only Speed is set it adds a connector count of 1, and
            // when only Position is set it also marks the first connector as not speed.
            List<XElement> properties = new List<XElement>();
            if (!string.IsNullOrEmpty(module.Speed) || !string.IsNullOrEmpty(module.Position))
            {
                properties.Add(createProperty(new Dictionary<string, string>() { { "Id", "IDP_Instance" } }, "0"));
                properties.Add(createProperty(new Dictionary<string, string>() { { "Id", "IDP_StartPos0" } }, "255"));
                properties.Add(createProperty(new Dictionary<string, string>() { { "Id", "IDP_StartSpeed0" } }, "255"));
                properties.Add(createProperty(new Dictionary<string, string>() { { "Id", "IDP_SwapType" } }, "50"));
                properties.Add(createProperty(new Dictionary<string, string>() { { "Id", "IDP_Show_User_Unit_Assignment" } }, "True"));
                if (!string.IsNullOrEmpty(module.Speed) && string.IsNullOrEmpty(module.Position)) 
                {
                    properties.Add(createProperty(new Dictionary<string, string>() { { "Id", "IDP_Number_Of_Connectors" } }, "1"));
                }
                if (string.IsNullOrEmpty(module.Speed) && !string.IsNullOrEmpty(module.Position))
                {
                    properties.Add(createProperty(new Dictionary<string, string>() { { "Id", "IDP_Number_Of_Connectors" } }, "1"));
                    properties.Add(createProperty(new Dictionary<string, string>() { { "Id", "IDP_First_Is_Speed" } }, "False"));
                }

            }
            return properties;


        }

        /// <summary>
        /// attributes may be null, in which case the element gets only its text value.
        /// </summary>
        private static XElement createProperty(Dictionary<string, string> attributes, string value)
        {
            XElement propertyElement = new XElement("Property");
            if (attributes != null)
            {
                foreach (var pair in attributes)
                {
                    propertyElement.SetAttributeValue(pair.Key, pair.Value);
                }
            }
            propertyElement.Value = value;
            return propertyElement;
        }

        /// <summary>
        /// Builds the full parameter-writing script in a required order. The module ident is
        /// written first. When SafetyParaMapping exists, the SRA block comes next (table of
        /// contents, definitions, writes, byte count, CRC), followed by the application-parameter
        /// words and the SCX-dependent free fields. The PDO descriptors are written last in every
        /// case.
        /// </summary>
        public static List<XElement> getDefCode(this IPrilaVoModule module)
        {
            List<XElement> codes = new List<XElement>();
            EtherCATInfoDescriptionsModule sourceModule = module.SourceModule;
            codes.Add( addWriteInt(GetMACAdresse(module), "0x4020", "LINKTABLE_Typ.MACAdresse"));

            if (sourceModule.SafetyParaMapping != null)
            {
                // The SRA block is emitted only when at least one mapping has SRA_Parameter set.
                if (moduleContainSRASafetyParameters(sourceModule))
                {
                    // The table-of-contents element reserves one T_SRA_ENTRY before any WriteInt
                    // targets that class id.
                    codes.Add(addTocElement(classId_T_SRA_ENTRY, "T_SRA_ENTRY", "1"));
                    createDefenitionSafetyParameters(sourceModule, codes);
                    // Advances _index once past the last definition byte, so the value writes that
                    // follow start at the next free byte.
                    codes.Add(addSet("{_index} + 1", "_index"));
                    createWritingSafetyParameters(sourceModule, codes);
                    // Byte 0 receives five times the runtime parameter count, so three written
                    // parameters give 15.
                    codes.Add(addWriteInt("{_ParamCount} * 5", classId_T_SRA_ENTRY, "T_SRA_ENTRY.Byte[0]"));
                    createCalculationCRCForSafetyParameters(sourceModule, codes);
                }

                // Emits the appparalen write and returns the byte length of the fourth and later
                // entries of the first application mapping.
                int appLen = writeApplicationParaLength(module, 0, codes);
                List<XElement> appCodes = new List<XElement>();
                // The word-packing code is collected in its own list so that the zero
                // initialisations of _word1 to _wordN can be placed ahead of it.
                int wordCount = addApplicationParameter(module, appCodes);
                for (int i = 1; i <= wordCount; i++)
                {
                    // Every word the packing code touches is declared as Int32 zero before it is
                    // OR-ed into.
                    codes.Add(addSet("0", "_word" + i.ToString(), type: "Int32"));
                }
                codes.AddRange(appCodes);
                {
                    // Placed after the packing code so that a non-null watchdog property overrides
                    // whatever the packing wrote into _word2.
                    XElement ifNotNUll = new XElement("If");
                    XElement isNotNull = new XElement("IsNotNull");
                    isNotNull.Value = "{MyAxisDevice.IDP_Watchdog}";
                    ifNotNUll.Add(isNotNull);
                    ifNotNUll.Add(addSet("{MyAxisDevice.IDP_Watchdog}", "_word" + 2.ToString(), type: "Int32"));
                    codes.Add(ifNotNUll);
                }
                // _word3 is likewise overwritten with the application length after packing.
                codes.Add(addSet(appLen.ToString(), "_word" + 3.ToString(), type: "Int32"));
                // For example, appLen 8 with wordCount 6 writes _word4 to ApplicationPara[0],
                // _word5 to [1] and _word6 to [2], and then sets _AppParam to 0.
                if (appLen < appParaSizeInConfiguration)
                {
                    for (int i = 4; i <= wordCount; i++)
                    {
                        int newI = (i - appParaIndexInEntry) - 1;
                        codes.Add(addWriteInt("{_word" + i.ToString() + "}", "0x4040", "FSoE_Typ.SafePara.ApplicationPara[" + newI.ToString() + "]"));
                    }
                    codes.Add(addSet("0", "_AppParam", type: "Int32"));
                }
                else
                {
                    List<XElement>  appEntryCodes = new List<XElement>();
                    // In the SRA_ENTRY_APP branch, _word0 becomes _word3 plus 6 at run time and is
                    // written as the first ApplicationPara value.
                    codes.Add(addSet("{_word3} + 6", "_word" + 0.ToString(), type: "Int32"));
                    // The entry writes are built first so that their instance count is known, but
                    // the table-of-contents element is added to codes ahead of them.
                    int appEntryCnt = createWritingSafetyNonSRAEntryApp(appEntryCodes, wordCount);
                    codes.Add(addTocElement(classId_SRA_ENTRY, "SRA_ENTRY_APP", appEntryCnt.ToString()));
                    codes.AddRange(appEntryCodes);
                    // _AppParam 2 marks the SRA_ENTRY_APP layout; createConditionForSCX writes
                    // this variable into FSoE_Typ.Free, so _AppParam must be set before it.
                    codes.Add(addSet("2", "_AppParam", type: "Int32"));
                }
                codes.Add(createConditionForSCX());
                codes.Add(addWriteInt("11", "0x4040", "FSoE_Typ.SafePara.free"));
            }
            // Runs whether or not safety parameters exist, so the script always ends with the PDO
            // length and descriptor writes.
            createWritingPDOParameters(module, codes);
            return codes;
        }

        /// <summary>
        /// Produces Property with Id and Index attributes and the value as text.
        /// </summary>
        private static XElement addIO(string id, int index, string value)
        {
            XElement doc = new XElement("Property");
            doc.SetAttributeValue("Id", id);
            doc.SetAttributeValue("Index", index);
            doc.SetValue(value);
            return doc;
        }

        /// <summary>
        /// Builds an If whose And requires both the connector's IDP_Symbol_Address and the parent's
        /// IDP_LogDevAddr to be non-empty, followed by an Add element with a load/store snippet.
        /// For input "Input2" at bit position 5 the snippet loads
        /// Connectors[Input2].IDP_Symbol_Address and stores it to SDCIn{IDP_Index2}.5.
        /// </summary>
        private static XElement addCodeInput(string inputName, int index)
        {

            {
                XElement docIf = new XElement("If");

                {
                    XElement docAnd = new XElement("And");
                    docIf.Add(docAnd);
                    {
                        XElement docCondInitiated = new XElement("IsNotNullAndNotEmpty");
                        docAnd.Add(docCondInitiated);
                        {
                            XElement docCondTrue = new XElement("IsNotNullAndNotEmpty");
                            docAnd.Add(docCondTrue);

                            // The Add element is a sibling of the And inside the If, not part of
                            // the condition; the texts are filled in after the elements are
                            // linked, which works because the same XElement instances are
                            // modified.
                            XElement docAdd = new XElement("Add");
                            docIf.Add(docAdd);

                            docCondInitiated.Value = "{Connectors[" + inputName + "].IDP_Symbol_Address}";
                            docCondTrue.Value = "{Parent.IDP_LogDevAddr}";
                            docAdd.Value = "LD (Connectors[" + inputName + "].IDP_Symbol_Address)" +
                                            "\n\t\t\t\t" + "ST SDCIn{IDP_Index2}." + index + "\n\t\t\t\t";
                        }
                    }
                }
                return docIf;
            }

        }

        /// <summary>
        /// Builds a PropertyString whose DefaultValue returns
        /// "{IDP_OutputSymbolAddress}{IDP_OutputSymbolAddressIndex}.&lt;bit&gt;" only when the
        /// parent's IDP_LogDevAddr is not null, for example ".7" appended for bit 7.
        /// </summary>
        private static XElement addCodeOutput(int id, int bitIndex)
        {
                XElement docPropertyString = new XElement("PropertyString");
                docPropertyString.SetAttributeValue("Id", "IDP_Preset_Symbol_Address_" + id);
                {
                    XElement code = new XElement("DefaultValue");
                    docPropertyString.Add(code);
                    {
                        XElement docIf = new XElement("If");
                        code.Add(docIf);

                        {
                            XElement docCondTrue = new XElement("IsNotNull");
                            docIf.Add(docCondTrue);
                            {
                                XElement docReturn = new XElement("Return");
                                docIf.Add(docReturn);

                                docCondTrue.Value = "{Parent.IDP_LogDevAddr}";
                                docReturn.Value = "{IDP_OutputSymbolAddress}{IDP_OutputSymbolAddressIndex}." + bitIndex;
                            }
                        }
                    }
                }
                return docPropertyString;
        }

        /// <summary>
        /// An entry counts as empty when it has no Name list, its first name has no value, it has
        /// no DataType, or its index text contains "#x0". Because this is a substring test, "#x0",
        /// "#x0000" and any other index text beginning "#x0" all count as empty, while "#x2000"
        /// does not. An empty Name list or a null Index makes this throw.
        /// </summary>
        private static bool entryIsNotEmpty(PdoTypeEntry entry)
        {
            return entry.Name != null && entry.Name.First().Value != null && entry.DataType != null && !entry.Index.Value.Contains("#x0000") && !entry.Index.Value.Contains("#x0");
        }
        /// <summary>
        /// True only for a non-empty entry typed exactly BOOL or BIT with a bit length of 1; a BOOL
        /// with BitLen 8 is not treated as a bit.
        /// </summary>
        private static bool entryIsBool(PdoTypeEntry entry)
        {
            if (entryIsNotEmpty(entry))
            {
                if (entry.DataType.Value == "BOOL" || entry.DataType.Value == "BIT")
                {
                    return entry.BitLen == 1;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces each character of * ' " , . &amp; # ^ @ / in the name with "_", leaves the
        /// index and subindex as they are, and turns square brackets anywhere in the result into
        /// "-". Name "Speed.Max[1]", index "#x2001" and subIndex "3" give
        /// "IDP_Speed_Max-1-_#x2001_3". A null name gives an empty name part.
        /// </summary>
        private static string calculateId(string name, string index, string subIndex)
        {
            Regex _regex = new Regex("[*'\",.&#^@/]");
            string _id = name == null ? "" : _regex.Replace(name, "_");

            return ("IDP_" + _id + "_" + index + "_" + subIndex).Replace('[', '-').Replace(']', '-');
        }

        /// <summary>
        /// Picks the collected values whose key contains valueName as a substring, so "Default"
        /// also matches a key such as "DefaultData", and uses the first one. Returns "DT" with a
        /// null value when none match; otherwise returns the known result type name, or "DT" when
        /// the type is unknown. String values are parsed through ESIHEX and rendered back to text.
        /// Byte arrays are decoded by the value type or, for unknown types, shown as hyphenated hex
        /// such as "01-0A". Any other value type fails the byte[] cast.
        /// </summary>
        private static string convertBytesToValue(string type, string valueName, IReadOnlyDictionary<string, object> valuePairs, out string value)
        {
            string dataTypeString = "DT";
            value = null;
            var items = valuePairs.Where(it => it.Key.Contains(valueName));
            if (!items.Any())
            {
                return dataTypeString;
            }
            var valueType = LORRITORValueTypes.GetLORRITORValueType(type);
            if (valueType != null)
            {
                dataTypeString = valueType.ResultTypeName;
            }
            if (items.First().Value is string)
            {
                value = items.First().Value.ToString();
                var v  = ESIHEX.Create(value).ToString();
                value = v;
            }
            else
            {
                byte[] byteArray = (byte[])items.First().Value;
                if (valueType != null)
                {
                    value = valueType.GetValue(byteArray);
                }
                else
                {
                    value = BitConverter.ToString(byteArray);
                }
            }
            return dataTypeString;
        }

        /// <summary>
        /// Emits an empty DefaultValue when defVal is null, adds Minimum and Maximum only when
        /// given, and adds the InputValidationCloseRange marker only when both bounds are present.
        /// getDefProperties always fills both bounds, so its numeric properties always carry the
        /// marker.
        /// </summary>
        private static XElement addDefPropertyNum(string type, string id, string displayName, string defVal, string min, string max)
        {

            XElement propertyElement = new XElement("Property" + type);
            propertyElement.SetAttributeValue("Id", id);
            propertyElement.SetAttributeValue("DisplayName", displayName);

            XElement DefaultValue = new XElement("DefaultValue");
            propertyElement.Add(DefaultValue);

            if (defVal != null)
            {
                DefaultValue.Value = defVal.ToString();
            }

            if (min != null)
            {
                XElement Minimum = new XElement("Minimum");
                propertyElement.Add(Minimum);

                Minimum.Value = min.ToString();
            }

            if (max != null)
            {
                XElement Maximum = new XElement("Maximum");
                propertyElement.Add(Maximum);

                Maximum.Value = max.ToString();
            }

            if (min != null && max != null)
            {
                XElement InputValidationCloseRange = new XElement("InputValidationCloseRange");
                propertyElement.Add(InputValidationCloseRange);
            }

            return propertyElement;
        }

        /// <summary>
        /// Lists every EnumInfoType item of the data type as a Value, using the item's first Text
        /// as the display name and its Enum as the value; items of other types are ignored. The
        /// DefaultValue stays empty when defValue is null.
        /// </summary>
        private static XElement addDefPropertyEnum(string id, string displayName, IPrilaVoModuleProfileDataType DataType, string defValue)
        {

            XElement propertyElement = new XElement("PropertyEnum");
            propertyElement.SetAttributeValue("Id", id);
            propertyElement.SetAttributeValue("DisplayName", displayName);

            XElement listedValues = new XElement("ListedValues");
            propertyElement.Add(listedValues);

            foreach (var item in DataType.Items.OfType<EnumInfoType>())
            {
                XElement value = new XElement("Value");
                value.SetAttributeValue("DisplayName", item.Text.First().Value);
                value.Value = item.Enum;
                listedValues.Add(value);
            }

            XElement DefaultValue = new XElement("DefaultValue");
            propertyElement.Add(DefaultValue);

            if (defValue != null)
            {
                DefaultValue.Value = defValue;
            }

            return propertyElement;
        }

        /// <summary>
        /// The path is
        /// "ENTRY[{_RealIndex}].DATA[0].ENTRY[&lt;class&gt;].DATA[&lt;DataIndex&gt;].&lt;name&gt;".
        /// For example, ("2", "0x4040", "FSoE_Typ.Block_Nr") writes "2" to
        /// ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.Block_Nr, and DataIndex
        /// selects which reserved instance is written.
        /// </summary>
        private static XElement addWriteInt(string value, string EntryIndex, string EntryName, string DataIndex = "0")
        {

            XElement doc = new XElement("WriteInt");
            doc.Value = value;
            doc.SetAttributeValue("Path", "ENTRY[{_RealIndex}].DATA[0].ENTRY[" + EntryIndex + "].DATA[" + DataIndex + "]." + EntryName);
            
            return doc;
        }


       /// <summary>
       /// Reserves Count instances of the given class and type under ENTRY[{_RealIndex}]; writes to
       /// that class id must come after this element in the script.
       /// </summary>
       private static XElement addTocElement(string ClassId, string Type, string Count)
       {
           XElement doc = new XElement("AddTocElement");
           doc.SetAttributeValue("Path", "ENTRY[{_RealIndex}]");
           doc.SetAttributeValue("ClassId", ClassId);
           doc.SetAttributeValue("Type", Type);
           doc.SetAttributeValue("Count", Count);
           return doc;
       }

        /// <summary>
        /// True when at least one mapping has SRA_Parameter set; a null SafetyParaMapping gives
        /// false.
        /// </summary>
        private static bool moduleContainSRASafetyParameters(this EtherCATInfoDescriptionsModule module)
        {
            if (module.SafetyParaMapping != null)
            {
                return module.SafetyParaMapping.Where(safe => safe.SRA_Parameter).Count() > 0;
            }
            return false;
        }

        /// <summary>
        /// Emits definition code for every entry of every SRA mapping and returns the total bit
        /// length divided by 8, so entries of 16, 8 and 32 bits give 7. BOOL and STRING entries
        /// still count toward this total even though createDefenitionSafetyEntry emits nothing for
        /// them.
        /// </summary>
        private static int createDefenitionSafetyParameters(this EtherCATInfoDescriptionsModule module, List<XElement> elements)
        {
            int countSafetyEntriesBits = 0;

            foreach (var safe in module.SafetyParaMapping.Where(safe => safe.SRA_Parameter))
            {
                foreach (var entry in safe.Entry)
                {
                    countSafetyEntriesBits += entry.BitLen;
                    createDefenitionSafetyEntry(entry, elements, true);
                    
                }
                
            }
            return countSafetyEntriesBits / 8;
        }

        /// <summary>
        /// Emits nothing for BOOL and STRING entries. An index of "#x0" or "0" marks padding, which
        /// stores zero bytes into _data. Any other index gets a guarded If that writes its
        /// descriptor bytes, followed by code that splits the value into bytes and appends them to
        /// _data, which the CRC later reads.
        /// </summary>
        private static void createDefenitionSafetyEntry(PdoTypeEntry entry, List<XElement> elements, bool dependUserDefined = true)
        {
            if (entry.DataType != null && entry.DataType.Value == "BOOL" )
            {
                return;
            }
            if (entry.DataType != null && entry.DataType.Value != null && entry.DataType.Value.Contains(notSupportDataType))
            {
                return;
            }

            string index = entry.Index.Value;
            if (index.Equals("#x0") || index.Equals("0"))
            {
                // One zero byte per started 8 bits: BitLen 16 stores two bytes, BitLen 12 also
                // two, and BitLen 0 none.
                for (int i = entry.BitLen; i > 0; i -= 8)
                {
                    elements.Add(addSet("0 BIT_AND 0xff", "_byte", type: "Uint32"));
                    XElement docFree = new XElement("StoreData");
                    docFree.SetAttributeValue("Path", "");
                    docFree.SetAttributeValue("Parameter", "{_byte}");
                    docFree.SetAttributeValue("To", "_data");
                    elements.Add(docFree);
                }
            }
            else
            {
                // Real entries need an index text of at least six characters, because addDefCode
                // takes characters 2-3 and 4-5 of it.
                string id = calculateId(entry.Name.First().Value, entry.Index.Value, entry.SubIndex);

                XElement docIf = new XElement("If");

                {
                    XElement docAnd = new XElement("And");
                    docIf.Add(docAnd);

                    // The descriptor bytes are written only while _index is below 256 and, when
                    // dependUserDefined is true, only when the parameter's UserDefined flag is
                    // True.
                    XElement docLess = new XElement("Less");
                    docLess.Value = "256";
                    docLess.SetAttributeValue("Left", "{_index}");
                    docAnd.Add(docLess);

                    if (dependUserDefined)
                    {
                        XElement docEqual = new XElement("Equal");
                        docEqual.Value = "True";
                        docEqual.SetAttributeValue("Left", "{" + id + ".UserDefined}");
                        docAnd.Add(docEqual);
                    }

                    XElement Then = addDefCode(id, entry.Index.Value, entry.SubIndex, entry.BitLen / 8);
                    docIf.Add(Then);
                }

                elements.Add(docIf);

                // For a 32-bit entry bit_len is 4: _byte holds the value masked with 0xffffffff,
                // _byte1 is _byte AND 0xff, and _byte2 to _byte4 divide _byte by 256, 65536 and
                // 16777216 before masking, so the bytes are stored low byte first. An entry
                // shorter than 8 bits gets bit_len 0, masks with 0xff and stores nothing.
                int bit_len = entry.BitLen / 8;
                elements.Add(addSetByte(0, id, bitLen: bit_len));
                elements.Add(addSetByte(1, "_byte"));
                for (int i = 2; i <= bit_len; i++)
                {
                    elements.Add(addSetByte(i, "_byte", Math.Pow(2, (i - 1)*8)));
                }

                for (int i = 1; i <= bit_len; i++)
                {
                    XElement docFree = new XElement("StoreData");
                    docFree.Value = "";
                    docFree.SetAttributeValue("Path", "");
                    docFree.SetAttributeValue("Parameter", "{_byte" + i + "}");
                    docFree.SetAttributeValue("To", "_data");
                    elements.Add(docFree);
                }
            }


        }

        /// <summary>
        /// Writes four descriptor bytes into T_SRA_ENTRY, incrementing _index before each one: the
        /// index low byte (characters 4-5), the index high byte (characters 2-3), the subindex and
        /// the byte length. A final increment leaves _index five past its starting value. Index
        /// "#x2001" gives "0x01" and then "0x20".
        /// </summary>
        private static XElement addDefCode(string id, string index, string subIndex, int bitLen)
        {
            XElement codunit = new XElement("Code");

            codunit.Add(addSetPlus1());
            codunit.Add(addWriteInt("0x" + index.Substring(4, 2), classId_T_SRA_ENTRY, "T_SRA_ENTRY.Byte[{_index}]"));

            codunit.Add(addSetPlus1());
            codunit.Add(addWriteInt("0x" + index.Substring(2, 2), classId_T_SRA_ENTRY, "T_SRA_ENTRY.Byte[{_index}]"));

            codunit.Add(addSetPlus1());
            codunit.Add(addWriteInt(subIndex, classId_T_SRA_ENTRY, "T_SRA_ENTRY.Byte[{_index}]"));

            codunit.Add(addSetPlus1());
            codunit.Add(addWriteInt(bitLen.ToString(), classId_T_SRA_ENTRY, "T_SRA_ENTRY.Byte[{_index}]"));

            codunit.Add(addSetPlus1());

            return codunit;
        }

        private static object addSetPlus1()
        {
            return addSet("{_index} + 1", "_index");
        }

        /// <summary>
        /// byteId 0 targets "_byte" typed Float, and any other byteId targets "_byteN" typed
        /// UInt32. When bitLen is above 0, the value is masked with one "ff" pair per byte, so
        /// bitLen 2 gives "{id}BIT_AND 0xffff". divVal -1 means no division; addSetByte(3, "_byte",
        /// 65536) gives "({_byte} / 65536) BIT_AND 0xff".
        /// </summary>
        private static XElement addSetByte(int byteId, string id, double divVal = -1, int bitLen = 0)
        {
            XElement doc = new XElement("Set");
            if (byteId != 0)
            {
                doc.SetAttributeValue("To", "_byte" + byteId);
            }
            else
            {
                doc.SetAttributeValue("To", "_byte");
            }
            if(byteId!=0)
            {
                doc.SetAttributeValue("Type", "UInt32");
            }
            else
            {
                doc.SetAttributeValue("Type", "Float");
            }

            if (bitLen == 0)
            {
                if (divVal == -1)
                {
                    doc.Value = "{" + id + "} BIT_AND 0xff";
                }
                else
                {
                    doc.Value = "({" + id + "} / " + divVal + ") BIT_AND 0xff";
                }
            }
            else
            {
                string mask = "0x";
                for (int i = 0; i < bitLen; i++)
                {
                    mask += "ff";
                }

                doc.Value = "{" + id + "}BIT_AND " + mask;
            }

            return doc;
        }

        /// <summary>
        /// An operandValue of "" or "0" drops the bracketed operand part entirely, so a shift by
        /// "0" would never be emitted. Otherwise the text becomes "(name operand value) " followed
        /// by the end operand, and ("{_w}", "_b", " BIT_SHL ", "16", " BIT_AND ", "0xffff") yields
        /// "({_w} BIT_SHL 16)  BIT_AND 0xffff". The Type attribute is set only when type is
        /// non-empty.
        /// </summary>
        private static XElement addSet(string name, string setTo, string operand = "", string operandValue = "", string endOperand = "", string endOperandValue = "", string type = "")
        {
            XElement doc = new XElement("Set");

            if (operandValue == "" || operandValue == "0")
            {
                doc.Value = name;
            }
            else
            {
                doc.Value = "(" + name;
                doc.Value = doc.Value + operand + operandValue;
                doc.Value += ") ";
            }
            doc.Value = doc.Value + endOperand + endOperandValue;
            doc.SetAttributeValue("To", setTo);
            if (!String.IsNullOrEmpty(type))
            {
                doc.SetAttributeValue("Type", type);
            }

            return doc;
        }

        private static void createWritingSafetyParameters(this EtherCATInfoDescriptionsModule module, List<XElement> elements)
        {
          
            foreach (var safe in module.SafetyParaMapping.Where(safe => safe.SRA_Parameter))
            {
                foreach (var safeEntry in safe.Entry)
                {
                    createWritingSafetyEntry(safeEntry, elements);
                }
            }
        }

        /// <summary>
        /// Skips empty, single-bit boolean and STRING entries. The remaining ones are wrapped in
        /// the same guard as the definitions: _index below 256 and the parameter's UserDefined flag
        /// True.
        /// </summary>
        private static void createWritingSafetyEntry(PdoTypeEntry entry, List<XElement> elements, bool dependUserDefined = true)
        {
            if(!entryIsNotEmpty(entry)||entryIsBool(entry))
            {
                return;
            }
            if (entry.DataType.Value.Contains(notSupportDataType))
            {
                return;
            }
       
            string id = calculateId(entry.Name.First().Value, entry.Index.Value, entry.SubIndex);

            XElement docIf = new XElement("If");

            XElement docAnd = new XElement("And");
            docIf.Add(docAnd);

            XElement docLess = new XElement("Less");
            docLess.Value = "256";
            docLess.SetAttributeValue("Left", "{_index}");
            docAnd.Add(docLess);

            XElement docEqual = new XElement("Equal");
            docEqual.Value = "True";
            docEqual.SetAttributeValue("Left", "{"+id + ".UserDefined}");
            docAnd.Add(docEqual);

            XElement Then = addDefWriteCode(id, entry.Index.Value, entry.SubIndex, entry.BitLen / 8);
            docIf.Add(Then);

            elements.Add(docIf);
        }

        /// <summary>
        /// When any SRA mapping exists, emits a CRC call over the _data bytes gathered by the
        /// definitions, using the given DLL, function and polynomial attributes as they stand. It
        /// then sets Block_Nr to 2 and copies the accumulator Acc into IDP_CRC_SRA. Otherwise it
        /// only writes Block_Nr 0.
        /// </summary>
        private static void createCalculationCRCForSafetyParameters(this EtherCATInfoDescriptionsModule module, List<XElement> elements)
        {
            if (module.SafetyParaMapping != null)
            {
                if (module.SafetyParaMapping.Where(safe => safe.SRA_Parameter).Count() > 0)
                {
                    XElement crcFunc = new XElement("CRCFunction");
                    crcFunc.Value = "";
                    crcFunc.SetAttributeValue("Dll", "Configuration.dll");
                    crcFunc.SetAttributeValue("Function", "Configuration.CRCCalculator.UniversalCRC32");
                    crcFunc.SetAttributeValue("Polynomial", "0x814141AB");
                    crcFunc.SetAttributeValue("structName", "_data");
                    elements.Add(crcFunc);

                    elements.Add(addWriteInt("2", "0x4040", "FSoE_Typ.Block_Nr"));


                    XElement SetCrc = new XElement("Set");
                    SetCrc.Value = "{Acc}";
                    SetCrc.SetAttributeValue("Property", "IDP_CRC_SRA");
                    elements.Add(SetCrc);

                    var safe = module.SafetyParaMapping.Where(safe => safe.SRA_Parameter == false);
                    // Looks only at the first non-SRA mapping for entries whose first name
                    // contains "CRC"; the first such entry's property, named by calculateId, also
                    // receives Acc.
                    var entry = safe.FirstOrDefault()?.Entry?.Where(entry => entry.Name?.FirstOrDefault()?.Value?.Contains("CRC") == true);
                    if (entry != null && entry.Any())
                    {
                        PdoTypeEntry crcEntry = entry.First();
                        string id = calculateId(entry.FirstOrDefault().Name.FirstOrDefault().Value, crcEntry.Index.Value, entry.First().SubIndex);

                        XElement Set = new XElement("Set");
                        Set.Value = "{Acc}";
                        Set.SetAttributeValue("Property", id);
                        elements.Add(Set);
                    }
                    return;
                }
            }
            elements.Add(addWriteInt("0", "0x4040", "FSoE_Typ.Block_Nr"));

        }

        /// <summary>
        /// Writes _word0 to _wordN into SRA_ENTRY_APP four words per instance: word i goes to
        /// DATA[i / 4].ApplicationPara[i % 4]. Returns the number of instances used, so countWord 6
        /// spans words 0 to 6, fills instances 0 and 1, and returns 2, while countWord 0 returns 1.
        /// </summary>
        private static int createWritingSafetyNonSRAEntryApp(List<XElement> elements, int countWord)
        {
            int countWord_2 = 0;

            for (int i = 0; i <= countWord; i = i + 1)
            {
                countWord_2 = i / 4;
                int countWord_1 = i % 4;
                elements.Add(addWriteInt("{_word" + i + "}", classId_SRA_ENTRY, "SRA_ENTRY_APP.ApplicationPara[" + countWord_1 + "]", countWord_2.ToString()));
            }


               countWord_2++;
            return countWord_2;

        }

        /// <summary>
        /// Starting at _word1, groups consecutive words into SRA_ENTRY instances numbered from 0
        /// and returns the number of instances written.
        /// </summary>
        private static int createWritingSafetyNonSRAEntry(List<XElement> elements, int countWord)
        {
            int countWord_2 = 0;

            for (int i = 1; i < countWord; i = i + 1)
            {
                var word = "{_word" + i + "}";
                elements.Add(addWriteInt(word, classId_SRA_ENTRY, "SRA_ENTRY.Index", countWord_2.ToString()));
                if (i >= countWord)
                {

                    countWord_2 = countWord_2 + 1;
                    continue;
                }
                i = i + 1;
                word = "{_word" + i + "}";
                string byte1 = "_byte1";
                string byte2 = "_byte2";
                elements.Add(addSet(word, byte1, endOperand: " BIT_AND ", endOperandValue: "0xffff"));
                elements.Add(addSet(word, byte2, " BIT_SHL ", "16", " BIT_AND ", "0xffff"));
                elements.Add(addWriteInt(addBrace(byte1), classId_SRA_ENTRY, "SRA_ENTRY.SubIndex", countWord_2.ToString()));
                elements.Add(addWriteInt(addBrace(byte2), classId_SRA_ENTRY, "SRA_ENTRY.Flags", countWord_2.ToString()));
                if (i >= countWord)
                {
                    countWord_2 = countWord_2 + 1;
                    continue;
                }
                i = i + 1;
                word = "{_word" + i + "}";
                if (i >= countWord)
                {
                    elements.Add(addWriteInt(addBrace(word), classId_SRA_ENTRY, "SRA_ENTRY.Data", countWord_2.ToString()));
                    countWord_2 = countWord_2 + 1;
                    continue;
                }
                i = i + 1;
                var word_2 = "({_word" + i + "} * 65536)";
                var var = "_var";
                // Combines two words into one Data value, for example "{_word3} + ({_word4} *
                // 65536)".
                elements.Add(addSet(word, var, endOperand: " + ", endOperandValue: word_2));
                elements.Add(addWriteInt(addBrace(var), classId_SRA_ENTRY, "SRA_ENTRY.Data", countWord_2.ToString()));
                countWord_2 = countWord_2 + 1;
                continue;
            }
            return countWord_2;

        }

        /// <summary>
        /// Increments _ParamCount, writes the current _index into T_SRA_ENTRY.Byte[_ParamCount *
        /// 5], then splits the value into bitLen bytes low byte first, writing each at Byte[_index]
        /// and advancing _index after each. A 2-byte value masks with 0xffff and writes _byte1 and
        /// _byte2.
        /// </summary>
        private static XElement addDefWriteCode(string id, string index, string subIndex, int bitLen)
        {
            XElement codunit = new XElement("Code");

            codunit.Add(addSet("{_ParamCount} + 1", "_ParamCount"));
            codunit.Add(addSet("{_ParamCount} * 5", "_OffsetIndex"));
            codunit.Add(addWriteInt("{_index}", classId_T_SRA_ENTRY, "T_SRA_ENTRY.Byte[{_OffsetIndex}]"));

            codunit.Add(addSetByte(0, id, bitLen: bitLen));
            codunit.Add(addSetByte(1, "_byte"));

            for (int i = 2; i <= bitLen; i++)
            {
                codunit.Add(addSetByte(i, "_byte", Math.Pow(2, (i - 1) * 8)));
            }

            for (int i = 1; i <= bitLen; i++)
            {
                codunit.Add(addWriteInt("{_byte" + i + "}", classId_T_SRA_ENTRY, "T_SRA_ENTRY.Byte[{_index}]"));
                codunit.Add(addSetPlus1());
            }

            return codunit;
        }

        /// <summary>
        /// Packs the entries of every Fixed or non-SRA mapping into 16-bit Int32 words _word1,
        /// _word2, ... and returns the number of words the caller must declare. CRC-named entries
        /// take their value from Acc. Boolean entries go through a 0/1 temporary, and empty entries
        /// only advance the bit position. SafetyParaMapping must be non-null; getDefCode calls this
        /// only after checking that.
        /// </summary>
        private static int addApplicationParameter(this IPrilaVoModule module, List<XElement> elements)
        {
            // ApplicationPara for SRA and Non SRA

            var SafeToApp = module.SourceModule.SafetyParaMapping.Where(safe => safe.Fixed || !safe.SRA_Parameter);

            int countBit = 0;
            // Bits still free in the current word, starting with all 16.
            int bitCountInWord = 16 - countBit;
            int countWord = 1;

            foreach (var safe in SafeToApp)
            {
                foreach (var entry in safe.Entry)
                {
                    string entryName = null;
                    int bitLen = entry.BitLen;
                    if (entryIsNotEmpty(entry))
                    {
                        entryName = entry.Name.FirstOrDefault().Value;
                        if (entryName.Contains("CRC")) 
                        {                      
                            entryName = "Acc";
                        }
                        else 
                        {
                            entryName = calculateId(entryName, entry.Index.Value, entry.SubIndex);
                        }
                        if (entryIsBool(entry)) 
                        {
                            elements.Add(createTempVarForBool(ref entryName)); 
                        }                    
                    }
                    if (entryName != null)
                    {
                        if (countBit == 0)
                        {
                            // The first field in a word replaces the word, masked to 16 bits.
                            elements.Add(addSet(addBrace(entryName), "_word" + countWord, endOperand: " BIT_AND ", endOperandValue: "0xffff", type: "Int32"));
                        }
                        else
                        {
                            // A later field is shifted left by the bits already used and OR-ed
                            // into the word, for example "({_x} BIT_SHL 8)  BIT_OR {_word1}
                            // BIT_AND 0xffff" for a field starting at bit 8.
                            elements.Add(addSet(addBrace(entryName), "_word" + countWord, " BIT_SHL ", countBit.ToString(), " BIT_OR ", addBrace("_word" + countWord) + " BIT_AND 0xffff", type: "Int32"));
                        }

                        // Example: an 8-bit entry at bit 0 leaves countBit 8. A following 16-bit
                        // entry reaches bit 24, an overhang of 8 bits, so countWord advances. The
                        // branch below then puts the entry divided by 2^(16-8), masked, into the
                        // new word and advances countBit to 8.
                        int overHang = calculateBitLenCount(ref countBit, ref bitCountInWord, ref countWord, bitLen, 16);
                        if ((bitCountInWord < bitLen && countBit == 0) || overHang > 0)
                        {
                            int bitLenCount = bitCountInWord;
                            if(overHang>0)
                            {
                                bitLenCount = overHang;
                            }
                            if (entryName != null) 
                            {
                                // A 32-bit entry starting a word overhangs by 16, so its value
                                // divided by 65536 fills the next word; only one following word is
                                // filled this way.
                                elements.Add(addSet(addBrace(entryName), "_word" + countWord, " / ", Math.Pow(2, bitLen - bitLenCount).ToString(), "BIT_AND ", "0xffff", type: "Int32"));
                                calculateBitLenCount(ref countBit, ref bitCountInWord, ref countWord, bitLenCount, 16);
                            }
                        }
                    }
                    else
                    {
                        // Gaps are consumed word by word: a 40-bit empty entry at bit 0 overhangs
                        // by 24, then by 8, and ends at bit 8 two words later.
                        var overHang = calculateBitLenCount(ref countBit, ref bitCountInWord, ref countWord, bitLen, 16);
                        while (overHang > 0)
                        {
                            overHang = calculateBitLenCount(ref countBit, ref bitCountInWord, ref countWord, overHang, 16);
                        }
                    }
                }
            }

            // Adds the number of whole or partial bytes still free in the last word before
            // subtracting the starting 1; with no entries at all, 16 free bits give 1 + 2 - 1 = 2.
            countWord = countWord + (int)Math.Ceiling((double)bitCountInWord / 8);

            return countWord - 1;
        }

        /// <summary>
        /// Advances bitIndex by bitLen and recomputes the free bits. When the word is exactly full
        /// or overfilled, it moves countWord on, resets to an empty word and returns the
        /// overflowing bit count; an exact fill therefore returns 0 but still starts a new word.
        /// </summary>
        static int calculateBitLenCount(ref int bitIndex, ref int bitLenCount, ref int countWord, int bitLen, int bitTotal)
        {
            int overHang = 0;
            bitIndex = bitIndex + bitLen;
            bitLenCount = bitTotal - bitIndex;

            if (bitLenCount <= 0)
            {
                overHang -= bitLenCount;
                countWord = countWord + 1;
                bitIndex = 0;
                bitLenCount = bitTotal;
            }

            return overHang;
        }

        /// <summary>
        /// Emits an If that sets a temporary to 1 when the parameter equals True and to 0
        /// otherwise, and renames nodeName through ref so the packing code reads the temporary;
        /// "IDP_Enable_#x2000_1" becomes "_IDP_Enable_#x2000_1".
        /// </summary>
        private static XElement createTempVarForBool(ref string nodeName)
        {
            XElement ifEquals = new XElement("If");
            ifEquals.Add(addEqual(nodeName, "True"));

            nodeName = "_" + nodeName;

            ifEquals.Add(addSet("1", nodeName, type: "Int32"));

            XElement elseEquals = new XElement("ElseCode");
            elseEquals.Add(addSet("0", nodeName, type: "Int32"));

            ifEquals.Add(elseEquals);

            return ifEquals;
        }

        /// <summary>
        /// When the SCX property of the axis child's master device is non-null and True, _AppParam
        /// goes to Free[1]; otherwise _AppParam goes to Free[0] and 2 goes to Free[1].
        /// </summary>
        private static XElement createConditionForSCX()
        {
            XElement ifEquals = new XElement("If");
            {
                XElement andExpr = new XElement("And");
                {
                    XElement condIsNotNull = new XElement("IsNotNull");
                    condIsNotNull.Value = "{Children[IDCH_Axis1].LogicalParent.MyMasterDevice.IDP_Device_SCX}";
                    andExpr.Add(condIsNotNull);
                    andExpr.Add(addEqual("Children[IDCH_Axis1].LogicalParent.MyMasterDevice.IDP_Device_SCX", "True"));
                }
                XElement trueCode = new XElement("Code");
                {
                    trueCode.Add(addWriteInt("{_AppParam}", "0x4040", "FSoE_Typ.Free[1]"));
                }
                ifEquals.Add(andExpr);
                ifEquals.Add(trueCode);
            }
            XElement elseEquals = new XElement("ElseCode");
            {
                elseEquals.Add(addWriteInt("{_AppParam}", "0x4040", "FSoE_Typ.Free[0]"));
                elseEquals.Add(addWriteInt("2", "0x4040", "FSoE_Typ.Free[1]"));
            }
            ifEquals.Add(elseEquals);

            return ifEquals;
        }

        /// <summary>
        /// Uses the first Fixed or non-SRA mapping, which must exist or First throws. With at least
        /// three entries it adds the bits of the fourth and later entries, divides by 8 and writes
        /// length plus that value to appparalen; five entries whose last two are 16 bits each give
        /// 4. With exactly three entries it writes length unchanged and returns 0, and with fewer
        /// than three it writes nothing and returns 0.
        /// </summary>
        private static int writeApplicationParaLength(IPrilaVoModule module, int length, List<XElement> elements)
        {
            var SafeToApp = module.SourceModule.SafetyParaMapping.Where(safe => safe.Fixed || !safe.SRA_Parameter);
            int countBit = 0;
            var entries = SafeToApp.First().Entry;
            if (entries.Length >= 3)
            {
                PdoTypeEntry entry = entries[2];
                Dictionary<string, object> valuesCollector = EtherCATInfoDescriptionsModuleParameterValuesCollector.CollectValues(module, entry);

                string defData;
                convertBytesToValue(entry.DataType.Value, "DefaultData", valuesCollector, out defData);

                if(entries.Length>3)
                {
                    for(int i = 3; i < entries.Length; i++)
                    {
                        entry = entries[i];
                        countBit = countBit + entry.BitLen;
                    }
                    countBit = countBit / 8;
                }

                length = length + countBit;
                elements.Add(addWriteInt(length.ToString(), "0x4040", "FSoE_Typ.SafePara.appparalen"));
            }
            return countBit;
        }

        /// <summary>
        /// Produces an Equal whose Left attribute is "{name}" and whose text is the expected value.
        /// </summary>
        private static XElement addEqual(string name, string value)
        {
            XElement doc = new XElement("Equal", value);
            doc.SetAttributeValue("Left", addBrace(name));
            return doc;
        }

        private static string addBrace(string name)
        {
            return "{" + name + "}";
        }


        /// <summary>
        /// Writes the total input and output lengths and then the descriptor arrays. PAE_Def[0] is
        /// always the functional block with the outputs' digital length at offset 0, followed by
        /// optional position and speed descriptors. PAA_Def[0] is the functional block with the
        /// inputs' digital length. Enum values are written as their numeric byte value.
        /// </summary>
        private static void createWritingPDOParameters(this IPrilaVoModule module, List<XElement> elements)
        {
            var sourceModule = module.SourceModule;

            elements.Add(addWriteInt(module.ProcessDataInputs.Length.ToString(), "0x4040", "FSoE_Typ.P_Des.LengthIn"));
            elements.Add(addWriteInt(module.ProcessDataOutputs.Length.ToString(), "0x4040", "FSoE_Typ.P_Des.LengthOut"));

            string name1 = "FSoE_Typ.P_Des.PAE_Def[";
            string name2 = "FSoE_Typ.P_Des.PAA_Def[";

            int offSet = 0;
            int cnt = 0;

            elements.Add(addWriteInt(((byte)DataTypes.Funktional).ToString(), "0x4040", name1 + cnt + "].Typ"));
            elements.Add(addWriteInt(module.ProcessDataOutputs.LengthDigital.ToString(), "0x4040", name1 + cnt + "].Len"));
            elements.Add(addWriteInt(offSet.ToString(), "0x4040", name1 + cnt + "].Offset"));
            cnt = cnt + 1;

            if (!string.IsNullOrEmpty(module.Position))
            {
                // The first output entry whose Name equals the configured Position. Its bit size
                // and position are converted to whole bytes, so 32 bits at bit 64 give Len 4 and
                // Offset 8, and an entry under 8 bits gives Len 0 and is left out without using a
                // descriptor slot.
                var posOut = module.ProcessDataOutputs.ProcessDataEntries.FirstOrDefault(p => p.Name == module.Position);
                if(posOut!=null)
                {
                    int len = convertToByte(posOut.Size);
                    offSet = convertToByte(posOut.Position);
                    if (len != 0)
                    {
                        elements.Add(addWriteInt(((byte)DataTypes.Positon).ToString(), "0x4040", name1 + cnt + "].Typ"));
                        elements.Add(addWriteInt(len.ToString(), "0x4040", name1 + cnt + "].Len"));
                        elements.Add(addWriteInt(offSet.ToString(), "0x4040", name1 + cnt + "].Offset"));
                        cnt = cnt + 1;
                    }
                }
            }
            
            if (!string.IsNullOrEmpty(module.Speed))
            {
                var posOut = module.ProcessDataOutputs.ProcessDataEntries.FirstOrDefault(p => p.Name == module.Speed);
                if (posOut != null)
                {
                    int len = convertToByte(posOut.Size);
                    offSet = convertToByte(posOut.Position);
                    if (len != 0)
                    {
                        // The speed descriptor slot is typed CalculatedSpeed instead of Speed when
                        // the module derives speed from position; the length and offset are
                        // written the same way in both cases.
                        if (module.CalculateSpeedByPosition)
                        {
                            elements.Add(addWriteInt(((byte)DataTypes.CalculatedSpeed).ToString(), "0x4040", name1 + cnt + "].Typ"));
                        }
                        else
                        {
                            elements.Add(addWriteInt(((byte)DataTypes.Speed).ToString(), "0x4040", name1 + cnt + "].Typ"));
                        }

                        elements.Add(addWriteInt(len.ToString(), "0x4040", name1 + cnt + "].Len"));
                        elements.Add(addWriteInt(offSet.ToString(), "0x4040", name1 + cnt + "].Offset"));
                        cnt = cnt + 1;
                    }
                }
            }


            // The output descriptor array starts again at slot 0 and offset 0.
            cnt = 0;
            offSet = 0;
            elements.Add(addWriteInt(((byte)DataTypes.Funktional).ToString(), "0x4040", name2 + cnt + "].Typ"));
            elements.Add(addWriteInt(module.ProcessDataInputs.LengthDigital.ToString(), "0x4040", name2 + cnt + "].Len"));
            elements.Add(addWriteInt(offSet.ToString(), "0x4040", name2 + cnt + "].Offset"));

        }

        /// <summary>
        /// Returns the ident of the first ModuleInfo row whose lengths both equal the module's
        /// input and output lengths, otherwise DefaultModuleInfo. Lengths 8/4 give "0x6203", and
        /// 3/3 give the default.
        /// </summary>
        private static string GetMACAdresse(this IPrilaVoModule module)
        {
            string MACAdress = DefaultModuleInfo;
            foreach (var item in ModuleInfo) 
            {
                if (module.ProcessDataInputs.Length == item.LengthIn && module.ProcessDataOutputs.Length == item.LengthOut)
                {
                    MACAdress = item.ModuleIdent;
                    break;
                }
            }

            return MACAdress;

        }

        /// <summary>
        /// Integer division truncates, so bit values 12 and 7 give 1 and 0.
        /// </summary>
        private static int convertToByte(int position)
        {
            return position / 8;
        }
    }

    /// <summary>
    /// One row of the ModuleInfo table, pairing a module ident with the input and output lengths
    /// that select it.
    /// </summary>
    public class LengthInfo
    {
        public string ModuleIdent { get; set; }
        public int LengthIn { get; set; }
        public int LengthOut { get; set; }
        
    }
}
