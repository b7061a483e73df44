/*
 * Loads, converts and checks the binary configuration data of connected devices, and opens the
 * Windows Forms dialogs that edit or export it, either inside a host or standalone through Main.
 * Buffers arrive through the Save methods, or Init and ReadProject read them from loose files or
 * packages. They are marshalled into fixed-layout structs, kept beside backup and original copies,
 * and sealed with table-driven CRCs. Much of the state is static, including the Config flags that
 * PreConfig reads from beside the executable, so all instances share it. A run stores buffers,
 * then calls a Do or Start method that loads descriptions and the encoder table and shows the
 * dialog. It ends in FinalizeRequest or Dispose, which save the window geometry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using smx100_cfg;
using static ConnectionClassLibrary.ConnectionConfig;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using SimplePackage;
using System.Runtime.InteropServices;
using TocExtractor;
using System.Reflection;
using AlneZo;
using smx_cfg;
using LibSMXReport;
using ConnectionClassLibrary;
using System.Xml;
using System.Xml.Schema;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using Diagnosis;
using Buffer_Manipulation = System.Buffer;

namespace SMXDeviceInterface
{
    /// <summary>
    /// Driving tool for trusted devices like SMXCOM, SMXCOM100
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("7519510D-84C1-4EBE-A688-65A1586E49F6")]
    [ComVisible(true)]
    public  class Device : SMXInterface, IDisposable
    {
        /// <summary>
        /// FinalizeRequest calls OnCloseDialog on this object; while it is null, no notification is
        /// sent. SetDeviceEvent assigns it, and nothing in this class clears it again.
        /// </summary>
        public DeviceEvent Device_event;        //< Gives back some news!
        public XmlDocument PMTExportTemplate;
        public XmlDocument PMTExportLayout;
        public string ExportPath;
        public string ExportPathTemp;
        /// <summary>
        /// Backing field of CompilationHelper. The getter never hands out this object itself, only
        /// the StaticInstance it reports.
        /// </summary>
        private ICompilationHelper _compilationHelper;

        /// <summary>
        /// The encoder combinations of the axis configuration library (a stand-in, see
        /// stubs/dllAxisCfg).
        /// </summary>
        public static int GetEncCombinationTable(ref Config.IF_ENC_COMB_TABLE table)
        {
            // Fills the fixed-size encoder combination table from the axis configuration library.
            // m_CombRecords always gets MAX_ENC_COMBINATIONS slots. Only the first
            // m_NbrOfCombinations are filled, which is the smaller of the library count and that
            // maximum, so a list one entry longer than the maximum loses its last entry. Unused
            // slots keep their default value. The copy happens whatever the library reports, and
            // its return code is passed back unchanged for GetEncoderTable, which accepts only 1.
            dllAxisCfg.AxisCfgLibrary.Combination[] combinations;
            int result = dllAxisCfg.AxisCfgLibrary.GetEncCombinationTable(out combinations);
            table.m_CombRecords = new Config.IF_ENC_COMB_RECORD[Config.MAX_ENC_COMBINATIONS];
            table.m_NbrOfCombinations = Math.Min(combinations.Length, Config.MAX_ENC_COMBINATIONS);
            for (int i = 0; i < table.m_NbrOfCombinations; i++)
            {
                table.m_CombRecords[i].m_AxisCfgID = combinations[i].AxisCfgId;
                table.m_CombRecords[i].m_EncA = combinations[i].EncoderA;
                table.m_CombRecords[i].m_EncB = combinations[i].EncoderB;
            }
            return result;
        }

        /// <summary>
        /// Returns the StaticInstance of the assigned helper, or null when none has been set.
        /// ShowExportDialog and InitializeExportXmlDescriptions call into the result without a null
        /// check, so a helper must be assigned before either of them runs.
        /// </summary>
        public ICompilationHelper CompilationHelper
        {
            get
            {
                return _compilationHelper != null ? _compilationHelper.StaticInstance() : null;
            }
            set
            {
                _compilationHelper = value;
            }
        }
        /// <summary>
        /// The value lives in the application settings rather than in the object, so every Device
        /// in the process reads and writes one shared value. It reaches disk only when
        /// Settings.Default.Save runs, which FinalizeRequest and Dispose both do.
        /// </summary>
        public int languageID  {
                get { return SMXDeviceInterface.Properties.Settings.Default.iLanguage; }
                set {SMXDeviceInterface.Properties.Settings.Default.iLanguage = value ; } 
            }
        /// <summary>
        /// The start methods treat an empty InnerXml as "no project description yet" and build the
        /// PEX template only then. Once this document holds content, it survives later starts. With
        /// XmlResolver null, documents loaded into it do not fetch external resources.
        /// </summary>
        public XmlDocument peXml = new XmlDocument { XmlResolver = null }; //< peXml header extra
        /// <summary>
        /// This is the device-type descriptor document. The start methods,
        /// InitializeDeviceTypeXmlDescriptions and Init all reload it, and each Load replaces the
        /// previous content, so the last load that runs decides which description is in use.
        /// </summary>
        public XmlDocument SMXDeviceInterface_pmt_xml_org;
        public XmlDocument SMXDeviceInterface_pmt_xml_export;
       
        public Description Description = new Description();

        /// <summary>
        /// inputFilename is the document that Init and ReadProject read. The start methods derive
        /// outputFilename from it: the same folder and base name with a .peXML extension. For
        /// example, C:\Work\Line1.cfd gives C:\Work\Line1.peXML, and an empty name first becomes
        /// Untitled and gives Untitled.peXML.
        /// </summary>
        public string inputFilename = "";
        public string outputFilename = "";
        public string DeviceId { get; private set; }
        public string PMTPath {get;set;}

        /// <summary>
        /// This reader over Cfg is rebuilt by the parsing config Save methods,
        /// DoBinaryOperationModular and Init after they store bytes, and it is set to null when
        /// they clear Cfg. SaveConfig with data, and the raw 2508-byte path of SaveConfigCompact,
        /// leave it untouched.
        /// </summary>
        public BinFileHandler binfilehandler;
        /// <summary>
        /// Compact-layout view of Cfg, parsed by SaveConfigCompact and SaveConfigDCS. It is static,
        /// like the other static structs and buffers of this class, so every Device instance shares
        /// it and loading a second device overwrites what the first one sees.
        /// </summary>
        public static SMXTransfer_TYP SMX;

        /// <summary>
        /// SMX100 is the modular-layout view parsed from Cfg by SaveConfigModular and
        /// DoBinaryOperationModular. SMX100_Prog is parsed from the program bytes by SaveProg.
        /// </summary>
        public static SMX_PARAM1_TYP SMX100;
        public static SMX_PARAM2_TYP SMX100_Prog;
        /// <summary>
        /// Zero means no vendor is set. PexmlLoadExtra takes the VendorID attribute only while the
        /// value is still zero, and Init resets it to zero before loading so that the project's own
        /// value can be picked up.
        /// </summary>
        public int VendorID=0;


         public Dictionary<string, ClassID_Def> ClassId_Definitions = new Dictionary<string, ClassID_Def>();
        /// <summary>
        /// Static table-of-contents tree, replaced on every loadTOCReportGenerator call. The
        /// ReportGen instance that was filled during the same read stays beside it.
        /// </summary>
        public static TocHead TOC;
        public ReportGenerator ReportGen;
        public string IPAdr="";
        public string RPC_DllPath="";
        public string Emulator_DllPath = "";
        public bool ForceClose=false;

        /// <summary>
        /// Each working array has an Org twin. The Save methods fill both with independent copies
        /// of the same bytes, so edits to the working array leave the Org array as it was loaded.
        /// When a PRF, PDF or SMF input has a zero General_flags, the working array stays null and
        /// the Org array keeps whatever it held before.
        /// </summary>
        public byte[] PRF=null, OrgPRF=null;
        public byte[] SMF=null, OrgSMF=null;
        public byte[] PDF = null, OrgPDF = null;
        public byte[] NetworkConfig = null;
        public byte[] ExportBuffer = null;
        /// <summary>
        /// ConfigBuffer holds the last configuration passed to a Save method, or the one chosen by
        /// ShowExportDialog, at the caller's length. Cfg is the sized working copy made from it.
        /// loadTOCReportGenerator and DoBinaryOperationModular read ConfigBuffer, so it must be
        /// stored before they run.
        /// </summary>
        public byte[] ConfigBuffer = null;
        public byte[] ProgBuffer = null;
        public byte[] ValidationReport = null;
        public string ValidationReportFileName="";
        public byte[] ExportReport = null;
        public string ExportReportFileName ="";
        public byte[] PMTValidationReport = null;
        public string PMTValidationReportFileName="";
        public string PMTCompleteReportFileName="";
        /// <summary>
        /// This initializer calls DynEnums.ValueOf while the constructor runs. Main loads the
        /// dynamic definitions before it creates its Device.
        /// </summary>
        public int Device_Type=DynEnums.ValueOf("Connected_Device_Type.Unknown", null);
        /// <summary>
        /// Init parses each working table and its Ori twin from the same bytes with separate
        /// PtrToStructure calls, so each is its own object. Init and FinalizeRequest set all four
        /// back to null.
        /// </summary>
        public  PMT_CRC_Compact CRC_Table_Compact=null;
        public  PMT_CRC_Compact OriCRC_Table_Compact = null;
        public  PMT_CRC_Modular CRC_Table_Modular = null;
        public  PMT_CRC_Modular OriCRC_Table_Modular = null;
        /// <summary>
        /// Set by Init from a package .IMG entry; Init does not clear it beforehand.
        /// </summary>
        public Image PictureBoxImage=null;
        public FunctionBlockEvent BlockEventHandler=null;
        /// <summary>
        /// AddFunctionBlock forwards every block to each control in this list. Nothing in this
        /// class adds entries to it.
        /// </summary>
        public List<DiagnosisControl> DiagControls = new List<DiagnosisControl>();
        public bool ActiveFunctionBlock = false;
        public bool IsConfigLoaded=false;
        /// <summary>
        /// IsValuesLocked and PasswordHash are set together when a package holds a .PSW entry. The
        /// hash is that entry's bytes read as ASCII text.
        /// </summary>
        public bool IsValuesLocked = false;
        public string PasswordHash="";
        public bool DataIsDirty = false;
        public UInt32 DeviceSerialNumber = 0;
        public bool Freez = false;
        public UInt32 TOCCRC = 0;
        /// <summary>
        /// Only Main sets this flag in this class. When it is true, ShowDialog and ShowExportDialog
        /// run the form with Application.Run, which blocks until the form closes, and then call
        /// FinalizeRequest themselves.
        /// </summary>
        public bool Standalone = false;
        public static bool DebugMode = false;
        public static int ConfigVendorID=0;
        /// <summary>
        /// This object is reused. The _Ex start methods copy their fields into it in place rather
        /// than replacing it, so any field the _Ex parameters do not carry keeps its value from an
        /// earlier start.
        /// </summary>
        public  StartupParameters StartupParameter = new StartupParameters();
        /// <summary>
        /// Non-null after any _Ex start. StartDeviceInterfacePrivate reads its allowVarConfigSize
        /// to decide whether the caller's Data_length wins over the size derived from the device
        /// type.
        /// </summary>
        public  StartupParameters_Ex StartupParameter_Ex = null;
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="deviceId">Device id string</param>
        public Device(string deviceId)
        {
            // Only the id is stored. It is passed to every DynEnums.ValueOf lookup and to the
            // forms, and the private setter keeps it fixed for the object's life. Main constructs
            // with null.
            DeviceId = deviceId;
        }
        public SCPAxisParameters SCPAxisParameters=new SCPAxisParameters();
        /// <summary>
        /// These working configuration bytes are shared by all instances. BakCfg is a copy taken
        /// whenever Cfg is stored from parsed data. OrgCfg holds the original from an _ORI file or
        /// package entry, or a copy of Cfg in Export and SafePMT mode. Init clears Cfg, OrgCfg and
        /// CfgExport before it loads.
        /// </summary>
        public static byte[] Cfg=null;
        public static byte[] CfgExport = null;
        public static byte[] BakCfg = null;
        public static byte[] OrgCfg = null;
        /// <summary>
        /// True after SaveConfig stores bytes without parsing them into a struct. The parsing Save
        /// methods set it back to false.
        /// </summary>
        public static bool UnknownStruct = false;
        public static bool IsLocked = false;
        /// <summary>
        /// GetEncoderTable fills this table in place, and each call overwrites the previous
        /// content.
        /// </summary>
        public static Config.IF_ENC_COMB_TABLE encCombTable = new Config.IF_ENC_COMB_TABLE();
        /// <summary>
        /// Shared export form. ReadProject and Init check its PCradioButton when a package is
        /// opened. When a password is needed, they also check EPcheckBox and copy each tried
        /// password into CPasstextBox and PasstextBox.
        /// </summary>
        public static ExportForm Exp = new ExportForm();
        public static Version Ver = new Version();
        /// <summary>
        /// ShowDialog creates mform; FinalizeRequest reads its geometry, closes it and sets the
        /// field back to null. mExportForm is replaced on every ShowExportDialog call, and the
        /// previous form is disposed first.
        /// </summary>
        public DialogForm mform=null;
        public ExportDialogForm mExportForm = null;
        public string Xml_DescriptorFile="";
        public int Data_length = 0;
        public OEM_COM_INTERFACE_ARG m_OemComIfArg = new OEM_COM_INTERFACE_ARG();
        public bool AnalogFunctions = true;

        public void SetDeviceEvent(DeviceEvent DE)
        { Device_event = DE; }


        ~Device()
        {
        }

        /// <summary>
        /// Runs FinalizeRequest, which records and closes any open dialog and raises the close
        /// event. It then saves the settings a second time and forces a garbage collection.
        /// FinalizeRequest reads mform's size before closing it, so calling Dispose while the
        /// dialog still exists keeps its last geometry. After a standalone run, mform is already
        /// null, so only the save and the event repeat.
        /// </summary>
        public void Dispose()
        {
            FinalizeRequest();
            SMXDeviceInterface.Properties.Settings.Default.Save();
            GC.Collect();
        }
        /// <summary> Ermittlung der Programmversion des Controlls.
        /// Revision.Newscript.Newexport.Newvariant</summary>
        /// <returns>Programmversion</returns>
        public string GetProgramVersion()
        {
            // Reports the version of the assembly that contains this class, not of the host
            // executable, as four dot-separated numbers such as 2.1.0.0.
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        public  void SetRPCDllPath(string RPCDllPath)
        {
            RPC_DllPath=RPCDllPath;
        }
        public void SetIPAddress(string IPAddressParam)
        {   
            // The stored address is cleared first, so a string that does not parse leaves it empty
            // rather than keeping an older value. On success the normalised text is stored; for
            // example, "1" parses to 0.0.0.1. IPv6 text is accepted as well.
            this.IPAdr = "";
	        IPAddress dwIPAddress; 
	        if(IPAddress.TryParse(IPAddressParam,out dwIPAddress))
	        {
		        this.IPAdr = dwIPAddress.ToString();
	        }
        }
        public  void SetOEMParameters(OEM_COM_INTERFACE_ARG OemComIfArg)
        {
            m_OemComIfArg = OemComIfArg;
        }

        public void AddFunctionBlock(FunctionBlockStruct FB)
        {
            // Forwards the block to every diagnosis control in list order. With an empty list the
            // call has no effect.
            foreach (DiagnosisControl DiagControl in DiagControls)
                DiagControl.AddFunctionBlock(FB);
            
        }


        #region Binary Management

        /// <summary>
        /// Clears PRF before parsing, so a failure or a zero General_flags leaves PRF null while
        /// OrgPRF keeps its previous content. The input is marshalled as a PRF_Transfer_Typ, so it
        /// must be at least that struct's size. The result is true unless an exception occurs, so
        /// true alone does not mean a table was stored.
        /// </summary>
        public  bool SavePRF(byte[] bArray)
        {
            PRF = null;
            try
            {
                // Pinning gives the byte array a fixed address for PtrToStructure. The handle can
                // be freed at once because PtrToStructure returns a separate managed object.
                GCHandle h = GCHandle.Alloc(bArray, GCHandleType.Pinned);
                PRF_Transfer_Typ PRF_Struct = (PRF_Transfer_Typ)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(PRF_Transfer_Typ)));
                h.Free();

                if ((uint)PRF_Struct.PositionTables.General_flags!=0)
                {
                    PRF = new byte[bArray.Length];
                    OrgPRF = new byte[bArray.Length];
                    bArray.CopyTo(OrgPRF, 0);
                    // SetCRC_PRF rewrites CRC_PositionTable and CRC_Frame inside OrgPRF before it
                    // is copied to PRF. Both arrays therefore carry freshly computed CRCs, not
                    // those in the input.
                    SetCRC_PRF(ref OrgPRF);
                    OrgPRF.CopyTo(PRF, 0);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Stores the bytes in the same PRF and OrgPRF pair as SavePRF, but without the
        /// General_flags test or any CRC update. With a null input, ProbeArray stays null, its
        /// Length access throws, and the call returns false with PRF null.
        /// </summary>
        public bool SaveSPM(byte[] bArray)
        {
            PRF = null;
            try
            {
                byte[] ProbeArray = null;
                if (bArray != null)
                {
                    ProbeArray = new byte[bArray.Length];
                    for (int x = 0; x < bArray.Length; x++) ProbeArray[x] = bArray[x];
                }
                PRF = new byte[ProbeArray.Length];
                OrgPRF = new byte[ProbeArray.Length];
                ProbeArray.CopyTo(OrgPRF, 0);
                OrgPRF.CopyTo(PRF, 0);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors SavePRF for the PDF pair. PDF is cleared first, the bytes are parsed as
        /// PDF_Transfer_Typ, and both copies are stored only when PDFTable.General_flags is
        /// non-zero. The result is true unless an exception occurs.
        /// </summary>
        public bool SavePDF(byte[] bArray)
        {
            PDF = null;
            try
            {

                byte[] ProbeArray = null;
                if (bArray != null)
                {
                    ProbeArray = new byte[bArray.Length];
                    for (int x = 0; x < bArray.Length; x++) ProbeArray[x] = bArray[x];
                }
                GCHandle h = GCHandle.Alloc(ProbeArray, GCHandleType.Pinned);
                PDF_Transfer_Typ PDF_Struct = (PDF_Transfer_Typ)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(PDF_Transfer_Typ)));
                h.Free();

                if ((uint)PDF_Struct.PDFTable.General_flags != 0)
                {
                    PDF = new byte[ProbeArray.Length];
                    OrgPDF = new byte[ProbeArray.Length];
                    ProbeArray.CopyTo(OrgPDF, 0);
                    // SetCRC_PDF recomputes CRC_PDFTable and CRC_Frame inside OrgPDF, and PDF is
                    // copied from it afterwards, so both carry the new CRCs.
                    SetCRC_PDF(ref OrgPDF);
                    OrgPDF.CopyTo(PDF, 0);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Stores an independent copy of the network configuration. A null input throws on the
        /// Length access and returns false, leaving NetworkConfig null.
        /// </summary>
        public  bool SaveConfigNetwork(byte[] bArray)
        {
            NetworkConfig = null;
            try
            {
                NetworkConfig = new byte[bArray.Length];
                bArray.CopyTo(NetworkConfig, 0);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Converts the program-side SMF layout into the packed layout used by SaveSMF with
        /// Reconstruct set. The first 208 bytes are copied unchanged. The cells follow row by row
        /// with Anzahl_X bytes per row, so the result is 208 + Anzahl_X * Anzahl_Y bytes long; with
        /// Anzahl_X 3 and Anzahl_Y 2, that is 214 bytes.
        /// </summary>
        private byte[] ReconstructSMF_Prog2Device (byte[] bArray)
        {
            GCHandle h = GCHandle.Alloc(bArray, GCHandleType.Pinned);
            SMF_Transfer_Typ SMF_Struct = (SMF_Transfer_Typ)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SMF_Transfer_Typ)));
            h.Free();
            int size = 208 + SMF_Struct.Anzahl_Y * SMF_Struct.Anzahl_X;
            byte[] DeviceBuffer = new byte[size];
            Buffer.BlockCopy(bArray, 0, DeviceBuffer, 0, 208);

            for (int y = 0; y < SMF_Struct.Anzahl_Y; y++)
            {
                for (int x = 0; x < SMF_Struct.Anzahl_X; x++)
                {
                    // Cellvalue keeps each x column in a 128-byte stride, indexed by x * 128 + y,
                    // while the result packs rows. With Anzahl_X 3, the cell at x 2, y 1 is read
                    // from Cellvalue[257] and written to 208 + 2 + 3 * 1 = 213.
                    DeviceBuffer[208 + x + SMF_Struct.Anzahl_X * y] = SMF_Struct.Cellvalue[(x * 128) + y];
                }
            }
            return DeviceBuffer;
        }

        /// <summary>
        /// Inverse of ReconstructSMF_Prog2Device. It spreads the packed cells back into a buffer of
        /// the full SMF_Transfer_Typ size, with the first 208 bytes copied unchanged. Positions
        /// outside the Anzahl_X by Anzahl_Y area stay zero.
        /// </summary>
        public byte[] ReconstructSMF_Device2Prog(byte[] bArray)
        {

            // This local hides the ProgBuffer field, so the field is not changed here.
            byte[] ProgBuffer = new byte[Marshal.SizeOf(typeof(SMF_Transfer_Typ))];
            Buffer.BlockCopy(bArray, 0, ProgBuffer, 0, 208);
            GCHandle h = GCHandle.Alloc(bArray, GCHandleType.Pinned);
            SMF_Transfer_Typ SMF_Struct = new SMF_Transfer_Typ();
            SMF_Struct = (SMF_Transfer_Typ)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SMF_Transfer_Typ)));
            h.Free();
            int size = 208 + SMF_Struct.Anzahl_Y * SMF_Struct.Anzahl_X;
            for (int y = 0; y < SMF_Struct.Anzahl_Y; y++)
            {
                for (int x = 0; x < SMF_Struct.Anzahl_X; x++)
                {
                    // Same mapping in reverse. With Anzahl_X 3, the packed byte at 208 + 2 + 3 * 1
                    // = 213 goes to 208 + 2 * 128 + 1 = 465.
                    ProgBuffer[208 + (x * 128) + y] = bArray[208 + x + SMF_Struct.Anzahl_X * y];
                }
            }
            return ProgBuffer;
        }

        /// <summary>
        /// Returns a new array of length elements starting at index. Array.Copy throws when index
        /// plus length runs past the source, for example index 8 and length 4 on a 10-element
        /// array.
        /// </summary>
        public static T[] SubArray<T>(T[] data, int index, int length)
        {
            T[] tmp = new T[length];
            Array.Copy(data, index, tmp, 0, length);
            return tmp;
        }


        /// <summary>
        /// Clears SMF and reads only the SMF_Frame_Typ header to test General_flags. When the flags
        /// are zero, nothing is stored: SMF stays null and OrgSMF is unchanged, yet the call still
        /// returns true. With Reconstruct set, the bytes are first converted to the packed layout;
        /// otherwise they are stored as given. Init always passes false.
        /// </summary>
        public bool SaveSMF(byte[] bArray, bool Reconstruct = false)
        {
            SMF = null;
            try
            {
                GCHandle h = GCHandle.Alloc(bArray, GCHandleType.Pinned);
                SMF_Frame_Typ SMF_Struct = (SMF_Frame_Typ)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SMF_Frame_Typ)));
                h.Free();

                if ((uint)SMF_Struct.General_flags != 0)
                {
                    // This local hides the ExportBuffer field, which the method leaves as it was.
                    byte[] ExportBuffer =null;
                    if (Reconstruct)
                    {
                        ExportBuffer = ReconstructSMF_Prog2Device (bArray);
                    }

                    else
                    {
                        ExportBuffer = new byte[bArray.Length];
                        bArray.CopyTo(ExportBuffer, 0);
                    }

                    SMF = new byte[ExportBuffer.Length];
                    OrgSMF = new byte[ExportBuffer.Length];
                    ExportBuffer.CopyTo(SMF,0);
                    ExportBuffer.CopyTo(OrgSMF, 0);

                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces SCPAxisParameters with an object marshalled from a copy of the input. Null
        /// returns false and keeps the previous parameters. The input must hold at least the
        /// marshalled size of that type.
        /// </summary>
        public  bool SaveSCPAxisParameters(byte[] bArray)
        {
            try
            {
                byte[] ProbeArray = null;
                if (bArray != null)
                {
                    ProbeArray = new byte[bArray.Length];
                    for (int x = 0; x < bArray.Length; x++) ProbeArray[x] = bArray[x];
                    GCHandle h = GCHandle.Alloc(ProbeArray, GCHandleType.Pinned);

                    SCPAxisParameters = (SCPAxisParameters)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SCPAxisParameters)));
                    h.Free();
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps a private copy of the export configuration, or null when given null. Both cases
        /// return true, so only an exception reports false.
        /// </summary>
        public  bool SaveConfigExport(byte[] bArray)
        {
            try
            {
                ExportBuffer = null;
                if (bArray != null)
                {

                    ExportBuffer = new byte[bArray.Length];
                    for (int x = 0; x < bArray.Length; x++) ExportBuffer[x] = bArray[x];
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the bytes unparsed: Cfg and BakCfg become copies at the input's own length, and
        /// UnknownStruct records that no struct view exists, while SMX and binfilehandler keep
        /// their previous state. A null input clears Cfg, BakCfg and binfilehandler and resets SMX
        /// instead. Both cases return true.
        /// </summary>
        public  bool SaveConfig(byte[] bArray)
        {
            try
            {
                ConfigBuffer = null;
                if (bArray != null)
                {
                    ConfigBuffer = new byte[bArray.Length];
                    for (int x = 0; x < bArray.Length; x++) ConfigBuffer[x] = bArray[x];
                }

                if (ConfigBuffer != null)
                {

                    Cfg = new byte[ConfigBuffer.Length];
                    BakCfg = new byte[Cfg.Length];
                    ConfigBuffer.CopyTo(Cfg, 0);
                    Cfg.CopyTo(BakCfg, 0);
                    UnknownStruct = true;
                    IsConfigLoaded = true;
                }
                else
                {
                    // Null branch: the configuration is cleared and IsConfigLoaded drops to false,
                    // yet the call still reports true.
                    SMX = new SMXTransfer_TYP();
                    binfilehandler = null;
                    Cfg = null;
                    BakCfg = null;
                    IsConfigLoaded = false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores a compact configuration. The input is copied into ConfigBuffer at its own length,
        /// then into Cfg and BakCfg at a fixed size, and parsed into SMX and a new binfilehandler.
        /// The call returns true unless an exception occurs; a null input clears the configuration
        /// and also returns true.
        /// </summary>
        public  bool SaveConfigCompact(byte[] bArray, bool exSCA=false)
        {
            // The size is a fixed byte count when exSCA is set, and the marshalled size of
            // SMXTransfer_TYP otherwise. Cfg and BakCfg always get this size, whatever the input
            // length.
            var SMXConfigBufferSize = exSCA ? 8692 : Marshal.SizeOf(typeof(SMXTransfer_TYP)); 
            try
            {
                ConfigBuffer = null;
                if (bArray != null)
                {
                    ConfigBuffer = new byte[bArray.Length];
                    bArray.CopyTo(ConfigBuffer, 0);
                    
                }

                // A 2508-byte input is kept as raw bytes: Cfg is replaced but not parsed, and
                // BakCfg, SMX, binfilehandler and UnknownStruct keep their earlier values. Every
                // other non-null length goes through this parsing branch.
                if ((ConfigBuffer != null) && (ConfigBuffer.Length != 2508))
                {
                    // The input is copied to the start of a buffer of the chosen size, so a
                    // shorter input is padded with zeros; 100 bytes copied into 8692 leave the
                    // last 8592 zero. A longer input makes CopyTo throw, and the catch returns
                    // false after ConfigBuffer and a fresh all-zero Cfg have already been
                    // assigned.
                    Cfg = new byte[SMXConfigBufferSize];
                    BakCfg = new byte[Cfg.Length];
                    ConfigBuffer.CopyTo(Cfg, 0);
                    Cfg.CopyTo(BakCfg, 0);

                    GCHandle k = GCHandle.Alloc(Cfg, GCHandleType.Pinned);
                    SMX = (SMXTransfer_TYP)(Marshal.PtrToStructure(k.AddrOfPinnedObject(), typeof(SMXTransfer_TYP)));
                    k.Free();
                    this.binfilehandler = new BinFileHandler(Cfg);
                    UnknownStruct =false;
                    IsConfigLoaded = true;
                }
                else if ((ConfigBuffer != null) && (ConfigBuffer.Length == 2508))
                {
                    Cfg = new byte[2508];
                    ConfigBuffer.CopyTo(Cfg, 0);
                    IsConfigLoaded = true;
                }
                else
                {
                    // For a null input, the compact struct is reset and Cfg, BakCfg and
                    // binfilehandler are cleared.
                    SMX = new SMXTransfer_TYP();
                    binfilehandler = null;
                    Cfg = null;
                    BakCfg = null;
                    IsConfigLoaded = false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same as SaveConfigCompact, but without the raw 2508-byte case and with a different exSCA
        /// size. Any non-null input is zero-padded to the chosen size, or rejected if longer, and
        /// parsed as SMXTransfer_TYP.
        /// </summary>
        public bool SaveConfigDCS(byte[] bArray, bool exSCA = false)
        {
            var SMXConfigBufferSize = exSCA ? 2008 : Marshal.SizeOf(typeof(SMXTransfer_TYP));

            try
            {
                ConfigBuffer = null;
                if (bArray != null)
                {
                    ConfigBuffer = new byte[bArray.Length];
                    bArray.CopyTo(ConfigBuffer, 0);

                }

                if ((ConfigBuffer != null))
                {
                    Cfg = new byte[SMXConfigBufferSize];
                    BakCfg = new byte[Cfg.Length];
                    ConfigBuffer.CopyTo(Cfg, 0);
                    Cfg.CopyTo(BakCfg, 0);

                    GCHandle k = GCHandle.Alloc(Cfg, GCHandleType.Pinned);
                    SMX = (SMXTransfer_TYP)(Marshal.PtrToStructure(k.AddrOfPinnedObject(), typeof(SMXTransfer_TYP)));
                    k.Free();
                    this.binfilehandler = new BinFileHandler(Cfg);
                    UnknownStruct = false;
                    IsConfigLoaded = true;
                }
                else
                {
                    SMX = new SMXTransfer_TYP();
                    binfilehandler = null;
                    Cfg = null;
                    BakCfg = null;
                    IsConfigLoaded = false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern for the modular layout. The buffer is sized by exSCA or by SMX_PARAM1_TYP,
        /// padded or rejected like the compact variant, and parsed into SMX100.
        /// DoBinaryOperationModular later repeats the copy from ConfigBuffer at the SMX_PARAM1_TYP
        /// size.
        /// </summary>
        public  bool SaveConfigModular(byte[] bArray, bool exSCA = false)
        {
            var SMXConfigBufferSize = exSCA ? 16884 : Marshal.SizeOf(typeof(SMX_PARAM1_TYP));
            try
            {
                ConfigBuffer = null;
                if (bArray != null)
                {
                    ConfigBuffer = new byte[bArray.Length];
                    bArray.CopyTo(ConfigBuffer, 0);
                   
                }

                if (ConfigBuffer != null)
                {
                    Cfg = new byte[SMXConfigBufferSize];
                    BakCfg = new byte[Cfg.Length];
                    ConfigBuffer.CopyTo(Cfg, 0);
                    Cfg.CopyTo(BakCfg, 0);
                    GCHandle h = GCHandle.Alloc(Cfg, GCHandleType.Pinned);
                    SMX100 = (SMX_PARAM1_TYP)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SMX_PARAM1_TYP)));
                    h.Free();
                    this.binfilehandler = new BinFileHandler(Cfg);
                    UnknownStruct = false;
                    IsConfigLoaded = true;
                }
                else
                {
                    SMX = new SMXTransfer_TYP();
                    binfilehandler = null;
                    Cfg = null;
                    BakCfg = null;
                    IsConfigLoaded = false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores program bytes for the modular layout and parses them into SMX100_Prog. A null
        /// input resets SMX100_Prog and also returns true.
        /// </summary>
        public  bool SaveProg(byte[] bArray)
        {
            try
            {
                // ProgBuffer keeps the caller's length, because DoBinaryOperationModular tests
                // that length; only the struct view below is padded.
                ProgBuffer = null;
                if (bArray != null)
                {
                    ProgBuffer = new byte[bArray.Length];
                    bArray.CopyTo(ProgBuffer, 0);
                }

                if (ProgBuffer != null)
                {
                    // The buffer is sized to SMX_PARAM2_TYP and filled from ProgBuffer.
                    // ProgBuffer must be no longer than that size, or the call
                    // returns false.
                    byte[] Buffer = new byte[Marshal.SizeOf(typeof(SMX_PARAM2_TYP))];
                    ProgBuffer.CopyTo(Buffer, 0);
                    GCHandle h = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
                    SMX100_Prog = (SMX_PARAM2_TYP)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SMX_PARAM2_TYP)));
                    h.Free();
                }
                else
                {
                    SMX100_Prog = new SMX_PARAM2_TYP();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region General

        /// <summary>
        /// Wraps the current process's main window in a NativeWindow, so it can be passed where an
        /// IWin32Window is expected. It returns null when the process reports no main window
        /// handle.
        /// </summary>
        public NativeWindow MainWindow()
        {
            Process CurrentProcess = Process.GetCurrentProcess();
            if (CurrentProcess == null)
                return null;
            IntPtr WindowHandle = CurrentProcess.MainWindowHandle;
            if (IntPtr.Zero == WindowHandle)
                return null;
            NativeWindow Window = new NativeWindow();
            Window.AssignHandle(WindowHandle);
            return Window;
        }

        /// <summary>
        /// Creates the editing dialog. Unless the form already reports itself finalized, its size,
        /// position, window state and top-most flag are restored from the application settings
        /// before it is shown. Device mode reads the Device-prefixed settings and every other mode
        /// the unprefixed ones, so the two kinds of window keep separate placements. The form is
        /// returned in every case, even when it was not shown.
        /// </summary>
        public DialogForm ShowDialog(bool isLibrary= false, ConnectClass connectClass=null)
        {
            mform = new DialogForm(this, DeviceId,connectClass,isLibrary);
            

            if (!mform.Finilized)
            {
                if (Config.FormCase == Config.ShowingCase.Device)
                {
                    // A stored zero means no value was ever saved, so the form keeps its designer
                    // default. The same test guards every geometry setting.
                    if (SMXDeviceInterface.Properties.Settings.Default.DeviceiHeight != 0)
                        mform.Height = SMXDeviceInterface.Properties.Settings.Default.DeviceiHeight;
                    if (SMXDeviceInterface.Properties.Settings.Default.DeviceiWidth != 0)
                        mform.Width = SMXDeviceInterface.Properties.Settings.Default.DeviceiWidth;
                    if (SMXDeviceInterface.Properties.Settings.Default.DeviceiTop != 0)
                    {
                        mform.Top = SMXDeviceInterface.Properties.Settings.Default.DeviceiTop;
                        // Windows Forms ignores Top and Left set before the first show unless
                        // StartPosition is Manual, so the position takes effect only together with
                        // this switch.
                        mform.StartPosition = FormStartPosition.Manual;
                    }
                    if (SMXDeviceInterface.Properties.Settings.Default.DeviceiLeft != 0)
                    {
                        mform.Left = SMXDeviceInterface.Properties.Settings.Default.DeviceiLeft;
                        mform.StartPosition = FormStartPosition.Manual;
                    }
                    // The setting holds the FormWindowState as a number. Zero is Normal, which is
                    // also the form's default, so only Minimized and Maximized are applied here,
                    // and FinalizeRequest never stores Minimized.
                    if (SMXDeviceInterface.Properties.Settings.Default.DevicebWindowsState != 0)
                        mform.WindowState = (FormWindowState)(int)SMXDeviceInterface.Properties.Settings.Default.DevicebWindowsState;
                    mform.OnTop = SMXDeviceInterface.Properties.Settings.Default.DevicebTopMost;
                }
                else
                {
                    if (SMXDeviceInterface.Properties.Settings.Default.iHeight != 0)
                        mform.Height = SMXDeviceInterface.Properties.Settings.Default.iHeight;
                    if (SMXDeviceInterface.Properties.Settings.Default.iWidth != 0)
                        mform.Width = SMXDeviceInterface.Properties.Settings.Default.iWidth;
                    if (SMXDeviceInterface.Properties.Settings.Default.iTop != 0)
                    {
                        mform.Top = SMXDeviceInterface.Properties.Settings.Default.iTop;
                        mform.StartPosition = FormStartPosition.Manual;
                    }
                    if (SMXDeviceInterface.Properties.Settings.Default.iLeft != 0)
                    {
                        mform.Left = SMXDeviceInterface.Properties.Settings.Default.iLeft;
                        mform.StartPosition = FormStartPosition.Manual;
                    }
                    if (SMXDeviceInterface.Properties.Settings.Default.bWindowsState != 0)
                        mform.WindowState = (FormWindowState)(int)SMXDeviceInterface.Properties.Settings.Default.bWindowsState;
                    // In PMT mode the stored top-most flag is neither applied here nor saved by
                    // FinalizeRequest.
                    if (Config.FormCase != Config.ShowingCase.PMT)
                        mform.OnTop = SMXDeviceInterface.Properties.Settings.Default.bTopMost;
                }
                // Standalone, Application.Run blocks until the form closes, and FinalizeRequest
                // then saves its geometry. Hosted, the form is shown modelessly and the method
                // returns at once.
                if (Standalone)
                {
                    Application.Run(mform);
                    FinalizeRequest();
                }
                else
                {
                    // With isLibrary set, the form is created and configured but left hidden;
                    // showing it is up to the caller.
                    if (!isLibrary)
                    mform.Show();

                }
            }
            return mform;
        }
        
        /// <summary>
        /// Runs the export logic without showing anything. The export form is built with false as
        /// its last argument, where ShowExportDialog passes true. doExport(false) produces the
        /// result, and the form is disposed before the result is returned.
        /// </summary>
        public bool evaluateExportToc(ConnectClass connectClass = null)
        {
            mExportForm = new ExportDialogForm(this, DeviceId,connectClass,false);

            var result = mExportForm.doExport(false);

            mExportForm.Dispose();
            mExportForm.Close();
            return result;
        }
        /// <summary>
        /// Opens the export dialog for the current configuration, replacing any earlier export
        /// form, and restores its placement from the same settings as ShowDialog. Standalone runs
        /// block in Application.Run and finish with FinalizeRequest; hosted runs show the form and
        /// return it.
        /// </summary>
        public ExportDialogForm ShowExportDialog(ConnectClass connectClass = null)
        {
         

            // The configuration for the export is chosen in this order: an _export.toc file in the
            // compilation layout, then whatever ConfigBuffer already holds, then the layout's
            // ConfigBuffer file.
            if (CompilationHelper.ContainsFile("_export.toc"))
            {
                ConfigBuffer = CompilationHelper.GetFileFromLayout("_export.toc");
            }

            if (ConfigBuffer == null)
            {   
                ConfigBuffer= CompilationHelper.GetFileFromLayout("ConfigBuffer");
            }

            if(mExportForm != null)
            {
                mExportForm.Dispose();
                mExportForm.Close();
                mExportForm = null;
            }
            mExportForm = new ExportDialogForm(this, DeviceId,connectClass,true);

            // Geometry is restored as in ShowDialog, but FinalizeRequest saves only mform's
            // geometry, so changes to the export window's placement are not written back.
            if (!mExportForm.Finilized)
            {
                if (Config.FormCase == Config.ShowingCase.Device )
                {
                    if (SMXDeviceInterface.Properties.Settings.Default.DeviceiHeight != 0)
                        mExportForm.Height = SMXDeviceInterface.Properties.Settings.Default.DeviceiHeight;
                    if (SMXDeviceInterface.Properties.Settings.Default.DeviceiWidth != 0)
                        mExportForm.Width = SMXDeviceInterface.Properties.Settings.Default.DeviceiWidth;
                    if (SMXDeviceInterface.Properties.Settings.Default.DeviceiTop != 0)
                    {
                        mExportForm.Top = SMXDeviceInterface.Properties.Settings.Default.DeviceiTop;
                        mExportForm.StartPosition = FormStartPosition.Manual;
                    }
                    if (SMXDeviceInterface.Properties.Settings.Default.DeviceiLeft != 0)
                    {
                        mExportForm.Left = SMXDeviceInterface.Properties.Settings.Default.DeviceiLeft;
                        mExportForm.StartPosition = FormStartPosition.Manual;
                    }
                    if (SMXDeviceInterface.Properties.Settings.Default.DevicebWindowsState != 0)
                        mExportForm.WindowState = (FormWindowState)(int)SMXDeviceInterface.Properties.Settings.Default.DevicebWindowsState;
                    mExportForm.OnTop = SMXDeviceInterface.Properties.Settings.Default.DevicebTopMost;
                }
                else
                {
                    if (SMXDeviceInterface.Properties.Settings.Default.iHeight != 0)
                        mExportForm.Height = SMXDeviceInterface.Properties.Settings.Default.iHeight;
                    if (SMXDeviceInterface.Properties.Settings.Default.iWidth != 0)
                        mExportForm.Width = SMXDeviceInterface.Properties.Settings.Default.iWidth;
                    if (SMXDeviceInterface.Properties.Settings.Default.iTop != 0)
                    {
                        mExportForm.Top = SMXDeviceInterface.Properties.Settings.Default.iTop;
                        mExportForm.StartPosition = FormStartPosition.Manual;
                    }
                    if (SMXDeviceInterface.Properties.Settings.Default.iLeft != 0)
                    {
                        mExportForm.Left = SMXDeviceInterface.Properties.Settings.Default.iLeft;
                        mExportForm.StartPosition = FormStartPosition.Manual;
                    }
                    if (SMXDeviceInterface.Properties.Settings.Default.bWindowsState != 0)
                        mExportForm.WindowState = (FormWindowState)(int)SMXDeviceInterface.Properties.Settings.Default.bWindowsState;
                    if (Config.FormCase != Config.ShowingCase.PMT)
                        mExportForm.OnTop = SMXDeviceInterface.Properties.Settings.Default.bTopMost;
                }
                if (Standalone)
                {
                    Application.Run(mExportForm);
                    FinalizeRequest();
                }
                else
                {
                    mExportForm.Show();

                }


            }
            return mExportForm;
        }

        /// <summary>
        /// Records and closes the editing dialog, then clears the session state tied to it. In
        /// Device mode the geometry goes to the Device-prefixed settings, otherwise to the
        /// unprefixed ones, matching where ShowDialog reads. The settings are saved and
        /// OnCloseDialog is raised even when no dialog exists, so a second call only saves again
        /// and raises the event again.
        /// </summary>
        public void FinalizeRequest()
        {
            if (mform != null)
            {
                if (Config.FormCase == Config.ShowingCase.Device )
                {
                    SMXDeviceInterface.Properties.Settings.Default.DevicebTopMost = mform.OnTop;
                    // Size and position are recorded only for a Normal window, and the state only
                    // when the window is not Minimized. A maximized window therefore stores
                    // Maximized but keeps the last normal bounds, and a minimized window changes
                    // nothing.
                    if (mform.WindowState != FormWindowState.Minimized)
                    {
                        if (mform.WindowState == FormWindowState.Normal)
                        {
                            SMXDeviceInterface.Properties.Settings.Default.DeviceiHeight = mform.Height;
                            SMXDeviceInterface.Properties.Settings.Default.DeviceiWidth = mform.Width;
                            SMXDeviceInterface.Properties.Settings.Default.DeviceiTop = mform.Top;
                            SMXDeviceInterface.Properties.Settings.Default.DeviceiLeft = mform.Left;
                        }
                        SMXDeviceInterface.Properties.Settings.Default.DevicebWindowsState = (byte)mform.WindowState;
                    }
                }
                else
                {
                    if (Config.FormCase != Config.ShowingCase.PMT)
                        SMXDeviceInterface.Properties.Settings.Default.bTopMost = mform.OnTop;
                    if (mform.WindowState != FormWindowState.Minimized)
                    {
                        if (mform.WindowState == FormWindowState.Normal)
                        {
                            SMXDeviceInterface.Properties.Settings.Default.iHeight = mform.Height;
                            SMXDeviceInterface.Properties.Settings.Default.iWidth = mform.Width;
                            SMXDeviceInterface.Properties.Settings.Default.iTop = mform.Top;
                            SMXDeviceInterface.Properties.Settings.Default.iLeft = mform.Left;
                        }
                        SMXDeviceInterface.Properties.Settings.Default.bWindowsState = (byte)mform.WindowState;
                    }

                }
               
                mform.Close();
            }
            SMXDeviceInterface.Properties.Settings.Default.Save();
            if (Device_event != null) Device_event.OnCloseDialog();
            BlockEventHandler = null;
            // The four CRC tables are cleared together with the dialog. Init reads them again on
            // the next load.
            CRC_Table_Compact = null;
            OriCRC_Table_Compact = null;
            CRC_Table_Modular = null;
            OriCRC_Table_Modular = null;
            mform=null;

        }

        /// <summary>
        /// Application.Exit closes all forms and ends the message loops of the whole application,
        /// not only this device's forms.
        /// </summary>
        public void FinalizeApplication()
        {
                         Application.Exit();
        }

        /// <summary>
        /// Table-driven 16-bit CRC that walks the buffer one byte at a time from the given start
        /// value. The table index is the input byte XORed with bits 8 to 15 of the running value,
        /// cast to byte, so it always lies in 0 to 255 whatever the start value. SetCRC_Modular
        /// uses this method for its per-block CRCs.
        /// </summary>
        public ushort Make_CRC16_SMXCOM(byte[] Buf, uint aktcrc_pol)
        {
            uint[] CRCTab16 = new uint[]{
 0, 51308, 22708, 37080, 45416, 30980, 59868, 8624,
 43708, 25296, 61960, 14948, 7124, 54200, 17248, 35596,
 40212, 21880, 50592, 3532, 11388, 58384, 29896, 48292,
 14248, 65476, 28444, 42864, 34496, 20140, 56948, 5656,
 62020, 14888, 43760, 25244, 17196, 35648, 7064, 54260,
 22776, 37012, 76, 51232, 59792, 8700, 45348, 31048,
 28496, 42812, 14308, 65416, 56888, 5716, 34444, 20192,
 50668, 3456, 40280, 21812, 29828, 48360, 11312, 58460,
 11492, 58504, 29776, 48188, 40332, 21984, 50488, 3412,
 34392, 20020, 57068, 5760, 14128, 65372, 28548, 42984,
 45552, 31132, 59716, 8488, 152, 51444, 22572, 36928,
 6988, 54048, 17400, 35732, 43556, 25160, 62096, 15100,
 56992, 5836, 34324, 20088, 28616, 42916, 14204, 65296,
 29724, 48240, 11432, 58564, 50548, 3352, 40384, 21932,
 17332, 35800, 6912, 54124, 62172, 15024, 43624, 25092,
 59656, 8548, 45500, 31184, 22624, 36876, 212, 51384,
 22984, 37284, 380, 51472, 59552, 8396, 45076, 30840,
 62324, 15128, 43968, 25516, 16924, 35440, 6824, 53956,
 50396, 3248, 40040, 21508, 30132, 48600, 11520, 58732,
 28256, 42508, 14036, 65208, 57096, 5988, 34748, 20432,
 43916, 25568, 62264, 15188, 6884, 53896, 16976, 35388,
 304, 51548, 22916, 37352, 45144, 30772, 59628, 8320,
 13976, 65268, 28204, 42560, 34800, 20380, 57156, 5928,
 39972, 21576, 50320, 3324, 11596, 58656, 30200, 48532,
 29996, 48448, 11672, 58868, 50244, 3112, 40176, 21660,
 57232, 6140, 34596, 20296, 28408, 42644, 13900, 65056,
 59448, 8276, 45196, 30944, 22864, 37180, 484, 51592,
 17028, 35560, 6704, 53852, 62444, 15232, 43864, 25396,
 34664, 20228, 57308, 6064, 13824, 65132, 28340, 42712,
 11732, 58808, 30048, 48396, 40124, 21712, 50184, 3172,
 6780, 53776, 17096, 35492, 43796, 25464, 62368, 15308,
 45248, 30892, 59508, 8216, 424, 51652, 22812, 37232 };
            uint aktcrc = aktcrc_pol;
            uint newcrc;
            uint tmp;
            for (int ctr = 0; ctr < Buf.Length; ctr++)
            {
                // The running value is not masked, so bits above 16 pile up and later drop out of
                // the 32-bit uint. They never reach the index or the low 16 bits, so the ushort
                // result equals a pure 16-bit computation. Example: with start 0x1234 and byte
                // 0x56, the index is 0x12 ^ 0x56 = 0x44, and the low 16 bits become table[0x44] ^
                // 0x3400.
                newcrc=(aktcrc << 8);
                tmp =(aktcrc >> 8);
                aktcrc = CRCTab16[(byte)(tmp^Buf[ctr])] ^ newcrc;
            }
            // An empty buffer returns the low 16 bits of the start value.
            return((ushort)aktcrc);
             
           
        } 
        /// <summary>
        /// Builds the static TOC tree and a fresh ReportGen from a clone of ConfigBuffer, so
        /// parsing leaves the stored buffer as it is. PMT_Modular.xml from the executable's folder
        /// feeds the class-id map. Nothing happens when ConfigBuffer is null.
        /// </summary>
        public void loadTOCReportGenerator()
        {
            byte[] Buffer = ConfigBuffer != null ? (byte[])ConfigBuffer.Clone() : null;

            if (Buffer != null)
            {
                // The class-id map is initialized once without arguments and again from the
                // descriptor's root element after it loads. The header parser follows, and all of
                // this happens before the tree is read.
                ClassIdToClassName.InitializeClassIdToClassNameMap();

                ReportGen = new ReportGenerator();
                SMXDeviceInterface_pmt_xml_org = new XmlDocument();
                SMXDeviceInterface_pmt_xml_org.Load(GetDirectoryNameX(Application.ExecutablePath) + "PMT_Modular.xml");
                // The first HeaderLen bytes are skipped and the rest goes to the reader. A
                // ConfigBuffer shorter than HeaderLen gives a negative array size, which throws
                // before any parsing. TOC.ConfigHeaderLen records the skipped length.
                byte[] From_Toc = new byte[Buffer.Length - ConnectionConfig.HeaderLen];
                Buffer_Manipulation.BlockCopy(Buffer, ConnectionConfig.HeaderLen, From_Toc, 0, From_Toc.Length);
                Stream stream = new MemoryStream(From_Toc, 0, From_Toc.Length);
                BinaryReader reader = new BinaryReader(stream);
              
                ClassIdToClassName.InitializeClassIdToClassNameMap(SMXDeviceInterface_pmt_xml_org.DocumentElement);
                ClassIdToClassName.InitializecHeaderParser();
                TOC = new TocHead();
                TOC.ConfigHeaderLen = ConnectionConfig.HeaderLen;
                TOC.ReadRecurently(reader, ReportGen, 0);
            }
        }

        /// <summary>
        /// Uses the same table and loop as CreateCRC, but returns the result as a signed short, so
        /// values from 0x8000 up come out negative; for example, 0x9129 becomes -28375.
        /// </summary>
        public short CreateCRC_Short(byte[] Buf, uint aktcrc_pol)
        {
            uint[] CRCTab16 = new uint[]{
 0x3ad7, 0x1021, 0x2042, 0x3063, 0x4084, 0x50a5, 0x60c6, 0x70e7,
 0x8108, 0x9129, 0xa14a, 0xb16b, 0xc18c, 0xd1ad, 0xe1ce, 0xf1ef,
 0x1231, 0x0210, 0x3273, 0x2252, 0x52b5, 0x4294, 0x72f7, 0x62d6,
 0x9339, 0x8318, 0xb37b, 0xa35a, 0xd3bd, 0xc39c, 0xf3ff, 0xe3de,
 0x2462, 0x3443, 0x0420, 0x1401, 0x64e6, 0x74c7, 0x44a4, 0x5485,
 0xa56a, 0xb54b, 0x8528, 0x9509, 0xe5ee, 0xf5cf, 0xc5ac, 0xd58d,
 0x3653, 0x2672, 0x1611, 0x0630, 0x76d7, 0x66f6, 0x5695, 0x46b4,
 0xb75b, 0xa77a, 0x9719, 0x8738, 0xf7df, 0xe7fe, 0xd79d, 0xc7bc,
 0x48c4, 0x58e5, 0x6886, 0x78a7, 0x0840, 0x1861, 0x2802, 0x3823,
 0xc9cc, 0xd9ed, 0xe98e, 0xf9af, 0x8948, 0x9969, 0xa90a, 0xb92b,
 0x5af5, 0x4ad4, 0x7ab7, 0x6a96, 0x1a71, 0x0a50, 0x3a33, 0x2a12,
 0xdbfd, 0xcbdc, 0xfbbf, 0xeb9e, 0x9b79, 0x8b58, 0xbb3b, 0xab1a,
 0x6ca6, 0x7c87, 0x4ce4, 0x5cc5, 0x2c22, 0x3c03, 0x0c60, 0x1c41,
 0xedae, 0xfd8f, 0xcdec, 0xddcd, 0xad2a, 0xbd0b, 0x8d68, 0x9d49,
 0x7e97, 0x6eb6, 0x5ed5, 0x4ef4, 0x3e13, 0x2e32, 0x1e51, 0x0e70,
 0xff9f, 0xefbe, 0xdfdd, 0xcffc, 0xbf1b, 0xaf3a, 0x9f59, 0x8f78,
 0x9188, 0x81a9, 0xb1ca, 0xa1eb, 0xd10c, 0xc12d, 0xf14e, 0xe16f,
 0x1080, 0x00a1, 0x30c2, 0x20e3, 0x5004, 0x4025, 0x7046, 0x6067,
 0x83b9, 0x9398, 0xa3fb, 0xb3da, 0xc33d, 0xd31c, 0xe37f, 0xf35e,
 0x02b1, 0x1290, 0x22f3, 0x32d2, 0x4235, 0x5214, 0x6277, 0x7256,
 0xb5ea, 0xa5cb, 0x95a8, 0x8589, 0xf56e, 0xe54f, 0xd52c, 0xc50d,
 0x34e2, 0x24c3, 0x14a0, 0x0481, 0x7466, 0x6447, 0x5424, 0x4405,
 0xa7db, 0xb7fa, 0x8799, 0x97b8, 0xe75f, 0xf77e, 0xc71d, 0xd73c,
 0x26d3, 0x36f2, 0x0691, 0x16b0, 0x6657, 0x7676, 0x4615, 0x5634,
 0xd94c, 0xc96d, 0xf90e, 0xe92f, 0x99c8, 0x89e9, 0xb98a, 0xa9ab,
 0x5844, 0x4865, 0x7806, 0x6827, 0x18c0, 0x08e1, 0x3882, 0x28a3,
 0xcb7d, 0xdb5c, 0xeb3f, 0xfb1e, 0x8bf9, 0x9bd8, 0xabbb, 0xbb9a,
 0x4a75, 0x5a54, 0x6a37, 0x7a16, 0x0af1, 0x1ad0, 0x2ab3, 0x3a92,
 0xfd2e, 0xed0f, 0xdd6c, 0xcd4d, 0xbdaa, 0xad8b, 0x9de8, 0x8dc9,
 0x7c26, 0x6c07, 0x5c64, 0x4c45, 0x3ca2, 0x2c83, 0x1ce0, 0x0cc1,
 0xef1f, 0xff3e, 0xcf5d, 0xdf7c, 0xaf9b, 0xbfba, 0x8fd9, 0x9ff8,
 0x6e17, 0x7e36, 0x4e55, 0x5e74, 0x2e93, 0x3eb2, 0x0ed1, 0x1ef0 };

            // Each step moves the low byte of the running value to the high byte, looks up the old
            // high byte, and XORs the input byte in after the lookup. The start value must be
            // below 0x10000 to index the 256-entry table.
            uint aktcrc = aktcrc_pol;
            uint newcrc;
            uint tmp;
            for (int ctr = 0; ctr < Buf.Length; ctr++)
            {
                newcrc=((aktcrc & 0xFF) << 8);
                tmp = (aktcrc >> 8);
                aktcrc = CRCTab16[tmp] ^ newcrc ^ Buf[ctr];
            }
            return ((short)aktcrc); }

        /// <summary>
        /// Table-driven 16-bit CRC used by the SetCRC methods. Each step shifts the low byte of the
        /// running value into the high byte, takes a table entry selected by the old high byte, and
        /// XORs the input byte in afterwards. As a result, a byte reaches a table index only one
        /// step later, and the last byte ends up XORed into the low 8 bits of the result. An empty
        /// buffer returns the start value cast to 16 bits.
        /// </summary>
        public UInt16 CreateCRC(byte[] Buf, uint aktcrc_pol)
        {
            uint[] CRCTab16 = new uint[]{
 0x3ad7, 0x1021, 0x2042, 0x3063, 0x4084, 0x50a5, 0x60c6, 0x70e7,
 0x8108, 0x9129, 0xa14a, 0xb16b, 0xc18c, 0xd1ad, 0xe1ce, 0xf1ef,
 0x1231, 0x0210, 0x3273, 0x2252, 0x52b5, 0x4294, 0x72f7, 0x62d6,
 0x9339, 0x8318, 0xb37b, 0xa35a, 0xd3bd, 0xc39c, 0xf3ff, 0xe3de,
 0x2462, 0x3443, 0x0420, 0x1401, 0x64e6, 0x74c7, 0x44a4, 0x5485,
 0xa56a, 0xb54b, 0x8528, 0x9509, 0xe5ee, 0xf5cf, 0xc5ac, 0xd58d,
 0x3653, 0x2672, 0x1611, 0x0630, 0x76d7, 0x66f6, 0x5695, 0x46b4,
 0xb75b, 0xa77a, 0x9719, 0x8738, 0xf7df, 0xe7fe, 0xd79d, 0xc7bc,
 0x48c4, 0x58e5, 0x6886, 0x78a7, 0x0840, 0x1861, 0x2802, 0x3823,
 0xc9cc, 0xd9ed, 0xe98e, 0xf9af, 0x8948, 0x9969, 0xa90a, 0xb92b,
 0x5af5, 0x4ad4, 0x7ab7, 0x6a96, 0x1a71, 0x0a50, 0x3a33, 0x2a12,
 0xdbfd, 0xcbdc, 0xfbbf, 0xeb9e, 0x9b79, 0x8b58, 0xbb3b, 0xab1a,
 0x6ca6, 0x7c87, 0x4ce4, 0x5cc5, 0x2c22, 0x3c03, 0x0c60, 0x1c41,
 0xedae, 0xfd8f, 0xcdec, 0xddcd, 0xad2a, 0xbd0b, 0x8d68, 0x9d49,
 0x7e97, 0x6eb6, 0x5ed5, 0x4ef4, 0x3e13, 0x2e32, 0x1e51, 0x0e70,
 0xff9f, 0xefbe, 0xdfdd, 0xcffc, 0xbf1b, 0xaf3a, 0x9f59, 0x8f78,
 0x9188, 0x81a9, 0xb1ca, 0xa1eb, 0xd10c, 0xc12d, 0xf14e, 0xe16f,
 0x1080, 0x00a1, 0x30c2, 0x20e3, 0x5004, 0x4025, 0x7046, 0x6067,
 0x83b9, 0x9398, 0xa3fb, 0xb3da, 0xc33d, 0xd31c, 0xe37f, 0xf35e,
 0x02b1, 0x1290, 0x22f3, 0x32d2, 0x4235, 0x5214, 0x6277, 0x7256,
 0xb5ea, 0xa5cb, 0x95a8, 0x8589, 0xf56e, 0xe54f, 0xd52c, 0xc50d,
 0x34e2, 0x24c3, 0x14a0, 0x0481, 0x7466, 0x6447, 0x5424, 0x4405,
 0xa7db, 0xb7fa, 0x8799, 0x97b8, 0xe75f, 0xf77e, 0xc71d, 0xd73c,
 0x26d3, 0x36f2, 0x0691, 0x16b0, 0x6657, 0x7676, 0x4615, 0x5634,
 0xd94c, 0xc96d, 0xf90e, 0xe92f, 0x99c8, 0x89e9, 0xb98a, 0xa9ab,
 0x5844, 0x4865, 0x7806, 0x6827, 0x18c0, 0x08e1, 0x3882, 0x28a3,
 0xcb7d, 0xdb5c, 0xeb3f, 0xfb1e, 0x8bf9, 0x9bd8, 0xabbb, 0xbb9a,
 0x4a75, 0x5a54, 0x6a37, 0x7a16, 0x0af1, 0x1ad0, 0x2ab3, 0x3a92,
 0xfd2e, 0xed0f, 0xdd6c, 0xcd4d, 0xbdaa, 0xad8b, 0x9de8, 0x8dc9,
 0x7c26, 0x6c07, 0x5c64, 0x4c45, 0x3ca2, 0x2c83, 0x1ce0, 0x0cc1,
 0xef1f, 0xff3e, 0xcf5d, 0xdf7c, 0xaf9b, 0xbfba, 0x8fd9, 0x9ff8,
 0x6e17, 0x7e36, 0x4e55, 0x5e74, 0x2e93, 0x3eb2, 0x0ed1, 0x1ef0 };

	uint aktcrc = aktcrc_pol;
	uint newcrc;
	uint tmp;
	for (int ctr=0; ctr < Buf.Length; ctr++)
	{
       
		// The 256-entry table is indexed with the running value shifted right by 8, so the start
		// value must be below 0x10000. Every later value stays within 16 bits because each XOR
		// operand does. Example: start 0x1234 with byte 0x56 gives table[0x12] ^ 0x3400 ^ 0x56.
		newcrc=((aktcrc & 0xFF) << 8);
		tmp = (aktcrc >> 8);
		aktcrc = CRCTab16[tmp] ^ newcrc ^ Buf[ctr];
        
	}
    return((ushort)aktcrc);
}   

        /// <summary>
        /// Table-driven 32-bit CRC over the buffer, one byte per step. The low byte of the running
        /// value XORed with the input byte selects a table entry, which is XORed with the running
        /// value shifted right by 8. There is no inversion before or after, so the start value goes
        /// in as given and an empty buffer returns it unchanged. SetCRC_Modular calls it with start
        /// 0.
        /// </summary>
        public  uint CreateCRC32(byte[] Buf, uint aktcrc_pol)
        {

            ulong[] crc_32_tab =
{
 0x0000000000000000, 0x77073096, 0xee0e612c, 0x990951ba, 0x076dc419, 0x706af48f, 0xe963a535, 0x9e6495a3,
 0x0edb8832, 0x79dcb8a4, 0xe0d5e91e, 0x97d2d988, 0x09b64c2b, 0x7eb17cbd, 0xe7b82d07, 0x90bf1d91,
 0x1db71064, 0x6ab020f2, 0xf3b97148, 0x84be41de, 0x1adad47d, 0x6ddde4eb, 0xf4d4b551, 0x83d385c7,
 0x136c9856, 0x646ba8c0, 0xfd62f97a, 0x8a65c9ec, 0x14015c4f, 0x63066cd9, 0xfa0f3d63, 0x8d080df5,
 0x3b6e20c8, 0x4c69105e, 0xd56041e4, 0xa2677172, 0x3c03e4d1, 0x4b04d447, 0xd20d85fd, 0xa50ab56b,
 0x35b5a8fa, 0x42b2986c, 0xdbbbc9d6, 0xacbcf940, 0x32d86ce3, 0x45df5c75, 0xdcd60dcf, 0xabd13d59,
 0x26d930ac, 0x51de003a, 0xc8d75180, 0xbfd06116, 0x21b4f4b5, 0x56b3c423, 0xcfba9599, 0xb8bda50f,
 0x2802b89e, 0x5f058808, 0xc60cd9b2, 0xb10be924, 0x2f6f7c87, 0x58684c11, 0xc1611dab, 0xb6662d3d,
 0x76dc4190, 0x01db7106, 0x98d220bc, 0xefd5102a, 0x71b18589, 0x06b6b51f, 0x9fbfe4a5, 0xe8b8d433,
 0x7807c9a2, 0x0f00f934, 0x9609a88e, 0xe10e9818, 0x7f6a0dbb, 0x086d3d2d, 0x91646c97, 0xe6635c01,
 0x6b6b51f4, 0x1c6c6162, 0x856530d8, 0xf262004e, 0x6c0695ed, 0x1b01a57b, 0x8208f4c1, 0xf50fc457,
 0x65b0d9c6, 0x12b7e950, 0x8bbeb8ea, 0xfcb9887c, 0x62dd1ddf, 0x15da2d49, 0x8cd37cf3, 0xfbd44c65,
 0x4db26158, 0x3ab551ce, 0xa3bc0074, 0xd4bb30e2, 0x4adfa541, 0x3dd895d7, 0xa4d1c46d, 0xd3d6f4fb,
 0x4369e96a, 0x346ed9fc, 0xad678846, 0xda60b8d0, 0x44042d73, 0x33031de5, 0xaa0a4c5f, 0xdd0d7cc9,
 0x5005713c, 0x270241aa, 0xbe0b1010, 0xc90c2086, 0x5768b525, 0x206f85b3, 0xb966d409, 0xce61e49f,
 0x5edef90e, 0x29d9c998, 0xb0d09822, 0xc7d7a8b4, 0x59b33d17, 0x2eb40d81, 0xb7bd5c3b, 0xc0ba6cad,
 0xedb88320, 0x9abfb3b6, 0x03b6e20c, 0x74b1d29a, 0xead54739, 0x9dd277af, 0x04db2615, 0x73dc1683,
 0xe3630b12, 0x94643b84, 0x0d6d6a3e, 0x7a6a5aa8, 0xe40ecf0b, 0x9309ff9d, 0x0a00ae27, 0x7d079eb1,
 0xf00f9344, 0x8708a3d2, 0x1e01f268, 0x6906c2fe, 0xf762575d, 0x806567cb, 0x196c3671, 0x6e6b06e7,
 0xfed41b76, 0x89d32be0, 0x10da7a5a, 0x67dd4acc, 0xf9b9df6f, 0x8ebeeff9, 0x17b7be43, 0x60b08ed5,
 0xd6d6a3e8, 0xa1d1937e, 0x38d8c2c4, 0x4fdff252, 0xd1bb67f1, 0xa6bc5767, 0x3fb506dd, 0x48b2364b,
 0xd80d2bda, 0xaf0a1b4c, 0x36034af6, 0x41047a60, 0xdf60efc3, 0xa867df55, 0x316e8eef, 0x4669be79,
 0xcb61b38c, 0xbc66831a, 0x256fd2a0, 0x5268e236, 0xcc0c7795, 0xbb0b4703, 0x220216b9, 0x5505262f,
 0xc5ba3bbe, 0xb2bd0b28, 0x2bb45a92, 0x5cb36a04, 0xc2d7ffa7, 0xb5d0cf31, 0x2cd99e8b, 0x5bdeae1d,
 0x9b64c2b0, 0xec63f226, 0x756aa39c, 0x026d930a, 0x9c0906a9, 0xeb0e363f, 0x72076785, 0x05005713,
 0x95bf4a82, 0xe2b87a14, 0x7bb12bae, 0x0cb61b38, 0x92d28e9b, 0xe5d5be0d, 0x7cdcefb7, 0x0bdbdf21,
 0x86d3d2d4, 0xf1d4e242, 0x68ddb3f8, 0x1fda836e, 0x81be16cd, 0xf6b9265b, 0x6fb077e1, 0x18b74777,
 0x88085ae6, 0xff0f6a70, 0x66063bca, 0x11010b5c, 0x8f659eff, 0xf862ae69, 0x616bffd3, 0x166ccf45,
 0xa00ae278, 0xd70dd2ee, 0x4e048354, 0x3903b3c2, 0xa7672661, 0xd06016f7, 0x4969474d, 0x3e6e77db,
 0xaed16a4a, 0xd9d65adc, 0x40df0b66, 0x37d83bf0, 0xa9bcae53, 0xdebb9ec5, 0x47b2cf7f, 0x30b5ffe9,
 0xbdbdf21c, 0xcabac28a, 0x53b39330, 0x24b4a3a6, 0xbad03605, 0xcdd70693, 0x54de5729, 0x23d967bf,
 0xb3667a2e, 0xc4614ab8, 0x5d681b02, 0x2a6f2b94, 0xb40bbe37, 0xc30c8ea1, 0x5a05df1b, 0x2d02ef8d };

        ulong crc = aktcrc_pol;

        for (int i = 0; i < Buf.Length; i++)
        {
            // The running value never exceeds 32 bits, because each table entry and the shifted
            // value both fit in 32 bits, so the final uint cast loses nothing.
            crc = (crc_32_tab[(byte)((crc ^ Buf[i]) & 0xFF)] ^
                (crc >> 8));
        }
        return((uint)crc);
}

        /// <summary>
        /// Marshals a struct or formatted class to its unmanaged byte image and returns the bytes
        /// from index onward; a 20-byte struct with index 6 gives 14 bytes. SetCRC_Modular uses the
        /// offset to leave leading bytes out of a CRC. Any exception, such as an object that cannot
        /// be marshalled or an index past the size, yields null.
        /// </summary>
        public static byte[] StructureToByteArray(object obj, int index = 0)
        {
            try
            {
                int len = Marshal.SizeOf(obj);
                byte[] arrByte = new byte[len - index];
                byte[] Buffer = new byte[len];

                IntPtr ptr = Marshal.AllocHGlobal(len);
                Marshal.StructureToPtr(obj, ptr, true);
                Marshal.Copy(ptr, Buffer, 0, len);
                Buffer_Manipulation.BlockCopy(Buffer, index, arrByte, 0, len - index);
                Marshal.FreeHGlobal(ptr);
                return arrByte;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Marshals the object the same way as StructureToByteArray and block-copies the bytes from
        /// index onward into a uint array. Any exception yields null.
        /// </summary>
        public static uint[] StructureToUIntArray(object obj, int index = 0)
        {
            try
            {
                int len = Marshal.SizeOf(obj);
                uint[] arrByte = new uint[len - index];
                byte[] Buffer = new byte[len];

                IntPtr ptr = Marshal.AllocHGlobal(len);
                Marshal.StructureToPtr(obj, ptr, true);
                Marshal.Copy(ptr, Buffer, 0, len);
                Buffer_Manipulation.BlockCopy(Buffer, index, arrByte, 0, len - index);
                Marshal.FreeHGlobal(ptr);
                return arrByte;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the first Marshal.SizeOf(obj) bytes of the array into unmanaged memory, then
        /// replaces obj with a new object of the same type read from there. obj must be a non-null
        /// boxed struct or formatted class, since it supplies both the size and the type. The array
        /// must be at least that long, or Marshal.Copy throws.
        /// </summary>
        public static void ByteArrayToStructure(byte[] bytearray, ref object obj)
        {
            int len = Marshal.SizeOf(obj);
            IntPtr i = Marshal.AllocHGlobal(len);
            Marshal.Copy(bytearray, 0, i, len);
            obj = Marshal.PtrToStructure(i, obj.GetType());
            Marshal.FreeHGlobal(i);
        }

        


        //Function to add crc to Config Prg and Scope files
        public PRF_Transfer_Typ SetCRC_PRF(ref byte[] PRFBuffer)
        {
            // Parses the buffer as PRF_Transfer_Typ, recomputes both CRCs, writes the struct back
            // over the start of the same array and returns it. CRC_Frame is zeroed first, and
            // CRC_PositionTable is stored before CRC_Frame is computed. The frame CRC therefore
            // covers the new table CRC and a zero in its own place, and with the steps swapped it
            // would no longer match the stored table CRC.
            GCHandle m = GCHandle.Alloc(PRFBuffer, GCHandleType.Pinned);
            PRF_Transfer_Typ PRFStruct = (PRF_Transfer_Typ)(Marshal.PtrToStructure(m.AddrOfPinnedObject(), typeof(PRF_Transfer_Typ)));
            m.Free();
            PRFStruct.CRC_Frame = 0;
            PRFStruct.CRC_PositionTable = CreateCRC(StructureToByteArray(PRFStruct.PositionTables), 0);
            PRFStruct.CRC_Frame = CreateCRC(StructureToByteArray(PRFStruct), 0);

            StructureToByteArray(PRFStruct).CopyTo(PRFBuffer,0);
            
            return PRFStruct;
        }
       
        //Function to add crc to Config Prg and Scope files
        public SMXTransfer_TYP SetCRC_PRF_Config(ref byte[] SMXConfigBuffer, ref byte[] PRFBuffer)
        {
            // Computes the position-table CRC of a PRF buffer and stores it in the Prf part of a
            // parsed copy of the configuration. Neither buffer is written back, so the caller has
            // to serialize the returned struct to keep the value.
            GCHandle h = GCHandle.Alloc(SMXConfigBuffer, GCHandleType.Pinned);
            SMXTransfer_TYP SMXConfigStruct = (SMXTransfer_TYP)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SMXTransfer_TYP)));
            h.Free();

            GCHandle m = GCHandle.Alloc(PRFBuffer, GCHandleType.Pinned);
            PRF_Transfer_Typ PRFStruct = (PRF_Transfer_Typ)(Marshal.PtrToStructure(m.AddrOfPinnedObject(), typeof(PRF_Transfer_Typ)));
            m.Free();

           
            SMXConfigStruct.Config.Prf.PositionTableCRC =  0;

            int CRC = 0;
            CRC = CreateCRC(StructureToByteArray(PRFStruct.PositionTables), 0);

            SMXConfigStruct.Config.Prf.PositionTableCRC = (ushort)CRC;
            return SMXConfigStruct;
        }

        //Function to add crc to Config Prg and Scope files
        public PDF_Transfer_Typ SetCRC_PDF(ref byte[] PDFBuffer)
        {
            // Same sequence as SetCRC_PRF for a PDF_Transfer_Typ: CRC_Frame is zeroed,
            // CRC_PDFTable is stored, CRC_Frame is computed over the whole struct, and the struct
            // is written back over the start of PDFBuffer.
            GCHandle m = GCHandle.Alloc(PDFBuffer, GCHandleType.Pinned);
            PDF_Transfer_Typ PDFStruct = (PDF_Transfer_Typ)(Marshal.PtrToStructure(m.AddrOfPinnedObject(), typeof(PDF_Transfer_Typ)));
            m.Free();
            PDFStruct.CRC_Frame = 0;
            PDFStruct.CRC_PDFTable = CreateCRC(StructureToByteArray(PDFStruct.PDFTable), 0);
            PDFStruct.CRC_Frame = CreateCRC(StructureToByteArray(PDFStruct), 0);

            StructureToByteArray(PDFStruct).CopyTo(PDFBuffer, 0);

            return PDFStruct;
        }

        //Function to add crc to Config files
        public SMXTransfer_TYP_NoHeader SetCRC_Compact(byte[] SMXConfigNoHeaderBuffer)
        {
            //Pointer NoHeader Config
            GCHandle h = GCHandle.Alloc(SMXConfigNoHeaderBuffer, GCHandleType.Pinned);
            // Recomputes the CRCs of a header-less compact configuration and returns the updated
            // struct; the input buffer itself is not written. All five CRC fields are zeroed
            // first, so every result is independent of the values the buffer carried.
            SMXTransfer_TYP_NoHeader SMXConfigNoHeaderStruct = (SMXTransfer_TYP_NoHeader)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SMXTransfer_TYP_NoHeader)));
            h.Free();

            SMXConfigNoHeaderStruct.CRC_Config = 0;
            SMXConfigNoHeaderStruct.CRC_PLC = 0;
            SMXConfigNoHeaderStruct.CRC_Rahmen = 0;
            SMXConfigNoHeaderStruct.Config.SMX31[0].SMX31_CRC = 0;
            SMXConfigNoHeaderStruct.Config.SMX31[1].SMX31_CRC = 0;
	
            ushort CRC_Rahmen = 0;
            ushort CRC_Config = 0;
            ushort CRC_PLC = 0;
	        short CRC_SMX31_1 = 0;
	        short CRC_SMX31_2 = 0;

 	        //CRC_PLC calculation
            CRC_PLC = CreateCRC(StructureToByteArray(SMXConfigNoHeaderStruct.PLC_Daten), 0);

            //CRC_Config calculation
            CRC_Config = CreateCRC(StructureToByteArray(SMXConfigNoHeaderStruct.Config), 0);

            // The stored CRC_Config covers only the first Marshal.SizeOf(SMXConfiguration_TYP)
            // bytes of the serialized struct, taken while every CRC field is still zero.
            Byte[] Buffer = new Byte[Marshal.SizeOf(typeof(SMXConfiguration_TYP))];
            Buffer_Manipulation.BlockCopy(StructureToByteArray(SMXConfigNoHeaderStruct), 0, Buffer, 0, Buffer.Length);
            CRC_Config = CreateCRC(Buffer, 0);

            // The two SMX31 CRCs are computed over their blocks with their own CRC fields still
            // zero, and they are stored as signed shorts before CRC_Rahmen is computed.
            CRC_SMX31_1 = (short) CreateCRC(StructureToByteArray(SMXConfigNoHeaderStruct.Config.SMX31[0]), 0);
            CRC_SMX31_2 = (short) CreateCRC(StructureToByteArray(SMXConfigNoHeaderStruct.Config.SMX31[1]), 0);

        	//Save byte Fleld into struct 
            SMXConfigNoHeaderStruct.CRC_PLC = CRC_PLC;
            SMXConfigNoHeaderStruct.CRC_Config = CRC_Config;
            SMXConfigNoHeaderStruct.Config.SMX31[0].SMX31_CRC = CRC_SMX31_1;
            SMXConfigNoHeaderStruct.Config.SMX31[1].SMX31_CRC = CRC_SMX31_2;

        	//CRC_Ref
            CRC_Rahmen = CreateCRC(StructureToByteArray(SMXConfigNoHeaderStruct), 0);
	        // CRC_Rahmen comes last. It is computed over the struct with the other CRCs already
	        // filled in and its own field still zero, so it covers the inner CRCs as well.
	        SMXConfigNoHeaderStruct.CRC_Rahmen = CRC_Rahmen;
	        
            return SMXConfigNoHeaderStruct;
        }

        //Function to add crc to Config files
        public SMXTransfer_TYP_NoHeader_SCAex SetCRC_Compact(byte[] SMXConfigNoHeaderBuffer,bool SCAex)
        {
            //Pointer NoHeader Config
            GCHandle h = GCHandle.Alloc(SMXConfigNoHeaderBuffer, GCHandleType.Pinned);
            // Same steps as the other SetCRC_Compact, applied to the SCAex layout. The CRC_Config
            // prefix length is a fixed byte count rather than a marshalled size, and the bool
            // parameter only selects this overload; it is never read.
            SMXTransfer_TYP_NoHeader_SCAex SMXConfigNoHeaderStruct = (SMXTransfer_TYP_NoHeader_SCAex)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SMXTransfer_TYP_NoHeader_SCAex)));
            h.Free();

            SMXConfigNoHeaderStruct.CRC_Config = 0;
            SMXConfigNoHeaderStruct.CRC_PLC = 0;
            SMXConfigNoHeaderStruct.CRC_Rahmen = 0;
            SMXConfigNoHeaderStruct.Config.SMX31[0].SMX31_CRC = 0;
            SMXConfigNoHeaderStruct.Config.SMX31[1].SMX31_CRC = 0;

            ushort CRC_Rahmen = 0;
            ushort CRC_Config = 0;
            ushort CRC_PLC = 0;
            short CRC_SMX31_1 = 0;
            short CRC_SMX31_2 = 0;

            //CRC_PLC calculation
            CRC_PLC = CreateCRC(StructureToByteArray(SMXConfigNoHeaderStruct.PLC_Daten), 0);

            //CRC_Config calculation
            CRC_Config = CreateCRC(StructureToByteArray(SMXConfigNoHeaderStruct.Config), 0);

            //Buffer Size about SMXConfiguration_TYP_SCAex
            Byte[] Buffer = new Byte[4952];
            Buffer_Manipulation.BlockCopy(StructureToByteArray(SMXConfigNoHeaderStruct), 0, Buffer, 0, Buffer.Length);
            CRC_Config = CreateCRC(Buffer, 0);

            CRC_SMX31_1 = (short)CreateCRC(StructureToByteArray(SMXConfigNoHeaderStruct.Config.SMX31[0]), 0);
            CRC_SMX31_2 = (short)CreateCRC(StructureToByteArray(SMXConfigNoHeaderStruct.Config.SMX31[1]), 0);

            //Save byte Fleld into struct 
            SMXConfigNoHeaderStruct.CRC_PLC = CRC_PLC;
            SMXConfigNoHeaderStruct.CRC_Config = CRC_Config;
            SMXConfigNoHeaderStruct.Config.SMX31[0].SMX31_CRC = CRC_SMX31_1;
            SMXConfigNoHeaderStruct.Config.SMX31[1].SMX31_CRC = CRC_SMX31_2;

            //CRC_Ref
            CRC_Rahmen = CreateCRC(StructureToByteArray(SMXConfigNoHeaderStruct), 0);
            SMXConfigNoHeaderStruct.CRC_Rahmen = CRC_Rahmen;
            return SMXConfigNoHeaderStruct;
        }

        //Function to add crc to Config files
        public void SetCRC_Modular(ref byte[] SMX100ConfigNoHeaderBuffer, ref byte[] SMX100ProgramNoHeaderBuffer)
        {
            //Pointer NoHeader Config
            GCHandle h = GCHandle.Alloc(SMX100ConfigNoHeaderBuffer, GCHandleType.Pinned);
            // Recomputes every CRC of a modular configuration and program pair, and replaces both
            // ref buffers with freshly serialized arrays. The loops expect at least 6 AchsBG, 8
            // SMX31 and 4 SMX33 entries. The block CRCs are written before the 32-bit totals, so
            // each total includes the updated block CRCs.
            SMX_PARAM1_TYPNoHeader SMX100ConfigHeaderStruct = (SMX_PARAM1_TYPNoHeader)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SMX_PARAM1_TYPNoHeader)));
            h.Free();
            
            //Pointer NoHeader Config
            h = GCHandle.Alloc(SMX100ProgramNoHeaderBuffer, GCHandleType.Pinned);
            SMX_PARAM2_TYP SMX100ProgramNoHeaderStruct =(SMX_PARAM2_TYP)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SMX_PARAM2_TYP)));
            h.Free();

            uint CurCRC = SMX100ConfigHeaderStruct.smx100_param1_Header.crc_param1;

            //CRC_AbsWerte calculation 
            for (int i = 0; i < 6; i++)
            {
                // Offset 6 leaves each block's first six bytes out of its CRC.
                SMX100ConfigHeaderStruct.AchsBG[i].ABG_CRC = Make_CRC16_SMXCOM(StructureToByteArray(SMX100ConfigHeaderStruct.AchsBG[i], 6), 0);
            }
            
            //CRC_PLC calculation
            for (int i=0; i < 8; i++)
            {
                SMX100ConfigHeaderStruct.SMX31[i].SMX31_CRC = Make_CRC16_SMXCOM(StructureToByteArray(SMX100ConfigHeaderStruct.SMX31[i], 6), 0);
            }
            
            //CRC_processdata calculation
            for (int i = 0; i < 4; i++)
            {
                SMX100ConfigHeaderStruct.SMX33[i].SMX32_CRC = (short)Make_CRC16_SMXCOM(StructureToByteArray(SMX100ConfigHeaderStruct.SMX33[i], 6), 0);
            }
            //CRC_Config calculation
            SMX100ConfigHeaderStruct.smx100_param1_Header.crc_param1 =0;
           // crc_param1 is zeroed, then computed over the struct from the end of
           // SMX100PARAM1_HEADER_TYP onward. The program struct gets the same treatment below,
           // using its own header size.
           SMX100ConfigHeaderStruct.smx100_param1_Header.crc_param1 = CreateCRC32(StructureToByteArray(SMX100ConfigHeaderStruct, Marshal.SizeOf(typeof(SMX100PARAM1_HEADER_TYP))), 0);

            //CRC_Program calculation
            SMX100ProgramNoHeaderStruct.smx100_param2_Header.crc_param2 = 0;
            SMX100ProgramNoHeaderStruct.smx100_param2_Header.crc_param2 = CreateCRC32(StructureToByteArray(SMX100ProgramNoHeaderStruct, Marshal.SizeOf(typeof(SMX100PARAM2_HEADER_TYP))), 0);

            // Both buffers are replaced with new arrays rather than overwritten, so other
            // references to the old arrays keep the old bytes.
            SMX100ConfigNoHeaderBuffer = StructureToByteArray(SMX100ConfigHeaderStruct);
            SMX100ProgramNoHeaderBuffer = StructureToByteArray(SMX100ProgramNoHeaderStruct);

        }

        /// <summary>
        /// Parses table-of-contents data, recomputes its CRCs, appends what OffsetTable_CRCPoints
        /// reports to CRC_Offsets, and returns the updated bytes. A null input returns null with
        /// CRC 0 and leaves the list untouched. The list is appended to, not cleared, so reusing it
        /// across calls collects entries from each call.
        /// </summary>
        public  byte[] SetCRC_TOC(byte[] TocData,out UInt32 CRC, ref List<short> CRC_Offsets)
        {
            CRC = 0;
            if (TocData != null)
            {   
                TocHead TOC = new TocHead(ref TocData);

                TOC.ReadRecurently(0);
                // calc crc
                TOC.CalcCRC(0);

                TOC.OffsetTable_CRCPoints(0, ref CRC_Offsets);
                TocData = TOC.Data;

                // The CRC value is taken from the local TocHead created above.
                CRC = TOC.Get_CRC();

            }
            return TocData;
        }
        #endregion

        #region PEXML


        /// <summary>
        /// Copies values from peXml's PEX element into VendorID and the Description fields. Nothing
        /// happens when the document is empty or its root is not PEX. Each field changes only when
        /// its element exists, so a file that omits an element leaves the previous value in place.
        /// </summary>
        public void PexmlLoadExtra()
        {
            if (peXml.InnerXml == "")
                return;

            if (null == peXml["PEX"])
                return;

            // int.TryParse writes 0 on failure, so a VendorID attribute that is not a number
            // leaves VendorID at 0, and a later document can still set it.
            if (peXml["PEX"].Attributes["VendorID"] != null)
            {
                if (VendorID == 0)
                    int.TryParse(peXml["PEX"].Attributes["VendorID"].InnerText, out VendorID);
            }

            if (peXml["PEX"]["Description"] != null)
            {
                if (peXml["PEX"]["Description"]["Installation"] != null)
                    this.Description.Installation = peXml["PEX"]["Description"]["Installation"].InnerText;
                if (peXml["PEX"]["Description"]["Customer"] != null)
                    this.Description.Customer = peXml["PEX"]["Description"]["Customer"].InnerText;
                if (peXml["PEX"]["Description"]["Supplier"] != null)
                    this.Description.Supplier = peXml["PEX"]["Description"]["Supplier"].InnerText;
                if (peXml["PEX"]["Description"]["Installer"] != null)
                    this.Description.Installer = peXml["PEX"]["Description"]["Installer"].InnerText;
                if (peXml["PEX"]["Description"]["Version"] != null)
                    this.Description.Version = peXml["PEX"]["Description"]["Version"].InnerText;
                // Element names and field names differ in numbering: Phone and Fax fill Phone1 and
                // Fax1, while Phone2 to Phone4 and Fax2 to Fax4 keep their numbers. The lock flags
                // below follow the same scheme.
                if (peXml["PEX"]["Description"]["Phone"] != null)
                    this.Description.Phone1 = peXml["PEX"]["Description"]["Phone"].InnerText;
                if (peXml["PEX"]["Description"]["Phone2"] != null)
                    this.Description.Phone2 = peXml["PEX"]["Description"]["Phone2"].InnerText;
                if (peXml["PEX"]["Description"]["Phone3"] != null)
                    this.Description.Phone3 = peXml["PEX"]["Description"]["Phone3"].InnerText;
                if (peXml["PEX"]["Description"]["Phone4"] != null)
                    this.Description.Phone4 = peXml["PEX"]["Description"]["Phone4"].InnerText;
                if (peXml["PEX"]["Description"]["AKZ"] != null)
                    this.Description.AKZ = peXml["PEX"]["Description"]["AKZ"].InnerText;
                if (peXml["PEX"]["Description"]["Fax"] != null)
                    this.Description.Fax1 = peXml["PEX"]["Description"]["Fax"].InnerText;
                if (peXml["PEX"]["Description"]["Fax2"] != null)
                    this.Description.Fax2 = peXml["PEX"]["Description"]["Fax2"].InnerText;
                if (peXml["PEX"]["Description"]["Fax3"] != null)
                    this.Description.Fax3 = peXml["PEX"]["Description"]["Fax3"].InnerText;
                if (peXml["PEX"]["Description"]["Fax4"] != null)
                    this.Description.Fax4 = peXml["PEX"]["Description"]["Fax4"].InnerText;
                if (peXml["PEX"]["Description"]["FunctionalCharacteristic"] != null)
                    this.Description.FunctionalCharacteristic = peXml["PEX"]["Description"]["FunctionalCharacteristic"].InnerText;
                if (peXml["PEX"]["Description"]["Desc"] != null)
                    this.Description.Desc = peXml["PEX"]["Description"]["Desc"].InnerText;
                if (peXml["PEX"]["Description"]["EndCustomer"] != null)
                    this.Description.EndCustomer = peXml["PEX"]["Description"]["EndCustomer"].InnerText;
                if (peXml["PEX"]["Description"]["Labelling"] != null)
                    this.Description.Labelling = peXml["PEX"]["Description"]["Labelling"].InnerText;
                if (peXml["PEX"]["Description"]["Location"] != null)
                    this.Description.Location = peXml["PEX"]["Description"]["Location"].InnerText;
                if (peXml["PEX"]["Description"]["InstallerDesc"] != null)
                    this.Description.InstallerDesc = peXml["PEX"]["Description"]["InstallerDesc"].InnerText;
                if (peXml["PEX"]["Description"]["Configuration"] != null)
                    this.Description.Configuration = peXml["PEX"]["Description"]["Configuration"].InnerText;
                if (peXml["PEX"]["Description"]["Date"] != null)
                    this.Description.Date = peXml["PEX"]["Description"]["Date"].InnerText;
                if (peXml["PEX"]["Description"]["Hardware"] != null)
                    this.Description.Hardware = peXml["PEX"]["Description"]["Hardware"].InnerText;

                // bool.TryParse ignores case and writes false when it fails. "True" or "true" set
                // a flag, but a present element with any other text, such as "1" or "yes", clears
                // the flag instead of leaving it unchanged.
                if (peXml["PEX"]["Description"]["InstallationLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["InstallationLock"].InnerText, out this.Description.InstallationLock);
                if (peXml["PEX"]["Description"]["CustomerLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["CustomerLock"].InnerText, out this.Description.CustomerLock);
                if (peXml["PEX"]["Description"]["SupplierLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["SupplierLock"].InnerText, out this.Description.SupplierLock);
                if (peXml["PEX"]["Description"]["InstallerLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["InstallerLock"].InnerText, out this.Description.InstallerLock);
                if (peXml["PEX"]["Description"]["VersionLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["VersionLock"].InnerText, out this.Description.VersionLock);
                if (peXml["PEX"]["Description"]["PhoneLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PhoneLock"].InnerText, out this.Description.PhoneLock1);
                if (peXml["PEX"]["Description"]["PhoneLock2"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PhoneLock2"].InnerText, out this.Description.PhoneLock2);
                if (peXml["PEX"]["Description"]["PhoneLock3"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PhoneLock3"].InnerText, out this.Description.PhoneLock3);
                if (peXml["PEX"]["Description"]["PhoneLock4"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PhoneLock4"].InnerText, out this.Description.PhoneLock4);
                if (peXml["PEX"]["Description"]["AKZLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["AKZLock"].InnerText, out this.Description.AKZLock);
                if (peXml["PEX"]["Description"]["FaxLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["FaxLock"].InnerText, out this.Description.FaxLock1);
                if (peXml["PEX"]["Description"]["FaxLock2"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["FaxLock2"].InnerText, out this.Description.FaxLock2);
                if (peXml["PEX"]["Description"]["FaxLock3"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["FaxLock3"].InnerText, out this.Description.FaxLock3);
                if (peXml["PEX"]["Description"]["FaxLock4"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["FaxLock4"].InnerText, out this.Description.FaxLock4);
                if (peXml["PEX"]["Description"]["FunctionalCharacteristicLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["FunctionalCharacteristicLock"].InnerText, out this.Description.FunctionalCharacteristicLock);
                if (peXml["PEX"]["Description"]["DescLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["DescLock"].InnerText, out this.Description.DescLock);
                if (peXml["PEX"]["Description"]["EndCustomerLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["EndCustomerLock"].InnerText, out this.Description.EndCustomerLock);
                if (peXml["PEX"]["Description"]["LabellingLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["LabellingLock"].InnerText, out this.Description.LabellingLock);
                if (peXml["PEX"]["Description"]["LocationLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["LocationLock"].InnerText, out this.Description.LocationLock);
                if (peXml["PEX"]["Description"]["InstallerDescLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["InstallerDescLock"].InnerText, out this.Description.InstallerDescLock);
                if (peXml["PEX"]["Description"]["ConfigurationLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["ConfigurationLock"].InnerText, out this.Description.ConfigurationLock);
                if (peXml["PEX"]["Description"]["DateLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["DateLock"].InnerText, out this.Description.DateLock);
                if (peXml["PEX"]["Description"]["HardwareLock"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["HardwareLock"].InnerText, out this.Description.HardwareLock);
                if (peXml["PEX"]["Description"]["PMTSaveProject"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PMTSaveProject"].InnerText, out this.Description.PMTSaveProject);
                if (peXml["PEX"]["Description"]["PMTSendConfiguration"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PMTSendConfiguration"].InnerText, out this.Description.PMTSendConfiguration);
                if (peXml["PEX"]["Description"]["PMTSendPRF"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PMTSendPRF"].InnerText, out this.Description.PMTSendPRF);
                if (peXml["PEX"]["Description"]["PMTSendPDF"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PMTSendPDF"].InnerText, out this.Description.PMTSendPDF);
                if (peXml["PEX"]["Description"]["PMTSendSMF"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PMTSendSMF"].InnerText, out this.Description.PMTSendSMF);
                if (peXml["PEX"]["Description"]["PMTGeneratePMTReport"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PMTGeneratePMTReport"].InnerText, out this.Description.PMTGeneratePMTReport);
                if (peXml["PEX"]["Description"]["PMTGenerateCompleteReport"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PMTGenerateCompleteReport"].InnerText, out this.Description.PMTGenerateCompleteReport);
                // PMTGeneratePMTReportType is the only text value among these PMT entries and is
                // copied as is.
                if (peXml["PEX"]["Description"]["PMTGeneratePMTReportType"] != null)
                    this.Description.PMTGeneratePMTReportType = peXml["PEX"]["Description"]["PMTGeneratePMTReportType"].InnerText;
                if (peXml["PEX"]["Description"]["PMTLockConfiguration"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PMTLockConfiguration"].InnerText, out this.Description.PMTLockConfiguration);
                if (peXml["PEX"]["Description"]["PMTAllowCP"] != null)
                    bool.TryParse(peXml["PEX"]["Description"]["PMTAllowCP"].InnerText, out this.Description.PMTAllowCP);
              
            }
        }

        #endregion

         #region SMXDeviceInterface starting methods

        /// <summary>
        /// Opens the export dialog for a modular configuration already stored in ConfigBuffer, with
        /// program bytes in ProgBuffer. It prepares the .peXML description, parses ConfigBuffer
        /// into Cfg and SMX100, and shows the dialog when the encoder table loads and ProgBuffer is
        /// not empty. Unlike the other start methods, it calls neither PreConfig nor ReadProject.
        /// Any exception is reported, sets ForceClose and runs FinalizeRequest.
        /// </summary>
        public void DoBinaryOperationModular(StartupParametersSMXModular inval)
        {
            
            Device_Type=DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId);
            IsLocked = inval.IsLocked;
            
            languageID = inval.languageID;
            VendorID = inval.VendorID;
            // Only these two vendor values switch the PDF report on. Nothing here switches it off,
            // so once set it stays on for the rest of the process.
            if ((VendorID == 12) || (VendorID == 2))
                Config.PDFReport = true;

            SMXDeviceInterface_pmt_xml_org = new XmlDocument();
            outputFilename = inputFilename = inval.DocName;
            if (inputFilename.Length == 0)
                inputFilename = "Untitled";
            
            try
            {

                // With no folder part, the .peXML name stays relative, so Untitled gives
                // Untitled.peXML; otherwise the file is placed beside the input.
                if (Path.GetDirectoryName(inputFilename).Length == 0 )
                    outputFilename = Path.GetFileNameWithoutExtension(inputFilename) + ".peXML";
                else outputFilename = GetDirectoryNameX(inputFilename) + Path.GetFileNameWithoutExtension(inputFilename) + ".peXML";

                // A new PEX template, whose comment records the creation time, is built only while
                // peXml is empty. An existing .peXML is then loaded in its place, so a description
                // loaded earlier is kept.
                if (peXml.InnerXml == "")
                {
                    peXml = new XmlDocument { XmlResolver = null };
                    peXml.LoadXml("<PEX> </PEX>\n<!--Created by SMXDeviceInterface Pmt-Export: " + DateTime.Now.ToString() + "-->");
                    if (System.IO.File.Exists(outputFilename))
                    {
                        peXml.Load(outputFilename);
                        PexmlLoadExtra();
                    }
                }
                
                Int32 SMXConfigSize = 0;
                SMXDeviceInterface_pmt_xml_org.Load(GetDirectoryNameX(Application.ExecutablePath) + "PMT_Modular.xml");
                SMXConfigSize = Marshal.SizeOf(typeof(SMX_PARAM1_TYP));
                if (ConfigBuffer != null)
                {

                    // Cfg gets the SMX_PARAM1_TYP size and ConfigBuffer is copied to its start. A
                    // shorter input is zero-padded; a longer one throws and ends in the error path
                    // below. A null ConfigBuffer skips this step, and IsConfigLoaded keeps its
                    // value.
                    Cfg = new byte[SMXConfigSize];
                    BakCfg = new byte[Cfg.Length];
                    ConfigBuffer.CopyTo(Cfg, 0);
                    Cfg.CopyTo(BakCfg, 0);

                    GCHandle h = GCHandle.Alloc(Cfg, GCHandleType.Pinned);
                    SMX100 = (SMX_PARAM1_TYP)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(SMX_PARAM1_TYP)));
                    h.Free();
                    this.binfilehandler = new BinFileHandler(Cfg);
                    IsConfigLoaded = true;
               
               }

                DataIsDirty = false;

                Config.FormCase = Config.ShowingCase.Export;
                
                // ProgBuffer must already be stored, by SaveProg or Init, before this call; an
                // empty one skips the dialog.
                if (GetEncoderTable())
                    if (ProgBuffer.Length != 0)
                        ShowDialog();

            }
            catch (Exception e)
            {
                // Error path used in this form by every start method: the exception text is shown,
                // ForceClose is set, and FinalizeRequest closes any dialog and saves the settings.
                ForceClose = true;
                DiMessageHelper.ShowMessage(e.Message);
                FinalizeRequest();
            }

        }
        /// <summary>
        /// Compact counterpart of DoBinaryOperationModular. It reads PreConfig and, through
        /// ReadProject, any .PMT package, then prepares the .peXML description and loads
        /// PMT_Compact.xml. Cfg is not rebuilt here, so the configuration must already be stored,
        /// as Main does with SaveConfigCompact. The dialog opens only when the encoder table loads.
        /// </summary>
        public void DoBinaryOperationCompact(StartupParametersSMXCompact inval)
        {
           
            Device_Type = DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId);
            IsLocked = inval.IsLocked;
            languageID = inval.languageID;
            VendorID = inval.VendorID;

            string preInputArg = "";
            int preDeviceType = Device_Type;
            // PreConfig's ref results land in local variables that are then dropped; only the
            // Config flags it sets take effect here.
            PreConfig(ref preInputArg, ref preDeviceType, DeviceId);



            SMXDeviceInterface_pmt_xml_org = new XmlDocument();
            outputFilename = inputFilename = inval.DocName;
            if (inputFilename.Length == 0)
                inputFilename = "Untitled";
            if ((VendorID == 12) || (VendorID == 2))
                Config.PDFReport = true;
            try
            {
                // ReadProject runs before the template step, so a .PEXML entry in a package fills
                // peXml first and the template below is skipped.
                ReadProject();

                if (Path.GetDirectoryName(inputFilename).Length ==0)
                    outputFilename = Path.GetFileNameWithoutExtension(inputFilename) + ".peXML";
                else outputFilename = GetDirectoryNameX(inputFilename) + Path.GetFileNameWithoutExtension(inputFilename) + ".peXML";

                if (peXml.InnerXml == "")
                {
                    peXml = new XmlDocument { XmlResolver = null };
                    peXml.LoadXml("<PEX> </PEX>\n<!--Created by SMXDeviceInterface Pmt-Export: " + DateTime.Now.ToString() + "-->");
                    if (System.IO.File.Exists(outputFilename))
                    {
                        peXml.Load(outputFilename);
                        PexmlLoadExtra();
                    }
                }

                

                SMXDeviceInterface_pmt_xml_org.Load(GetDirectoryNameX(Application.ExecutablePath) + "PMT_Compact.xml");

                DataIsDirty = false;
                Config.FormCase = Config.ShowingCase.Export;

                
                if (GetEncoderTable())
                    ShowDialog();

            }
            catch (Exception e)
            {

                ForceClose = true;
                DiMessageHelper.ShowMessage(e.Message);
                FinalizeRequest();

            }
        }

        /// <summary>
        /// Opens the dialog in Device mode for a modular device. Only PMT_Modular.xml is loaded; no
        /// configuration is copied and no encoder check is made, so the dialog opens even without
        /// stored data.
        /// </summary>
        public void DoDeviceOperationModular(StartupParametersSMXModular inval)
        {
            Device_Type=DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId);
            IsLocked = inval.IsLocked;
            languageID = inval.languageID;
            VendorID = inval.VendorID;

            string preInputArg = "";
            int preDeviceType = Device_Type;
            PreConfig(ref preInputArg, ref preDeviceType, DeviceId);

            if ((VendorID == 12) || (VendorID == 2))
                Config.PDFReport = true;

            BlockEventHandler = inval.BlockEventHandler;
            ActiveFunctionBlock =inval.ActFunctionBlock;
            SMXDeviceInterface_pmt_xml_org = new XmlDocument();
            outputFilename = inputFilename = inval.DocName;
            
            if (inputFilename.Length == 0)
                inputFilename = "Untitled";
            try
            {
                // Here the .peXML name is always built through GetDirectoryNameX. For a name
                // without a folder this gives the same relative result as the other start methods.
                outputFilename = GetDirectoryNameX(inputFilename) + Path.GetFileNameWithoutExtension(inputFilename) + ".peXML";
                
                Int32 SMXConfigSize = 0;
                SMXDeviceInterface_pmt_xml_org.Load(GetDirectoryNameX(Application.ExecutablePath) + "PMT_Modular.xml");
                SMXConfigSize = Marshal.SizeOf(typeof(SMX_PARAM1_TYP));
                Config.FormCase = Config.ShowingCase.Device;

                
                    ShowDialog();
            }
            catch (Exception e)
            {
                ForceClose = true;
                DiMessageHelper.ShowMessage(e.Message);
                FinalizeRequest();
            }
            

        }
        /// <summary>
        /// Starts the editing dialog from plain start parameters and discards the returned form.
        /// </summary>
        public void StartDeviceInterface(StartupParameters Parameters)
        { 
            StartDeviceInterfacePrivate(Parameters);
        }

        /// <summary>
        /// Returns the created form. doNotShowDialog is passed on as isLibrary, so when it is true
        /// the form is configured but left hidden.
        /// </summary>
        public DialogForm StartDeviceInterfaceExFromSafePlc2(StartupParameters_Ex Parameters, ConnectClass connectClass, bool doNotShowDialog)
        {
            return StartDeviceInterfaceExPrivate(Parameters, connectClass, doNotShowDialog);
        }

        public ExportDialogForm StartExportFromSafePlc2(StartupParameters_Ex Parameters, ConnectClass connectClass)
        {
            return StartExportPrivate_Ex(Parameters, connectClass);
        }

        /// <summary>
        /// Common start path for StartDeviceInterface and the _Ex variants. It copies the
        /// parameters into the instance and runs PreConfig and ReadProject. In Export and SafePMT
        /// modes it prepares the .peXML description. It then loads the descriptor XML for the
        /// device type and, for compact devices, the encoder table, and shows the dialog. It
        /// returns the form, or null after an encoder failure or any exception.
        /// </summary>
        private DialogForm StartDeviceInterfacePrivate(StartupParameters Parameters, ConnectClass connectClass = null, bool isLibrary=false)
        {
            StartupParameter = Parameters;
            Device_Type = Parameters.Device_Type;
            IsLocked = Parameters.IsLocked;
            languageID = Parameters.languageID;
            VendorID = Parameters.VendorID;

            string preInputArg = "";
            int preDeviceType = Device_Type;
            PreConfig(ref preInputArg, ref preDeviceType, DeviceId);

            if ((VendorID == 12) || (VendorID == 2))
                Config.PDFReport = true;

            BlockEventHandler = Parameters.BlockEventHandler;
            ActiveFunctionBlock = Parameters.ActFunctionBlock;
            Xml_DescriptorFile = Parameters.Xml_DescriptorFile;
            Data_length = Parameters.Data_length;

            SMXDeviceInterface_pmt_xml_org = new XmlDocument();
          

            outputFilename = inputFilename = Parameters.DocName;

            if (inputFilename.Length == 0)
                inputFilename = "Untitled";
            DialogForm form = null;
            try
            {
                ReadProject();
                if (Path.GetDirectoryName(inputFilename).Length == 0)
                    outputFilename = Path.GetFileNameWithoutExtension(inputFilename) + ".peXML";
                else outputFilename = GetDirectoryNameX(inputFilename) + Path.GetFileNameWithoutExtension(inputFilename) + ".peXML";


                    // Parameters.ShowCase overrides any mode PreConfig may have set.
                    Config.FormCase = Parameters.ShowCase;
                if ((Config.FormCase == Config.ShowingCase.Export) || (Config.FormCase == Config.ShowingCase.SafePMT))
                {

                    if (peXml.InnerXml == "")
                    {
                        peXml = new XmlDocument { XmlResolver = null };
                        peXml.LoadXml("<PEX> </PEX>\n<!--Created by SMXDeviceInterface Pmt-Export: " + DateTime.Now.ToString() + "-->");
                        if (System.IO.File.Exists(outputFilename))
                        {
                            peXml.Load(outputFilename);
                            PexmlLoadExtra();
                        }
                    }
                    DataIsDirty = false;
                }
              
              
                    // PMT_TOC.xml is loaded first as the fallback. An Unknown device replaces it
                    // with Xml_DescriptorFile when that file exists, and a known type replaces it
                    // inside InitializeDeviceTypeXmlDescriptions.
                    SMXDeviceInterface_pmt_xml_org.Load(GetDirectoryNameX(Application.ExecutablePath) + "PMT_TOC.xml");
                bool DoIt = true;
                {
                    if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                    {
                        if (System.IO.File.Exists(Xml_DescriptorFile))
                            SMXDeviceInterface_pmt_xml_org.Load(Xml_DescriptorFile);
                    }
                    // For known types, InitializeDeviceTypeXmlDescriptions also overwrites
                    // Data_length with the size of that type's struct.
                    InitializeDeviceTypeXmlDescriptions(Device_Type);
                    if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                    {
                        DoIt=GetEncoderTable();
                    }
                }

                // This runs after InitializeDeviceTypeXmlDescriptions, so when an _Ex caller
                // allows a variable size, its Data_length replaces the type-derived one. If this
                // check ran earlier, the type size would win.
                if (StartupParameter_Ex !=null && StartupParameter_Ex.allowVarConfigSize)
                    Data_length = StartupParameter.Data_length;

                if (DoIt)
                { 
                    form = ShowDialog(isLibrary,connectClass);
                }
            }
           
            catch (Exception e)
            {
                ForceClose = true;
                DiMessageHelper.ShowMessage(e.Message);
                FinalizeRequest();
            }

            return form;
        }

   /// <summary>
   /// Same preparation as StartDeviceInterfacePrivate, but it opens the export dialog and returns
   /// it (null when the project is incomplete or the encoder table fails).
   /// </summary>
   private ExportDialogForm StartExportPrivate(StartupParameters Parameters, ConnectClass connectClass = null)
        {
            // Prepares the instance like StartDeviceInterfacePrivate, but ends in
            // ShowExportDialog, which needs an assigned CompilationHelper, and never applies the
            // variable-size Data_length.
            StartupParameter = Parameters;
            Device_Type = Parameters.Device_Type;
            IsLocked = Parameters.IsLocked;
            languageID = Parameters.languageID;
            VendorID = Parameters.VendorID;

            string preInputArg = "";
            int preDeviceType = Device_Type;
            PreConfig(ref preInputArg, ref preDeviceType, DeviceId);
            if ((VendorID == 12) || (VendorID == 2))
                Config.PDFReport = true;

            BlockEventHandler = Parameters.BlockEventHandler;
            ActiveFunctionBlock = Parameters.ActFunctionBlock;
            Xml_DescriptorFile = Parameters.Xml_DescriptorFile;
            Data_length = Parameters.Data_length;

            SMXDeviceInterface_pmt_xml_org = new XmlDocument();
          

            outputFilename = inputFilename = Parameters.DocName;

            if (inputFilename.Length == 0)
                inputFilename = "Untitled";
            ExportDialogForm form = null;
            try
            {
                ReadProject();
                if (Path.GetDirectoryName(inputFilename).Length == 0)
                    outputFilename = Path.GetFileNameWithoutExtension(inputFilename) + ".peXML";
                else outputFilename = GetDirectoryNameX(inputFilename) + Path.GetFileNameWithoutExtension(inputFilename) + ".peXML";


                Config.FormCase = Parameters.ShowCase;
                if ((Config.FormCase == Config.ShowingCase.Export) || (Config.FormCase == Config.ShowingCase.SafePMT))
                {

                    if (peXml.InnerXml == "")
                    {
                        peXml = new XmlDocument { XmlResolver = null };
                        peXml.LoadXml("<PEX> </PEX>\n<!--Created by SMXDeviceInterface Pmt-Export: " + DateTime.Now.ToString() + "-->");
                        if (System.IO.File.Exists(outputFilename))
                        {
                            peXml.Load(outputFilename);
                            PexmlLoadExtra();
                        }
                    }
                    DataIsDirty = false;
                }
              
              
                    SMXDeviceInterface_pmt_xml_org.Load(GetDirectoryNameX(Application.ExecutablePath) + "PMT_TOC.xml");
                bool DoIt = true;
                {
                    if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                    {
                        if (System.IO.File.Exists(Xml_DescriptorFile))
                            SMXDeviceInterface_pmt_xml_org.Load(Xml_DescriptorFile);
                    }
                    InitializeDeviceTypeXmlDescriptions(Device_Type);
                    if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                    {
                        DoIt=GetEncoderTable();
                    }
                }

             

                if (DoIt)
                {

                    form = ShowExportDialog(connectClass);

                
                }
            }
           
            catch (Exception e)
            {
                ForceClose = true;
                DiMessageHelper.ShowMessage(e.Message);
                FinalizeRequest();
            }

            return form;
        }
        /// <summary>
        /// Starts from extended parameters and discards the returned form.
        /// </summary>
        public void StartDeviceInterfaceEx(StartupParameters_Ex Parameters)
        {
          StartDeviceInterfaceExPrivate(Parameters);
        }

        private DialogForm StartDeviceInterfaceExPrivate(StartupParameters_Ex Parameters, ConnectClass connectClass = null, bool isLibrary=false)
        {
            // Parameters must not be null here, unlike in the export variant. StartupParameter_Ex
            // is set first so that the common path can see allowVarConfigSize; the fields are then
            // copied onto the shared StartupParameter object.
            StartupParameter_Ex = Parameters;
            StartupParameter.Device_Type = Parameters.Device_Type;
            StartupParameter.IsLocked = Parameters.IsLocked;
            StartupParameter.languageID = Parameters.languageID;
            StartupParameter.VendorID = Parameters.VendorID;
            StartupParameter.BlockEventHandler = Parameters.BlockEventHandler;
            StartupParameter.ActFunctionBlock = Parameters.ActFunctionBlock;
            StartupParameter.Xml_DescriptorFile = Parameters.Xml_DescriptorFile;
            StartupParameter.Data_length = Parameters.Data_length;
            StartupParameter.DocName = Parameters.DocName;
            StartupParameter.ShowCase = Parameters.ShowCase;
            StartupParameter.DeviceAddress = Parameters.DeviceAddress;
            StartupParameter.SetDefaults = Parameters.SetDefaults;
            StartupParameter.DefaultConnection_Media = Parameters.DefaultConnection_Media;
            StartupParameter.Device_Type = Parameters.Device_Type;
            StartupParameter.DefaultIP = Parameters.DefaultIP;
            StartupParameter.DefaultRPCIP = Parameters.DefaultRPCIP;
            StartupParameter.DefaultRPCDLLPath = Parameters.DefaultRPCDLLPath;
            StartupParameter.DefaultEmulatorDLLPath = Parameters.DefaultEmulatorDLLPath;
            StartupParameter.DisableScope = Parameters.DisableScope;
            StartupParameter.DisableDiagnosis = Parameters.DisableDiagnosis;
            StartupParameter.DisableDiagnosisEncoders = Parameters.DisableDiagnosisEncoders;
            return StartDeviceInterfacePrivate(StartupParameter, connectClass, isLibrary);

        }

        private ExportDialogForm StartExportPrivate_Ex(StartupParameters_Ex Parameters, ConnectClass connectClass = null)
        {
            StartupParameter_Ex = Parameters;
            // A null argument is accepted. StartupParameter_Ex becomes null, and the export starts
            // with whatever StartupParameter held from earlier.
            if (Parameters != null)
            {
                StartupParameter.Device_Type = Parameters.Device_Type;
                StartupParameter.IsLocked = Parameters.IsLocked;
                StartupParameter.languageID = Parameters.languageID;
                StartupParameter.VendorID = Parameters.VendorID;
                StartupParameter.BlockEventHandler = Parameters.BlockEventHandler;
                StartupParameter.ActFunctionBlock = Parameters.ActFunctionBlock;
                StartupParameter.Xml_DescriptorFile = Parameters.Xml_DescriptorFile;
                StartupParameter.Data_length = Parameters.Data_length;
                StartupParameter.DocName = Parameters.DocName;
                StartupParameter.ShowCase = Parameters.ShowCase;
                StartupParameter.DeviceAddress = Parameters.DeviceAddress;
                StartupParameter.SetDefaults = Parameters.SetDefaults;
                StartupParameter.DefaultConnection_Media = Parameters.DefaultConnection_Media;
                StartupParameter.Device_Type = Parameters.Device_Type;
                StartupParameter.DefaultIP = Parameters.DefaultIP;
                StartupParameter.DefaultRPCIP = Parameters.DefaultRPCIP;
                StartupParameter.DefaultRPCDLLPath = Parameters.DefaultRPCDLLPath;
                StartupParameter.DefaultEmulatorDLLPath = Parameters.DefaultEmulatorDLLPath;
                StartupParameter.DisableScope = Parameters.DisableScope;
                StartupParameter.DisableDiagnosis = Parameters.DisableDiagnosis;
                StartupParameter.DisableDiagnosisEncoders = Parameters.DisableDiagnosisEncoders;    
            }
          
            return StartExportPrivate(StartupParameter, connectClass);

        }
 
        /// <summary>
        /// Opens the dialog in Device mode for a compact device after loading PMT_Compact.xml, but
        /// only when the encoder table loads. Like the modular variant, it stores no configuration
        /// itself.
        /// </summary>
        public void DoDeviceOperationCompact(StartupParametersSMXCompact inval)
       {
            
           Device_Type = DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId);
           IsLocked = inval.IsLocked;
           languageID = inval.languageID;
           VendorID = inval.VendorID;
           
          BlockEventHandler = inval.BlockEventHandler;
          ActiveFunctionBlock = inval.ActFunctionBlock;

           string preInputArg = "";
            int preDeviceType = Device_Type;
            PreConfig(ref preInputArg, ref preDeviceType, DeviceId);

           if ((VendorID == 12) || (VendorID == 2))
               Config.PDFReport = true;
          
            
            SMXDeviceInterface_pmt_xml_org = new XmlDocument();
           outputFilename = inputFilename = inval.DocName;

           
           
           if (inputFilename.Length == 0)
               inputFilename = "Untitled";
           try
           {
               
                   outputFilename = GetDirectoryNameX(inputFilename) + Path.GetFileNameWithoutExtension(inputFilename) + ".peXML";

               Int32 SMXConfigSize = 0;
               SMXDeviceInterface_pmt_xml_org.Load(GetDirectoryNameX(Application.ExecutablePath) + "PMT_Compact.xml");
               SMXConfigSize = Marshal.SizeOf(typeof(SMXTransfer_TYP));
           Config.FormCase = Config.ShowingCase.Device;
           {
               if(GetEncoderTable())
                ShowDialog();
           }
           }
           catch (Exception e)
           {

               ForceClose = true;
               DiMessageHelper.ShowMessage(e.Message);
               FinalizeRequest();

           }
       }

        #endregion




        #region misc methods for control operation


        /// <summary>
        /// Refreshes the static encoder combination table and reports success as a bool. A library
        /// result other than 1, or any exception, shows a message and returns false; the start
        /// paths that check it then skip the dialog.
        /// </summary>
        public  bool GetEncoderTable()
        {
            try
            {
                if (GetEncCombinationTable(ref encCombTable) != 1) //Encoder combination table load
                {
                    DiMessageHelper.ShowMessage("Can't load encoder information from dllAxisCfg.dll");
                    return false;
                }
            }
            catch (Exception e)
            {
                DiMessageHelper.ShowMessage(e.Message);
                return false;
            }
            return true;
        }


        




        #region methods to control Manager pannel for async config download

        

        /// <summary>
        /// Returns the directory part with a trailing backslash, or an empty string when the path
        /// has no directory, so callers can append a file name directly. C:\Data\a.cfd gives
        /// C:\Data\, a.cfd gives an empty string, and C:\x gives C:\ with no second backslash. A
        /// root path or null makes GetDirectoryName return null, and the Length access then throws.
        /// </summary>
        public string GetDirectoryNameX (string path)
        {
            string ret = System.IO.Path.GetDirectoryName (path);
            if (ret.Length > 0)
              if (ret[ret.Length-1] != '\\')
                   ret = ret + "\\";
            return ret;
            
        }

        #endregion

        /// <summary>
        /// Loads the descriptor XML and sets Data_length for the compact, DCS and modular types;
        /// any other type changes neither. DCS uses the compact descriptor but the SMX_PARAM1_TYP
        /// size.
        /// </summary>
        public void InitializeDeviceTypeXmlDescriptions(int type)
        {
            if (type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                SMXDeviceInterface_pmt_xml_org.Load(GetDirectoryNameX(Application.ExecutablePath) + "PMT_Compact.xml");
                Data_length = Marshal.SizeOf(typeof(SMXTransfer_TYP));
            }
            if (type == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
            {
                SMXDeviceInterface_pmt_xml_org.Load(GetDirectoryNameX(Application.ExecutablePath) + "PMT_Compact.xml");
                Data_length = Marshal.SizeOf(typeof(SMX_PARAM1_TYP));
            }
            if (type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                SMXDeviceInterface_pmt_xml_org.Load(GetDirectoryNameX(System.Windows.Forms.Application.ExecutablePath) + "PMT_Modular.xml");
                Data_length = Marshal.SizeOf(typeof(SMX_PARAM1_TYP));
            }
        }

        /// <summary>
        /// Returns the export descriptor from the compilation layout. The first call packs
        /// PMT_Export.xml from the executable's folder into the layout, and later calls read that
        /// packed copy, so once it is packed, changes to the file on disk no longer apply.
        /// </summary>
        public XmlDocument InitializeExportXmlDescriptions()
        {
            SMXDeviceInterface_pmt_xml_export = new XmlDocument();
            if (!CompilationHelper.ContainsFile("PMT_Export.xml"))
            {
                CompilationHelper.PackFileToLayout("PMT_Export.xml", File.ReadAllBytes(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\PMT_Export.xml"));
            }
            byte[] Buffer = CompilationHelper.GetFileFromLayout("PMT_Export.xml");
            SMXDeviceInterface_pmt_xml_export.Load(new MemoryStream(Buffer));
            return SMXDeviceInterface_pmt_xml_export;
        }
        #endregion

        #region  PMT Import Load section
        /// <summary>
        /// Reads the description and password entries of a .PMT project package. It acts only when
        /// the input's extension is exactly ".PMT" in upper case and the file exists; any other
        /// input returns true without reading anything, so project.pmt is skipped. It returns false
        /// when the password prompt is cancelled or an entry fails.
        /// </summary>
        public bool ReadProject()
        {
            string Secondfile = "";
            if ((System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".PEXML")) && (!(System.IO.Path.GetExtension(inputFilename).Equals(".PMT"))))
                Secondfile = GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".PEXML";
            string ContFile = GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".PMT";
            if ((System.IO.File.Exists(ContFile)) && (System.IO.Path.GetExtension(inputFilename).Equals(".PMT")))
            {
                Exp.PCradioButton.Checked = true; Config.PackageContainer = true;
                int flags;
                Package ProjectPackage = new Package();

                // LoadPackage returns 1 on success. Any other result brings up the password
                // prompt, which repeats until a password loads the package or the user cancels.
                // Each attempt's password is copied into the export form and Config.password, so
                // the last one tried is kept.
                if (ProjectPackage.LoadPackage(ContFile, null) != 1)
                {
                    Exp.EPcheckBox.Checked = true; Config.PassProtect = true;
                    PasswordForm passwordForm = new PasswordForm(languageID);
                    flags = 0;
                    while (flags != 1)
                    {
                        passwordForm.ShowDialog();
                        if (passwordForm.DialogResult == DialogResult.Cancel)
                            return false;
                        flags = ProjectPackage.LoadPackage(ContFile, passwordForm.PasstextBox.Text);
                        Exp.CPasstextBox.Text = Exp.PasstextBox.Text = passwordForm.PasstextBox.Text; Config.password = passwordForm.PasstextBox.Text;
                    }
                }
                // Only .PSW and .PEXML entries are read here; Init handles the configuration, CRC
                // and report entries. An exception on any entry stops the loop and returns false.
                foreach (string PkgFileName in ProjectPackage.FileNames())
                {

                    try
                    {

                        switch (System.IO.Path.GetExtension(PkgFileName).ToUpper())
                        {

                            case ".PSW":
                                PasswordHash = System.Text.Encoding.ASCII.GetString(ProjectPackage.GetFileContent(PkgFileName));
                                IsValuesLocked = true;
                                break;

                            case ".PEXML":
                                MemoryStream stream = new MemoryStream(ProjectPackage.GetFileContent(PkgFileName));
                                peXml.Load(stream);
                                PexmlLoadExtra();
                                stream.Close();
                                break;
                            default:
                                break;

                        }

                    }
                    catch (Exception e)
                    {

                        DiMessageHelper.ShowMessage(e.Message);
                        return false;
                    }
                }
               
            }
            return true;
        }
        /// <summary>
        /// Loads a project from inputFilename into the instance and the static buffers, with the
        /// path chosen by extension. .CFD and .CFD100CONF1 are binary configurations, .PEXML looks
        /// for its binary sibling, and .PMT reads everything from a package. In PMT mode it also
        /// loads originals, CRC tables, PRF and SMF, and refuses a project without a CRC table
        /// unless SkipCRCChecks is set. Most failures show a message and return false; an Unknown
        /// device type returns false silently.
        /// </summary>
        public  bool Init()
        {
            IsConfigLoaded = false;
            // Everything a previous load could have set is cleared first, so when the new project
            // lacks a file, data from the earlier project does not remain in its place.
            ExportReport = PMTValidationReport = ValidationReport = null;
            CRC_Table_Compact = null;
            OriCRC_Table_Compact = null;
            CRC_Table_Modular = null;
            OriCRC_Table_Modular = null;
            OrgCfg = Cfg = CfgExport = ProgBuffer = null;
            PasswordHash = "";
            PRF = OrgPRF = PDF = OrgPDF = SMF = OrgSMF = null;
            
            string intputfilelink = "", secondfilelink = "";
            // VendorID is reset so that PexmlLoadExtra can take the value from this project's
            // description.
            VendorID = 0;
            // The extension is upper-cased, so .cfd and .CFD behave the same here, unlike in
            // ReadProject's test.
            switch (System.IO.Path.GetExtension(inputFilename).ToUpper())
            {
                // A .CFD input in PMT mode needs a .PEXML sibling; in other modes it loads without
                // one.
                case ".CFD":
                    if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".PEXML"))
                    {
                        secondfilelink = GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".PEXML";
                    }
                    else
                    {
                        if (Config.FormCase == Config.ShowingCase.PMT )
                        {
                            DiMessageHelper.ShowMessage("No Parameter Export file detected !");return false;
                        }
                    }
                    intputfilelink = inputFilename;
                    break;

                // A .CFD100CONF1 input is accepted only when its .CFD100PROG1 sibling exists, and
                // in PMT mode it also needs a .PEXML sibling. The program file itself is read
                // after the switch.
                case ".CFD100CONF1":
                    if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".PEXML"))
                    {

                        intputfilelink = inputFilename;
                        secondfilelink = GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".PEXML";

                    }
                    else
                    {
                        if ((Config.FormCase == Config.ShowingCase.PMT ))
                        {
                            DiMessageHelper.ShowMessage("No Parameter Export file detected !");return false;
                        }
                        else
                        {
                            intputfilelink = inputFilename;
                        }
                    }

                    if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".CFD100PROG1"))
                        intputfilelink = inputFilename;
                    
                    else
                    {
                        DiMessageHelper.ShowMessage("No Prog file detected !"); return false;
                    }
                    break;

                // A .PEXML input prefers a .CFD sibling over a .CFD100CONF1 one and fails when
                // neither exists. The .PEXML itself becomes the description loaded in PMT mode.
                case ".PEXML":
                    if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".CFD"))
                        intputfilelink = GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".CFD";
                    else
                    {
                        if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".CFD100CONF1"))
                            intputfilelink = GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".CFD100CONF1";
                        else
                        {
                            DiMessageHelper.ShowMessage("No Binary Config file detected !"); return false;
                        }

                    }
                    secondfilelink = inputFilename;
                    break;

                // Package input: entries are dispatched by extension below. intputfilelink stays
                // empty, so the loose-file step after the switch is skipped.
                case ".PMT":
                    Exp.PCradioButton.Checked = true; Config.PackageContainer = true;
                    int flags = 0;
                    Package ProjectPackage = new Package();
                    
                    
                    if(!System.IO.File.Exists(inputFilename))
                    {


                        DiMessageHelper.ShowMessage("No file detected !"); return false;
                      
                    }
                    if (ProjectPackage.LoadPackage(inputFilename, null) != 1)
                    {
                        Exp.EPcheckBox.Checked = true; Config.PassProtect = true;
                        PasswordForm passwordForm = new PasswordForm(languageID);
                        flags = 0;
                        while (flags != 1)
                        {
                            passwordForm.ShowDialog();
                            if (passwordForm.DialogResult == DialogResult.Cancel)
                                return false;
                            flags = ProjectPackage.LoadPackage(inputFilename, passwordForm.PasstextBox.Text);
                            Exp.CPasstextBox.Text = Exp.PasstextBox.Text = passwordForm.PasstextBox.Text; Config.password = passwordForm.PasstextBox.Text;
                        }
                    }
                    foreach (string PkgFileName in ProjectPackage.FileNames())
                    {

                        try
                        {

                            switch (System.IO.Path.GetExtension(PkgFileName).ToUpper())
                            {

                                // An image that cannot be decoded is ignored and leaves
                                // PictureBoxImage unchanged.
                                case ".IMG":
                                    try
                                    {
                                        PictureBoxImage = new Bitmap(new MemoryStream(ProjectPackage.GetFileContent(PkgFileName)));
                                    }
                                    catch
                                    { }
                                    break;

                                case ".PSW":
                                    PasswordHash = System.Text.Encoding.ASCII.GetString(ProjectPackage.GetFileContent(PkgFileName));
                                    IsValuesLocked = true;
                                    break;
                                case ".PRF":
                                    SavePRF(ProjectPackage.GetFileContent(PkgFileName));
                                    break;
                                case ".PDFBIN":
                                    SavePDF(ProjectPackage.GetFileContent(PkgFileName));
                                    break;

                                case ".SMF":
                                    SaveSMF(ProjectPackage.GetFileContent(PkgFileName), false);
                                    break;

                                // A .PDF or .XLSX entry is taken as the validation or export
                                // report when its name contains the matching Config name. .PDFBIN
                                // is the PDF table handled above.
                                case ".PDF":
                                case ".XLSX":
                                    if ((PkgFileName.Contains(Config.ValidationReport)))

                                    {
                                        ValidationReportFileName = PkgFileName; ValidationReport = new byte[ProjectPackage.GetFileContent(PkgFileName).Length]; ProjectPackage.GetFileContent(PkgFileName).CopyTo(ValidationReport, 0);
                                    }
                                    if ((PkgFileName.Contains(Config.ExportReport)))

                                    {
                                        ExportReportFileName = PkgFileName; ExportReport = new byte[ProjectPackage.GetFileContent(PkgFileName).Length]; ProjectPackage.GetFileContent(PkgFileName).CopyTo(ExportReport, 0);
                                    }
                               
                                    break;

                                // A CRC entry of exactly the struct's size is used whole. Any
                                // other length is read from byte 500 onward, and an entry too
                                // short for that throws, which makes Init return false.
                                case ".CRC":
                                    byte[] CRCBuffer = new byte[System.Runtime.InteropServices.Marshal.SizeOf(typeof(PMT_CRC_Compact))];
                                    if(ProjectPackage.GetFileContent(PkgFileName).Length == CRCBuffer.Length)
                                        ProjectPackage.GetFileContent(PkgFileName).CopyTo(CRCBuffer, 0);
                                    else Buffer_Manipulation.BlockCopy(ProjectPackage.GetFileContent(PkgFileName), 500, CRCBuffer, 0, CRCBuffer.Length);
                                    GCHandle h = GCHandle.Alloc(CRCBuffer, GCHandleType.Pinned);
                                    // The two PtrToStructure calls give two separate objects from
                                    // the same bytes, so later edits to the working table leave
                                    // the Ori table as it was read.
                                    CRC_Table_Compact = (PMT_CRC_Compact)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(PMT_CRC_Compact)));
                                    OriCRC_Table_Compact = (PMT_CRC_Compact)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(PMT_CRC_Compact)));
                                    h.Free();
                                    break;
                                case ".CRCM":
                                    CRCBuffer = new byte[Marshal.SizeOf(typeof(PMT_CRC_Modular))];
                                    if (ProjectPackage.GetFileContent(PkgFileName).Length == CRCBuffer.Length)
                                        ProjectPackage.GetFileContent(PkgFileName).CopyTo(CRCBuffer, 0);
                                    else Buffer_Manipulation.BlockCopy(ProjectPackage.GetFileContent(PkgFileName), 500, CRCBuffer, 0, CRCBuffer.Length);
                                    h = GCHandle.Alloc(CRCBuffer, GCHandleType.Pinned);
                                    CRC_Table_Modular = (PMT_CRC_Modular)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(PMT_CRC_Modular)));
                                    OriCRC_Table_Modular = (PMT_CRC_Modular)(Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(PMT_CRC_Modular)));
                                    h.Free();
                                    break;

                                case ".CFD":
                                    {
                                        Cfg = new byte[ProjectPackage.GetFileContent(PkgFileName).Length];
                                        ProjectPackage.GetFileContent(PkgFileName).CopyTo(Cfg, 0);
                                    }
                                    // In PMT mode a .CFD entry sets the device type to compact and
                                    // a .CFD100CONF1 entry sets it to modular, replacing the type
                                    // that came from PreConfig.
                                    if (Config.FormCase == Config.ShowingCase.PMT)
                                        Device_Type = DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId);
                                    break;

                                case ".CFD_ORI":
                                    OrgCfg = new byte[ProjectPackage.GetFileContent(PkgFileName).Length];
                                    ProjectPackage.GetFileContent(PkgFileName).CopyTo(OrgCfg, 0);

                                    break;

                                case ".CFD100CONF1_ORI":
                                    OrgCfg = new byte[ProjectPackage.GetFileContent(PkgFileName).Length];
                                    ProjectPackage.GetFileContent(PkgFileName).CopyTo(OrgCfg, 0);

                                    break;

                                // A modular configuration entry needs a .CFD100PROG1 entry with
                                // the same base name, which is copied into a fixed 24636-byte
                                // ProgBuffer. A longer entry throws and Init returns false; a
                                // shorter one is zero-padded.
                                case ".CFD100CONF1":
                                    Cfg = new byte[ProjectPackage.GetFileContent(PkgFileName).Length];
                                    ProjectPackage.GetFileContent(PkgFileName).CopyTo(Cfg, 0);
                                {
                                    ProgBuffer = new byte[24636];
                                    ProjectPackage.GetFileContent(System.IO.Path.GetFileNameWithoutExtension(PkgFileName) + ".CFD100PROG1").CopyTo(ProgBuffer, 0);
                                    if ((Config.FormCase == Config.ShowingCase.PMT ))
                                        Device_Type = DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId);
                                }
                                    break;

                                case ".PEXML":
                                    MemoryStream stream = new MemoryStream(ProjectPackage.GetFileContent(PkgFileName));
                                    peXml.Load(stream);
                                    PexmlLoadExtra();
                                    stream.Close();
                                    break;
                                default:
                                    break;

                            }

                        }
                        catch (Exception e)
                        {

                            DiMessageHelper.ShowMessage(e.Message);
                            return false;
                        }
                    }
                    break;
                default:
                    break;

            }
        
            try
            {
                // Loose-file path: the whole binary is read into Cfg at its own length.
                if (intputfilelink.Length != 0)
                {
                    FileStream flstrm = null;
                    flstrm = new System.IO.FileStream(intputfilelink, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    Cfg = new byte[flstrm.Length];
                    flstrm.Read(Cfg, 0, (int)flstrm.Length);
                    flstrm.Close();
                    {
                        // PMT mode requires the original binary beside the input, named by
                        // appending _ORI to the full file name (a.cfd needs a.cfd_ORI). The CRC
                        // tables are read too when present.
                        if (Config.FormCase == Config.ShowingCase.PMT )
                        {
                            if (!System.IO.File.Exists(intputfilelink + "_ORI"))
                            {
                                DiMessageHelper.ShowMessage("No Binary Original Config file detected !");
                                return false;
                            }
                            flstrm = new System.IO.FileStream(intputfilelink + "_ORI", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                            OrgCfg = new byte[flstrm.Length];
                            flstrm.Read(OrgCfg, 0, (int)flstrm.Length);
                            flstrm.Close();

                            if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".CRC"))
                            {
                                flstrm = new System.IO.FileStream(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".CRC", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                                byte[] tmp = new byte[System.Runtime.InteropServices.Marshal.SizeOf(typeof(PMT_CRC_Compact))];
                                if(tmp.Length == flstrm.Length) flstrm.Read(tmp, 0,System.Runtime.InteropServices.Marshal.SizeOf(typeof(PMT_CRC_Compact)));
                                else
                                {
                                     flstrm.Position = 500;
                                    flstrm.Read(tmp, 0,System.Runtime.InteropServices.Marshal.SizeOf(typeof(PMT_CRC_Compact)));
                                }
                                flstrm.Close();

                                GCHandle k = GCHandle.Alloc(tmp, GCHandleType.Pinned);
                                CRC_Table_Compact = (PMT_CRC_Compact)(Marshal.PtrToStructure(k.AddrOfPinnedObject(), typeof(PMT_CRC_Compact)));
                                OriCRC_Table_Compact = (PMT_CRC_Compact)(Marshal.PtrToStructure(k.AddrOfPinnedObject(), typeof(PMT_CRC_Compact)));
                                k.Free();

                            }
                            if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".CRCM"))
                            {
                                flstrm = new System.IO.FileStream(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".CRCM", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                                byte[] tmp = new byte[System.Runtime.InteropServices.Marshal.SizeOf(typeof(PMT_CRC_Modular))];
                                if(tmp.Length == flstrm.Length) flstrm.Read(tmp, 0,System.Runtime.InteropServices.Marshal.SizeOf(typeof(PMT_CRC_Modular)));
                                else
                                {
                                    flstrm.Position = 500;
                                    flstrm.Read(tmp, 0,System.Runtime.InteropServices.Marshal.SizeOf(typeof(PMT_CRC_Modular)));
                                }
                                flstrm.Close();

                                GCHandle k = GCHandle.Alloc(tmp, GCHandleType.Pinned);
                                CRC_Table_Modular = (PMT_CRC_Modular)(Marshal.PtrToStructure(k.AddrOfPinnedObject(), typeof(PMT_CRC_Modular)));
                                OriCRC_Table_Modular = (PMT_CRC_Modular)(Marshal.PtrToStructure(k.AddrOfPinnedObject(), typeof(PMT_CRC_Modular)));
                                k.Free();

                            }

                        }
                        // PRF and SMF companion files are loaded only in PMT mode, through the
                        // same Save methods that handle package entries.
                        if (Config.FormCase == Config.ShowingCase.PMT || false)
                        {
                            if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".PRF"))
                            {
                                flstrm = new System.IO.FileStream(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".PRF", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                                byte[] tmp = new byte[flstrm.Length];
                                flstrm.Read(tmp, 0, (int)flstrm.Length);
                                flstrm.Close();
                                SavePRF(tmp);
                            }
                            if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".SMF"))
                            {
                                flstrm = new System.IO.FileStream(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + ".SMF", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                                byte[] tmp = new byte[flstrm.Length];
                                flstrm.Read(tmp, 0, (int)flstrm.Length);
                                flstrm.Close();
                                SaveSMF(tmp, false);
                            }
                        }
                        ValidationReportFileName = ""; 
                        // The XLSX test runs after the PDF test, so when both report files exist
                        // the XLSX one is used; the export report below follows the same rule.
                        if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + (Config.ValidationReport) + ".PDF"))
                                ValidationReportFileName = System.IO.Path.GetFileNameWithoutExtension(inputFilename) + (Config.ValidationReport) + ".PDF";
                        if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + (Config.ValidationReport) + ".XLSX"))
                            ValidationReportFileName = System.IO.Path.GetFileNameWithoutExtension(inputFilename) + (Config.ValidationReport) + ".XLSX";
                            if (ValidationReportFileName.Length > 0)
                            {
                                flstrm = new System.IO.FileStream(GetDirectoryNameX(inputFilename) + ValidationReportFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                                ValidationReport = new byte[flstrm.Length];
                                flstrm.Read(ValidationReport, 0, (int)flstrm.Length);
                                flstrm.Close();
                            }
                        
                            ExportReportFileName = "";
                            if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + (Config.ExportReport) + ".PDF"))
                                ExportReportFileName = System.IO.Path.GetFileNameWithoutExtension(inputFilename) + (Config.ExportReport) + ".PDF";
                            if (System.IO.File.Exists(GetDirectoryNameX(inputFilename) + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + (Config.ExportReport) + ".XLSX"))
                                ExportReportFileName = System.IO.Path.GetFileNameWithoutExtension(inputFilename) + (Config.ExportReport) + ".XLSX";
                            if (ExportReportFileName.Length > 0)
                            {
                                flstrm = new System.IO.FileStream(GetDirectoryNameX(inputFilename) + ExportReportFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                                ExportReport = new byte[flstrm.Length];
                                flstrm.Read(ExportReport, 0, (int)flstrm.Length);
                                flstrm.Close();
                            }
                            // For .CFD100CONF1 input, the program file is read into a fixed
                            // 24636-byte buffer. A longer file throws and Init returns false; a
                            // shorter one leaves the rest zero.
                            switch (System.IO.Path.GetExtension(intputfilelink).ToUpper())
                          {
                              case ".CFD":
                                  if (Config.FormCase == Config.ShowingCase.PMT  )
                                      Device_Type =DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId);
                                  break;
                              case ".CFD100CONF1":
                                  if ((Config.FormCase == Config.ShowingCase.PMT ))
                                      Device_Type =DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId);
                                  try
                                  {
                                      flstrm = new System.IO.FileStream(GetDirectoryNameX(intputfilelink) + System.IO.Path.GetFileNameWithoutExtension(intputfilelink) + ".CFD100PROG1", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                                      ProgBuffer = new byte[24636];
                                      flstrm.Read(ProgBuffer, 0, (int)flstrm.Length);
                                      flstrm.Close();
                                  }
                                  catch (Exception e)
                                  {
                                      DiMessageHelper.ShowMessage(e.Message);
                                      return false;
                                  }
                                  break;
                          }

                       
                    }
                }
            }
            catch (Exception e)
            {
                DiMessageHelper.ShowMessage(e.Message);
                return false;
            }
            // In PMT mode a compact project needs the compact Ori CRC table and a modular project
            // the modular one. Without it the load is refused, unless SkipCRCChecks is set.
            if (((Config.FormCase == Config.ShowingCase.PMT) && (((Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId)) && (null == OriCRC_Table_Compact)) || ((Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)) && (null == OriCRC_Table_Modular)))))
            {
                if (!Config.SkipCRCChecks)
                {
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("There is no CRC file included in this project! This project is not yet validated for export.", languageID));
                    return false;
                }
            }
            // An Unknown device type ends the load without a message.
            if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                {
                    return false;
                }
          

                {
                    // The descriptor XML for the detected type is loaded from the executable's
                    // folder. The export descriptor is read from disk here, not from the
                    // compilation layout as in InitializeExportXmlDescriptions.
                    SMXDeviceInterface_pmt_xml_org = new XmlDocument();
                    if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                    {
                        SMXDeviceInterface_pmt_xml_org.Load(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\PMT_Compact.xml");
                    }
                    else if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                    {
                        SMXDeviceInterface_pmt_xml_org.Load(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\PMT_Modular.xml");
                    }

                    SMXDeviceInterface_pmt_xml_export = new XmlDocument();
                    SMXDeviceInterface_pmt_xml_export.Load(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\PMT_Export.xml");

                    // Cfg must be set by now; a package without a configuration entry returns
                    // false here.
                    if (Cfg == null)
                    {
                        DiMessageHelper.ShowMessage("No Binary Config file detected !");
                        return false;
                    }
                    BakCfg = new byte[Cfg.Length];
                    Cfg.CopyTo(BakCfg, 0);
                    DataIsDirty = false;
                    // In Export and SafePMT mode, OrgCfg is replaced by a copy of the current Cfg,
                    // overriding any original read above. In other modes OrgCfg keeps what was
                    // loaded.
                    if ((Config.FormCase == Config.ShowingCase.Export) || (Config.FormCase == Config.ShowingCase.SafePMT))
                    {
                        OrgCfg = new byte[Cfg.Length];
                        Cfg.CopyTo(OrgCfg, 0);
                    }
                    else if (Config.FormCase == Config.ShowingCase.PMT)
                    {
                        // In PMT mode the description from a sibling .PEXML is loaded,
                        // binfilehandler is rebuilt and the encoder table is required. An encoder
                        // failure returns false after the buffers are already set.
                        if (0 != secondfilelink.Length)
                        {
                            peXml.Load(secondfilelink);
                            PexmlLoadExtra();
                        }
                        else if (((Config.FormCase == Config.ShowingCase.Export) || (Config.FormCase == Config.ShowingCase.SafePMT)) && (peXml.ChildNodes.Count == 0))
                            peXml.LoadXml("<PEX> </PEX>\n<!--Created by SMXDeviceInterface Pmt-Export: " + DateTime.Now.ToString() + "-->");
                        binfilehandler = new BinFileHandler(Cfg);
                        if (!GetEncoderTable())
                            return false;
                    }
                    
                }
                IsConfigLoaded = true;
                                  
                return true;
        }

        #endregion

        /// <summary>
        /// Reads optional settings from an XML file beside the executable that has the executable's
        /// base name; Tool.exe reads Tool.xml. Nothing changes when the file is absent or its root
        /// is not Config. The boolean Config flags are switched only one way here, so repeated
        /// calls accumulate.
        /// </summary>
        private static void PreConfig(ref string inputArg, ref int deviceType, string deviceId)
        {
             string path = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            if (System.IO.File.Exists(path + "\\" + System.IO.Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath) + ".xml"))
            {
                XmlDocument XmlPara = new XmlDocument();
                XmlPara.Load(path + "\\" + System.IO.Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath) + ".xml");
                if (XmlPara["Config"] != null)
                {
                    // Attribute values are compared exactly, so only "True" counts; "true" or
                    // "TRUE" leave the flag as it was.
                    if (XmlPara["Config"].Attributes["PdfReport"] != null)
                    {
                        if (XmlPara["Config"].Attributes["PdfReport"].InnerText.Equals("True"))
                            Config.PDFReport = true;
                    }
                    if (XmlPara["Config"].Attributes["PRFDeactive"] != null)
                    {
                        if (XmlPara["Config"].Attributes["PRFDeactive"].InnerText.Equals("True"))
                            Config.PRFActivate = false;
                    }
                    if (XmlPara["Config"].Attributes["PDFDeactive"] != null)
                    {
                        if (XmlPara["Config"].Attributes["PDFDeactive"].InnerText.Equals("True"))
                            Config.PDFActivate = false;
                    }
                    if (XmlPara["Config"].Attributes["SMFDeactive"] != null)
                    {
                        if (XmlPara["Config"].Attributes["SMFDeactive"].InnerText.Equals("True"))
                            Config.SMFActivate = false;
                    }
                    if (XmlPara["Config"].Attributes["AnalogFunctionsDeactivate"] != null)
                    {
                        if (XmlPara["Config"].Attributes["AnalogFunctionsDeactivate"].InnerText.Equals("True"))
                            Config.AnalogFunctions = false;
                    }
                    if (XmlPara["Config"].Attributes["FRam_Read"] != null)
                    {
                        if (XmlPara["Config"].Attributes["FRam_Read"].InnerText.Equals("True"))
                            Config.FRam_Read = true;

                    }
                    if (XmlPara["Config"].Attributes["CANPacket"] != null)
                    {
                        if (XmlPara["Config"].Attributes["CANPacket"].InnerText.Equals("True"))
                            Config.CANPacket = true;
                    }
                     if (XmlPara["Config"].Attributes["PMTInfoDeactive"] != null)
                    {
                        if (XmlPara["Config"].Attributes["PMTInfoDeactive"].InnerText.Equals("True"))
                            Config.PMTInfoActivate = false;
                    }
                    if (XmlPara["Config"].Attributes["LockConfigDeactive"] != null)
                    {
                        if (XmlPara["Config"].Attributes["LockConfigDeactive"].InnerText.Equals("True"))
                            Config.LockConfigActivate = false;
                    }
                    if (XmlPara["Config"].Attributes["SDDCInfoActivate"] != null)
                    {
                        if (XmlPara["Config"].Attributes["SDDCInfoActivate"].InnerText.Equals("True"))
                            Config.SDDCInfoActivate = true;
                    }
                    if (XmlPara["Config"].Attributes["BlinkDeviceActivate"] != null)
                    {
                        if (XmlPara["Config"].Attributes["BlinkDeviceActivate"].InnerText.Equals("True"))
                            Config.BlinkDeviceActivate = true;
                    }
                    // A ShowCase attribute first resets the mode to None. E, P and D then select
                    // Export, PMT and Device; any other text leaves None.
                    if (XmlPara["Config"].Attributes["ShowCase"] != null)
                    {
                        Config.FormCase = Config.ShowingCase.None;
                        if (XmlPara["Config"].Attributes["ShowCase"].InnerText.Equals("E"))
                            Config.FormCase = Config.ShowingCase.Export;
                        if (XmlPara["Config"].Attributes["ShowCase"].InnerText.Equals("P"))
                            Config.FormCase = Config.ShowingCase.PMT;
                        if (XmlPara["Config"].Attributes["ShowCase"].InnerText.Equals("D"))
                            Config.FormCase = Config.ShowingCase.Device;

                    }
                    if (XmlPara["Config"].Attributes["SkipCRC"] != null)
                        if (XmlPara["Config"].Attributes["SkipCRC"].InnerText.Equals("True"))
                            Config.SkipCRCChecks = true;
                    // Whenever the Config root exists, the device type is reset to Unknown, and
                    // only a Device element with C or M sets it. An existing file without that
                    // element therefore discards the caller's type.
                    deviceType = DynEnums.ValueOf("Connected_Device_Type.Unknown", deviceId);
                    if (XmlPara["Config"]["Device"] != null)
                    {
                        if (XmlPara["Config"]["Device"].InnerText.Equals("C"))
                            deviceType =DynEnums.ValueOf("Connected_Device_Type.Compact", deviceId);
                        if (XmlPara["Config"]["Device"].InnerText.Equals("M"))
                            deviceType = DynEnums.ValueOf("Connected_Device_Type.Modular", deviceId);
                    }
                    // An Args element replaces the argument passed in.
                    if (XmlPara["Config"]["Args"] != null)
                        inputArg = XmlPara["Config"]["Args"].InnerText;
                }
            }
        }

        /// <summary>
        /// Standalone entry point; Windows Forms dialogs need the single-threaded apartment. It
        /// applies PreConfig, creates a Device with a null id, marks it standalone and takes
        /// VendorID from CHardlock. It then opens the dialog for the chosen mode, and once that
        /// returns it disposes the device and exits.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Standalone there is no host to load the named numbers of the link.
            string dynError = ConnectClass.LoadDynDefinitions();
            if (dynError != "")
            {
                DiMessageHelper.ShowMessage(dynError);
                return;
            }
            // PMT is the default mode; a ShowCase attribute in PreConfig's file can change it.
            Config.FormCase = Config.ShowingCase.PMT;
           
            string inputargs="";
            // Only the first command-line argument is used, and PreConfig's Args element can
            // replace it.
            if (args.Length != 0) inputargs = args[0];
            int device_type=DynEnums.ValueOf("Connected_Device_Type.Unknown", null);
            PreConfig(ref inputargs, ref device_type, null);
            Device DiDeviceInterface = null;
            DiDeviceInterface = new Device(null);

            DiDeviceInterface.Device_Type=device_type;
            DiDeviceInterface.Standalone = true;
            DiDeviceInterface.VendorID = CHardlock.GetVendor();
            
           
            // Device mode runs Init when a file is given, then opens the dialog whether or not
            // Init succeeded.
            if (Config.FormCase == Config.ShowingCase.Device)
            {
                if (inputargs.Length != 0) 
                {
                    DiDeviceInterface.inputFilename = DiDeviceInterface.outputFilename = inputargs;
                    DiDeviceInterface.Init();
                }
                DiDeviceInterface.ShowDialog();
            }
            else
            {
                bool Loaded = false;
                if (inputargs.Length != 0) 
                {
                    DiDeviceInterface.inputFilename = DiDeviceInterface.outputFilename = inputargs;
                    // Outside PMT mode, Init loads the file first; in PMT mode the dialog is
                    // opened without it.
                    if (Config.FormCase != Config.ShowingCase.PMT)
                    {
                        if (DiDeviceInterface.Init())
                            Loaded = true;
                    }
                }
                Loaded = true;

                if (Config.FormCase == Config.ShowingCase.PMT)
                    DiDeviceInterface.ShowDialog();
                else if (Loaded)
                {
                    if (DiDeviceInterface.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", null))
                    {
                        StartupParametersSMXCompact CompactParameters = new StartupParametersSMXCompact();
                        CompactParameters.DocName = DiDeviceInterface.outputFilename;
                        // SaveConfigCompact copies its argument into ConfigBuffer before it
                        // reallocates Cfg. Passing the static Cfg that Init loaded therefore keeps
                        // the data.
                        DiDeviceInterface.SaveConfigCompact(Cfg, false);
                        CompactParameters.languageID = (byte)DiDeviceInterface.languageID;
                        DiDeviceInterface.DoBinaryOperationCompact(CompactParameters);
                    }
                    else if (DiDeviceInterface.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", null))
                    {
                        StartupParametersSMXModular ModularParameters = new StartupParametersSMXModular();
                        ModularParameters.DocName = DiDeviceInterface.outputFilename;
                        // DoBinaryOperationModular also needs ProgBuffer, which Init fills from
                        // the .CFD100PROG1 file for .CFD100CONF1 input.
                        DiDeviceInterface.SaveConfigModular(Cfg, false);
                        ModularParameters.languageID = (byte)DiDeviceInterface.languageID;
                        DiDeviceInterface.DoBinaryOperationModular(ModularParameters);
                    }
                }
            }

            if (DiDeviceInterface != null)
            {
                // ForceClose is set, and then Dispose calls FinalizeRequest again. After a
                // blocking standalone run mform is already null, so that pass only saves the
                // settings and raises the close event.
                DiDeviceInterface.ForceClose = true;
                DiDeviceInterface.Dispose();
            }

            Application.Exit();
        }


    }
}
