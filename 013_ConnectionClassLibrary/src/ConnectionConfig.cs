/*
 * Defines the protocol constants, shared timeouts and marshal-ready record layouts (process
 * images, system info, scope, logbook, firmware and network records) used to talk to the connected
 * devices, plus the nested Command class that builds outgoing frames. A Command stores a device
 * type and a send mode, and compares both against values that DynEnums.ValueOf returns for its
 * DeviceId; DataLength, UploadDataBufferLength and DataBufferLength pick sizes from that pair, and
 * the Data getter allocates DataBuffer and fills it through BuildInStopModePacket,
 * BuildInStopModePacket_DCS or BuildInRunModeTCPPacket. Stop-mode frames end with an XOR checksum
 * over every earlier byte. Timeouts are static and shared by all commands: CalcTimeouts must run
 * after Command_Timeout_Interval changes, and every Execute call overwrites NextPacketTimeout.
 * Command_Ack and ContainsCommand_Ack route a command code to a per-device-family acknowledge
 * table held by DynDicts.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Serialization.Advanced;
using System.Runtime.InteropServices;
using System.ComponentModel;
using AlneZo;
#pragma warning disable 1591

namespace ConnectionClassLibrary
{
    /// <summary>
    /// ComVisible with a fixed Guid gives the class a stable COM identity, and
    /// ClassInterfaceType.None stops the runtime from generating a class interface, so COM clients
    /// only see interfaces the class implements explicitly.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("00A82D2C-92DF-46FE-B2DE-21064A472D78")]
    [ComVisible(true)]
    public class ConnectionConfig
    {
        #region CONST
        /// <summary>
        /// Transport switches. Being const, their values are compiled into every caller, so
        /// changing one needs a rebuild of the code that reads it, not just of this assembly.
        /// </summary>
        public const Boolean UseSerial = true;
        public const Boolean UseEthr = true;
        public const Boolean UseRPC = false;
        public const byte ClientID = 0x00;

        public const Boolean ShowDebugInfo = false;
        /// <summary>
        /// Base timeout from which the other timeouts here are fixed multiples. It is a mutable
        /// static shared by every Command, which copies it into TimeOutInterval at construction and
        /// again in Execute.
        /// </summary>
        public static int Command_Timeout_Interval = 10000;
        /// <summary>
        /// Static initializers run in textual order, so this field and the three after it start
        /// from the initial 10000: Command_Expire 20000, FirmwareRetriveTimeout 20000,
        /// CRCRetriveTimeout 60000 and EraseFlash_Timeout 40000. Later writes to
        /// Command_Timeout_Interval do not reach them until CalcTimeouts runs.
        /// </summary>
        public static int Command_Expire = Command_Timeout_Interval * 2;
        public static int FirmwareRetriveTimeout = Command_Timeout_Interval * 2;
        public static int CRCRetriveTimeout = Command_Timeout_Interval * 6;
        public static int EraseFlash_Timeout = Command_Timeout_Interval * 4;
        public static Boolean ConstantSetting = false;
        /// <summary>
        /// Starts equal to the base interval, but Command.Execute overwrites it for every command
        /// and doubles it for E_SEND_LAST_PACKET. CalcTimeouts does not touch it, so its value is
        /// whatever the most recent Execute call left behind.
        /// </summary>
        public static int NextPacketTimeout = Command_Timeout_Interval;
        /// <summary>
        /// Frame lengths the Data getter allocates: a Compact or EncoderBox stop-mode frame is 32
        /// bytes (5 header bytes, 26 payload bytes from DataBufferLength, 1 XOR byte), a DCS frame
        /// is also 32 (5 + 26 + 1), and a Modular, Modular200 or SCP frame is 140 (5 + 134 + 1).
        /// </summary>
        public const int CompactPacketLen = 32;
        public const int DCSPacketLen = 32;
        /// <summary>
        /// Also the default Data size that StopModeSendPacket picks for a non-DCS packet built with
        /// Size 0, while DCSPacketLen is the default for the DCS case.
        /// </summary>
        public const int ModularPacketLen = 140;
        public const int HeaderLen = 500;
        /// <summary>
        /// Recomputes the four dependent timeouts from the current Command_Timeout_Interval. With
        /// an interval of 5000 they become 10000, 10000, 30000 and 20000. Call it right after
        /// changing the interval, since nothing else refreshes them; NextPacketTimeout is left as
        /// it is.
        /// </summary>
        public static void CalcTimeouts()
        {
            Command_Expire = Command_Timeout_Interval * 2;
            FirmwareRetriveTimeout = Command_Timeout_Interval * 2;
            CRCRetriveTimeout = Command_Timeout_Interval * 6;
            EraseFlash_Timeout = Command_Timeout_Interval * 4;
        }
        public const int Command_Intervals_InRun = 8;
        public const int Command_Intervals_InStop = 40;


        /// <summary>
        /// Retry and failure limits. Command takes its retry limit as a constructor argument and
        /// stores one less in MaxRetry, so passing Command_Max_Retry (6) gives MaxRetry 5.
        /// </summary>
        public const byte Command_Max_Retry = 6;
        public const byte Command_Max_SendRetry = 1;
        public const byte Max_Resend_LastPacket = 3;
        public const byte Max_Failure = 10;
        /// <summary>
        /// Frame identifier that the Data getter writes into StopModeSendPacket.RahmenID in both
        /// in-stop modes; the GotoUpdateMode constructor writes the same 0x1100 as a literal.
        /// </summary>
        public const ushort RID = 0x1100;
        /// <summary>
        /// First byte of Modular-family and DCS stop-mode frames: START_SIGN while SendCounter is
        /// 1, NEXT_SIGN for each later block. BuildInStopModePacket_DCS also writes these two
        /// values as fixed first bytes for some commands.
        /// </summary>
        public const int START_SIGN = 0xc3;
        public const int NEXT_SIGN = 0xc0;
        public const int DATENLAENGE = 22;
        public const int RECEIVE_OFFSET = 12;

        public const int MAX_RETRY_COUNT_START_STOP = 5;
        public const int CONNECT_MAX_RETRY = 1;
        public const int RETRY_UP_DOWNLOAD = 5;
        /// <summary>
        /// The packet builders copy payload into DataBuffer starting at index 5, the same value,
        /// but they use the literal rather than this constant.
        /// </summary>
        public const int DATA_INDEX = 5;
        public const int MAX_PROZESSDIAG1 = 60;
        public const int MAX_PROZESSDIAG2_Compact = 220;
        public const int MAX_PROZESSDIAG2_Compact2 = 230;
        public const int MAX_PROZESSDIAG2_Modular = 820;
        public const int MAX_PROZESSDIAG2_Modular200 = 1776; //78x24
        public const int MAX_PROZESSDIAG_LogBook = 504; //42 x 12 für 50 logbookeinträge
        /// <summary>
        /// 24008 equals the marshaled size of SMX100_PLC_TYP: an 8-byte header of four ushorts plus
        /// ANZAHL_AWL (3000) entries of the 8-byte SMXConfigPlcAwl_TYP, 8 + 3000 × 8.
        /// </summary>
        public const int MAX_AWL_SCP = 24008; // * 8
        public const int ANZ_VARIABLE = 1000;
        public const byte CRC_EMPTY = 1;
        public const byte CRC_MODE_PDV = 2;
        public const byte CRC_MODE_SEND_BIN = 3;
        public const int A_PROZESSABBILD_ID = 0x0;
        public const int A_CONFIG_ID_PAE = 0x3001;
        public const int A_CONFID_ID_PAA = 0x3002;

        public const byte ANZ_PAE_RES_Compact = 3;
        public const byte ANZ_PAA_RES_Compact = 6;
        public const byte ANZ_PAE_RES_EncoderBox = 22;
        public const byte ANZ_PAA_RES_EncoderBox = 22;

        public const byte ANZ_ANALOG = 4;
        public const byte ANZ_AXIS = 2;
        /// <summary>
        /// Same count as the 46-element PLCMXMerker arrays in PAA_A_Compact_Typ and
        /// PAA_A_Compact_Typ_ex, which spell the 46 as a literal SizeConst.
        /// </summary>
        public const byte ANZ_PLCMERKER = 46;
        public const byte ESS1 = 0x01;
        public const byte ESS2 = 0x02;
        public const byte ESS3 = 0x03;
        public const byte ESS4 = 0x04;
        public const byte OLC1 = 0x0;
        public const byte OLC2 = 0x02;
        public const byte SET_ZSC1 = 0x01;
        public const byte SET_ZSC2 = 0x02;
        public const byte S_SAMPLEANZ = 12;
        public const byte S_INDEFANZ = 8;
        public const byte S_SAMPLEANZINFO = 18;
        /// <summary>
        /// SizeConst of SMX100_PLC_TYP.Awl, so changing it changes that record's marshaled size,
        /// which is 8 + 8 × this count in bytes.
        /// </summary>
        public const int ANZAHL_AWL = 3000;
        public const byte ANZ_AXIS_PA = 12;
        public const byte ANZ_ANALOG_PA = 16;
        public const byte ANZ_ANALOG_ADD = 8;

        public const byte SCP_ANZ_AXIS_PA = 12;
        public const byte SCP_ANZ_ANALOG_PA = 16;
        public const byte SCP_ANZ_ANALOG_ADD = 8;
        public const byte SCP_ANZ_CARTESIAN_POS = 8;
        public const byte SCP_ANZ_CARTESIAN_SPEED = 4;
        public const byte SCP_KRS_MAX_MAINJOINTS = 11;
        public const byte SCP_KRS_MAX_AUXJOINTS = 4;
        public const byte SCP_KRS_MAX_GUARDSPROCESS = 20;
        public const byte SCP_KRS_MAX_ROBOTS = 2;

        /// <summary>
        /// Segment sizes in bytes, each equal to the named bit width divided by 8: 32 bits gives 4,
        /// 448 bits gives 56, 1024 bits gives 128. SBData_Typ uses MEM_SEG_32BIT as the length of
        /// its PAE and PAA arrays.
        /// </summary>
        public const byte MEM_SEG_08BIT = 1;
        public const byte MEM_SEG_16BIT = 2;
        public const byte MEM_SEG_24BIT = 3;
        public const byte MEM_SEG_32BIT = 4;
        public const byte MEM_SEG_48BIT = 6;
        public const byte MEM_SEG_64BIT = 8;
        public const byte MEM_SEG_80BIT = 10;
        public const byte MEM_SEG_96BIT = 12;
        public const byte MEM_SEG_112BIT = 14;
        public const byte MEM_SEG_128BIT = 16;
        public const byte MEM_SEG_144BIT = 18;
        public const byte MEM_SEG_192BIT = 24;
        public const byte MEM_SEG_256BIT = 32;
        public const byte MEM_SEG_320BIT = 40;
        public const byte MEM_SEG_448BIT = 56;
        public const byte MEM_SEG_1024BIT = 128;
        /// <summary>
        /// Typed short because 2048 / 8 = 256 no longer fits in a byte.
        /// </summary>
        public const short MEM_SEG_2048BIT = 256;
        /// <summary>
        /// Both the SizeConst and the allocated length of LogBook_SCP_Typ.logbook, and the bound of
        /// that class's constructor loop, so the three stay in step when this value changes.
        /// </summary>
        public const short SIZE_LOGBOOK = 50;    // 50 * 10 = 500

        /// <summary>
        /// Device-count limits. SDDC_DEVICE_MAX matches the eight Device fields of SDDC_T and the
        /// eight-entry arrays of SDDC_Modular_Typ. SMMC_DEVICE_MAX sizes T_SMMC_DIAG.tPeer.
        /// SDBUS_DEVICE_MAX matches the 31-byte Category of SDBUS_T and is the byte count XorValue
        /// folds.
        /// </summary>
        public const int SDDC_DEVICE_MAX = 8;
        public const int SMMC_DEVICE_MAX = 4;
        public const int SDBUS_DEVICE_MAX = 31;
        #endregion
        #region Klassen
        /// <summary>
        /// Payload holder for stop-mode frames. The builders read Command back as frame byte 3 and
        /// copy the first DataBufferLength bytes of Data after the 5-byte header, so Data must hold
        /// at least that many bytes. The constructor only allocates Data; header fields come from
        /// object initializers or from the Data getter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class StopModeSendPacket
        {
            public ushort RahmenID;
            public byte Command;
            public byte CmdParameter;
            public byte SubCommand;
            public byte frei;
            public ushort crc;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] Data;

            /// <summary>
            /// Sizes Data from Size, or, when Size is 0, by device family: 32 bytes (DCSPacketLen)
            /// if deviceType equals the DCS value for deviceId, otherwise 140 (ModularPacketLen).
            /// For any nonzero Size both branches allocate the same length, so deviceType only
            /// matters for Size 0. Command always calls it with the defaults 0 and an empty id.
            /// </summary>
            public StopModeSendPacket(ushort Size, int deviceType = 0, string deviceId = "")
            {
                if (deviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", deviceId))
                {
                    if (Size == 0)
                    {
                        Data = new byte[DCSPacketLen];
                    }
                    else
                    {
                        Data = new byte[Size];
                    }

                    // Clears exactly Size elements; for Size 0 the loop runs zero times and the
                    // default-sized array keeps the zeros it was created with.
                    for (int i = 0; i < Size; i++)
                    {
                        Data[i] = 0;
                    }
                }
                else
                {
                    if (Size == 0)
                    {
                        Data = new byte[ModularPacketLen];
                    }
                    else
                    {
                        Data = new byte[Size];
                    }

                    for (int i = 0; i < Size; i++)
                    {
                        Data[i] = 0;
                    }
                }


            }
        }
        /// <summary>
        /// Companion packet for run-mode TCP frames. BuildInRunModeTCPPacket copies Data[0..3] into
        /// the frame for DS_SET_BLINK, so Data needs at least four bytes; Command creates it with
        /// Size 4.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class RunModeTCPSendPacket
        {
            public byte ID;
            public byte Cmd;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] Data;

            /// <summary>
            /// Size 0 also yields 4 bytes, the amount the run-mode frame reads; any other Size is
            /// used as given.
            /// </summary>
            public RunModeTCPSendPacket(ushort Size)
            {
                if (Size == 0)
                {
                    Data = new byte[4];
                }
                else
                {
                    Data = new byte[Size];
                }

                for (int i = 0; i < Size; i++)
                {
                    Data[i] = 0;
                }
            }
        }
        /// <summary>
        /// Reply header record. The properties below decode the status flags packed into
        /// Betriebsart: bits 0x80, 0x40 and 0x20 are single flags, and the low nibble is the device
        /// state.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class RecievePacket
        {
            public ushort RahmenID;
            public int CommandAck;
            public byte CmdParameter;
            public byte Betriebsart;
            public ushort AlarmCode;
            public ushort FehlerCode;
            public ushort Systemticker;
            public ushort crc;
            public byte Reserved;
            public ushort Packet_Counter;
            public byte StartSign;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] Data;

            /// <summary>
            /// Clears bits 0x80, 0x40, 0x20 and 0x10 one at a time, leaving Betriebsart &amp; 0x0F.
            /// Example: 0xA3 has 0x80 and 0x20 set, both are cleared, and the result is 3. Bit 0x10
            /// is removed here but has no property of its own.
            /// </summary>
            public int Device_State
            {
                get
                {
                    byte result = Betriebsart;
                    if ((result & 0x80) > 0)
                        result ^= 0x80;
                    if ((result & 0x40) > 0)
                        result ^= 0x40;
                    if ((result & 0x020) > 0)
                        result ^= 0x20;
                    if ((result & 0x010) > 0)
                        result ^= 0x10;
                    return result;
                }
            }
            /// <summary>
            /// True when bit 0x20 of Betriebsart is set, the same bit Device_State strips out.
            /// </summary>
            public Boolean Is_ValidKI
            {
                get
                {
                    if ((Betriebsart & 0x20) != 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            /// <summary>
            /// True when bit 0x80 is set. Betriebsart 0x80 alone gives true here and 0 from
            /// Device_State.
            /// </summary>
            public Boolean Is_Config_Verified
            {
                get
                {
                    if ((Betriebsart & 0x80) != 0)
                    {
                        return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// True when bit 0x40 is set. Example: 0xC1 makes this and Is_Config_Verified true and
            /// Device_State 1.
            /// </summary>
            public Boolean Is_Program_Verified
            {
                get
                {
                    if ((Betriebsart & 0x40) != 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
        }

        #region SAFEXC15
        #region PAE Prozessdaten Clienteinheit

        /// <summary>
        /// Input half (PAE) of the Compact process image, embedded in ProzessabbildA_Compact_Typ
        /// and ProzessabbildA_DCS_Typ. Sequential layout with default packing turns field order and
        /// field types directly into byte offsets, so reordering or retyping any field shifts every
        /// field after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PAE_A_Compact_Typ
        {
            public short Config_ID;
            public byte DriveBASE;        //Versorgungsspannungsüberwachung UL/UA
            public byte DriveJSS;         //Jumperstecker OSSD1 / OSSD2
            public byte EA2_In8;
            public byte DriveEMU;         //Eingangsmodul Safety
            public ushort DrivePSC;       //Position sicherheitsgerichtet kartesisch
            public byte DriveESS;         //Stillstand sicherheitsüberwacht
            public byte DriveZSC;         //Zeitabhäbgige sichere Geschwindigkeit
            public byte DriveOLC;         //Automatische Zustimmeinrichtung / OperationLevel Control
            public byte DriveELC;         //Positionsvorausschau 
            public byte DriveMSC;         //Sicherheitsgerichteter Geschwindigkeitsvergleich
            public byte DriveDMC;         //Drehindikator FRA
            public byte DriveAMC;         //Drehrichtungsindikator AC
            public byte DriveSF;          //Schutzfeldabschaltung
            public byte DI8;
            public byte DI16;
            public byte DI24;
            public byte DI32;
            public byte PLCTimer16;       //PLC-Timer 1-16
            public byte Reserve1;         //reserved
            public byte StartelementTimer;//Startelement Timer
            public byte AusgangZweihandTimer; //Ausgang Zweihand/Timer
            public byte Startelement;     //Startelement/Fehlerquittierung
            public byte Anlauftest;       //Anlauftest
            public byte PLCTimer;
            public byte DriveTTS;
            /// <summary>
            /// Each ByValArray occupies exactly SizeConst elements inline in the marshaled record;
            /// the array's element type and count together fix the bytes the field takes (here 4 ×
            /// 2 bytes).
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Int16[] AIn;           //Analogeingänge 1-4
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int16[] SysAcc;        //MSC System - Beschleunigung 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int32[] Limit20;       //MSC - Geschwindigkeit
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int32[] Position20;    //PSC - Position
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int32[] BG20;          //ELC - Bereichsgrenze / Weg- positionsgrenze            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int32[] StopDistanz20; //ELC - Stopdistanz / Neg. Weg- positionsgrenze
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int16[] SysSpeed;      //MSC - System-Geschwindigkeit
            public Int16 AnalogAddierer;  //Analog-Addierer
            public byte EA_IN8;           //Eingänge gefiltert
            public byte EA_IN16;          //Eingänge gefiltert 
            public byte StartelementTimer2;//Startelementtimer
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] EMU31_1_1;      //Eingangsmodul Safety(Fastchannel32Bit)
            public byte DriveSMF;         //submodul muting
            public byte PLCTimer24;        //PLC-Timer 17-24
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] FunctionalInput; //funktionale Eingänge
            public byte DriveDEM;
            public byte DriveGAM;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] Reserve2;       //reserved
                                          // total 140
        }

        #endregion
        #region PAA Prozessdaten Clienteinheit

        /// <summary>
        /// Output half (PAA) of the Compact process image, paired with PAE_A_Compact_Typ in
        /// ProzessabbildA_Compact_Typ and ProzessabbildA_DCS_Typ. It mostly holds _EN enable bytes,
        /// outputs and diagnosis bytes; as with the input half, its field order is its byte layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PAA_A_Compact_Typ
        {
            public Int16 Config_ID;
            public byte DriveBASE;                 //Versorgungsspannungsüberwachung UL/UA
            public byte DriveJSS_EN;               //Jumperstecker OSSD1 / OSSD2
            public byte PLCTimer16_EN;             //PLC-Timer 1-16 enable
            public byte DriveEMU_EN;               //Eingangsmodul Safety
            public ushort DrivePSC_EN;             //Position sicherheitsgerichtet kartesisch
            public byte DriveESS_EN;               //Stillstand sicherheitsüberwacht
            public byte DriveZSC_EN;               //Zeitabhäbgige sichere Geschwindigkeit
            public byte DriveOLC_EN;               //Automatische Zustimmeinrichtung / OperationLevel Control
            public byte DriveELC_EN;               //Positionsvorausschau 
            public byte DriveMSC_EN;               //Sicherheitsgerichteter Geschwindigkeitsvergleich
            public byte DriveDMC_EN;               //Drehindikator FRA
            public byte DriveAMC_EN;               //Drehrichtungsindikator AC
            public byte DriveSF_EN;                //Schutzfeldabschaltung
            public byte DO8;                       //digital out 8 
            public byte HW_Output;                 //digital out 16 OLED1/2 und FRA
            public byte PLCMerker;
            public byte PLCTimer_EN;               //PLC-Timer  enable
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 46)]
            public byte[] PLCMXMerker;             //PLC Markerbit M0.0 - M47.0
            public byte Diag_17_24;                //Diagnose 17 - 24 
            public byte Diag_25_32;                //Diagnose 25 - 32 IN1 / IN2 / IN2M / IN3 1=OK / 0=Error
            public byte EnableEingangTimer;        //Startelement/Fehlerquittierung/ Stopp OLED1/2 und FRA
            public byte EnableEingangZweihandTimer;//Eingang Zweihandtimer/Timer  enable
            public byte EnableStartelement;        //Tastereingang Startelement
            public byte EnableAnlauftest;          //Anlauftest
            public byte EAA1_8;                    //Ausgänge Kanal 1 (EAA1.0 - EAA1.7)
            public byte EAA2_8;                    //Ausgänge Kanal 2 (EAA2.0 - EAA2.7)
            public ushort Diag_1_16;               //Diagnose Bit 1- Bit 16
            public byte Diag_33_40;                //Diagnose 33 - 40
            public byte Diag_41_48;                //Diagnose 41 - 48
            public byte Diag_49_56;                //Diagnose 49 - 56
            public byte EnableEingangTimer2;       //Startelement/Fehlerquittierung/ Stopp
            public byte DriveSMF_EN;               //submodul muting
            public byte PLCTimer24_EN;             //PLC-Timer 17-24 enable
            public byte DriveEOS_EN;               //digital out  OSSD1 / OSSD2
            public byte DriveDEM_EN;               //Ausgangsmodul Safety Kanal 1 / Kanal 2
            public byte DrivePRF_EN;               //Push Read Finish
            public byte DriveGAM_EN;               //Gefährdungsartübertragung
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Reserve1;                //reserved
                                                   //total 140
        }
        #endregion
        /// <summary>
        /// Extended Compact input layout. It matches PAE_A_Compact_Typ field for field up to
        /// DriveDEM; after that, SCO_CMD1, SCO_CMD2 and an 8-byte EAE_SMMC block take the place of
        /// DriveGAM before the 3-byte Reserve2. ProzessabbildA_Compact_Typ_EX embeds it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PAE_A_Compact_Typ_ex
        {
            public Int16 Config_ID;
            public byte DriveBASE;        //Versorgungsspannungsüberwachung UL/UA
            public byte DriveJSS;         //Jumperstecker OSSD1 / OSSD2
            public byte EA2_In8;
            public byte DriveEMU;         //Eingangsmodul Safety
            public ushort DrivePSC;       //Position sicherheitsgerichtet kartesisch
            public byte DriveESS;         //Stillstand sicherheitsüberwacht
            public byte DriveZSC;         //Zeitabhäbgige sichere Geschwindigkeit
            public byte DriveOLC;         //Automatische Zustimmeinrichtung / OperationLevel Control
            public byte DriveELC;         //Positionsvorausschau 
            public byte DriveMSC;         //Sicherheitsgerichteter Geschwindigkeitsvergleich
            public byte DriveDMC;         //Drehindikator FRA
            public byte DriveAMC;         //Drehrichtungsindikator AC
            public byte DriveSF;          //Schutzfeldabschaltung
            public byte DI8;
            public byte DI16;
            public byte DI24;
            public byte DI32;
            public byte PLCTimer16;       //PLC-Timer 1-16
            public byte Reserve1;         //reserved
            public byte StartelementTimer;//Startelement Timer
            public byte AusgangZweihandTimer; //Ausgang Zweihand/Timer
            public byte Startelement;     //Startelement/Fehlerquittierung
            public byte Anlauftest;       //Anlauftest
            public byte PLCTimer;
            public byte DriveTTS;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Int16[] AIn;           //Analogeingänge 1-4
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int16[] SysAcc;        //MSC System - Beschleunigung 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int32[] Limit20;       //MSC - Geschwindigkeit
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int32[] Position20;    //PSC - Position
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int32[] BG20;          //ELC - Bereichsgrenze / Weg- positionsgrenze            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int32[] StopDistanz20; //ELC - Stopdistanz / Neg. Weg- positionsgrenze
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int16[] SysSpeed;      //MSC - System-Geschwindigkeit
            public Int16 AnalogAddierer;  //Analog-Addierer
            public byte EA_IN8;           //Eingänge gefiltert
            public byte EA_IN16;          //Eingänge gefiltert 
            public byte StartelementTimer2;//Startelementtimer
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] EMU31_1_1;      //Eingangsmodul Safety(Fastchannel32Bit)
            public byte DriveSMF;         //submodul muting
            public byte PLCTimer24;        //PLCTimer 17-24
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] FunctionalInput; //funktionale Eingänge
            public byte DriveDEM;         //Eingangsmodul Standard
            public byte SCO_CMD1;
            public byte SCO_CMD2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Byte[] EAE_SMMC;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] Reserve2;       //reserved
                                          // total 140
        }
        /// <summary>
        /// Extended Compact output layout. It matches PAA_A_Compact_Typ up to DrivePRF_EN;
        /// SOC_Status1, SOC_Status2 and a 2-byte EAA_SMMC then replace DriveGAM_EN ahead of the
        /// 6-byte Reserve1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PAA_A_Compact_Typ_ex
        {
            public Int16 Config_ID;
            public byte DriveBASE;                 //Versorgungsspannungsüberwachung UL/UA
            public byte DriveJSS_EN;               //Jumperstecker OSSD1 / OSSD2
            public byte PLCTimer16_EN;             //PLCTimer 1-16 Timer enable
            public byte DriveEMU_EN;               //Eingangsmodul Safety
            public ushort DrivePSC_EN;             //Position sicherheitsgerichtet kartesisch
            public byte DriveESS_EN;               //Stillstand sicherheitsüberwacht
            public byte DriveZSC_EN;               //Zeitabhäbgige sichere Geschwindigkeit
            public byte DriveOLC_EN;               //Automatische Zustimmeinrichtung / OperationLevel Control
            public byte DriveELC_EN;               //Positionsvorausschau 
            public byte DriveMSC_EN;               //Sicherheitsgerichteter Geschwindigkeitsvergleich
            public byte DriveDMC_EN;               //Drehindikator FRA
            public byte DriveAMC_EN;               //Drehrichtungsindikator AC
            public byte DriveSF_EN;                //Schutzfeldabschaltung
            public byte DO8;                       //digital out 8 
            public byte HW_Output;                 //digital out 16 OLED1/2 und FRA
            public byte PLCMerker;
            public byte PLCTimer_EN;              //PLCTimer  enable
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 46)]
            public byte[] PLCMXMerker;             //PLC Markerbit M0.0 - M47.0
            public byte Diag_17_24;                //Diagnose 17 - 24 
            public byte Diag_25_32;                //Diagnose 25 - 32 IN1 / IN2 / IN2M / IN3 1=OK / 0=Error
            public byte EnableEingangTimer;        //Startelement/Fehlerquittierung/ Stopp OLED1/2 und FRA
            public byte EnableEingangZweihandTimer;//Eingang Zweihand/Timer enable
            public byte EnableStartelement;        //Tastereingang Startelement
            public byte EnableAnlauftest;          //Anlauftest
            public byte EAA1_8;                    //Ausgänge Kanal 1 (EAA1.0 - EAA1.7)
            public byte EAA2_8;                    //Ausgänge Kanal 2 (EAA2.0 - EAA2.7)
            public ushort Diag_1_16;               //Diagnose Bit 1- Bit 16
            public byte Diag_33_40;                //Diagnose 33 - 40
            public byte Diag_41_48;                //Diagnose 41 - 48
            public byte Diag_49_56;                //Diagnose 49 - 56
            public byte EnableEingangTimer2;       //Startelement/Fehlerquittierung/ Stopp
            public byte DriveSMF_EN;               //submodul muting
            public byte PLCTimer24_EN;             //PLC-Timer 17-24 enable
            public byte DriveEOS_EN;               //digital out  OSSD1 / OSSD2
            public byte DriveDEM_EN;               //Ausgangsmodul Safety Kanal 1 / Kanal 2
            public byte DrivePRF_EN;               //Push Read Finish            
            public byte SOC_Status1;
            public byte SOC_Status2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Byte[] EAA_SMMC;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Reserve1;                //reserved
                                                   //total 140
        }

        #endregion
        #region Encoder_Box

        /// <summary>
        /// EncoderBox input image, embedded as PAE in ProzessabbildA_EncoderBox_Typ. It mixes bytes
        /// and ushorts, so default packing inserts alignment bytes: the fields from DriveBASE to
        /// free add 13 bytes after the 2-byte Config_ID, and DriveEOS_EN moves from odd offset 15
        /// to 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PAE_EncoderBox_Typ
        {
            public Int16 Config_ID;
            public byte DriveBASE;
            public byte DriveSLS_SBR_EN;
            public byte DriveSLA_SBR_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveSLA_EN;
            public byte DriveSOS_EN;
            public byte DriveICS_EN;
            public byte DriveECS_EN;
            public byte free;
            /// <summary>
            /// A ushort after an odd byte count, so one padding byte comes before it in the
            /// marshaled layout.
            /// </summary>
            public ushort DriveEOS_EN;
            public byte DI8;
            public byte DI16;
            public ushort ECAT_Outputs_Nonsafe;
            public ushort PLCTimer_EN;
            public ushort EnableEingangTimer2;
            public byte EnableEingangZweihandTimer;
            public byte EnableStartelement;
            public byte EnableAnlauftest;
            public ushort StartElementTimer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public ushort[] Slave_CMD;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] I_Data_Fieldbus_safe_Cycle2;
            public ushort Muting_Flags;
            public ushort TC_Recovery_Enable;
            public ushort Set_Reference_state;
            public ushort Reset_Reference;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
            public byte[] Reserve;

        }
        /// <summary>
        /// EncoderBox output image, embedded as PAA in ProzessabbildA_EncoderBox_Typ. Its
        /// Position_safe and SysSpeed_safe arrays hold 6 entries each.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PAA_EncoderBox_Typ
        {
            public Int16 Config_ID;
            public byte DriveBASE;                 //Versorgungsspannungsüberwachung UL/UA
            public byte DriveSLS_SBR;              //Safe Limited Speed
            public byte DriveSLA_SBR;              //Safe Limited Acceleration and Speed
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveSLA;                //Safe Limited Axis
            public byte DriveSOS;                  //Safe Operating Stop Vol2
            public byte DriveICS;                  //Safe Intersection of cam Positions
            public byte DriveECS;                  //Safe External cam switches Vol2
            public byte DriveEOS;                  //digital out
            public byte DO8;                       //digital out 8
            public byte DO16;                      //digital out 16 not used!
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] PLCMXMerker;             //PLC Markerbit M0.0 - M47.0
            public byte PLCTimer;
            public byte PLCTimer16;
            public byte AusgangZweihandTimer;
            public byte StartElementResult;
            public byte Anlauftest;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            public byte[] Diag_1_64;
            public Int16 Slave_CMD;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] SysAcc;                  //Safe Limited Acceleration, Vol2
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public Int32[] Position_safe;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public Int16[] SysSpeed_safe;
            public Int16 Muting_Flags;
            public Int16 SRX_Pass;
            public Int16 SRX_State;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
            public byte[] Reserve;                 //reserved
                                                   //total 140
        }
        /// <summary>
        /// Full Compact process image: six ushort header fields and four free bytes, followed by
        /// the PAE and PAA blocks. The embedded classes are laid out inline, so the header size
        /// decides where PAE starts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ProzessabbildA_Compact_Typ
        {
            public ushort ID;
            public ushort len;
            public ushort CRC;
            public ushort PAE_Offset;
            public ushort PAA_Offset;
            public ushort Ticker;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] free;
            #region Klasse PAE_typ
            public PAE_A_Compact_Typ PAE;

            #endregion
            #region Klasse PAA_typ
            public PAA_A_Compact_Typ PAA;

            #endregion
        }
        /// <summary>
        /// Field for field the same as ProzessabbildA_Compact_Typ and built from the same Compact
        /// PAE and PAA classes, so a change to either block changes both images.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ProzessabbildA_DCS_Typ
        {
            public ushort ID;
            public ushort len;
            public ushort CRC;
            public ushort PAE_Offset;
            public ushort PAA_Offset;
            public ushort Ticker;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] free;
            #region Klasse PAE_typ
            public PAE_A_Compact_Typ PAE;

            #endregion
            #region Klasse PAA_typ
            public PAA_A_Compact_Typ PAA;

            #endregion
        }

        /// <summary>
        /// Same header as the Compact image, carrying the _ex input and output blocks instead of
        /// the plain ones.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ProzessabbildA_Compact_Typ_EX
        {
            public ushort ID;
            public ushort len;
            public ushort CRC;
            public ushort PAE_Offset;
            public ushort PAA_Offset;
            public ushort Ticker;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] free;
            #region Klasse PAE_typ
            public PAE_A_Compact_Typ_ex PAE;

            #endregion
            #region Klasse PAA_typ
            public PAA_A_Compact_Typ_ex PAA;

            #endregion
        }

        /// <summary>
        /// Same header as the Compact image, carrying the EncoderBox input and output blocks.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ProzessabbildA_EncoderBox_Typ
        {
            public ushort ID;
            public ushort len;
            public ushort CRC;
            public ushort PAE_Offset;
            public ushort PAA_Offset;
            public ushort Ticker;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] free;
            #region Klasse PAE_typ
            public PAE_EncoderBox_Typ PAE;

            #endregion
            #region Klasse PAA_typ
            public PAA_EncoderBox_Typ PAA;

            #endregion
        }
        /// <summary>
        /// Firmware version split over Firm_V1 to Firm_V4 (byte, byte, ushort, byte), the same four
        /// parts the Firmware class takes for formatting and comparison.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SystemInfo_Compact_Typ
        {
            public ushort CRC_Gesammt;
            public ushort CRC_Config;
            public ushort CRC_PLC;
            public ushort UploadCount;
            public uint SeriellNbr;
            public byte Firm_V1;
            public byte Firm_V2;
            public ushort Firm_V3;
            public byte Firm_V4;
            public byte free_1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
            public Int16[] free1;
        }

        /// <summary>
        /// Same fields and layout as SystemInfo_Compact_Typ.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SystemInfo_DCS_Typ
        {
            public ushort CRC_Gesammt;
            public ushort CRC_Config;
            public ushort CRC_PLC;
            public ushort UploadCount;
            public uint SeriellNbr;
            public byte Firm_V1;
            public byte Firm_V2;
            public ushort Firm_V3;
            public byte Firm_V4;
            public byte free_1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
            public Int16[] free1;
        }
        /// <summary>
        /// Pack = 1 removes alignment padding, so the record is 13 bytes: Firm_V3 at offset 2,
        /// Firm_V4 at 4, SeriellNbr at 5 and CRC at 9. With default packing SeriellNbr would move
        /// to offset 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class SystemInfo_EncoderBox_Typ
        {
            public byte Firm_V1;
            public byte Firm_V2;
            public ushort Firm_V3;
            public byte Firm_V4;
            public uint SeriellNbr;
            public uint CRC;
        }

        /// <summary>
        /// PLC program record: four ushorts, then ANZAHL_AWL instruction entries, 24008 bytes in
        /// all when marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SMX100_PLC_TYP
        {
            public ushort KlassenID;
            public ushort General_flags;
            public ushort Plc_len;
            public ushort free;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANZAHL_AWL)]
            public SMXConfigPlcAwl_TYP[] Awl;
        }
        /// <summary>
        /// Same header as SMX100_PLC_TYP, but with room for only 200 instruction entries, 8 + 200 ×
        /// 8 = 1608 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SMX100_PLC_FC_TYP
        {
            public ushort KlassenID;
            public ushort General_flags;
            public ushort Plc_len;
            public ushort free;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
            public SMXConfigPlcAwl_TYP[] Awl;
        }
        #endregion
        #region SP100 Challenger
        #region PAE Prozessdaten Clienteinheit SP100


        /// <summary>
        /// Modular (SP100) input image made only of byte arrays and one byte, so it has no
        /// alignment padding and each field's SizeConst is the number of bytes it takes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SP100PAE_A_Modular_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveAMC;  //AC6  Eingangsmodul Antivalenz-Monitoring
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveDMC;  //Dual channel Synchro Monitoring
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveJSS; //OSSD1 / OSSD2
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveELC; //Positionsvorausschau bei Beschleunigungsgets Speed corridor eg safe Speed within adefined speed range - eh Lim time dep.Speed FEHLT
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DriveESS; //Stillstand sicherheitsüberwacht
            public byte DriveBASE;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveOLC; //Operating Level Control
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveMSC; //Sicherheitsgerichteter Geschwindigkeitsvergleich
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] DrivePSC; //Position sicherheitsgerichtet    kartesisch
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSF;//Schutzfeldabschaltung
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveZSC; //Zeitabhäbgige sichere Geschwindigkeit
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DrivePDM; //Parallel Data Monitoring
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveECS; //External cam switches vol 2 safe external cam switch input feedback signal
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveACS; //Absolute channel switches Axis status monitor e.g safe direction of travel detection
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveICS; //Intersection of Cam Positions
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveDEM;   //Eingangsmodul Standard 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveEMU;   //Eingangsmodul Safety
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] PLCTimer;       //PLC-Timer 1-16
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] StartelementTimer;//Startelement Timer
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] free2;          //reserved
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Anlauftest;       //Anlauftest
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] AusgangZweihandTimer; //Ausgang Zweihand/Timer
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)]
            public byte[] DI;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] SCO_status;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Meisterschalter_Eingang;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] FIn; //funktionale Eingänge
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Byte[] EAE_SMMC;
        }

        #endregion
        #region PAA Prozessdaten Clienteinheit Full72

        /// <summary>
        /// Modular (SP100) output image, also made only of bytes, so offsets are simple running
        /// sums of the SizeConst values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SP100PAA_A_Modular_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveAMC_EN;          //AC6  Eingangsmodul Antivalenz-Monitoring
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DriveDMC_EN;          //Dual channel Synchro Monitoring
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DriveJSS_EN;          //OSSD1 / OSSD2
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveELC_EN;          //Positionsvorausschau bei Beschleunigungsgets Speed corridor eg safe Speed within adefined speed range - eh Lim time dep.Speed FEHLT
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DriveESS_EN;          //Stillstand sicherheitsüberwacht
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveOLC_EN;          //Operating Level Control
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveMSC_EN;          //Sicherheitsgerichteter Geschwindigkeitsvergleich
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] DrivePSC_EN;          //Position sicherheitsgerichtet  kartesisch
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSF_EN;           //Schutzfeldabschaltung
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveZSC_EN;          //Zeitabhäbgige sichere Geschwindigkeit
            public byte DriveBASE_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DrivePDM_EN;          //Parallel Data Monitoring
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveECS_EN;          //External cam switches vol 2 safe external cam switch input feedback signal
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveACS_EN;          //Absolute channel switches Axis status monitor e.g safe direction of travel detection
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveICS_EN;          //Intersection of Cam Positions
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveDEM_EN;          //Eingangsmodul Standard 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveEMU_EN;          //Eingangsmodul Safety
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] PLCTimer_EN;              //PLCTimer 1-16 enable
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] EnableEingangTimer;      //Startelement/Fehlerquittierung/ Stopp
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] EnableAnlauftest;        //Anlauftest (SP100 Challenger: Reset)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] EnableEingangZweihandTimer;  //Eingang Zweihandtimer/Timer enable
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] DO;                      //digital out  OSSD1 / OSSD2(SP100 Charenger: M47.7)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] PLCMXMerker;             //PLC Markerbit M0.0 - M127.7
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] SCO_cmd_status;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Meisterschalter_Enable;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] EAA_SMMC;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Byte[] free3;
        }
        #endregion
        #region SP100ProzessAbblid Sdata/Ldata structur

        /// <summary>
        /// Process values for the Modular image: 12 entries in each axis array, 16 analog inputs
        /// and 8 analog adder values. ProzessabbildA_Modular_Typ embeds it as PC after PAE and PAA.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SMX100Process_Modular_TYP
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int32[] Limit20;       //MSC - Geschwindigkeit
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int32[] Position20;    //PSC - Position
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int32[] BG20;          //ELC - Bereichsgrenze / Weg- positionsgrenze            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int32[] StopDistanz20; //ELC - Stopdistanz / Neg. Weg- positionsgrenze
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int16[] SysSpeed;      //MSC - System-Geschwindigkeit
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int16[] SysAcc;        //MSC System - Beschleunigung 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public Int16[] AIn;           //Analogeingänge 1-4
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Int32[] AnalogAddierer; //Analog-Addierer 
        }
        /// <summary>
        /// Modular process image: ID, Ticker and six free ushorts, then PAE, PAA and PC. Unlike the
        /// Compact header it carries no len, CRC or offset fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ProzessabbildA_Modular_Typ
        {
            public ushort ID;
            public ushort Ticker;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public ushort[] free;
            #region Klasse PAE_Typ
            public SP100PAE_A_Modular_Typ PAE;

            #endregion
            #region Klasse PAA_Typ
            public SP100PAA_A_Modular_Typ PAA;

            #endregion
            #region Klasse SMX100 Process
            public SMX100Process_Modular_TYP PC;
            #endregion
        }

        #endregion
        #region Sc Stuff
        /// <summary>
        /// SCP input image. It begins with its own ID ushort and follows with byte arrays, and
        /// ProzessabbildA_SCP_Typ embeds it as PAE.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SCPPAE_TYP
        {
            public ushort ID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveSAC;        
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSDI;        
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSLI;        
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSEL; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DriveSSX; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveBase; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSLP; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveSLS; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] DriveSCA; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveEOS; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSOS; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveECS; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DriveACS; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveICS; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveDEM;  
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] DriveEDM; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveESA; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveSBT; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveFDB; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] DriveSRX; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveSRS; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] PLCTimer;   
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Startelemente;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Anlauftest;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Zweihand;    
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Meisterschalter;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] CFlipFlop; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Restart;  
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] DI;          
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] EAdresse;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            public byte[] FE;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] SCO_Status;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSZMc;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSLSc;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] DriveSCUc;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveSOMc;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] FBus_Slave_In;
            /// <summary>
            /// Private fields still take part in sequential layout, so these two trailing bytes
            /// count toward the marshaled size even though no outside code can read them.
            /// </summary>
            private byte free1;
            private byte free2;
        }

        /// <summary>
        /// SCP output image, mirroring SCPPAE_TYP with _EN enable arrays plus the output, marker
        /// and command blocks. ProzessabbildA_SCP_Typ embeds it as PAA.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SCPPAA_TYP
        {
            public ushort ID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveSAC_EN;             
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DriveSDI_EN;            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DriveSLI_EN;            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSEL_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DriveSSX_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveBase_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveSLP_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveSLS_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] DriveSCA_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveEOS_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSOS_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveECS_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DriveACS_EN;      
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] DriveICS_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveDEM_EN;  
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] DriveEDM_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveESA_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveSBT_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveFDB_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public byte[] DriveSRX_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSRS_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] PLCTimer_EN;   
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ETimer_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Anlauftest_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Zweihand_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Meisterschalter_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public byte[] CFlipFlop_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Restart_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] CBool_EN; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] DO;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] SDO;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] SREL; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DOut; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] SHi; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] SLo; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] AAdresse; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] PLCMXMerker; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] SCO_cmd;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSZMc_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DriveSLSc_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] DriveSCUc_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveSOMc_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            public byte[] FA;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] DriveSRTc_EN;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] FBus_Slave_Out;
            /// <summary>
            /// As in SCPPAE_TYP, these private bytes are part of the record's layout and size.
            /// </summary>
            private byte free1;
            private byte free2;
        }
        /// <summary>
        /// C# structs default to sequential layout, so each cell marshals as 6 bytes: two ushorts
        /// followed by the two fault-reason bytes, with no padding.
        /// </summary>
        public struct FBusCell_SCP_Typ
        {
            public ushort FSoESA;
            public ushort FSoEAdr;
            public byte CommFaultReasonMaster; //Bit 0 - Bit 9, 1- working  0- fault
            public byte CommFaultReasonSlave;  //Bit 0 - Bit 9, 1- working  0- fault
        }

        /// <summary>
        /// SCP process values: the axis arrays and analog values as in the Modular image, plus
        /// robot axis, guard, tool and TCP data for up to 2 robots and 11 axes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SCPPC_TYP
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int32[] Limit20;       //MSC - Geschwindigkeit
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int32[] Position20;    //PSC - Position
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int32[] BG20;          //ELC - Bereichsgrenze / Weg- positionsgrenze            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int32[] StopDistanz20; //ELC - Stopdistanz / Neg. Weg- positionsgrenze
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int32[] AxisGroup; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int16[] SysSpeed;      //MSC - System-Geschwindigkeit
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int16[] SysAcc;        //MSC System - Beschleunigung 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public Int16[] AIn;           //Analogeingänge 1-4
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Int32[] AnalogAddierer; //Analog-Addierer 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public UInt16[] RobotAxisState;
            /// <summary>
            /// The arrays before it end at byte 374 (RobotAxisState holds 11 UInt16 values, 22
            /// bytes), and this ushort brings RobotAxisPos to offset 376, a 4-byte boundary. Being
            /// private does not remove it from the layout.
            /// </summary>
            private UInt16 free;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public Int32[] RobotAxisPos;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public Int32[] RobotAxisVel;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UInt16[] GuardDataState;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UInt16[] ToolGuardDataState;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UInt16[] ActRobotTool;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int32[] TCPPosVectorX;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int32[] TCPPosVectorY;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int32[] TCPPosVectorZ;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int32[] TCPPathSpeedSqr;
        }
        /// <summary>
        /// Per-axis scaling arrays for 12 axes; the same count as SCP_ANZ_AXIS_PA.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SCPAxisParameters
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int32[] FactorPos;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int32[] FactorSpeed;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int16[] Einheit;
        }

        /// <summary>
        /// SCP process image: ID, Ticker, len and six free ushorts (18 bytes), then PAE, PAA and
        /// PC. The header order differs from the Modular image, so the two cannot share parsing
        /// offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ProzessabbildA_SCP_Typ
        {
            public ushort ID;
            public ushort Ticker;
            public ushort len;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public ushort[] free;
            #region Klasse PAE_Typ
            public SCPPAE_TYP PAE;

            #endregion
            #region Klasse PAA_Typ
            public SCPPAA_TYP PAA;

            #endregion
            #region Klasse SMX100 Process
            public SCPPC_TYP PC;
            #endregion
        }
        /// <summary>
        /// Modular system info. Unlike the Compact record, the CRCs sit near the end as 32-bit
        /// values (CRC_Config2, CRC_PLC2), and the first three ushorts are free.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SystemInfo_Modular_Typ
        {
            public ushort free01;
            public ushort free02;
            public ushort free03;
            public ushort UploadCount;
            public uint SeriellNbr;
            public byte Firm_V1;
            public byte Firm_V2;
            public ushort Firm_V3;
            public byte Firm_V4;
            public byte free_1;
            public ushort Restlaufzeit;
            public uint CRC_Config2;
            public uint CRC_PLC2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public Int16[] free1;
        }

        /// <summary>
        /// SCP system info with 32-bit CRCs, hardware and FPGA versions, and the fieldbus-slave
        /// settings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SystemInfo_SCP_Typ
        {
            public ushort Restlaufzeit;
            public ushort Temperatur;
            public ushort free_1;
            public ushort UploadCount;
            public uint SeriellNbr;
            public byte Firm_V1;
            public byte Firm_V2;
            public ushort Firm_V3;
            public byte Firm_V4;
            public byte Hardware_ver;
            public byte FPGA_ver;
            public byte Firm_V5;
            public uint CRC_Config;
            public uint CRC_AWL;
            public byte FBusSlave;
            public byte free_2;
            public Int16 AddressFBusSlave;
            public uint free_3;
            public uint CRC_AWL_Linker;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] free1;
        }
        /// <summary>
        /// Pack = 1 keeps the five ushorts back to back, so each entry is 10 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct LogBook_Item_Typ
        {
            public ushort timestamp_lb;
            public ushort timestamp_hb;
            public ushort number; //Diagnoseitemnummer
            public ushort info; //Alarm/Fehlercode oder Alarm/Fehlercode + Systemstate
            public ushort status; //Busstate + Eventcounter


        }
        /// <summary>
        /// Logbook block: a counter and a free ushort, then SIZE_LOGBOOK entries. With Pack = 1
        /// that is 4 + 50 × 10 = 504 bytes, the value of MAX_PROZESSDIAG_LogBook.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class LogBook_SCP_Typ
        {
            public ushort logbook_ctr;
            public ushort free;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = SIZE_LOGBOOK)]
            public LogBook_Item_Typ[] logbook = new LogBook_Item_Typ[SIZE_LOGBOOK];

            /// <summary>
            /// Sets every entry to default(LogBook_Item_Typ), all fields zero, so a new instance
            /// marshals as an empty logbook.
            /// </summary>
            public LogBook_SCP_Typ()
            {
                for (int i = 0; i < SIZE_LOGBOOK; i++)
                {
                    logbook[i] = default(LogBook_Item_Typ);
                }
            }
        }
        #endregion
        #region Diag Encoder Box

        /// <summary>
        /// Pack = 1 keeps the fields back to back, so WD_Time starts at odd offset 7 and the whole
        /// record is 15 bytes. With default packing the ushorts would be padded onto even offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class FSoE_EncoderBox_Typ
        {
            public byte FSoE_State;             /* State fsoe command */
            public byte Error_State;            /* error state */
            public ushort Slave_Adr;            /* fsoe slave address */
            public ushort ConnectionID;
            public byte DataCommand;           /* data command */
            public ushort WD_Time;              /* telegram time out */

            public ushort MasterSeqNo;          /* master sequence number */
            /*
               * Handling of double receive.
               * Before calculate the new crc for a received telegram,
               * it has to be checked, if the received sequeunce number is the expected one (was received before)
               * The new crc then must be calculated with the value from OldCRC0Rec.
               * And the new crc is then stored to OldCRC0Rec.
               * The crc which is send, is handled similar.
               * Before calculate the crc of the send telegram, its sequence number has to be checked if it was send before.
               * Then the crc of the last send telegram can be used.
               * If not, a new crc must be calculated accoring to the value of OldCRC0Send
               */
            public ushort OldCRC0Rec;
            public ushort OldCRC0Send;
        }
        /// <summary>
        /// With Pack = 1, Serial starts at offset 9 right after Serial_St and the record is 24
        /// bytes. The array is created at its SizeConst length so a new instance can be marshaled
        /// as it is.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class Diag_EncoderBox_Typ
        {
            public int Row_Position;    // Row Position counter
            public int Safe_State;      // Aktueller Sicherheitlicher Zustand (TC Nr.) bei 0 kein Reference!
            public byte Serial_St;      // Status: valid (1bit), encoder lost (1Bit)
            public uint Serial;         // lastes seriale Nr. Bit 31 valid , Bit 30 encoder lost
            public byte Serial_en;      // number of  serialnr.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Diagnosis_No = new byte[8]; // number of 8 diagnosis
            public ushort temperatur;   //temperatur Quick- und PlusCoder

        }
        /// <summary>
        /// Arrays are created at their SizeConst lengths; the record is 27 ushorts, 54 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Analog_EncoderBox_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public ushort[] ADC_A = new ushort[10]; // A Test measuring 1* System + 9 Encoder 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public ushort[] ADC_B = new ushort[10]; // B Test measuring 1* System + 9 Encoder 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public ushort[] Enc_temperatur = new ushort[6]; //temperatur 6x EncoderHeads
            public ushort GBox_temperatur; //GearboxController temperatur

        }
        /// <summary>
        /// Default packing puts two padding bytes after Max_System_runtime so Working_Counter
        /// starts at offset 4, making the record 8 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PerformanceTrace_EncoderBox_Typ
        {
            public ushort Max_System_runtime;   //gemessene/angezeigte Maximum in ms 
            public int Working_Counter;        //Zähler bei jeder Neuberechnung

        }
        /// <summary>
        /// Eight ushort status words followed by two status bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class FC_SCU_Typ
        {
            public ushort StatusFastchannelKanal;
            public ushort FCInfoGBox1In;
            public ushort FCInfoGBox2In;
            public ushort FCInfoSCPOut;
            public ushort FCInfoGBox1Out;
            public ushort FCInfoGBox2Out;
            public ushort free2;
            public ushort free3;
            public byte StatusFBusSlave;
            public byte StatusProzessdaten;
        }



        #endregion
        #region CollabTest

        /// <summary>
        /// Ten 6-byte FBusCell_SCP_Typ cells plus 12 free bytes, 72 bytes in all. Data is created
        /// with its ten cells; free is not created here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class FBus_SCP_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public FBusCell_SCP_Typ[] Data = new FBusCell_SCP_Typ[10];
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] free;
        }
        #endregion
        #endregion
        #region Nw
        /// <summary>
        /// Eight entries per array, matching SDDC_DEVICE_MAX. DeviceId ends at byte 16, so
        /// MacAddress starts on a 4-byte boundary without padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SDDC_Modular_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public ushort[] DeviceId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public uint[] MacAddress;
            public ushort Bus_Status;
            public byte dev_nr_error;
            public byte Slave_Status;
            public ushort error_code;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] free;
        }
        #endregion
        #region Bootloader

        /// <summary>
        /// Serial number plus two CRC pairs, each holding a stored value (crcA_Fram, crcB_Fram) and
        /// a calculated value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class FirmwareInfo_Modular_Typ
        {
            public uint Seriennummer;
            public uint crcA_Fram;
            public uint crcA_calculated;
            public uint crcB_Fram;
            public uint crcB_calculated;

        }

        /// <summary>
        /// Same fields as the Modular variant, but it has no StructLayout attribute, so the class
        /// uses the runtime's automatic layout.
        /// </summary>
        public class FirmwareInfo_DCS_Typ
        {
            public uint Seriennummer;
            public uint crcA_Fram;
            public uint crcA_calculated;
            public uint crcB_Fram;
            public uint crcB_calculated;

        }




        /// <summary>
        /// Same as the Modular variant, with a trailing validierungscode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class FirmwareInfo_SCP_Typ
        {
            public uint Seriennummer;
            public uint crcA_Fram;
            public uint crcA_calculated;
            public uint crcB_Fram;
            public uint crcB_calculated;
            public uint validierungscode;

        }

        /// <summary>
        /// Struct with default sequential layout. With the default ANSI character set, each char in
        /// these ByValArray fields marshals as one byte, so Device takes 18 bytes and UserName 20.
        /// </summary>
        public struct Firmware_Compact_TYP
        {
            public Int16 ID;
            public Int16 len;
            public Int16 CRC;
            public Int16 free1;
            public Int16 PosActiv;
            /// <summary>
            /// Device name buffer of 18 chars; the array is not created by this struct, so it is
            /// null until a caller assigns it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            public char[] Device;
            public Int16 DeviceTyp;
            public Int16 HW_Version;
            public Int32 SerialNr;
            public Int16 ConfigID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] MACAdr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public char[] UserName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public char[] Password;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public Int16[] ProductData;
            /// <summary>
            /// These three fields are private but still part of the marshaled layout, between
            /// ProductData and the trailing free array.
            /// </summary>
            private SafetyBusp_Typ SafetyBus;
            private ProfiBus_Typ ProfiBus;
            private Analog_Compact_Typ Analog;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public Int16[] free;
        }
        /// <summary>
        /// Modular firmware header: the same leading fields as the Compact one, but with an 8-char
        /// Password and with SMX_System_Typ, ProfiBus_Typ and Analog_Modular_Typ blocks before a
        /// 12-entry free array.
        /// </summary>
        public struct Firmware_Modular_TYP
        {
            public Int16 ID;
            public Int16 len;
            public Int16 CRC;
            public Int16 free1;
            public Int16 PosActiv;
            /// <summary>
            /// Unlike the Compact struct, Device is private here, so only this struct's own code or
            /// marshaling fills it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            private char[] Device;
            public Int16 DeviceTyp;
            public Int16 HW_Version;
            public Int32 SerialNr;
            public Int16 ConfigID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] MACAdr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public char[] UserName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public char[] Password;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public Int16[] ProductData;
            public SMX_System_Typ SmxSystem;
            public ProfiBus_Typ ProfiBus;
            public Analog_Modular_Typ Analog;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public Int16[] free;
        }
        /// <summary>
        /// Six Int16 fields, 12 bytes.
        /// </summary>
        public struct DeviceDescr_Compact_TYP
        {
            public Int16 KlassenID;
            public Int16 DeviceId;
            public Int16 DeviceConfig;
            public Int16 Revision;
            public Int16 DeviceCore;
            public Int16 free;
        }
        /// <summary>
        /// Six ushorts, two bytes and one ushort, 16 bytes without padding.
        /// </summary>
        public struct DeviceDescr_Modular_TYP
        {
            public ushort KlassenID;
            public ushort General_flags;
            public ushort DeviceId;
            public ushort DeviceConfig;
            public ushort Revision;
            public ushort DeviceCore;
            public byte Cycle_Time;
            public byte Netzwerk_Typ;
            public ushort free2;
        }
        /// <summary>
        /// 32 + 32 + 16 Int16 values, 160 bytes.
        /// </summary>
        public struct ProfiBus_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Int16[] PAE;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Int16[] PAA;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public Int16[] free;
        }
        /// <summary>
        /// 32 + 32 + 3 + 13 Int16 values, also 160 bytes, the same size as ProfiBus_Typ.
        /// </summary>
        public struct SafetyBusp_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Int16[] PAE;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Int16[] PAA;
            public Int16 SK_Anzahl;
            public Int16 MFPTimeout;
            public Int16 DataTimeout;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public Int16[] free;
        }
        /// <summary>
        /// Offsets and gain factors for analog channels A and B plus eight free Int16 values, 32
        /// bytes.
        /// </summary>
        public struct Analog_Compact_Typ
        {
            public Int16 Offset_AIn_A;
            public Int16 K_AIn_A;
            public Int16 Offset_AIn_B;
            public Int16 K_AIn_B;
            public Int16 K_URef_A;
            public Int16 K_URef_B;
            public Int16 K_UT_B;
            public Int16 K_Temp;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Int16[] free;
        }
        /// <summary>
        /// Sixteen Int16 values, 32 bytes, with six analog values each for channels A and B.
        /// </summary>
        public struct Analog_Modular_Typ
        {
            public Int16 UT_Gain;
            public Int16 UT_Offset;

            public Int16 param1;
            public Int16 param2;

            public Int16 AnalogA1;
            public Int16 AnalogA2;
            public Int16 AnalogA3;
            public Int16 AnalogA4;
            public Int16 AnalogA5;
            public Int16 AnalogA6;
            public Int16 AnalogB1;
            public Int16 AnalogB2;
            public Int16 AnalogB3;
            public Int16 AnalogB4;
            public Int16 AnalogB5;
            public Int16 AnalogB6;
        }
        /// <summary>
        /// Two Int32 CRCs, eight Int16 parameters and 64 free Int16 values, 152 bytes.
        /// </summary>
        public struct SMX_System_Typ
        {
            public Int32 CRC_A;
            public Int32 CRC_B;
            public Int16 fparam1;
            public Int16 fparam2;
            public Int16 fparam3;
            public Int16 fparam4;
            public Int16 fparam5;
            public Int16 fparam6;
            public Int16 fparam7;
            public Int16 fparam8;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public Int16[] free;
        }
        /// <summary>
        /// Serial number and three 16-bit CRCs, followed by 4 reserve chars and 21 free Int16
        /// values.
        /// </summary>
        public struct SeriellSystemKiInfo_Typ
        {
            public uint SeriellNbrKI;
            public ushort CRC_Gesammt;
            public ushort CRC_PLC;
            public ushort CRC_Config;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public char[] reserve;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
            public Int16[] free2;
        }
        #endregion
        #region Pass1

        /// <summary>
        /// Eight measured/factor Int16 values plus 7 free, 15 Int16 values, 30 bytes, the same size
        /// as AnalPass1SysB_Typ.
        /// </summary>
        public struct AnalPass1SysA_Typ
        {
            public Int16 UrefB;
            public Int16 VccB;
            public Int16 UT_A;
            public Int16 Ain_A;
            public Int16 K_UrefB;
            public Int16 K_VccB;
            public Int16 K_UT_A;
            public Int16 K_Ain_A;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public Int16[] free1;
        }
        /// <summary>
        /// Seven measurements, seven matching K_ factors and one free value, 15 Int16 values, 30
        /// bytes.
        /// </summary>
        public struct AnalPass1SysB_Typ
        {
            public Int16 UrefA;
            public Int16 VccA;
            public Int16 U24Int;
            public Int16 U_5V;
            public Int16 Temp;
            public Int16 UT_B;
            public Int16 Ain_B;
            public Int16 K_UrefA;
            public Int16 K_VccA;
            public Int16 K_U24Int;
            public Int16 K_U_5V;
            public Int16 K_Temp;
            public Int16 K_UT_B;
            public Int16 K_Ain_B;
            public Int16 free1;
        }
        /// <summary>
        /// Both halves are private, so this struct only carries data through marshaling.
        /// </summary>
        public struct AnalPass1_Typ
        {
            private AnalPass1SysA_Typ AnalPass1SysA;
            private AnalPass1SysB_Typ AnalPass1SysB;
        }
        /// <summary>
        /// Sample length 18 equals S_SAMPLEANZINFO; with 12 free bytes the record is 30 bytes.
        /// </summary>
        public struct DigPass1Info_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            public byte[] Sample;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] free;
        }
        public struct DigPass1Infos_Typ
        {
            public DigPass1Info_Typ DigPass1InfoSysA;
            public DigPass1Info_Typ DigPass1InfoSysB;
        }
        /// <summary>
        /// Sample (12 bytes) and indef (8 bytes) match S_SAMPLEANZ and S_INDEFANZ; with three
        /// status bytes and 7 free bytes the record is 30 bytes.
        /// </summary>
        public struct DigitalInfo_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] Sample; //12Byte alle Samples(128Samples) von Eigangsbyte in 8Bit 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] indef; //8Byte alle Samples(128Samples) von Eigangsbyte indef bit ist ein Bit
            public byte Qualifier; //kein Muster unterhalb vorgegebere Zeit SET_dig_i_in_min
            public byte Result;    //1 = ok
            public byte Fehler;    //fehler in der beurteilungsmarix
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] free;
        }
        /// <summary>
        /// Four ModId/AlocTime/actTime triples, 24 bytes.
        /// </summary>
        public struct PtPass1_Typ
        {
            public Int16 ModId1;
            public Int16 AlocTime1;
            public Int16 actTime1;
            public Int16 ModId2;
            public Int16 AlocTime2;
            public Int16 actTime2;
            public Int16 ModId3;
            public Int16 AlocTime3;
            public Int16 actTime3;
            public Int16 ModId4;
            public Int16 AlocTime4;
            public Int16 actTime4;
        }
        /// <summary>
        /// One PtPass1_Typ for system A and one for system B.
        /// </summary>
        public struct PtPass1s_Typ
        {
            public PtPass1_Typ PtPass1SysA;
            public PtPass1_Typ PtPass1SysB;
        }
        /// <summary>
        /// One DigitalInfo_Typ for system A and one for system B.
        /// </summary>
        public struct SP100DigitalPass1_Typ
        {
            public DigitalInfo_Typ DigitalPass1SysA;
            public DigitalInfo_Typ DigitalPass1SysB;
        }
        /// <summary>
        /// One ProgramCRC_Typ for system A and one for system B.
        /// </summary>
        public struct SP100ProgramCRC_Typ
        {
            public ProgramCRC_Typ SystemA;
            public ProgramCRC_Typ SystemB;
        }

        #region PicTrace New for Encoder_SCU

        /// <summary>
        /// Raw words ushort1 to ushort3 pack several status fields that the read-only properties
        /// below extract by masking without shifting, so each property returns its bits in place:
        /// BrueckeInterf yields 0 or 0x40, not 0 or 1. Properties are not fields and add nothing to
        /// the marshaled layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PicEncoderPass1_Typ
        {
            /*
             * PASS1-Variablen: IM-Strahlen-Verarbeitung pro System
             */

            public ushort ushort1;
            /// <summary>
            /// Read by U_Diff_Treiber2 (bits 0 to 5), U_Ref (bits 6 to 9), Counter (bits 10 and 11)
            /// and free2 (bits 12 to 15).
            /// </summary>
            public ushort ushort2;

            /// <summary>
            /// Split between free3 (low nibble) and INC_Counter1 (upper 12 bits).
            /// </summary>
            public ushort ushort3;
            public Int16 AnalogIn1;    /* Analogeingang 1 (4 bis 20 mA)      */
            public Int16 AnalogIn2;    /* Analogeingang 2 (4 bis 20 mA)      */
            public Int16 AnalogIn3;    /* Analogeingang 3 (0 bis 10V)        */
            public Int16 AnalogIn4;    /* Analogeingang 4 (-10 bis +10V)     */
            public Int16 AnalogPass1;
            public Int16 AnalogPass2;
            public Int16 AnalogFilter1;
            public Int16 AnalogFilter2;
            public Int16 AnalogAddierer;
            public ushort resFreqence;
            public ushort Zeigerlaenge;
            public byte FormFactor;     //Value_1_100% x * 255 / 100 - default 86
            /* Einheit % x * 255 / 100 */
            public byte free4;

            /// U= Encodereingangsspannung
            /// 0 = 24V
            /// 1 = 28,8V
            /// 2 = 36V
            /// 3 = 48V
            /// 4 = 24V ed.
            /// 5 = 36V (Imp auf 48V)
            /// 6 = Fehler
            /// 7 = ohne
            public Int16 U_Encoder { get { return (Int16)(ushort1 & 0xF); } }
            /// <summary>
            /// Mask 0x30 without shifting gives one of 0, 0x10, 0x20 or 0x30.
            /// </summary>
            public Int16 free5 { get { return (Int16)(ushort1 & 0x30); } }

            /*
             *1 = Brückeninterf oder ACCconfig 
             *0 = gestzt 
             */
            public Int16 BrueckeInterf { get { return (Int16)(ushort1 & 0x40); } }
            /*1 ==> (0x80);load On Treiber1-- not used */
            public Int16 free1 { get { return (Int16)(ushort1 & 0x80); } }

            /*1 ==> (0x100);Treiber1-In bit0-1 enSin / bit 2-3 enCos    */
            public Int16 Treiber1In { get { return (Int16)(ushort1 & 0x100); } }
            /*(0xFE00);Treiber1 (digital Inputs)U enSin-enCos [-3 0 3]  1 = -3V 2 = 0V 3=3V  und Error4 = Fehler  */
            public Int16 U_Diff_Treiber1 { get { return (Int16)(ushort1 & 0x7E00); } }

            /* Treiber2-InOut bit0-1 Interface H1 / bit 2-3 Interface H2 */
            public Int16 Treiber2InOut { get { return (Int16)(ushort1 & 0x8E00); } }

            /* Treiber2 (digital Inputs) U [-3 0 3]  enSin-enCos 1 = -3V 2 = 0V 3=3V  und  error 4 = Fehler  */
            public Int16 U_Diff_Treiber2 { get { return (Int16)(ushort2 & 0x3F); } }
            /* Level Reference channel 0 = Error / 1 = valid   1 + 2 = Error fast channel */
            public Int16 U_Ref { get { return (Int16)(ushort2 & 0x3C0); } }   // Level Reference
            /* Counter channel one / two 0 =Fehler oder ohne / 1= vorw. / 2 = rückw.  1 + 2 = Error fast channel */
            public Int16 Counter { get { return (Int16)(ushort2 & 0xC00); } } // Level Reference
            /* Fast Channel Error Counter 0 = Fehler wichtet   */
            public Int16 free2 { get { return (Int16)(ushort2 & 0xF000); } }
            /// <summary>
            /// INC_Counter1 masks ushort3 with 0xFFF0 and casts to Int16 without shifting, so its
            /// result is always a multiple of 16 and turns negative when bit 15 is set: a raw
            /// 0x8010 reads as -32752.
            /// </summary>
            public Int16 free3 { get { return (Int16)(ushort3 & 0xF); } } // free
            /* Encoder Counter Value */
            public Int16 INC_Counter1 { get { return (Int16)(ushort3 & 0xFFF0); } }

        }
        /// <summary>
        /// Group of pass 1 section DC content
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class GAMDiagnosis_Typ
        {
            /// <summary>
            /// Two reset-counter bytes followed by two Int16 alarms; the byte pair fills offset 0
            /// to 1, so the record needs no padding and is 6 bytes.
            /// </summary>
            public byte GAM1_ResetCounter;
            public byte GAM2_ResetCounter;
            public Int16 GAM1_Alarm;
            public Int16 GAM2_Alarm;
        }
        #endregion
        /// <summary>
        /// Two PicEncoderPass1_Typ blocks, one per system, embedded inline in order A then B.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PicEncoderPass1s_Typ
        {
            public PicEncoderPass1_Typ PicEncoderPass1SysA;
            public PicEncoderPass1_Typ PicEncoderPass1SysB;
        }

        #endregion
        #region SMMC opens

        /// <summary>
        /// A port byte, a 3-byte MAC field and a ushort, 6 bytes, so DeviceId falls on an even
        /// offset without padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SMMC_DEV_T
        {
            public byte Ports;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] MAC;
            public ushort DeviceId;
        };
        /// <summary>
        /// Four device slots, matching SMMC_DEVICE_MAX, after a six-byte header.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SMMC_T
        {
            public ushort ClassId;
            public byte Flags;
            public byte Reserved;
            public ushort Timeout;
            public SMMC_DEV_T Device1;
            public SMMC_DEV_T Device2;
            public SMMC_DEV_T Device3;
            public SMMC_DEV_T Device4;
        };
        /// <summary>
        /// tPeer has a literal SizeConst of 4 and is created with SMMC_DEVICE_MAX entries; the two
        /// have to match for the array to marshal as created.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class T_SMMC_DIAG
        {
            public byte ProviderID;
            public byte bReserved1;
            public byte bReserved2;
            public byte bReserved3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public T_SMMC_DIAG_PEER[] tPeer = new T_SMMC_DIAG_PEER[SMMC_DEVICE_MAX];
        };
        /// <summary>
        /// Six status bytes per peer, 6 bytes with no padding.
        /// </summary>
        public struct T_SMMC_DIAG_PEER
        {
            public byte bStatus; /* see SMMC_DIAG_PEER_STATUS */
            public byte bDelay;
            public byte bDelayMax;
            public byte bError; /* see SMMC_DIAG_PEER_ERROR */
            public byte bErrorFirst; /* see SMMC_DIAG_PEER_ERROR */
            public byte bErrorCount;
        }
        #endregion

        #region Scope SAFE-X15
        /// <summary>
        /// Scope sample record. With default packing, pos20 and the other fields up to Outputs fill
        /// bytes 0 to 17, Einheit sits at 18, one padding byte follows, and FaktorPos and
        /// FaktorSpeed take 20 to 23, 24 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_EncoderSCP_Typ
        {   //EncoderFE - SAFE-C12,Compact. safe-NET
            // always standard layout no para
            public Int32 pos20;
            public Int16 vel_system;
            public Int16 acc_system;
            public Int32 pos_org;
            // source adresscode       
            // next
            //always next for modular wie old
            // SOC := SmpSCOInfo.channelSelect.SendData
            // source adresscode
            // all SOC COMMAND     
            public Int32 messlen_min;
            public ushort Outputs;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }
        /// <summary>
        /// Scope record for two channels: two positions, two speeds, acceleration and outputs, then
        /// position_orgA at offset 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_EncoderDCS_Typ
        {   //SAFE-DCS2+ // 256Hz
            // always standard layout no para !!
            public Int32 position20A;
            public Int32 position20B;
            public Int16 vsystemA;
            public Int16 vsystemB;
            public Int16 acc_system;
            public Int16 Outputs;
            // source adresscode       
            public Int32 position_orgA;
            // next
            //always next for modular wie old
            // SOC := SmpSCOInfo.channelSelect.SendData
            // source adresscode
            // all SOC COMMAND                  
        }
        // Scope_ESS_DCS_Type
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_ESS_1_DCS_Typ
        {    //SAFE-DCS20 MSC
            // always standard layout no para!
            // source adresscode addional
            public Int16 vsystem;
            // source adresscode
            public Int16 v_grenze_akt; //dynamische Geschwindigkeit, Loktime vel
            /// <summary>
            /// Five Int16 values in a row, so the record is 10 bytes with no padding.
            /// </summary>
            public Int16 acc_akt;    //dynamische Beschleunigung, Locktime acc
            public Int16 statusdiagnose; // diagnoseergebniss MSC
            public Int16 Outputs;
        }
        /// <summary>
        /// Channel A and B speeds, their difference and outputs (8 bytes), followed by two Int32
        /// positions at offsets 8 and 12.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_Speed_EncoderDCS_Typ
        {   //SAFE-C12,Compact. safe-NET DCS 20, DCS32 (LTC)
            // always standard layout no para !!
            public Int16 vsystemA;
            public Int16 vsystemB;
            public Int16 vdiff;
            public Int16 Outputs;
            // source adresscode
            // source adresscode       
            public Int32 position_orgA;
            public Int32 position_orgB;
            // next
            //always next for modular wie old
            // SOC := SmpSCOInfo.channelSelect.SendData
            // source adresscode
            // all SOC COMMAND                 
        }
        /// <summary>
        /// Three Int32 positions followed by three Int16 values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_ELC_1_DCS_Typ
        {   // DCS 20 LECancellation
            // always standard layout no para !!
            public Int32 position20A;
            public Int32 bremspositionA;
            public Int32 stopdistanz;
            public Int16 vsystemA;
            public Int16 acc_system;
            public Int16 Outputs;
        }
        /// <summary>
        /// Two ushorts put fehlerdistanz at offset 4, followed by Ergebnis and Outputs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_MSC_1_DCS_Typ
        {
            // always standard layout no para !!
            public ushort Act_Speed;
            public ushort Speed_Schwelle;
            public Int32 fehlerdistanz;
            public ushort Ergebnis;
            public Int16 Outputs;
        }

        /// <summary>
        /// Five Int16 values, 10 bytes, the same shape as Scope_SLA_Typ.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SLA_1_DCS_Typ
        {    //SAFE-C - DCS 20 SLA - Safe Limited AccDecel
            // always standard layout no para !!
            public Int16 SpeedAct;
            public Int16 SpeedFc;
            // next
            //always next for modular
            //SOC := SmpSCOInfo.channelSelect.SendData
            //adresscode
            //all SOC COMMAND         
            public Int16 SpeedDiff;
            public Int16 SpeedLimit;
            public Int16 Outputs;
        }
        /// <summary>
        /// Outputs at offset 6 leaves Einheit at 8, and one padding byte puts FaktorSpeed at 10.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SpeedEncoderSCP_Typ
        {   //SC400/430 SC 270 SC Dual SMX100
            // always standard layout no para !!
            public Int32 positionOrg;
            public Int16 vel_system;
            // next
            //always next for modular wie old
            // SOC := SmpSCOInfo.channelSelect.SendData
            // source adresscode
            // all SOC COMMAND  
            public Int16 Outputs;
            public byte Einheit;
            public ushort FaktorSpeed;
            // DSM
        }
        /// <summary>
        /// SCP layout of the safe direction scope. The byte Einheit before the ushort FaktorPos
        /// gets one padding byte; the DSMD variant below widens threshold to Int32 and adds
        /// outputs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SDI_SCP_Typ
        { // Safe Direction
            // source adresscode
            // all SOC COMMAND 
            public Int32 pos20;
            // next
            // source adresscode
            // all SOC COMMAND 
            public Int16 threshold;
            // next
            //always next for modular wie old
            // SOC := SmpSCOInfo.channelSelect.SendData
            // source adresscode
            // all SOC COMMAND 
            public Int16 vel_system;
            // next
            public ushort enable;
            public ushort state;
            public byte axis;
            public byte mode;
            public ushort free;
            public Int32 messlen_min;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }

        /// <summary>
        /// DSMD form: threshold is Int32, an outputs word follows mode, and messlen_min is split
        /// into an Int16 and a ushort, so the offsets differ from the SCP form after threshold.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SDI_DSMD_Typ
        {
            public Int32 pos20;
            public Int32 threshold;
            public Int16 vel_system;
            public ushort enable;
            public ushort state;
            public byte axis;
            public byte mode;
            public ushort outputs;
            // DSM
            public Int16 messlen_min1;
            public ushort messlen_min2;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }
        /// <summary>
        /// SCP form of the safe limited increment scope, with Int16 thresholds for both directions.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SLI_SCP_Typ
        {   // Safe Limited Increment
            public Int32 pos20;
            // DSM
            // SpeedEncoder always next "SmpSCOInfo.channelSelect.SendData"
            public Int16 threshold;
            // always standard "position_org"
            public Int16 threshold_ccw;
            public ushort state;
            public byte axis;
            public byte enable;
            public Int32 messlen_min;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }

        /// <summary>
        /// DSMD form with Int32 thresholds, an outputs word after state and a split messlen_min.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SLI_DSMD_Typ    // Safe Limited Increment
        {
            public Int32 pos20;
            public Int32 threshold;
            public Int32 threshold_ccw;
            public ushort state;
            public ushort outputs;
            public byte axis;
            public byte enable;
            // DSM
            public Int16 messlen_min1;
            public ushort messlen_min2;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }
        /// <summary>
        /// SCP form: after two Int32 positions, stop_distance, velocity, acceleration and result,
        /// the bytes axis and free put messlen_min at offset 20.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SEL_SCP_Typ  // Safe Single Cam Position
        {
            // DSM
            public Int32 pos20;
            public Int32 pos_break;
            //source adresscode
            // same SpeedEncoder always next "SmpSCOInfo.channelSelect.SendData"
            public Int32 stop_distance;
            public Int16 vel_system;
            public Int16 acc_system;
            public ushort result;
            //source adresscode same SpeedEncoder always next "SmpSCOInfo.channelSelect.SendData (in SEC_Encoder1/2)"
            public byte axis;
            public byte free;
            //source adresscode
            public Int32 messlen_min;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }

        /// <summary>
        /// DSMD form: outputs takes offset 16 where the SCP form has result, and result shrinks to
        /// the byte at 19, so messlen_min stays at offset 20 in both forms.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SEL_DSMD_Typ  // Safe Single Cam Position
        {
            // DSM
            public Int32 pos20;
            public Int32 pos_break;
            public Int32 stop_distance;
            public Int16 vel_system;
            public Int16 acc_system;
            public ushort outputs;
            public byte axis;
            public byte result;
            public Int32 messlen_min;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }
        //Safe Selectable Axis Speed
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SSX_SCP_Typ
        {
            /// <summary>
            /// Axis and Einheit are adjacent bytes at 10 and 11, so FaktorPos falls on offset 12
            /// without padding; the record is 16 bytes.
            /// </summary>
            public Int16 vel_system;
            public Int16 vel_limit_act;
            public Int16 acc_system;
            public Int16 state_diagnosis;
            public ushort result;
            public byte axis;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }
        /// <summary>
        /// DSMD form adds vel_limit_low and turns state_diagnosis and result into bytes, and an
        /// outputs word follows them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SSX_DSMD_Typ
        {
            public Int16 vel_system;
            public Int16 vel_limit_act;
            public Int16 acc_system;
            public Int16 vel_limit_low;
            public byte state_diagnosis;
            public byte result;
            public ushort outputs;
            public byte axis;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }
        /// <summary>
        /// SCP form: free and free1 fill offsets 13 to 15, so messlen_min starts at 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SLP_SCP_Typ  // Safe Limited Position
        {
            // DSM
            public Int32 pos20;
            // SpeedEncoder always next "SmpSCOInfo.channelSelect.SendData"
            public Int32 pos_conf;
            public Int16 vel_system;
            public ushort result;
            public byte axis;
            public byte free;
            public ushort free1;
            // always next for modular wie old
            // SOC := SmpSCOInfo.channelSelect.SendData
            // adresscode
            // all SOC COMMAND  
            public Int32 messlen_min;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }

        /// <summary>
        /// DSMD form: outputs takes offset 12 and axis and free follow at 14 and 15, so messlen_min
        /// still starts at 16 as in the SCP form.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SLP_DSMD_Typ  // Safe Limited Position
        {
            // DSM
            public Int32 pos20;
            public Int32 pos_conf;
            public Int16 vel_system;
            public ushort result;
            public ushort outputs;
            public byte axis;
            public byte free;
            public Int32 messlen_min;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }
        /// <summary>
        /// SCP form for speed limit and deceleration scopes: velocity, threshold, fault distance,
        /// result, then axis and Einheit as adjacent bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SLS_SCA_SCP_Typ  //Safe Limit Speed
        {
            // source adresscode same SpeedEncoder always next "SmpSCOInfo.channelSelect.SendData (in SEC_Encoder1/2)"
            public Int16 vel_system;
            // adresscode
            //SpEncoder always next "START_smp_spoint_soc_in"
            public Int16 vel_threshold;// always standard
            //SpEncoder always next "START_smp_spoint_soc_in"
            public Int32 fault_distance;
            public ushort result;
            public byte axis;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }
        // DSM Same as Regular
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SCA_DSMD_Typ  //Safe Deceleration
        {
            /// <summary>
            /// Field for field the same as Scope_SLS_DSMD_Typ.
            /// </summary>
            public Int16 vel_system;
            public Int16 vel_threshold;// always standard
            public Int32 fault_distance;
            public ushort result;
            public ushort outputs;
            public byte axis;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }
        /// <summary>
        /// DSMD form of the speed limit scope: the SCP fields plus an outputs word after result.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SLS_DSMD_Typ  //Safe Limit Speed
        {
            public Int16 vel_system;
            public Int16 vel_threshold;// always standard
            public Int32 fault_distance;
            public ushort result;
            public ushort outputs;
            public byte axis;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }

        /// <summary>
        /// Three Int32 positions, then result, axis and free, so messlen_min starts at 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SCAPos_SCP_Typ //Safe Cam Position Acceleration
        {
            public Int32 pos20;
            //Same Pos_Encoder byte rest; 
            public Int32 pos20_threshold1;
            //Same Pos_Encoder byte rest; 
            public Int32 pos20_threshold2;
            public ushort result;
            // Same Pos_Encoder byte Axis;
            public byte axis;
            //Same Pos_Encoder byte Axis;
            public byte free;// adresscode
            public Int32 messlen_min;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }

        /// <summary>
        /// DSMD form: outputs after result pushes axis and free to 16 and 17, and messlen_min is
        /// padded to offset 20.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SCAPos_DSMD_Typ //Safe Cam Position Acceleration
        {
            public Int32 pos20;
            public Int32 pos20_threshold1;
            public Int32 pos20_threshold2;
            public ushort result;
            public ushort outputs;
            public byte axis;
            public byte free;
            public Int32 messlen_min;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }

        /// <summary>
        /// SCP form: free fills offsets 14 to 15, so messlen_min starts at 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SOS_SCP_Typ // SpeedEncodeCheck all Speeds always next in Soc fix STARTADR "SmpSCOInfo.channelSelect.SendData"
        {
            public Int32 pos20;
            //Same Pos_Encoder byte rest; 
            //5 free = rest bleibt mit 0 im Array .rest = Pos Encoder (intern)
            // new   1byte free zu 8 Positionen  
            public Int16 threshold;
            // same SpeedEncoder always next "SmpSCOInfo.channelSelect.SendData (in SEC_Encoder1/2)"
            public Int16 vel_system;
            public ushort enable;
            public ushort state;// Status 0 = Error mit ResultByte0F  1= OperS. 2= SafeS
            //source adresscode same SpeedEncoder always next "SmpSCOInfo.channelSelect.SendData (in SEC_Encoder1/2)"
            public byte axis;
            //Pos_Encoder
            public byte mode;
            //source adresscode
            public ushort free;
            public Int32 messlen_min;
            // free = 0
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }
        /// <summary>
        /// DSMD form: outputs takes the place of free at offset 14, so every other field keeps its
        /// SCP offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SOS_DSMD_Typ // SpeedEncodeCheck all Speeds always next in Soc fix STARTADR "SmpSCOInfo.channelSelect.SendData"
        {
            public Int32 pos20;
            public Int16 threshold;
            public Int16 vel_system;
            public ushort enable;
            public ushort state;// Status 0 = Error mit ResultByte0F  1= OperS. 2= SafeS
            public byte axis;
            //Pos_Encoder
            public byte mode;
            //source adresscode
            public ushort outputs;
            public Int32 messlen_min;
            public byte Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }
        /// <summary>
        /// EncoderBox scope: FaktorPos and FaktorSpeed are bytes here, unlike the ushort factors of
        /// the SCP forms.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SOS_EncoderBox_Typ  // Safe Operation Stop 
        {
            public Int32 lPosition;
            public Int16 iSpeed;
            public Int16 iSpeedFc;
            public Int16 iSpeedDiff;
            public Int16 iThreshold;
            public ushort Outputs;
            public byte FaktorPos;
            public byte FaktorSpeed;
            public byte mode;
            public byte Einheit;
        }

        /// <summary>
        /// Three Int32 values, then state, two ushort factors and a trailing Einheit byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_RobotAxis_Typ
        {
            public Int32 pos;
            public Int32 vel;
            public Int32 messlen_min;
            //zusätzlich
            public ushort state;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
            public byte Einheit;
        }
        /// <summary>
        /// Three Int32 vector parts, then PathSpeedSqr as four raw bytes and GuardState.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_TcpPosition_Typ
        {
            public Int32 VectorX;
            public Int32 VectorY;
            public Int32 VectorZ;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] PathSpeedSqr;
            public ushort GuardState;
        }

        /// <summary>
        /// Nine 4-byte raw orientation fields (36 bytes), then FrameType and GuardState.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_TcpOrientation_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] OriVectorXX;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] OriVectorXY;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] OriVectorXZ;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] OriVectorYX;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] OriVectorYY;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] OriVectorYZ;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] OriVectorZX;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] OriVectorZY;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] OriVectorZZ;
            public ushort FrameType;
            public ushort GuardState;
        }

        /// <summary>
        /// Position vector and squared path speed held as four raw 4-byte fields, then GuardState.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_Guard_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] PosVectorX;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] PosVectorY;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] PosVectorZ;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] PathSpeedSqr;
            public ushort GuardState;
        }
        /// <summary>
        /// Three ushort status words.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SLSc_Typ
        {
            public ushort Release;
            public ushort DiagCode;
            public ushort ViolatedGuardID;
        }

        /// <summary>
        /// Three ushort status words plus ViolatedBasicZoneID.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SZMc_Typ
        {
            public ushort Release;
            public ushort DiagCode;
            public ushort ViolatedGuardID;
            public ushort ViolatedBasicZoneID;
        }

        /// <summary>
        /// Four raw 4-byte cosine fields, then Release and DiagCode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SOMc_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] CosTolAngleX;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] CosTolAngleZ;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] CosAlphaCur;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] CosBetaCur;
            public ushort Release;
            public ushort DiagCode;
        }

        /// <summary>
        /// Three ushort status words.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SCUc_Typ
        {
            public ushort ActRobotToolID;
            public ushort Release;
            public ushort DiagCode;
        }
        #endregion
        #region Safe-X15_Scope_Compact
        /// <summary>
        /// Four 4-byte and four 2-byte fields plus two Int32 free fields, 24 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_Encoder_Typ
        {	//Schare Index 1 -> 0 ; 2 -> 4; 3 -> 8 ; 4-> 12 
            //Safe-C12,15,33 // 256Hz
            public Int32 position20A;
            public Int32 position20B;
            public Int16 vsystemA;
            public Int16 vsystemB;
            public Int16 acc_system;
            public Int16 Outputs;
            public Int32 free1;
            public Int32 free2;
        }
        /// <summary>
        /// Same layout as Scope_Encoder_Typ.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_DCS_Typ
        {	//Schare Index 1 -> 0 ; 2 -> 4;
            //SAFE-DCS2+ // 256Hz
            public Int32 position20A;
            public Int32 position20B;
            public Int16 vsystemA;
            public Int16 vsystemB;
            public Int16 acc_system;
            public Int16 Outputs;
            public Int32 free1;
            public Int32 free2;
        }
        /// <summary>
        /// Four Int16 values fill 8 bytes, so positionOrgA and positionOrgB start at 8 and 12.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SpeedEncoder_Typ
        {   //SAFE-C12,Compact. safe-NET DCS 20, DCS32 (LTC)
            public Int16 vsystemA;
            public Int16 vsystemB;
            public Int16 vdiff;
            public Int16 Outputs;
            public Int32 positionOrgA;
            public Int32 positionOrgB;
        }


        /// <summary>
        /// Five Int16 values, 10 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SLA_Typ
        {	//SAFE-C - DCS 20 SLA - Safe Limited AccDecel
            public Int16 SpeedAct;
            public Int16 SpeedFc;
            public Int16 SpeedDiff;
            public Int16 SpeedLimit;
            public Int16 Outputs;
        }
        /// <summary>
        /// Explicit offsets fix each field's position regardless of type alignment:
        /// PositionDifference starts at offset 6 though it is an Int32, and SectorLengthMin at 14.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public class Scope_SBT_Typ  //Safe Brakde Test
        {
            [FieldOffset(0)]
            public Int16 CurrentTorque;      //wirkende Bremsmoment bei Stillstand RI auf Axis 1
            [FieldOffset(2)]
            public Int16 BrakeTorque;      //erwartende Bremsmoment bei Stillstand RI auf Axis x
            [FieldOffset(4)]
            public Int16 TorqueLimit;      //Stillstandsmoment bei Beginn BT auf Axis 1
            [FieldOffset(6)]
            public Int32 PositionDifference;       // Disabled bei letzten Takt bis S_MOTOR_POWER_OFF
            [FieldOffset(10)]
            public byte Enable;
            [FieldOffset(11)]
            public byte Result;
            [FieldOffset(12)]
            public byte State;            // Half-IPS value bzw. Torque adjust status in endstate
            [FieldOffset(13)]
            public byte Reserved;
            [FieldOffset(14)]
            public Int32 SectorLengthMin;
            /// <summary>
            /// Unit sits at offset 18 and FactorPos at 20, so byte 19 is never written; the record
            /// ends at 24.
            /// </summary>
            [FieldOffset(18)]
            public byte Unit;
            [FieldOffset(20)]
            public Int16 FactorPos;
            [FieldOffset(22)]
            public Int16 FactorSpeed;
        }
        /// <summary>
        /// Five Int16 values, 10 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_ESS_Typ
        {	//SAFE-C - DCS 20 MSC
            public Int16 vsystem;
            public Int16 v_grenze_akt; //dynamische Geschwindigkeit, Loktime vel
            public Int16 acc_akt;    //dynamische Beschleunigung, Locktime acc
            public Int16 statusdiagnose; // diagnoseergebniss MSC
            public Int16 Outputs;
        }



        /// <summary>
        /// Three Int32 positions followed by three Int16 values, 18 bytes of data.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_ELC_Typ
        {	//SAFE-C - DCS 20    LECancellation
            public Int32 position20A;
            public Int32 bremspositionA;
            public Int32 stopdistanz;
            public Int16 vsystemA;
            public Int16 acc_system;
            public Int16 Outputs;
        }


        // SAFE-C - DCS 20    MSC_scope_ID_SAFE_X_DEVICE
        // or                 MSCSpeedSmpEvalPos

        [StructLayout(LayoutKind.Sequential)]
        public class Scope_Filter_Typ
        {
            /// <summary>
            /// Two ushorts put integral at offset 4, followed by status and Outputs, 12 bytes.
            /// </summary>
            public ushort vsystem;
            public ushort v_limit;
            public Int32 integral;
            public Int16 status;
            public Int16 Outputs;
        }


        /// <summary>
        /// Six Int16 values, 12 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_Analog_Typ
        {
            public Int16 analogA;
            public Int16 analogB;
            public Int16 analogDiff;
            public Int16 ausgangGefiltert;
            public Int16 ausgangUngefiltert;
            public Int16 Outputs;
        }
        #endregion
        #region Scope SMX 1.0

        /// <summary>
        /// Every field already falls on its natural boundary, so Pack = 1 gives the same 24-byte
        /// layout that default packing would.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class Scope_EncoderPass1_SCP_Typ
        {	//EncoderFE - SAFE-C12,Compact. safe-NET
            // always standard layout no para
            public Int32 PositionA;
            public Int32 PositionB;
            public Int16 SpeedA;
            public Int16 SpeedB;
            public Int32 messlen_min;
            public Int16 Outputs;
            public Int16 Einheit;
            public ushort FaktorPos;
            public ushort FaktorSpeed;
        }

        /// <summary>
        /// EncoderBox form with byte factors: Outputs ends at offset 14, and FaktorPos, FaktorSpeed
        /// and Einheit follow as bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_EncoderPass1_EncoderBox_Typ
        {	//EncoderFE - SAFE-C12,Compact. safe-NET
            // always standard layout no para
            public Int32 PositionA;
            public Int32 PositionB;
            public Int16 SpeedA;
            public Int16 SpeedB;
            public Int16 Outputs;
            public byte FaktorPos;
            public byte FaktorSpeed;
            public byte Einheit;
        }

        /// <summary>
        /// Single-channel EncoderBox form: position, speed, outputs, then three byte factors.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_EncoderPass2_EncoderBox_Typ
        {	//EncoderFE - SAFE-C12,Compact. safe-NET
            // always standard layout no para
            public Int32 Position;
            public Int16 Speed;
            public Int16 Outputs;
            public byte FaktorPos;
            public byte FaktorSpeed;
            public byte Einheit;
        }

        /// <summary>
        /// Five Int16 values followed by three byte factors.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SLA_EncoderBox_Typ
        {    //SAFE-C - DCS 20 SLA - Safe Limited AccDecel
            // always standard layout no para !!
            public Int16 Speed;
            public Int16 SpeedFc;
            public Int16 SpeedDiff;
            public Int16 Threshold;
            public Int16 Outputs;
            public byte FaktorPos;
            public byte FaktorSpeed;
            public byte Einheit;
        }

        /// <summary>
        /// Four uint values at offsets 0 to 15 and Outputs at 16; the byte Einheit at 18 gets a
        /// padding byte before FaktorPos at 20.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_EVCPosition
        {    //EVC Encoder Vector Check
            public uint ulPosCommand;
            public uint ulPosActual;
            public uint ulPosMin;
            public uint ulPosMax;
            public Int16 Outputs;
            public byte Einheit;
            public Int16 FaktorPos;
            public Int16 FaktorSpeed;
        }
        /// <summary>
        /// Same shape as Scope_EVCPosition, with signed Int32 values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_EVCSpeed
        {    //EVC Encoder Vector Check
            public Int32 ulSpeedCommand;
            public Int32 ulSpeedActual;
            public Int32 ulSpeedMin;
            public Int32 ulSpeedMax;
            public Int16 Outputs;
            public byte Einheit;
            public Int16 FaktorPos;
            public Int16 FaktorSpeed;
        }

        /// <summary>
        /// Three Int32 values, two ushorts, then FaktorPos and Einheit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_MPM_Typ  //Safe Over Speed
        {
            public Int32 MasterPostion;
            public Int32 SlavePostion_calc;
            public Int32 messlen_min;
            public ushort Tolerance;
            public ushort state;
            public Int16 FaktorPos;
            public byte Einheit;
        }




        /// <summary>
        /// Three Int32 coordinates, Mode, Outputs, FaktorPos and a trailing Type byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class Scope_SWM_Typ  //Safe Home Pos-TCP-Check
        {
            public Int32 Position_X;
            public Int32 Position_Y;
            public Int32 Position_Z;
            public ushort Mode;
            public ushort Outputs;
            public Int16 FaktorPos;
            public byte Type;
        }
        #endregion
        #region Pass1

        /// <summary>
        /// ModifiedVarsTable holds 1000 entries, the same count as ANZ_VARIABLE, each a 4-byte
        /// PMT_VAR_TYPE; with the two reserve Int16 values the record is 4004 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PMT_OFFSET_TYPE
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
            public PMT_VAR_TYPE[] ModifiedVarsTable;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Int16[] reserve;
        }

        /// <summary>
        /// Compact CRC record: each CRC, build number, serial, AFB CRC and send mode is followed by
        /// an INV_ copy in the same order, so the second half mirrors the first field for field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PMT_CRC_Compact : ICloneable, IEquatable<PMT_CRC_Compact>
        {
            public ushort CRC_LDV;
            public ushort BuildNr_LDV;
            public ushort CRC_PDV;
            public ushort BuildNr_PDV;

            public ushort CRC_PEV;
            public ushort BuildNr_PEV;
            public uint Seriennummer;
            public ushort CRC_AFB;

            public byte Send_Mode;
            public byte Reserve;

            /// <summary>
            /// From here the INV_ fields repeat the first block's layout.
            /// </summary>
            public ushort INV_CRC_LDV;
            public ushort INV_buildNr_LDV;
            public ushort INV_CRC_PDV;
            public ushort INV_BuildNr_PDV;

            public ushort INV_CRC_PEV;
            public ushort INV_BuildNr_PEV;
            public uint INV_Seriennummer;
            public ushort INV_CRC_AFB;

            public byte INV_Send_Mode;
            public byte reserve;

            #region ICloneable Member

            /// <summary>
            /// MemberwiseClone copies every field, and all of them are value types, so the clone
            /// shares no state with the original.
            /// </summary>
            public object Clone()
            {
                return MemberwiseClone();
            }

            #endregion

            #region IEquatable<PMT_CRC_Compact> Member

            /// <summary>
            /// Only CRC_PEV and CRC_LDV decide equality; build numbers, serial, send mode and all
            /// INV_ fields are ignored. object.Equals and GetHashCode are not overridden, so == and
            /// hash-based collections still compare by reference.
            /// </summary>
            public bool Equals(PMT_CRC_Compact other)
            {
                if (other == null)
                {
                    return false;
                }
                return (CRC_PEV == other.CRC_PEV &&
                            CRC_LDV == other.CRC_LDV);
            }

            #endregion
        }

        /// <summary>
        /// Modular CRC record with 32-bit CRCs and a trailing Checksum; unlike the Compact record
        /// it has no INV_ mirror.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class PMT_CRC_Modular : ICloneable, IEquatable<PMT_CRC_Modular>
        {
            public byte Identifier;
            public byte Send_Mode;

            public ushort BuildNr_LDV;
            public ushort BuildNr_PDV;
            public ushort BuildNr_PEV;

            public uint CRC_LDV;
            public uint CRC_PDV;
            public uint CRC_PEV;
            public uint CRC_AFB;

            public uint Seriennummer;
            public uint Checksum;

            #region ICloneable Member

            /// <summary>
            /// A full field copy; all fields are value types, so the copy is independent of the
            /// original.
            /// </summary>
            public object Clone()
            {
                return MemberwiseClone();
            }

            #endregion

            #region IEquatable<PMT_CRC_Modular> Member

            /// <summary>
            /// Equality again rests only on CRC_PEV and CRC_LDV; the other fields do not take part.
            /// </summary>
            public bool Equals(PMT_CRC_Modular other)
            {
                if (other == null)
                {
                    return false;
                }
                return (CRC_PEV == other.CRC_PEV && CRC_LDV == other.CRC_LDV);
            }
            #endregion
        }
        /// <summary>
        /// Two Int16 values, 4 bytes per entry.
        /// </summary>
        public struct PMT_VAR_TYPE
        {
            public Int16 ByteOffset;
            public Int16 BitInfo;
        }

        /// <summary>
        /// Four-part firmware version in the same shapes as the Firm_V fields of the system-info
        /// records.
        /// </summary>
        public class Firmware
        {
            public byte Firm_V1;
            public byte Firm_V2;
            public ushort Firm_V3;
            public byte Firm_V4;

            /// <summary>
            /// Stores the four parts as given; no range checks.
            /// </summary>
            public Firmware(byte V1, byte V2, ushort V3, byte V4)
            {
                Firm_V1 = V1;
                Firm_V2 = V2;
                Firm_V3 = V3;
                Firm_V4 = V4;
            }
            public int compaire(byte V1, byte V2, ushort V3, byte V4)
            {
                int result = 0;
                if (V1 > Firm_V1)
                {
                    result = 1;
                }
                if (V1 < Firm_V1)
                {
                    result = -1;
                }
                if (V1 == Firm_V1)
                {
                    if (V2 > Firm_V2)
                    {
                        result = 1;
                    }
                    if (V2 < Firm_V2)
                    {
                        result = -1;
                    }
                    if (V2 == Firm_V2)
                    {
                        if (V3 > Firm_V3)
                        {
                            result = 1;
                        }
                        if (V3 < Firm_V3)
                        {
                            result = -1;
                        }
                        if (V3 == Firm_V3)
                        {
                            if (V4 > Firm_V4)
                            {
                                result = 1;
                            }
                            if (V4 < Firm_V4)
                            {
                                result = -1;
                            }
                            if (V4 == Firm_V4)
                            {
                                result = 0;
                            }
                        }
                    }
                }
                return result;
            }

            public string GetFirmware { get { return (Firm_V1.ToString() + "." + Firm_V2.ToString() + "." + Firm_V3.ToString() + "." + Firm_V4.ToString()); } }
        }
        /// <summary>
        /// PAE and PAA each hold MEM_SEG_32BIT (4) bytes, followed by the Modus word.
        /// </summary>
        public struct SBData_Typ
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MEM_SEG_32BIT)]
            public byte[] PAE;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MEM_SEG_32BIT)]
            public byte[] PAA;
            public ushort Modus;
        }
        /// <summary>
        /// CRC, upload count, free word and serial number (12 bytes), then 9 free Int16 values.
        /// </summary>
        public struct ProgramCRC_Typ
        {
            public uint CRC;
            public ushort UploadCnt;
            public ushort free1;
            public uint SerialNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public Int16[] free;
        }
        #endregion
        #region Awl stucture

        /// <summary>
        /// Ports, free, DeviceId and Serial, 8 bytes with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SDDC_DEV_T
        {
            public byte Ports;
            public byte free;
            public ushort DeviceId;
            public uint Serial;
        }
        /// <summary>
        /// Eight 8-byte device slots between a 4-byte header and a 4-byte tail, 72 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SDDC_T
        {
            public ushort ClassId;
            public ushort General_flags;
            public SDDC_DEV_T Device1;
            public SDDC_DEV_T Device2;
            public SDDC_DEV_T Device3;
            public SDDC_DEV_T Device4;
            public SDDC_DEV_T Device5;
            public SDDC_DEV_T Device6;
            public SDDC_DEV_T Device7;
            public SDDC_DEV_T Device8;
            public ushort Reserved;
            public ushort CRC;
        }
        /// <summary>
        /// Two ushorts, one byte and a 31-byte Category array, 36 bytes with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SDBUS_T
        {
            public ushort ClassId;
            public ushort Flags;
            public byte Reserved;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)]
            public byte[] Category;

        }
        /// <summary>
        /// Two ushorts, two bytes and a ushort, 8 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class COM_T
        {
            public ushort ClassId;
            public ushort Flags;
            public byte BusType;
            public byte Reserved;
            public ushort Reserved2;
        }

        /// <summary>
        /// Network block: two ushorts, then the SDDC, SMMC, SDBus and Com records embedded inline
        /// in that order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class NETWORK_T
        {
            public ushort ClassId;
            public ushort Flags;
            public SDDC_T SDDC;
            public SMMC_T SMMC;
            public SDBUS_T SDBus;
            public COM_T Com;
        }
        #endregion
        #endregion

        #region Datenstrukturen
        /// <summary>
        /// One PLC instruction entry: two bytes and three ushorts, 8 bytes. It is the element type
        /// of the Awl arrays.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SMXConfigPlcAwl_TYP
        {
            public byte OpCode;
            public byte BitAdr;
            public ushort ByteAdr;
            public ushort PseudoAdr;
            public ushort Index;
        }
        /// <summary>
        /// Frame length, block offset and block length, then a Data array declared with SizeConst
        /// 1.
        /// </summary>
        public struct Datenblock_Typ
        {
            public int Framelen; //Gesamtlänge des Frames
            public ushort blockoffset;
            public ushort blocklen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] Data;
        }
        #endregion

        /// <summary>
        /// One command to send, holding the device type, send mode and counters that decide how the
        /// Data getter lays out its frame. It holds no unmanaged resources.
        /// </summary>
        public class Command : IDisposable
        {
            /// <summary>
            /// Created with CompactPacketLen and the default device arguments, so Data starts at 32
            /// bytes; the constructors replace it with a packet sized by DataBufferLength.
            /// </summary>
            public ConnectionConfig.StopModeSendPacket StopModeSendPacket = new ConnectionConfig.StopModeSendPacket(CompactPacketLen);
            /// <summary>
            /// These initializers call DynEnums.ValueOf with only the name, while the rest of
            /// Command passes DeviceId as well; the constructors overwrite Device and Cmd, but Act
            /// and State keep these values until Execute runs.
            /// </summary>
            public int Device = DynEnums.ValueOf("Connected_Device_Type.Unknown");         // Compact, Modular or external device(SOC), Compact et al
            public int Act = DynEnums.ValueOf("Command_Code.NONE");
            public int State = DynEnums.ValueOf("Command_State.Wait");
            public int Mode = DynEnums.ValueOf("Send_Mode.None"); //original togetter with StopModeSendPacket.
            public int Cmd = DynEnums.ValueOf("Command_Code.NONE"); // original SendCommand, copy of StopModeSendPacket.Command

            /// <summary>
            /// One less than the retry count given to the constructor; see the two constructor
            /// branches for the zero case.
            /// </summary>
            public int MaxRetry;
            private string DeviceId { get; set; }
            public byte KommunikationsID;
            /// <summary>
            /// Initial value only: the Data getter overwrites it with Command_Timeout_Interval +
            /// 10000 (20000 by default) before building a TCP_NonStop frame.
            /// </summary>
            public uint TCPNonStopValue = 3000;

            public int TimeOutInterval = Command_Timeout_Interval;
            /// <summary>
            /// Block counters used in frame bytes 1, 2 and 4. SendCounter starts at 1, and the
            /// value 1 selects START_SIGN and the first-packet rules in the builders.
            /// </summary>
            public int TotalBlocks = 1;
            public int SendCounter = 1;
            public byte[] DataBuffer;
            public ConnectionConfig.RunModeTCPSendPacket RunModeTCPSendPacket;
            public ConnectionConfig.RecievePacket RecievePacket;
            public DateTime StartPoint;
            public Boolean AutoRemove;
            public Boolean BlockSend;
            /// <summary>
            /// Chooses how BuildInStopModePacket fills frame byte 4: the full high byte of
            /// SendCounter when true, two packed nibbles when false.
            /// </summary>
            private bool CANPacket;

            /// <summary>
            /// Empty: the class has nothing to release, so disposing it has no effect.
            /// </summary>
            public void Dispose()
            {
            }

            /// <summary>
            /// Sets identity, mode and command first, because DataBufferLength reads Mode and
            /// Device when the new packet is sized. The DCS and non-DCS branches differ in how
            /// MaxRetry and the packet are handled when MRetry is 0.
            /// </summary>
            public Command(int InDev, int Incmd, byte MRetry, int Forcemode, string deviceId, Boolean CANPack = false)
            {
                if (InDev == DynEnums.ValueOf("Connected_Device_Type.DCS", deviceId))
                {
                    // byte minus int is computed as int, so MRetry 0 gives MaxRetry -1 in this
                    // branch.
                    MaxRetry = MRetry - 1;
                    DeviceId = deviceId;
                    Device = InDev;
                    Mode = Forcemode;
                    Cmd = Incmd;

                    // The DCS packet is resized only when MRetry > 0; with MRetry 0 the 32-byte
                    // packet from the field initializer stays.
                    if (MRetry > 0)
                    {
                        if (StopModeSendPacket != null)
                        {
                            // For a DCS device in Serial_InStop or TCP_InStop, DataBufferLength is
                            // 26, so Data gets 26 bytes, exactly what BuildInStopModePacket_DCS
                            // copies.
                            StopModeSendPacket = new ConnectionConfig.StopModeSendPacket(DataBufferLength);
                        }
                    }
                    // The 4-byte run-mode packet whose Data BuildInRunModeTCPPacket copies for
                    // DS_SET_BLINK.
                    RunModeTCPSendPacket = new RunModeTCPSendPacket(4);
                    CANPacket = CANPack;
                }
                else
                {
                    DeviceId = deviceId;
                    Device = InDev;
                    Mode = Forcemode;
                    Cmd = Incmd;

                    // Unlike the DCS branch, MRetry 0 leaves MaxRetry at 0 here.
                    if (MRetry > 0)
                    {
                        MaxRetry = MRetry - 1;
                    }
                    // Always resized for non-DCS devices. Example: Modular in Serial_InStop gets
                    // 134 bytes, in TCP_NonStop 0 bytes, which StopModeSendPacket turns into its
                    // default size because Size is 0.
                    StopModeSendPacket = new ConnectionConfig.StopModeSendPacket(DataBufferLength);
                    RunModeTCPSendPacket = new RunModeTCPSendPacket(4);
                    CANPacket = CANPack;
                }



            }
            /// <summary>
            /// Only DeviceId, Device and Cmd are set here. Mode keeps its field initializer, and
            /// the packet is sized by DataBufferLength for that initial mode.
            /// </summary>
            public Command(int InDev, byte Incmd, byte Subcommand, string deviceId)
            {
                // created for GotoUpdateMode command
                StopModeSendPacket SMSP = new StopModeSendPacket(26, InDev, deviceId) { RahmenID = 0x1100, Command = Incmd, SubCommand = Subcommand, crc = 0 };

                DeviceId = deviceId;
                Device = InDev;
                Cmd = Incmd;

                // SMSP only carries the header values; its 26-byte Data, sized for InDev, is not
                // carried over. RunModeTCPSendPacket is not created here and stays null, and
                // MaxRetry and CANPacket keep 0 and false.
                StopModeSendPacket = new ConnectionConfig.StopModeSendPacket(DataBufferLength) { RahmenID = SMSP.RahmenID, Command = SMSP.Command, SubCommand = SMSP.SubCommand, crc = SMSP.crc };


            }
            /// <summary>
            /// Marks the command as executing and restarts its timing from now.
            /// </summary>
            public void Execute()
            {
                State = DynEnums.ValueOf("Command_State.Execute", DeviceId);
                StartPoint = DateTime.Now;
                // Resets the per-command timeout to the current shared interval, so a change to
                // Command_Timeout_Interval takes effect at the next Execute.
                TimeOutInterval = Command_Timeout_Interval;
                if (Cmd == DynEnums.ValueOf("Command_Code.E_SEND_LAST_PACKET", DeviceId))
                {
                    // Writes the shared static, not a field of this command: with the default
                    // 10000, E_SEND_LAST_PACKET sets 20000 and any other command sets 10000, for
                    // every Command alike.
                    NextPacketTimeout = Command_Timeout_Interval * 2;
                }
                else
                {
                    NextPacketTimeout = Command_Timeout_Interval;
                }

            }
            /// <summary>
            /// Frame size the send mode implies: 1 for Serial_NonStop, 32 or ModularPacketLen in
            /// the in-stop modes, 6 or 32 in TCP_NonStop, 0 otherwise. The sizes match what the
            /// Data getter allocates for the same mode and device.
            /// </summary>
            public int DataLength
            {
                get
                {
                    int ret = 0;

                    // Matches the one-byte frame the Data getter builds for Serial_NonStop.
                    if (Mode == DynEnums.ValueOf("Send_Mode.Serial_NonStop", DeviceId))
                    {
                        ret = 1;
                    }
                    else if (Mode == DynEnums.ValueOf("Send_Mode.Serial_InStop", DeviceId) || Mode == DynEnums.ValueOf("Send_Mode.TCP_InStop", DeviceId))
                    {
                        // Tested first, so a DCS device gets 32 here before the later
                        // Compact-or-DCS check is reached.
                        if (Device == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                        {
                            ret = 32;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                        {
                            ret = 0;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                        {
                            ret = 32;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                        {
                            ret = ModularPacketLen;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                        {
                            ret = 32;
                        }
                    }
                    else if (Mode == DynEnums.ValueOf("Send_Mode.TCP_NonStop", DeviceId))
                    {
                        // 6 bytes is the run-mode TCP frame: ID, command and four value bytes.
                        // EncoderBox sends a full 32-byte stop-mode frame even in this mode.
                        if (Device == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                        {
                            ret = 6;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                        {
                            ret = 32;
                        }
                    }
                    return ret;
                }
            }
            /// <summary>
            /// Payload sizes for uploads: 26 for the 32-byte-frame devices and 128 for the Modular
            /// family in the in-stop modes. In TCP_NonStop only SCP, Modular200 (128) and
            /// EncoderBox (26) get a nonzero value.
            /// </summary>
            public ushort UploadDataBufferLength
            {
                get
                {
                    ushort ret = 0;
                    if (Mode == DynEnums.ValueOf("Send_Mode.Serial_NonStop", DeviceId))
                    {
                        ret = 0;
                    }
                    else if (Mode == DynEnums.ValueOf("Send_Mode.Serial_InStop", DeviceId) || Mode == DynEnums.ValueOf("Send_Mode.TCP_InStop", DeviceId))
                    {
                        if (Device == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                        {
                            ret = 0;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                        {
                            ret = 26;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                        {
                            ret = 128;
                        }
                    }

                    else if (Mode == DynEnums.ValueOf("Send_Mode.TCP_NonStop", DeviceId))
                    {
                        // Compact, Modular and Unknown get 0 in TCP_NonStop, while SCP and
                        // Modular200 keep 128.
                        if (Device == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                        {
                            ret = 0;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                        {
                            ret = 128;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                        {
                            ret = 26;
                        }
                    }

                    return ret;
                }
            }
            /// <summary>
            /// Number of payload bytes copied from StopModeSendPacket.Data into the frame after the
            /// 5-byte header. Together with the header and the XOR byte it fills the frame exactly:
            /// 26 + 6 = 32, 134 + 6 = 140.
            /// </summary>
            public ushort DataBufferLength
            {
                get
                {
                    ushort ret = 0;

                    if (Mode == DynEnums.ValueOf("Send_Mode.Serial_NonStop", DeviceId))
                    {
                        ret = 0;
                    }
                    else if (Mode == DynEnums.ValueOf("Send_Mode.Serial_InStop", DeviceId) || Mode == DynEnums.ValueOf("Send_Mode.TCP_InStop", DeviceId))
                    {
                        if (Device == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                        {
                            ret = 0;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                        {
                            ret = 26;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                        {
                            ret = 26;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                        {
                            // 134 + 5 header bytes + 1 checksum byte = 140, ModularPacketLen.
                            ret = 134;
                        }
                    }
                    else if (Mode == DynEnums.ValueOf("Send_Mode.TCP_NonStop", DeviceId))
                    {
                        // Only EncoderBox sends payload in TCP_NonStop; every other device gets 0
                        // here.
                        if (Device == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                        {
                            ret = 26;
                        }
                        else
                        {
                            ret = 0;
                        }
                    }
                    return ret;
                }
            }
            /// <summary>
            /// Builds a fresh frame into DataBuffer on every read and returns it, so the counters,
            /// command and mode must be set before reading. Unknown devices in the in-stop modes
            /// return null, and a mode not handled below returns DataBuffer unchanged, meaning the
            /// previous frame or null.
            /// </summary>
            public byte[] Data
            {
                get
                {
                    if (Mode == DynEnums.ValueOf("Send_Mode.Serial_NonStop", DeviceId))
                    {
                        // The cast keeps only the low 8 bits of Cmd.
                        DataBuffer = new byte[1];
                        DataBuffer[0] = (byte)Cmd;
                    }
                    else if (Mode == DynEnums.ValueOf("Send_Mode.Serial_InStop", DeviceId))
                    {
                        //Quick fix for SAFE-DCS20, SAFE-DCS32/50, SAFE-DCS2-8
                        if (Device == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                        {
                            // The DCS frame is built first; the device checks below do not list
                            // DCS, so as long as DynEnums gives DCS a value distinct from those
                            // types, this frame is what the getter returns.
                            DataBuffer = new byte[DCSPacketLen];
                            StopModeSendPacket.Command = (byte)Cmd;
                            if (SendCounter == 1)
                            {
                                BuildInStopModePacket_DCS((byte)START_SIGN);
                            }
                            else
                            {
                                BuildInStopModePacket_DCS((byte)NEXT_SIGN);
                            }
                        }

                        // Runs for every device in this mode, including DCS after its frame is
                        // built, so RahmenID and Command always match the current Cmd.
                        StopModeSendPacket.RahmenID = RID;
                        StopModeSendPacket.Command = (byte)Cmd;

                        // Callers must handle null for an unknown device in this mode.
                        if (Device == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                        {
                            return null;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                        {
                            DataBuffer = new byte[CompactPacketLen];
                            // Compact and EncoderBox frames always start with 0 rather than
                            // START_SIGN or NEXT_SIGN.
                            BuildInStopModePacket((byte)0);
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                        {
                            DataBuffer = new byte[ModularPacketLen];
                            // Modular-family frames carry START_SIGN on block 1 and NEXT_SIGN on
                            // later blocks, so SendCounter must be set before reading Data.
                            if (SendCounter == 1)
                            {
                                BuildInStopModePacket((byte)START_SIGN);
                            }
                            else
                            {
                                BuildInStopModePacket((byte)NEXT_SIGN);
                            }
                        }
                    }

                    else if (Mode == DynEnums.ValueOf("Send_Mode.TCP_NonStop", DeviceId))
                    {
                        if (Device == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                        {
                            // Run-mode frame: ID, command and four value bytes.
                            DataBuffer = new byte[6];
                            // Recomputed from the shared interval on every read: 10000 + 10000 =
                            // 20000 by default.
                            TCPNonStopValue = (uint)(Command_Timeout_Interval + 10000);
                            BuildInRunModeTCPPacket();
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                        {
                            // EncoderBox sends a full 32-byte stop-mode frame in this mode, led by
                            // KommunikationsID.
                            DataBuffer = new byte[CompactPacketLen];
                            StopModeSendPacket.Command = (byte)Cmd;
                            BuildInStopModePacket(KommunikationsID);
                        }
                    }

                    else if (Mode == DynEnums.ValueOf("Send_Mode.TCP_InStop", DeviceId))
                    {

                        // TCP in-stop frames carry KommunikationsID as their first byte, where the
                        // serial frames use a sign byte.
                        StopModeSendPacket.RahmenID = RID;
                        StopModeSendPacket.Command = (byte)Cmd;

                        if (Device == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
                        {
                            return null;
                        }
                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                        {
                            DataBuffer = new byte[CompactPacketLen];
                        }

                        else if (Device == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) || Device == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                        {
                            DataBuffer = new byte[ModularPacketLen];
                        }
                        // Builds into the buffer chosen above; the 32- and 140-byte buffers match
                        // the 26- and 134-byte payloads from DataBufferLength.
                        BuildInStopModePacket(KommunikationsID);
                    }
                    // For a mode not matched above, DataBuffer is whatever an earlier read left
                    // there.
                    return DataBuffer;
                }
            }
            /// <summary>
            /// Frame layout: [0] the ID or sign byte, [1] SendCounter low byte, [2] TotalBlocks low
            /// byte, [3] command, [4] counter extension, then DataBufferLength payload bytes from
            /// index 5, and the last byte is the XOR of all earlier bytes. DataBuffer must hold
            /// DataBufferLength + 6 bytes and StopModeSendPacket.Data at least DataBufferLength
            /// bytes, or an index exception is thrown.
            /// </summary>
            public Boolean BuildInStopModePacket(byte ID)
            {
                //NW Signal
                DataBuffer[0] = ID;
                // For devices "ID_Dev_SAFEX_C12" and "ID_Dev_SAFEX_C15", the first serial in-stop
                // block sends 0 instead of the counter's low byte; every other case sends the low
                // byte.
                if (Mode == DynEnums.ValueOf("Send_Mode.Serial_InStop", DeviceId) && SendCounter == 1 && (DeviceId == "ID_Dev_SAFEX_C12" || DeviceId == "ID_Dev_SAFEX_C15"))
                {
                    DataBuffer[1] = 0;
                }
                else
                {
                    DataBuffer[1] = GetLowByte((short)SendCounter);
                }
                // Only the low byte of TotalBlocks goes here; its high byte reaches the frame only
                // through the byte-4 nibble.
                DataBuffer[2] = GetLowByte((short)TotalBlocks);
                //Command
                DataBuffer[3] = StopModeSendPacket.Command;
                //und SendePackgetbyteCounterHigh oder Packetzähler bei CanPacket geht Battocate auf 2 oder 3 ....
                byte sendCounterNibble = GetLowNibble((byte)GetHighByte((short)SendCounter));
                // Example: SendCounter 0x0123 and TotalBlocks 0x0205 give high bytes 0x01 and
                // 0x02, so these nibbles are 1 and 2, and the non-CAN byte 4 becomes 0x21, with
                // bytes 1 and 2 at 0x23 and 0x05.
                byte totalBlocksNibble = GetLowNibble((byte)GetHighByte((short)TotalBlocks));
                /* Achtung: Im Gegensatz zum TCP/IP wird doch schon hier den Count (2 Bytes) in einem byte übergeben.
                 * In der folgenden Schleife wird nur das Low-Byte geschrieben.
                 * Der Counter wird nun nicht mehr nur im Low-Byte mit Statuscode aus dem High-Nibble übertragen.
                 * Der Counter kann maximal 0xFF sein, der Statuscode somit nur 0xF-0x8.
                 * Jedoch muss für das Canpacket das HighNibble auch genutzt werden können.
                 */
                if (CANPacket == true)
                {
                    // In CAN mode byte 4 holds the whole high byte of SendCounter, so counters up
                    // to 0xFFFF fit, and TotalBlocks has no high part in the frame. The C12/C15
                    // first-block rule applies here as well.
                    if (Mode == DynEnums.ValueOf("Send_Mode.Serial_InStop", DeviceId) && SendCounter == 1 && (DeviceId == "ID_Dev_SAFEX_C12" || DeviceId == "ID_Dev_SAFEX_C15"))
                        DataBuffer[4] = 0;
                    else
                        DataBuffer[4] = GetHighByte((short)SendCounter);
                }

                else
                {
                    // Low nibble from SendCounter's high byte, high nibble from TotalBlocks' high
                    // byte. The two calls together overwrite all 8 bits, so byte 4's earlier value
                    // does not matter.
                    SetLowNibble(ref DataBuffer[4], sendCounterNibble);
                    SetHighNibble(ref DataBuffer[4], totalBlocksNibble);
                }
                // Copies payload into indices 5 to DataBufferLength + 4; for a 32-byte frame and a
                // 26-byte payload that is 5 to 30, leaving index 31 for the checksum.
                for (int i = 0; i < DataBufferLength; i++)
                    {
                    DataBuffer[i + 5] = StopModeSendPacket.Data[i];
                }

                // The last byte is cleared and then used as the XOR accumulator over every earlier
                // byte. Example: a frame starting 0xC3, 0x01, 0x01, 0x24 with zeros after it gets
                // 0xC3 ^ 0x01 ^ 0x01 ^ 0x24 = 0xE7.
                DataBuffer[DataBuffer.Length - 1] = 0;
                for (int i = 0; i < DataBuffer.Length - 1; i++)
                {
                    DataBuffer[DataBuffer.Length - 1] = (byte)(DataBuffer[DataBuffer.Length - 1] ^ DataBuffer[i]);
                }
                return true;
            }

            /// <summary>
            /// DCS frame builder. Commands 0x13, 0x24 and 0x2a get fixed values in bytes 0 to 2 and
            /// ignore the ID argument; any other command uses the ID, the counter low bytes and the
            /// command, as BuildInStopModePacket does. Byte 4 is never written, so it keeps the 0
            /// of the fresh buffer from the Data getter.
            /// </summary>
            public Boolean BuildInStopModePacket_DCS(byte ID)
            {
                // Fixed header values for these three commands, independent of SendCounter and
                // TotalBlocks.
                if (StopModeSendPacket.Command == 0x13)
                {
                    DataBuffer[0] = NEXT_SIGN;
                    DataBuffer[1] = 79;
                    DataBuffer[2] = 78;
                    DataBuffer[3] = StopModeSendPacket.Command;
                }
                else if (StopModeSendPacket.Command == 0x24)
                {
                    DataBuffer[0] = START_SIGN;
                    DataBuffer[1] = 1;
                    DataBuffer[2] = 1;
                    DataBuffer[3] = StopModeSendPacket.Command;
                }
                else if (StopModeSendPacket.Command == 0x2a)
                {
                    DataBuffer[0] = START_SIGN;
                    DataBuffer[1] = 1;
                    DataBuffer[2] = 1;
                    DataBuffer[3] = StopModeSendPacket.Command;
                }
                else
                {
                    //NW Signal
                    DataBuffer[0] = ID;
                    DataBuffer[1] = GetLowByte((short)SendCounter);
                    DataBuffer[2] = GetLowByte((short)TotalBlocks);
                    //Command
                    DataBuffer[3] = StopModeSendPacket.Command;
                }
                // With DataBufferLength 26 this fills indices 5 to 30 of the 32-byte DCS buffer.
                for (int i = 0; i < DataBufferLength; i++)
                {
                    DataBuffer[i + 5] = StopModeSendPacket.Data[i];
                }

                // Same trailing XOR checksum as BuildInStopModePacket, over bytes 0 to Length - 2.
                DataBuffer[DataBuffer.Length - 1] = 0;
                for (int i = 0; i < DataBuffer.Length - 1; i++)
                {
                    DataBuffer[DataBuffer.Length - 1] = (byte)(DataBuffer[DataBuffer.Length - 1] ^ DataBuffer[i]);
                }
                return true;
            }
            /// <summary>
            /// XORs the first SDBUS_DEVICE_MAX (31) bytes and stores the result at index 31, so the
            /// buffer must hold at least 32 bytes. Example: bytes 0x01, 0x02, 0x04 followed by
            /// zeros give 0x07 at index 31.
            /// </summary>
            public void XorValue(byte[] sendebuffer)
            {
                int i;
                int len;
                byte val;

                len = SDBUS_DEVICE_MAX;
                val = 0;
                for (i = 0; i < len; i++)
                {
                    val ^= sendebuffer[i];
                }
                // Overwrites index 31 without reading it first; only indices 0 to 30 feed the XOR.
                sendebuffer[len] = val;
            }
            /// <summary>
            /// Fills the 6-byte run-mode frame: KommunikationsID, the low byte of Cmd, then four
            /// value bytes. DataBuffer must already hold at least 6 bytes.
            /// </summary>
            public Boolean BuildInRunModeTCPPacket()
            {
                //Command
                DataBuffer[0] = KommunikationsID;
                DataBuffer[1] = (byte)Cmd;

                // DS_SET_BLINK carries the four bytes of RunModeTCPSendPacket.Data; every other
                // command carries TCPNonStopValue.
                if (Cmd == DynEnums.ValueOf("Command_Code.DS_SET_BLINK", DeviceId))
                {
                    for (int i = 0; i < 4; i++)
                    {
                        DataBuffer[2 + i] = RunModeTCPSendPacket.Data[i];
                    }
                }
                else
                {
                    // BitConverter uses the platform's byte order, so on a little-endian machine
                    // 20000 (0x00004E20) is written as 0x20, 0x4E, 0x00, 0x00.
                    byte[] Data = BitConverter.GetBytes(TCPNonStopValue);

                    for (int i = 0; i < 4; i++)
                    {
                        DataBuffer[2 + i] = Data[i];
                    }
                }
                return true;
            }

        }

        /// <summary>
        /// Looks up the acknowledge code for cmdCode in the DynDicts table of the device family.
        /// Unknown device types, and types not listed below, return the Command_Code.Unknown value
        /// without any lookup.
        /// </summary>
        public static int Command_Ack(int cmdCode, int deviceType, string deviceId)
        {
            int result = DynEnums.ValueOf("Command_Code.Unknown", deviceId);
            if (deviceType != DynEnums.ValueOf("Connected_Device_Type.Unknown", deviceId))
            {

                if (deviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", deviceId))
                {
                    result = DynDicts.ValueOf(deviceId, "Command_Ack_DCS", cmdCode);
                }
                else if (deviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", deviceId))
                {
                    result = DynDicts.ValueOf(deviceId, "Command_Ack_Compact", cmdCode);
                }
                else if (deviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", deviceId))
                {
                    result = DynDicts.ValueOf(deviceId, "Command_Ack_Modular", cmdCode);
                }
                else if (deviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", deviceId) || deviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", deviceId) || deviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", deviceId))
                {
                    // Modular200, SCP and EncoderBox share the Command_Ack_SCP table, so a change
                    // to it affects all three families.
                    result = DynDicts.ValueOf(deviceId, "Command_Ack_SCP", cmdCode);
                }

            }
            return result;
        }

        /// <summary>
        /// Uses the same family-to-table routing as Command_Ack and only checks whether cmdCode is
        /// a key, so callers can test before calling Command_Ack. Unknown or unlisted device types
        /// give false.
        /// </summary>
        public static bool ContainsCommand_Ack(int cmdCode, int deviceType, string deviceId)
        {
            bool result = false;
            if (deviceType != DynEnums.ValueOf("Connected_Device_Type.Unknown", deviceId))
            {
                if (deviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", deviceId))
                {
                    result = DynDicts.ContainsKey(deviceId, "Command_Ack_DCS", cmdCode);
                }
                else if (deviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", deviceId))
                {
                    result = DynDicts.ContainsKey(deviceId, "Command_Ack_Compact", cmdCode);
                }
                else if (deviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", deviceId))
                {
                    result = DynDicts.ContainsKey(deviceId, "Command_Ack_Modular", cmdCode);
                }
                else if (deviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", deviceId) || deviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", deviceId) || deviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", deviceId))
                {
                    result = DynDicts.ContainsKey(deviceId, "Command_Ack_SCP", cmdCode);
                }
            }
            return result;
        }
        /// <summary>
        /// Keeps dst's high nibble and puts src's low nibble below it: dst 0xA5 and src 0x3C give
        /// 0xAC. src's high nibble is discarded.
        /// </summary>
        private static void SetLowNibble(ref byte dst, byte src)
        {
            dst = (byte)(dst & 0xf0);
            src = (byte)(src & 0x0f);
            dst = (byte)(dst | src);
        }
        /// <summary>
        /// Keeps dst's low nibble and moves src into the high nibble: dst 0xA5 and src 0x03 give
        /// 0x35. src is not masked, but the byte cast drops anything shifted past bit 7, so src
        /// 0x13 also gives 0x35.
        /// </summary>
        private static void SetHighNibble(ref byte dst, byte src)
        {
            dst = (byte)(dst & 0x0F);
            dst = (byte)(dst | (byte)(src << 4));
        }
        /// <summary>
        /// Returns the low 4 bits, 0xA5 gives 0x05.
        /// </summary>
        private static byte GetLowNibble(byte val)
        {
            return (byte)(val & 0x0F);
        }
        /// <summary>
        /// Returns the high 4 bits shifted down, 0xA5 gives 0x0A.
        /// </summary>
        private static byte GetHighNibbl(byte val)
        {
            return (byte)((val & 0xF0) >> 4);
        }

        /// <summary>
        /// Low 8 bits of a 16-bit value: 0x0123 gives 0x23.
        /// </summary>
        private static byte GetLowByte(short val)
        {
            return (byte)(val & 0xFF);
        }
        /// <summary>
        /// High 8 bits of a 16-bit value: 0x0123 gives 0x01. A negative short is sign-extended
        /// before the mask, but 0xFF00 still picks out its high byte, so (short)0x8001 gives 0x80.
        /// </summary>
        private static byte GetHighByte(short val)
        {
            return (byte)((val & 0xFF00) >> 8);
        }
    }
}
#pragma warning restore 1591
