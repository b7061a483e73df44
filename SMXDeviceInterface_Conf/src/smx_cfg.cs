using System;
using System.Runtime.InteropServices;

// Configuration image of the compact device, as it is sent to and read from the device. Every
// structure is sequential with byte packing, so its marshalled size is the sum of its fields.
// SMXTransfer_TYP is the 500-byte file header followed by the 5464-byte payload
// (SMXTransfer_TYP_NoHeader); the SCA-extended payload is 8192 bytes, 8692 with the header.
namespace smx_cfg
{
    /// <summary>
    /// One encoder channel of an axis.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GEBER_TYP
    {
        public short KlassenID;
        public short General_flags;
        public short Modes;
        public short ExtModes;
        public int Normierung_Pos;
        public int Normierung_Speed;
        public short Shiftval_pos;
        public short Shiftval_speed;
        public short DataLength;
        public short FilterTime;
        public int Offset;
        public int Aufloesung;
        public byte StatusLength;
        public byte StatusIdx;
        public byte StatusMaskErr;
        public byte StatusMaskDef;
        public byte Resolv_param;
        public byte DataIdx;
        public byte FrameLength;
        public byte SinCosTol;

        public void Set(ref GEBER_TYP source)
        {
            this = source;
        }
    }

    /// <summary>
    /// One axis with its two encoders.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AXIS_TYP
    {
        public const int GeberCount = 2;

        public ushort KlassenID;
        public ushort General_flags;
        public short Modes;
        public short AxisCfgId;
        public short MaxSpeed;
        public short Abschaltschwelle_Pos;
        public short Abschaltschwelle_Speed;
        public short Einheit;
        public int Messlaenge;
        public int FaktorPos;
        public int FaktorSpeed;
        public byte Mittel_Filter;
        public byte free1;
        public byte free2;
        public byte free3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = GeberCount)]
        public GEBER_TYP[] Geber;

        /// <summary>
        /// Creates the encoder array; a new instance has none.
        /// </summary>
        public void Initialize()
        {
            Geber = new GEBER_TYP[GeberCount];
        }

        /// <summary>
        /// Zeroes every field and keeps an array of zeroed encoders.
        /// </summary>
        public void Clear()
        {
            this = new AXIS_TYP();
            Initialize();
        }

        /// <summary>
        /// Copies all fields of source; the encoders are copied, not shared.
        /// </summary>
        public void Set(ref AXIS_TYP source)
        {
            GEBER_TYP[] geber = source.Geber == null ? null : (GEBER_TYP[])source.Geber.Clone();
            this = source;
            Geber = geber;
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DIGITAL_TYP
    {
        public ushort KlassenID;
        public ushort General_flags;
        public ushort Reset_Alarm;
        public ushort free;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ANALOG_TYP
    {
        public ushort KlassenID;
        public ushort General_flags;
        public short Modes;
        public short free;
        public int Limit_low;
        public int Limit_high;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ADDIERER_TYP
    {
        public ushort KlassenID;
        public ushort General_flags;
        public int K1;
        public int K2;
    }

    /// <summary>
    /// The peripherals of one axis module: digital inputs, analog inputs, adder and two axes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMXConfigPeripherie_TYP
    {
        public const int AnalogCount = 4;
        public const int AddiererCount = 1;
        public const int AxisCount = 2;

        public DIGITAL_TYP Digital;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = AnalogCount)]
        public ANALOG_TYP[] Analog;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = AddiererCount)]
        public ADDIERER_TYP[] Addierer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = AxisCount)]
        public AXIS_TYP[] Axis;

        /// <summary>
        /// Creates all arrays, the encoders of each axis included.
        /// </summary>
        public void Initialize()
        {
            Analog = new ANALOG_TYP[AnalogCount];
            Addierer = new ADDIERER_TYP[AddiererCount];
            Axis = new AXIS_TYP[AxisCount];
            for (int i = 0; i < AxisCount; i++)
                Axis[i].Initialize();
        }

        /// <summary>
        /// Copies all fields of source into arrays of this instance's own.
        /// </summary>
        public void Set(ref SMXConfigPeripherie_TYP source)
        {
            Digital = source.Digital;
            Analog = source.Analog == null ? null : (ANALOG_TYP[])source.Analog.Clone();
            Addierer = source.Addierer == null ? null : (ADDIERER_TYP[])source.Addierer.Clone();
            if (source.Axis == null)
            {
                Axis = null;
                return;
            }
            Axis = new AXIS_TYP[source.Axis.Length];
            for (int i = 0; i < Axis.Length; i++)
                Axis[i].Set(ref source.Axis[i]);
        }
    }

    // Monitoring functions. Axis is the zero-based axis number, Mode and General_flags are bit
    // sets; positions are in position units, speeds in speed units.

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ZSC_TYP
    {
        public ushort General_flags;
        public ushort Mode;
        public byte Axis;
        public byte free;
        public int Limit;
        public int Acc;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MSC_TYP
    {
        public ushort General_flags;
        public ushort Mode;
        public char Axis;
        public byte free;
        public short SpeedMax;
        public short AccMax;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PSC_TYP
    {
        public ushort General_flags;
        public ushort Mode;
        public char Axis;
        public byte Direction;
        public int Minposval;
        public int Maxposval;
        public short Speed;
        public short AccMax;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ESS_TYP
    {
        public ushort General_flags;
        public byte Typ;
        public byte TypCurve;
        public byte Axis;
        public byte free;
        public ushort Latenztime;
        public int SpeedTolerance;
        public int AccMax;
        public int AccDiffMax;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EMU_TYP
    {
        public ushort General_flags;
        public ushort Aktivierung;
        public ushort Rueckmeldung;
        public ushort Anzugszeit;
        public ushort Abfallzeit;
        public ushort free;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DMC_TYP
    {
        public ushort General_flags;
        public ushort Mode;
        public byte Axis;
        public byte Direction;
        public ushort free;
        public int Limit;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ELC_TYP
    {
        public ushort General_flags;
        public byte TypCurve;
        public byte Axis;
        public int PosMin;
        public int PosMax;
        public int AccMax;
        public int AccDiffMax;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JSS_TYP
    {
        public ushort General_flags;
        public byte Axis;
        public byte Direction;
        public byte ActivationSource;
        public byte free;
        public ushort free2;
        public int Limit;
        public int StepMeasure;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct OLC_TYP
    {
        public ushort General_flags;
        public ushort Mode;
        public byte Axis;
        public byte Direction;
        public byte TypCurve;
        public byte free;
        public int Pos;
        public int AccMax;
        public int AccDiffMax;
    }

    /// <summary>
    /// Monitoring functions of the compact device.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMXSupervision_TYP
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public ZSC_TYP[] ZSC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public MSC_TYP[] MSC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public PSC_TYP[] PSC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public ESS_TYP[] ESS;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public EMU_TYP[] EMU;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public DMC_TYP[] DMC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public ELC_TYP[] ELC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public JSS_TYP[] JSS;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public OLC_TYP[] OLC;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMXAchsBG_TYP
    {
        public SMXConfigPeripherie_TYP Peripherie;
        public SMXSupervision_TYP Supervision;
    }

    /// <summary>
    /// Standstill/encoder diagnosis of one axis.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DEM_TYP
    {
        public ushort General_flags;
        public byte Axis;
        public byte free;
        public int Muting_speed;
        public int Muting_hysterese;
    }

    /// <summary>
    /// Presets of the PLC timers; the top four bits of an entry give the timer type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PLC_TIMER_TYP
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public uint[] PLC_Timer;
    }

    /// <summary>
    /// Safe fieldbus: General_flags 1 enables anzahl_input_bit safe inputs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SB_TYP
    {
        public ushort KlassenID;
        public ushort General_flags;
        public byte anzahl_input_bit;
        public byte anzahl_output_bit;
        public ushort free;
    }

    /// <summary>
    /// Non-safe fieldbus inputs: General_flags 1 enables 32 inputs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FI_TYP
    {
        public byte General_flags;
        public byte free;
        public ushort KlassenID;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMX31_TYP
    {
        public ushort KlassenID;
        public ushort General_flags;
        public short SMX31_CRC;
        public ushort Address;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PRF_Cfg_TYP
    {
        public ushort General_flags;
        public ushort PositionTableCRC;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMF_Cfg_TYP
    {
        public ushort General_flags;
        public ushort MatrixCRC;
    }

    /// <summary>
    /// The configuration of the compact device (3456 bytes). In SMXTransfer_TYP, fi.General_flags
    /// stands at byte 1962.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMXConfiguration_TYP
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public SMXAchsBG_TYP[] AchsBG;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public DEM_TYP[] DEM;
        public PLC_TIMER_TYP PLC_Timer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public SMX31_TYP[] SMX31;
        public PRF_Cfg_TYP Prf;
        public SMF_Cfg_TYP Smf;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] free;
        public SB_TYP sb;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 358)]
        public byte[] reserve1;
        public FI_TYP fi;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1990)]
        public byte[] reserve2;
    }

    /// <summary>
    /// The compact configuration with the SCA extension (4952 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMXConfiguration_TYP_SCAex
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public SMXAchsBG_TYP[] AchsBG;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public DEM_TYP[] DEM;
        public PLC_TIMER_TYP PLC_Timer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public SMX31_TYP[] SMX31;
        public PRF_Cfg_TYP Prf;
        public SMF_Cfg_TYP Smf;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] free;
        public SB_TYP sb;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 358)]
        public byte[] reserve1;
        public FI_TYP fi;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3486)]
        public byte[] reserve2;
    }

    /// <summary>
    /// The PLC program of the compact device.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PLC_DATEN_TYP
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2002)]
        public byte[] Data;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PLC_DATEN_SCAex_TYP
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3234)]
        public byte[] Data;
    }

    /// <summary>
    /// The 5464-byte payload: configuration, PLC program and the three CRCs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMXTransfer_TYP_NoHeader
    {
        public SMXConfiguration_TYP Config;
        public PLC_DATEN_TYP PLC_Daten;
        public ushort CRC_Config;
        public ushort CRC_PLC;
        public ushort CRC_Rahmen;
    }

    /// <summary>
    /// The 8192-byte payload of the SCA-extended device.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMXTransfer_TYP_NoHeader_SCAex
    {
        public SMXConfiguration_TYP_SCAex Config;
        public PLC_DATEN_SCAex_TYP PLC_Daten;
        public ushort CRC_Config;
        public ushort CRC_PLC;
        public ushort CRC_Rahmen;
    }

    /// <summary>
    /// The compact image as stored: 500-byte header (table of contents) and the payload.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMXTransfer_TYP
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 500)]
        public byte[] Header;
        public SMXConfiguration_TYP Config;
        public PLC_DATEN_TYP PLC_Daten;
        public ushort CRC_Config;
        public ushort CRC_PLC;
        public ushort CRC_Rahmen;
    }

    /// <summary>
    /// Position table: 2048 X positions and 128 Y positions, of which Used_Pos_X/Y are used.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PRF_PositionTable_Typ
    {
        public ushort General_flags;
        public ushort Used_Pos_X;
        public ushort Used_Pos_Y;
        public ushort free;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public int[] PTableX;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public int[] PTableY;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PRF_Transfer_Typ
    {
        public PRF_PositionTable_Typ PositionTables;
        public ushort CRC_PositionTable;
        public ushort CRC_Frame;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PDF_Table_Typ
    {
        public ushort General_flags;
        public ushort Used_Entries;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public int[] Table;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PDF_Transfer_Typ
    {
        public PDF_Table_Typ PDFTable;
        public ushort CRC_PDFTable;
        public ushort CRC_Frame;
    }

    /// <summary>
    /// Safe matrix: Cellvalue[x * 128 + y] for Anzahl_X columns and Anzahl_Y rows.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class SMF_Transfer_Typ
    {
        public ushort General_flags;
        public ushort Anzahl_X;
        public ushort Anzahl_Y;
        public ushort free;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 128)]
        public byte[] Cellvalue = new byte[128 * 128];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMF_Frame_Typ
    {
        public ushort General_flags;
        public ushort Anzahl_X;
        public ushort Anzahl_Y;
        public ushort free;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 128)]
        public byte[] Cellvalue;
        public ushort CRC_Matrix;
        public ushort CRC_Frame;
    }
}
