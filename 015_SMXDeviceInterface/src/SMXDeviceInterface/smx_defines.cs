/*
 * Holds compile-time limits, bit masks, object IDs and small lookup tables for the device
 * parameters. The class has no state and no methods, so every value is read directly by name. Most
 * entries come in MIN/MAX pairs that give an inclusive range, for example SMXAccessData_LEVEL_MIN
 * 0 to SMXAccessData_LEVEL_MAX 3, which allows four access levels. Mode and flag values are single
 * bits meant to be ORed together into a mode word. The arrays are public static and not readonly,
 * so any caller can change their entries.
 */
namespace SMXDeviceInterface
{
    public class smx_defines
    {
        /// <summary>
        /// The same cycle time given in two units; 0.008 s equals 8 ms, so a change to one has to
        /// be made to both.
        /// </summary>
        public const double SMX_ZYKLUSZEIT_SEK = 0.008;        //Taskliste 8 ms
        public const double SMX_ZYKLUSZEIT_MILLISEK = 8;       //Taskliste ms 8 ms

        public const int DEVICE_SMX31 = 0x1081;      // 0x 1080 = SMX31x Fieldbus; 0x08 = SMX31x; 0x01 = Modularer SafeMotionMonitor  0x1081

        #region ID_DEVICE_DEFINES(General)
        /// <summary>
        /// IDs are spaced in hundreds per object group. Some IDs share a value, 1000 here and 7000
        /// for SAFETYBUS and FELDBUS, so those pairs cannot be told apart by value and cannot both
        /// appear as case labels in one switch.
        /// </summary>
        public const int ID_DEVICE_DESCR = 1000;
        public const int ID_ACCESS_DATA = 1000;

        public const int ID_SYSTEM = 1100;
        public const int ID_LINKTABLE = 1200;
        public const int ID_PLC = 1400;
        public const int ID_PLCTIMER = 1500;

        public const int ID_SMX31_TYP = 2100;

        public const int ID_ACHSBG = 3000;	            // Achsbegrenzung

        public const int ID_DIGITAL_TYP = 3100;
        public const int ID_ANALOG_TYP = 3200;
        public const int ID_GEBER_TYP = 3300;
        public const int ID_AXIS_TYP = 3400;
        public const int ID_ADDIERER_TYP = 3500;
        public const int ID_OUTPUT_TYP = 3800;

        public const int ID_AMC = 4000;
        public const int ID_DMC = 4100;
        public const int ID_MSC = 4200;
        public const int ID_ZSC = 4300;
        public const int ID_PSC = 4400;
        public const int ID_EMU = 4500;
        public const int ID_ESS = 4600;
        public const int ID_OLC = 4700;
        public const int ID_ELC = 4800;
        public const int ID_JSS = 4900;
        public const int ID_PDM = 5000;
        public const int ID_PAO = 5100;
        public const int ID_EMU2 = 5200;
        public const int ID_SAFETYBUS = 7000;
        public const int ID_FELDBUS = 7000;
        public const int ID_DIAGNOSE = 8100;
        /// <summary>
        /// Listed last, although its value falls between ID_EMU2 (5200) and ID_SAFETYBUS (7000) in
        /// numeric order.
        /// </summary>
        public const int ID_DEM = 5300;

        #endregion
        #region ACCESS_DATA_DEFINES

        /// <summary>
        /// Check numbers run from 1 to 27 with no gaps.
        /// </summary>
        public const int A_CHECK1 = 1;
        public const int A_CHECK2 = 2;
        public const int A_CHECK3 = 3;
        public const int A_CHECK4 = 4;
        public const int A_CHECK5 = 5;
        public const int A_CHECK6 = 6;
        public const int A_CHECK7 = 7;
        public const int A_CHECK8 = 8;
        public const int A_CHECK9 = 9;
        public const int A_CHECK10 = 10;
        public const int A_CHECK11 = 11;
        public const int A_CHECK12 = 12;
        public const int A_CHECK13 = 13;
        public const int A_CHECK14 = 14;
        public const int A_CHECK15 = 15;
        public const int A_CHECK16 = 16;
        public const int A_CHECK17 = 17;
        public const int A_CHECK18 = 18;
        public const int A_CHECK19 = 19;
        public const int A_CHECK20 = 20;
        public const int A_CHECK21 = 21;
        public const int A_CHECK22 = 22;
        public const int A_CHECK23 = 23;
        public const int A_CHECK24 = 24;

