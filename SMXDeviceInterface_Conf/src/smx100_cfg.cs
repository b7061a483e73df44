using System;
using System.Runtime.InteropServices;
using smx_cfg;

// Configuration image of the modular device. SMX_PARAM1_TYP is the 500-byte file header followed
// by the parameter block SMX_PARAM1_TYPNoHeader (14848 bytes; the safe-input count byte stands at
// 13814 and the non-safe input switch at 14194 of it); SMX_PARAM2_TYP is the PLC program block.
// The monitoring function records are those of the compact device.
namespace smx100_cfg
{
    /// <summary>
    /// Pack = 1 puts the fields back to back with no padding, so each struct matches the device
    /// bytes exactly; this one is 40 bytes (eight shorts, four ints, eight bytes).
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
    }

    /// <summary>
    /// 112 bytes: 32 bytes of its own fields, then the two 40-byte encoder records.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AXIS_TYP
    {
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
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public GEBER_TYP[] Geber;
    }

    /// <summary>
    /// One axis module; ABG_CRC lies in the first 6 bytes, which its own CRC leaves out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMXAchsbaugruppe_TYP
    {
        public ushort KlassenID;
        public ushort General_flags;
        public ushort ABG_CRC;
        public ushort free;
        public DIGITAL_TYP Digital;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ANALOG_TYP[] Analog;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public ADDIERER_TYP[] Addierer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public AXIS_TYP[] Axis;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMX100PARAM1_HEADER_TYP
    {
        public uint crc_param1;
        public uint length;
        public ushort version;
        public ushort free;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMX100PARAM2_HEADER_TYP
    {
        public uint crc_param2;
        public uint length;
        public ushort version;
        public ushort free;
    }

    /// <summary>
    /// Device record; Cycle_Time is the cycle in milliseconds. The parameter block holds one for
    /// the base device and one per axis group (AchsBG n uses device n + 1).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DEVICE_TYP
    {
        public ushort KlassenID;
        public ushort General_flags;
        public int Cycle_Time;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMX31_TYP
    {
        public ushort KlassenID;
        public ushort General_flags;
        public ushort SMX31_CRC;
        public ushort Address;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMX33_TYP
    {
        public ushort KlassenID;
        public ushort General_flags;
        public short SMX32_CRC;
        public ushort Address;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMXSupervision100_TYP
    {
        /// <summary>
        /// These counts fix each array's size in the image; changing one shifts smx_basis_io and
        /// everything after it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)] public ZSC_TYP[] ZSC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)] public MSC_TYP[] MSC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public PSC_TYP[] PSC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)] public ESS_TYP[] ESS;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)] public DMC_TYP[] DMC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)] public ELC_TYP[] ELC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)] public JSS_TYP[] JSS;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)] public OLC_TYP[] OLC;
    }

    /// <summary>
    /// Base I/O module: reset-alarm input mask and the 16 contactor monitors.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMX100_BASIS_IO_TYP
    {
        public ushort KlassenID;
        public ushort General_flags;
        public ushort Reset_Alarm;
        public ushort free;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public EMU_TYP[] EMU;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PLC_TIMER100_TYP
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public uint[] PLC_Timer;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMX_PARAM1_TYPNoHeader
    {
        /// <summary>
        /// Offsets in this block: a 12-byte header and 7 devices of 8 bytes, so AchsBG starts at 68
        /// (568 in SMX_PARAM1_TYP).
        /// </summary>
        public SMX100PARAM1_HEADER_TYP smx100_param1_Header;
        /// <summary>
        /// When the struct is written out, each ByValArray field must hold exactly SizeConst
        /// elements, or the marshaller throws.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public DEVICE_TYP[] device;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public SMXAchsbaugruppe_TYP[] AchsBG;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public SMX31_TYP[] SMX31;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public SMX33_TYP[] SMX33;
        public SMXSupervision100_TYP Supervision;
        public SMX100_BASIS_IO_TYP smx_basis_io;
        public PLC_TIMER100_TYP PLC_Timer;
        /// <summary>
        /// The reserves pad the block to its fixed 14848 bytes; a record that grows must take its
        /// bytes from a reserve, or sb, fi and everything after them move.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = R1)]
        public byte[] reserve1;
        public SB_TYP sb;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = R2)]
        public byte[] reserve2;
        public FI_TYP fi;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = R3)]
        public byte[] reserve3;

        /// <summary>
        /// Shared with SMX_PARAM1_TYP so both layouts stay identical after its 500-byte header.
        /// </summary>
        internal const int R1 = 8198, R2 = 376, R3 = 650;
    }

    /// <summary>
    /// The stored modular image: 500-byte header and the parameter block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMX_PARAM1_TYP
    {
        /// <summary>
        /// Every field below mirrors SMX_PARAM1_TYPNoHeader in the same order and type, shifted by
        /// 500 bytes; the safe-input count byte is at 14314 here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 500)]
        public byte[] Header;
        public SMX100PARAM1_HEADER_TYP smx100_param1_Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public DEVICE_TYP[] device;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public SMXAchsbaugruppe_TYP[] AchsBG;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public SMX31_TYP[] SMX31;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public SMX33_TYP[] SMX33;
        public SMXSupervision100_TYP Supervision;
        public SMX100_BASIS_IO_TYP smx_basis_io;
        public PLC_TIMER100_TYP PLC_Timer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SMX_PARAM1_TYPNoHeader.R1)]
        public byte[] reserve1;
        public SB_TYP sb;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SMX_PARAM1_TYPNoHeader.R2)]
        public byte[] reserve2;
        public FI_TYP fi;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SMX_PARAM1_TYPNoHeader.R3)]
        public byte[] reserve3;
    }

    /// <summary>
    /// The modular PLC program block (8192 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMX_PARAM2_TYP
    {
        public SMX100PARAM2_HEADER_TYP smx100_param2_Header;
        /// <summary>
        /// The 12-byte header plus 8180 bytes gives the 8192-byte block.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8180)]
        public byte[] PLC_Daten;
    }
}
