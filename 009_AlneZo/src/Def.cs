/*
 * Defines a flat set of string keys in groups. Each group has one base key, and its variants are
 * built as the base, a dot and a suffix, for example "Connect_State.Connected". Every member is a
 * const string, so the compiler folds each concatenation into one literal. That lets callers use
 * the values as switch case labels or attribute arguments, and other assemblies copy the values in
 * when they are compiled. The class holds no state and has no methods, so the exact text of each
 * value is the whole contract. Splitting a grouped value at its first dot gives back the base
 * key's text.
 */
namespace AlneZo
{
    /// <summary>
    /// A static class cannot be instantiated, so members are read as Def.Name. Because the members
    /// are const, changing a value here affects only code compiled against the new text, and an
    /// assembly already built against Def keeps the old text until it is rebuilt. Renaming an
    /// identifier while keeping its value leaves runtime behaviour unchanged. Changing a value's
    /// text breaks every comparison made against the old spelling.
    /// </summary>
    public static class Def
    {
        #region PMT
        /// <summary>
        /// This is the base key of the device-type group, and its seven variants each add one dot
        /// and a suffix. For example, Connected_Device_Type__Compact holds
        /// "Connected_Device_Type.Compact" and Connected_Device_Type__Modular200 holds
        /// "Connected_Device_Type.Modular200". C# string equality is ordinal and case-sensitive, so
        /// text that comes from elsewhere must match these spellings exactly, including case.
        /// </summary>
        public const string Connected_Device_Type = "Connected_Device_Type";
        public const string Connected_Device_Type__Unknown = Connected_Device_Type + ".Unknown";
        public const string Connected_Device_Type__Compact = Connected_Device_Type + ".Compact";
        public const string Connected_Device_Type__DCS = Connected_Device_Type + ".DCS";
        /// <summary>
        /// "Connected_Device_Type.Modular" is a prefix of "Connected_Device_Type.Modular200". A
        /// StartsWith test against the shorter value also matches the longer one, while an equality
        /// test tells the two apart.
        /// </summary>
        public const string Connected_Device_Type__Modular = Connected_Device_Type + ".Modular";
        public const string Connected_Device_Type__SCP = Connected_Device_Type + ".SCP";
        public const string Connected_Device_Type__EncoderBox = Connected_Device_Type + ".EncoderBox";
        public const string Connected_Device_Type__Modular200 = Connected_Device_Type + ".Modular200";

        /// <summary>
        /// These two are whole literals rather than a base constant plus a suffix, and both end in
        /// ".Length". No member holds the text before the dot, so neither has a group base here.
        /// The two values differ only in "2" versus "_FC" just before the dot.
        /// </summary>
        public const string Device_MAX_PROZESSDIAG2 = "Device_MAX_PROZESSDIAG2.Length";
        public const string Device_MAX_PROZESSDIAG_FC = "Device_MAX_PROZESSDIAG_FC.Length";
        #endregion PMT

        #region Device configuration
        /// <summary>
        /// The ten length groups from here through Device_FRAM_Len share one shape: a base key plus
        /// exactly four variants with the suffixes Unknown, Compact, DCS and Modular. For example,
        /// Device_Config_Len__DCS holds "Device_Config_Len.DCS". These four suffixes have the same
        /// text as four of the seven device-type suffixes above, so the part after the dot in
        /// "Connected_Device_Type.Compact" equals the part after the dot in
        /// "Device_Config_Len.Compact".
        /// </summary>
        public const string Device_Config_Len = "Device_Config_Len";
        /// <summary>
        /// In this group Modular is declared before DCS, while the later length groups list DCS
        /// first. Declaration order has no effect on const values, only on how the list reads.
        /// </summary>
        public const string Device_Config_Len__Unknown = Device_Config_Len + ".Unknown";
        public const string Device_Config_Len__Compact = Device_Config_Len + ".Compact";
        public const string Device_Config_Len__Modular = Device_Config_Len + ".Modular";
        public const string Device_Config_Len__DCS = Device_Config_Len + ".DCS";

        /// <summary>
        /// PRF, PDF and SMF differ by a single letter in both identifier and value. A slip between
        /// them still produces a well-formed key of another group, for example
        /// "Device_PDF_Len.Compact" instead of "Device_PRF_Len.Compact", and nothing in these
        /// strings would flag it.
        /// </summary>
        public const string Device_PRF_Len = "Device_PRF_Len";
        public const string Device_PRF_Len__Unknown = Device_PRF_Len + ".Unknown";
        public const string Device_PRF_Len__Compact = Device_PRF_Len + ".Compact";
        public const string Device_PRF_Len__DCS = Device_PRF_Len + ".DCS";
        public const string Device_PRF_Len__Modular = Device_PRF_Len + ".Modular";

        public const string Device_PDF_Len = "Device_PDF_Len";
        public const string Device_PDF_Len__Unknown = Device_PDF_Len + ".Unknown";
        public const string Device_PDF_Len__Compact = Device_PDF_Len + ".Compact";
        public const string Device_PDF_Len__DCS = Device_PDF_Len + ".DCS";
        public const string Device_PDF_Len__Modular = Device_PDF_Len + ".Modular";

        public const string Device_SMF_Len = "Device_SMF_Len";
        public const string Device_SMF_Len__Unknown = Device_SMF_Len + ".Unknown";
        public const string Device_SMF_Len__Compact = Device_SMF_Len + ".Compact";
        public const string Device_SMF_Len__DCS = Device_SMF_Len + ".DCS";
        public const string Device_SMF_Len__Modular = Device_SMF_Len + ".Modular";

        /// <summary>
        /// As in the other length groups, the variant text is the base plus one suffix, so
        /// Device_Prog_Len__Modular holds "Device_Prog_Len.Modular".
        /// </summary>
        public const string Device_Prog_Len = "Device_Prog_Len";
        public const string Device_Prog_Len__Unknown = Device_Prog_Len + ".Unknown";
        public const string Device_Prog_Len__Compact = Device_Prog_Len + ".Compact";
        public const string Device_Prog_Len__DCS = Device_Prog_Len + ".DCS";
        public const string Device_Prog_Len__Modular = Device_Prog_Len + ".Modular";

        /// <summary>
        /// MAX_DOWNLOADDATA is the only length-style base without the Device_ prefix and the _Len
        /// ending. Its variants still take the same four suffixes, giving values such as
        /// "MAX_DOWNLOADDATA.DCS".
        /// </summary>
        public const string MAX_DOWNLOADDATA = "MAX_DOWNLOADDATA";
        public const string MAX_DOWNLOADDATA__Unknown = MAX_DOWNLOADDATA + ".Unknown";
        public const string MAX_DOWNLOADDATA__Compact = MAX_DOWNLOADDATA + ".Compact";
        public const string MAX_DOWNLOADDATA__DCS = MAX_DOWNLOADDATA + ".DCS";
        public const string MAX_DOWNLOADDATA__Modular = MAX_DOWNLOADDATA + ".Modular";

        public const string Device_Firmware_Len = "Device_Firmware_Len";
        public const string Device_Firmware_Len__Unknown = Device_Firmware_Len + ".Unknown";
        public const string Device_Firmware_Len__Compact = Device_Firmware_Len + ".Compact";
        public const string Device_Firmware_Len__DCS = Device_Firmware_Len + ".DCS";
        public const string Device_Firmware_Len__Modular = Device_Firmware_Len + ".Modular";

        /// <summary>
        /// Device_PMT_CRC_Len and Device_PMT_OFFSET_Len share the fragments PMT, CRC and OFFSET
        /// with several Command_Code names below. Their values share no prefix with those commands,
        /// though, so no string operation maps one onto the other.
        /// </summary>
        public const string Device_PMT_CRC_Len = "Device_PMT_CRC_Len";
        public const string Device_PMT_CRC_Len__Unknown = Device_PMT_CRC_Len + ".Unknown";
        public const string Device_PMT_CRC_Len__Compact = Device_PMT_CRC_Len + ".Compact";
        public const string Device_PMT_CRC_Len__DCS = Device_PMT_CRC_Len + ".DCS";
        public const string Device_PMT_CRC_Len__Modular = Device_PMT_CRC_Len + ".Modular";

        public const string Device_PMT_OFFSET_Len = "Device_PMT_OFFSET_Len";
        public const string Device_PMT_OFFSET_Len__Unknown = Device_PMT_OFFSET_Len + ".Unknown";
        public const string Device_PMT_OFFSET_Len__Compact = Device_PMT_OFFSET_Len + ".Compact";
        public const string Device_PMT_OFFSET_Len__DCS = Device_PMT_OFFSET_Len + ".DCS";
        public const string Device_PMT_OFFSET_Len__Modular = Device_PMT_OFFSET_Len + ".Modular";

        /// <summary>
        /// This is the last length group and follows the same four-suffix rule, for example
        /// "Device_FRAM_Len.Unknown".
        /// </summary>
        public const string Device_FRAM_Len = "Device_FRAM_Len";
        public const string Device_FRAM_Len__Unknown = Device_FRAM_Len + ".Unknown";
        public const string Device_FRAM_Len__Compact = Device_FRAM_Len + ".Compact";
        public const string Device_FRAM_Len__DCS = Device_FRAM_Len + ".DCS";
        public const string Device_FRAM_Len__Modular = Device_FRAM_Len + ".Modular";

        #endregion Device configuration

