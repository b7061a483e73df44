/*
 * Builds a new device profile from an exported text description and a binary checksum table, then
 * registers it with a device description file. Init can replace the default paths from an XML file
 * next to the executable. LoadProfiles turns those paths into DeviceXmlFile and ProfilesFolder and
 * lists the existing profile definitions. GetExportData parses the export text into connectors,
 * parameters, axes and bus block sizes, and GetCRCData can optionally add a checksum table. Export
 * copies template files from ProfilesFolder\Profile into a folder named after the new profile and
 * rewrites the copies with that shared state, so the calls must run in this order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Management;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using AlneZo;
namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Holds the parsed export as public lists and private sizes, so one instance carries state
    /// from GetExportData into Export; each GetExportData call clears the three lists before
    /// filling them again.
    /// </summary>
    public class ProfileGeneratorClass
    {

        /// <summary>
        /// One fieldbus bit parsed from an FBUS_In or FBUS_Out line. FirstIndex picks one of up to
        /// three data blocks and SecondIndex is the 1-based bit in it, since Export writes
        /// SecondIndex - 1 into the generated addresses.
        /// </summary>
        public class Connector
        {
            public int FirstIndex = 0;
            public int SecondIndex = 0;
            /// <summary>
            /// True for FBUS_In lines; Export splits connectors into inputs and outputs by this
            /// flag and numbers each group separately from 1.
            /// </summary>
            public bool Input = false;
            /// <summary>
            /// Text after " - " on the connector line, written as IDP_LabelText in the functional
            /// file.
            /// </summary>
            public string Label = "";
            /// <summary>
            /// SecondIndex shifted past the lengths of the blocks before FirstIndex, giving one
            /// position across all blocks of the same direction; for example input 3.2 with block
            /// lengths 4 and 6 gives 2 + 4 + 6 = 12.
            /// </summary>
            public int RealIndex = 0;
        }

        /// <summary>
        /// Filled by GetExportData from an Axis line; Export turns each entry into an encoder child
        /// and an axis child in the definition and an axis element in the functional file, numbered
        /// by its position in Axes.
        /// </summary>
        public class Axis
        {
            /// <summary>
            /// 0 selects the plain axis library objects; any other value is inserted into their
            /// ids, so 2 gives IDE_Profile_Axis2_Ch.
            /// </summary>
            public int Instance = 0;
            /// <summary>
            /// Written as IDP_Number_Of_Connectors: 2 when true, 1 when false.
            /// </summary>
            public bool HasSecond = false;
            public bool FirstIsSpeed = false;
        }

        /// <summary>
        /// All fields stay as text and are copied into the XML unchanged; for axis types, value and
        /// Factor have commas replaced with dots while parsing, so decimals reach the XML with a
        /// dot.
        /// </summary>
        public class Parameter
        {
            /// <summary>
            /// First field of the export line; Export chooses the XML property type, the child ids
            /// and which override properties to write by exact comparison of this string.
            /// </summary>
            public string Type = "";
            public string Label = "";
            public string value = "";
            /// <summary>
            /// Written unchanged as the IDP_SRA_SubIndex override of the parameter's child.
            /// </summary>
            public string SubIndex = "";
            /// <summary>
            /// Written as IDP_AxisId for the axis types; stays empty for timers.
            /// </summary>
            public string Axis = "";
            public string Factor = "";
            /// <summary>
            /// Fifth field of PLC Timer lines and optional seventh field of SSX MaxAcc lines;
            /// Export writes it as IDP_Cycle_Time for those two types only.
            /// </summary>
            public string ExParam = "";
        }

        /// <summary>
        /// One existing profile found by LoadProfiles: its folder, its def_ file and that file
        /// loaded as a document; name stays empty when the document has no Root/LogicalElement.
        /// </summary>
        public class Profile
        {
            public XmlDocument def_xml = new XmlDocument();
            public string def_file = "";
            public string path = "";
            public string name = "";
            /// <summary>
            /// LoadProfiles leaves Functional_file and functional_xml at their initial values.
            /// </summary>
            public string Functional_file = "";
            public XmlDocument functional_xml = new XmlDocument();
        }


        /// <summary>
        /// Appended to the executable's device library folder by LoadProfiles; Init can replace it
        /// with the Config element's DevicePath attribute.
        /// </summary>
        public string DevicePathSetting = @"\SMX 2xx Slaves\SDC\def_SDC.xml";
        /// <summary>
        /// Name of the folder under the networks library that holds one subfolder per profile,
        /// including the Profile template folder Export copies from; Init can replace it with
        /// ProfileFolder.
        /// </summary>
        public string ProfilesFolderSetting = "SCU Profiles";

        /// <summary>
        /// Full paths set by LoadProfiles; ProfilesFolder ends with a backslash because Export
        /// appends folder and file names to it directly.
        /// </summary>
        public string DeviceXmlFile = "";
        public string ProfilesFolder = "";

        /// <summary>
        /// Display names of the found profiles, kept in the same order as Profiles.
        /// </summary>
        private List<string> Profileslist = new List<string>();

        public List<Connector> Connectors = new List<Connector>();
        public List<Parameter> Parameters = new List<Parameter>();
        public List<Axis> Axes = new List<Axis>();

        public int languageID;

        private List<Profile> Profiles = new List<Profile>();

        /// <summary>
        /// Lengths of the three input and three output data blocks from the BusTSize line; they
        /// offset RealIndex for connectors in blocks 2 and 3.
        /// </summary>
        private int InputLen1 = 0;
        private int InputLen2 = 0;
        private int InputLen3 = 0;
        private int OutputLen1 = 0;
        private int OutputLen2 = 0;
        private int OutputLen3 = 0;
        /// <summary>
        /// Number of blocks in use: 3 minus one for each of input blocks 2 and 3 whose length is
        /// zero; Export writes it as the stride of the generated address expressions.
        /// </summary>
        private int InstanceCount = 0;

        /// <summary>
        /// Eighth field of the BusTSize line; Export picks the axis-count condition of a new
        /// encoder combination from it.
        /// </summary>
        private int DeviceID = 0;

        /// <summary>
        /// Sequential layout lets Marshal.PtrToStructure fill the fields straight from the CRC
        /// buffer: two bytes, three 16-bit build numbers and six 32-bit values, 32 bytes with
        /// natural alignment, read in the machine's byte order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PMT_CRC_Modular
        {
            public byte Identifier;
            public byte Send_Mode;

            public UInt16 BuildNr_LDV;

            public UInt16 BuildNr_PDV;

            public UInt16 BuildNr_PEV;

            /// <summary>
            /// Export writes four of these checksums as children IDCH_CRC_1 to IDCH_CRC_4, in the
            /// order AFB, LDV, PDV, PEV.
            /// </summary>
            public UInt32 CRC_LDV;

            public UInt32 CRC_PDV;

            public UInt32 CRC_PEV;

            public UInt32 CRC_AFB;
            
            public UInt32 Seriennummer;

            public UInt32 Checksum;

        }
        /// <summary>
        /// Stays null until GetCRCData runs; Export adds CRC children only when it is set.
        /// </summary>
        private PMT_CRC_Modular CRC_Table_Modular = null;


        /// <summary>
        /// Private copy of the last buffer passed to GetCRCData, so later changes to the caller's
        /// array do not reach it.
        /// </summary>
        private byte[] CRC_Buffer = null;

        /// <summary>
        /// Private copy of the last buffer passed to GetExportData.
        /// </summary>
        private byte[] Export_Buffer = null;



        /// <summary>
        /// Reads &lt;executable name&gt;.xml from the executable's folder, for example Tool.xml for
        /// Tool.exe. When it has a Config root, its DevicePath and ProfileFolder attributes replace
        /// the defaults, each only if present. Must run before LoadProfiles to take effect; a
        /// missing file keeps both defaults, and a file that is not well-formed XML makes Load
        /// throw.
        /// </summary>
        public void Init()
        {
            string basedir = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            if (System.IO.File.Exists(basedir + "\\" + System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".xml"))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(basedir + "\\" + System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".xml");
                if (doc["Config"] != null)
                {
                    if (doc["Config"].Attributes["DevicePath"] != null)
                    {
                        DevicePathSetting = doc["Config"].Attributes["DevicePath"].Value;
                    }
                    if (doc["Config"].Attributes["ProfileFolder"] != null)
                    {
                        ProfilesFolderSetting = doc["Config"].Attributes["ProfileFolder"].Value;
                    }
                }
            }
        }

        /// <summary>
        /// Builds DeviceXmlFile and ProfilesFolder from the executable folder and the two settings,
        /// then scans the profile folder for definition files. Returns early without listing
        /// anything when the device file or the profile folder is missing; in the first case
        /// ProfilesFolder keeps its previous value.
        /// </summary>
        public void LoadProfiles()
        {
            string basedir = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            DeviceXmlFile = basedir + @"\Library\DORNEZA\Devices" + DevicePathSetting;
            if (!System.IO.File.Exists(DeviceXmlFile))
                return;

            ProfilesFolder = basedir + @"\Library\Networks\" + ProfilesFolderSetting + @"\";
            if (!System.IO.Directory.Exists(ProfilesFolder))
                return;

            Profileslist.Clear();
            XmlDocument doc = new XmlDocument();
            // Only one level deep: files directly inside each subfolder are checked, not files in
            // deeper folders or in ProfilesFolder itself.
            foreach (string folder_it in System.IO.Directory.GetDirectories(ProfilesFolder))
            {
                foreach (string file_it in System.IO.Directory.GetFiles(folder_it))
                {
                    // Matches any file name containing def_ with an exact, case-sensitive .xml
                    // extension, so def_SCU_A.xml is taken and def_SCU_A.XML is not; each match is
                    // loaded whole, and a malformed one makes Load throw.
                    if (System.IO.Path.GetFileName(file_it).Contains("def_") && System.IO.Path.GetExtension(file_it) == ".xml")
                    {
                        Profile profile = new Profile();
                        profile.path = folder_it;
                        profile.def_file = file_it;
                        profile.def_xml.Load(file_it);
                        if (profile.def_xml["Root"] != null && profile.def_xml["Root"]["LogicalElement"] != null)
                        {
                            // A LogicalElement is expected to carry DisplayName, since its Value
                            // is read directly.
                            profile.name = profile.def_xml["Root"]["LogicalElement"].Attributes["DisplayName"].Value;
                        }
                        // Added even when name is empty, which keeps Profileslist and Profiles
                        // aligned by index.
                        Profileslist.Add(profile.name);
                        Profiles.Add(profile);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the export text line by line into Connectors, Parameters and Axes, plus the block
        /// sizes and DeviceID. The three lists are cleared first, while the sizes keep their
        /// earlier values until a BusTSize line is read. Each trimmed line is tested against every
        /// block below in turn unless one of them skips it with continue.
        /// </summary>
        public void GetExportData(byte[] ExportBuffer)
        {
            Export_Buffer = new Byte[ExportBuffer.Length];
            ExportBuffer.CopyTo(Export_Buffer, 0);

            Connectors.Clear();
            Parameters.Clear();
            Axes.Clear();

            // The StreamReader takes the encoding from a byte order mark if there is one and
            // otherwise reads UTF-8.
            Stream s = new MemoryStream(ExportBuffer);
            using (StreamReader reader = new StreamReader(s))
            {
                // The first line is discarded unread.
                reader.ReadLine();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line == "")
                        continue;

                    // Expected form: BusTSize|in1|in2|in3|out1|out2|out3|deviceId; with fewer than
                    // eight fields the line is skipped. A field that does not parse becomes 0,
                    // because TryParse writes 0 on failure.
                    if (line.Contains("BusTSize"))
                    {
                        string[] splstring = line.Split('|');
                        if (splstring.Count() < 8)
                            continue;

                        int.TryParse(splstring[1], out InputLen1);
                        int.TryParse(splstring[2], out InputLen2);
                        int.TryParse(splstring[3], out InputLen3);
                        int.TryParse(splstring[4], out OutputLen1);
                        int.TryParse(splstring[5], out OutputLen2);
                        int.TryParse(splstring[6], out OutputLen3);
                        int.TryParse(splstring[7], out DeviceID);

                        // Example: input lengths 4, 4, 0 give 3 - 1 = 2 instances. Only blocks 2
                        // and 3 are tested, so block 1 always counts.
                        InstanceCount = 3;

                        if (InputLen2 == 0) InstanceCount--;
                        if (InputLen3 == 0) InstanceCount--;
                    }

                    // PLC Timer|Label|SubIndex|value|ExParam: a timer has no axis and no factor,
                    // and its value keeps its original decimal separator.
                    if (line.Contains("PLC Timer|"))
                    {
                        string[] splstring = line.Split('|');
                        if (splstring.Count() < 5)
                            continue;

                        Parameter param = new Parameter();
                        param.Type = splstring[0];
                        param.Label = splstring[1];
                        param.SubIndex = splstring[2];//SubIndex
                        param.value = splstring[3];//value
                        param.ExParam = splstring[4];//ExParam
                        
                        Parameters.Add(param);
                    }

                    // Axis-bound limits with at least six fields:
                    // Type|Label|Axis|SubIndex|value|factor. Decimal commas in value and factor
                    // become dots, so 1,5 is stored as 1.5.
                    if (line.Contains("SCA Speed|") || line.Contains("SCA MinPos|") || line.Contains("SCA MaxPos|") || line.Contains("SCA MaxAcc|") || line.Contains("SDI Limit|") || line.Contains("SLI Limit|") || line.Contains("SLI Step|") || line.Contains("SOS Limit|") || line.Contains("ESM TimeLimit|") || line.Contains("DEM Speed") || line.Contains("DEM Hysteresis") || line.Contains("SSX SpeedTol|") || line.Contains("SSX MaxAcc|") || line.Contains("SLS Speed|") || line.Contains("SLS MaxAcc|") || line.Contains("SLA Speed|") || line.Contains("SLA MaxAcc|") || line.Contains("SLP MaxAcc") || line.Contains("SLP Position"))
                    {
                        string[] splstring = line.Split('|');
                        if (splstring.Count() < 6)
                            continue;

                        Parameter param = new Parameter();
                        param.Type = splstring[0];
                        param.Label = splstring[1];
                        param.Axis = splstring[2];
                        param.SubIndex = splstring[3];//SubIndex
                        param.value = splstring[4].Replace(',', '.');//value
                        param.Factor = splstring[5].Replace(',', '.');//factor
                        // Only SSX MaxAcc reads a seventh field, and only when the line has
                        // exactly seven; Export writes it as that parameter's cycle time.
                        if(line.Contains("SSX MaxAcc") && splstring.Count() == 7)
                            param.ExParam = splstring[6].Replace(',', '.');//Extra Parameter
                        Parameters.Add(param);
                    }

                    // Enum and difference values with five fields and no factor:
                    // Type|Label|Axis|SubIndex|value. Export leaves out IDP_Factor for exactly
                    // these four types.
                    if (line.Contains("SCA Direction|") || line.Contains("SSX DiffMaxAcc|") || line.Contains("SLP Typ|") || line.Contains("SLP DiffMaxAcc|"))
                    {
                        string[] splstring = line.Split('|');
                        if (splstring.Count() < 5)
                            continue;

                        Parameter param = new Parameter();
                        param.Type = splstring[0];
                        param.Label = splstring[1];
                        param.Axis = splstring[2];
                        param.SubIndex = splstring[3];//Index
                        param.value = splstring[4].Replace(',', '.');//value
                        Parameters.Add(param);
                    }

                    // Connector lines look like FBUS_In 2.5 - Label or FBUS_Out 1.3 - Label. Any
                    // exception inside the try drops the line without adding a connector, for
                    // example a missing " - " (Substring then gets length -1) or an index without
                    // a dot.
                    if (line.Contains("FBUS_Out") || line.Contains("FBUS_In"))
                    {
                        Connector conn = new Connector();
                        try
                        {
                            if (line.Contains("FBUS_In"))
                            {
                                // Drops the first seven characters, the length of FBUS_In, so the
                                // prefix has to start the trimmed line; the FBUS_Out branch
                                // likewise drops eight.
                                line = line.Substring(7, line.Length - 7);
                                conn.Input = true;
                            }
                            if (line.Contains("FBUS_Out"))
                            {
                                line = line.Substring(8, line.Length - 8);
                            }
                            // Example: " 2.5 - Door" gives Label "Door" and leaves "2.5" for the
                            // index split.
                            int index = line.IndexOf(" - ") + 3;
                            conn.Label = line.Substring(index, line.Length - index).Trim();
                            line = line.Substring(0, index - 3).Trim();

                            // FirstIndex is the block number and SecondIndex the position inside
                            // it; a non-numeric part becomes 0 without an error.
                            int.TryParse(line.Split('.')[0], out conn.FirstIndex);
                            int.TryParse(line.Split('.')[1], out conn.SecondIndex);

                            conn.RealIndex = 0;
                            // Uses the block sizes current when this line is read, so the BusTSize
                            // line has to come before the connector lines. Example: input 3.2 with
                            // InputLen1 = 4 and InputLen2 = 6 gives 2 + 4 + 6 = 12; block 1 or any
                            // other block number keeps SecondIndex.
                            if (conn.Input)
                            {
                                conn.RealIndex = conn.SecondIndex;
                                if (conn.FirstIndex == 2) conn.RealIndex += InputLen1;
                                if (conn.FirstIndex == 3) conn.RealIndex += InputLen1 + InputLen2;
                            }
                            else
                            {
                                conn.RealIndex = conn.SecondIndex;
                                if (conn.FirstIndex == 2) conn.RealIndex += OutputLen1;
                                if (conn.FirstIndex == 3) conn.RealIndex += OutputLen1 + OutputLen2;
                            }

                            Connectors.Add(conn);
                        }
                        catch { }
                    }

                    // Axis|instance|type|interface, tested on the trimmed line, so it must start
                    // with Axis.
                    if (line.StartsWith("Axis"))
                    {
                        string[] splstring = line.Split('|');
                        if (splstring.Count() < 4)
                            continue;
                        Axis ax = new Axis();
                        int.TryParse(splstring[1], out ax.Instance);
                        int Axis_SelectedTypeIndex = 0;
                        int Axis_SelectedInterfaceIndex = 0;
                        int.TryParse(splstring[2], out Axis_SelectedTypeIndex);
                        int.TryParse(splstring[3], out Axis_SelectedInterfaceIndex);

                        // Type 1 clears FirstIsSpeed and type 2 sets it; any other value leaves
                        // the default false.
                        switch (Axis_SelectedTypeIndex)
                        {
                            case 1: ax.FirstIsSpeed = false;
                                break;
                            case 2: ax.FirstIsSpeed = true;
                                break;
                        }

                        // Interface 1 or 2 means a second connector and forces FirstIsSpeed to
                        // true over the type choice; any other value keeps HasSecond false.
                        // Example: Axis|2|1|1 gives Instance 2, HasSecond true, FirstIsSpeed true.
                        switch (Axis_SelectedInterfaceIndex)
                        {
                            case 0: ax.HasSecond = false;
                                break;
                            case 1:
                            case 2: ax.HasSecond = true;
                                ax.FirstIsSpeed = true;
                                break;
                        }

                        Axes.Add(ax);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a copy of the buffer and unpacks the checksum table from it. The caller's array is
        /// pinned so its address stays fixed while PtrToStructure reads from it. The buffer has to
        /// hold at least the 32 bytes of PMT_CRC_Modular, because the read takes that many bytes
        /// from the address without a length check.
        /// </summary>
        public void GetCRCData(byte[] CRCBuffer)
        {
            CRC_Buffer = new Byte[CRCBuffer.Length];
            CRCBuffer.CopyTo(CRC_Buffer, 0);

            GCHandle handle = GCHandle.Alloc(CRCBuffer, GCHandleType.Pinned);
            CRC_Table_Modular = (PMT_CRC_Modular)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(PMT_CRC_Modular));
            // Freeing right away is enough, because PtrToStructure has already copied the fields
            // into a new managed object.
            handle.Free();
        }


        /// <summary>
        /// Copies the string's UTF-16 code units as raw bytes, two per character and with no byte
        /// order mark; for example "AB" gives four bytes.
        /// </summary>
        static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Creates the folder ProfilesFolder\&lt;name&gt;, or overwrites it if it exists, from the
        /// templates in ProfilesFolder\Profile, and fills the copies from the state parsed earlier.
        /// Returns early without a message when a required template element is missing, and files
        /// already copied or saved by then stay on disk. Exceptions from the file or XML calls,
        /// such as a missing template, propagate to the caller.
        /// </summary>
        public void Export(string InProfileName)
        {
            // The name Profile would make the target folder the same as the template folder read
            // below, so that name is refused.
            if(InProfileName.Trim() == "Profile")
                return;

            string tmp = InProfileName.Trim();
            // Spaces become underscores for folder, file and id names, while tmp keeps them for
            // display names; for example " My Profile " gives My_Profile and identifier
            // IDE_SCU_My_Profile.
            string ProfileName = tmp.Replace(' ', '_');
            string identifier = "IDE_SCU_" + ProfileName;
            // Running 1-based counter shared by the numbering loops below; each group resets it,
            // so ids like IDP_ParamN, InputN and OutputN each start at 1.
            int si_param_id = 0;
            // Copy Def profiles

            // Copy dev descr file
            XmlDocument devdoc = new XmlDocument();
            // The device file is changed only in memory here and saved at the end, after all
            // profile files are written.
            devdoc.Load(DeviceXmlFile);
            if (devdoc["Root"] == null)
                return;
            if (devdoc["Root"]["LogicalDevice"] == null)
                return;

            XmlNode root_node = devdoc["Root"]["LogicalDevice"];

            //Check if encoder combination exists
            bool AlreadyExists = false;
            // Looks only at the first Combination of each EncoderCombinations element, because
            // node_it["Combination"] returns the first child with that name.
            foreach (XmlNode node_it in root_node)
            {
                if (node_it.Name == "EncoderCombinations")
                {
                    if (node_it["Combination"] != null && node_it["Combination"].Attributes["Id"] != null)
                    {
                        if (node_it["Combination"].Attributes["Id"].Value == identifier)
                        {
                            AlreadyExists = true;
                        }
                    }
                }
            }

            // Appends to LogicalDevice a new EncoderCombinations element with one Combination
            // named by the profile identifier and one fixed encoder connection.
            if (!AlreadyExists)
            {
                XmlNode encoders = devdoc.CreateNode(XmlNodeType.Element, "EncoderCombinations", "");
                XmlAttribute ax = devdoc.CreateAttribute("Axis");
                ax.Value = "1";
                encoders.Attributes.Append(ax);
                XmlAttribute cond = devdoc.CreateAttribute("PropertyValueIsTrue_Id");
                // The axis-count condition depends on DeviceID; an ID outside the nine listed
                // leaves the attribute with an empty value.
                if (DeviceID == 9009 || DeviceID == 9008 || DeviceID == 9007) cond.Value = "IDP_Three_Axis";
                if (DeviceID == 9006 || DeviceID == 9005 || DeviceID == 9004) cond.Value = "IDP_Two_Axis";
                if (DeviceID == 9003 || DeviceID == 9002 || DeviceID == 9001) cond.Value = "IDP_One_Axis";
                encoders.Attributes.Append(cond);

                XmlNode combination = devdoc.CreateNode(XmlNodeType.Element, "Combination", "");
                XmlAttribute id = devdoc.CreateAttribute("Id");
                id.Value = identifier;
                combination.Attributes.Append(id);

                XmlNode connection = devdoc.CreateNode(XmlNodeType.Element, "Connection", "");
                XmlAttribute enc = devdoc.CreateAttribute("Encoder");
                enc.Value = "IDCH_SSIAbsolut";
                connection.Attributes.Append(enc);
                XmlAttribute encconn = devdoc.CreateAttribute("EncoderConnector");
                encconn.Value = "ID_Log_Con_EncoderOut_01";
                connection.Attributes.Append(encconn);
                XmlAttribute devconn = devdoc.CreateAttribute("DeviceConnector");
                devconn.Value = "ID_Log_Con_EncoderInp_01";
                connection.Attributes.Append(devconn);

                combination.AppendChild(connection);
                encoders.AppendChild(combination);

                root_node.AppendChild(encoders);
            }

            // Template folder holding the picture, the definition and code templates, and the
            // functional subfolder template.
            string profilepath = ProfilesFolder + @"Profile\";

            if (!System.IO.Directory.Exists(ProfilesFolder))
            {
                System.IO.Directory.CreateDirectory(ProfilesFolder);
            }

            if (!System.IO.Directory.Exists(ProfilesFolder + ProfileName))
            {
                System.IO.Directory.CreateDirectory(ProfilesFolder + ProfileName);
            }

            //file in subfolders: picture
            string filename = "SCU_Profile.png";
            // Copies overwrite existing files, so exporting under an existing name replaces that
            // profile's files.
            System.IO.File.Copy(profilepath + filename, ProfilesFolder + ProfileName + @"\" + filename, true);

            //file in root folder: definition
            filename = "def_SCU_" + ProfileName + ".xml";
            System.IO.File.Copy(profilepath + "def_SCU_Profile.xml", ProfilesFolder + ProfileName + @"\" + filename, true);

            XmlDocument doc = new XmlDocument();
            // The copy is reopened, edited in memory and later saved back to the same path.
            doc.Load(ProfilesFolder + ProfileName + @"\" + filename);
            if (doc["Root"] == null)
                return;
            if (doc["Root"]["LogicalElement"] == null)
                return;
            XmlNode node = doc["Root"]["LogicalElement"];

            if (node.Attributes["Id"] == null)
                return;
            // The definition's id becomes the identifier, the same string written as the
            // Combination id in the device file.
            node.Attributes["Id"].Value = identifier;

            if (node.Attributes["DisplayName"] == null)
                return;
            node.Attributes["DisplayName"].Value = tmp;

            // Renames the template's encoder requirement to point at the combination named by this
            // identifier; Requirements must exist, and each of its children must carry
            // ResourceName.
            foreach (XmlNode node_it in node["Requirements"].ChildNodes)
            {
                if (node_it.Attributes["ResourceName"].Value == "ENCODER_COMBINATIONS_AXIS_IDE_SCU_Profile")
                {
                    node_it.Attributes["ResourceName"].Value = "ENCODER_COMBINATIONS_AXIS_" + identifier;
                }
            }

            if (node["Properties"] == null)
                return;

            // PropertyGrid must exist under Properties; only a Category with Id
            // IDC_Import_Parameters receives the generated entries.
            foreach (XmlNode node_it in node["Properties"]["PropertyGrid"].ChildNodes)
            {
                if (node_it.Name == "Category" && node_it.Attributes["Id"].Value == "IDC_Import_Parameters")
                {
                    si_param_id = 0;
                    int axis_id = 0;

                    // With no parsed axis, a single default pair is added: encoder IDCH_SSIAbsolut
                    // and axis IDCH_Axis1, with two connectors and first-is-speed True. axis_id is
                    // still 0 here, so the else branch is not taken.
                    if (Axes.Count == 0)
                    {
                        XmlNode ch_e = doc.CreateNode(XmlNodeType.Element, "Child", "");
                        XmlAttribute idch_e = doc.CreateAttribute("Id");
                        XmlAttribute libch_e = doc.CreateAttribute("LibraryObjectId");
                        if (axis_id == 0)
                        {
                            idch_e.Value = "IDCH_SSIAbsolut";
                        }
                        else
                        {
                            idch_e.Value = "IDCH_SSIAbsolut" + axis_id.ToString();
                        }
                        libch_e.Value = "IDE_SSI_Absolut_Dummy_Ch";
                        ch_e.Attributes.Append(idch_e);
                        ch_e.Attributes.Append(libch_e);
                        XmlNode prop_e = doc.CreateNode(XmlNodeType.Element, "OverrideProperties", "");
                        XmlNode prop_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        idch_e = doc.CreateAttribute("Id");
                        idch_e.Value = "IDP_EncoderIndex";
                        prop_val.Attributes.Append(idch_e);
                        prop_val.InnerText = "0";
                        prop_e.AppendChild(prop_val);
                        prop_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        idch_e = doc.CreateAttribute("Id");
                        idch_e.Value = "IDP_ImpulsMultiplier";
                        prop_val.Attributes.Append(idch_e);
                        prop_val.InnerText = "1";
                        prop_e.AppendChild(prop_val);
                        ch_e.AppendChild(prop_e);
                        node["Children"].AppendChild(ch_e);

                        ch_e = doc.CreateNode(XmlNodeType.Element, "Child", "");
                        idch_e = doc.CreateAttribute("Id");
                        libch_e = doc.CreateAttribute("LibraryObjectId");
                        idch_e.Value = "IDCH_Axis1";
                        libch_e.Value = "IDE_Profile_Axis_Ch";
                        ch_e.Attributes.Append(idch_e);
                        ch_e.Attributes.Append(libch_e);
                        prop_e = doc.CreateNode(XmlNodeType.Element, "OverrideProperties", "");
                        prop_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        idch_e = doc.CreateAttribute("Id");
                        idch_e.Value = "IDP_Encoder_Type";
                        prop_val.Attributes.Append(idch_e);
                        prop_val.InnerText = "SingleEncoder";
                        prop_e.AppendChild(prop_val);
                        prop_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        idch_e = doc.CreateAttribute("Id");
                        idch_e.Value = "IDP_Cfg_AxisCfgId";
                        prop_val.Attributes.Append(idch_e);
                        prop_val.InnerText = "77";
                        prop_e.AppendChild(prop_val);
                        prop_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        idch_e = doc.CreateAttribute("Id");
                        idch_e.Value = "IDP_Number_Of_Connectors";
                        prop_val.Attributes.Append(idch_e);
                        prop_val.InnerText = "2";
                        prop_e.AppendChild(prop_val);
                        prop_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        idch_e = doc.CreateAttribute("Id");
                        idch_e.Value = "IDP_First_Is_Speed";
                        prop_val.Attributes.Append(idch_e);
                        prop_val.InnerText = "True";
                        prop_e.AppendChild(prop_val);
                        ch_e.AppendChild(prop_e);
                        node["Children"].AppendChild(ch_e);
                    }
                    // Adds one encoder child and one axis child per parsed axis, numbered from 1
                    // in list order. The first encoder keeps the plain id IDCH_SSIAbsolut and
                    // later ones get the number appended, such as IDCH_SSIAbsolut2; axis children
                    // are IDCH_Axis1, IDCH_Axis2 and so on.
                    foreach (Axis ax_it in Axes)
                    {
                        axis_id++;

                        XmlNode ch_e = doc.CreateNode(XmlNodeType.Element, "Child", "");
                        XmlAttribute idch_e = doc.CreateAttribute("Id");
                        XmlAttribute libch_e = doc.CreateAttribute("LibraryObjectId");
                        if (axis_id == 1)
                        {
                            idch_e.Value = "IDCH_SSIAbsolut";
                        }
                        else
                        {
                            idch_e.Value = "IDCH_SSIAbsolut" + axis_id.ToString();
                        }
                        libch_e.Value = "IDE_SSI_Absolut_Dummy_Ch";
                        ch_e.Attributes.Append(idch_e);
                        ch_e.Attributes.Append(libch_e);
                        XmlNode prop_e = doc.CreateNode(XmlNodeType.Element, "OverrideProperties", "");
                        XmlNode prop_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        idch_e = doc.CreateAttribute("Id");
                        idch_e.Value = "IDP_EncoderIndex";
                        prop_val.Attributes.Append(idch_e);
                        prop_val.InnerText = "0";
                        prop_e.AppendChild(prop_val);
                        prop_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        idch_e = doc.CreateAttribute("Id");
                        idch_e.Value = "IDP_ImpulsMultiplier";
                        prop_val.Attributes.Append(idch_e);
                        prop_val.InnerText = "1";
                        prop_e.AppendChild(prop_val);
                        ch_e.AppendChild(prop_e);
                        node["Children"].AppendChild(ch_e);

                        ch_e = doc.CreateNode(XmlNodeType.Element, "Child", "");
                        idch_e = doc.CreateAttribute("Id");
                        libch_e = doc.CreateAttribute("LibraryObjectId");
                        idch_e.Value = "IDCH_Axis" + axis_id.ToString();
                        // Instance picks the library object: 0 uses IDE_Profile_Axis_Ch, and 3
                        // uses IDE_Profile_Axis3_Ch.
                        if (ax_it.Instance == 0)
                            libch_e.Value = "IDE_Profile_Axis_Ch";
                        else
                            libch_e.Value = "IDE_Profile_Axis" + ax_it.Instance.ToString() + "_Ch";
                        ch_e.Attributes.Append(idch_e);
                        ch_e.Attributes.Append(libch_e);
                        prop_e = doc.CreateNode(XmlNodeType.Element, "OverrideProperties", "");
                        prop_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        idch_e = doc.CreateAttribute("Id");
                        idch_e.Value = "IDP_Encoder_Type";
                        prop_val.Attributes.Append(idch_e);
                        prop_val.InnerText = "SingleEncoder";
                        prop_e.AppendChild(prop_val);
                        prop_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        idch_e = doc.CreateAttribute("Id");
                        idch_e.Value = "IDP_Cfg_AxisCfgId";
                        prop_val.Attributes.Append(idch_e);
                        prop_val.InnerText = "77";
                        prop_e.AppendChild(prop_val);
                        prop_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        idch_e = doc.CreateAttribute("Id");
                        idch_e.Value = "IDP_Number_Of_Connectors";
                        prop_val.Attributes.Append(idch_e);
                        if (ax_it.HasSecond)
                            prop_val.InnerText = "2";
                        else
                            prop_val.InnerText = "1";
                        prop_e.AppendChild(prop_val);
                        prop_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        idch_e = doc.CreateAttribute("Id");
                        idch_e.Value = "IDP_First_Is_Speed";
                        prop_val.Attributes.Append(idch_e);
                        if (ax_it.FirstIsSpeed)
                            prop_val.InnerText = "True";
                        else
                            prop_val.InnerText = "False";
                        prop_e.AppendChild(prop_val);
                        ch_e.AppendChild(prop_e);
                        node["Children"].AppendChild(ch_e);
                    }

                    // Each parameter N yields three linked entries: a Property reference
                    // IDP_ParamN in the category, a typed property IDP_ParamN under Properties
                    // holding the default, and a Child whose IDP_Value override names IDP_ParamN.
                    foreach (Parameter param_it in Parameters)
                    {
                        si_param_id++;
                        XmlNode ch_t = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        ch_t.InnerText = "IDP_Param" + si_param_id.ToString();
                        node_it.AppendChild(ch_t);

                        // SCA MinPos and SCA MaxPos become float, SCA Direction and SLP Typ become
                        // enum, and every other type is written as int.
                        string prop_type = "PropertyInt";
                        if (param_it.Type == "SCA MinPos" || param_it.Type == "SCA MaxPos")
                        {
                            prop_type = "PropertyFloat";
                        }
                        if (param_it.Type == "SCA Direction" || param_it.Type == "SLP Typ")
                        {
                            prop_type = "PropertyEnum";
                        }

                        // Add parameter
                        XmlNode prop_t = doc.CreateNode(XmlNodeType.Element, prop_type, "");
                        XmlAttribute prop_id = doc.CreateAttribute("Id");
                        prop_id.Value = "IDP_Param" + si_param_id.ToString();
                        prop_t.Attributes.Append(prop_id);
                        XmlAttribute prop_name = doc.CreateAttribute("DisplayName");
                        prop_name.Value = param_it.Label;
                        prop_t.Attributes.Append(prop_name);

                        // Listed values for direction are 1 and 0, each with a string id as its
                        // display name.
                        if(param_it.Type == "SCA Direction")
                        {
                            XmlNode Value_Node = doc.CreateNode(XmlNodeType.Element, "ListedValues", "");

                            XmlNode Value_Node1 = null;

                            Value_Node1 = doc.CreateNode(XmlNodeType.Element, "Value", "");
                            Value_Node1.InnerText = "1";
                            {
                                XmlAttribute lib_loc = doc.CreateAttribute("DisplayName");
                                lib_loc.Value = "IDS_Position_Signal_Increasing";
                                Value_Node1.Attributes.Append(lib_loc);
                            }
                            Value_Node.AppendChild(Value_Node1);

                            Value_Node1 = doc.CreateNode(XmlNodeType.Element, "Value", "");
                            Value_Node1.InnerText = "0";
                            {
                                XmlAttribute lib_loc = doc.CreateAttribute("DisplayName");
                                lib_loc.Value = "IDS_Position_Signal_Decreasing";
                                Value_Node1.Attributes.Append(lib_loc);
                            }
                            Value_Node.AppendChild(Value_Node1);

                            prop_t.AppendChild(Value_Node);

                    
                        }
                        // Listed values 1 and 2 for the SLP Typ enum.
                        if (param_it.Type == "SLP Typ")
                        {
                            XmlNode Value_Node = doc.CreateNode(XmlNodeType.Element, "ListedValues", "");

                            XmlNode Value_Node1 = null;

                            Value_Node1 = doc.CreateNode(XmlNodeType.Element, "Value", "");
                            Value_Node1.InnerText = "1";
                            {
                                XmlAttribute lib_loc = doc.CreateAttribute("DisplayName");
                                lib_loc.Value = "IDS_Linear";
                                Value_Node1.Attributes.Append(lib_loc);
                            }
                            Value_Node.AppendChild(Value_Node1);

                            Value_Node1 = doc.CreateNode(XmlNodeType.Element, "Value", "");
                            Value_Node1.InnerText = "2";
                            {
                                XmlAttribute lib_loc = doc.CreateAttribute("DisplayName");
                                lib_loc.Value = "IDS_SEL_S_Shape_Jerk_Limited";
                                Value_Node1.Attributes.Append(lib_loc);
                            }
                            Value_Node.AppendChild(Value_Node1);

                            prop_t.AppendChild(Value_Node);
                        }

  
                        // The parsed value text is used as the default unchanged; for the axis
                        // types it already has a dot as decimal separator.
                        XmlNode val2_t = doc.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                        val2_t.InnerText = param_it.value;
                        prop_t.AppendChild(val2_t);
                        node["Properties"].AppendChild(prop_t);

                        XmlNode ch_p = doc.CreateNode(XmlNodeType.Element, "Child", "");
                        XmlAttribute id_p = doc.CreateAttribute("Id");
                        XmlAttribute lib_p = doc.CreateAttribute("LibraryObjectId");

                        // A timer gets IDCH_Timer_N. The listed axis types get IDCH_Parameter_N
                        // and a library id built from the type, so SLS Speed gives
                        // IDE_SLS_Speed_Parameter_child. A type in neither list keeps both
                        // attributes empty.
                        if (param_it.Type == "PLC Timer")
                        {
                            id_p.Value = "IDCH_Timer_" + si_param_id.ToString();
                            lib_p.Value = "IDE_Timer_Parameter_child";
                        }

                        if (param_it.Type == "SCA Speed" || param_it.Type == "SCA MinPos" || param_it.Type == "SCA MaxPos" || param_it.Type == "SCA MaxAcc" || param_it.Type == "SDI Limit" || param_it.Type == "SLI Limit" || param_it.Type == "SLI Step" || param_it.Type == "SOS Limit" || param_it.Type == "ESM TimeLimit" || param_it.Type == "DEM Speed" || param_it.Type == "DEM Hysteresis" || param_it.Type == "SCA Direction" || param_it.Type == "SSX SpeedTol" || param_it.Type == "SSX MaxAcc" || param_it.Type == "SSX DiffMaxAcc" || param_it.Type == "SLS Speed" || param_it.Type == "SLS MaxAcc" || param_it.Type == "SLA Speed" || param_it.Type == "SLA MaxAcc" || param_it.Type == "SLP DiffMaxAcc" || param_it.Type == "SLP MaxAcc" || param_it.Type == "SLP Position" || param_it.Type == "SLP Typ")
                        {
                            id_p.Value = "IDCH_Parameter_" + si_param_id.ToString();
                            lib_p.Value = "IDE_" + param_it.Type.Replace(' ', '_') + "_Parameter_child";
                        }
                        
                        ch_p.Attributes.Append(id_p);
                        ch_p.Attributes.Append(lib_p);
                        XmlNode prop_p = doc.CreateNode(XmlNodeType.Element, "OverrideProperties", "");

                        XmlNode prop_v = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        XmlAttribute prop_idv = doc.CreateAttribute("Id");
                        prop_idv.Value = "IDP_Value";
                        prop_v.Attributes.Append(prop_idv);
                        prop_v.InnerText = "IDP_Param" + si_param_id.ToString();
                        prop_p.AppendChild(prop_v);

                        prop_v = doc.CreateNode(XmlNodeType.Element, "Property", "");
                        prop_idv = doc.CreateAttribute("Id");
                        prop_idv.Value = "IDP_SRA_SubIndex";
                        prop_v.Attributes.Append(prop_idv);
                        prop_v.InnerText = param_it.SubIndex;
                        prop_p.AppendChild(prop_v);

                        // The cycle time comes from ExParam, which stays empty for SSX MaxAcc
                        // lines without a seventh field.
                        if (param_it.Type == "PLC Timer" || param_it.Type == "SSX MaxAcc")
                        {
                            prop_v = doc.CreateNode(XmlNodeType.Element, "Property", "");
                            prop_idv = doc.CreateAttribute("Id");
                            prop_idv.Value = "IDP_Cycle_Time";
                            prop_v.Attributes.Append(prop_idv);
                            prop_v.InnerText = param_it.ExParam;
                            prop_p.AppendChild(prop_v);
                        }

                        // Every axis type gets its axis id; IDP_Factor is added except for the
                        // four five-field types, which were parsed without a factor.
                        if (param_it.Type == "SCA Speed" || param_it.Type == "SCA MinPos" || param_it.Type == "SCA MaxPos" || param_it.Type == "SCA MaxAcc" || param_it.Type == "SDI Limit" || param_it.Type == "SLI Limit" || param_it.Type == "SLI Step" || param_it.Type == "SOS Limit" || param_it.Type == "ESM TimeLimit" || param_it.Type == "DEM Speed" || param_it.Type == "DEM Hysteresis" || param_it.Type == "SCA Direction" || param_it.Type == "SSX SpeedTol" || param_it.Type == "SSX MaxAcc" || param_it.Type == "SSX DiffMaxAcc" || param_it.Type == "SLS Speed" || param_it.Type == "SLS MaxAcc" || param_it.Type == "SLA Speed" || param_it.Type == "SLA MaxAcc" || param_it.Type == "SLP MaxAcc" || param_it.Type == "SLP Position" || param_it.Type == "SLP Typ" || param_it.Type == "SLP DiffMaxAcc")
                        {
                            prop_v = doc.CreateNode(XmlNodeType.Element, "Property", "");
                            prop_idv = doc.CreateAttribute("Id");
                            prop_idv.Value = "IDP_AxisId";
                            prop_v.Attributes.Append(prop_idv);
                            prop_v.InnerText = param_it.Axis;
                            prop_p.AppendChild(prop_v);

                            if (param_it.Type != "SCA Direction" && param_it.Type != "SSX DiffMaxAcc" && param_it.Type != "SLP Typ" && param_it.Type != "SLP DiffMaxAcc")
                            {
                                prop_v = doc.CreateNode(XmlNodeType.Element, "Property", "");
                                prop_idv = doc.CreateAttribute("Id");
                                prop_idv.Value = "IDP_Factor";
                                prop_v.Attributes.Append(prop_idv);
                                prop_v.InnerText = param_it.Factor;//Factor
                                prop_p.AppendChild(prop_v);
                            }
                        }
                        
                        ch_p.AppendChild(prop_p);
                        node["Children"].AppendChild(ch_p);
                    }
                }
            }

            // Four CRC children are added only after GetCRCData has run; values are written as
            // unsigned decimal text, so 0x12345678 becomes 305419896.
            if (CRC_Table_Modular != null)
            {
                for (int a = 1; a <= 4; a++)
                {
                    XmlNode CRC_par = doc.CreateNode(XmlNodeType.Element, "Child", "");
                    XmlAttribute CRC_par_id = doc.CreateAttribute("Id");
                    CRC_par_id = doc.CreateAttribute("Id");
                    CRC_par_id.Value = "IDCH_CRC_" + a.ToString();
                    
                    CRC_par.Attributes.Append(CRC_par_id);
                    XmlAttribute CRC_par_dev = doc.CreateAttribute("LibraryObjectId");
                    CRC_par_dev.Value = "IDE_CRC_Parameter_child";
                    CRC_par.Attributes.Append(CRC_par_dev);

                    XmlNode CRC_par_ovrd = doc.CreateNode(XmlNodeType.Element, "OverrideProperties", "");

                    XmlNode CRC_par_val = doc.CreateNode(XmlNodeType.Element, "Property", "");
                    CRC_par_id = doc.CreateAttribute("Id");
                    CRC_par_id.Value = "IDP_CRC_Value";
                    CRC_par_val.Attributes.Append(CRC_par_id);

                    UInt32 Temp_Val = 0;
                    if (a == 1) Temp_Val = CRC_Table_Modular.CRC_AFB;
                    if (a == 2) Temp_Val = CRC_Table_Modular.CRC_LDV;
                    if (a == 3) Temp_Val = CRC_Table_Modular.CRC_PDV;
                    if (a == 4) Temp_Val = CRC_Table_Modular.CRC_PEV;
                    CRC_par_val.InnerText = Temp_Val.ToString();

                    CRC_par_ovrd.AppendChild(CRC_par_val);
                    CRC_par.AppendChild(CRC_par_ovrd);
                    node["Children"].AppendChild(CRC_par);
                }
            }

            // The definition is saved before the code and functional files are built, so an early
            // return below leaves it in place.
            doc.Save(ProfilesFolder + ProfileName + @"\" + filename);

            // Functional subfolder, for example ProfilesFolder\My_Profile\SCU My_Profile -
            // Functional.
            string ProfilePath_Functional = ProfilesFolder + ProfileName + @"\SCU " + ProfileName + " - Functional";

            if (!System.IO.Directory.Exists(ProfilePath_Functional))
            {
                System.IO.Directory.CreateDirectory(ProfilePath_Functional);
            }

            //file in root folder: code
            string Functional_filename = "code.xml";
            // code.xml goes into the profile folder itself, not into the functional subfolder.
            System.IO.File.Copy(profilepath + Functional_filename, ProfilesFolder + ProfileName + @"\" + Functional_filename, true);

            XmlDocument code_doc = new XmlDocument();
            code_doc.Load(ProfilesFolder + ProfileName + @"\" + Functional_filename);
            if (code_doc["Root"] == null)
                return;
            XmlNode code_node = code_doc["Root"];

            foreach (XmlNode node_it in code_node)
            {
                // Only the PropertyString IDP_AssemblyCode gets generated code, and it must have
                // DefaultValue/Code; every PropertyString child of Root must carry an Id.
                if (node_it.Name == "PropertyString" && node_it.Attributes["Id"].Value == "IDP_AssemblyCode")
                {
                    si_param_id = 0;

                    // Three Set statements compute each block's start address from IDP_Index2,
                    // with InstanceCount as stride. Example: InstanceCount 2 and IDP_Index2 = 3
                    // give _addr1 = 4, _addr2 = 5 and _addr3 = 6.
                    XmlNode set1_node = code_doc.CreateNode(XmlNodeType.Element, "Set", "");
                    XmlAttribute set1_node_id = code_doc.CreateAttribute("To");
                    set1_node_id.Value = "_addr1";
                    set1_node.Attributes.Append(set1_node_id);
                    set1_node_id = code_doc.CreateAttribute("Type");
                    set1_node_id.Value = "Int";
                    set1_node.Attributes.Append(set1_node_id);
                    set1_node.InnerText = "(" + InstanceCount.ToString() + " * ({IDP_Index2} - 1))";
                    node_it["DefaultValue"]["Code"].AppendChild(set1_node);

                    XmlNode set2_node = code_doc.CreateNode(XmlNodeType.Element, "Set", "");
                    XmlAttribute set2_node_id = code_doc.CreateAttribute("To");
                    set2_node_id.Value = "_addr2";
                    set2_node.Attributes.Append(set2_node_id);
                    set2_node_id = code_doc.CreateAttribute("Type");
                    set2_node_id.Value = "Int";
                    set2_node.Attributes.Append(set2_node_id);
                    set2_node.InnerText = "(" + InstanceCount.ToString() + " * ({IDP_Index2} - 1) + 1)";
                    node_it["DefaultValue"]["Code"].AppendChild(set2_node);

                    XmlNode set3_node = code_doc.CreateNode(XmlNodeType.Element, "Set", "");
                    XmlAttribute set3_node_id = code_doc.CreateAttribute("To");
                    set3_node_id.Value = "_addr3";
                    set3_node.Attributes.Append(set3_node_id);
                    set3_node_id = code_doc.CreateAttribute("Type");
                    set3_node_id.Value = "Int";
                    set3_node.Attributes.Append(set3_node_id);
                    set3_node.InnerText = "(" + InstanceCount.ToString() + " * ({IDP_Index2} - 1) + 2)";
                    node_it["DefaultValue"]["Code"].AppendChild(set3_node);


                    // Adds one conditional per input connector, with K counting from 1 in list
                    // order. When the symbol address of InputK and the parent's device address are
                    // both set, the code loads that symbol and stores it to bit SecondIndex - 1 of
                    // block FirstIndex, so input 2.5 gives ST SDCIn{_addr2}.4. The InputK names
                    // match the connector ids written into the functional file.
                    foreach (Connector c in Connectors.FindAll(item => item.Input == true))
                    {
                        si_param_id++;

                        XmlNode if_node = code_doc.CreateNode(XmlNodeType.Element, "If", "");
                        XmlNode and_node = code_doc.CreateNode(XmlNodeType.Element, "And", "");
                        XmlNode param_node1 = code_doc.CreateNode(XmlNodeType.Element, "IsNotNullAndNotEmpty", "");
                        param_node1.InnerText = "{Connectors[Input" + si_param_id.ToString() + "].IDP_Symbol_Address}";
                        and_node.AppendChild(param_node1);
                        XmlNode param_node2 = code_doc.CreateNode(XmlNodeType.Element, "IsNotNullAndNotEmpty", "");
                        param_node2.InnerText = "{Parent.IDP_LogDevAddr}";
                        and_node.AppendChild(param_node2);
                        if_node.AppendChild(and_node);

                        XmlNode add_node = code_doc.CreateNode(XmlNodeType.Element, "Add", "");
                        add_node.InnerText = "LD (Connectors[Input" + si_param_id.ToString() + "].IDP_Symbol_Address)\nST SDCIn{_addr" + c.FirstIndex.ToString() + "}." + (c.SecondIndex-1).ToString() + "\n";
                        if_node.AppendChild(add_node);

                        node_it["DefaultValue"]["Code"].AppendChild(if_node);
                    }
                }
            }

            si_param_id = 0;

            // The same three address expressions, as properties IDP_Address1 to IDP_Address3 on
            // Root, which the output presets below refer to.
            XmlNode under1_node = code_doc.CreateNode(XmlNodeType.Element, "PropertyInt", "");
            XmlAttribute under1_node_id = code_doc.CreateAttribute("Id");
            under1_node_id.Value = "IDP_Address1";
            under1_node.Attributes.Append(under1_node_id);
            XmlNode under1_def_node = code_doc.CreateNode(XmlNodeType.Element, "DefaultValue", "");
            under1_def_node.InnerText = "(" + InstanceCount.ToString() + " * ({IDP_Index2} - 1))";
            under1_node.AppendChild(under1_def_node);
            code_node.AppendChild(under1_node);
            XmlNode under2_node = code_doc.CreateNode(XmlNodeType.Element, "PropertyInt", "");
            XmlAttribute under2_node_id = code_doc.CreateAttribute("Id");
            under2_node_id.Value = "IDP_Address2";
            under2_node.Attributes.Append(under2_node_id);
            XmlNode under2_def_node = code_doc.CreateNode(XmlNodeType.Element, "DefaultValue", "");
            under2_def_node.InnerText = "(" + InstanceCount.ToString() + " * ({IDP_Index2} - 1) + 1)";
            under2_node.AppendChild(under2_def_node);
            code_node.AppendChild(under2_node);
            XmlNode under3_node = code_doc.CreateNode(XmlNodeType.Element, "PropertyInt", "");
            XmlAttribute under3_node_id = code_doc.CreateAttribute("Id");
            under3_node_id.Value = "IDP_Address3";
            under3_node.Attributes.Append(under3_node_id);
            XmlNode under3_def_node = code_doc.CreateNode(XmlNodeType.Element, "DefaultValue", "");
            under3_def_node.InnerText = "(" + InstanceCount.ToString() + " * ({IDP_Index2} - 1) + 2)";
            under3_node.AppendChild(under3_def_node);
            code_node.AppendChild(under3_node);
            

            // For output connector K, a property IDP_Preset_Symbol_Address_K returns the output
            // symbol base plus block address and bit, and does so only when the parent's device
            // address is set; output 1.3 gives {IDP_OutputSymbolAddress}{IDP_Address1}.2. The
            // functional file refers to these names by index.
            foreach (Connector c in Connectors.FindAll(item => item.Input  != true))
            {
                si_param_id++;

                XmlNode prop_node = code_doc.CreateNode(XmlNodeType.Element, "PropertyString", "");
                XmlAttribute prop_id = code_doc.CreateAttribute("Id");
                prop_id.Value = "IDP_Preset_Symbol_Address_" + si_param_id.ToString();
                prop_node.Attributes.Append(prop_id);
                XmlNode prop_def_node = code_doc.CreateNode(XmlNodeType.Element, "DefaultValue", "");
                XmlNode if_node = code_doc.CreateNode(XmlNodeType.Element, "If", "");
                XmlNode param_node1 = code_doc.CreateNode(XmlNodeType.Element, "IsNotNull", "");
                param_node1.InnerText = "{Parent.IDP_LogDevAddr}";
                if_node.AppendChild(param_node1);
                XmlNode param_node2 = code_doc.CreateNode(XmlNodeType.Element, "Return", "");
                param_node2.InnerText = "{IDP_OutputSymbolAddress}{IDP_Address" + c.FirstIndex.ToString() + "}." + (c.SecondIndex - 1).ToString();
                if_node.AppendChild(param_node2);
                prop_def_node.AppendChild(if_node);
                prop_node.AppendChild(prop_def_node);
                code_node.AppendChild(prop_node);
            }

            code_doc.Save(ProfilesFolder + ProfileName + @"\" + Functional_filename);


            //file in functional folder: definition
            Functional_filename = "def_SCU_" + ProfileName + " - Functional.xml";
            // The functional definition template is in the template's own functional subfolder and
            // is copied under a name built from ProfileName.
            System.IO.File.Copy(profilepath + "SCU Profile - Functional" + @"\" + "def_SCU_Profile - Functional.xml", ProfilePath_Functional + @"\" + Functional_filename, true);

            XmlDocument Functional_doc = new XmlDocument();
            Functional_doc.Load(ProfilePath_Functional + @"\" + Functional_filename);
            if (Functional_doc["Root"] == null)
                return;
            if (Functional_doc["Root"]["VisualItem"] == null)
                return;
            
            XmlNode Functional_node = Functional_doc["Root"]["VisualItem"];

            if (Functional_node.Attributes["Id"] == null)
                return;
            // The functional element gets the identifier with _Functional appended and the same
            // display name as the definition.
            Functional_node.Attributes["Id"].Value = identifier + "_Functional";

            if (Functional_node.Attributes["DisplayName"] == null)
                return;
            Functional_node.Attributes["DisplayName"].Value = tmp;

            if (Functional_node["Children"] == null)
                return;

            Functional_node = Functional_node["Children"];

            int axix_cntr = 0;

            // Adds one axis child per parsed axis at RelativeX 0.5, stacked at RelativeY 1.09,
            // 1.19 and 1.29 for the first three; a fourth or later axis gets the attribute with no
            // value. No default axis is added here when Axes is empty.
            foreach (Axis ax_it in Axes)
            {
                axix_cntr++;
                XmlNode fun_e = Functional_doc.CreateNode(XmlNodeType.Element, "Child", "");
                XmlAttribute fun_e_id = Functional_doc.CreateAttribute("Id");
                fun_e_id.Value = "IDCH_Axis" + axix_cntr.ToString();
                XmlAttribute fun_e_lib = Functional_doc.CreateAttribute("LibraryObjectId");
                if (ax_it.Instance == 0)
                    fun_e_lib.Value = "ID_Profile_Axis_functional";
                else
                    fun_e_lib.Value = "ID_Profile_Axis" + ax_it.Instance.ToString() + "_functional";
                fun_e.Attributes.Append(fun_e_id);
                fun_e.Attributes.Append(fun_e_lib);
                XmlNode fun_e_pos = Functional_doc.CreateNode(XmlNodeType.Element, "Position", "");
                XmlAttribute fun_e_pos_x = Functional_doc.CreateAttribute("RelativeX");
                fun_e_pos_x.Value = "0.5";
                fun_e_pos.Attributes.Append(fun_e_pos_x);
                XmlAttribute fun_e_pos_y = Functional_doc.CreateAttribute("RelativeY");
                switch (axix_cntr)
                {
                    case 1: fun_e_pos_y.Value = "1.09";
                        break;
                    case 2: fun_e_pos_y.Value = "1.19";
                        break;
                    case 3: fun_e_pos_y.Value = "1.29";
                        break;
                }
                fun_e_pos.Attributes.Append(fun_e_pos_y);
                fun_e.AppendChild(fun_e_pos);
                Functional_node.AppendChild(fun_e);
            }

           // The Child elements just added are not ChildrenArray, so this loop only touches the
           // template's connector arrays.
           foreach (XmlNode node_it in Functional_node.ChildNodes)
            {
                if (node_it.Name == "ChildrenArray")
                {
                    // Number is set to the input count, then three indexed overrides are added for
                    // each input K: connector id InputK, signal label K and the connector's label
                    // text. Number and OverrideProperties must exist on this array.
                    if (node_it.Attributes["Id"].Value == "IDCHA_Input_Connectors_1")
                    {
                        node_it.Attributes["Number"].Value = Connectors.FindAll(item => item.Input == true).Count().ToString();
                        si_param_id = 0;
                        foreach (Connector c in Connectors.FindAll(item => item.Input == true))
                        {
                            si_param_id++;
                            XmlNode tmp_3 = Functional_doc.CreateNode(XmlNodeType.Element, "Property", "");
                            XmlAttribute tmp_4 = Functional_doc.CreateAttribute("Id");
                            tmp_4.Value = "IDP_Connector_Id";
                            tmp_3.Attributes.Append(tmp_4);
                            XmlAttribute tmp_4_1 = Functional_doc.CreateAttribute("Index");
                            tmp_4_1.Value = si_param_id.ToString();
                            tmp_3.Attributes.Append(tmp_4_1);

                            tmp_3.InnerText = "Input" + si_param_id.ToString();
                            node_it["OverrideProperties"].AppendChild(tmp_3);
                        }
                        si_param_id = 0;
                        foreach (Connector c in Connectors.FindAll(item => item.Input == true))
                        {
                            si_param_id++;
                            XmlNode tmp_3 = Functional_doc.CreateNode(XmlNodeType.Element, "Property", "");
                            XmlAttribute tmp_4 = Functional_doc.CreateAttribute("Id");
                            tmp_4.Value = "IDP_Signal_Label";
                            tmp_3.Attributes.Append(tmp_4);
                            XmlAttribute tmp_4_1 = Functional_doc.CreateAttribute("Index");
                            tmp_4_1.Value = si_param_id.ToString();
                            tmp_3.Attributes.Append(tmp_4_1);

                            tmp_3.InnerText = si_param_id.ToString();
                            node_it["OverrideProperties"].AppendChild(tmp_3);
                        }
                        si_param_id = 0;
                        foreach (Connector c in Connectors.FindAll(item => item.Input == true))
                        {
                            si_param_id++;
                            XmlNode tmp_3 = Functional_doc.CreateNode(XmlNodeType.Element, "Property", "");
                            XmlAttribute tmp_4 = Functional_doc.CreateAttribute("Id");
                            tmp_4.Value = "IDP_LabelText";
                            tmp_3.Attributes.Append(tmp_4);
                            XmlAttribute tmp_4_1 = Functional_doc.CreateAttribute("Index");
                            tmp_4_1.Value = si_param_id.ToString();
                            tmp_3.Attributes.Append(tmp_4_1);
                            tmp_3.InnerText = c.Label;
                            node_it["OverrideProperties"].AppendChild(tmp_3);
                            
                        }
                    }

                    // Outputs get the same three overrides, plus IDP_Preset_Symbol_Address naming
                    // the K-th preset property written into code.xml.
                    if (node_it.Attributes["Id"].Value == "IDCHA_Output_Connectors_1")
                    {
                        node_it.Attributes["Number"].Value = Connectors.FindAll(item => item.Input != true).Count().ToString();
                        si_param_id = 0;
                        foreach (Connector c in Connectors.FindAll(item => item.Input != true))
                        {
                            si_param_id++;
                            XmlNode tmp_3 = Functional_doc.CreateNode(XmlNodeType.Element, "Property", "");
                            XmlAttribute tmp_4 = Functional_doc.CreateAttribute("Id");
                            tmp_4.Value = "IDP_Connector_Id";
                            tmp_3.Attributes.Append(tmp_4);
                            XmlAttribute tmp_4_1 = Functional_doc.CreateAttribute("Index");
                            tmp_4_1.Value = si_param_id.ToString();
                            tmp_3.Attributes.Append(tmp_4_1);
                            tmp_3.InnerText = "Output" + si_param_id.ToString();
                            node_it["OverrideProperties"].AppendChild(tmp_3);
                        }
                        si_param_id = 0;
                        foreach (Connector c in Connectors.FindAll(item => item.Input != true))
                        {
                            si_param_id++;
                            XmlNode tmp_3 = Functional_doc.CreateNode(XmlNodeType.Element, "Property", "");
                            XmlAttribute tmp_4 = Functional_doc.CreateAttribute("Id");
                            tmp_4.Value = "IDP_Signal_Label";
                            tmp_3.Attributes.Append(tmp_4);
                            XmlAttribute tmp_4_1 = Functional_doc.CreateAttribute("Index");
                            tmp_4_1.Value = si_param_id.ToString();
                            tmp_3.Attributes.Append(tmp_4_1);

                            tmp_3.InnerText = si_param_id.ToString();
                            node_it["OverrideProperties"].AppendChild(tmp_3);
                        }
                        si_param_id = 0;
                        foreach (Connector c in Connectors.FindAll(item => item.Input != true))
                        {
                            si_param_id++;
                            XmlNode tmp_3 = Functional_doc.CreateNode(XmlNodeType.Element, "Property", "");
                            XmlAttribute tmp_4 = Functional_doc.CreateAttribute("Id");
                            tmp_4.Value = "IDP_LabelText";
                            tmp_3.Attributes.Append(tmp_4);
                            XmlAttribute tmp_4_1 = Functional_doc.CreateAttribute("Index");
                            tmp_4_1.Value = si_param_id.ToString();
                            tmp_3.Attributes.Append(tmp_4_1);
                            tmp_3.InnerText = c.Label;
                            node_it["OverrideProperties"].AppendChild(tmp_3);

                        }
                        si_param_id = 0;
                        foreach (Connector c in Connectors.FindAll(item => item.Input != true))
                        {
                            si_param_id++;
                            XmlNode tmp_3 = Functional_doc.CreateNode(XmlNodeType.Element, "Property", "");
                            XmlAttribute tmp_4 = Functional_doc.CreateAttribute("Id");
                            tmp_4.Value = "IDP_Preset_Symbol_Address";
                            tmp_3.Attributes.Append(tmp_4);
                            XmlAttribute tmp_4_1 = Functional_doc.CreateAttribute("Index");
                            tmp_4_1.Value = si_param_id.ToString();
                            tmp_3.Attributes.Append(tmp_4_1);

                            tmp_3.InnerText = "IDP_Preset_Symbol_Address_" + si_param_id.ToString();
                            node_it["OverrideProperties"].AppendChild(tmp_3);
                        }
                    }
                }
            }

            Functional_doc.Save(ProfilePath_Functional + @"\" + Functional_filename);

            // Written last, and only when a new combination was added, so any earlier return
            // leaves the device file unchanged.
            if (!AlreadyExists) devdoc.Save(DeviceXmlFile);

            // Reached only after every step has completed and every file has been saved.
            DiMessageHelper.ShowMessage("Import Successful!");
        }
    }
}