        public const int A_CHECK25 = 25;
        public const int A_CHECK26 = 26;
        public const int A_CHECK27 = 27;

        /// <summary>
        /// One past A_CHECK27, so a range that stops before this value covers all 27 checks.
        /// </summary>
        public const int A_LASTCHECK = 28;

        public const int SMXAccessData_LEVEL_MIN = 0;
        public const int SMXAccessData_LEVEL_MAX = 3;

        public const int A_MAX_ANZ_GEBERTYP = 68;	// 06.05.2010: EMU2 nur Digital

        #endregion
        #region GENERAL_DEFINES

        public const int BIT_GENERAL_FLAG_MAX = 1;
        public const int BITMASKE_POS_AKTIV = 0x01;
        public const int GENERAL_FREE = 0;
        /// <summary>
        /// Stays below the Int16 maximum of 32767; XXX_H_SHORT below is half of this value.
        /// </summary>
        public const int XXX_MAX_SHORT = 32000;

        #endregion
        #region SYSTEM_DEFINES

        public const int LINK_OBJECTNAME_ANZAHL = 8;
        public const int XXX_H_SHORT = 16000;

        #endregion
        #region EMU_DEFINES

        /// <summary>
        /// The smallest pickup and dropout time, 8, equals SMX_ZYKLUSZEIT_MILLISEK; the default of
        /// 20 lies inside both ranges.
        /// </summary>
        public const int EMU_ANZUGSZEIT_MIN = 8;
        public const int EMU_ANZUGSZEIT_MAX = 3000;
        public const int EMU_ANZUGSZEIT_DEF = 20;

        public const int EMU_ABFALLZEIT_MIN = 8;
        public const int EMU_ABFALLZEIT_MAX = 3000;
        public const int EMU_ABFALLZEIT_DEF = 20;

        /// <summary>
        /// The two types share the value 1, so the value alone does not tell them apart.
        /// </summary>
        public const int EMU_TYP_BITRUECK = 1;
        public const int EMU_TYP_BITAKT = 1;
        public const int EMU_BITTEST_SIZE = 16;

        #endregion
        #region EMU2_DEFINES

        /// <summary>
        /// EMU2 allows the range 1 to 220 instead of 8 to 3000 for EMU, with the same default of
        /// 20.
        /// </summary>
        public const int EMU2_ANZUGSZEIT_MIN = 1;
        public const int EMU2_ANZUGSZEIT_MAX = 220;
        public const int EMU2_ANZUGSZEIT_DEF = 20;

        public const int EMU2_ABFALLZEIT_MIN = 1;
        public const int EMU2_ABFALLZEIT_MAX = 220;
        public const int EMU2_ABFALLZEIT_DEF = 20;

        public const int EMU2_TYP_BITRUECK = 1;
        public const int EMU2_TYP_BITAKT = 1;
        public const int EMU2_BITTEST_SIZE = 16;

        #endregion
        #region AMC_DEFINES

        /// <summary>
        /// Inclusive ranges; the hysteresis upper limit of 25 is a quarter of the limit upper bound
        /// of 100.
        /// </summary>
        public const int AMC_LIMITMIN_MIN = 0;
        public const int AMC_LIMITMIN_MAX = 100;

        public const int AMC_LIMITMAX_MIN = 0;
        public const int AMC_LIMITMAX_MAX = 100;

        public const int AMC_LIMITHYST_MIN = 0;
        public const int AMC_LIMITHYST_MAX = 25;

        public const int AMC_QUELLE_MIN = 1;
        public const int AMC_QUELLE_MAX = 5;    //06.10.09: 4 --> 5

        //0 NEG; 1 POS; 2INV
        public const int AMC_GENERAL_FLAG_MAX = 3;


        public const int AMC_MODE2 = 0x2;
        /// <summary>
        /// Mode 2 uses ten times the factor of mode 1, 10 against 1.
        /// </summary>
        public const int AMC_FAKTOR_MODE1 = 1;
        public const int AMC_FAKTOR_MODE2 = 10;

        #endregion
        #region PSC_DEFINES

