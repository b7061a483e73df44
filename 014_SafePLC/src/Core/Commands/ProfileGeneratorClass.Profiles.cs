/*
 * Turns a text export that describes a device's fieldbus layout, axes and parameters, plus an
 * optional binary CRC block, into a new profile in the component library. Init and LoadProfiles
 * fix the device definition file and the profiles folder. GetExportData, or
 * GetExportDataSMXcompact for the compact format, parses the text into instance lists and length
 * fields, and GetCRCData maps the binary block onto PMT_CRC_Modular. ExportSDC or ExportSMXCompact
 * then copies template files, patches them from that shared state, writes them back, reloads them
 * as profiles and registers an encoder combination. The parse and CRC calls must therefore run
 * before an export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using AlneZo;
using SafePLC.MVVM.Model;
using System.Xml.Linq;
using SafePLC.Core.Utilities;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Nothing is returned from the public methods: every result lands in fields of the instance,
    /// and the export methods read those fields. One instance therefore carries data from the parse
    /// calls into the export calls. No locking is used anywhere, so concurrent calls on one
    /// instance would interleave their updates of the same lists and length fields.
    /// </summary>
    public class ProfileGeneratorClass
    {
        /// <summary>
        /// Device definition path relative to the library's device folder; LoadProfiles appends it
        /// to build DeviceXmlFile. Init can replace it twice, first from the settings file and then
        /// from a recognised profile name, so the profile name wins when both apply. Example:
        /// ProfileName "SMXCompact" sets the SMX Compact definition even if the settings file named
        /// another path.
        /// </summary>
        public string DevicePathSetting = "\\SMX 2xx Slaves\\SDC\\def_SDC.xml";
        /// <summary>
        /// Name of the folder under Library\Networks that holds the profiles. LoadProfiles builds
        /// ProfilesFolder from it, and both exports reuse it, without the Library prefix, when they
        /// reload the files they have just written.
        /// </summary>
        public string ProfilesFolderSetting = "SCU Profiles";
        /// <summary>
        /// Library path of the device definition that receives the encoder combination.
        /// LoadProfiles sets it for ExportSDC; ExportSMXCompact overwrites it with its LibPath
        /// argument before any check. It stays empty until one of those runs.
        /// </summary>
        public string DeviceXmlFile = "";
        /// <summary>
        /// Profiles folder with a trailing backslash, set only by LoadProfiles, and only after the
        /// device file check passed. Both exports build the template path and every target path
        /// from it, so LoadProfiles has to run first; otherwise every path starts with an empty
        /// prefix.
        /// </summary>
        public string ProfilesFolder = "";
        public int languageID;
        /// <summary>
        /// Input lengths of instances 1 to 3 from the BusTSize line. The exports divide them by 8
        /// before writing, so 64 becomes 8. GetExportData also adds them to the connector index of
        /// later instances, and InputLen2 and InputLen3 decide InstanceCount. They keep their
        /// previous values when a buffer has no BusTSize line.
        /// </summary>
        private int InputLen1;
        private int InputLen2;
        private int InputLen3;
        /// <summary>
        /// Output lengths of instances 1 to 3, paired with the input lengths. ExportSDC writes the
        /// larger of each pair divided by 8 and flags the pair when the two differ. GetExportData
        /// adds them to the index of output connectors of later instances.
        /// </summary>
        private int OutputLen1;
        private int OutputLen2;
        private int OutputLen3;
        /// <summary>
        /// Logic lengths per instance. The SDC format carries them in BusTSize fields 8 to 13, and
        /// the line sets them only when it has at least 14 fields; otherwise earlier values remain.
        /// The first two WriteInt values of every configuration block use them, and OutputLogicLen1
        /// is also the base of every offset written.
        /// </summary>
        private int InputLogicLen1;
        private int InputLogicLen2;
        private int InputLogicLen3;
        private int OutputLogicLen1;
        private int OutputLogicLen2;
        private int OutputLogicLen3;
        /// <summary>
        /// Number of instances in use: 3, minus one for each of InputLen2 and InputLen3 that is
        /// zero. Input lengths 64, 64, 0 give 2; lengths 64, 0, 0 give 1. Only GetExportData sets
        /// it, and ExportSDC writes it as IDP_Number_Of_Axis of the encoder combination.
        /// </summary>
        private int InstanceCount;
        /// <summary>
        /// Device code from BusTSize field 7 of the SDC format. The exports turn it into a default
        /// axis count for IDP_Number_Of_Axis. The compact parse never assigns it, so on a fresh
        /// instance it stays 0.
        /// </summary>
        private int DeviceID;
        /// <summary>
        /// Display names of the profiles found by LoadProfiles, cleared at the start of each scan.
        /// A definition without a LogicalElement adds an empty name, so entries are not guaranteed
        /// to be unique or non-empty.
        /// </summary>
        private List<string> Profileslist = new List<string>();
        /// <summary>
        /// Fieldbus connectors from FBUS_In and FBUS_Out lines, in file order. The exports split
        /// them by Input and number each group from 1. List order therefore fixes the InputN and
        /// OutputN connector ids in the functional file and the matching address code and
        /// properties in code.xml.
        /// </summary>
        public List<Connector> Connectors = new List<Connector>();
        /// <summary>
        /// Scalar parameters from the export text. ExportSDC gives each one, in list order, an
        /// IDP_ParamN property, a grid entry and a child object bound to that property.
        /// ExportSMXCompact does not read this list.
        /// </summary>
        public List<Parameter> Parameters = new List<Parameter>();
        /// <summary>
        /// SLP MaxAcc entries, kept apart from Parameters because each one yields two properties,
        /// the acceleration value and its ramp time, numbered in pairs.
        /// </summary>
        public List<SLPMaxAccParameter> SLPMaxAccParameters = new List<SLPMaxAccParameter>();
        /// <summary>
        /// SBT General Flags entries; each one yields three enum properties, one per flag, and a
        /// single child that refers to all three.
        /// </summary>
        public List<SBTGeneralFlagsParameter> SBTGeneralFlagsParameters = new List<SBTGeneralFlagsParameter>();
        /// <summary>
        /// Axis list read by both exports. GetExportData fills it directly from Axis lines;
        /// GetExportDataSMXcompact builds it after parsing by merging SpeedAxes and PosAxes.
        /// </summary>
        public List<Axis> Axes = new List<Axis>();
        /// <summary>
        /// Speed channels of the compact format. Besides feeding Axes, the exports read this list
        /// directly when they patch configuration code. GetExportData never touches it, so on a
        /// fresh instance after an SDC parse it is empty and the values taken from Axes stand.
        /// </summary>
        public List<SpeedAxis> SpeedAxes = new List<SpeedAxis>();
        /// <summary>
        /// Position channels of the compact format, read the same way as SpeedAxes. A speed and a
        /// position channel with the same Instance are treated as the two channels of one axis.
        /// </summary>
        public List<PosAxis> PosAxes = new List<PosAxis>();
        public class Connector
        {
            /// <summary>
            /// FirstIndex is the instance part of the address and SecondIndex the position within
            /// it. The exports turn them into the _addrF and IDP_AddressF names followed by ".S" in
            /// generated code.
            /// </summary>
            public int FirstIndex;
            public int SecondIndex;
            public int ThirdIndex;
            public bool Input;
            /// <summary>
            /// SecondIndex shifted past the lengths of earlier instances, set only by
            /// GetExportData. Example: with InputLen1 64, input address ".1.5" gets 5 + 64 = 69.
            /// </summary>
            public int RealIndex;
            public string Label = "";
        }
        /// <summary>
        /// One axis as the exports see it. Type1 and Type2 are the raw channel type codes, and
        /// FirstIsSpeed and HasSecond are derived from them during parsing. Unit selects the axis
        /// kind and unit text, bit value 4 of Mode sets single-turn, and the Offset and Length
        /// pairs locate the first and second channel.
        /// </summary>
        public class Axis
        {
            /// <summary>
            /// As parsed for the SDC format; for the compact format the merge adds one. The exports
            /// compare it with 1, 2 and 3 to find the axis of each instance, and use it in the
            /// library object ids.
            /// </summary>
            public int Instance;
            public bool HasSecond;
            public bool FirstIsSpeed;
            public int Type1;
            public int Type2;
            public int Unit;
            public int Mode;
            public int MaxSpeed;
            public int MaxAcc;
            public int MessLo;
            public int MessHi;
            public int FactorPos;
            public int FactorSpeed;
            public int Offset1;
            public int Length1;
            public int Offset2;
            public int Length2;
        }
        /// <summary>
        /// A speed channel from a compact-format SpeedAxis line. Offset1 and Length1 locate it, and
        /// a position channel with the same Instance is paired with it as its second channel.
        /// </summary>
        public class SpeedAxis
        {
            public int Instance;
            public int Unit;
            public int Mode;
            public int MaxSpeed;
            public int MaxAcc;
            public int MessLo;
            public int MessHi;
            public int FactorPos;
            public int FactorSpeed;
            public int Offset1;
            public int Length1;
        }
        /// <summary>
        /// A position channel from a compact-format PosAxis line; same fields as SpeedAxis, parsed
        /// in the same order.
        /// </summary>
        public class PosAxis
        {
            public int Instance;
            public int Unit;
            public int Mode;
            public int MaxSpeed;
            public int MaxAcc;
            public int MessLo;
            public int MessHi;
            public int FactorPos;
            public int FactorSpeed;
            public int Offset1;
            public int Length1;
        }
        /// <summary>
        /// A parsed parameter, kept entirely as text. value and Factor already have decimal commas
        /// turned into dots; Minimum and Maximum are converted only at export. An empty string
        /// means the field was absent, and the export tests Unit, Minimum and Maximum against empty
        /// before writing them.
        /// </summary>
        public class Parameter
        {
            public string Type = "";
            public string Label = "";
            public string value = "";
            public string SubIndex = "";
            public string Axis = "";
            public string Factor = "";
            public string ExParam = "";
            public string Unit = "";
            public string Minimum = "";
            public string Maximum = "";
        }
        /// <summary>
        /// An SLP MaxAcc parameter together with its ramp time. HasRampTime is true only when the
        /// field reads exactly "1"; SRampLabel becomes the display name of the separate ramp-time
        /// property.
        /// </summary>
        public class SLPMaxAccParameter
        {
            public string Type = "";
            public string Label = "";
            public string value = "";
            public string SubIndex = "";
            public string Axis = "";
            public string Factor = "";
            public string RampTime = "";
            public bool HasRampTime ;
            public string SRampLabel = "";
            public string Unit = "";
            public string Minimum = "";
            public string Maximum = "";
        }
        /// <summary>
        /// An SBT General Flags parameter. Bit1 to Bit3 hold enable texts that the export compares
        /// with "true"; Bit1val to Bit3val are the default values; Label1 to Label3 are the display
        /// names of the three enum properties.
        /// </summary>
        public class SBTGeneralFlagsParameter
        {
            public string Type = "";
            public string Label1 = "";
            public string Label2 = "";
            public string Label3 = "";
            public string SubIndex = "";
            public string Axis = "";
            public string Bit1 = "";
            public string Bit2 = "";
            public string Bit3 = "";
            public string Bit1val = "";
            public string Bit2val = "";
            public string Bit3val = "";
        }

        /// <summary>
        /// Filled by Marshal.PtrToStructure from raw bytes, so field order and sizes fix the binary
        /// layout: two bytes, three 16-bit values, then six 32-bit values. With natural alignment
        /// every field already sits on its own size, so the layout needs no padding and spans 32
        /// bytes. The exports read only the four CRC fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PMT_CRC_Modular
        {
            public byte Identifier;
            public byte Send_Mode;
            public UInt16 BuildNr_LDV;
            public UInt16 BuildNr_PDV;
            public UInt16 BuildNr_PEV;
            public UInt32 CRC_LDV;
            public UInt32 CRC_PDV;
            public UInt32 CRC_PEV;
            public UInt32 CRC_AFB;
            public UInt32 Seriennummer;
            public UInt32 Checksum;
        }
        /// <summary>
        /// Null until GetCRCData runs. Both exports test it and skip every CRC property and child
        /// while it is null.
        /// </summary>
        public PMT_CRC_Modular CRC_Table_Modular;
        private byte[] CRC_Buffer;
        private byte[] Export_Buffer;
        /// <summary>
        /// Profiles found by LoadProfiles, each holding its loaded definition document and display
        /// name.
        /// </summary>
        private List<Profile> Profiles = new List<Profile>();
        /// <summary>
        /// One profile found on disk: path is its subfolder name, def_file the full library path of
        /// its definition, name the DisplayName of its LogicalElement.
        /// </summary>
        public class Profile
        {
            /// <summary>
            /// Replaced by the loaded document in LoadProfiles; the initial empty document only
            /// avoids a null field.
            /// </summary>
            public XmlDocument def_xml = new XmlDocument();
            public string def_file = "";
            public string path = "";
            public string name = "";
            public string Functional_file = "";
            public XmlDocument functional_xml = new XmlDocument();
        }
        /// <summary>
        /// Chooses the device definition path. A settings file named after the executable with an
        /// .xml extension, in the executable's folder, may set DevicePath and ProfileFolder as
        /// attributes of its Config root. A ProfileName of SDC, SMXCompact or SDUCompact then
        /// overrides DevicePath with a fixed path; any other name keeps the settings or default
        /// value. ProfilesFolderSetting is never touched by the name.
        /// </summary>
        public void Init(string ProfileName)
        {
            string exeFolder = Path.GetDirectoryName(Application.ExecutablePath);
            // A missing settings file is not an error; the defaults stay in place.
            if (File.Exists(exeFolder + "\\" + Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".xml"))
            {
                XmlDocument settings = new XmlDocument();
                // With no resolver, external entities or DTDs referenced by the settings file are
                // not fetched while it loads.
                settings.XmlResolver = null;
                settings.Load(exeFolder + "\\" + Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".xml");
                // The indexer returns the root only when the document element is named Config;
                // each attribute is read only when present, so a partial file changes only what it
                // names.
                if (settings["Config"] != null)
                {
                    if (settings["Config"].Attributes["DevicePath"] != null)
                    {
                        DevicePathSetting = settings["Config"].Attributes["DevicePath"].Value;
                    }
                    if (settings["Config"].Attributes["ProfileFolder"] != null)
                    {
                        ProfilesFolderSetting = settings["Config"].Attributes["ProfileFolder"].Value;
                    }
                }
            }
            if (ProfileName == "SDC")
            {
                DevicePathSetting = "\\SMX 2xx Slaves\\SDC\\def_SDC.xml";
            }
            if (ProfileName == "SMXCompact")
            {
                DevicePathSetting = "\\SMX 2xx Slaves\\SMX Compact\\def_SMX_Compact.xml";
            }
            if (ProfileName == "SDUCompact")
            {
                DevicePathSetting = "\\SMX 2xx Slaves\\SDU Slave\\def_SDU_Slave.xml";
            }
        }
        /// <summary>
        /// Builds DeviceXmlFile and ProfilesFolder from the settings, then scans every subfolder of
        /// the profiles folder for def_*.xml files. A missing device file or folder shows a message
        /// and returns before the scan; in the first case ProfilesFolder is not even assigned. Each
        /// definition found is loaded and added to Profiles and Profileslist.
        /// </summary>
        public void LoadProfiles()
        {
            // Library-relative path: the library's device folder followed by the relative setting,
            // which begins with a backslash.
            DeviceXmlFile = "Library\\DORNEZA\\Devices" + DevicePathSetting;
            if (!SafePlcApi.Current.LibraryProvider.LibrarySystem.FileExists(DeviceXmlFile))
            {
                DiMessageHelper.ShowMessage("No file found: " + DeviceXmlFile);
                return;
            }
            // The trailing backslash lets later code append a subfolder name directly.
            ProfilesFolder = "Library\\Networks\\" + ProfilesFolderSetting + "\\";
            if (!SafePlcApi.Current.LibraryProvider.LibrarySystem.DirectoryExists(ProfilesFolder))
            {
                DiMessageHelper.ShowMessage("No directory found: " + ProfilesFolder);
                return;
            }
            Profileslist.Clear();
            string Erromsg = "";
            foreach (string directory in SafePlcApi.Current.LibraryProvider.LibrarySystem.EnumerateDirectories(ProfilesFolder))
            {
                // The enumeration filter arguments are followed by an explicit test, so only files
                // whose name contains def_ and whose extension is exactly ".xml" are used; the
                // comparison is case-sensitive, so ".XML" is skipped.
                IEnumerable<string> files = SafePlcApi.Current.LibraryProvider.LibrarySystem.EnumerateFiles(ProfilesFolder + directory, "def", "xml");
                foreach (string file in files)
                {
                    if (Path.GetFileName(file).Contains("def_") && Path.GetExtension(file) == ".xml")
                    {
                        Profile actProfile = new Profile();
                        // The path is plain concatenation of folder, subfolder and file name; no
                        // separator is inserted here.
                        string def_file = ProfilesFolder + directory + file;

                        actProfile.path = directory;
                        actProfile.def_file = def_file;
                        // Loaded through the version-checking helper with Root as the expected
                        // element; its error text collects in Erromsg, which this method never
                        // shows.
                        actProfile.def_xml = XmlExtension.LoadXmlDocumentWithVersionCheck(null, def_file, ref Erromsg, "Root");
                        if (actProfile.def_xml["Root"] != null)
                        {
                            // name stays empty when Root or LogicalElement is missing; a
                            // LogicalElement without a DisplayName attribute throws here and ends
                            // the scan.
                            if (actProfile.def_xml["Root"]["LogicalElement"] != null)
                            {
                                actProfile.name = actProfile.def_xml["Root"]["LogicalElement"].Attributes["DisplayName"].Value;
                            }
                        }
                        Profileslist.Add(actProfile.name);
                        Profiles.Add(actProfile);
                    }
                }
            }
        }
        /// <summary>
        /// Parses the SDC-format text export. The caller's bytes are copied first; then Connectors,
        /// Parameters and Axes are cleared and rebuilt. The length fields, DeviceID and
        /// InstanceCount change only when a BusTSize line is found. The buffer is read as text with
        /// StreamReader's defaults, UTF-8 unless a byte order mark says otherwise, one
        /// pipe-separated record per line.
        /// </summary>
        public void GetExportData(byte[] ExportBuffer)
        {
            Export_Buffer = new byte[ExportBuffer.Length];
            ExportBuffer.CopyTo(Export_Buffer, 0);
            Connectors.Clear();
            Parameters.Clear();
            Axes.Clear();
            using (StreamReader reader = new StreamReader(new MemoryStream(ExportBuffer)))
            {
                // The first line is a header and is skipped without being checked.
                reader.ReadLine();
                string str;
                while ((str = reader.ReadLine()) != null)
                {
                    // Lines are trimmed and blank ones ignored. The record tests below are
                    // separate ifs, not else-ifs, so one line can feed several records; a continue
                    // inside any too-short branch abandons the rest of that line.
                    str = str.Trim();
                    if (str != "")
                    {
                        // Format: BusTSize|in1|in2|in3|out1|out2|out3|device, optionally followed
                        // by three input and three output logic lengths. Lines with fewer than 8
                        // fields are dropped. A field that does not parse becomes 0, because
                        // TryParse writes 0 on failure.
                        if (str.Contains("BusTSize"))
                        {
                            string[] strs = str.Split('|');
                            if (strs.Count() < 8)
                            {
                                continue;
                            }
                            int.TryParse(strs[1], out InputLen1);
                            int.TryParse(strs[2], out InputLen2);
                            int.TryParse(strs[3], out InputLen3);
                            int.TryParse(strs[4], out OutputLen1);
                            int.TryParse(strs[5], out OutputLen2);
                            int.TryParse(strs[6], out OutputLen3);
                            int.TryParse(strs[7], out DeviceID);
                            // The logic lengths need fields 8 to 13, so only a line with at least
                            // 14 fields sets them.
                            if (strs.Count() > 13)
                            {
                                int.TryParse(strs[8], out InputLogicLen1);
                                int.TryParse(strs[9], out InputLogicLen2);
                                int.TryParse(strs[10], out InputLogicLen3);
                                int.TryParse(strs[11], out OutputLogicLen1);
                                int.TryParse(strs[12], out OutputLogicLen2);
                                int.TryParse(strs[13], out OutputLogicLen3);
                            }
                            // Example: "BusTSize|64|64|0|64|64|0|9004" gives InputLen 64, 64, 0
                            // and InstanceCount 3 - 1 = 2. A zero InputLen2 with a nonzero
                            // InputLen3 still subtracts only one.
                            InstanceCount = 3;
                            if (InputLen2 == 0)
                            {
                                InstanceCount--;
                            }
                            if (InputLen3 == 0)
                            {
                                InstanceCount--;
                            }
                        }
                        // Format: PLC Timer|label|subindex|value, optionally followed by a cycle
                        // time, minimum and maximum. Four fields are required; the optional ones
                        // fill ExParam, written later as IDP_Cycle_Time, then Minimum and Maximum.
                        // Values keep their text as written, commas included.
                        if (str.Contains("PLC Timer|"))
                        {
                            string[] strs = str.Split('|');
                            if (strs.Count() < 4)
                            {
                                continue;
                            }
                            Parameter item = new Parameter();
                            item.Type = strs[0];
                            item.Label = strs[1];
                            item.SubIndex = strs[2];
                            item.value = strs[3];
                            if (strs.Count() > 4)
                            {
                                item.ExParam = strs[4];
                            }
                            if (strs.Count() > 5)
                            {
                                item.Minimum = strs[5];
                            }
                            if (strs.Count() > 6)
                            {
                                item.Maximum = strs[6];
                            }
                            Parameters.Add(item);
                        }
                        // Axis-bound measured parameters: type|label|axis|subindex|value|factor,
                        // at least 6 fields. Several patterns carry no trailing pipe, for example
                        // "DEM Speed" and "SLP Position", so they match anywhere in the line.
                        if (str.Contains("SCA Speed|") | str.Contains("SCA MinPos|") | str.Contains("SCA MaxPos|") | str.Contains("SCA MaxAcc|") | str.Contains("SDI Limit|")
                            | str.Contains("SRX Position|") | str.Contains("SRX Tolerance|") | str.Contains("SLI Limit|") | str.Contains("SLI Step|") | str.Contains("SOS Limit|")
                            | str.Contains("ESM TimeLimit|") | str.Contains("DEM Speed") | str.Contains("DEM Hysteresis") | str.Contains("SSX SpeedTol|") | str.Contains("SSX MaxAcc|")
                            | str.Contains("SLS Speed|") | str.Contains("SLS MaxAcc|") | str.Contains("SLA Speed|") | str.Contains("SLA MaxAcc|") | str.Contains("SLP Position") | str.Contains("SBT Position Tolerance"))
                        {
                            string[] strs = str.Split('|');
                            if (strs.Count() < 6)
                            {
                                continue;
                            }
                            Parameter item = new Parameter();
                            item.Type = strs[0];
                            item.Label = strs[1];
                            item.Axis = strs[2];
                            item.SubIndex = strs[3];
                            // value and Factor switch decimal commas to dots at parse time, so
                            // "12,5" becomes "12.5".
                            item.value = strs[4].Replace(',', '.');
                            item.Factor = strs[5].Replace(',', '.');
                            // SSX MaxAcc has an extra cycle-time field at index 6, stored in
                            // ExParam when the line has 9 or more fields; it pushes unit, minimum
                            // and maximum one place to the right.
                            if (str.Contains("SSX MaxAcc"))
                            {
                                if (strs.Count() >= 9){
                                    item.ExParam = strs[6].Replace(',', '.');
                                } 
                            }
                            // Every other type reads unit, minimum and maximum only when the line
                            // has exactly 9 fields. Example: "SLS
                            // Speed|Lim|1|3|12,5|0,1|mm/s|0|100" gives Unit mm/s, Minimum 0 and
                            // Maximum 100, while a 10-field line of the same type gets none of
                            // them.
                            if (!str.Contains("SSX MaxAcc"))
                            {
                                if (strs.Count() == 9)
                                {
                                    item.Unit = strs[6];
                                    item.Minimum = strs[7];
                                    item.Maximum = strs[8];
                                }
                            }
                            // SSX MaxAcc takes unit, minimum and maximum from fields 7 to 9, and
                            // only when the line has exactly 10 fields.
                            if (str.Contains("SSX MaxAcc"))
                            {
                                if (strs.Count() == 10)
                                {
                                    item.Unit = strs[7];
                                    item.Minimum = strs[8];
                                    item.Maximum = strs[9];
                                }
                            }
                            
                            Parameters.Add(item);
                        }

                        // Enum-like and factor-free parameters: type|label|axis|subindex|value, at
                        // least 5 fields; further fields are ignored and the Factor stays empty.
                        if (str.Contains("SCA Direction|") | str.Contains("SLP Typ|") | str.Contains("SLP DiffMaxAcc|"))
                        {
                            string[] strs = str.Split('|');
                            if (strs.Count() < 5)
                            {
                                continue;
                            }
                            Parameter item = new Parameter();
                            item.Type = strs[0];
                            item.Label = strs[1];
                            item.Axis = strs[2];
                            item.SubIndex = strs[3];
                            item.value = strs[4].Replace(',', '.');
                            Parameters.Add(item);
                        }
                        // SSX and SBT values without a factor: at least 5 fields, with unit,
                        // minimum and maximum read from fields 5 to 7 once the line has 8 or more
                        // fields.
                        if (str.Contains("SSX Latency|") | str.Contains("SSX DiffMaxAcc|") | str.Contains("SBT Limit Torque 1|") | str.Contains("SBT Limit Torque 2|") | str.Contains("SBT Test Request|") | str.Contains("SBT Test Interval|") | str.Contains("SBT Test Duration|"))
                        {
                            string[] strs = str.Split('|');
                            if (strs.Count() < 5)
                            {
                                continue;
                            }
                            Parameter item = new Parameter();
                            item.Type = strs[0];
                            item.Label = strs[1];
                            item.Axis = strs[2];
                            item.SubIndex = strs[3];
                            item.value = strs[4].Replace(',', '.');
                            if (strs.Count() > 7)
                            {
                                item.Unit = strs[5];
                                item.Minimum = strs[6];
                                item.Maximum = strs[7];
                            }
                            Parameters.Add(item);
                        }
                        // Format: SLP
                        // MaxAcc|label|axis|subindex|value|factor|ramptime|hasramp|ramplabel,
                        // optionally followed by unit, minimum and maximum. Nine fields are
                        // required and twelve for the limits. The entry goes to its own list
                        // because the export builds a paired ramp-time property for it.
                        if (str.Contains("SLP MaxAcc|"))
                        {
                            string[] strs = str.Split('|');
                            if (strs.Count() < 9)
                            {
                                continue;
                            }
                            SLPMaxAccParameter item = new SLPMaxAccParameter();
                            item.Type = strs[0];
                            item.Label = strs[1];
                            item.Axis = strs[2];
                            item.SubIndex = strs[3];
                            item.value = strs[4].Replace(',', '.');
                            item.Factor = strs[5].Replace(',', '.');
                            item.RampTime = strs[6].Replace(',', '.');
                            // Only the exact text "1" enables the ramp time; "true" or a padded "
                            // 1" leave it off, since fields are not trimmed.
                            if (strs[7] == "1")
                            {
                                item.HasRampTime = true;
                            }
                            item.SRampLabel = strs[8];
                            if (strs.Count() > 11)
                            {
                                item.Unit = strs[9];
                                item.Minimum = strs[10];
                                item.Maximum = strs[11];
                            }
                            SLPMaxAccParameters.Add(item);
                        }
                        // Format: SBT General Flags followed by three labels, axis, subindex,
                        // three enable texts and three values, all 12 fields required. Fields are
                        // stored as text without checks.
                        if (str.Contains("SBT General Flags|"))
                        {
                            string[] strs = str.Split('|');
                            if (strs.Count() < 12)
                            {
                                continue;
                            }
                            SBTGeneralFlagsParameter item = new SBTGeneralFlagsParameter();
                            item.Type = strs[0];
                            item.Label1 = strs[1];
                            item.Label2 = strs[2];
                            item.Label3 = strs[3];
                            item.Axis = strs[4];
                            item.SubIndex = strs[5];
                            item.Bit1 = strs[6];
                            item.Bit2 = strs[7];
                            item.Bit3 = strs[8];
                            item.Bit1val = strs[9];
                            item.Bit2val = strs[10];
                            item.Bit3val = strs[11];
                            SBTGeneralFlagsParameters.Add(item);
                        }

                        // Lines of the form FBUS_In.x.y - label or FBUS_Out.x.y - label. The
                        // prefix is cut by fixed length, 7 or 8 characters, which works when it
                        // starts the line. An exception from a malformed line, such as a missing "
                        // - " or fewer than three dot-separated parts, drops that connector
                        // silently.
                        if (str.Contains("FBUS_Out") | str.Contains("FBUS_In"))
                        {
                            // Created before the try but added only after every step succeeded, so
                            // a failing line leaves no partial connector.
                            Connector item = new Connector();
                            try
                            {
                                if (str.Contains("FBUS_In"))
                                {
                                    // Example: "FBUS_In.1.5 - Start" becomes ".1.5 - Start"; the
                                    // separator then sits at index 4, so Label is "Start" and the
                                    // address ".1.5" splits into "", "1" and "5".
                                    str = str.Substring(7, str.Length - 7);
                                    item.Input = true;
                                }
                                if (str.Contains("FBUS_Out"))
                                {
                                    str = str.Substring(8, str.Length - 8);
                                }

                                // Without " - " IndexOf gives -1, so beginIndex is 2 and the
                                // Substring length in the next step but one becomes -1, which
                                // throws into the catch.
                                int beginIndex = str.IndexOf(" - ") + 3;
                                item.Label = str.Substring(beginIndex, str.Length - beginIndex).Trim();
                                str = str.Substring(0, beginIndex - 3).Trim();
                                int.TryParse(str.Split('.')[1], out item.FirstIndex);
                                int.TryParse(str.Split('.')[2], out item.SecondIndex);

                                // The index is placed across instances: instance 0 keeps
                                // SecondIndex, instance 1 adds the first length, instance 2 the
                                // first two. With InputLen1 64, input ".1.5" gets 69. The lengths
                                // used are those set at this moment, so a BusTSize line that comes
                                // after the FBUS lines is not reflected.
                                item.RealIndex = 0;
                                if (item.Input)
                                {
                                    item.RealIndex = item.SecondIndex;
                                    if (item.FirstIndex == 1)
                                    {
                                        item.RealIndex += InputLen1;
                                    }
                                    if (item.FirstIndex == 2)
                                    {
                                        item.RealIndex += InputLen1 + InputLen2;
                                    }
                                }
                                else
                                {
                                    // Outputs use the output lengths the same way: with OutputLen1
                                    // 32 and OutputLen2 32, output ".2.3" gets 3 + 64 = 67.
                                    item.RealIndex = item.SecondIndex;
                                    if (item.FirstIndex == 1)
                                    {
                                        item.RealIndex += OutputLen1;
                                    }
                                    if (item.FirstIndex == 2)
                                    {
                                        item.RealIndex += OutputLen1 + OutputLen2;
                                    }
                                }

                                Connectors.Add(item);
                            }
                            catch
                            {
                            }
                        }

                        // Format:
                        // Axis|instance|type1|type2|unit|mode|maxspeed|maxacc|messlo|messhi|factorpos|factorspeed,
                        // optionally followed by offset1, length1, offset2 and length2. Twelve
                        // fields are required, sixteen for the offsets. StartsWith is used, so
                        // only lines beginning with Axis count.
                        if (str.StartsWith("Axis"))
                        {
                            string[] strs = str.Split('|');
                            if (strs.Count() < 12)
                            {
                                continue;
                            }
                            Axis item = new Axis();
                            int.TryParse(strs[1], out item.Instance);
                            // The type codes are parsed into locals and copied into the item
                            // before the flags are derived from them.
                            int Type1 = 0;
                            int Type2 = 0;
                            int.TryParse(strs[2], out Type1);
                            int.TryParse(strs[3], out Type2);
                            int.TryParse(strs[4], out item.Unit);
                            int.TryParse(strs[5], out item.Mode);
                            int.TryParse(strs[6], out item.MaxSpeed);
                            int.TryParse(strs[7], out item.MaxAcc);
                            int.TryParse(strs[8], out item.MessLo);
                            int.TryParse(strs[9], out item.MessHi);
                            int.TryParse(strs[10], out item.FactorPos);
                            int.TryParse(strs[11], out item.FactorSpeed);
                            if (strs.Count() > 15)
                            {
                                int.TryParse(strs[12], out item.Offset1);
                                int.TryParse(strs[13], out item.Length1);
                                int.TryParse(strs[14], out item.Offset2);
                                int.TryParse(strs[15], out item.Length2);
                            }
                            item.Type1 = Type1;
                            item.Type2 = Type2;
                            // Type1 1 makes the first channel a position channel and 2 a speed
                            // channel; any other code leaves FirstIsSpeed false.
                            switch (Type1)
                            {
                                case 1:
                                    item.FirstIsSpeed = false;
                                    break;

                                case 2:
                                    item.FirstIsSpeed = true;
                                    break;
                            }
                            // A Type2 of 1 or 2 adds a second channel and forces FirstIsSpeed
                            // true, overriding Type1; 0 means a single channel. Example: Type1 1
                            // and Type2 2 give HasSecond true and FirstIsSpeed true. Other codes
                            // leave HasSecond false.
                            switch (Type2)
                            {
                                case 0:
                                    item.HasSecond = false;
                                    break;

                                case 1:
                                    item.HasSecond = true;
                                    item.FirstIsSpeed = true;
                                    break;

                                case 2:
                                    item.HasSecond = true;
                                    item.FirstIsSpeed = true;
                                    break;
                            }
                            Axes.Add(item);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Parses the compact-format export. It clears the connector, parameter and all three axis
        /// lists, reads FBUS, SpeedAxis, PosAxis and a four-field BusTSize line, then merges the
        /// speed and position channels into Axes. Only the first-instance lengths are set;
        /// InstanceCount and DeviceID keep whatever values they had.
        /// </summary>
        public void GetExportDataSMXcompact(byte[] ExportBuffer)
        {
            Export_Buffer = new byte[ExportBuffer.Length];
            ExportBuffer.CopyTo(Export_Buffer, 0);
            Connectors.Clear();
            Parameters.Clear();
            SpeedAxes.Clear();
            PosAxes.Clear();
            Axes.Clear();
            using (StreamReader reader = new StreamReader(new MemoryStream(ExportBuffer)))
            {
                // As in the SDC format, the first line is a header and is skipped.
                reader.ReadLine();
                string str;
                while ((str = reader.ReadLine()) != null)
                {
                    str = str.Trim();
                    if (str != "")
                    {
                        // Same connector syntax and error handling as the SDC format, but
                        // RealIndex stays 0 because this format describes one instance.
                        if (str.Contains("FBUS_Out") | str.Contains("FBUS_In"))
                        {
                            Connector item = new Connector();
                            try
                            {
                                if (str.Contains("FBUS_In"))
                                {
                                    str = str.Substring(7, str.Length - 7);
                                    item.Input = true;
                                }
                                if (str.Contains("FBUS_Out"))
                                {
                                    str = str.Substring(8, str.Length - 8);
                                }

                                int beginIndex = str.IndexOf(" - ") + 3;
                                item.Label = str.Substring(beginIndex, str.Length - beginIndex).Trim();
                                str = str.Substring(0, beginIndex - 3).Trim();
                                int.TryParse(str.Split('.')[1], out item.FirstIndex);
                                int.TryParse(str.Split('.')[2], out item.SecondIndex);

                                Connectors.Add(item);
                            }
                            catch
                            {
                            }
                        }

                        // Format:
                        // SpeedAxis|instance|offset|length|unit|mode|maxspeed|maxacc|messlo|messhi|factorpos|factorspeed,
                        // at least 12 fields. Offset and length come before the unit here, unlike
                        // the SDC Axis line. Contains is used, so the keyword may appear anywhere
                        // in the line.
                        if (str.Contains("SpeedAxis"))
                        {
                            string[] strs = str.Split('|');
                            if (strs.Count() < 12)
                            {
                                continue;
                            }
                            SpeedAxis item1 = new SpeedAxis();
                            int.TryParse(strs[1], out item1.Instance);
                            int.TryParse(strs[2], out item1.Offset1);
                            int.TryParse(strs[3], out item1.Length1);
                            int.TryParse(strs[4], out item1.Unit);
                            int.TryParse(strs[5], out item1.Mode);
                            int.TryParse(strs[6], out item1.MaxSpeed);
                            int.TryParse(strs[7], out item1.MaxAcc);
                            int.TryParse(strs[8], out item1.MessLo);
                            int.TryParse(strs[9], out item1.MessHi);
                            int.TryParse(strs[10], out item1.FactorPos);
                            int.TryParse(strs[11], out item1.FactorSpeed);
                            SpeedAxes.Add(item1);
                        }
                        // Format: BusTSize|in|out|inLogic|outLogic, at least 5 fields; only the
                        // first-instance values change.
                        if (str.Contains("BusTSize"))
                        {
                            string[] strs = str.Split('|');
                            if (strs.Count() < 5)
                            {
                                continue;
                            }

                            int.TryParse(strs[1], out InputLen1);
                            int.TryParse(strs[2], out OutputLen1);
                            int.TryParse(strs[3], out InputLogicLen1);
                            int.TryParse(strs[4], out OutputLogicLen1);
                        }
                        // PosAxis line, same field order and minimum as SpeedAxis.
                        if (str.Contains("PosAxis"))
                        {
                            string[] strs = str.Split('|');
                            if (strs.Count() < 12)
                            {
                                continue;
                            }
                            PosAxis item1 = new PosAxis();
                            int.TryParse(strs[1], out item1.Instance);
                            int.TryParse(strs[2], out item1.Offset1);
                            int.TryParse(strs[3], out item1.Length1);
                            int.TryParse(strs[4], out item1.Unit);
                            int.TryParse(strs[5], out item1.Mode);
                            int.TryParse(strs[6], out item1.MaxSpeed);
                            int.TryParse(strs[7], out item1.MaxAcc);
                            int.TryParse(strs[8], out item1.MessLo);
                            int.TryParse(strs[9], out item1.MessHi);
                            int.TryParse(strs[10], out item1.FactorPos);
                            int.TryParse(strs[11], out item1.FactorSpeed);
                            PosAxes.Add(item1);
                        }
                    }
                }
                // Merge step. Each speed channel becomes an Axis with FirstIsSpeed true and Type1
                // 2. A position channel with the same Instance becomes its second channel, and its
                // offset and length go to Offset2 and Length2; if several match, the last one
                // wins. Type2 is never set here and stays 0.
                foreach (SpeedAxis sa in SpeedAxes)
                {
                    bool Hassecond = false;
                    Axis item = new Axis();
                    foreach (PosAxis pa in PosAxes)
                    {
                        if (sa.Instance == pa.Instance)
                        {
                            Hassecond = true;
                            item.Offset2 = pa.Offset1;
                            item.Length2 = pa.Length1;
                        }
                    }
                    // Instance moves up by one, so parsed instance 0 becomes 1, the value the
                    // exports look for when filling first-axis configuration. ExportSMXCompact
                    // subtracts the one again for IDP_Instance.
                    item.Instance = sa.Instance + 1;
                    if (Hassecond)
                    {
                        item.HasSecond = true;
                        item.FirstIsSpeed = true;
                    }
                    else
                    {
                        item.HasSecond = false;
                        item.FirstIsSpeed = true;
                    }
                    item.Unit = sa.Unit;
                    item.Mode = sa.Mode;
                    item.MaxSpeed = sa.MaxSpeed;
                    item.MaxAcc = sa.MaxAcc;
                    item.MessLo = sa.MessLo;
                    item.MessHi = sa.MessHi;
                    item.FactorPos = sa.FactorPos;
                    item.FactorSpeed = sa.FactorSpeed;
                    item.Offset1 = sa.Offset1;
                    item.Length1 = sa.Length1;
                    // Type code 2 marks the first channel as speed, matching the SDC meaning of
                    // Type1.
                    item.Type1 = 2;
                    Axes.Add(item);
                }

                // Position channels with no speed partner become single-channel axes with Type1 1,
                // appended after all speed-based axes. Example: speed {0} and position {0, 1} give
                // first instance 1 with a second channel, then instance 2 with position only.
                foreach (PosAxis pa in PosAxes)
                {
                    bool Hassecond = false;
                    foreach (SpeedAxis sa in SpeedAxes)
                    {
                        if (sa.Instance == pa.Instance)
                        {
                            Hassecond = true;
                        }
                    }
                    if (!Hassecond)
                    {
                        Axis item = new Axis();
                        item.Instance = pa.Instance + 1;
                        item.HasSecond = false;
                        item.FirstIsSpeed = false;
                        item.Unit = pa.Unit;
                        item.Mode = pa.Mode;
                        item.MaxSpeed = pa.MaxSpeed;
                        item.MaxAcc = pa.MaxAcc;
                        item.MessLo = pa.MessLo;
                        item.MessHi = pa.MessHi;
                        item.FactorPos = pa.FactorPos;
                        item.FactorSpeed = pa.FactorSpeed;
                        item.Offset1 = pa.Offset1;
                        item.Length1 = pa.Length1;
                        item.Type1 = 1;
                        Axes.Add(item);
                    }
                }
            }
        }
        /// <summary>
        /// Keeps a copy of the buffer and maps the caller's array onto a new PMT_CRC_Modular. The
        /// array is pinned so its address stays fixed while PtrToStructure copies the bytes into
        /// the managed object; the pin is released right after, since the result no longer refers
        /// to the array. The buffer needs at least the 32 bytes of the layout, read in the
        /// machine's byte order.
        /// </summary>
        public void GetCRCData(byte[] CRCBuffer)
        {
            CRC_Buffer = new byte[CRCBuffer.Length];
            CRCBuffer.CopyTo(CRC_Buffer, 0);
            GCHandle handle = GCHandle.Alloc(CRCBuffer, GCHandleType.Pinned);
            CRC_Table_Modular = (PMT_CRC_Modular)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(PMT_CRC_Modular));
            handle.Free();
        }
        /// <summary>
        /// Returns the UTF-16 code units of str as raw bytes, two per character in the machine's
        /// byte order, so "AB" gives 4 bytes. No encoder is involved, so every char is copied as it
        /// is, unpaired surrogates included.
        /// </summary>
        private static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length * sizeof(char)];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Builds and registers a profile named InProfileName from the state left by GetExportData
        /// and GetCRCData. Order: rebuild the encoder combination, copy the template def file,
        /// image, code.xml and functional file from the Profile template folder, patch each, write
        /// it back, then reload the def and functional files as library profiles and re-parse the
        /// device file's encoder combinations. Failed structural checks return silently, possibly
        /// after files were already copied; any exception shows two messages, the second its text.
        /// </summary>
        public void ExportSDC(string InProfileName)
        {
            try
            {
                // The template folder is ProfilesFolder plus Profile, so this name would make the
                // target folder the template folder itself; it is refused without a message.
                if (InProfileName.Trim() == "Profile")
                {
                    return;
                }
                // The trimmed name is the display name; ids and folder names use it with spaces
                // turned into underscores. Example: "Lift Axis" gives ProfileName Lift_Axis and
                // EncID IDE_SCU_Lift_Axis.
                string DevDispName = InProfileName.Trim();
                string ProfileName = DevDispName.Replace(' ', '_');

                // Get an unique node for the device id
                string EncID = "IDE_SCU_" + ProfileName;
                // Running counter reused for several numbering sequences below. Most sections
                // reset it to 0 first; the SBT flags section continues from the SLP section's last
                // value.
                int actEncoder = 0;

                // Load the Device xml file, and if there is a matching device id, remove it
                string Erromsg = "";
                // Loaded into an XmlDocument for editing; a file without Root or LogicalDevice
                // ends the export silently, before any profile file is copied.
                XmlDocument devxml = XmlExtension.LoadXmlDocumentWithVersionCheck(null, DeviceXmlFile, ref Erromsg, "Root");
                if (devxml["Root"] == null)
                {
                    return;
                }
                if (devxml["Root"]["LogicalDevice"] == null)
                {
                    return;
                }

                // All encoder-combination blocks live directly under LogicalDevice, so only its
                // direct children are scanned.
                XmlNode Row1 = devxml["Root"]["LogicalDevice"];
                bool hasencoderCombination = false;
                // Any EncoderCombinations block whose first Combination carries this EncID is
                // detached, so a repeated export replaces the block instead of adding a second
                // one. The flag stays false in this method, so the new block below is always
                // built.
                foreach (XmlNode sitm in Row1)
                {
                    if (sitm.Name == "EncoderCombinations")
                    {
                        if (sitm["Combination"] != null)
                        {
                            if (sitm["Combination"].Attributes["Id"] != null)
                            {
                                if (sitm["Combination"].Attributes["Id"].Value == EncID)
                                {
                                    hasencoderCombination = false;
                                    sitm.ParentNode.RemoveChild(sitm);
                                }
                            }
                        }
                    }
                }
                if (!hasencoderCombination)
                {
                    // New block under an Axis attribute of 1: one Connection from the first
                    // encoder output connector to the first device input connector, then
                    // properties IDP_SDC_Axes with the number of parsed axes and
                    // IDP_Number_Of_Axis with InstanceCount, then per-instance FSoE length
                    // properties.
                    XmlNode Row2 = devxml.CreateNode(XmlNodeType.Element, "EncoderCombinations", "");
                    XmlAttribute Attribute2 = devxml.CreateAttribute("Axis");
                    Attribute2.Value = "1";
                    Row2.Attributes.Append(Attribute2);

                    XmlNode Row3 = devxml.CreateNode(XmlNodeType.Element, "Combination", "");
                    Attribute2 = devxml.CreateAttribute("Id");
                    Attribute2.Value = EncID;
                    Row3.Attributes.Append(Attribute2);

                    XmlNode Row4 = devxml.CreateNode(XmlNodeType.Element, "Connection", "");
                    Attribute2 = devxml.CreateAttribute("Encoder");
                    Attribute2.Value = "IDCH_SSIAbsolut";
                    Row4.Attributes.Append(Attribute2);

                    Attribute2 = devxml.CreateAttribute("EncoderConnector");
                    Attribute2.Value = "ID_Log_Con_EncoderOut_01";
                    Row4.Attributes.Append(Attribute2);

                    Attribute2 = devxml.CreateAttribute("DeviceConnector");
                    Attribute2.Value = "ID_Log_Con_EncoderInp_01";
                    Row4.Attributes.Append(Attribute2);

                    Row3.AppendChild(Row4);

                    Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                    Attribute2 = devxml.CreateAttribute("Id");
                    Attribute2.Value = "IDP_SDC_Axes";
                    Row4.Attributes.Append(Attribute2);

                    Attribute2 = devxml.CreateAttribute("Value");
                    // Axes.Count is written as text; with no parsed axis this is "0" even though a
                    // placeholder axis child is added to the profile later.
                    Attribute2.Value = Axes.Count.ToString();
                    Row4.Attributes.Append(Attribute2);

                    Row3.AppendChild(Row4);

                    Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                    Attribute2 = devxml.CreateAttribute("Id");
                    Attribute2.Value = "IDP_Number_Of_Axis";
                    Row4.Attributes.Append(Attribute2);

                    Attribute2 = devxml.CreateAttribute("Value");
                    Attribute2.Value = InstanceCount.ToString();
                    Row4.Attributes.Append(Attribute2);

                    Row3.AppendChild(Row4);

                    // For each instance whose input and output lengths are both nonzero,
                    // IDP_FSoEn_Data_Length gets the larger length divided by 8, and the
                    // NotSupported flag is 0 when the two are equal, 1 when they differ. Example:
                    // 64 in and 32 out give 8 and 1; 64 and 64 give 8 and 0. A zero on either side
                    // adds neither property.
                    if (InputLen1 != 0 && OutputLen1 != 0)
                    {
                        if (InputLen1 == OutputLen1)
                        {
                            Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                            Attribute2 = devxml.CreateAttribute("Id");
                            Attribute2.Value = "IDP_FSoE1_Data_Length";
                            Row4.Attributes.Append(Attribute2);

                            Attribute2 = devxml.CreateAttribute("Value");
                            Attribute2.Value = (InputLen1 / 8).ToString();
                            Row4.Attributes.Append(Attribute2);

                            Row3.AppendChild(Row4);

                            Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                            Attribute2 = devxml.CreateAttribute("Id");
                            Attribute2.Value = "IDP_FSoE1_DataLength_NotSupported";
                            Row4.Attributes.Append(Attribute2);

                            Attribute2 = devxml.CreateAttribute("Value");
                            Attribute2.Value = "0";
                            Row4.Attributes.Append(Attribute2);

                            Row3.AppendChild(Row4);
                        }
                        else
                        {
                            Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                            Attribute2 = devxml.CreateAttribute("Id");
                            Attribute2.Value = "IDP_FSoE1_Data_Length";
                            Row4.Attributes.Append(Attribute2);

                            Attribute2 = devxml.CreateAttribute("Value");
                            if (InputLen1 > OutputLen1)
                            {
                                Attribute2.Value = (InputLen1 / 8).ToString();
                            }
                            else
                            {
                                Attribute2.Value = (OutputLen1 / 8).ToString();
                            }
                            Row4.Attributes.Append(Attribute2);

                            Row3.AppendChild(Row4);

                            Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                            Attribute2 = devxml.CreateAttribute("Id");
                            Attribute2.Value = "IDP_FSoE1_DataLength_NotSupported";
                            Row4.Attributes.Append(Attribute2);

                            Attribute2 = devxml.CreateAttribute("Value");
                            Attribute2.Value = "1";
                            Row4.Attributes.Append(Attribute2);

                            Row3.AppendChild(Row4);
                        }
                    }
                    // Second instance under the same rule: input 48 and output 48 give 6 with flag
                    // 0; input 48 and output 64 give 8 with flag 1.
                    if (InputLen2 != 0 && OutputLen2 != 0)
                    {
                        if (InputLen2 == OutputLen2)
                        {
                            Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                            Attribute2 = devxml.CreateAttribute("Id");
                            Attribute2.Value = "IDP_FSoE2_Data_Length";
                            Row4.Attributes.Append(Attribute2);

                            Attribute2 = devxml.CreateAttribute("Value");
                            Attribute2.Value = (InputLen2 / 8).ToString();
                            Row4.Attributes.Append(Attribute2);

                            Row3.AppendChild(Row4);

                            Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                            Attribute2 = devxml.CreateAttribute("Id");
                            Attribute2.Value = "IDP_FSoE2_DataLength_NotSupported";
                            Row4.Attributes.Append(Attribute2);

                            Attribute2 = devxml.CreateAttribute("Value");
                            Attribute2.Value = "0";
                            Row4.Attributes.Append(Attribute2);

                            Row3.AppendChild(Row4);
                        }
                        else
                        {
                            Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                            Attribute2 = devxml.CreateAttribute("Id");
                            Attribute2.Value = "IDP_FSoE2_Data_Length";
                            Row4.Attributes.Append(Attribute2);

                            Attribute2 = devxml.CreateAttribute("Value");
                            if (InputLen2 > OutputLen2)
                            {
                                Attribute2.Value = (InputLen2 / 8).ToString();
                            }
                            else
                            {
                                Attribute2.Value = (OutputLen2 / 8).ToString();
                            }
                            Row4.Attributes.Append(Attribute2);

                            Row3.AppendChild(Row4);

                            Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                            Attribute2 = devxml.CreateAttribute("Id");
                            Attribute2.Value = "IDP_FSoE2_DataLength_NotSupported";
                            Row4.Attributes.Append(Attribute2);

                            Attribute2 = devxml.CreateAttribute("Value");
                            Attribute2.Value = "1";
                            Row4.Attributes.Append(Attribute2);

                            Row3.AppendChild(Row4);
                        }
                    }
                    // Third instance under the same rule. Integer division drops remainders, so a
                    // larger length of 60 writes 7.
                    if (InputLen3 != 0 && OutputLen3 != 0)
                    {
                        if (InputLen3 == OutputLen3)
                        {
                            Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                            Attribute2 = devxml.CreateAttribute("Id");
                            Attribute2.Value = "IDP_FSoE3_Data_Length";
                            Row4.Attributes.Append(Attribute2);

                            Attribute2 = devxml.CreateAttribute("Value");
                            Attribute2.Value = (InputLen3 / 8).ToString();
                            Row4.Attributes.Append(Attribute2);

                            Row3.AppendChild(Row4);

                            Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                            Attribute2 = devxml.CreateAttribute("Id");
                            Attribute2.Value = "IDP_FSoE3_DataLength_NotSupported";
                            Row4.Attributes.Append(Attribute2);

                            Attribute2 = devxml.CreateAttribute("Value");
                            Attribute2.Value = "0";
                            Row4.Attributes.Append(Attribute2);

                            Row3.AppendChild(Row4);
                        }
                        else
                        {
                            Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                            Attribute2 = devxml.CreateAttribute("Id");
                            Attribute2.Value = "IDP_FSoE3_Data_Length";
                            Row4.Attributes.Append(Attribute2);

                            Attribute2 = devxml.CreateAttribute("Value");
                            if (InputLen3 > OutputLen3)
                            {
                                Attribute2.Value = (InputLen3 / 8).ToString();
                            }
                            else
                            {
                                Attribute2.Value = (OutputLen3 / 8).ToString();
                            }
                            Row4.Attributes.Append(Attribute2);

                            Row3.AppendChild(Row4);

                            Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                            Attribute2 = devxml.CreateAttribute("Id");
                            Attribute2.Value = "IDP_FSoE3_DataLength_NotSupported";
                            Row4.Attributes.Append(Attribute2);

                            Attribute2 = devxml.CreateAttribute("Value");
                            Attribute2.Value = "1";
                            Row4.Attributes.Append(Attribute2);

                            Row3.AppendChild(Row4);
                        }
                    }

                    // The block is attached only to the in-memory document at this point.
                    Row2.AppendChild(Row3);
                    Row1.AppendChild(Row2);
                    string Erromsg12 = "";
                    string devpath = DeviceXmlFile;
                    // This reloads the stored device file, not devxml, strips FilePathForXmlLine
                    // from its root and stores it again, so the file is saved without the new
                    // block; devxml itself is written after the profiles are loaded.
                    // XElement.Attribute returns null when that attribute is absent, and Remove
                    // would then throw into the catch.
                    XElement SDCdev = XmlExtension.LoadXmlWithVersionCheck(null, devpath, ref Erromsg12, "Root");
                    SDCdev.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(DeviceXmlFile, SDCdev.ToString(), ref Erromsg12);
                }

                // Create subfolders for profiles if needed and copy the files
                string InProfilePath = ProfilesFolder + "Profile\\";

                // Both folders are created on demand; an existing profile folder is reused and the
                // copies below go to the same file names.
                if (!SafePlcApi.Current.LibraryProvider.LibrarySystem.DirectoryExists(ProfilesFolder))
                {
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(ProfilesFolder);
                }
                if (!SafePlcApi.Current.LibraryProvider.LibrarySystem.DirectoryExists(ProfilesFolder + ProfileName))
                {
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(ProfilesFolder + ProfileName);
                }
                // The image keeps its name; the def template is copied as
                // def_SCU_<ProfileName>.xml, the name every later step of this method uses.
                string filename = "SCU_Profile.png";
                SafePlcApi.Current.LibraryProvider.LibrarySystem.CopyFile(InProfilePath + filename, ProfilesFolder + ProfileName + "\\" + filename);
                filename = "def_SCU_" + ProfileName + ".xml";
                SafePlcApi.Current.LibraryProvider.LibrarySystem.CopyFile(InProfilePath + "def_SCU_Profile.xml", ProfilesFolder + ProfileName + "\\" + filename);

                // The library is saved after the copies and before the new def file is opened as a
                // stream for patching.
                SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();

                XmlDocument xmlDocLibrary = new XmlDocument();
                xmlDocLibrary.XmlResolver = null;

                // Read through a library stream and loaded with no resolver; the stream is
                // disposed right after Load because XmlDocument keeps its own tree.
                Stream indef = SafePlcApi.Current.LibraryProvider.LibrarySystem.GetStream(ProfilesFolder + ProfileName + "\\" + filename, ref Erromsg);
                xmlDocLibrary.Load(indef);
                indef.Dispose();
                // From here on, a template lacking Root, LogicalElement or the Id and DisplayName
                // attributes ends the export silently, leaving the copied but unpatched files in
                // place.
                if (xmlDocLibrary["Root"] == null)
                {
                    return;
                }

                if (xmlDocLibrary["Root"]["LogicalElement"] == null)
                {
                    return;
                }

                XmlNode Row11 = xmlDocLibrary["Root"]["LogicalElement"];
                if (Row11.Attributes["Id"] == null)
                {
                    return;
                }
                // The element takes the new EncID and display name, the same id the Combination in
                // the device file carries.
                Row11.Attributes["Id"].Value = EncID;
                if (Row11.Attributes["DisplayName"] == null)
                {
                    return;
                }
                Row11.Attributes["DisplayName"].Value = DevDispName;

                // Requirements naming the template's own encoder-combination resource are pointed
                // at this EncID instead, e.g. ENCODER_COMBINATIONS_AXIS_IDE_SCU_Lift_Axis. A
                // template without Requirements, or a child without ResourceName, throws here.
                foreach (XmlNode Row12 in Row11["Requirements"].ChildNodes)
                {
                    if (Row12.Attributes["ResourceName"].Value == "ENCODER_COMBINATIONS_AXIS_IDE_SCU_Profile")
                    {
                        Row12.Attributes["ResourceName"].Value = "ENCODER_COMBINATIONS_AXIS_" + EncID;
                    }
                }
                if (Row11["Properties"] == null)
                {
                    return;
                }
                // Axis children, CRC properties and all parameter properties are generated while
                // visiting the Category whose Id is IDC_Import_Parameters; a template without that
                // category gets none of them. sitm is that category, so Property elements appended
                // to it list the new properties in the grid.
                foreach (XmlNode sitm in Row11["Properties"]["PropertyGrid"].ChildNodes)
                {
                    if (sitm.Name == "Category")
                    {
                        if (sitm.Attributes["Id"].Value == "IDC_Import_Parameters")
                        {
                            // actEncoder numbers parameters from 1 and actEncoderaxis numbers axes
                            // from 1, both counted up inside their loops.
                            actEncoder = 0;
                            int actEncoderaxis = 0;
                            // With no parsed axis a placeholder pair is added: a dummy encoder
                            // child with IDP_WriteConfiguration False and a generic axis child
                            // declared two-connector and speed-first. actEncoderaxis is still 0,
                            // so the encoder id is the plain IDCH_SSIAbsolut.
                            if (Axes.Count == 0)
                            {
                                XmlNode myencoder = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                                XmlAttribute myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                if (actEncoderaxis == 0)
                                {
                                    myencoderAtt.Value = "IDCH_SSIAbsolut";
                                }
                                else
                                {
                                    myencoderAtt.Value = "IDCH_SSIAbsolut" + (actEncoderaxis).ToString();
                                }
                                XmlAttribute myencoderAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                                myencoderAtt2.Value = "IDE_SSI_Absolut_Dummy_Ch";
                                myencoder.Attributes.Append(myencoderAtt);
                                myencoder.Attributes.Append(myencoderAtt2);

                                XmlNode myOver = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");

                                XmlNode myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_EncoderIndex";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "0";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_ImpulsMultiplier";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "1";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_WriteConfiguration";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "False";
                                myOver.AppendChild(myEnc);

                                myencoder.AppendChild(myOver);
                                // Row11 must have a Children element; without it this append
                                // throws into the catch.
                                Row11["Children"].AppendChild(myencoder);

                                myencoder = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDCH_Axis1";
                                myencoderAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                                myencoderAtt2.Value = "IDE_Profile_Axis_Ch";
                                myencoder.Attributes.Append(myencoderAtt);
                                myencoder.Attributes.Append(myencoderAtt2);

                                myOver = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Encoder_Type";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "SingleEncoder";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Cfg_AxisCfgId";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "77";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Number_Of_Connectors";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "2";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_First_Is_Speed";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "True";
                                myOver.AppendChild(myEnc);

                                myencoder.AppendChild(myOver);
                                Row11["Children"].AppendChild(myencoder);
                            }
                            // Each axis adds two children in order, an encoder and an axis. With
                            // two axes the ids are IDCH_SSIAbsolut, IDCH_Axis1, IDCH_SSIAbsolut2,
                            // IDCH_Axis2; only the first encoder omits its number.
                            foreach (Axis encoders in Axes)
                            {
                                actEncoderaxis++;

                                XmlNode myencoder = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                                XmlAttribute myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                if (actEncoderaxis == 1)
                                {
                                    myencoderAtt.Value = "IDCH_SSIAbsolut";
                                }
                                else
                                {
                                    myencoderAtt.Value = "IDCH_SSIAbsolut" + (actEncoderaxis).ToString();
                                }
                                XmlAttribute myencoderAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                                myencoderAtt2.Value = "IDE_SSI_Absolut_Dummy_Ch";
                                myencoder.Attributes.Append(myencoderAtt);
                                myencoder.Attributes.Append(myencoderAtt2);

                                XmlNode myOver = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");

                                XmlNode myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_EncoderIndex";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "0";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_ImpulsMultiplier";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "1";
                                myOver.AppendChild(myEnc);

                                myencoder.AppendChild(myOver);
                                Row11["Children"].AppendChild(myencoder);

                                myencoder = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDCH_Axis" + (actEncoderaxis).ToString();
                                myencoderAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                                // The library object follows Instance, not list position:
                                // instances 0 and 1 both map to IDE_Profile_Axis1_Ch, instance 3
                                // to IDE_Profile_Axis3_Ch.
                                if (encoders.Instance == 0)
                                {
                                    myencoderAtt2.Value = "IDE_Profile_Axis1_Ch";
                                }
                                else
                                {
                                    myencoderAtt2.Value = "IDE_Profile_Axis" + encoders.Instance.ToString() + "_Ch";
                                }
                                myencoder.Attributes.Append(myencoderAtt);
                                myencoder.Attributes.Append(myencoderAtt2);

                                myOver = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Encoder_Type";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "SingleEncoder";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Cfg_AxisCfgId";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "77";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Number_Of_Connectors";
                                myEnc.Attributes.Append(myencoderAtt);
                                // Two connectors when the axis has a second channel, otherwise
                                // one.
                                if (encoders.HasSecond)
                                {
                                    myEnc.InnerText = "2";
                                }
                                else
                                {
                                    myEnc.InnerText = "1";
                                }
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_First_Is_Speed";
                                myEnc.Attributes.Append(myencoderAtt);
                                // FirstIsSpeed becomes the text True or False, as derived from the
                                // type codes during parsing.
                                if (encoders.FirstIsSpeed)
                                {
                                    myEnc.InnerText = "True";
                                }
                                else
                                {
                                    myEnc.InnerText = "False";
                                }
                                myOver.AppendChild(myEnc);
                                // Unit code to axis kind and unit text: 1 gives mm/s and 2 m/s,
                                // both linear; 3 gives degrees/s, 4 rev/s and 5 rpm, all rotatory.
                                // Any other code adds neither IDP_Axis_Type nor a unit property.
                                switch (encoders.Unit)
                                {
                                    case 1:
                                    case 2:
                                        myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                        myencoderAtt.Value = "IDP_Axis_Type";
                                        myEnc.Attributes.Append(myencoderAtt);
                                        myEnc.InnerText = "Linear";
                                        myOver.AppendChild(myEnc);

                                        myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                        myencoderAtt.Value = "IDP_Linear_Unit";
                                        myEnc.Attributes.Append(myencoderAtt);
                                        if (encoders.Unit == 1)
                                        {
                                            myEnc.InnerText = "IDS_mm_s";
                                        }
                                        if (encoders.Unit == 2)
                                        {
                                            myEnc.InnerText = "IDS_m_s";
                                        }
                                        myOver.AppendChild(myEnc);
                                        break;

                                    case 3:
                                    case 4:
                                    case 5:
                                        myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                        myencoderAtt.Value = "IDP_Axis_Type";
                                        myEnc.Attributes.Append(myencoderAtt);
                                        myEnc.InnerText = "Rotatory";
                                        myOver.AppendChild(myEnc);

                                        myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                        myencoderAtt.Value = "IDP_Rotatory_Unit";
                                        myEnc.Attributes.Append(myencoderAtt);
                                        if (encoders.Unit == 3)
                                        {
                                            myEnc.InnerText = "IDS_degr_s";
                                        }
                                        if (encoders.Unit == 4)
                                        {
                                            myEnc.InnerText = "IDS_rev_s";
                                        }
                                        if (encoders.Unit == 5)
                                        {
                                            myEnc.InnerText = "IDS_rpm";
                                        }
                                        myOver.AppendChild(myEnc);
                                        break;
                                }
                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_SingleTurn";
                                myEnc.Attributes.Append(myencoderAtt);
                                // Single-turn is the bit with value 4 in Mode: Mode 6 gives True,
                                // Mode 3 gives False. The whole Mode is also written unchanged as
                                // IDP_Cfg_Modes.
                                if ((encoders.Mode & 4) == 4)
                                {
                                    myEnc.InnerText = "True";
                                }
                                else
                                {
                                    myEnc.InnerText = "False";
                                }
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Cfg_Modes";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.Mode.ToString();
                                myOver.AppendChild(myEnc);

                                // Speed, acceleration and factors are written as the parsed
                                // integers, with no scaling.
                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Maximal_Speed";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.MaxSpeed.ToString();
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Max_Acceleration";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.MaxAcc.ToString();
                                myOver.AppendChild(myEnc);

                                // MessHi goes to IDP_Sect_Length and MessLo to IDP_Sect_Length_Lo.
                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Sect_Length";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.MessHi.ToString();
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Sect_Length_Lo";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.MessLo.ToString();
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Cfg_FactorPos";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.FactorPos.ToString();
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Cfg_FactorSpeed";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.FactorSpeed.ToString();
                                myOver.AppendChild(myEnc);

                                myencoder.AppendChild(myOver);
                                Row11["Children"].AppendChild(myencoder);
                            }

                            // Every case label falls through to default, so this block runs
                            // exactly once for any DeviceID. It adds IDP_Number_Of_Axis with a
                            // default taken from DeviceID: 9007 to 9009 give 3, 9004 to 9006 give
                            // 2, 9001 to 9003 give 1, any other value 0.
                            switch (DeviceID)
                            {
                                case 9009:
                                case 9008:
                                case 9007:
                                case 9006:
                                case 9005:
                                case 9004:
                                case 9003:
                                case 9002:
                                case 9001:
                                default:
                                    XmlNode mydevice = xmlDocLibrary.CreateNode(XmlNodeType.Element, "PropertyInt", "");
                                    XmlAttribute mydeviceAtt = xmlDocLibrary.CreateAttribute("Id");
                                    mydeviceAtt.Value = "IDP_Number_Of_Axis";
                                    mydevice.Attributes.Append(mydeviceAtt);
                                    XmlNode myDE = xmlDocLibrary.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                                    int myint = 0;
                                    if (DeviceID == 9009 || DeviceID == 9008 || DeviceID == 9007)
                                    {
                                        myint = 3;
                                    }
                                    if (DeviceID == 9006 || DeviceID == 9005 || DeviceID == 9004)
                                    {
                                        myint = 2;
                                    }
                                    if (DeviceID == 9003 || DeviceID == 9002 || DeviceID == 9001)
                                    {
                                        myint = 1;
                                    }
                                    myDE.InnerText = myint.ToString();
                                    mydevice.AppendChild(myDE);
                                    // Appended to the Properties element directly, not through the
                                    // category, so it does not get a grid entry here.
                                    Row11["Properties"].AppendChild(mydevice);

                                    // For each of the four CRCs, in the order CRC_AFB, CRC_LDV,
                                    // CRC_PDV, CRC_PEV, two integer properties are added:
                                    // IDP_ParamCRC1_n holds an expression for the low 16 bits and
                                    // IDP_ParamCRC2_n a code block for the high 16 bits. The
                                    // decimal value is embedded in the text, so the CRC is fixed
                                    // when the profile is generated.
                                    if (CRC_Table_Modular != null)
                                    {
                                        for (int actmytable = 1; actmytable <= 4; actmytable++)
                                        {
                                            uint myuint = 0;
                                            if (actmytable == 1)
                                            {
                                                myuint = CRC_Table_Modular.CRC_AFB;
                                            }
                                            if (actmytable == 2)
                                            {
                                                myuint = CRC_Table_Modular.CRC_LDV;
                                            }
                                            if (actmytable == 3)
                                            {
                                                myuint = CRC_Table_Modular.CRC_PDV;
                                            }
                                            if (actmytable == 4)
                                            {
                                                myuint = CRC_Table_Modular.CRC_PEV;
                                            }

                                            XmlNode mydevice2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "PropertyInt", "");
                                            XmlAttribute mydeviceAtt2 = xmlDocLibrary.CreateAttribute("Id");
                                            mydeviceAtt2.Value = "IDP_ParamCRC1_" + actmytable.ToString();
                                            mydevice2.Attributes.Append(mydeviceAtt2);
                                            XmlNode myDE2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                                            XmlNode myENS = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Set", "");
                                            // Example: a CRC of 305419896 (0x12345678) yields the
                                            // text "(305419896 BIT_AND 0xffff)", whose low 16 bits
                                            // are 0x5678, or 22136.
                                            myENS.InnerText = "(" + myuint.ToString() + " BIT_AND 0xffff)";
                                            myDE2.AppendChild(myENS);
                                            mydevice2.AppendChild(myDE2);

                                            Row11["Properties"].AppendChild(mydevice2);


                                            mydevice2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "PropertyInt", "");
                                            mydeviceAtt2 = xmlDocLibrary.CreateAttribute("Id");
                                            mydeviceAtt2.Value = "IDP_ParamCRC2_" + actmytable.ToString();
                                            mydevice2.Attributes.Append(mydeviceAtt2);

                                            myDE2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                                            XmlNode myENS2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Code", "");
                                            myENS = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Set", "");
                                            mydeviceAtt2 = xmlDocLibrary.CreateAttribute("To");
                                            mydeviceAtt2.Value = "_crc1";
                                            myENS.Attributes.Append(mydeviceAtt2);
                                            mydeviceAtt2 = xmlDocLibrary.CreateAttribute("Type");
                                            mydeviceAtt2.Value = "UInt32";
                                            myENS.Attributes.Append(mydeviceAtt2);
                                            // The code divides by 65536 into a UInt32, narrows it
                                            // to UInt16 and returns it: 305419896 / 65536 = 4660,
                                            // which is 0x1234, the upper half of the example.
                                            myENS.InnerText = "(" + myuint.ToString() + "/65536)";
                                            myENS2.AppendChild(myENS);

                                            myENS = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Set", "");
                                            mydeviceAtt2 = xmlDocLibrary.CreateAttribute("To");
                                            mydeviceAtt2.Value = "_crc2";
                                            myENS.Attributes.Append(mydeviceAtt2);
                                            mydeviceAtt2 = xmlDocLibrary.CreateAttribute("Type");
                                            mydeviceAtt2.Value = "UInt16";
                                            myENS.Attributes.Append(mydeviceAtt2);
                                            myENS.InnerText = "{_crc1}";
                                            myENS2.AppendChild(myENS);

                                            myENS = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Set", "");
                                            myENS.InnerText = "{_crc2}";
                                            myENS2.AppendChild(myENS);

                                            myDE2.AppendChild(myENS2);
                                            mydevice2.AppendChild(myDE2);

                                            Row11["Properties"].AppendChild(mydevice2);
                                        }
                                    }

                                    // Each parameter gets the next number N: a Property element
                                    // naming IDP_ParamN in the category grid, the IDP_ParamN
                                    // definition under Properties, and a child object bound to it
                                    // under Children. Numbering follows list order, so the first
                                    // parameter is IDP_Param1.
                                    foreach (Parameter pars in Parameters)
                                    {
                                        actEncoder++;
                                        XmlNode actcategory = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        actcategory.InnerText = "IDP_Param" + (actEncoder).ToString();
                                        sitm.AppendChild(actcategory);
                                        // Measured quantities become float properties, SCA
                                        // Direction and SLP Typ become enums, and everything else,
                                        // such as PLC Timer, ESM TimeLimit or SBT Test Interval,
                                        // stays an integer property.
                                        string strtype = "PropertyInt";
                                        if (pars.Type == "SCA MinPos" |
                                        pars.Type == "SCA MaxPos" |
                                        pars.Type == "SCA MaxAcc" |
                                        pars.Type == "SCA Speed" |
                                        pars.Type == "SDI Limit" |
                                        pars.Type == "SLA MaxAcc" |
                                        pars.Type == "SLA Speed" |
                                        pars.Type == "SLI Step" |
                                        pars.Type == "SLI Limit" |
                                        pars.Type == "SLP MaxAcc" |
                                        pars.Type == "SLP Position" |
                                        pars.Type == "SLS Speed" |
                                        pars.Type == "SLS MaxAcc" |
                                        pars.Type == "SOS Limit" |
                                        pars.Type == "SRX Position" |
                                        pars.Type == "SRX Tolerance" |
                                        pars.Type == "SSX MaxAcc" |
                                        pars.Type == "SSX SpeedTol" |
                                        pars.Type == "DEM Speed" |
                                        pars.Type == "DEM Hysteresis" |
                                        pars.Type == "SBT Limit Torque 2" |
                                        pars.Type == "SBT Limit Torque 1" |
                                        pars.Type == "SBT Position Tolerance")
                                        {
                                            strtype = "PropertyFloat";
                                        }
                                        if (pars.Type == "SCA Direction" |
                                        pars.Type == "SLP Typ")
                                        {
                                            strtype = "PropertyEnum";
                                        }
                                        XmlNode actparam = xmlDocLibrary.CreateNode(XmlNodeType.Element, strtype, "");
                                        XmlAttribute actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_Param" + (actEncoder).ToString();
                                        actparam.Attributes.Append(actparamAtt);
                                        actparamAtt = xmlDocLibrary.CreateAttribute("DisplayName");
                                        actparamAtt.Value = pars.Label;
                                        actparam.Attributes.Append(actparamAtt);

                                        // SCA Direction lists 1 as increasing and 0 as decreasing
                                        // position signal; the parsed value should be one of these
                                        // to match an entry.
                                        if (pars.Type == "SCA Direction")
                                        {
                                            XmlNode Inlistedvals = xmlDocLibrary.CreateNode(XmlNodeType.Element, "ListedValues", "");
                                            XmlNode actvalempty = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Value", "");
                                            actvalempty.InnerText = "1";
                                            XmlAttribute actparamAtt1 = xmlDocLibrary.CreateAttribute("DisplayName");
                                            actparamAtt1.Value = "IDS_Position_Signal_Increasing";
                                            actvalempty.Attributes.Append(actparamAtt1);
                                            Inlistedvals.AppendChild(actvalempty);
                                            actvalempty = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Value", "");
                                            actvalempty.InnerText = "0";
                                            actparamAtt1 = xmlDocLibrary.CreateAttribute("DisplayName");
                                            actparamAtt1.Value = "IDS_Position_Signal_Decreasing";
                                            actvalempty.Attributes.Append(actparamAtt1);
                                            Inlistedvals.AppendChild(actvalempty);

                                            actparam.AppendChild(Inlistedvals);
                                        }
                                        // SLP Typ lists 1 as linear and 2 as jerk-limited S shape.
                                        if (pars.Type == "SLP Typ")
                                        {
                                            XmlNode Inlistedvals = xmlDocLibrary.CreateNode(XmlNodeType.Element, "ListedValues", "");
                                            XmlNode actvalempty = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Value", "");
                                            actvalempty.InnerText = "1";
                                            XmlAttribute actparamAtt1 = xmlDocLibrary.CreateAttribute("DisplayName");
                                            actparamAtt1.Value = "IDS_Linear";
                                            actvalempty.Attributes.Append(actparamAtt1);
                                            Inlistedvals.AppendChild(actvalempty);
                                            actvalempty = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Value", "");
                                            actvalempty.InnerText = "2";
                                            actparamAtt1 = xmlDocLibrary.CreateAttribute("DisplayName");
                                            actparamAtt1.Value = "IDS_SEL_S_Shape_Jerk_Limited";
                                            actvalempty.Attributes.Append(actparamAtt1);
                                            Inlistedvals.AppendChild(actvalempty);

                                            actparam.AppendChild(Inlistedvals);
                                        }
                                        // The DefaultValue node is built now but appended after
                                        // the optional Unit and range nodes, so it comes last in
                                        // the property.
                                        XmlNode actparam2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                                        actparam2.InnerText = pars.value;
                                        // PLC Timer always gets the unit ms; other types get a
                                        // unit only when the parse found one.
                                        if (pars.Type == "PLC Timer")
                                        {
                                            XmlNode actparamitm = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Unit", "");
                                            actparamitm.InnerText = "ms";
                                            actparam.AppendChild(actparamitm);
                                        }
                                        else if (pars.Unit != "")
                                        {
                                            XmlNode actparamitm = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Unit", "");
                                            actparamitm.InnerText = pars.Unit;
                                            actparam.AppendChild(actparamitm);
                                        }

                                        // Range limits are written only when both exist. Commas
                                        // become dots here because the parse kept them, so "0,5"
                                        // becomes 0.5, and an InputValidationCloseRange element is
                                        // added with them.
                                        if (pars.Maximum != "" && pars.Minimum != "")
                                        {
                                            XmlNode actparammax = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Maximum", "");
                                            actparammax.InnerText = pars.Maximum.Replace(',', '.');
                                            actparam.AppendChild(actparammax);

                                            XmlNode actparammin = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Minimum", "");
                                            actparammin.InnerText = pars.Minimum.Replace(',', '.');
                                            actparam.AppendChild(actparammin);

                                            XmlNode actparamcls = xmlDocLibrary.CreateNode(XmlNodeType.Element, "InputValidationCloseRange", "");
                                            actparam.AppendChild(actparamcls);
                                        }

                                        actparam.AppendChild(actparam2);
                                        Row11["Properties"].AppendChild(actparam);


                                        // Child ids: PLC Timer gives IDCH_Timer_N with the timer
                                        // child object; every listed type gives IDCH_Parameter_N
                                        // and a library id built from the type, so SLS Speed gives
                                        // IDE_SLS_Speed_Parameter_child. A type in neither list
                                        // leaves both attribute values empty.
                                        XmlNode actparam3 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        XmlAttribute actparamAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                                        if (pars.Type == "PLC Timer")
                                        {
                                            actparamAtt.Value = "IDCH_Timer_" + actEncoder.ToString();
                                            actparamAtt2.Value = "IDE_Timer_Parameter_child";
                                        }
                                        if (pars.Type == "SCA Speed" |
                                            pars.Type == "SCA MinPos" |
                                            pars.Type == "SCA MaxPos" |
                                            pars.Type == "SCA MaxAcc" |
                                            pars.Type == "SDI Limit" |
                                            pars.Type == "SRX Position" |
                                            pars.Type == "SRX Tolerance" |
                                            pars.Type == "SLI Limit" |
                                            pars.Type == "SLI Step" |
                                            pars.Type == "SOS Limit" |
                                            pars.Type == "ESM TimeLimit" |
                                            pars.Type == "DEM Speed" |
                                            pars.Type == "DEM Hysteresis" |
                                            pars.Type == "SCA Direction" |
                                            pars.Type == "SSX SpeedTol" |
                                            pars.Type == "SSX MaxAcc" |
                                            pars.Type == "SSX DiffMaxAcc" |
                                            pars.Type == "SSX Latency" |
                                            pars.Type == "SLS Speed" |
                                            pars.Type == "SLS MaxAcc" |
                                            pars.Type == "SLA Speed" |
                                            pars.Type == "SLA MaxAcc" |
                                            pars.Type == "SLP DiffMaxAcc" |
                                            pars.Type == "SLP MaxAcc" |
                                            pars.Type == "SLP Position" |
                                            pars.Type == "SLP Typ" |
                                            pars.Type == "SBT Limit Torque 1" |
                                            pars.Type == "SBT Limit Torque 2" |
                                            pars.Type == "SBT Test Request" |
                                            pars.Type == "SBT Test Interval" |
                                            pars.Type == "SBT Test Duration" |
                                            pars.Type == "SBT Position Tolerance")
                                        {
                                            actparamAtt.Value = "IDCH_Parameter_" + actEncoder.ToString();
                                            actparamAtt2.Value = "IDE_" + pars.Type.Replace(' ', '_') + "_Parameter_child";
                                        }
                                        actparam3.Attributes.Append(actparamAtt);
                                        actparam3.Attributes.Append(actparamAtt2);

                                        XmlNode actparamitm3 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");
                                        XmlNode actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");


                                        // IDP_Value holds the name IDP_ParamN, linking the child
                                        // to the property defined above; IDP_SRA_SubIndex carries
                                        // the parsed subindex text.
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_Value";
                                        actparamitm4.Attributes.Append(actparamAtt);

                                        actparamitm4.InnerText = "IDP_Param" + (actEncoder).ToString();
                                        actparamitm3.AppendChild(actparamitm4);

                                        actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");

                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_SRA_SubIndex";
                                        actparamitm4.Attributes.Append(actparamAtt);

                                        actparamitm4.InnerText = pars.SubIndex.ToString();
                                        actparamitm3.AppendChild(actparamitm4);
                                        // PLC Timer and SSX MaxAcc also carry IDP_Cycle_Time from
                                        // ExParam, which stays empty when the line lacked that
                                        // field.
                                        if (pars.Type == "PLC Timer" | pars.Type == "SSX MaxAcc")
                                        {
                                            actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                            actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                            actparamAtt.Value = "IDP_Cycle_Time";
                                            actparamitm4.Attributes.Append(actparamAtt);

                                            actparamitm4.InnerText = pars.ExParam.ToString();
                                            actparamitm3.AppendChild(actparamitm4);
                                        }
                                        if (
                                            pars.Type == "SCA Speed" |
                                            pars.Type == "SCA MinPos" |
                                            pars.Type == "SCA MaxPos" |
                                            pars.Type == "SCA MaxAcc" |
                                            pars.Type == "SDI Limit" |
                                            pars.Type == "SRX Position" |
                                            pars.Type == "SRX Tolerance" |
                                            pars.Type == "SLI Limit" |
                                            pars.Type == "SLI Step" |
                                            pars.Type == "SOS Limit" |
                                            pars.Type == "ESM TimeLimit" |
                                            pars.Type == "DEM Speed" |
                                            pars.Type == "DEM Hysteresis" |
                                            pars.Type == "SCA Direction" |
                                            pars.Type == "SSX SpeedTol" |
                                            pars.Type == "SSX MaxAcc" |
                                            pars.Type == "SSX Latency" |
                                            pars.Type == "SSX DiffMaxAcc" |
                                            pars.Type == "SLS Speed" |
                                            pars.Type == "SLS MaxAcc" |
                                            pars.Type == "SLA Speed" |
                                            pars.Type == "SLA MaxAcc" |
                                            pars.Type == "SLP MaxAcc" |
                                            pars.Type == "SLP Position" |
                                            pars.Type == "SLP Typ" |
                                            pars.Type == "SLP DiffMaxAcc" |
                                            pars.Type == "SBT Limit Torque 1" |
                                            pars.Type == "SBT Limit Torque 2" |
                                            pars.Type == "SBT Test Request" |
                                            pars.Type == "SBT Test Interval" |
                                            pars.Type == "SBT Test Duration" |
                                            pars.Type == "SBT Position Tolerance")
                                        {
                                            // Axis-bound types carry IDP_AxisId with the parsed
                                            // axis field as text.
                                            actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                            actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                            actparamAtt.Value = "IDP_AxisId";
                                            actparamitm4.Attributes.Append(actparamAtt);
                                            actparamitm4.InnerText = pars.Axis.ToString();
                                            actparamitm3.AppendChild(actparamitm4);
                                            if (
                                                pars.Type != "SCA Direction" &
                                                pars.Type != "SSX DiffMaxAcc" &
                                                pars.Type != "SSX Latency" &
                                                pars.Type != "SLP Typ" &
                                                pars.Type != "SLP DiffMaxAcc" |
                                                pars.Type != "SBT Limit Torque 1" |
                                                pars.Type != "SBT Limit Torque 2" |
                                                pars.Type != "SBT Test Request" |
                                                pars.Type != "SBT Test Interval" |
                                                pars.Type != "SBT Test Duration")
                                            {
                                                actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                                actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                                actparamAtt.Value = "IDP_Factor";
                                                actparamitm4.Attributes.Append(actparamAtt);
                                                actparamitm4.InnerText = pars.Factor.ToString();
                                                actparamitm3.AppendChild(actparamitm4);
                                            }
                                        }

                                        actparam3.AppendChild(actparamitm3);
                                        Row11["Children"].AppendChild(actparam3);
                                    }

                                    // SLP MaxAcc numbering restarts and steps by 2: the
                                    // acceleration property takes the even number and its ramp
                                    // time the odd one below it. The first entry uses
                                    // IDP_ParamSLP2 and IDP_ParamSLP1, the second 4 and 3. The SLP
                                    // prefix keeps these names apart from IDP_ParamN.
                                    actEncoder = 0;
                                    foreach (SLPMaxAccParameter pars in SLPMaxAccParameters)
                                    {
                                        actEncoder = actEncoder + 2;
                                        int actEncoder2 = actEncoder - 1;

                                        XmlNode actcategory = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        actcategory.InnerText = "IDP_ParamSLP" + (actEncoder).ToString();
                                        sitm.AppendChild(actcategory);

                                        // The ramp-time property is always defined further down,
                                        // but it is listed in the category grid only when
                                        // HasRampTime is set.
                                        if (pars.HasRampTime)
                                        {
                                            actcategory = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                            actcategory.InnerText = "IDP_ParamSLP" + (actEncoder2).ToString();
                                            sitm.AppendChild(actcategory);
                                        }
                                        // The acceleration value is always a float property, with
                                        // unit and range handled as for other parameters.
                                        string strtype = "PropertyFloat";
                                        XmlNode actparam = xmlDocLibrary.CreateNode(XmlNodeType.Element, strtype, "");
                                        XmlAttribute actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_ParamSLP" + (actEncoder).ToString();
                                        actparam.Attributes.Append(actparamAtt);
                                        actparamAtt = xmlDocLibrary.CreateAttribute("DisplayName");
                                        actparamAtt.Value = pars.Label;
                                        actparam.Attributes.Append(actparamAtt);


                                        XmlNode actparam2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                                        actparam2.InnerText = pars.value;
                                        actparam.AppendChild(actparam2);

                                        if (pars.Unit != "")
                                        {
                                            XmlNode actparamitm = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Unit", "");
                                            actparamitm.InnerText = pars.Unit;
                                            actparam.AppendChild(actparamitm);
                                        }

                                        if (pars.Maximum != "" && pars.Minimum != "")
                                        {
                                            XmlNode actparammax = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Maximum", "");
                                            actparammax.InnerText = pars.Maximum.Replace(',', '.');
                                            actparam.AppendChild(actparammax);

                                            XmlNode actparammin = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Minimum", "");
                                            actparammin.InnerText = pars.Minimum.Replace(',', '.');
                                            actparam.AppendChild(actparammin);

                                            XmlNode actparamcls = xmlDocLibrary.CreateNode(XmlNodeType.Element, "InputValidationCloseRange", "");
                                            actparam.AppendChild(actparamcls);
                                        }

                                        Row11["Properties"].AppendChild(actparam);

                                        // Ramp-time property: default from the parsed ramp time,
                                        // fixed range 1 to 16383, unit ms, and its display name
                                        // from SRampLabel.
                                        actparam = xmlDocLibrary.CreateNode(XmlNodeType.Element, strtype, "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_ParamSLP" + (actEncoder2).ToString();
                                        actparam.Attributes.Append(actparamAtt);
                                        actparamAtt = xmlDocLibrary.CreateAttribute("DisplayName");
                                        actparamAtt.Value = pars.SRampLabel;
                                        actparam.Attributes.Append(actparamAtt);
                                        actparam2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                                        actparam2.InnerText = pars.RampTime;
                                        actparam.AppendChild(actparam2);

                                        XmlNode actparammax2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Maximum", "");
                                        actparammax2.InnerText = "16383";
                                        actparam.AppendChild(actparammax2);

                                        XmlNode actparammin2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Minimum", "");
                                        actparammin2.InnerText = "1";
                                        actparam.AppendChild(actparammin2);

                                        XmlNode actparamcls2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "InputValidationCloseRange", "");
                                        actparam.AppendChild(actparamcls2);

                                        XmlNode actparamitm2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Unit", "");
                                        actparamitm2.InnerText = "ms";
                                        actparam.AppendChild(actparamitm2);
                                        Row11["Properties"].AppendChild(actparam);




                                        // The child id uses the even number, such as
                                        // IDCH_SLPMaxAccParameter_2, and the library id comes from
                                        // the Type field, so "SLP MaxAcc" gives
                                        // IDE_SLP_MaxAcc_Parameter_child.
                                        XmlNode actparam3 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        XmlAttribute actparamAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                                        actparamAtt.Value = "IDCH_SLPMaxAccParameter_" + actEncoder.ToString();
                                        actparamAtt2.Value = "IDE_" + pars.Type.Replace(' ', '_') + "_Parameter_child";

                                        actparam3.Attributes.Append(actparamAtt);
                                        actparam3.Attributes.Append(actparamAtt2);

                                        XmlNode actparamitm3 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");
                                        XmlNode actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");


                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_Value";
                                        actparamitm4.Attributes.Append(actparamAtt);

                                        actparamitm4.InnerText = "IDP_ParamSLP" + (actEncoder).ToString();
                                        actparamitm3.AppendChild(actparamitm4);

                                        actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");

                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_SRA_SubIndex";
                                        actparamitm4.Attributes.Append(actparamAtt);

                                        actparamitm4.InnerText = pars.SubIndex.ToString();
                                        actparamitm3.AppendChild(actparamitm4);

                                        actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_AxisId";
                                        actparamitm4.Attributes.Append(actparamAtt);
                                        actparamitm4.InnerText = pars.Axis.ToString();
                                        actparamitm3.AppendChild(actparamitm4);


                                        actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_Factor";
                                        actparamitm4.Attributes.Append(actparamAtt);
                                        actparamitm4.InnerText = pars.Factor.ToString();
                                        actparamitm3.AppendChild(actparamitm4);

                                        // IDP_RampTime names the odd-numbered property;
                                        // IDP_HasRampTime passes the flag as the text True or
                                        // False.
                                        actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_RampTime";
                                        actparamitm4.Attributes.Append(actparamAtt);
                                        actparamitm4.InnerText = "IDP_ParamSLP" + (actEncoder2).ToString();
                                        actparamitm3.AppendChild(actparamitm4);

                                        actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_HasRampTime";
                                        actparamitm4.Attributes.Append(actparamAtt);
                                        string val1 = "False";
                                        if(pars.HasRampTime)
                                        {
                                            val1 = "True";
                                        }
                                            actparamitm4.InnerText = val1;
                                            actparamitm3.AppendChild(actparamitm4);

                                        actparam3.AppendChild(actparamitm3);
                                        Row11["Children"].AppendChild(actparam3);
                                    }

                                    // SBT numbering is not reset: it continues from the last SLP
                                    // number, so after two SLP entries, which end at 4, the first
                                    // SBT entry uses 5. Each entry always defines three enum
                                    // properties, IDP_ParamSBT_Bit1N to Bit3N; each is listed in
                                    // the grid only when its Bit field is exactly "true".
                                    foreach (SBTGeneralFlagsParameter pars in SBTGeneralFlagsParameters)
                                    {
                                        actEncoder++;

                                        if (pars.Bit1 == "true")
                                        {
                                            XmlNode actcategory = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                            actcategory.InnerText = "IDP_ParamSBT_Bit1" + (actEncoder).ToString();
                                            sitm.AppendChild(actcategory);
                                        }
                                        if (pars.Bit2 == "true")
                                        {
                                            XmlNode actcategory = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                            actcategory.InnerText = "IDP_ParamSBT_Bit2" + (actEncoder).ToString();
                                            sitm.AppendChild(actcategory);
                                        }
                                        if (pars.Bit3 == "true")
                                        {
                                            XmlNode actcategory = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                            actcategory.InnerText = "IDP_ParamSBT_Bit3" + (actEncoder).ToString();
                                            sitm.AppendChild(actcategory);
                                        }

                                        string strtype = "PropertyEnum";

                                        // The first flag chooses between one brake (0) and two
                                        // brakes (1), with Bit1val as default.
                                        XmlNode actparam = xmlDocLibrary.CreateNode(XmlNodeType.Element, strtype, "");
                                        XmlAttribute actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_ParamSBT_Bit1" + (actEncoder).ToString();
                                        actparam.Attributes.Append(actparamAtt);
                                        actparamAtt = xmlDocLibrary.CreateAttribute("DisplayName");
                                        actparamAtt.Value = pars.Label1;
                                        actparam.Attributes.Append(actparamAtt);

                                        XmlNode Inlistedvals = xmlDocLibrary.CreateNode(XmlNodeType.Element, "ListedValues", "");
                                        XmlNode actvalempty = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Value", "");
                                        actvalempty.InnerText = "0";
                                        XmlAttribute actparamAtt1 = xmlDocLibrary.CreateAttribute("DisplayName");
                                        actparamAtt1.Value = "IDS_1_Brake";
                                        actvalempty.Attributes.Append(actparamAtt1);
                                        Inlistedvals.AppendChild(actvalempty);
                                        actvalempty = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Value", "");
                                        actvalempty.InnerText = "1";
                                        actparamAtt1 = xmlDocLibrary.CreateAttribute("DisplayName");
                                        actparamAtt1.Value = "IDS_2_Brakes";
                                        actvalempty.Attributes.Append(actparamAtt1);
                                        Inlistedvals.AppendChild(actvalempty);

                                        actparam.AppendChild(Inlistedvals);
                                        XmlNode actparam2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                                        actparam2.InnerText = pars.Bit1val;
                                        actparam.AppendChild(actparam2);
                                        Row11["Properties"].AppendChild(actparam);

                                        // The second flag chooses the mode without gravity (0) or
                                        // with gravity (1), with Bit2val as default.
                                        actparam = xmlDocLibrary.CreateNode(XmlNodeType.Element, strtype, "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_ParamSBT_Bit2" + (actEncoder).ToString();
                                        actparam.Attributes.Append(actparamAtt);
                                        actparamAtt = xmlDocLibrary.CreateAttribute("DisplayName");
                                        actparamAtt.Value = pars.Label2;
                                        actparam.Attributes.Append(actparamAtt);

                                        Inlistedvals = xmlDocLibrary.CreateNode(XmlNodeType.Element, "ListedValues", "");
                                        actvalempty = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Value", "");
                                        actvalempty.InnerText = "0";
                                        actparamAtt1 = xmlDocLibrary.CreateAttribute("DisplayName");
                                        actparamAtt1.Value = "IDS_Mode_Without_Gravity";
                                        actvalempty.Attributes.Append(actparamAtt1);
                                        Inlistedvals.AppendChild(actvalempty);
                                        actvalempty = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Value", "");
                                        actvalempty.InnerText = "1";
                                        actparamAtt1 = xmlDocLibrary.CreateAttribute("DisplayName");
                                        actparamAtt1.Value = "IDS_Mode_With_Gravity";
                                        actvalempty.Attributes.Append(actparamAtt1);
                                        Inlistedvals.AppendChild(actvalempty);

                                        actparam.AppendChild(Inlistedvals);
                                        actparam2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                                        actparam2.InnerText = pars.Bit2val;
                                        actparam.AppendChild(actparam2);
                                        Row11["Properties"].AppendChild(actparam);

                                        // The third flag chooses direction of gravity (0) or
                                        // against gravity (1), with Bit3val as default.
                                        actparam = xmlDocLibrary.CreateNode(XmlNodeType.Element, strtype, "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_ParamSBT_Bit3" + (actEncoder).ToString();
                                        actparam.Attributes.Append(actparamAtt);
                                        actparamAtt = xmlDocLibrary.CreateAttribute("DisplayName");
                                        actparamAtt.Value = pars.Label3;
                                        actparam.Attributes.Append(actparamAtt);
                                        
                                        Inlistedvals = xmlDocLibrary.CreateNode(XmlNodeType.Element, "ListedValues", "");
                                        actvalempty = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Value", "");
                                        actvalempty.InnerText = "0";
                                        actparamAtt1 = xmlDocLibrary.CreateAttribute("DisplayName");
                                        actparamAtt1.Value = "IDS_Direction_Of_Gravity";
                                        actvalempty.Attributes.Append(actparamAtt1);
                                        Inlistedvals.AppendChild(actvalempty);
                                        actvalempty = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Value", "");
                                        actvalempty.InnerText = "1";
                                        actparamAtt1 = xmlDocLibrary.CreateAttribute("DisplayName");
                                        actparamAtt1.Value = "IDS_Direction_Against_Gravity";
                                        actvalempty.Attributes.Append(actparamAtt1);
                                        Inlistedvals.AppendChild(actvalempty);

                                        actparam.AppendChild(Inlistedvals);
                                        actparam2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                                        actparam2.InnerText = pars.Bit3val;
                                        actparam.AppendChild(actparam2);
                                        Row11["Properties"].AppendChild(actparam);

                                        // One child per SBT entry refers to the three properties
                                        // by name through IDP_Value1 to IDP_Value3, and also
                                        // carries subindex and axis.
                                        XmlNode actparam3 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        XmlAttribute actparamAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                                        actparamAtt.Value = "IDCH_SBTGeneralFlagsParameter_" + actEncoder.ToString();
                                        actparamAtt2.Value = "IDE_" + pars.Type.Replace(' ', '_') + "_Parameter_child";
                                        actparam3.Attributes.Append(actparamAtt);
                                        actparam3.Attributes.Append(actparamAtt2);

                                        XmlNode actparamitm3 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");
                                        XmlNode actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");

                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_Value1";
                                        actparamitm4.Attributes.Append(actparamAtt);
                                        actparamitm4.InnerText = "IDP_ParamSBT_Bit1" + (actEncoder).ToString();
                                        actparamitm3.AppendChild(actparamitm4);

                                        actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_Value2";
                                        actparamitm4.Attributes.Append(actparamAtt);
                                        actparamitm4.InnerText = "IDP_ParamSBT_Bit2" + (actEncoder).ToString();
                                        actparamitm3.AppendChild(actparamitm4);

                                        actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_Value3";
                                        actparamitm4.Attributes.Append(actparamAtt);
                                        actparamitm4.InnerText = "IDP_ParamSBT_Bit3" + (actEncoder).ToString();
                                        actparamitm3.AppendChild(actparamitm4);

                                        actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_SRA_SubIndex";
                                        actparamitm4.Attributes.Append(actparamAtt);
                                        actparamitm4.InnerText = pars.SubIndex.ToString();
                                        actparamitm3.AppendChild(actparamitm4);

                                        actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                                        actparamAtt.Value = "IDP_AxisId";
                                        actparamitm4.Attributes.Append(actparamAtt);
                                        actparamitm4.InnerText = pars.Axis.ToString();
                                        actparamitm3.AppendChild(actparamitm4);

                                        actparam3.AppendChild(actparamitm3);
                                        Row11["Children"].AppendChild(actparam3);
                                    }
                                    break;
                            }
                        }
                    }
                }
                // CRC children are added outside the category loop, so they appear whenever the
                // CRC table exists: IDCH_CRC_1 to IDCH_CRC_4, each naming its IDP_ParamCRC1_n and
                // IDP_ParamCRC2_n pair.
                if (CRC_Table_Modular != null)
                {
                    for (int actmytable = 1; actmytable <= 4; actmytable++)
                    {
                        XmlNode actparam3 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                        XmlAttribute actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                        actparamAtt.Value = "IDCH_CRC_" + actmytable.ToString();
                        actparam3.Attributes.Append(actparamAtt);
                        XmlAttribute actparamAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                        actparamAtt2.Value = "IDE_CRC_Parameter_child";
                        actparam3.Attributes.Append(actparamAtt2);

                        XmlNode actparamitm3 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");
                        XmlNode actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");

                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                        actparamAtt.Value = "IDP_CRC_Value1";
                        actparamitm4.Attributes.Append(actparamAtt);
                        actparamitm4.InnerText = "IDP_ParamCRC1_" + actmytable.ToString();
                        actparamitm3.AppendChild(actparamitm4);

                        actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");

                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                        actparamAtt.Value = "IDP_CRC_Value2";
                        actparamitm4.Attributes.Append(actparamAtt);

                        actparamitm4.InnerText = "IDP_ParamCRC2_" + actmytable.ToString();
                        actparamitm3.AppendChild(actparamitm4);

                        actparam3.AppendChild(actparamitm3);
                        Row11["Children"].AppendChild(actparam3);
                    }
                }
                // Patches the template's configuration code in place. Configurations and
                // Configuration must exist, or the indexer chain throws into the catch. Top-level
                // WriteInt nodes are filled by position: the first gets OutputLogicLen1 / 8, the
                // second InputLogicLen1 / 8, the third to eighth the first axis's channel types,
                // lengths and offsets. Nodes past the eighth keep their template text.
                if (Row11["Configurations"]["Configuration"]["Code"] != null)
                {
                    int actinwrite = 0;
                    int actinif = 0;
                    int actinif2 = 0;
                    for (int actif = 0; actif < Row11["Configurations"]["Configuration"]["Code"].ChildNodes.Count; actif++)
                    {
                        if (Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].Name == "WriteInt")
                        {
                            actinwrite++;
                            switch (actinwrite)
                            {
                                case 1:
                                    // Example: OutputLogicLen1 96 writes 12.
                                    Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = (OutputLogicLen1 / 8).ToString();
                                    break;

                                case 2:
                                    Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = (InputLogicLen1 / 8).ToString();
                                    break;

                                // First-channel type: Type1 of the axis with Instance 1. When
                                // compact lists are present it is replaced: 2 for speed only, 1
                                // for position only, and with both the channel with the lower
                                // Offset1 comes first. Position offset 32 and speed offset 0 give
                                // 2.
                                case 3:
                                    foreach (Axis Axiss in Axes)
                                     {
                                        if (Axiss.Instance == 1)
                                        {
                                            Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = Axiss.Type1.ToString();
                                        }
                                    }
                                    if (SpeedAxes.Count != 0 && PosAxes.Count == 0)
                                    {
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = 2.ToString();
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count == 0)
                                    {
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = 1.ToString();
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count != 0)
                                    {
                                        int mypos = 1;
                                        if (PosAxes[0].Offset1 > SpeedAxes[0].Offset1)
                                        {
                                            mypos = 2;
                                        }
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = mypos.ToString();
                                    }

                                    break;

                                // Second-channel type: Type2 of the axis with Instance 1, or with
                                // both compact lists the kind not chosen above, so 1 when speed
                                // starts first.
                                case 4:
                                    foreach (Axis Axiss in Axes)
                                    {
                                        if (Axiss.Instance == 1)
                                        {
                                            Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = Axiss.Type2.ToString();
                                        }
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count != 0)
                                    {
                                        int mypos = 2;
                                        if (PosAxes[0].Offset1 > SpeedAxes[0].Offset1)
                                        {
                                            mypos = 1;
                                        }
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = mypos.ToString();
                                    }
                                    break;

                                // First-channel length. From Axes it is Length1 as stored; from
                                // the compact lists the lengths of the single kind are summed and
                                // divided by 8, so 32 + 16 gives 6. With both kinds it is the
                                // length of the channel with the lower offset, divided by 8.
                                case 5:
                                    foreach (Axis Axiss in Axes)
                                    {
                                        if (Axiss.Instance == 1)
                                        {
                                            Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = Axiss.Length1.ToString();
                                        }
                                    }
                                    if (SpeedAxes.Count != 0 && PosAxes.Count == 0)
                                    {
                                        int totallen = 0;
                                        foreach (SpeedAxis Axiss in SpeedAxes)
                                        {
                                            totallen = totallen + Axiss.Length1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count == 0)
                                    {
                                        int totallen = 0;
                                        foreach (PosAxis Axiss in PosAxes)
                                        {
                                            totallen = totallen + Axiss.Length1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count != 0)
                                    {
                                        int totallen = PosAxes[0].Length1;
                                        if (PosAxes[0].Offset1 > SpeedAxes[0].Offset1)
                                        {
                                            totallen = SpeedAxes[0].Length1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    break;

                                // Second-channel length: Length2 of the axis with Instance 1, or
                                // with both compact kinds the length of the later channel divided
                                // by 8.
                                case 6:
                                    foreach (Axis Axiss in Axes)
                                    {
                                        if (Axiss.Instance == 1)
                                        {
                                            Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = Axiss.Length2.ToString();
                                        }
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count != 0)
                                    {
                                        int totallen = SpeedAxes[0].Length1;
                                        if (PosAxes[0].Offset1 > SpeedAxes[0].Offset1)
                                        {
                                            totallen = PosAxes[0].Length1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    break;

                                // First-channel offset: Offset1 of the axis with Instance 1 as
                                // stored. From the compact lists it is OutputLogicLen1 plus the
                                // offsets, divided by 8. With both kinds the lower offset is used:
                                // OutputLogicLen1 64, position at 0 and speed at 32 give (64 + 0)
                                // / 8 = 8.
                                case 7:
                                    foreach (Axis Axiss in Axes)
                                    {
                                        if (Axiss.Instance == 1)
                                        {
                                            Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = Axiss.Offset1.ToString();
                                        }
                                    }

                                    if (SpeedAxes.Count != 0 && PosAxes.Count == 0)
                                    {
                                        int totallen = OutputLogicLen1;
                                        foreach (SpeedAxis Axiss in SpeedAxes)
                                        {
                                            totallen = totallen + Axiss.Offset1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count == 0)
                                    {
                                        int totallen = OutputLogicLen1;
                                        foreach (PosAxis Axiss in PosAxes)
                                        {
                                            totallen = totallen + Axiss.Offset1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count != 0)
                                    {
                                        int totallen = OutputLogicLen1;
                                        if (PosAxes[0].Offset1 > SpeedAxes[0].Offset1)
                                        {
                                            totallen = totallen + SpeedAxes[0].Offset1;
                                        }
                                        else
                                        {
                                            totallen = totallen + PosAxes[0].Offset1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    break;

                                // Second-channel offset with both compact kinds: OutputLogicLen1
                                // plus the higher offset, so (64 + 32) / 8 = 12 in the same
                                // example.
                                case 8:
                                    foreach (Axis Axiss in Axes)
                                    {
                                        if (Axiss.Instance == 1)
                                        {
                                            Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = Axiss.Offset2.ToString();
                                        }
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count != 0)
                                    {
                                        int totallen = OutputLogicLen1;
                                        if (PosAxes[0].Offset1 > SpeedAxes[0].Offset1)
                                        {
                                            totallen = totallen + PosAxes[0].Offset1;
                                        }
                                        else
                                        {
                                            totallen = totallen + SpeedAxes[0].Offset1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    break;
                            }
                        }
                        // If nodes handle instances 2 and 3 in order of appearance. Inside each
                        // If's own Code the WriteInt nodes are counted afresh and filled by
                        // position: output and input logic length divided by 8, then type1, type2,
                        // len1, len2, offset1 and offset2 of the axis with that Instance, as
                        // stored. A third If gets zeros throughout; an instance with no matching
                        // axis gets zeros for the axis values.
                        if (Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].Name == "If")
                        {
                            actinif++;
                            if (Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif]["Code"] != null)
                            {
                                // The inner counter restarts for every If, so each instance's
                                // block is numbered from its own first WriteInt.
                                actinif2 = 0;
                                for (int actif2 = 0; actif2 < Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif]["Code"].ChildNodes.Count; actif2++)
                                {
                                    if (Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif]["Code"].ChildNodes[actif2].Name == "WriteInt")
                                    {
                                        actinif2++;
                                        int outlen = 0;
                                        int limlen = 0;
                                        int type1 = 0;
                                        int type2 = 0;
                                        int len1 = 0;
                                        int len2 = 0;
                                        int offset1 = 0;
                                        int offset2 = 0;
                                        if (actinif == 1)
                                        {
                                            outlen = OutputLogicLen2;
                                            limlen = InputLogicLen2;
                                            foreach (Axis Axiss in Axes)
                                            {
                                                if (Axiss.Instance == 2)
                                                {
                                                    type1 = Axiss.Type1;
                                                    type2 = Axiss.Type2;
                                                    len1 = Axiss.Length1;
                                                    len2 = Axiss.Length2;
                                                    offset1 = Axiss.Offset1;
                                                    offset2 = Axiss.Offset2;
                                                }
                                            }
                                        }
                                        if (actinif == 2)
                                        {
                                            outlen = OutputLogicLen3;
                                            limlen = InputLogicLen3;
                                            foreach (Axis Axiss in Axes)
                                            {
                                                if (Axiss.Instance == 3)
                                                {
                                                    type1 = Axiss.Type1;
                                                    type2 = Axiss.Type2;
                                                    len1 = Axiss.Length1;
                                                    len2 = Axiss.Length2;
                                                    offset1 = Axiss.Offset1;
                                                    offset2 = Axiss.Offset2;
                                                }
                                            }
                                        }
                                        switch (actinif2)
                                        {
                                            case 1:
                                                Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif]["Code"].ChildNodes[actif2].InnerText = (outlen / 8).ToString();
                                                break;

                                            case 2:
                                                Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif]["Code"].ChildNodes[actif2].InnerText = (limlen / 8).ToString();
                                                break;

                                            case 3:
                                                Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif]["Code"].ChildNodes[actif2].InnerText = (type1.ToString());
                                                break;

                                            case 4:
                                                Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif]["Code"].ChildNodes[actif2].InnerText = (type2.ToString());
                                                break;

                                            case 5:
                                                Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif]["Code"].ChildNodes[actif2].InnerText = (len1.ToString());
                                                break;

                                            case 6:
                                                Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif]["Code"].ChildNodes[actif2].InnerText = (len2.ToString());
                                                break;

                                            case 7:
                                                Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif]["Code"].ChildNodes[actif2].InnerText = (offset1.ToString());
                                                break;

                                            case 8:
                                                Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif]["Code"].ChildNodes[actif2].InnerText = (offset2.ToString());
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The patched def file replaces the copy under the same name.
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(ProfilesFolder + ProfileName + "\\" + filename, xmlDocLibrary.OuterXml, ref Erromsg);
                // The Functional folder receives the functional template later; code.xml itself
                // sits beside the def file.
                string foldername = ProfilesFolder + ProfileName + "\\Functional";
                if (!SafePlcApi.Current.LibraryProvider.LibrarySystem.DirectoryExists(foldername))
                {
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(foldername);
                }

                filename = "code.xml";
                SafePlcApi.Current.LibraryProvider.LibrarySystem.CopyFile(InProfilePath + filename, ProfilesFolder + ProfileName + "\\" + filename);

                SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();

                // code.xml is read the same way as the def file, through a library stream with no
                // resolver.
                XmlDocument xmlDocLibrary3 = new XmlDocument();
                xmlDocLibrary3.XmlResolver = null;

                Stream indef3 = SafePlcApi.Current.LibraryProvider.LibrarySystem.GetStream(ProfilesFolder + ProfileName + "\\" + filename, ref Erromsg);
                xmlDocLibrary3.Load(indef3);
                indef3.Dispose();
                if (xmlDocLibrary3["Root"] == null)
                {
                    return;
                }

                XmlNode Row22 = xmlDocLibrary3["Root"];

                // In the IDP_AssemblyCode property, three Set statements define _addr0 to _addr2
                // as IDP_Index3 plus 1, 2 and 3. Each input connector then adds an If block that
                // emits load and store text only when both its symbol address and the parent
                // device address are non-empty.
                foreach (XmlNode sitm in Row22)
                {
                    if (sitm.Name == "PropertyString")
                    {
                        if (sitm.Attributes["Id"].Value == "IDP_AssemblyCode")
                        {
                            actEncoder = 0;


                            XmlNode Row33 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "Set", "");
                            XmlAttribute Attribute2 = xmlDocLibrary3.CreateAttribute("To");
                            Attribute2.Value = "_addr0";
                            Row33.Attributes.Append(Attribute2);

                            Attribute2 = xmlDocLibrary3.CreateAttribute("Type");
                            Attribute2.Value = "Int";
                            Row33.Attributes.Append(Attribute2);

                            Row33.InnerText = "({IDP_Index3} + 1)";
                            sitm["DefaultValue"]["Code"].AppendChild(Row33);

                            Row33 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "Set", "");
                            Attribute2 = xmlDocLibrary3.CreateAttribute("To");
                            Attribute2.Value = "_addr1";
                            Row33.Attributes.Append(Attribute2);

                            Attribute2 = xmlDocLibrary3.CreateAttribute("Type");
                            Attribute2.Value = "Int";
                            Row33.Attributes.Append(Attribute2);

                            Row33.InnerText = "({IDP_Index3} + 2)";
                            sitm["DefaultValue"]["Code"].AppendChild(Row33);

                            Row33 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "Set", "");
                            Attribute2 = xmlDocLibrary3.CreateAttribute("To");
                            Attribute2.Value = "_addr2";
                            Row33.Attributes.Append(Attribute2);

                            Attribute2 = xmlDocLibrary3.CreateAttribute("Type");
                            Attribute2.Value = "Int";
                            Row33.Attributes.Append(Attribute2);

                            Row33.InnerText = "({IDP_Index3} + 3)";
                            sitm["DefaultValue"]["Code"].AppendChild(Row33);
                            // Inputs are numbered from 1 in list order. Example: if the third
                            // input is FBUS_In.1.5, its block emits "LD
                            // (Connectors[Input3].IDP_Symbol_Address)" and then "ST
                            // SDCIn{_addr1}.5"; FirstIndex picks the _addr variable and
                            // SecondIndex follows the dot.
                            foreach (Connector conn in Connectors.FindAll(item => item.Input == true))
                            {
                                actEncoder++;
                                XmlNode actEncoder2 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "If", "");
                                XmlNode actEncoder3 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "And", "");
                                XmlNode actEncoder4 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "IsNotNullAndNotEmpty", "");
                                actEncoder4.InnerText = "{Connectors[Input" + actEncoder.ToString() + "].IDP_Symbol_Address}";
                                actEncoder3.AppendChild(actEncoder4);
                                actEncoder4 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "IsNotNullAndNotEmpty", "");
                                actEncoder4.InnerText = "{Parent.IDP_LogDevAddr}";
                                actEncoder3.AppendChild(actEncoder4);
                                actEncoder2.AppendChild(actEncoder3);

                                actEncoder3 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "Add", "");
                                actEncoder3.InnerText = "LD (Connectors[Input" + actEncoder.ToString() + "].IDP_Symbol_Address)\nST SDCIn{_addr" + conn.FirstIndex.ToString() + "}." + conn.SecondIndex.ToString() + "\n";
                                actEncoder2.AppendChild(actEncoder3);

                                sitm["DefaultValue"]["Code"].AppendChild(actEncoder2);
                            }
                        }
                    }
                }

                // Root-level IDP_Address0 to IDP_Address2 repeat the _addr formulas, for use by
                // the output address texts below.
                actEncoder = 0;
                XmlNode Row44 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "PropertyInt", "");
                XmlAttribute Attribute3 = xmlDocLibrary3.CreateAttribute("Id");
                Attribute3.Value = "IDP_Address0";
                Row44.Attributes.Append(Attribute3);

                XmlNode Row45 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                Row45.InnerText = "({IDP_Index3} + 1)";
                Row44.AppendChild(Row45);

                Row22.AppendChild(Row44);

                Row44 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "PropertyInt", "");
                Attribute3 = xmlDocLibrary3.CreateAttribute("Id");
                Attribute3.Value = "IDP_Address1";
                Row44.Attributes.Append(Attribute3);

                Row45 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                Row45.InnerText = "({IDP_Index3} + 2)";
                Row44.AppendChild(Row45);

                Row22.AppendChild(Row44);

                Row44 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "PropertyInt", "");
                Attribute3 = xmlDocLibrary3.CreateAttribute("Id");
                Attribute3.Value = "IDP_Address2";
                Row44.Attributes.Append(Attribute3);

                Row45 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                Row45.InnerText = "({IDP_Index3} + 3)";
                Row44.AppendChild(Row45);

                Row22.AppendChild(Row44);

                // Each output connector gets IDP_Preset_Symbol_Address_N, which returns the output
                // symbol address followed by IDP_AddressF and ".S" when the parent address is set.
                // Example: FBUS_Out.0.2 as the first output gives
                // "{IDP_OutputSymbolAddress}{IDP_Address0}.2". The functional file refers to these
                // names with the same N.
                foreach (Connector conn in Connectors.FindAll(item => item.Input == false))
                {
                    actEncoder++;
                    XmlNode Row46 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "PropertyString", "");
                    XmlAttribute Attribute4 = xmlDocLibrary3.CreateAttribute("Id");
                    Attribute4.Value = "IDP_Preset_Symbol_Address_" + actEncoder.ToString();
                    Row46.Attributes.Append(Attribute4);

                    XmlNode Row48 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                    XmlNode Row49 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "If", "");
                    XmlNode Row50 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "IsNotNull", "");
                    Row50.InnerText = "{Parent.IDP_LogDevAddr}";
                    Row49.AppendChild(Row50);

                    XmlNode Row51 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "Return", "");
                    Row51.InnerText = "{IDP_OutputSymbolAddress}{IDP_Address" + conn.FirstIndex.ToString() + "}." + conn.SecondIndex.ToString() + "";

                    Row49.AppendChild(Row51);
                    Row48.AppendChild(Row49);

                    Row46.AppendChild(Row48);
                    Row22.AppendChild(Row46);
                }
                // code.xml is written back; the functional template is copied next, renamed after
                // the profile.
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(ProfilesFolder + ProfileName + "\\" + filename, xmlDocLibrary3.OuterXml, ref Erromsg);
                filename = "def_SCU_" + ProfileName + " - Functional.xml";
                SafePlcApi.Current.LibraryProvider.LibrarySystem.CopyFile(InProfilePath + "SCU Profile - Functional\\def_SCU_Profile - Functional.xml", foldername + "\\" + filename);

                SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();

                XmlDocument xmlDocLibrary2 = new XmlDocument();
                xmlDocLibrary2.XmlResolver = null;

                Stream indef2 = SafePlcApi.Current.LibraryProvider.LibrarySystem.GetStream(foldername + "\\" + filename, ref Erromsg);
                xmlDocLibrary2.Load(indef2);
                indef2.Dispose();

                // Without Root, VisualItem, its Id and DisplayName attributes or its Children, the
                // export stops silently after the def file and code.xml were already written.
                if (xmlDocLibrary2["Root"] == null)
                {
                    return;
                }

                if (xmlDocLibrary2["Root"]["VisualItem"] == null)
                {
                    return;
                }
                XmlNode Row30 = xmlDocLibrary2["Root"]["VisualItem"];
                if (Row30.Attributes["Id"] == null)
                {
                    return;
                }
                // The visual item id is EncID with a _Functional suffix, such as
                // IDE_SCU_Lift_Axis_Functional.
                Row30.Attributes["Id"].Value = EncID + "_Functional";
                if (Row30.Attributes["DisplayName"] == null)
                {
                    return;
                }
                Row30.Attributes["DisplayName"].Value = DevDispName;
                if (Row30["Children"] == null)
                {
                    return;
                }
                Row30 = Row30["Children"];
                int actaxis = 0;
                // One child per axis, numbered by position (IDCH_Axis1, IDCH_Axis2, ...) but bound
                // by Instance, with instance 0 mapped to Axis1 like instance 1. They sit at
                // RelativeX 0.5 and RelativeY 1.09, 1.19 and 1.29; a fourth axis gets a RelativeY
                // attribute with an empty value.
                foreach (Axis axs in Axes)
                {
                    actaxis++;
                    XmlNode actaxiss = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Child", "");
                    XmlAttribute actaxissa = xmlDocLibrary2.CreateAttribute("Id");
                    actaxissa.Value = "IDCH_Axis" + (actaxis).ToString();
                    XmlAttribute actaxissa1 = xmlDocLibrary2.CreateAttribute("LibraryObjectId");
                    if (axs.Instance == 0)
                    {
                        actaxissa1.Value = "ID_Profile_Axis1_functional";
                    }
                    else
                    {
                        actaxissa1.Value = "ID_Profile_Axis" + (axs.Instance).ToString() + "_functional";
                    }
                    actaxiss.Attributes.Append(actaxissa);
                    actaxiss.Attributes.Append(actaxissa1);


                    XmlNode actaxissa3 = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Position", "");

                    XmlAttribute actaxissa5 = xmlDocLibrary2.CreateAttribute("RelativeX");
                    actaxissa5.Value = "0.5";
                    actaxissa3.Attributes.Append(actaxissa5);

                    XmlAttribute actaxissa6 = xmlDocLibrary2.CreateAttribute("RelativeY");
                    switch (actaxis)
                    {
                        case 1:
                            actaxissa6.Value = "1.09";
                            break;

                        case 2:
                            actaxissa6.Value = "1.19";
                            break;

                        case 3:
                            actaxissa6.Value = "1.29";
                            break;
                    }
                    actaxissa3.Attributes.Append(actaxissa6);
                    actaxiss.AppendChild(actaxissa3);

                    Row30.AppendChild(actaxiss);
                }
                // Connector arrays are found by id. Number becomes the connector count, and
                // indexed overrides give each connector its id and label. The template must supply
                // the Number attribute and an OverrideProperties child, or this throws.
                foreach (XmlNode sitm in Row30.ChildNodes)
                {
                    if (sitm.Name == "ChildrenArray")
                    {
                        if (sitm.Attributes["Id"].Value == "IDCHA_Input_Connectors_1")
                        {
                            XmlAttribute Attribute2 = sitm.Attributes["Number"];
                            Attribute2.Value = (Connectors.FindAll(item => item.Input == true).Count()).ToString();
                            actEncoder = 0;

                            // Ids Input1, Input2 and so on follow list order, matching the
                            // Connectors[InputN] references written into code.xml.
                            foreach (Connector conn in Connectors.FindAll(item => item.Input == true))
                            {
                                actEncoder++;
                                XmlNode Row35 = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Property", "");
                                XmlAttribute Attribute3b = xmlDocLibrary2.CreateAttribute("Id");
                                Attribute3b.Value = "IDP_Connector_Id";
                                Row35.Attributes.Append(Attribute3b);

                                Attribute3b = xmlDocLibrary2.CreateAttribute("Index");
                                Attribute3b.Value = (actEncoder).ToString();
                                Row35.Attributes.Append(Attribute3b);

                                Row35.InnerText = "Input" + (actEncoder).ToString();
                                sitm["OverrideProperties"].AppendChild(Row35);
                            }
                            actEncoder = 0;

                            // Labels use the same index as the ids, so the Nth input connector
                            // shows the text parsed after " - " on its FBUS_In line.
                            foreach (Connector conn in Connectors.FindAll(item => item.Input == true))
                            {
                                actEncoder++;
                                XmlNode Row36 = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Property", "");
                                XmlAttribute Attribute3b = xmlDocLibrary2.CreateAttribute("Id");
                                Attribute3b.Value = "IDP_LabelText";
                                Row36.Attributes.Append(Attribute3b);

                                Attribute3b = xmlDocLibrary2.CreateAttribute("Index");
                                Attribute3b.Value = (actEncoder).ToString();
                                Row36.Attributes.Append(Attribute3b);

                                Row36.InnerText = conn.Label;
                                sitm["OverrideProperties"].AppendChild(Row36);
                            }
                        }
                        // Outputs get ids Output1 onward, their labels, and an
                        // IDP_Preset_Symbol_Address pointing at the IDP_Preset_Symbol_Address_N
                        // property with the same index in code.xml.
                        if (sitm.Attributes["Id"].Value == "IDCHA_Output_Connectors_1")
                        {
                            XmlAttribute Attribute2 = sitm.Attributes["Number"];
                            Attribute2.Value = (Connectors.FindAll(item => item.Input == false).Count()).ToString();
                            actEncoder = 0;

                            foreach (Connector conn in Connectors.FindAll(item => item.Input == false))
                            {
                                actEncoder++;
                                XmlNode Row35 = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Property", "");
                                XmlAttribute Attribute3b = xmlDocLibrary2.CreateAttribute("Id");
                                Attribute3b.Value = "IDP_Connector_Id";
                                Row35.Attributes.Append(Attribute3b);

                                Attribute3b = xmlDocLibrary2.CreateAttribute("Index");
                                Attribute3b.Value = (actEncoder).ToString();
                                Row35.Attributes.Append(Attribute3b);

                                Row35.InnerText = "Output" + (actEncoder).ToString();
                                sitm["OverrideProperties"].AppendChild(Row35);
                            }
                            actEncoder = 0;

                            foreach (Connector conn in Connectors.FindAll(item => item.Input == false))
                            {
                                actEncoder++;
                                XmlNode Row36 = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Property", "");
                                XmlAttribute Attribute3b = xmlDocLibrary2.CreateAttribute("Id");
                                Attribute3b.Value = "IDP_LabelText";
                                Row36.Attributes.Append(Attribute3b);

                                Attribute3b = xmlDocLibrary2.CreateAttribute("Index");
                                Attribute3b.Value = (actEncoder).ToString();
                                Row36.Attributes.Append(Attribute3b);

                                Row36.InnerText = conn.Label;
                                sitm["OverrideProperties"].AppendChild(Row36);
                            }
                            actEncoder = 0;

                            foreach (Connector conn in Connectors.FindAll(item => item.Input == false))
                            {
                                actEncoder++;
                                XmlNode Row36 = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Property", "");
                                XmlAttribute Attribute3b = xmlDocLibrary2.CreateAttribute("Id");
                                Attribute3b.Value = "IDP_Preset_Symbol_Address";
                                Row36.Attributes.Append(Attribute3b);

                                Attribute3b = xmlDocLibrary2.CreateAttribute("Index");
                                Attribute3b.Value = (actEncoder).ToString();
                                Row36.Attributes.Append(Attribute3b);

                                Row36.InnerText = "IDP_Preset_Symbol_Address_" + (actEncoder).ToString();
                                sitm["OverrideProperties"].AppendChild(Row36);
                            }
                        }
                    }
                }
                // The patched functional file is written and the library saved before the files
                // are read back for loading.
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(foldername + "\\" + filename, xmlDocLibrary2.OuterXml, ref Erromsg);
                SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();
                filename = "def_SCU_" + ProfileName + ".xml";
                // Insert the functional into SafePlc+ xaf and device file and reload the library objects

                string NetProfilesFolder = "Networks\\" + ProfilesFolderSetting + "\\";
                // Paths from here drop the Library prefix used above. The three files are reloaded
                // as elements, stripped of FilePathForXmlLine and stored again; each Remove throws
                // into the catch if the loaded root lacks that attribute.
                SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(NetProfilesFolder + ProfileName + "\\");
                XElement x1 = XmlExtension.LoadXmlWithVersionCheck(null, NetProfilesFolder + ProfileName + "\\" + filename, ref Erromsg, "Root");
                x1.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(NetProfilesFolder + ProfileName + "\\" + filename, x1.ToString(), ref Erromsg);

                filename = "code.xml";
                x1 = XmlExtension.LoadXmlWithVersionCheck(null, NetProfilesFolder + ProfileName + "\\" + filename, ref Erromsg, "Root");
                x1.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(NetProfilesFolder + ProfileName + "\\" + filename, x1.ToString(), ref Erromsg);

                filename = "def_SCU_" + ProfileName + " - Functional.xml";
                SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(NetProfilesFolder + ProfileName + "\\Functional\\");
                x1 = XmlExtension.LoadXmlWithVersionCheck(null, NetProfilesFolder + ProfileName + "\\Functional\\" + filename, ref Erromsg, "Root");
                x1.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(NetProfilesFolder + ProfileName + "\\Functional\\" + filename, x1.ToString(), ref Erromsg);

                // The def file is loaded as a profile first; its library object then serves as
                // parent when the functional file is loaded, so the def has to load first.
                XElement documentDef = XmlExtension.LoadXmlWithVersionCheck(null, NetProfilesFolder + ProfileName + "\\def_SCU_" + ProfileName + ".xml", ref Erromsg, "Root");
                documentDef.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                LibraryObject actLib = SafePlcApi.Current.LibraryProvider.LibrarySystem.LoadProfile(documentDef, NetProfilesFolder + ProfileName + "\\def_SCU_" + ProfileName + ".xml", null, true, ref Erromsg);
                XElement documentFunct = XmlExtension.LoadXmlWithVersionCheck(null, NetProfilesFolder + ProfileName + "\\Functional\\def_SCU_" + ProfileName + " - Functional.xml", ref Erromsg, "Root");
                documentFunct.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                SafePlcApi.Current.LibraryProvider.LibrarySystem.LoadProfile(documentFunct, NetProfilesFolder + ProfileName + "\\Functional\\def_SCU_" + ProfileName + " - Functional.xml", actLib, true, ref Erromsg);

                // Only now is devxml, with the new encoder combination, written to the device
                // file; the flag is never set in this method, so this always runs.
                if(!hasencoderCombination)
                {
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(DeviceXmlFile, devxml.OuterXml, ref Erromsg);
                }
                // The device file is read back, stripped and stored once more, and every
                // EncoderCombinations element under LogicalDevice is parsed into the library
                // object found by that device's Id. The as-cast yields null if that object is not
                // a LibraryLogicalDevice.
                string devpath2 = DeviceXmlFile;
                XElement SDCdev2 = XmlExtension.LoadXmlWithVersionCheck(null, devpath2, ref Erromsg, "Root");
                SDCdev2.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(DeviceXmlFile, SDCdev2.ToString(), ref Erromsg);
                LibraryLogicalDevice Dev = SafePlcApi.Current.LibraryProvider.LibrarySystem.GetLibraryObject(SDCdev2.Element("LogicalDevice").Attribute("Id").Value) as LibraryLogicalDevice;
                foreach (XElement encoderCombination in SDCdev2.Element("LogicalDevice").Elements("EncoderCombinations"))
                {
                    encoderCombination.ParseEncoderCombinations(Dev, null, DeviceXmlFile, ref Erromsg);
                }

                SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();
                DiMessageHelper.ShowMessage("Import Successful!");
            }
            catch (Exception eea)
            {
                // Any exception, including null references from missing template nodes, shows a
                // generic failure message followed by the exception text.
                DiMessageHelper.ShowMessage("Import Not Successful!");
                DiMessageHelper.ShowMessage(eea.Message);
            }
        }

        /// <summary>
        /// Compact-format counterpart of ExportSDC. It takes the device file from LibPath and
        /// returns silently if that file is missing, adds an encoder combination only when none
        /// exists for this EncID, and fills axes and CRC data but no parameter properties.
        /// Configuration code is patched for the first instance and extended with process-data
        /// entries built from PosAxes and SpeedAxes; code.xml and the functional file are handled
        /// as in ExportSDC.
        /// </summary>
        public void ExportSMXCompact(string InProfileName, string LibPath)
        {
            try
            {
                // DeviceXmlFile is replaced before any check, so it keeps LibPath even when the
                // export returns early.
                DeviceXmlFile = LibPath;
                if (!SafePlcApi.Current.LibraryProvider.LibrarySystem.FileExists(DeviceXmlFile))
                {
                    return;
                }
                // Refused for the same reason as in ExportSDC: the target folder would be the
                // template folder.
                if (InProfileName.Trim() == "Profile")
                {
                    return;
                }
                string DevDispName = InProfileName.Trim();
                string ProfileName = DevDispName.Replace(' ', '_');

                // Get an unique node for the device id
                string EncID = "IDE_SCU_" + ProfileName;
                int actEncoder = 0;

                // Load the Device xml file and check for a matching device id
                string Erromsg = "";
                XmlDocument devxml = XmlExtension.LoadXmlDocumentWithVersionCheck(null, DeviceXmlFile, ref Erromsg, "Root");
                if (devxml["Root"] == null)
                {
                    return;
                }
                if (devxml["Root"]["LogicalDevice"] == null)
                {
                    return;
                }

                XmlNode Row1 = devxml["Root"]["LogicalDevice"];
                bool hasencoderCombination = false;
                // Here an existing combination with this EncID is kept: the flag turns true, the
                // block below is skipped, and devxml is not written back at the end.
                foreach (XmlNode sitm in Row1)
                {
                    if (sitm.Name == "EncoderCombinations")
                    {
                        if (sitm["Combination"] != null)
                        {
                            if (sitm["Combination"].Attributes["Id"] != null)
                            {
                                if (sitm["Combination"].Attributes["Id"].Value == EncID)
                                {
                                    hasencoderCombination = true;
                                }
                            }
                        }
                    }
                }
                if (!hasencoderCombination)
                {
                    // The new block holds only the encoder Connection and IDP_SDC_Axes with the
                    // axis count; no instance count and no FSoE lengths.
                    XmlNode Row2 = devxml.CreateNode(XmlNodeType.Element, "EncoderCombinations", "");
                    XmlAttribute Attribute2 = devxml.CreateAttribute("Axis");
                    Attribute2.Value = "1";
                    Row2.Attributes.Append(Attribute2);

                    XmlNode Row3 = devxml.CreateNode(XmlNodeType.Element, "Combination", "");
                    Attribute2 = devxml.CreateAttribute("Id");
                    Attribute2.Value = EncID;
                    Row3.Attributes.Append(Attribute2);

                    XmlNode Row4 = devxml.CreateNode(XmlNodeType.Element, "Connection", "");
                    Attribute2 = devxml.CreateAttribute("Encoder");
                    Attribute2.Value = "IDCH_SSIAbsolut";
                    Row4.Attributes.Append(Attribute2);

                    Attribute2 = devxml.CreateAttribute("EncoderConnector");
                    Attribute2.Value = "ID_Log_Con_EncoderOut_01";
                    Row4.Attributes.Append(Attribute2);

                    Attribute2 = devxml.CreateAttribute("DeviceConnector");
                    Attribute2.Value = "ID_Log_Con_EncoderInp_01";
                    Row4.Attributes.Append(Attribute2);

                    Row3.AppendChild(Row4);

                    Row4 = devxml.CreateNode(XmlNodeType.Element, "Property", "");
                    Attribute2 = devxml.CreateAttribute("Id");
                    Attribute2.Value = "IDP_SDC_Axes";
                    Row4.Attributes.Append(Attribute2);

                    Attribute2 = devxml.CreateAttribute("Value");
                    Attribute2.Value = Axes.Count.ToString();
                    Row4.Attributes.Append(Attribute2);

                    Row3.AppendChild(Row4);

                    Row2.AppendChild(Row3);
                    Row1.AppendChild(Row2);
                    string Erromsg12 = "";
                    string devpath = DeviceXmlFile;
                    // As in ExportSDC, this reloads the stored device file and writes it back
                    // stripped of FilePathForXmlLine; the new block reaches the file only at the
                    // end.
                    XElement SDCdev = XmlExtension.LoadXmlWithVersionCheck(null, devpath, ref Erromsg12, "Root");
                    SDCdev.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(DeviceXmlFile, SDCdev.ToString(), ref Erromsg12);
                }

                // Create subfolders for profiles if needed and copy the files
                string InProfilePath = ProfilesFolder + "Profile\\";

                if (!SafePlcApi.Current.LibraryProvider.LibrarySystem.DirectoryExists(ProfilesFolder))
                {
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(ProfilesFolder);
                }
                // Folders are created on demand, and the image and def template are copied into
                // the profile folder under the profile's name.
                if (!SafePlcApi.Current.LibraryProvider.LibrarySystem.DirectoryExists(ProfilesFolder + ProfileName))
                {
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(ProfilesFolder + ProfileName);
                }
                string filename = "SCU_Profile.png";
                SafePlcApi.Current.LibraryProvider.LibrarySystem.CopyFile(InProfilePath + filename, ProfilesFolder + ProfileName + "\\" + filename);
                filename = "def_SCU_" + ProfileName + ".xml";
                SafePlcApi.Current.LibraryProvider.LibrarySystem.CopyFile(InProfilePath + "def_SCU_Profile.xml", ProfilesFolder + ProfileName + "\\" + filename);

                SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();

                XmlDocument xmlDocLibrary = new XmlDocument();
                xmlDocLibrary.XmlResolver = null;

                // Loaded through a library stream with no resolver, then patched in memory.
                Stream indef = SafePlcApi.Current.LibraryProvider.LibrarySystem.GetStream(ProfilesFolder + ProfileName + "\\" + filename, ref Erromsg);
                xmlDocLibrary.Load(indef);
                indef.Dispose();
                if (xmlDocLibrary["Root"] == null)
                {
                    return;
                }

                if (xmlDocLibrary["Root"]["LogicalElement"] == null)
                {
                    return;
                }

                // Id, DisplayName and the requirement resource are rewritten to this EncID, so the
                // profile matches the combination in the device file.
                XmlNode Row11 = xmlDocLibrary["Root"]["LogicalElement"];
                if (Row11.Attributes["Id"] == null)
                {
                    return;
                }
                Row11.Attributes["Id"].Value = EncID;
                if (Row11.Attributes["DisplayName"] == null)
                {
                    return;
                }
                Row11.Attributes["DisplayName"].Value = DevDispName;

                foreach (XmlNode Row12 in Row11["Requirements"].ChildNodes)
                {
                    if (Row12.Attributes["ResourceName"].Value == "ENCODER_COMBINATIONS_AXIS_IDE_SCU_Profile")
                    {
                        Row12.Attributes["ResourceName"].Value = "ENCODER_COMBINATIONS_AXIS_" + EncID;
                    }
                }
                if (Row11["Properties"] == null)
                {
                    return;
                }
                foreach (XmlNode sitm in Row11["Properties"]["PropertyGrid"].ChildNodes)
                {
                    if (sitm.Name == "Category")
                    {
                        if (sitm.Attributes["Id"].Value == "IDC_Import_Parameters")
                        {
                            actEncoder = 0;
                            int actEncoderaxis = 0;
                            // With no axis, the same placeholder encoder and axis children as in
                            // ExportSDC are added.
                            if (Axes.Count == 0)
                            {
                                XmlNode myencoder = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                                XmlAttribute myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                if (actEncoderaxis == 0)
                                {
                                    myencoderAtt.Value = "IDCH_SSIAbsolut";
                                }
                                else
                                {
                                    myencoderAtt.Value = "IDCH_SSIAbsolut" + (actEncoderaxis).ToString();
                                }
                                XmlAttribute myencoderAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                                myencoderAtt2.Value = "IDE_SSI_Absolut_Dummy_Ch";
                                myencoder.Attributes.Append(myencoderAtt);
                                myencoder.Attributes.Append(myencoderAtt2);

                                XmlNode myOver = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");

                                XmlNode myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_EncoderIndex";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "0";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_ImpulsMultiplier";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "1";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_WriteConfiguration";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "False";
                                myOver.AppendChild(myEnc);

                                myencoder.AppendChild(myOver);
                                Row11["Children"].AppendChild(myencoder);

                                myencoder = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDCH_Axis1";
                                myencoderAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                                myencoderAtt2.Value = "IDE_Profile_Axis_Ch";
                                myencoder.Attributes.Append(myencoderAtt);
                                myencoder.Attributes.Append(myencoderAtt2);

                                myOver = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Encoder_Type";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "SingleEncoder";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Cfg_AxisCfgId";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "77";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Number_Of_Connectors";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "2";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_First_Is_Speed";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "True";
                                myOver.AppendChild(myEnc);

                                myencoder.AppendChild(myOver);
                                Row11["Children"].AppendChild(myencoder);
                            }
                            // Per axis, an encoder child and an axis child are added; unlike
                            // ExportSDC the encoder child also carries IDP_Instance.
                            foreach (Axis encoders in Axes)
                            {
                                actEncoderaxis++;

                                XmlNode myencoder = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                                XmlAttribute myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                if (actEncoderaxis == 1)
                                {
                                    myencoderAtt.Value = "IDCH_SSIAbsolut";
                                }
                                else
                                {
                                    myencoderAtt.Value = "IDCH_SSIAbsolut" + (actEncoderaxis).ToString();
                                }
                                XmlAttribute myencoderAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                                myencoderAtt2.Value = "IDE_SSI_Absolut_Dummy_Ch";
                                myencoder.Attributes.Append(myencoderAtt);
                                myencoder.Attributes.Append(myencoderAtt2);

                                XmlNode myOver = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");

                                XmlNode myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_EncoderIndex";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "0";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_ImpulsMultiplier";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "1";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Instance";
                                myEnc.Attributes.Append(myencoderAtt);
                                // IDP_Instance undoes the +1 applied while merging compact
                                // channels: parsed instance 0, stored as 1, is written as 0.
                                myEnc.InnerText = (encoders.Instance-1).ToString();
                                myOver.AppendChild(myEnc);


                                myencoder.AppendChild(myOver);
                                Row11["Children"].AppendChild(myencoder);

                                myencoder = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDCH_Axis" + (actEncoderaxis).ToString();
                                myencoderAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                                // The library object follows Instance, so after the merge shift
                                // parsed instance 0 binds to IDE_Profile_Axis1_Ch and parsed
                                // instance 1 to IDE_Profile_Axis2_Ch.
                                if (encoders.Instance == 0)
                                {
                                    myencoderAtt2.Value = "IDE_Profile_Axis1_Ch";
                                }
                                else
                                {
                                    myencoderAtt2.Value = "IDE_Profile_Axis" + encoders.Instance.ToString() + "_Ch";
                                }
                                myencoder.Attributes.Append(myencoderAtt);
                                myencoder.Attributes.Append(myencoderAtt2);

                                myOver = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Encoder_Type";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "SingleEncoder";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Cfg_AxisCfgId";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = "77";
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Number_Of_Connectors";
                                myEnc.Attributes.Append(myencoderAtt);
                                if (encoders.HasSecond)
                                {
                                    myEnc.InnerText = "2";
                                }
                                else
                                {
                                    myEnc.InnerText = "1";
                                }
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_First_Is_Speed";
                                myEnc.Attributes.Append(myencoderAtt);
                                if (encoders.FirstIsSpeed)
                                {
                                    myEnc.InnerText = "True";
                                }
                                else
                                {
                                    myEnc.InnerText = "False";
                                }
                                myOver.AppendChild(myEnc);
                                // Unit codes map as in ExportSDC; for example 5 gives Rotatory
                                // with IDS_rpm, 1 gives Linear with IDS_mm_s.
                                switch (encoders.Unit)
                                {
                                    case 1:
                                    case 2:
                                        myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                        myencoderAtt.Value = "IDP_Axis_Type";
                                        myEnc.Attributes.Append(myencoderAtt);
                                        myEnc.InnerText = "Linear";
                                        myOver.AppendChild(myEnc);

                                        myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                        myencoderAtt.Value = "IDP_Linear_Unit";
                                        myEnc.Attributes.Append(myencoderAtt);
                                        if (encoders.Unit == 1)
                                        {
                                            myEnc.InnerText = "IDS_mm_s";
                                        }
                                        if (encoders.Unit == 2)
                                        {
                                            myEnc.InnerText = "IDS_m_s";
                                        }
                                        myOver.AppendChild(myEnc);
                                        break;

                                    case 3:
                                    case 4:
                                    case 5:
                                        myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                        myencoderAtt.Value = "IDP_Axis_Type";
                                        myEnc.Attributes.Append(myencoderAtt);
                                        myEnc.InnerText = "Rotatory";
                                        myOver.AppendChild(myEnc);

                                        myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                        myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                        myencoderAtt.Value = "IDP_Rotatory_Unit";
                                        myEnc.Attributes.Append(myencoderAtt);
                                        if (encoders.Unit == 3)
                                        {
                                            myEnc.InnerText = "IDS_degr_s";
                                        }
                                        if (encoders.Unit == 4)
                                        {
                                            myEnc.InnerText = "IDS_rev_s";
                                        }
                                        if (encoders.Unit == 5)
                                        {
                                            myEnc.InnerText = "IDS_rpm";
                                        }
                                        myOver.AppendChild(myEnc);
                                        break;
                                }
                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_SingleTurn";
                                myEnc.Attributes.Append(myencoderAtt);
                                // Single-turn from the bit with value 4 in Mode, so Mode 4 gives
                                // True and Mode 8 gives False.
                                if ((encoders.Mode & 4) == 4)
                                {
                                    myEnc.InnerText = "True";
                                }
                                else
                                {
                                    myEnc.InnerText = "False";
                                }
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Cfg_Modes";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.Mode.ToString();
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Maximal_Speed";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.MaxSpeed.ToString();
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Sect_Length";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.MessHi.ToString();
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Sect_Length_Lo";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.MessLo.ToString();
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Cfg_FactorPos";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.FactorPos.ToString();
                                myOver.AppendChild(myEnc);

                                myEnc = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");
                                myencoderAtt = xmlDocLibrary.CreateAttribute("Id");
                                myencoderAtt.Value = "IDP_Cfg_FactorSpeed";
                                myEnc.Attributes.Append(myencoderAtt);
                                myEnc.InnerText = encoders.FactorSpeed.ToString();
                                myOver.AppendChild(myEnc);

                                myencoder.AppendChild(myOver);
                                Row11["Children"].AppendChild(myencoder);
                            }

                            // The compact parse never assigns DeviceID, so on a fresh instance it
                            // is 0 and IDP_Number_Of_Axis defaults to 0; every case falls through
                            // to the same code.
                            switch (DeviceID)
                            {
                                case 9009:
                                case 9008:
                                case 9007:
                                case 9006:
                                case 9005:
                                case 9004:
                                case 9003:
                                case 9002:
                                case 9001:
                                default:
                                    XmlNode mydevice = xmlDocLibrary.CreateNode(XmlNodeType.Element, "PropertyInt", "");
                                    XmlAttribute mydeviceAtt = xmlDocLibrary.CreateAttribute("Id");
                                    mydeviceAtt.Value = "IDP_Number_Of_Axis";
                                    mydevice.Attributes.Append(mydeviceAtt);
                                    XmlNode myDE = xmlDocLibrary.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                                    int myint = 0;
                                    if (DeviceID == 9009 || DeviceID == 9008 || DeviceID == 9007)
                                    {
                                        myint = 3;
                                    }
                                    if (DeviceID == 9006 || DeviceID == 9005 || DeviceID == 9004)
                                    {
                                        myint = 2;
                                    }
                                    if (DeviceID == 9003 || DeviceID == 9002 || DeviceID == 9001)
                                    {
                                        myint = 1;
                                    }
                                    myDE.InnerText = myint.ToString();
                                    mydevice.AppendChild(myDE);
                                    Row11["Properties"].AppendChild(mydevice);

                                    // Same CRC property pairs as in ExportSDC. Example: a CRC of
                                    // 65537 (0x00010001) gives a low part of 1 and a high part of
                                    // 65537 / 65536 = 1.
                                    if (CRC_Table_Modular != null)
                                    {
                                        for (int actmytable = 1; actmytable <= 4; actmytable++)
                                        {
                                            uint myuint = 0;
                                            if (actmytable == 1)
                                            {
                                                myuint = CRC_Table_Modular.CRC_AFB;
                                            }
                                            if (actmytable == 2)
                                            {
                                                myuint = CRC_Table_Modular.CRC_LDV;
                                            }
                                            if (actmytable == 3)
                                            {
                                                myuint = CRC_Table_Modular.CRC_PDV;
                                            }
                                            if (actmytable == 4)
                                            {
                                                myuint = CRC_Table_Modular.CRC_PEV;
                                            }

                                            XmlNode mydevice2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "PropertyInt", "");
                                            XmlAttribute mydeviceAtt2 = xmlDocLibrary.CreateAttribute("Id");
                                            mydeviceAtt2.Value = "IDP_ParamCRC1_" + actmytable.ToString();
                                            mydevice2.Attributes.Append(mydeviceAtt2);
                                            XmlNode myDE2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                                            XmlNode myENS = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Set", "");
                                            myENS.InnerText = "(" + myuint.ToString() + " BIT_AND 0xffff)";
                                            myDE2.AppendChild(myENS);
                                            mydevice2.AppendChild(myDE2);

                                            Row11["Properties"].AppendChild(mydevice2);


                                            mydevice2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "PropertyInt", "");
                                            mydeviceAtt2 = xmlDocLibrary.CreateAttribute("Id");
                                            mydeviceAtt2.Value = "IDP_ParamCRC2_" + actmytable.ToString();
                                            mydevice2.Attributes.Append(mydeviceAtt2);

                                            myDE2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                                            XmlNode myENS2 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Code", "");
                                            myENS = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Set", "");
                                            mydeviceAtt2 = xmlDocLibrary.CreateAttribute("To");
                                            mydeviceAtt2.Value = "_crc1";
                                            myENS.Attributes.Append(mydeviceAtt2);
                                            mydeviceAtt2 = xmlDocLibrary.CreateAttribute("Type");
                                            mydeviceAtt2.Value = "UInt32";
                                            myENS.Attributes.Append(mydeviceAtt2);
                                            myENS.InnerText = "(" + myuint.ToString() + "/65536)";
                                            myENS2.AppendChild(myENS);

                                            myENS = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Set", "");
                                            mydeviceAtt2 = xmlDocLibrary.CreateAttribute("To");
                                            mydeviceAtt2.Value = "_crc2";
                                            myENS.Attributes.Append(mydeviceAtt2);
                                            mydeviceAtt2 = xmlDocLibrary.CreateAttribute("Type");
                                            mydeviceAtt2.Value = "UInt16";
                                            myENS.Attributes.Append(mydeviceAtt2);
                                            myENS.InnerText = "{_crc1}";
                                            myENS2.AppendChild(myENS);

                                            myENS = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Set", "");
                                            myENS.InnerText = "{_crc2}";
                                            myENS2.AppendChild(myENS);

                                            myDE2.AppendChild(myENS2);
                                            mydevice2.AppendChild(myDE2);

                                            Row11["Properties"].AppendChild(mydevice2);
                                        }
                                    }

                                    break;
                            }
                        }
                    }
                }
                // CRC children IDCH_CRC_1 to IDCH_CRC_4 are added whenever the table exists,
                // independent of the category.
                if (CRC_Table_Modular != null)
                {
                    for (int actmytable = 1; actmytable <= 4; actmytable++)
                    {
                        XmlNode actparam3 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Child", "");
                        XmlAttribute actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                        actparamAtt.Value = "IDCH_CRC_" + actmytable.ToString();
                        actparam3.Attributes.Append(actparamAtt);
                        XmlAttribute actparamAtt2 = xmlDocLibrary.CreateAttribute("LibraryObjectId");
                        actparamAtt2.Value = "IDE_CRC_Parameter_child";
                        actparam3.Attributes.Append(actparamAtt2);

                        XmlNode actparamitm3 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "OverrideProperties", "");
                        XmlNode actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");

                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                        actparamAtt.Value = "IDP_CRC_Value1";
                        actparamitm4.Attributes.Append(actparamAtt);
                        actparamitm4.InnerText = "IDP_ParamCRC1_" + actmytable.ToString();
                        actparamitm3.AppendChild(actparamitm4);

                        actparamitm4 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "Property", "");

                        actparamAtt = xmlDocLibrary.CreateAttribute("Id");
                        actparamAtt.Value = "IDP_CRC_Value2";
                        actparamitm4.Attributes.Append(actparamAtt);

                        actparamitm4.InnerText = "IDP_ParamCRC2_" + actmytable.ToString();
                        actparamitm3.AppendChild(actparamitm4);

                        actparam3.AppendChild(actparamitm3);
                        Row11["Children"].AppendChild(actparam3);
                    }
                }
                // The first eight top-level WriteInt nodes are filled by position as in ExportSDC.
                // There is no If handling; instead, process-data entries are appended after that
                // loop. len1offs is the running offset reached so far and speedcount the next
                // PAE_Def index, starting at 1.
                if (Row11["Configurations"]["Configuration"]["Code"] != null)
                {
                    int actinwrite = 0;
                    int len1offs = 0;
                    int speedcount = 1;
                    for (int actif = 0; actif < Row11["Configurations"]["Configuration"]["Code"].ChildNodes.Count; actif++)
                    {
                        if (Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].Name == "WriteInt")
                        {
                            actinwrite++;
                            switch (actinwrite)
                            {
                                case 1:
                                    Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = (OutputLogicLen1 / 8).ToString();
                                    break;

                                case 2:
                                    Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = (InputLogicLen1 / 8).ToString();
                                    break;

                                // After a compact parse Axes has no Type2 and the list checks
                                // decide: speed channels only give 2, position only 1.
                                case 3:
                                    foreach (Axis Axiss in Axes)
                                    {
                                        if (Axiss.Instance == 1)
                                        {
                                            Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = Axiss.Type1.ToString();
                                        }
                                    }
                                    if (SpeedAxes.Count != 0 && PosAxes.Count == 0)
                                    {
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = 2.ToString();
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count == 0)
                                    {
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = 1.ToString();
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count != 0)
                                    {
                                        int mypos = 1;
                                        if (PosAxes[0].Offset1 > SpeedAxes[0].Offset1)
                                        {
                                            mypos = 2;
                                        }
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = mypos.ToString();
                                    }

                                    break;

                                case 4:
                                    foreach (Axis Axiss in Axes)
                                    {
                                        if (Axiss.Instance == 1)
                                        {
                                            Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = Axiss.Type2.ToString();
                                        }
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count != 0)
                                    {
                                        int mypos = 2;
                                        if (PosAxes[0].Offset1 > SpeedAxes[0].Offset1)
                                        {
                                            mypos = 1;
                                        }
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = mypos.ToString();
                                    }
                                    break;

                                // Example with only position channels of lengths 32 and 32: (32 +
                                // 32) / 8 = 8.
                                case 5:
                                    foreach (Axis Axiss in Axes)
                                    {
                                        if (Axiss.Instance == 1)
                                        {
                                            Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = Axiss.Length1.ToString();
                                        }
                                    }
                                    if (SpeedAxes.Count != 0 && PosAxes.Count == 0)
                                    {
                                        int totallen = 0;
                                        foreach (SpeedAxis Axiss in SpeedAxes)
                                        {
                                            totallen = totallen + Axiss.Length1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count == 0)
                                    {
                                        int totallen = 0;
                                        foreach (PosAxis Axiss in PosAxes)
                                        {
                                            totallen = totallen + Axiss.Length1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count != 0)
                                    {
                                        int totallen = PosAxes[0].Length1;
                                        if (PosAxes[0].Offset1 > SpeedAxes[0].Offset1)
                                        {
                                            totallen = SpeedAxes[0].Length1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    break;

                                case 6:
                                    foreach (Axis Axiss in Axes)
                                    {
                                        if (Axiss.Instance == 1)
                                        {
                                            Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = Axiss.Length2.ToString();
                                        }
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count != 0)
                                    {
                                        int totallen = SpeedAxes[0].Length1;
                                        if (PosAxes[0].Offset1 > SpeedAxes[0].Offset1)
                                        {
                                            totallen = PosAxes[0].Length1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    break;

                                // Example with only a speed channel at offset 16 and
                                // OutputLogicLen1 64: (64 + 16) / 8 = 10.
                                case 7:
                                    foreach (Axis Axiss in Axes)
                                    {
                                        if (Axiss.Instance == 1)
                                        {
                                            Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = Axiss.Offset1.ToString();
                                        }
                                    }

                                    if (SpeedAxes.Count != 0 && PosAxes.Count == 0)
                                    {
                                        int totallen = OutputLogicLen1;
                                        foreach (SpeedAxis Axiss in SpeedAxes)
                                        {
                                            totallen = totallen + Axiss.Offset1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count == 0)
                                    {
                                        int totallen = OutputLogicLen1;
                                        foreach (PosAxis Axiss in PosAxes)
                                        {
                                            totallen = totallen + Axiss.Offset1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count != 0)
                                    {
                                        int totallen = OutputLogicLen1;
                                        if (PosAxes[0].Offset1 > SpeedAxes[0].Offset1)
                                        {
                                            totallen = totallen + SpeedAxes[0].Offset1;
                                        }
                                        else
                                        {
                                            totallen = totallen + PosAxes[0].Offset1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    break;

                                case 8:
                                    foreach (Axis Axiss in Axes)
                                    {
                                        if (Axiss.Instance == 1)
                                        {
                                            Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = Axiss.Offset2.ToString();
                                        }
                                    }
                                    if (PosAxes.Count != 0 && SpeedAxes.Count != 0)
                                    {
                                        int totallen = OutputLogicLen1;
                                        if (PosAxes[0].Offset1 > SpeedAxes[0].Offset1)
                                        {
                                            totallen = totallen + PosAxes[0].Offset1;
                                        }
                                        else
                                        {
                                            totallen = totallen + SpeedAxes[0].Offset1;
                                        }
                                        totallen = totallen / 8;
                                        Row11["Configurations"]["Configuration"]["Code"].ChildNodes[actif].InnerText = totallen.ToString();
                                    }
                                    break;
                            }
                        }
                    }
                    // Lays out the channels by chaining offsets: ten passes, each scanning
                    // position then speed channels for one that starts at len1offs. A match writes
                    // Typ, Len as length / 8 and Offset as (len1offs + OutputLogicLen1) / 8 at
                    // PAE_Def[speedcount], then advances speedcount and len1offs by its length. A
                    // channel whose Offset1 the chain does not reach within ten passes is not
                    // written.
                    for (int actpass = 0; actpass < 10; actpass++)
                    {
                        foreach (PosAxis Axiss in PosAxes)
                        {
                            if(Axiss.Offset1 == len1offs)
                            {
                                XmlNode Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                                XmlAttribute Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                                Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def["+ speedcount.ToString() + "].Typ";
                                Row33.Attributes.Append(Attribute2);

                                // Position type code is 1, or 21 for Instance 1000 and above;
                                // Instance here is the parsed value, without the merge shift.
                                if (Axiss.Instance >= 1000)
                                {
                                    Row33.InnerText = 21.ToString();
                                }
                                else
                                {
                                    Row33.InnerText = 1.ToString(); 
                                }
                                Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);

                                Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                                Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                                Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def[" + speedcount.ToString() + "].Len";
                                Row33.Attributes.Append(Attribute2);
                                Row33.InnerText = (Axiss.Length1 / 8).ToString();
                                Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);

                                Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                                Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                                Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def[" + speedcount.ToString() + "].Offset";
                                Row33.Attributes.Append(Attribute2);
                                Row33.InnerText = ((len1offs + OutputLogicLen1) / 8).ToString();
                                Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);
                                speedcount++;
                                len1offs = len1offs + Axiss.Length1;
                                // A position channel with no speed channel of the same Instance is
                                // followed by a speed entry of length 0 at the offset just
                                // reached, so each axis takes two consecutive PAE_Def slots.
                                bool HasAxis = false;
                                foreach (SpeedAxis Axiss1 in SpeedAxes)
                                {
                                    if (Axiss1.Instance == Axiss.Instance)
                                    {
                                        HasAxis = true;
                                    }
                                }
                                if (!HasAxis)
                                {
                                    // Example: position {instance 0, offset 0, length 32} alone
                                    // with OutputLogicLen1 64 gives PAE_Def[1] Typ 1, Len 4,
                                    // Offset 8, then PAE_Def[2] Typ 2, Len 0, Offset (32 + 64) / 8
                                    // = 12.
                                    Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                                    Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                                    Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def[" + speedcount.ToString() + "].Typ";
                                    Row33.Attributes.Append(Attribute2);

                                    if (Axiss.Instance >= 1000)
                                    {
                                        Row33.InnerText = 23.ToString();
                                    }
                                    else
                                    {
                                        Row33.InnerText = 2.ToString();
                                    }
                                    Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);

                                    Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                                    Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                                    Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def[" + speedcount.ToString() + "].Len";
                                    Row33.Attributes.Append(Attribute2);
                                    Row33.InnerText = 0.ToString();
                                    Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);

                                    Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                                    Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                                    Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def[" + speedcount.ToString() + "].Offset";
                                    Row33.Attributes.Append(Attribute2);
                                    Row33.InnerText = ((len1offs + OutputLogicLen1) / 8).ToString();
                                    Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);
                                    speedcount++;
                                }

                            }
                        }
                        // Speed channels mirror this with type 2, or 23 from Instance 1000, and a
                        // zero-length position entry of type 1 or 21 when no partner exists.
                        // Example: position {0, offset 0, length 32} and speed {0, offset 32,
                        // length 16} give PAE_Def[1] at offset 8 and, in the same pass, PAE_Def[2]
                        // Typ 2, Len 2, Offset (32 + 64) / 8 = 12.
                        foreach (SpeedAxis Axiss in SpeedAxes)
                        {
                            if (Axiss.Offset1 == len1offs)
                            {
                                XmlNode Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                                XmlAttribute Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                                Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def[" + speedcount.ToString() + "].Typ";
                                Row33.Attributes.Append(Attribute2);

                                if (Axiss.Instance >= 1000)
                                {
                                    Row33.InnerText = 23.ToString();
                                }
                                else
                                {
                                    Row33.InnerText = 2.ToString();
                                }
                                Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);

                                Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                                Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                                Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def[" + speedcount.ToString() + "].Len";
                                Row33.Attributes.Append(Attribute2);
                                Row33.InnerText = (Axiss.Length1 / 8).ToString();
                                Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);

                                Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                                Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                                Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def[" + speedcount.ToString() + "].Offset";
                                Row33.Attributes.Append(Attribute2);
                                Row33.InnerText = ((len1offs + OutputLogicLen1) / 8).ToString();
                                Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);
                                speedcount++;
                                len1offs = len1offs + Axiss.Length1;
                                bool HasAxis = false;
                                foreach (PosAxis Axiss1 in PosAxes)
                                {
                                    if (Axiss1.Instance == Axiss.Instance)
                                    {
                                        HasAxis = true;
                                    }
                                }
                                if (!HasAxis)
                                {
                                    Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                                    Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                                    Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def[" + speedcount.ToString() + "].Typ";
                                    Row33.Attributes.Append(Attribute2);

                                    if (Axiss.Instance >= 1000)
                                    {
                                        Row33.InnerText = 21.ToString();
                                    }
                                    else
                                    {
                                        Row33.InnerText = 1.ToString();
                                    }
                                    Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);

                                    Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                                    Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                                    Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def[" + speedcount.ToString() + "].Len";
                                    Row33.Attributes.Append(Attribute2);
                                    Row33.InnerText = 0.ToString();
                                    Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);

                                    Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                                    Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                                    Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def[" + speedcount.ToString() + "].Offset";
                                    Row33.Attributes.Append(Attribute2);
                                    Row33.InnerText = ((len1offs + OutputLogicLen1) / 8).ToString();
                                    Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);
                                    speedcount++;
                                }

                            }
                        }
                    }
                    // When InputLen1 is 128, three more WriteInts set LengthIn and LengthOut to
                    // 16, which equals 128 / 8, and write a fixed value into the link table entry;
                    // any other length adds nothing.
                    if(InputLen1 == 128)
                    {
                        XmlNode Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                        XmlAttribute Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                        Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.LengthIn";
                        Row33.Attributes.Append(Attribute2);
                        Row33.InnerText = "16";
                        Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);

                        Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                        Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                        Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.LengthOut";
                        Row33.Attributes.Append(Attribute2);
                        Row33.InnerText = "16";
                        Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);

                        Row33 = xmlDocLibrary.CreateNode(XmlNodeType.Element, "WriteInt", "");
                        Attribute2 = xmlDocLibrary.CreateAttribute("Path");
                        Attribute2.Value = "ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4020].DATA[0].LINKTABLE_Typ.MACAdresse";
                        Row33.Attributes.Append(Attribute2);
                        Row33.InnerText = "0x621B";
                        Row11["Configurations"]["Configuration"]["Code"].AppendChild(Row33);
                    }
                }

                // The patched def file is written back; code.xml follows, loaded this time with
                // the version-checking helper instead of a raw stream.
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(ProfilesFolder + ProfileName + "\\" + filename, xmlDocLibrary.OuterXml, ref Erromsg);
                string foldername = ProfilesFolder + ProfileName + "\\Functional";
                if (!SafePlcApi.Current.LibraryProvider.LibrarySystem.DirectoryExists(foldername))
                {
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(foldername);
                }

                filename = "code.xml";
                SafePlcApi.Current.LibraryProvider.LibrarySystem.CopyFile(InProfilePath + filename, ProfilesFolder + ProfileName + "\\" + filename);

                SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();

                XmlDocument xmlDocLibrary3 = XmlExtension.LoadXmlDocumentWithVersionCheck(null, ProfilesFolder + ProfileName + "\\" + filename, ref Erromsg, "Root");

                if (xmlDocLibrary3["Root"] == null)
                {
                    return;
                }

                XmlNode Row22 = xmlDocLibrary3["Root"];

                // Assembly code is generated as in ExportSDC: if the first input is FBUS_In.0.3,
                // it emits "ST SDCIn{_addr0}.3" under the Input1 symbol address.
                foreach (XmlNode sitm in Row22)
                {
                    if (sitm.Name == "PropertyString")
                    {
                        if (sitm.Attributes["Id"].Value == "IDP_AssemblyCode")
                        {
                            actEncoder = 0;


                            XmlNode Row33 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "Set", "");
                            XmlAttribute Attribute2 = xmlDocLibrary3.CreateAttribute("To");
                            Attribute2.Value = "_addr0";
                            Row33.Attributes.Append(Attribute2);

                            Attribute2 = xmlDocLibrary3.CreateAttribute("Type");
                            Attribute2.Value = "Int";
                            Row33.Attributes.Append(Attribute2);

                            Row33.InnerText = "({IDP_Index3} + 1)";
                            sitm["DefaultValue"]["Code"].AppendChild(Row33);

                            Row33 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "Set", "");
                            Attribute2 = xmlDocLibrary3.CreateAttribute("To");
                            Attribute2.Value = "_addr1";
                            Row33.Attributes.Append(Attribute2);

                            Attribute2 = xmlDocLibrary3.CreateAttribute("Type");
                            Attribute2.Value = "Int";
                            Row33.Attributes.Append(Attribute2);

                            Row33.InnerText = "({IDP_Index3} + 2)";
                            sitm["DefaultValue"]["Code"].AppendChild(Row33);

                            Row33 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "Set", "");
                            Attribute2 = xmlDocLibrary3.CreateAttribute("To");
                            Attribute2.Value = "_addr2";
                            Row33.Attributes.Append(Attribute2);

                            Attribute2 = xmlDocLibrary3.CreateAttribute("Type");
                            Attribute2.Value = "Int";
                            Row33.Attributes.Append(Attribute2);

                            Row33.InnerText = "({IDP_Index3} + 3)";
                            sitm["DefaultValue"]["Code"].AppendChild(Row33);
                            foreach (Connector conn in Connectors.FindAll(item => item.Input == true))
                            {
                                actEncoder++;
                                XmlNode actEncoder2 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "If", "");
                                XmlNode actEncoder3 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "And", "");
                                XmlNode actEncoder4 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "IsNotNullAndNotEmpty", "");
                                actEncoder4.InnerText = "{Connectors[Input" + actEncoder.ToString() + "].IDP_Symbol_Address}";
                                actEncoder3.AppendChild(actEncoder4);
                                actEncoder4 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "IsNotNullAndNotEmpty", "");
                                actEncoder4.InnerText = "{Parent.IDP_LogDevAddr}";
                                actEncoder3.AppendChild(actEncoder4);
                                actEncoder2.AppendChild(actEncoder3);

                                actEncoder3 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "Add", "");
                                actEncoder3.InnerText = "LD (Connectors[Input" + actEncoder.ToString() + "].IDP_Symbol_Address)\nST SDCIn{_addr" + conn.FirstIndex.ToString() + "}." + conn.SecondIndex.ToString() + "\n";
                                actEncoder2.AppendChild(actEncoder3);

                                sitm["DefaultValue"]["Code"].AppendChild(actEncoder2);
                            }
                        }
                    }
                }

                // Root-level address properties repeat the _addr formulas, as in ExportSDC.
                actEncoder = 0;
                XmlNode Row44 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "PropertyInt", "");
                XmlAttribute Attribute3 = xmlDocLibrary3.CreateAttribute("Id");
                Attribute3.Value = "IDP_Address0";
                Row44.Attributes.Append(Attribute3);

                XmlNode Row45 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                Row45.InnerText = "({IDP_Index3} + 1)";
                Row44.AppendChild(Row45);

                Row22.AppendChild(Row44);

                Row44 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "PropertyInt", "");
                Attribute3 = xmlDocLibrary3.CreateAttribute("Id");
                Attribute3.Value = "IDP_Address1";
                Row44.Attributes.Append(Attribute3);

                Row45 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                Row45.InnerText = "({IDP_Index3} + 2)";
                Row44.AppendChild(Row45);

                Row22.AppendChild(Row44);

                Row44 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "PropertyInt", "");
                Attribute3 = xmlDocLibrary3.CreateAttribute("Id");
                Attribute3.Value = "IDP_Address2";
                Row44.Attributes.Append(Attribute3);

                Row45 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                Row45.InnerText = "({IDP_Index3} + 3)";
                Row44.AppendChild(Row45);

                Row22.AppendChild(Row44);

                // Output connector N gets IDP_Preset_Symbol_Address_N; for example FBUS_Out.1.7
                // gives "{IDP_OutputSymbolAddress}{IDP_Address1}.7".
                foreach (Connector conn in Connectors.FindAll(item => item.Input == false))
                {
                    actEncoder++;
                    XmlNode Row46 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "PropertyString", "");
                    XmlAttribute Attribute4 = xmlDocLibrary3.CreateAttribute("Id");
                    Attribute4.Value = "IDP_Preset_Symbol_Address_" + actEncoder.ToString();
                    Row46.Attributes.Append(Attribute4);

                    XmlNode Row48 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                    XmlNode Row49 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "If", "");
                    XmlNode Row50 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "IsNotNull", "");
                    Row50.InnerText = "{Parent.IDP_LogDevAddr}";
                    Row49.AppendChild(Row50);

                    XmlNode Row51 = xmlDocLibrary3.CreateNode(XmlNodeType.Element, "Return", "");
                    Row51.InnerText = "{IDP_OutputSymbolAddress}{IDP_Address" + conn.FirstIndex.ToString() + "}." + conn.SecondIndex.ToString() + "";

                    Row49.AppendChild(Row51);
                    Row48.AppendChild(Row49);

                    Row46.AppendChild(Row48);
                    Row22.AppendChild(Row46);
                }
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(ProfilesFolder + ProfileName + "\\" + filename, xmlDocLibrary3.OuterXml, ref Erromsg);
                filename = "def_SCU_" + ProfileName + " - Functional.xml";
                SafePlcApi.Current.LibraryProvider.LibrarySystem.CopyFile(InProfilePath + "SCU Profile - Functional\\def_SCU_Profile - Functional.xml", foldername + "\\" + filename);

                SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();

                // The functional file is loaded with the helper; missing nodes end the export
                // silently after the earlier files were written.
                XmlDocument xmlDocLibrary2 = XmlExtension.LoadXmlDocumentWithVersionCheck(null, foldername + "\\" + filename, ref Erromsg, "Root");

                if (xmlDocLibrary2["Root"] == null)
                {
                    return;
                }

                if (xmlDocLibrary2["Root"]["VisualItem"] == null)
                {
                    return;
                }
                XmlNode Row30 = xmlDocLibrary2["Root"]["VisualItem"];
                if (Row30.Attributes["Id"] == null)
                {
                    return;
                }
                Row30.Attributes["Id"].Value = EncID + "_Functional";
                if (Row30.Attributes["DisplayName"] == null)
                {
                    return;
                }
                Row30.Attributes["DisplayName"].Value = DevDispName;
                if (Row30["Children"] == null)
                {
                    return;
                }
                Row30 = Row30["Children"];
                int actaxis = 0;
                // Axis children are positioned and bound as in ExportSDC; with the merge shift,
                // parsed instance 0 binds to ID_Profile_Axis1_functional.
                foreach (Axis axs in Axes)
                {
                    actaxis++;
                    XmlNode actaxiss = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Child", "");
                    XmlAttribute actaxissa = xmlDocLibrary2.CreateAttribute("Id");
                    actaxissa.Value = "IDCH_Axis" + (actaxis).ToString();
                    XmlAttribute actaxissa1 = xmlDocLibrary2.CreateAttribute("LibraryObjectId");
                    if (axs.Instance == 0)
                    {
                        actaxissa1.Value = "ID_Profile_Axis1_functional";
                    }
                    else
                    {
                        actaxissa1.Value = "ID_Profile_Axis" + (axs.Instance).ToString() + "_functional";
                    }
                    actaxiss.Attributes.Append(actaxissa);
                    actaxiss.Attributes.Append(actaxissa1);


                    XmlNode actaxissa3 = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Position", "");

                    XmlAttribute actaxissa5 = xmlDocLibrary2.CreateAttribute("RelativeX");
                    actaxissa5.Value = "0.5";
                    actaxissa3.Attributes.Append(actaxissa5);

                    XmlAttribute actaxissa6 = xmlDocLibrary2.CreateAttribute("RelativeY");
                    switch (actaxis)
                    {
                        case 1:
                            actaxissa6.Value = "1.09";
                            break;

                        case 2:
                            actaxissa6.Value = "1.19";
                            break;

                        case 3:
                            actaxissa6.Value = "1.29";
                            break;
                    }
                    actaxissa3.Attributes.Append(actaxissa6);
                    actaxiss.AppendChild(actaxissa3);

                    Row30.AppendChild(actaxiss);
                }
                // Connector arrays are filled as in ExportSDC, with indices in list order for each
                // direction.
                foreach (XmlNode sitm in Row30.ChildNodes)
                {
                    if (sitm.Name == "ChildrenArray")
                    {
                        if (sitm.Attributes["Id"].Value == "IDCHA_Input_Connectors_1")
                        {
                            XmlAttribute Attribute2 = sitm.Attributes["Number"];
                            Attribute2.Value = (Connectors.FindAll(item => item.Input == true).Count()).ToString();
                            actEncoder = 0;

                            foreach (Connector conn in Connectors.FindAll(item => item.Input == true))
                            {
                                actEncoder++;
                                XmlNode Row35 = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Property", "");
                                XmlAttribute Attribute3b = xmlDocLibrary2.CreateAttribute("Id");
                                Attribute3b.Value = "IDP_Connector_Id";
                                Row35.Attributes.Append(Attribute3b);

                                Attribute3b = xmlDocLibrary2.CreateAttribute("Index");
                                Attribute3b.Value = (actEncoder).ToString();
                                Row35.Attributes.Append(Attribute3b);

                                Row35.InnerText = "Input" + (actEncoder).ToString();
                                sitm["OverrideProperties"].AppendChild(Row35);
                            }
                            actEncoder = 0;

                            foreach (Connector conn in Connectors.FindAll(item => item.Input == true))
                            {
                                actEncoder++;
                                XmlNode Row36 = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Property", "");
                                XmlAttribute Attribute3b = xmlDocLibrary2.CreateAttribute("Id");
                                Attribute3b.Value = "IDP_LabelText";
                                Row36.Attributes.Append(Attribute3b);

                                Attribute3b = xmlDocLibrary2.CreateAttribute("Index");
                                Attribute3b.Value = (actEncoder).ToString();
                                Row36.Attributes.Append(Attribute3b);

                                Row36.InnerText = conn.Label;
                                sitm["OverrideProperties"].AppendChild(Row36);
                            }
                        }
                        if (sitm.Attributes["Id"].Value == "IDCHA_Output_Connectors_1")
                        {
                            XmlAttribute Attribute2 = sitm.Attributes["Number"];
                            Attribute2.Value = (Connectors.FindAll(item => item.Input == false).Count()).ToString();
                            actEncoder = 0;

                            foreach (Connector conn in Connectors.FindAll(item => item.Input == false))
                            {
                                actEncoder++;
                                XmlNode Row35 = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Property", "");
                                XmlAttribute Attribute3b = xmlDocLibrary2.CreateAttribute("Id");
                                Attribute3b.Value = "IDP_Connector_Id";
                                Row35.Attributes.Append(Attribute3b);

                                Attribute3b = xmlDocLibrary2.CreateAttribute("Index");
                                Attribute3b.Value = (actEncoder).ToString();
                                Row35.Attributes.Append(Attribute3b);

                                Row35.InnerText = "Output" + (actEncoder).ToString();
                                sitm["OverrideProperties"].AppendChild(Row35);
                            }
                            actEncoder = 0;

                            foreach (Connector conn in Connectors.FindAll(item => item.Input == false))
                            {
                                actEncoder++;
                                XmlNode Row36 = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Property", "");
                                XmlAttribute Attribute3b = xmlDocLibrary2.CreateAttribute("Id");
                                Attribute3b.Value = "IDP_LabelText";
                                Row36.Attributes.Append(Attribute3b);

                                Attribute3b = xmlDocLibrary2.CreateAttribute("Index");
                                Attribute3b.Value = (actEncoder).ToString();
                                Row36.Attributes.Append(Attribute3b);

                                Row36.InnerText = conn.Label;
                                sitm["OverrideProperties"].AppendChild(Row36);
                            }
                            actEncoder = 0;

                            foreach (Connector conn in Connectors.FindAll(item => item.Input == false))
                            {
                                actEncoder++;
                                XmlNode Row36 = xmlDocLibrary2.CreateNode(XmlNodeType.Element, "Property", "");
                                XmlAttribute Attribute3b = xmlDocLibrary2.CreateAttribute("Id");
                                Attribute3b.Value = "IDP_Preset_Symbol_Address";
                                Row36.Attributes.Append(Attribute3b);

                                Attribute3b = xmlDocLibrary2.CreateAttribute("Index");
                                Attribute3b.Value = (actEncoder).ToString();
                                Row36.Attributes.Append(Attribute3b);

                                Row36.InnerText = "IDP_Preset_Symbol_Address_" + (actEncoder).ToString();
                                sitm["OverrideProperties"].AppendChild(Row36);
                            }
                        }
                    }
                }
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(foldername + "\\" + filename, xmlDocLibrary2.OuterXml, ref Erromsg);
                SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();
                filename = "def_SCU_" + ProfileName + ".xml";
                // Insert the functional into SafePlc+ xaf and device file and reload the library objects
                string NetProfilesFolder = "Networks\\" + ProfilesFolderSetting + "\\";
                // Each file is reloaded from the networks path, stripped of FilePathForXmlLine and
                // stored again; a missing attribute throws into the catch.
                XElement x1 = XmlExtension.LoadXmlWithVersionCheck(null, NetProfilesFolder + ProfileName + "\\" + filename, ref Erromsg, "Root");
                x1.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(NetProfilesFolder + ProfileName + "\\" + filename, x1.ToString(), ref Erromsg);

                filename = "code.xml";
                x1 = XmlExtension.LoadXmlWithVersionCheck(null, NetProfilesFolder + ProfileName + "\\" + filename, ref Erromsg, "Root");
                x1.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(NetProfilesFolder + ProfileName + "\\" + filename, x1.ToString(), ref Erromsg);

                filename = "def_SCU_" + ProfileName + " - Functional.xml";
                SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(NetProfilesFolder + ProfileName + "\\Functional\\");
                x1 = XmlExtension.LoadXmlWithVersionCheck(null, NetProfilesFolder + ProfileName + "\\Functional\\" + filename, ref Erromsg, "Root");
                x1.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(NetProfilesFolder + ProfileName + "\\Functional\\" + filename, x1.ToString(), ref Erromsg);
                // The def profile is loaded first, then the functional file with it as parent.
                XElement documentDef = XmlExtension.LoadXmlWithVersionCheck(null, NetProfilesFolder + ProfileName + "\\def_SCU_" + ProfileName + ".xml", ref Erromsg, "Root");
                documentDef.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                LibraryObject actLib = SafePlcApi.Current.LibraryProvider.LibrarySystem.LoadProfile(documentDef, NetProfilesFolder + ProfileName + "\\def_SCU_" + ProfileName + ".xml", null, true, ref Erromsg);
                XElement documentFunct = XmlExtension.LoadXmlWithVersionCheck(null, NetProfilesFolder + ProfileName + "\\Functional\\def_SCU_" + ProfileName + " - Functional.xml", ref Erromsg, "Root");
                documentFunct.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                SafePlcApi.Current.LibraryProvider.LibrarySystem.LoadProfile(documentFunct, NetProfilesFolder + ProfileName + "\\Functional\\def_SCU_" + ProfileName + " - Functional.xml", actLib, true, ref Erromsg);

                // devxml is written only when this call added a new combination; otherwise the
                // device file keeps its stored content.
                if (!hasencoderCombination)
                {
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(DeviceXmlFile, devxml.OuterXml, ref Erromsg);
                }

                string devpath2 = DeviceXmlFile;
                XElement SDCdev2 = XmlExtension.LoadXmlWithVersionCheck(null, devpath2, ref Erromsg, "Root");
                SDCdev2.Attribute(XName.Get("FilePathForXmlLine")).Remove();
                SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(DeviceXmlFile, SDCdev2.ToString(), ref Erromsg);
                // The device's encoder combinations are re-parsed into its library object in every
                // case, whether or not a block was added.
                LibraryLogicalDevice Dev = SafePlcApi.Current.LibraryProvider.LibrarySystem.GetLibraryObject(SDCdev2.Element("LogicalDevice").Attribute("Id").Value) as LibraryLogicalDevice;
                foreach (XElement encoderCombination in SDCdev2.Element("LogicalDevice").Elements("EncoderCombinations"))
                {
                    encoderCombination.ParseEncoderCombinations(Dev, null, DeviceXmlFile, ref Erromsg);
                }

                SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();
                DiMessageHelper.ShowMessage("Import Successful!");
            }
            catch (Exception eea)
            {
                // Failures show the generic message and then the exception text, as in ExportSDC.
                DiMessageHelper.ShowMessage("Import Not Successful!");
                DiMessageHelper.ShowMessage(eea.Message);
            }
        }

    }
}