        #region Send State
        /// <summary>
        /// The connection-medium group has five variants: None, Serial, TCP, RPC and one for an
        /// emulator library. The Serial and TCP suffixes reappear inside the Send_Mode suffixes
        /// below.
        /// </summary>
        public const string Connect_Media = "Connect_Media";
        public const string Connect_Media__None = Connect_Media + ".None";
        public const string Connect_Media__Serial = Connect_Media + ".Serial";
        public const string Connect_Media__TCP = Connect_Media + ".TCP";
        public const string Connect_Media__RPC = Connect_Media + ".RPC";
        public const string Connect_Media__EmulatorDll = Connect_Media + ".EmulatorDLL";

        /// <summary>
        /// Send_Mode suffixes join a medium, Serial or TCP, to a mode, NonStop or InStop, giving
        /// four combinations plus None. For example, Send_Mode__TCP_InStop holds
        /// "Send_Mode.TCP_InStop". Splitting the text after the dot at its underscore gives "TCP"
        /// and "InStop", and the medium part has the same text as the matching Connect_Media
        /// suffix.
        /// </summary>
        public const string Send_Mode = "Send_Mode";
        public const string Send_Mode__None = Send_Mode + ".None";
        public const string Send_Mode__Serial_NonStop = Send_Mode + ".Serial_NonStop";
        public const string Send_Mode__Serial_InStop = Send_Mode + ".Serial_InStop";
        public const string Send_Mode__TCP_NonStop = Send_Mode + ".TCP_NonStop";
        public const string Send_Mode__TCP_InStop = Send_Mode + ".TCP_InStop";

        /// <summary>
        /// The command-state group has six variants: Wait, Execute, Success, Retry, Timeout and
        /// Finilize. Each value follows the base-dot-suffix rule, so Command_State__Retry holds
        /// "Command_State.Retry".
        /// </summary>
        public const string Command_State = "Command_State";
        public const string Command_State__Wait = Command_State + ".Wait";
        public const string Command_State__Execute = Command_State + ".Execute";
        public const string Command_State__Success = Command_State + ".Success";
        public const string Command_State__Retry = Command_State + ".Retry";
        public const string Command_State__Timeout = Command_State + ".Timeout";
        public const string Command_State__Finilize = Command_State + ".Finilize";

        /// <summary>
        /// The connection-state group has five variants: Disconnected, Connecting, Disconnecting,
        /// Connected and Configure. Configure is a separate value from Connected, so an equality
        /// test for "Connect_State.Connected" does not match it.
        /// </summary>
        public const string Connect_State = "Connect_State";
        public const string Connect_State__Disconnected = Connect_State + ".Disconnected";
        public const string Connect_State__Connecting = Connect_State + ".Connecting";
        public const string Connect_State__Disconnecting = Connect_State + ".Disconnecting";
        public const string Connect_State__Connected = Connect_State + ".Connected";
        public const string Connect_State__Configure = Connect_State + ".Configure";
        #endregion Send State

        #region TG State
        /// <summary>
        /// The transmit-state group has sixteen variants. Error and Idle come first, followed by
        /// one suffix per transfer or device activity, for example "Transmit_State.UploadPrf" and
        /// "Transmit_State.FRam". The suffix FRam uses a different letter case from the FRAM in the
        /// length and command names, and the comparison is case-sensitive.
        /// </summary>
        public const string Transmit_State = "Transmit_State";
        public const string Transmit_State__Error = Transmit_State + ".Error";
        public const string Transmit_State__Idle = Transmit_State + ".Idle";
        public const string Transmit_State__Download = Transmit_State + ".Download";
        public const string Transmit_State__Upload = Transmit_State + ".Upload";
        public const string Transmit_State__WriteToFlash = Transmit_State + ".WriteToFlash";
        public const string Transmit_State__CheckValid = Transmit_State + ".CheckValid";
        public const string Transmit_State__ReportConfig = Transmit_State + ".ReportConfig";
        public const string Transmit_State__DownloadBinary = Transmit_State + ".DownloadBinary";
        public const string Transmit_State__UploadPrf = Transmit_State + ".UploadPrf";
        public const string Transmit_State__UploadSmf = Transmit_State + ".UploadSmf";
        public const string Transmit_State__BetriebsartChange = Transmit_State + ".BetriebsartChange";
        public const string Transmit_State__Abort = Transmit_State + ".Abort";
        public const string Transmit_State__Verify = Transmit_State + ".Verify";
        public const string Transmit_State__Diagnosis = Transmit_State + ".Diagnosis";
        public const string Transmit_State__Scope = Transmit_State + ".Scope";
        public const string Transmit_State__FRam = Transmit_State + ".FRam";
        #endregion TG State

        #region Device status
        /// <summary>
        /// The device-state group has nine variants, from None through RunIntern.
        /// "Device_State.Run" is a prefix of "Device_State.RunIntern", so only an equality test,
        /// not StartsWith, keeps the two apart.
        /// </summary>
        public const string Device_State = "Device_State";
        public const string Device_State__None = Device_State + ".None";
        public const string Device_State__Init = Device_State + ".Init";
        public const string Device_State__SelfCheck = Device_State + ".SelfCheck";
        public const string Device_State__BusInit = Device_State + ".BusInit";
        public const string Device_State__Run = Device_State + ".Run";
        public const string Device_State__Stop = Device_State + ".Stop";
        public const string Device_State__Failure = Device_State + ".Failure";
        public const string Device_State__Alarm = Device_State + ".Alarm";
        public const string Device_State__RunIntern = Device_State + ".RunIntern";
        #endregion Device status

        #region Project upload
        /// <summary>
        /// The upload-state group has eight variants: None, five names ending in Error,
        /// EraseFlashTimeout and Success. A test such as EndsWith("Error") is true for the five
        /// Error names but false for "Upload_State.EraseFlashTimeout", even though that one is also
        /// not Success or None.
        /// </summary>
        public const string Upload_State = "Upload_State";
        public const string Upload_State__None = Upload_State + ".None";
        public const string Upload_State__InitEraseError = Upload_State + ".InitEraseError";
        public const string Upload_State__EraseFlashError = Upload_State + ".EraseFlashError";
        public const string Upload_State__EraseFlashTimeout = Upload_State + ".EraseFlashTimeout";
        public const string Upload_State__PacketSendError = Upload_State + ".PacketSendError";
        public const string Upload_State__FinilizeError = Upload_State + ".FinilizeError";
        public const string Upload_State__SendSerialError = Upload_State + ".SendSerialError";
        public const string Upload_State__Success = Upload_State + ".Success";
        #endregion Project upload

        /// <summary>
        /// UploadProject is its own base, with the variants Error, Busy and Success. Its values are
        /// unrelated to the similarly named UploadCommand__Project, which holds
        /// "UploadCommand.Project", and to UploadProjectCommand, whose value lies in the
        /// Command_Code group.
        /// </summary>
        public const string UploadProject = "UploadProject";
        public const string UploadProject__Error = UploadProject + ".Error";
        public const string UploadProject__Busy = UploadProject + ".Busy";
        public const string UploadProject__Success = UploadProject + ".Success";

        #region Write state management
        /// <summary>
        /// These two variants leave out the double underscore used in the other identifiers, but
        /// their values keep the usual rule. For example, Configuration_Write_Running holds
        /// "Configuration_Write_Status.Running".
        /// </summary>
        public const string Configuration_Write_Status = "Configuration_Write_Status";
        public const string Configuration_Write_Running = Configuration_Write_Status + ".Running";
        public const string Configuration_Write_Done = Configuration_Write_Status + ".Done";
        #endregion Write state management