        public const int PSC_MODE_MIN = 0;
        /// <summary>
        /// 511 is 0x1FF, the nine lowest bits set, so every bit below 0x200 is allowed. The named
        /// bits are 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40 and 0x100, and 0x80 has no name here.
        /// For example, speed plus position is 0x01 | 0x04 = 0x05.
        /// </summary>
        public const int PSC_MODE_MAX = 511;        //12.10.09:
        //255 -->> PSC_MODE_DIR = 8, PSC_MODE_INTFILTER = 256 NEU !!;
        //127 -->> PSC_MODE_ELC_AKTIV = 16, PSC_MODE_OLC_AKTIV = 32,PSC_MODE_ELC_INV_AKTIV = 64 NEU!!

        public const int PSC_MODE_SPEED = 0x01;
        public const int PSC_MODE_BESCHL = 0x02;
        public const int PSC_MODE_RICHTUNG = 0x08;
        public const int PSC_MODE_POSITION = 0x04;
        public const int PSC_MODE_ELC_AKTIV = 0x10;          //12.10.09:
        public const int PSC_MODE_OLC_AKTIV = 0x20;          //12.10.09:
        public const int PSC_MODE_ELC_INV_AKTIV = 0x40;		// Kundenspezifisch!!!

        public const int PSC_DIRECTION_MIN = 0;
        public const int PSC_DIRECTION_MAX = 1;

        /// <summary>
        /// Bit 8, the highest bit covered by PSC_MODE_MAX.
        /// </summary>
        public const int PSC_MODE_INTFILTER = 0x100;

        #endregion
        #region ESS_DEFINES

        public const int ESS_TYP_MIN = 0;
        public const int ESS_TYP_MAX = 2;

        public const int ESS_TYPCURVE_MIN = 0;
        public const int ESS_TYPCURVE_MAX = 2;


        public const int ESS_SPEEDTOLERANCE_MIN = 0;
        public const int ESS_SPEEDTOLERANCE_MAX = 100;

        public const int ESS_LATENZTIME_MIN = 0;
        public const int ESS_LATENZTIME_MAX = 500;

        public const int ESS_ACC_MAX_MIN = 1;
        /// <summary>
        /// The upper limit 16000 equals XXX_H_SHORT.
        /// </summary>
        public const int ESS_ACC_MAX_MAX = 16000;


        public const int ESS_ACC_MAX_DIFF_MIN = 1;
        public const int ESS_ACC_MAX_DIFF_MAX = 1250;

        //Bitmaske für TYP CURVE-Einträge eines Achsbefehls

        public const int ESS_MODESCURVE = 0x2;       //12.10.09: 03. --> 02.

        /// <summary>
        /// Indexed by the axis kind; entry 0 is a placeholder. Kind 1 maps to 0, and kinds 2 and 3
        /// map to 1, so any kind that includes position gives 1.
        /// </summary>
        public static ushort[] ESS_ACHSZUORDNUNG =
			{	
				    0,	    // Dummy
				    0,	    // Achse=Speed
				    1,	    // Achse=Position
				    1       	// Achse=Speed & Position
                };


        #endregion
        #region ELC_DEFINES

        public const int ELC_TYPCURVE_MIN = 0;
        public const int ELC_TYPCURVE_MAX = 2;

        public const int ELC_LATENZTIME_MIN = 0;
        public const int ELC_LATENZTIME_MAX = 500;

        public const int ELC_MODESCURVE = 0x2;

        /// <summary>
        /// Two entries, index 0 gives 0 and index 1 gives 1, so the lookup returns its own index;
        /// the ZSC, DMC and JSS tables below have the same contents.
        /// </summary>
        public static ushort[] ELC_ACHSZUORDNUNG =		//08.12.09:
			{	//EXACT  --> ^ DELAY_CURVE
				    0,      // Speed
				    1,      // Position
                };


        #endregion
        #region OLC_DEFINES 

        public const int OLC_DIRECTION_MIN = 0;
        public const int OLC_DIRECTION_MAX = 1;

        public const int OLC_ACTIVATION_SOURCE_MIN = 1;
        public const int OLC_ACTIVATION_SOURCE_MAX = 2;

        public const int OLC_TYPCURVE_MIN = 0;
        public const int OLC_TYPCURVE_MAX = 2;

        public const int OLC_LATENZTIME_MIN = 0;
        public const int OLC_LATENZTIME_MAX = 500;

        public const int OLC_MODE_VAL_MAX = 0x01;

        public const int OLC_MODESCURVE = 0x2;

        #endregion
        #region ZSC_DEFINES

