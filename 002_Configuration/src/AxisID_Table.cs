/*
 * Defines a fixed lookup table of axis configuration records, one per configuration ID. Each
 * record describes two encoder channels, A and B, by encoder type, pulse multiplier and direction
 * flag. It also carries a disabled mask, a device type, a safety category, default linear and
 * rotary modes and an axis mask. The table is a public static array built once when the class is
 * first used, and every reader shares that one instance. Because the IDs are sparse, a record is
 * found by comparing its id field, not by using the ID as an array index.
 */
using System;
namespace Configuration
{
    // ****************************************** AXIS_ID_Cfg.cs ***************************************
    // Description    : -- класс, определяющий :
    //                                           1. Число осей управления и соответсвующих им датчиков                
    // *************************************************************************************************************************   
    public static class AxisID_Table
    {
        /// <summary>
        /// Holds 36 records in ascending id order with no duplicate ids, and each inline marker
        /// matches its record's id. The gaps at 4, 7 and 11 to 15 make position and id diverge
        /// after index 3. For example, index 4 holds id 5 and the last index, 35, holds id 70, so
        /// indexing by ID would return the wrong record or run past the end. Across every row
        /// defaultModeLinear is 2, defaultModeRotate is 0, safetyCategory is 3 or 4 and axisMask is
        /// 1 or 3.
        /// </summary>
        public static AXISCFGRECORD_TYP[] safePLC_AxisCfgIdTable = new[]{
                /*0*/ new AXISCFGRECORD_TYP{ id = 0, typEncoderA = EncCfg.ENCTYP.eNC, impulsMultiplierA = 1, isDir_EncA_Enabled = false, typEncoderB = EncCfg.ENCTYP.eNC , impulsMultiplierB = 1, isDir_EncB_Enabled = false, dissabledMask = 1048447, dvcTyp = 32620604, safetyCategory = 4, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0 ,axisMask = 3},
                /*1*/ new AXISCFGRECORD_TYP{ id = 1, typEncoderA = EncCfg.ENCTYP.eIncr, impulsMultiplierA = 4, isDir_EncA_Enabled = false, typEncoderB = EncCfg.ENCTYP.eNC, impulsMultiplierB = 4, isDir_EncB_Enabled = false, dissabledMask = 260, dvcTyp = 32571432, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0 , axisMask = 3},
                /*2*/ new AXISCFGRECORD_TYP{ id = 2, typEncoderA = EncCfg.ENCTYP.eSinCos, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eNC, impulsMultiplierB = 4, isDir_EncB_Enabled = false, dissabledMask = 260, dvcTyp = 32571432, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0 , axisMask = 3},
                /*3*/ new AXISCFGRECORD_TYP{ id = 3, typEncoderA = EncCfg.ENCTYP.eIncr, impulsMultiplierA = 2, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.ePs1Cnt, impulsMultiplierB = 1, isDir_EncB_Enabled = false, dissabledMask = 4390, dvcTyp = 28377128, safetyCategory = 4, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0 , axisMask = 3},
                /*5*/ new AXISCFGRECORD_TYP{ id = 5, typEncoderA = EncCfg.ENCTYP.eIncr, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.ePs2Cnt90, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 32571432, safetyCategory = 4, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0 , axisMask = 1},
                /*6*/ new AXISCFGRECORD_TYP{ id = 6, typEncoderA = EncCfg.ENCTYP.eSinCos, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.ePs2Cnt90, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 32571432, safetyCategory = 4, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0 , axisMask = 1},
                /*8*/ new AXISCFGRECORD_TYP{ id = 8, typEncoderA = EncCfg.ENCTYP.eSSI, impulsMultiplierA = 1, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.ePs2Cnt90, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 0, dvcTyp = 32571432, safetyCategory = 4, positionProcessingEnabled = true, SingleTurnEnabled = true, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 1},
                /*9*/ new AXISCFGRECORD_TYP{ id = 9, typEncoderA = EncCfg.ENCTYP.ePs1CntEs, impulsMultiplierA = 1, isDir_EncA_Enabled = false, typEncoderB = EncCfg.ENCTYP.ePs1CntEs, impulsMultiplierB = 1, isDir_EncB_Enabled = false, dissabledMask = 1048870, dvcTyp = 28377128, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 1},
                /*10*/ new AXISCFGRECORD_TYP{ id = 10, typEncoderA = EncCfg.ENCTYP.ePs2Cnt90, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.ePs2Cnt90, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 65576, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 1},

                /*16*/ new AXISCFGRECORD_TYP{ id = 16, typEncoderA = EncCfg.ENCTYP.eResolv_EX, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eNC, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 32505856, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },

                /*32*/ new AXISCFGRECORD_TYP{ id = 32, typEncoderA = EncCfg.ENCTYP.eIncr, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eIncr, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 49168, safetyCategory = 4, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 1 },
                /*33*/ new AXISCFGRECORD_TYP{ id = 33, typEncoderA = EncCfg.ENCTYP.eSinCos, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eIncr, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 49168, safetyCategory = 4, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 1 },
                /*34*/ new AXISCFGRECORD_TYP{ id = 34, typEncoderA = EncCfg.ENCTYP.eSinCos, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eSinCos, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 49168, safetyCategory = 4, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 1 },
                /*35*/ new AXISCFGRECORD_TYP{ id = 35, typEncoderA = EncCfg.ENCTYP.eIncr, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eSSI, impulsMultiplierB = 1, isDir_EncB_Enabled = true, dissabledMask = 0, dvcTyp = 49168, safetyCategory = 4, positionProcessingEnabled = true, SingleTurnEnabled = true, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 1 },
                /*36*/ new AXISCFGRECORD_TYP{ id = 36, typEncoderA = EncCfg.ENCTYP.eSinCos, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eSSI, impulsMultiplierB = 1, isDir_EncB_Enabled = true, dissabledMask = 0, dvcTyp = 49168, safetyCategory = 4, positionProcessingEnabled = true, SingleTurnEnabled = true, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 1 },
                /*37*/ new AXISCFGRECORD_TYP{ id = 37, typEncoderA = EncCfg.ENCTYP.eSSI, impulsMultiplierA = 1, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eSSI, impulsMultiplierB = 1, isDir_EncB_Enabled = true, dissabledMask = 0, dvcTyp = 49168, safetyCategory = 4, positionProcessingEnabled = true, SingleTurnEnabled = true, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 1 },

                /*51*/ new AXISCFGRECORD_TYP{ id = 51, typEncoderA = EncCfg.ENCTYP.eIncr, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eIncr_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 32505856, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*52*/ new AXISCFGRECORD_TYP{ id = 52, typEncoderA = EncCfg.ENCTYP.eSinCos, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eIncr_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 32505856, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*53*/ new AXISCFGRECORD_TYP{ id = 53, typEncoderA = EncCfg.ENCTYP.eHtl_EX, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eNC, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 28311552, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*54*/ new AXISCFGRECORD_TYP{ id = 54, typEncoderA = EncCfg.ENCTYP.eIncr, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eHtl_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 32505856, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*55*/ new AXISCFGRECORD_TYP{ id = 55, typEncoderA = EncCfg.ENCTYP.eSinCos, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eHtl_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 32505856, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*56*/ new AXISCFGRECORD_TYP{ id = 56, typEncoderA = EncCfg.ENCTYP.eSSI, impulsMultiplierA = 1, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eHtl_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = false, dissabledMask = 0, dvcTyp = 32505856, safetyCategory = 3, positionProcessingEnabled = true, SingleTurnEnabled = true, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*57*/ new AXISCFGRECORD_TYP{ id = 57, typEncoderA = EncCfg.ENCTYP.ePs2Cnt90, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eResolv_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = false, dissabledMask = 260, dvcTyp = 13631488, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*58*/ new AXISCFGRECORD_TYP{ id = 58, typEncoderA = EncCfg.ENCTYP.eIncr, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eResolv_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = false, dissabledMask = 260, dvcTyp = 32505856, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*59*/ new AXISCFGRECORD_TYP{ id = 59, typEncoderA = EncCfg.ENCTYP.eSinCos, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eResolv_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 260, dvcTyp = 28311552, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*60*/ new AXISCFGRECORD_TYP{ id = 60, typEncoderA = EncCfg.ENCTYP.eSSI, impulsMultiplierA = 1, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eResolv_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 0, dvcTyp = 28311552, safetyCategory = 3, positionProcessingEnabled = true, SingleTurnEnabled = true, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*61*/ new AXISCFGRECORD_TYP{ id = 61, typEncoderA = EncCfg.ENCTYP.eSinCos_EX, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eNC, impulsMultiplierB = 4, isDir_EncB_Enabled = false, dissabledMask = 260, dvcTyp = 28311552, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*62*/ new AXISCFGRECORD_TYP{ id = 62, typEncoderA = EncCfg.ENCTYP.eIncr, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eSinCos_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = false, dissabledMask = 260, dvcTyp = 28311552, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*63*/ new AXISCFGRECORD_TYP{ id = 63, typEncoderA = EncCfg.ENCTYP.eSSI, impulsMultiplierA = 1, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eSinCos_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = false, dissabledMask = 0, dvcTyp = 32505856, safetyCategory = 3, positionProcessingEnabled = true, SingleTurnEnabled = true, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },

                /*64*/ new AXISCFGRECORD_TYP{ id = 64, typEncoderA = EncCfg.ENCTYP.ePs2Cnt90, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eSSI_EX, impulsMultiplierB = 1, isDir_EncB_Enabled = false, dissabledMask = 0, dvcTyp = 28311552, safetyCategory = 3, positionProcessingEnabled = true, SingleTurnEnabled = true, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*65*/ new AXISCFGRECORD_TYP{ id = 65, typEncoderA = EncCfg.ENCTYP.eIncr, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eSSI_EX, impulsMultiplierB = 1, isDir_EncB_Enabled = false, dissabledMask = 0, dvcTyp = 28311552, safetyCategory = 3, positionProcessingEnabled = true, SingleTurnEnabled = true, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*66*/ new AXISCFGRECORD_TYP{ id = 66, typEncoderA = EncCfg.ENCTYP.eSinCos, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eSSI_EX, impulsMultiplierB = 1, isDir_EncB_Enabled = false, dissabledMask = 0, dvcTyp = 28311552, safetyCategory = 3, positionProcessingEnabled = true, SingleTurnEnabled = true, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*67*/ new AXISCFGRECORD_TYP{ id = 67, typEncoderA = EncCfg.ENCTYP.eSSI, impulsMultiplierA = 1, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eSSI_EX, impulsMultiplierB = 1, isDir_EncB_Enabled = false, dissabledMask = 0, dvcTyp = 32505856, safetyCategory = 3, positionProcessingEnabled = true, SingleTurnEnabled = true, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },

                /*68*/ new AXISCFGRECORD_TYP{ id = 68, typEncoderA = EncCfg.ENCTYP.eSinCos, impulsMultiplierA = 4, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eSinCos, impulsMultiplierB = 4, isDir_EncB_Enabled = false, dissabledMask = 260, dvcTyp = 0x400000, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*69*/ new AXISCFGRECORD_TYP{ id = 69, typEncoderA = EncCfg.ENCTYP.eSSI, impulsMultiplierA = 1, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eIncr_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = false, dissabledMask = 0, dvcTyp = 0x400000, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },
                /*70*/ new AXISCFGRECORD_TYP{ id = 70, typEncoderA = EncCfg.ENCTYP.eSSI, impulsMultiplierA = 1, isDir_EncA_Enabled = true, typEncoderB = EncCfg.ENCTYP.eSinCos_EX, impulsMultiplierB = 4, isDir_EncB_Enabled = true, dissabledMask = 0, dvcTyp = 0x400000, safetyCategory = 3, positionProcessingEnabled = false, SingleTurnEnabled = false, defaultModeLinear = 2, defaultModeRotate = 0, axisMask = 3 },           
        };
        
        /// <summary>
        /// A value type, so reading an element into a local copies it, and edits to that copy leave
        /// the table unchanged. Assigning a field through the array element itself changes the
        /// shared record that every other reader sees. There is no constructor, so a field left out
        /// of an initializer keeps its default of 0 or false. Every row in the table sets all
        /// fifteen fields.
        /// </summary>
        public struct AXISCFGRECORD_TYP
        {
            /// <summary>
            /// Key that identifies the record; the table keeps it unique and ascending, and it is
            /// independent of the record's array position.
            /// </summary>
            public int id;
            /// <summary>
            /// Encoder type on channel A, taken from EncCfg.ENCTYP; only entry 0 uses eNC here, and
            /// every other row names a different type.
            /// </summary>
            public EncCfg.ENCTYP typEncoderA;
            /// <summary>
            /// Pulse multiplier for channel A, with table values of 1, 2 or 4. The value 1 goes
            /// with the SSI-type and ePs1CntEs channels and with entry 0, 2 occurs only for id 3,
            /// and every other row uses 4.
            /// </summary>
            public short impulsMultiplierA;
            /// <summary>
            /// Direction flag for channel A: true in most rows and false only for ids 0, 1 and 9.
            /// </summary>
            public Boolean isDir_EncA_Enabled;
            /// <summary>
            /// Encoder type on channel B; it is eNC for ids 0, 1, 2, 16, 53 and 61, and only entry
            /// 0 has eNC on both channels.
            /// </summary>
            public EncCfg.ENCTYP typEncoderB;
            /// <summary>
            /// Pulse multiplier for channel B. The value 1 goes with the SSI_EX, SSI, ePs1Cnt and
            /// ePs1CntEs channels and with entry 0. Rows whose channel B is eNC still carry 4,
            /// except entry 0.
            /// </summary>
            public short impulsMultiplierB;
            /// <summary>
            /// Direction flag for channel B, set independently of channel A's flag; for example,
            /// ids 56 to 58 set A to true and B to false.
            /// </summary>
            public Boolean isDir_EncB_Enabled;
            /// <summary>
            /// Bit mask kept as an unsigned 32-bit value. It is 0 in exactly the rows that have an
            /// SSI or SSI_EX channel (ids 8, 35 to 37, 56, 60, 63 to 67, 69 and 70) and non-zero in
            /// all others. The most common non-zero value is 260.
            /// </summary>
            public UInt32 dissabledMask;
            /// <summary>
            /// Unsigned 32-bit value, written in decimal for most rows and as hexadecimal 0x400000
            /// for ids 68 to 70; only the numeric value matters, not the notation. Several rows
            /// share a value, for example 49168 for every id from 32 to 37.
            /// </summary>
            public UInt32 dvcTyp;
            /// <summary>
            /// Is 3 or 4 in every row: every id from 32 to 37 uses 4, and every id from 51 to 70
            /// uses 3.
            /// </summary>
            public int safetyCategory;
            /// <summary>
            /// True only in rows with an SSI or SSI_EX channel, but not in all of them: ids 69 and
            /// 70 have an SSI channel A and keep this false.
            /// </summary>
            public bool positionProcessingEnabled;
            /// <summary>
            /// Equals positionProcessingEnabled in every row of the table, so a new row that sets
            /// one without the other would be the first to break that pairing.
            /// </summary>
            public bool SingleTurnEnabled;
            /// <summary>
            /// Is 2 in every row, just as defaultModeRotate below is 0 in every row; no row varies
            /// either value.
            /// </summary>
            public short defaultModeLinear;
            public short defaultModeRotate;
            /// <summary>
            /// Either 1 or 3: it is 3 for ids 0 to 3, 16 and 51 to 70, and 1 for ids 5 to 10 and 32
            /// to 37. In binary, 3 sets bits 0 and 1, while 1 sets only bit 0.
            /// </summary>
            public UInt32 axisMask;
        } // AXISCFGRECORD_TYP
    } // class AxisID_Table
} // namespace Configuration