        #region Command name
        /// <summary>
        /// Command_Code is the base of the largest group. For identifiers that start with
        /// Command_Code__, the value is "Command_Code." followed by the identifier text after the
        /// double underscore. For example, Command_Code__SYSTEM_IDLE holds
        /// "Command_Code.SYSTEM_IDLE". Two members with the same value could not both appear as
        /// case labels in one switch, so a new suffix must differ from every existing one.
        /// </summary>
        public const string Command_Code = "Command_Code";
        public const string Command_Code__NONE = Command_Code + ".NONE";
        /// <summary>
        /// Many requests have a reply named by appending _ACK, such as SYSTEM_GOTORUN and
        /// SYSTEM_GOTORUN_ACK, whose values differ only by that ending. The rule does not hold
        /// throughout the group, so look up each reply's constant rather than building its text.
        /// </summary>
        public const string Command_Code__SYSTEM_GOTORUN = Command_Code + ".SYSTEM_GOTORUN";
        public const string Command_Code__SYSTEM_GOTORUN_ACK = Command_Code + ".SYSTEM_GOTORUN_ACK";
        public const string Command_Code__SYSTEM_GOTOSTOP = Command_Code + ".SYSTEM_GOTOSTOP";
        public const string Command_Code__SYSTEM_GOTOSTOP_ACK = Command_Code + ".SYSTEM_GOTOSTOP_ACK";
        public const string Command_Code__SYSTEM_IDLE = Command_Code + ".SYSTEM_IDLE";
        public const string Command_Code__SYSTEM_IDLE_ACK = Command_Code + ".SYSTEM_IDLE_ACK";
        /// <summary>
        /// The DL_ request names come in CFG, FW and FRAM forms. Their replies use the stem
        /// DATADNLOAD_ACK, not REQDATABLOCK plus _ACK. For example, DL_REQDATABLOCK_CFG pairs by
        /// name with DL_DATADNLOAD_ACK_CFG, so no suffix appended to the request gives the reply.
        /// </summary>
        public const string Command_Code__DL_REQDATABLOCK_CFG = Command_Code + ".DL_REQDATABLOCK_CFG";
        public const string Command_Code__DL_REQDATABLOCK_FW = Command_Code + ".DL_REQDATABLOCK_FW";
        public const string Command_Code__DL_REQDATABLOCK_FRAM = Command_Code + ".DL_REQDATABLOCK_FRAM";
        public const string Command_Code__DL_DATADNLOAD_ACK_CFG = Command_Code + ".DL_DATADNLOAD_ACK_CFG";
        public const string Command_Code__DL_DATADNLOAD_ACK_FW = Command_Code + ".DL_DATADNLOAD_ACK_FW";
        public const string Command_Code__DL_DATADNLOAD_ACK_FRAM = Command_Code + ".DL_DATADNLOAD_ACK_FRAM";
        /// <summary>
        /// The DS upload names form a six-step family per target: INIT request, INIT_ACK reply,
        /// block request, block ACK, FIN request and FIN_ACK reply. The INIT and FIN steps cover
        /// CFG, FW, DVID, SMF and PRF. Request names use UPLDATABLOCK and reply names use
        /// DATAUPLOAD, and the target comes after ACK, as in DS_DATAUPLOAD_INIT_ACK_SMF.
        /// </summary>
        public const string Command_Code__DS_UPLDATABLOCK_INIT_CFG = Command_Code + ".DS_UPLDATABLOCK_INIT_CFG";
        public const string Command_Code__DS_UPLDATABLOCK_INIT_FW = Command_Code + ".DS_UPLDATABLOCK_INIT_FW";
        public const string Command_Code__DS_UPLDATABLOCK_INIT_DVID = Command_Code + ".DS_UPLDATABLOCK_INIT_DVID";
        public const string Command_Code__DS_UPLDATABLOCK_INIT_SMF = Command_Code + ".DS_UPLDATABLOCK_INIT_SMF";
        public const string Command_Code__DS_UPLDATABLOCK_INIT_PRF = Command_Code + ".DS_UPLDATABLOCK_INIT_PRF";
        public const string Command_Code__DS_DATAUPLOAD_INIT_ACK_CFG = Command_Code + ".DS_DATAUPLOAD_INIT_ACK_CFG";
        public const string Command_Code__DS_DATAUPLOAD_INIT_ACK_FW = Command_Code + ".DS_DATAUPLOAD_INIT_ACK_FW";
        public const string Command_Code__DS_DATAUPLOAD_INIT_ACK_DVID = Command_Code + ".DS_DATAUPLOAD_INIT_ACK_DVID";
        public const string Command_Code__DS_DATAUPLOAD_INIT_ACK_SMF = Command_Code + ".DS_DATAUPLOAD_INIT_ACK_SMF";
        public const string Command_Code__DS_DATAUPLOAD_INIT_ACK_PRF = Command_Code + ".DS_DATAUPLOAD_INIT_ACK_PRF";
        /// <summary>
        /// The block step of the upload family covers CFG, FW, FRAM, SMF and PRF, so it has a FRAM
        /// form but no DVID form, unlike the INIT and FIN steps. Its replies follow the same
        /// DATAUPLOAD_ACK_&lt;target&gt; shape.
        /// </summary>
        public const string Command_Code__DS_UPLDATABLOCK_CFG = Command_Code + ".DS_UPLDATABLOCK_CFG";
        public const string Command_Code__DS_UPLDATABLOCK_FW = Command_Code + ".DS_UPLDATABLOCK_FW";
        public const string Command_Code__DS_UPLDATABLOCK_FRAM = Command_Code + ".DS_UPLDATABLOCK_FRAM";
        /// <summary>
        /// The four NETCONFIG names sit inside the upload family in declaration order. They are
        /// ordinary request and _ACK pairs, and their position has no effect on their values.
        /// </summary>
        public const string Command_Code__DS_UPLOAD_NETCONFIG = Command_Code + ".DS_UPLOAD_NETCONFIG";
        public const string Command_Code__DS_UPLOAD_NETCONFIG_ACK = Command_Code + ".DS_UPLOAD_NETCONFIG_ACK";
        public const string Command_Code__DS_DOWNLOAD_NETCONFIG = Command_Code + ".DS_DOWNLOAD_NETCONFIG";
        public const string Command_Code__DS_DOWNLOAD_NETCONFIG_ACK = Command_Code + ".DS_DOWNLOAD_NETCONFIG_ACK";
        public const string Command_Code__DS_UPLDATABLOCK_SMF = Command_Code + ".DS_UPLDATABLOCK_SMF";
        public const string Command_Code__DS_UPLDATABLOCK_PRF = Command_Code + ".DS_UPLDATABLOCK_PRF";
        public const string Command_Code__DS_DATAUPLOAD_ACK_CFG = Command_Code + ".DS_DATAUPLOAD_ACK_CFG";
        public const string Command_Code__DS_DATAUPLOAD_ACK_FW = Command_Code + ".DS_DATAUPLOAD_ACK_FW";
        public const string Command_Code__DS_DATAUPLOAD_ACK_FRAM = Command_Code + ".DS_DATAUPLOAD_ACK_FRAM";
        public const string Command_Code__DS_DATAUPLOAD_ACK_SMF = Command_Code + ".DS_DATAUPLOAD_ACK_SMF";
        public const string Command_Code__DS_DATAUPLOAD_ACK_PRF = Command_Code + ".DS_DATAUPLOAD_ACK_PRF";
        public const string Command_Code__DS_UPLDATABLOCK_FIN_CFG = Command_Code + ".DS_UPLDATABLOCK_FIN_CFG";
        public const string Command_Code__DS_UPLDATABLOCK_FIN_FW = Command_Code + ".DS_UPLDATABLOCK_FIN_FW";
        public const string Command_Code__DS_UPLDATABLOCK_FIN_DVID = Command_Code + ".DS_UPLDATABLOCK_FIN_DVID";
        public const string Command_Code__DS_UPLDATABLOCK_FIN_SMF = Command_Code + ".DS_UPLDATABLOCK_FIN_SMF";
        public const string Command_Code__DS_UPLDATABLOCK_FIN_PRF = Command_Code + ".DS_UPLDATABLOCK_FIN_PRF";
        public const string Command_Code__DS_DATAUPLOAD_FIN_ACK_CFG = Command_Code + ".DS_DATAUPLOAD_FIN_ACK_CFG";
        public const string Command_Code__DS_DATAUPLOAD_FIN_ACK_FW = Command_Code + ".DS_DATAUPLOAD_FIN_ACK_FW";
        public const string Command_Code__DS_DATAUPLOAD_FIN_ACK_DVID = Command_Code + ".DS_DATAUPLOAD_FIN_ACK_DVID";
        public const string Command_Code__DS_DATAUPLOAD_FIN_ACK_SMF = Command_Code + ".DS_DATAUPLOAD_FIN_ACK_SMF";
        public const string Command_Code__DS_DATAUPLOAD_FIN_ACK_PRF = Command_Code + ".DS_DATAUPLOAD_FIN_ACK_PRF";
        /// <summary>
        /// The OFFSET and CRC families repeat the six-step upload shape with one difference: the
        /// final reply is DS_UPLDATABLOCK_FIN_ACK_OFFSET, and likewise for CRC, rather than a
        /// DS_DATAUPLOAD_FIN_ACK_ form. The CFG-style and OFFSET-style families therefore cannot
        /// share one rule for building reply names.
        /// </summary>
        public const string Command_Code__DS_UPLDATABLOCK_INIT_OFFSET = Command_Code + ".DS_UPLDATABLOCK_INIT_OFFSET";
        public const string Command_Code__DS_DATAUPLOAD_INIT_ACK_OFFSET = Command_Code + ".DS_DATAUPLOAD_INIT_ACK_OFFSET";
        public const string Command_Code__DS_UPLDATABLOCK_OFFSET = Command_Code + ".DS_UPLDATABLOCK_OFFSET";
        public const string Command_Code__DS_DATAUPLOAD_ACK_OFFSET = Command_Code + ".DS_DATAUPLOAD_ACK_OFFSET";
        public const string Command_Code__DS_UPLDATABLOCK_FIN_OFFSET = Command_Code + ".DS_UPLDATABLOCK_FIN_OFFSET";
        public const string Command_Code__DS_UPLDATABLOCK_FIN_ACK_OFFSET = Command_Code + ".DS_UPLDATABLOCK_FIN_ACK_OFFSET";
        public const string Command_Code__DS_UPLDATABLOCK_INIT_CRC = Command_Code + ".DS_UPLDATABLOCK_INIT_CRC";
        public const string Command_Code__DS_DATAUPLOAD_INIT_ACK_CRC = Command_Code + ".DS_DATAUPLOAD_INIT_ACK_CRC";
        public const string Command_Code__DS_UPLDATABLOCK_CRC = Command_Code + ".DS_UPLDATABLOCK_CRC";
        public const string Command_Code__DS_DATAUPLOAD_ACK_CRC = Command_Code + ".DS_DATAUPLOAD_ACK_CRC";
        public const string Command_Code__DS_UPLDATABLOCK_FIN_CRC = Command_Code + ".DS_UPLDATABLOCK_FIN_CRC";
        public const string Command_Code__DS_UPLDATABLOCK_FIN_ACK_CRC = Command_Code + ".DS_UPLDATABLOCK_FIN_ACK_CRC";
        /// <summary>
        /// These are three request and reply pairs: block OFFSET, TEST_OFFSET and CRC. The position
        /// of ACK varies among them. DS_DNLDATABLOCK_ACK_OFFSET puts ACK before OFFSET, while
        /// DS_DNLDATABLOCK_TEST_OFFSET_ACK and DS_DNLDATABLOCK_CRC_ACK put it at the end.
        /// </summary>
        public const string Command_Code__DS_DNLDATABLOCK_OFFSET = Command_Code + ".DS_DNLDATABLOCK_OFFSET";
        public const string Command_Code__DS_DNLDATABLOCK_ACK_OFFSET = Command_Code + ".DS_DNLDATABLOCK_ACK_OFFSET";
        public const string Command_Code__DS_DNLDATABLOCK_TEST_OFFSET = Command_Code + ".DS_DNLDATABLOCK_TEST_OFFSET";
        public const string Command_Code__DS_DNLDATABLOCK_TEST_OFFSET_ACK = Command_Code + ".DS_DNLDATABLOCK_TEST_OFFSET_ACK";
        public const string Command_Code__DS_DNLDATABLOCK_CRC = Command_Code + ".DS_DNLDATABLOCK_CRC";
        public const string Command_Code__DS_DNLDATABLOCK_CRC_ACK = Command_Code + ".DS_DNLDATABLOCK_CRC_ACK";
        /// <summary>
        /// The check families for CFG and OFFSET repeat the six-step shape. Requests use
        /// CHECKDATABLOCK and replies use DATACHECK, so DS_CHECKDATABLOCK_FIN_CFG pairs by name
        /// with DS_DATACHECK_FIN_ACK_CFG.
        /// </summary>
        public const string Command_Code__DS_CHECKDATABLOCK_INIT_CFG = Command_Code + ".DS_CHECKDATABLOCK_INIT_CFG";
        public const string Command_Code__DS_DATACHECK_INIT_ACK_CFG = Command_Code + ".DS_DATACHECK_INIT_ACK_CFG";
        public const string Command_Code__DS_CHECKDATABLOCK_CFG = Command_Code + ".DS_CHECKDATABLOCK_CFG";
        public const string Command_Code__DS_DATACHECK_ACK_CFG = Command_Code + ".DS_DATACHECK_ACK_CFG";
        public const string Command_Code__DS_CHECKDATABLOCK_FIN_CFG = Command_Code + ".DS_CHECKDATABLOCK_FIN_CFG";
        public const string Command_Code__DS_DATACHECK_FIN_ACK_CFG = Command_Code + ".DS_DATACHECK_FIN_ACK_CFG";
        public const string Command_Code__DS_CHECKDATABLOCK_INIT_OFFSET = Command_Code + ".DS_CHECKDATABLOCK_INIT_OFFSET";
        public const string Command_Code__DS_DATACHECK_INIT_ACK_OFFSET = Command_Code + ".DS_DATACHECK_INIT_ACK_OFFSET";
        public const string Command_Code__DS_CHECKDATABLOCK_OFFSET = Command_Code + ".DS_CHECKDATABLOCK_OFFSET";
        public const string Command_Code__DS_DATACHECK_ACK_OFFSET = Command_Code + ".DS_DATACHECK_ACK_OFFSET";
        public const string Command_Code__DS_CHECKDATABLOCK_FIN_OFFSET = Command_Code + ".DS_CHECKDATABLOCK_FIN_OFFSET";
        public const string Command_Code__DS_DATACHECK_FIN_ACK_OFFSET = Command_Code + ".DS_DATACHECK_FIN_ACK_OFFSET";
        /// <summary>
        /// CRC_CHECK_START has an _ACK reply. The STATUS, RUNNING and READY names exist for CFG and
        /// FW, and for DVID further down, and none of them has an _ACK form.
        /// </summary>
        public const string Command_Code__CRC_CHECK_START = Command_Code + ".CRC_CHECK_START";
        public const string Command_Code__CRC_CHECK_START_ACK = Command_Code + ".CRC_CHECK_START_ACK";
        public const string Command_Code__CRC_CHECK_STATUS_CFG = Command_Code + ".CRC_CHECK_STATUS_CFG";
        public const string Command_Code__CRC_CHECK_STATUS_FW = Command_Code + ".CRC_CHECK_STATUS_FW";
        /// <summary>
        /// The EB reply is declared before its request. Field order is irrelevant for const values,
        /// and the rest of the SCSLA names appear further down.
        /// </summary>
        public const string Command_Code__FL_SCSLA_EB_ACK = Command_Code + ".FL_SCSLA_EB_ACK";
        public const string Command_Code__FL_SCSLA_EB = Command_Code + ".FL_SCSLA_EB";
        /// <summary>
        /// These are the scope command names for POS and VEL, each with a reply formed by appending
        /// _ACK.
        /// </summary>
        public const string Command_Code__SYSIF_CMD_SCOPE_COMMAND_POS = Command_Code + ".SYSIF_CMD_SCOPE_COMMAND_POS";
        public const string Command_Code__SYSIF_CMD_SCOPE_COMMAND_POS_ACK = Command_Code + ".SYSIF_CMD_SCOPE_COMMAND_POS_ACK";
        public const string Command_Code__SYSIF_CMD_SCOPE_COMMAND_VEL = Command_Code + ".SYSIF_CMD_SCOPE_COMMAND_VEL";
        public const string Command_Code__SYSIF_CMD_SCOPE_COMMAND_VEL_ACK = Command_Code + ".SYSIF_CMD_SCOPE_COMMAND_VEL_ACK";
        public const string Command_Code__CRC_CHECK_STATUS_DVID = Command_Code + ".CRC_CHECK_STATUS_DVID";
        public const string Command_Code__CRC_CHECK_RUNNING_CFG = Command_Code + ".CRC_CHECK_RUNNING_CFG";
        public const string Command_Code__CRC_CHECK_RUNNING_FW = Command_Code + ".CRC_CHECK_RUNNING_FW";
        public const string Command_Code__CRC_CHECK_RUNNING_DVID = Command_Code + ".CRC_CHECK_RUNNING_DVID";
        public const string Command_Code__CRC_CHECK_READY_CFG = Command_Code + ".CRC_CHECK_READY_CFG";
        public const string Command_Code__CRC_CHECK_READY_FW = Command_Code + ".CRC_CHECK_READY_FW";
        public const string Command_Code__CRC_CHECK_READY_DVID = Command_Code + ".CRC_CHECK_READY_DVID";
        /// <summary>
        /// The flash-write names cover START, STATUS, RUNNING, READY and ERROR for CFG, FW and
        /// DVID. START replies put ACK before the target, as in FL_WRITE_START_ACK_FW.
        /// FL_WRITE_DONE exists only for CFG, and its reply puts ACK after the target:
        /// "Command_Code.FL_WRITE_DONE_CFG_ACK".
        /// </summary>
        public const string Command_Code__FL_WRITE_START_CFG = Command_Code + ".FL_WRITE_START_CFG";
        public const string Command_Code__FL_WRITE_START_FW = Command_Code + ".FL_WRITE_START_FW";
        public const string Command_Code__FL_WRITE_START_DVID = Command_Code + ".FL_WRITE_START_DVID";
        public const string Command_Code__FL_WRITE_START_ACK_CFG = Command_Code + ".FL_WRITE_START_ACK_CFG";
        public const string Command_Code__FL_WRITE_START_ACK_FW = Command_Code + ".FL_WRITE_START_ACK_FW";
        public const string Command_Code__FL_WRITE_START_ACK_DVID = Command_Code + ".FL_WRITE_START_ACK_DVID";
        public const string Command_Code__FL_WRITE_STATUS_CFG = Command_Code + ".FL_WRITE_STATUS_CFG";
        public const string Command_Code__FL_WRITE_DONE_CFG = Command_Code + ".FL_WRITE_DONE_CFG";
        public const string Command_Code__FL_WRITE_DONE_CFG_ACK = Command_Code + ".FL_WRITE_DONE_CFG_ACK";
        public const string Command_Code__FL_WRITE_STATUS_FW = Command_Code + ".FL_WRITE_STATUS_FW";
        public const string Command_Code__FL_WRITE_STATUS_DVID = Command_Code + ".FL_WRITE_STATUS_DVID";
        public const string Command_Code__FL_WRITE_RUNNING_CFG = Command_Code + ".FL_WRITE_RUNNING_CFG";
        public const string Command_Code__FL_WRITE_RUNNING_FW = Command_Code + ".FL_WRITE_RUNNING_FW";
        public const string Command_Code__FL_WRITE_RUNNING_DVID = Command_Code + ".FL_WRITE_RUNNING_DVID";
        public const string Command_Code__FL_WRITE_READY_CFG = Command_Code + ".FL_WRITE_READY_CFG";
        public const string Command_Code__FL_WRITE_READY_FW = Command_Code + ".FL_WRITE_READY_FW";
        public const string Command_Code__FL_WRITE_READY_DVID = Command_Code + ".FL_WRITE_READY_DVID";
        public const string Command_Code__FL_WRITE_ERROR_CFG = Command_Code + ".FL_WRITE_ERROR_CFG";
        public const string Command_Code__FL_WRITE_ERROR_FW = Command_Code + ".FL_WRITE_ERROR_FW";
        public const string Command_Code__FL_WRITE_ERROR_DVID = Command_Code + ".FL_WRITE_ERROR_DVID";
        /// <summary>
        /// PROZESSDATA, PROZESSDATA_FC and SAFEBDATA each have a reply formed by appending _ACK.
        /// </summary>
        public const string Command_Code__FL_PROZESSDATA = Command_Code + ".FL_PROZESSDATA";
        public const string Command_Code__FL_PROZESSDATA_ACK = Command_Code + ".FL_PROZESSDATA_ACK";
        public const string Command_Code__FL_PROZESSDATA_FC = Command_Code + ".FL_PROZESSDATA_FC";
        public const string Command_Code__FL_PROZESSDATA_FC_ACK = Command_Code + ".FL_PROZESSDATA_FC_ACK";
        public const string Command_Code__FL_SAFEBDATA = Command_Code + ".FL_SAFEBDATA";
        public const string Command_Code__FL_SAFEBDATA_ACK = Command_Code + ".FL_SAFEBDATA_ACK";
        /// <summary>
        /// The PASS1DATA names exist for CFG, FW and DVID, with ACK placed before the target as in
        /// FL_PASS1DATA_ACK_DVID. The DIG_INFO, ANALOG and PT names that follow append _ACK at the
        /// end instead.
        /// </summary>
        public const string Command_Code__FL_PASS1DATA_CFG = Command_Code + ".FL_PASS1DATA_CFG";
        public const string Command_Code__FL_PASS1DATA_FW = Command_Code + ".FL_PASS1DATA_FW";
        public const string Command_Code__FL_PASS1DATA_DVID = Command_Code + ".FL_PASS1DATA_DVID";
        public const string Command_Code__FL_PASS1DATA_ACK_CFG = Command_Code + ".FL_PASS1DATA_ACK_CFG";
        public const string Command_Code__FL_PASS1DATA_ACK_FW = Command_Code + ".FL_PASS1DATA_ACK_FW";
        public const string Command_Code__FL_PASS1DATA_ACK_DVID = Command_Code + ".FL_PASS1DATA_ACK_DVID";
        public const string Command_Code__FL_PASS1DIG_INFO = Command_Code + ".FL_PASS1DIG_INFO";
        public const string Command_Code__FL_PASS1DIG_INFO_ACK = Command_Code + ".FL_PASS1DIG_INFO_ACK";
        public const string Command_Code__FL_PASS1_ANALOG = Command_Code + ".FL_PASS1_ANALOG";
        public const string Command_Code__FL_PASS1_ANALOG_ACK = Command_Code + ".FL_PASS1_ANALOG_ACK";
        public const string Command_Code__FL_PASS1_PT = Command_Code + ".FL_PASS1_PT";
        public const string Command_Code__FL_PASS1_PT_ACK = Command_Code + ".FL_PASS1_PT_ACK";
        /// <summary>
        /// No constant holds FL_PASS1_PICENCODER plus _ACK. The next reply name,
        /// FL_PIC_GEBERDATEN_ACK, uses a different stem, so the two cannot be paired by string
        /// manipulation.
        /// </summary>
        public const string Command_Code__FL_PASS1_PICENCODER = Command_Code + ".FL_PASS1_PICENCODER";
        public const string Command_Code__FL_PIC_GEBERDATEN_ACK = Command_Code + ".FL_PIC_GEBERDATEN_ACK";
        public const string Command_Code__FL_PROG_CRC = Command_Code + ".FL_PROG_CRC";
        public const string Command_Code__FL_PROG_CRC_ACK = Command_Code + ".FL_PROG_CRC_ACK";
        /// <summary>
        /// SCOPEENCODER, SCESS1 to SCESS4, SPEED_ENCODER and SCOPE_ELC each exist in an ACHSE1 form
        /// here and an ACHSE2 form after the SYSTEM_ names. The two forms differ only in that
        /// trailing digit, as in "Command_Code.FL_SCESS3_ACHSE1" and
        /// "Command_Code.FL_SCESS3_ACHSE2".
        /// </summary>
        public const string Command_Code__FL_SCOPEENCODER_ACHSE1 = Command_Code + ".FL_SCOPEENCODER_ACHSE1";
        public const string Command_Code__FL_SCOPEENCODER_ACHSE1_ACK = Command_Code + ".FL_SCOPEENCODER_ACHSE1_ACK";
        public const string Command_Code__FL_SCOPE_ENCODER_PASS1 = Command_Code + ".FL_SCOPE_ENCODER_PASS1";
        public const string Command_Code__FL_SCOPE_ENCODER_PASS1_ACK = Command_Code + ".FL_SCOPE_ENCODER_PASS1_ACK";
        public const string Command_Code__FL_SCESS1_ACHSE1 = Command_Code + ".FL_SCESS1_ACHSE1";
        public const string Command_Code__FL_SCESS1_ACHSE1_ACK = Command_Code + ".FL_SCESS1_ACHSE1_ACK";
        public const string Command_Code__FL_SCESS2_ACHSE1 = Command_Code + ".FL_SCESS2_ACHSE1";
        public const string Command_Code__FL_SCESS2_ACHSE1_ACK = Command_Code + ".FL_SCESS2_ACHSE1_ACK";
        public const string Command_Code__FL_SCESS3_ACHSE1 = Command_Code + ".FL_SCESS3_ACHSE1";
        public const string Command_Code__FL_SCESS3_ACHSE1_ACK = Command_Code + ".FL_SCESS3_ACHSE1_ACK";
        public const string Command_Code__FL_SCESS4_ACHSE1 = Command_Code + ".FL_SCESS4_ACHSE1";
        public const string Command_Code__FL_SCESS4_ACHSE1_ACK = Command_Code + ".FL_SCESS4_ACHSE1_ACK";
        public const string Command_Code__FL_SYSTEM_INFO = Command_Code + ".FL_SYSTEM_INFO";
        public const string Command_Code__FL_SYSTEM_INFO_ACK = Command_Code + ".FL_SYSTEM_INFO_ACK";
        public const string Command_Code__FL_KIINFO = Command_Code + ".FL_KIINFO";
        public const string Command_Code__FL_KIINFO_ACK = Command_Code + ".FL_KIINFO_ACK";
        /// <summary>
        /// In the MSC1 and PSC1 filter names the axis digit joins FILTER directly (ACHSE1FILTER),
        /// unlike the _ACHSE1 ending of the scope names. Each still has a reply formed by appending
        /// _ACK.
        /// </summary>
        public const string Command_Code__FL_MSC1_ACHSE1FILTER = Command_Code + ".FL_MSC1_ACHSE1FILTER";
        public const string Command_Code__FL_MSC1_ACHSE1FILTER_ACK = Command_Code + ".FL_MSC1_ACHSE1FILTER_ACK";
        public const string Command_Code__FL_MSC1_ACHSE2FILTER = Command_Code + ".FL_MSC1_ACHSE2FILTER";
        public const string Command_Code__FL_MSC1_ACHSE2FILTER_ACK = Command_Code + ".FL_MSC1_ACHSE2FILTER_ACK";
        public const string Command_Code__FL_PSC1_ACHSE1FILTER = Command_Code + ".FL_PSC1_ACHSE1FILTER";
        public const string Command_Code__FL_PSC1_ACHSE1FILTER_ACK = Command_Code + ".FL_PSC1_ACHSE1FILTER_ACK";
        public const string Command_Code__FL_PSC1_ACHSE2FILTER = Command_Code + ".FL_PSC1_ACHSE2FILTER";
        public const string Command_Code__FL_PSC1_ACHSE2FILTER_ACK = Command_Code + ".FL_PSC1_ACHSE2FILTER_ACK";
        public const string Command_Code__FL_SCOPE_ANALOG = Command_Code + ".FL_SCOPE_ANALOG";
        public const string Command_Code__FL_SCOPE_ANALOG_ACK = Command_Code + ".FL_SCOPE_ANALOG_ACK";
        /// <summary>
        /// FL_EX_GAM has no reply constant.
        /// </summary>
        public const string Command_Code__FL_EX_GAM = Command_Code + ".FL_EX_GAM";
        public const string Command_Code__FL_SPEED_ENCODER_ACHSE1 = Command_Code + ".FL_SPEED_ENCODER_ACHSE1";
        public const string Command_Code__FL_SPEED_ENCODER_ACHSE1_ACK = Command_Code + ".FL_SPEED_ENCODER_ACHSE1_ACK";
        public const string Command_Code__FL_SCOPE_ELC_ACHSE1 = Command_Code + ".FL_SCOPE_ELC_ACHSE1";
        public const string Command_Code__FL_SCOPE_ELC_ACHSE1_ACK = Command_Code + ".FL_SCOPE_ELC_ACHSE1_ACK";
        /// <summary>
        /// CONNECT, VERIFY and DISCONNECT each have a reply constant, and E_SEND_LAST_PACKET
        /// between them has none.
        /// </summary>
        public const string Command_Code__SYSTEM_CONNECT = Command_Code + ".SYSTEM_CONNECT";
        public const string Command_Code__SYSTEM_CONNECT_ACK = Command_Code + ".SYSTEM_CONNECT_ACK";
        public const string Command_Code__E_SEND_LAST_PACKET = Command_Code + ".E_SEND_LAST_PACKET";
        public const string Command_Code__SYSTEM_VERIFY = Command_Code + ".SYSTEM_VERIFY";
        public const string Command_Code__SYSTEM_VERIFY_ACK = Command_Code + ".SYSTEM_VERIFY_ACK";
        public const string Command_Code__SYSTEM_DISCONNECT = Command_Code + ".SYSTEM_DISCONNECT";
        public const string Command_Code__SYSTEM_DISCONECT_ACK = Command_Code + ".SYSTEM_DISCONECT_ACK";
        /// <summary>
        /// The ACHSE2 counterparts of the axis-numbered names above follow, in the same request and
        /// _ACK pairing.
        /// </summary>
        public const string Command_Code__FL_SCOPEENCODER_ACHSE2 = Command_Code + ".FL_SCOPEENCODER_ACHSE2";
        public const string Command_Code__FL_SCOPEENCODER_ACHSE2_ACK = Command_Code + ".FL_SCOPEENCODER_ACHSE2_ACK";
        public const string Command_Code__FL_SCESS1_ACHSE2 = Command_Code + ".FL_SCESS1_ACHSE2";
        public const string Command_Code__FL_SCESS1_ACHSE2_ACK = Command_Code + ".FL_SCESS1_ACHSE2_ACK";
        public const string Command_Code__FL_SCESS2_ACHSE2 = Command_Code + ".FL_SCESS2_ACHSE2";
        public const string Command_Code__FL_SCESS2_ACHSE2_ACK = Command_Code + ".FL_SCESS2_ACHSE2_ACK";
        public const string Command_Code__FL_SCESS3_ACHSE2 = Command_Code + ".FL_SCESS3_ACHSE2";
        public const string Command_Code__FL_SCESS3_ACHSE2_ACK = Command_Code + ".FL_SCESS3_ACHSE2_ACK";
        public const string Command_Code__FL_SCESS4_ACHSE2 = Command_Code + ".FL_SCESS4_ACHSE2";
        public const string Command_Code__FL_SCESS4_ACHSE2_ACK = Command_Code + ".FL_SCESS4_ACHSE2_ACK";
        public const string Command_Code__FL_SPEED_ENCODER_ACHSE2 = Command_Code + ".FL_SPEED_ENCODER_ACHSE2";
        public const string Command_Code__FL_SPEED_ENCODER_ACHSE2_ACK = Command_Code + ".FL_SPEED_ENCODER_ACHSE2_ACK";
        public const string Command_Code__FL_SCOPE_ELC_ACHSE2 = Command_Code + ".FL_SCOPE_ELC_ACHSE2";
        public const string Command_Code__FL_SCOPE_ELC_ACHSE2_ACK = Command_Code + ".FL_SCOPE_ELC_ACHSE2_ACK";
        /// <summary>
        /// The SCSLA family has plain, 3, 4 and GEN2 forms, each with an appended _ACK. Note that
        /// "Command_Code.FL_SCSLA" is a prefix of the others and of the EB form declared earlier,
        /// so a StartsWith test on the plain name matches all of them.
        /// </summary>
        public const string Command_Code__FL_SCSLA = Command_Code + ".FL_SCSLA";
        public const string Command_Code__FL_SCSLA_ACK = Command_Code + ".FL_SCSLA_ACK";
        public const string Command_Code__FL_SCSLA3 = Command_Code + ".FL_SCSLA3";
        public const string Command_Code__FL_SCSLA3_ACK = Command_Code + ".FL_SCSLA3_ACK";
        public const string Command_Code__FL_SCSLA4 = Command_Code + ".FL_SCSLA4";
        public const string Command_Code__FL_SCSLA4_ACK = Command_Code + ".FL_SCSLA4_ACK";
        public const string Command_Code__FL_SCSLAGEN2 = Command_Code + ".FL_SCSLAGEN2";
        public const string Command_Code__FL_SCSLAGEN2_ACK = Command_Code + ".FL_SCSLAGEN2_ACK";
        /// <summary>
        /// These are the two numbered flash-sector names, each paired with a reply formed by
        /// appending _ACK.
        /// </summary>
        public const string Command_Code__DS_SETFLASHSECTOR1 = Command_Code + ".DS_SETFLASHSECTOR1";
        public const string Command_Code__DS_SETFLASHSECTOR1_ACK = Command_Code + ".DS_SETFLASHSECTOR1_ACK";
        public const string Command_Code__DS_SETFLASHSECTOR2 = Command_Code + ".DS_SETFLASHSECTOR2";
        public const string Command_Code__DS_SETFLASHSECTOR2_ACK = Command_Code + ".DS_SETFLASHSECTOR2_ACK";
        /// <summary>
        /// DIAGDEVICE0 to DIAGDEVICE8 are nine request and reply pairs. The device digit comes
        /// before _ACK, giving for example "Command_Code.FL_DIAGDEVICE4_ACK".
        /// </summary>
        public const string Command_Code__FL_DIAGDEVICE0 = Command_Code + ".FL_DIAGDEVICE0";
        public const string Command_Code__FL_DIAGDEVICE0_ACK = Command_Code + ".FL_DIAGDEVICE0_ACK";
        public const string Command_Code__FL_DIAGDEVICE1 = Command_Code + ".FL_DIAGDEVICE1";
        public const string Command_Code__FL_DIAGDEVICE1_ACK = Command_Code + ".FL_DIAGDEVICE1_ACK";
        public const string Command_Code__FL_DIAGDEVICE2 = Command_Code + ".FL_DIAGDEVICE2";
        public const string Command_Code__FL_DIAGDEVICE2_ACK = Command_Code + ".FL_DIAGDEVICE2_ACK";
        public const string Command_Code__FL_DIAGDEVICE3 = Command_Code + ".FL_DIAGDEVICE3";
        public const string Command_Code__FL_DIAGDEVICE3_ACK = Command_Code + ".FL_DIAGDEVICE3_ACK";
        public const string Command_Code__FL_DIAGDEVICE4 = Command_Code + ".FL_DIAGDEVICE4";
        public const string Command_Code__FL_DIAGDEVICE4_ACK = Command_Code + ".FL_DIAGDEVICE4_ACK";
        public const string Command_Code__FL_DIAGDEVICE5 = Command_Code + ".FL_DIAGDEVICE5";
        public const string Command_Code__FL_DIAGDEVICE5_ACK = Command_Code + ".FL_DIAGDEVICE5_ACK";
        public const string Command_Code__FL_DIAGDEVICE6 = Command_Code + ".FL_DIAGDEVICE6";
        public const string Command_Code__FL_DIAGDEVICE6_ACK = Command_Code + ".FL_DIAGDEVICE6_ACK";
        public const string Command_Code__FL_DIAGDEVICE7 = Command_Code + ".FL_DIAGDEVICE7";
        public const string Command_Code__FL_DIAGDEVICE7_ACK = Command_Code + ".FL_DIAGDEVICE7_ACK";
        public const string Command_Code__FL_DIAGDEVICE8 = Command_Code + ".FL_DIAGDEVICE8";
        public const string Command_Code__FL_DIAGDEVICE8_ACK = Command_Code + ".FL_DIAGDEVICE8_ACK";
        /// <summary>
        /// The KI names use an underscore after KI. FL_KI_INFO, further on, is a different value
        /// from the FL_KIINFO declared earlier, and the two differ only by that underscore.
        /// </summary>
        public const string Command_Code__FL_KI_SEND_CRC = Command_Code + ".FL_KI_SEND_CRC";
        public const string Command_Code__FL_KI_SEND_CRC_ACK = Command_Code + ".FL_KI_SEND_CRC_ACK";
        public const string Command_Code__FL_KI_INFO = Command_Code + ".FL_KI_INFO";
        public const string Command_Code__FL_KI_INFO_ACK = Command_Code + ".FL_KI_INFO_ACK";
        /// <summary>
        /// The PMT OFFSETS and CRC names come with DS_ and DL_ prefixes. "Command_Code.DS_PMT_CRC"
        /// and "Command_Code.DL_PMT_CRC" are separate values that differ only in the second letter
        /// of the prefix, and each has its own _ACK reply.
        /// </summary>
        public const string Command_Code__DS_PMT_OFFSETS = Command_Code + ".DS_PMT_OFFSETS";
        public const string Command_Code__DS_PMT_OFFSETS_ACK = Command_Code + ".DS_PMT_OFFSETS_ACK";
        public const string Command_Code__DS_PMT_CRC = Command_Code + ".DS_PMT_CRC";
        public const string Command_Code__DS_PMT_CRC_ACK = Command_Code + ".DS_PMT_CRC_ACK";
        public const string Command_Code__DL_PMT_CRC = Command_Code + ".DL_PMT_CRC";
        public const string Command_Code__DL_PMT_CRC_ACK = Command_Code + ".DL_PMT_CRC_ACK";
        /// <summary>
        /// A single reply name, DS_PMT_VAL_ACK, is declared ahead of the four VAL requests
        /// (VALINIT, VALCFGORI, VALOT, VALFIN). None of those four has a reply constant of its own.
        /// </summary>
        public const string Command_Code__DS_PMT_VAL_ACK = Command_Code + ".DS_PMT_VAL_ACK";
        public const string Command_Code__DS_PMT_VALINIT = Command_Code + ".DS_PMT_VALINIT";
        public const string Command_Code__DS_PMT_VALCFGORI = Command_Code + ".DS_PMT_VALCFGORI";
        public const string Command_Code__DS_PMT_VALOT = Command_Code + ".DS_PMT_VALOT";
        public const string Command_Code__DS_PMT_VALFIN = Command_Code + ".DS_PMT_VALFIN";
        /// <summary>
        /// This is the hidden-firmware-parameters request and its _ACK reply.
        /// </summary>
        public const string Command_Code__FL_HIDDEN_FIRMWARE_PARAMS = Command_Code + ".FL_HIDDEN_FIRMWARE_PARAMS";
        public const string Command_Code__FL_HIDDEN_FIRMWARE_PARAMS_ACK = Command_Code + ".FL_HIDDEN_FIRMWARE_PARAMS_ACK";
        /// <summary>
        /// There is one base request and one reply, followed by sixty-four numbered requests. No
        /// numbered request has a reply constant of its own.
        /// </summary>
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX = Command_Code + ".DS_SET_ZUGRIFFSINDEX";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_ACK = Command_Code + ".DS_SET_ZUGRIFFSINDEX_ACK";
        /// <summary>
        /// The numbers run from 01 to 64 and are padded to two digits. Index 7 is therefore
        /// "Command_Code.DS_SET_ZUGRIFFSINDEX_07", not "_7", while index 64 needs no padding. Text
        /// built from a number must use the same padding to match.
        /// </summary>
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_01 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_01";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_02 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_02";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_03 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_03";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_04 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_04";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_05 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_05";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_06 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_06";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_07 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_07";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_08 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_08";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_09 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_09";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_10 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_10";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_11 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_11";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_12 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_12";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_13 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_13";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_14 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_14";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_15 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_15";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_16 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_16";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_17 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_17";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_18 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_18";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_19 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_19";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_20 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_20";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_21 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_21";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_22 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_22";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_23 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_23";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_24 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_24";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_25 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_25";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_26 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_26";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_27 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_27";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_28 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_28";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_29 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_29";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_30 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_30";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_31 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_31";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_32 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_32";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_33 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_33";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_34 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_34";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_35 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_35";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_36 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_36";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_37 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_37";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_38 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_38";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_39 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_39";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_40 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_40";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_41 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_41";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_42 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_42";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_43 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_43";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_44 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_44";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_45 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_45";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_46 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_46";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_47 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_47";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_48 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_48";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_49 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_49";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_50 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_50";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_51 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_51";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_52 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_52";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_53 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_53";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_54 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_54";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_55 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_55";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_56 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_56";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_57 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_57";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_58 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_58";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_59 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_59";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_60 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_60";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_61 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_61";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_62 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_62";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_63 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_63";
        public const string Command_Code__DS_SET_ZUGRIFFSINDEX_64 = Command_Code + ".DS_SET_ZUGRIFFSINDEX_64";
        /// <summary>
        /// DS_DATADNLOAD_FRAM and its reply are distinct from DL_DATADNLOAD_ACK_FRAM earlier in the
        /// group, even though the names share the DATADNLOAD stem.
        /// </summary>
        public const string Command_Code__DS_DATADNLOAD_FRAM = Command_Code + ".DS_DATADNLOAD_FRAM";
        public const string Command_Code__DS_DATADNLOAD_FRAM_ACK = Command_Code + ".DS_DATADNLOAD_FRAM_ACK";
        /// <summary>
        /// The FBUS, SDDC and SMMC diagnosis names each have a reply formed by appending _ACK. A
        /// separate SYSIF_CMD_FBUS_CMD pair appears near the end of the group.
        /// </summary>
        public const string Command_Code__FL_DIAG_FBUS = Command_Code + ".FL_DIAG_FBUS";
        public const string Command_Code__FL_DIAG_FBUS_ACK = Command_Code + ".FL_DIAG_FBUS_ACK";
        public const string Command_Code__FL_DIAG_SDDC = Command_Code + ".FL_DIAG_SDDC";
        public const string Command_Code__FL_DIAG_SDDC_ACK = Command_Code + ".FL_DIAG_SDDC_ACK";
        public const string Command_Code__FL_DIAG_SMMC = Command_Code + ".FL_DIAG_SMMC";
        public const string Command_Code__FL_DIAG_SMMC_ACK = Command_Code + ".FL_DIAG_SMMC_ACK";
        /// <summary>
        /// This is the blink request and its _ACK reply.
        /// </summary>
        public const string Command_Code__DS_SET_BLINK = Command_Code + ".DS_SET_BLINK";
        public const string Command_Code__DS_SET_BLINK_ACK = Command_Code + ".DS_SET_BLINK_ACK";
        /// <summary>
        /// The SCP scope names are SDI, SLI, SEL, SSX, SLP, SLS, SCA, SCA_Pos and SOS, each with an
        /// _ACK reply. SCA_Pos mixes lower case into the value
        /// ("Command_Code.FL_SCOPE_SCA_Pos_SCP"), and the case-sensitive comparison must match it.
        /// </summary>
        public const string Command_Code__FL_SCOPE_SDI_SCP = Command_Code + ".FL_SCOPE_SDI_SCP";
        public const string Command_Code__FL_SCOPE_SDI_SCP_ACK = Command_Code + ".FL_SCOPE_SDI_SCP_ACK";
        public const string Command_Code__FL_SCOPE_SLI_SCP = Command_Code + ".FL_SCOPE_SLI_SCP";
        public const string Command_Code__FL_SCOPE_SLI_SCP_ACK = Command_Code + ".FL_SCOPE_SLI_SCP_ACK";
        public const string Command_Code__FL_SCOPE_SEL_SCP = Command_Code + ".FL_SCOPE_SEL_SCP";
        public const string Command_Code__FL_SCOPE_SEL_SCP_ACK = Command_Code + ".FL_SCOPE_SEL_SCP_ACK";
        public const string Command_Code__FL_SCOPE_SSX_SCP = Command_Code + ".FL_SCOPE_SSX_SCP";
        public const string Command_Code__FL_SCOPE_SSX_SCP_ACK = Command_Code + ".FL_SCOPE_SSX_SCP_ACK";
        public const string Command_Code__FL_SCOPE_SLP_SCP = Command_Code + ".FL_SCOPE_SLP_SCP";
        public const string Command_Code__FL_SCOPE_SLP_SCP_ACK = Command_Code + ".FL_SCOPE_SLP_SCP_ACK";
        public const string Command_Code__FL_SCOPE_SLS_SCP = Command_Code + ".FL_SCOPE_SLS_SCP";
        public const string Command_Code__FL_SCOPE_SLS_SCP_ACK = Command_Code + ".FL_SCOPE_SLS_SCP_ACK";
        public const string Command_Code__FL_SCOPE_SCA_SCP = Command_Code + ".FL_SCOPE_SCA_SCP";
        public const string Command_Code__FL_SCOPE_SCA_SCP_ACK = Command_Code + ".FL_SCOPE_SCA_SCP_ACK";
        public const string Command_Code__FL_SCOPE_SCA_Pos_SCP = Command_Code + ".FL_SCOPE_SCA_Pos_SCP";
        public const string Command_Code__FL_SCOPE_SCA_Pos_SCP_ACK = Command_Code + ".FL_SCOPE_SCA_Pos_SCP_ACK";
        public const string Command_Code__FL_SCOPE_SOS_SCP = Command_Code + ".FL_SCOPE_SOS_SCP";
        public const string Command_Code__FL_SCOPE_SOS_SCP_ACK = Command_Code + ".FL_SCOPE_SOS_SCP_ACK";
        /// <summary>
        /// The KRS scope names are ROBOTAXIS, TCPPOS, TCPORIENT, SCOPEGUARD, SLSC, SZMC, SOMC and
        /// SCUC, each with an _ACK reply. SARC_SWM follows in the same pairing.
        /// </summary>
        public const string Command_Code__FL_SCOPE_KRS_ROBOTAXIS = Command_Code + ".FL_SCOPE_KRS_ROBOTAXIS";
        public const string Command_Code__FL_SCOPE_KRS_ROBOTAXIS_ACK = Command_Code + ".FL_SCOPE_KRS_ROBOTAXIS_ACK";
        public const string Command_Code__FL_SCOPE_KRS_TCPPOS = Command_Code + ".FL_SCOPE_KRS_TCPPOS";
        public const string Command_Code__FL_SCOPE_KRS_TCPPOS_ACK = Command_Code + ".FL_SCOPE_KRS_TCPPOS_ACK";
        public const string Command_Code__FL_SCOPE_KRS_TCPORIENT = Command_Code + ".FL_SCOPE_KRS_TCPORIENT";
        public const string Command_Code__FL_SCOPE_KRS_TCPORIENT_ACK = Command_Code + ".FL_SCOPE_KRS_TCPORIENT_ACK";
        public const string Command_Code__FL_SCOPE_KRS_SCOPEGUARD = Command_Code + ".FL_SCOPE_KRS_SCOPEGUARD";
        public const string Command_Code__FL_SCOPE_KRS_SCOPEGUARD_ACK = Command_Code + ".FL_SCOPE_KRS_SCOPEGUARD_ACK";
        public const string Command_Code__FL_SCOPE_KRS_SLSC = Command_Code + ".FL_SCOPE_KRS_SLSC";
        public const string Command_Code__FL_SCOPE_KRS_SLSC_ACK = Command_Code + ".FL_SCOPE_KRS_SLSC_ACK";
        public const string Command_Code__FL_SCOPE_KRS_SZMC = Command_Code + ".FL_SCOPE_KRS_SZMC";
        public const string Command_Code__FL_SCOPE_KRS_SZMC_ACK = Command_Code + ".FL_SCOPE_KRS_SZMC_ACK";
        public const string Command_Code__FL_SCOPE_KRS_SOMC = Command_Code + ".FL_SCOPE_KRS_SOMC";
        public const string Command_Code__FL_SCOPE_KRS_SOMC_ACK = Command_Code + ".FL_SCOPE_KRS_SOMC_ACK";
        public const string Command_Code__FL_SCOPE_KRS_SCUC = Command_Code + ".FL_SCOPE_KRS_SCUC";
        public const string Command_Code__FL_SCOPE_KRS_SCUC_ACK = Command_Code + ".FL_SCOPE_KRS_SCUC_ACK";
        public const string Command_Code__FL_SCOPE_SARC_SWM = Command_Code + ".FL_SCOPE_SARC_SWM";
        public const string Command_Code__FL_SCOPE_SARC_SWM_ACK = Command_Code + ".FL_SCOPE_SARC_SWM_ACK";
        /// <summary>
        /// These pairs end in a mixed-case "_Ack", for example "Command_Code.BSL_Mode_Ack". Under
        /// the case-sensitive comparison, text built with the upper-case "_ACK" used elsewhere does
        /// not equal them.
        /// </summary>
        public const string Command_Code__BSL_Mode = Command_Code + ".BSL_Mode";
        public const string Command_Code__BSL_Mode_Ack = Command_Code + ".BSL_Mode_Ack";
        public const string Command_Code__Mode_File = Command_Code + ".Mode_File";
        public const string Command_Code__Mode_File_Ack = Command_Code + ".Mode_File_Ack";
        public const string Command_Code__DL_File = Command_Code + ".DL_File";
        public const string Command_Code__DL_File_Ack = Command_Code + ".DL_File_Ack";
        public const string Command_Code__Erase_Fx = Command_Code + ".Erase_Fx";
        public const string Command_Code__Erase_Fx_Act = Command_Code + ".Erase_Fx_Act";
        /// <summary>
        /// The request name itself contains the letters ACK inside ACKN. A Contains("ACK") test on
        /// "Command_Code.DS_SET_ACKN_BUTTON" is true even though it is the request, not the reply.
        /// </summary>
        public const string Command_Code__DS_SET_ACKN_BUTTON = Command_Code + ".DS_SET_ACKN_BUTTON";
        public const string Command_Code__DS_SET_ACKN_BUTTON_ACK = Command_Code + ".DS_SET_ACKN_BUTTON_ACK";
        public const string Command_Code__DS_RESET_SAFECOMM = Command_Code + ".DS_RESET_SAFECOMM";
        public const string Command_Code__DS_RESET_SAFECOMM_ACK = Command_Code + ".DS_RESET_SAFECOMM_ACK";
        /// <summary>
        /// These are the PROZESSABBILD table request and the block-mode request, each paired with
        /// an _ACK reply.
        /// </summary>
        public const string Command_Code__DL_PROZESSABBILD_TABLE = Command_Code + ".DL_PROZESSABBILD_TABLE";
        public const string Command_Code__DL_PROZESSABBILD_TABLE_ACK = Command_Code + ".DL_PROZESSABBILD_TABLE_ACK";
        public const string Command_Code__BLOCK_MODE = Command_Code + ".BLOCK_MODE";
        public const string Command_Code__BLOCK_MODE_ACK = Command_Code + ".BLOCK_MODE_ACK";
        /// <summary>
        /// These four identifiers do not carry the Command_Code__ prefix, and their values do not
        /// repeat the identifier text. UploadProjectCommand holds "Command_Code.DS_NET_PRJ_STORE"
        /// and DownloadProjectCommand holds "Command_Code.DS_NET_PRJ_LOAD". A search by value text
        /// finds them, but a search for the identifier pattern does not.
        /// </summary>
        public const string UploadProjectCommand = Command_Code + ".DS_NET_PRJ_STORE";
        public const string UploadProjectCommand_ACK = Command_Code + ".DS_NET_PRJ_STORE_ACK";
        public const string DownloadProjectCommand = Command_Code + ".DS_NET_PRJ_LOAD";
        public const string DownloadProjectCommand_ACK = Command_Code + ".DS_NET_PRJ_LOAD_ACK";
        /// <summary>
        /// This is the FBUS command pair, with a reply formed by appending _ACK.
        /// </summary>
        public const string Command_Code__SYSIF_CMD_FBUS_CMD = Command_Code + ".SYSIF_CMD_FBUS_CMD";
        public const string Command_Code__SYSIF_CMD_FBUS_CMD_ACK = Command_Code + ".SYSIF_CMD_FBUS_CMD_ACK";
        /// <summary>
        /// Unknown and Any are ordinary members of the group, holding "Command_Code.Unknown" and
        /// "Command_Code.Any". Nothing in this class treats them differently from the other names.
        /// </summary>
        public const string Command_Code__Unknown = Command_Code + ".Unknown";
        public const string Command_Code__Any = Command_Code + ".Any";
        #endregion Command name