        /// <summary>
        /// Single bits 0x1, 0x2 and 0x4; ZSC_MODE_MAX 4095 allows the lowest 12 bits.
        /// </summary>
        public const int ZSC_BITMASKE_GESCHW = 0x1;
        public const int ZSC_BITMASKE_ACC = 0x2;
        public const int ZSC_BITMASKE_POS = 0x4;

        public const int ZSC_MODE_MIN = 0;
        public const int ZSC_MODE_MAX = 4095;		// = 0xFFF


        public static ushort[] ZSC_ACHSZUORDNUNG =		//08.12.09:
			{	//EXACT  --> ^ DELAY_CURVE
				    0,      // Speed
				    1,      // Position
                };

        #endregion

        #region MSC_DEFINES

        public const int MSC_BITPOSMAX = 2;

        public const int MSC_MODE_MIN = 0;
        public const int MSC_MODE_MAX = 4095;

        /// <summary>
        /// 64 is 0x40, inside the 12-bit range that MSC_MODE_MAX allows.
        /// </summary>
        public const int MSC_MODE_INTFILTER = 64;

        #endregion
        #region DMC_DEFINES

        public const int DMC_LIMIT_DEF = 10;

        public const int DMC_BITPOSMAX = 1;
        public const int DMC_BITMASKE_GESCHW = 0x1;
        public const int DMC_BITMASKE_POS = 0x2;

        /// <summary>
        /// Both lengths equal the entry count of the matching arrays below, which hold two entries
        /// each; a change to an array needs a change to its length.
        /// </summary>
        public const int DMC_ACTIVATION_LENGTH = 2;
        public const int DMC_DIRECTION_LENGTH = 2;

        public const int DMC_BITTEST_SIZE = 16;


        public static ushort[] A_DMCActivation_TYP =
			{	
				    1,	        // verboten: Motion
				    2       	// verboten: No-Motion
                };

        public static ushort[] A_DMCDirection_TYP =
			{	
				    0,	    // verboten: V1
				    1       	// verboten: V2
                };

        public static ushort[] DMC_ACHSZUORDNUNG =		//08.12.09:
			{	//EXACT  --> ^ DELAY_CURVE
				    0,      // Speed
				    1,      // Position
                };

        #endregion
        #region JSS_DEFINES

        /// <summary>
        /// These lengths match the two-entry JSS arrays below.
        /// </summary>
        public const int JSS_ACTIVATION_LENGTH = 2;
        public const int JSS_DIRECTION_LENGTH = 2;

        public static ushort[] A_JSSActivation_TYP =
			{	
				    1,	        // verboten: Motion
				    2       	// verboten: No-Motion
                };

        public static ushort[] A_JSSDirection_TYP =
			{	
				    0,	    // verboten: V1
				    1       	// verboten: V2
                };

        public static ushort[] JSS_ACHSZUORDNUNG =		//08.12.09:
			{	//EXACT  --> ^ DELAY_CURVE
				    0,      // Speed
				    1,      // Position
                };

        #endregion

        #region SMX31_DEFINES

        /// <summary>
        /// Equals the six entries of A_SMX31_EA_Def_TYP; adding or removing a type code requires
        /// changing this value as well.
        /// </summary>
        public const int SMX31_EA_DEF_LENGTH = 6;

        public static ushort[] A_SMX31_EA_Def_TYP =
			{	
				    1,	        // 1:  2 x AIN (+/- 10V)
				    2,       	// 2:  4 x AIN (+/- 10V)
				    3,       	// 3: 16 x AIN (0...20mA)
				    4,       	// 4:  1 x AIN (+/- 10V) + 8 x AIN (0...20mA)
				    12,       	// 12: 4 x AIN (+/- 10V oder 0...20mA) oder 16 x AIN (0...20mA) oder 1 x AIN (+/- 10V) + 8 x AIN (0...20mA)
				    13       	// 13: 12 x AIN (+/- 10V)
                };

        public const int SMX31_SERIALNUMBER_MAX = 999999;
        public const int SMX31_LOGADR_MAX = 2;

        #endregion

        #region PLC_DEFINES

        public const int PLC_LEN = 800;		// ex: 767  08.12.09: 

        #endregion

        #region PLCTIMER_DEFINES