        #region Upload state
        /// <summary>
        /// The upload-command group has thirteen variants. Firmware and FW are separate keys,
        /// "UploadCommand.Firmware" and "UploadCommand.FW", and so are Config and Config_Ori, and
        /// Offset_Table and Chk_Offset_Table. Each pair of values must be compared exactly, since
        /// one is not a variant of the other.
        /// </summary>
        public const string UploadCommand = "UploadCommand";
        public const string UploadCommand__Config = UploadCommand + ".Config";
        public const string UploadCommand__Config_Ori = UploadCommand + ".Config_Ori";
        public const string UploadCommand__Offset_Table = UploadCommand + ".Offset_Table";
        public const string UploadCommand__Chk_Offset_Table = UploadCommand + ".Chk_Offset_Table";
        public const string UploadCommand__CRC = UploadCommand + ".CRC";
        public const string UploadCommand__Firmware = UploadCommand + ".Firmware";
        public const string UploadCommand__DVID = UploadCommand + ".DVID";
        public const string UploadCommand__SMF = UploadCommand + ".SMF";
        public const string UploadCommand__PRF = UploadCommand + ".PRF";
        public const string UploadCommand__PDF = UploadCommand + ".PDF";
        public const string UploadCommand__FW = UploadCommand + ".FW";
        public const string UploadCommand__Project = UploadCommand + ".Project";
        public const string UploadCommand__CIPSafety = UploadCommand + ".CIPSafety";
        #endregion

        #region Sequence definition of upload and block send
        /// <summary>
        /// The plain upload sequence has three steps: Initialize, Upload and Finilize. The
        /// block-send sequence reuses those suffix texts and adds Enter and Exit. As a result,
        /// "Upload_Sequence_Definition.Upload" and "BlockSend_Sequence_Definition.Upload" differ
        /// only in the base, and the part after the dot alone does not say which sequence a step
        /// belongs to.
        /// </summary>
        public const string Upload_Sequence_Definition = "Upload_Sequence_Definition";
        public const string Upload_Sequence_Definition__Initialize = Upload_Sequence_Definition + ".Initialize";
        public const string Upload_Sequence_Definition__Upload = Upload_Sequence_Definition + ".Upload";
        public const string Upload_Sequence_Definition__Finilize = Upload_Sequence_Definition + ".Finilize";

        public const string BlockSend_Sequence_Definition = "BlockSend_Sequence_Definition";
        public const string BlockSend_Sequence_Definition__Initialize = BlockSend_Sequence_Definition + ".Initialize";
        public const string BlockSend_Sequence_Definition__Enter = BlockSend_Sequence_Definition + ".Enter";
        public const string BlockSend_Sequence_Definition__Upload = BlockSend_Sequence_Definition + ".Upload";
        public const string BlockSend_Sequence_Definition__Exit = BlockSend_Sequence_Definition + ".Exit";
        public const string BlockSend_Sequence_Definition__Finilize = BlockSend_Sequence_Definition + ".Finilize";

        /// <summary>
        /// These two keys have no variants. "Upload_Sequence" is a prefix of
        /// "Upload_Sequence_Definition", and "BlockSend_Sequence" is a prefix of
        /// "BlockSend_Sequence_Definition", so a StartsWith test on either short key also matches
        /// every step value of the matching definition group.
        /// </summary>
        public const string Upload_Sequence = "Upload_Sequence";
        public const string BlockSend_Sequence = "BlockSend_Sequence";
        #endregion

        #region Other definition parameters
        /// <summary>
        /// There is one acknowledgement key per device suffix (Compact, Modular, SCP, DCS). The
        /// suffix is joined with an underscore rather than a dot, so these values contain no dot
        /// and do not split into a base and suffix like the grouped keys. Upload_Erase_Wait is
        /// likewise a single standalone key.
        /// </summary>
        public const string Command_Ack_Compact = "Command_Ack_Compact";
        public const string Command_Ack_Modular = "Command_Ack_Modular";
        public const string Command_Ack_SCP = "Command_Ack_SCP";
        public const string Command_Ack_DCS = "Command_Ack_DCS";
        public const string Upload_Erase_Wait = "Upload_Erase_Wait";
        #endregion Other definition parameters
    }

}