        public const int PLC_TIMER_MIN = 0;
        /// <summary>
        /// Three hours in milliseconds, 3 * 3600 * 1000 = 10,800,000. This is below 0x10000000, so
        /// a timer value never reaches the mode bits.
        /// </summary>
        public const int PLC_TIMER_MAX = (3 * 3600 * 1000);//10800000

        /// <summary>
        /// The mask covers bits 28 to 30. PLCTIMER_MODE1 is the lowest bit of this mask, so (value
        /// &amp; mask) &gt;&gt; 28 gives 1 for mode 1, and MAX_ANZAHL_MODE_PLCTIMER limits the
        /// number of modes to 3.
        /// </summary>
        public const int MASKE_PLCTIMER_MODE = unchecked((int)0x70000000);
        public const int PLCTIMER_MODE1 = 0x10000000;
        public const int MAX_ANZAHL_MODE_PLCTIMER = 3;

        public const int MAX_BITCOUNT_PLCTIMER = 1;
        #endregion

        #region PLC_DEFINES

        /// <summary>
        /// Opcodes range from 0 to 32 inclusive, 33 values in all.
        /// </summary>
        public const int PLC_OPCODE_MIN = 0;
        public const int PLC_OPCODE_MAX = 32;

        #endregion

        #region PDM_DEFINES

        public const int PDM_BITPOSMAX = 1;

        #endregion

        #region PD_DEFINES
        public const int PD_BITTEST_SIZE = 8;

        #endregion

        #region ABSCHALT_DEFINES

        public const int ABSCHALT_TYP_EMU_MAX = 1;
        /// <summary>
        /// 65535 is the largest value an unsigned 16-bit field can hold; for MSC, 15 fits in 4
        /// bits.
        /// </summary>
        public const int ABSCHALT_TYP_PSC_MAX = 65535;
        public const int ABSCHALT_TYP_ESS_MAX = 3;
        public const int ABSCHALT_TYP_ELC_MAX = 1;
        public const int ABSCHALT_TYP_OLC_MAX = 1;
        public const int ABSCHALT_TYP_ZSC_MAX = 1;
        public const int ABSCHALT_TYP_MSC_MAX = 15;
        public const int ABSCHALT_TYP_DMC_MAX = 1;
        public const int ABSCHALT_TYP_AMC_MAX = 1;
        public const int ABSCHALT_TYP_JSS_MAX = 1;


        #endregion

        #region OUTPUT_DEFINES

        public const int OUTPUT_TYP_RESET = 7;
        /// <summary>
        /// A single bit, 0x2000 = 8192.
        /// </summary>
        public const int OUTPUT_TYP_OUTDEF = 0x2000;

        #endregion
        #region ID_DIGITAL_INDEF_DEFINES
        public const int DIGITAL_INDEF_MIN = 1;
        public const int DIGITAL_INDEF_MAX = 4;

        #endregion
        #region SMX31BBG_RESET_ALARM_DEFINES

        public const int DIGITAL_RESET_ALARM_MIN = 0;
        /// <summary>
        /// 16382 + 1 = 16383 = 0x3FFF, the 14 lowest bits, which matches RESET_BITTEST_SIZE.
        /// </summary>
        public const int DIGITAL_RESET_ALARM_MAX = 16382 + 1;   // Änderung XD 030804: Freies Resetbit hinzugefügt, XD nur noch 16382

        public const int RESET_BITTEST_SIZE = 14; // war 13 
        public const int RESET_BITPOSMAX = 1;

        #endregion

        #region ADDIERER_DEFINES

        public const int ADDIERER_K_MIN = 0;
        public const int ADDIERER_K_MAX = 1000;


        #endregion

        #region AIN_DEFINES

        /// <summary>
        /// Input minimum and maximum share the symmetric range -10000 to 10000.
        /// </summary>
        public const int AIN_INMIN_MIN = (-10000);
        public const int AIN_INMIN_MAX = 10000;

        public const int AIN_INMAX_MIN = (-10000);
        public const int AIN_INMAX_MAX = 10000;

        public const int AIN_USCHWELLE_MAX = 100;
        public const int AIN_USCHWELLE_MIN = 0;

        /// <summary>
        /// Filter settings on both sides range from 1 to 8 inclusive.
        /// </summary>
        public const int AIN_FILTERIN_MIN = 1;
        public const int AIN_FILTERIN_MAX = 8;

        public const int AIN_FILTEROUT_MIN = 1;
        public const int AIN_FILTEROUT_MAX = 8;

        #endregion
    }
}
