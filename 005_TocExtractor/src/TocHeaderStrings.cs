namespace TocExtractor {
    /// <summary>
    /// Built-in C header with the structs of the TOC classes that ClassIdToClassName maps. The
    /// firmware header is not part of the sources: PARAM1_TYP and FSoE_Typ declare the members the
    /// code reads and writes (checksum slots, FSoE fields), every other struct its first word.
    /// </summary>
    public static class TocHeaderStrings {
        /// <summary>
        /// This is a verbatim string, so a double quote inside the header has to be written twice.
        /// </summary>
        public const string tocHeader = @"
#define FSOE_APP_PARA_LEN 4
#define FSOE_PROCESS_DEF_LEN 8

typedef struct
{
    unsigned short usClassId;
    unsigned short usVersion;
    unsigned long ulTimestamp;
    unsigned long ulCompilerId;
    unsigned long ulCrc;
} PARAM1_TYP;

typedef struct
{
    unsigned short free;
    unsigned short appparalen;
    unsigned short ApplicationPara[FSOE_APP_PARA_LEN];
} FSOE_SAFEPARA_TYP;

typedef struct
{
    unsigned short LengthIn;
    unsigned short LengthOut;
    unsigned short PAE_Def[FSOE_PROCESS_DEF_LEN];
    unsigned short PAA_Def[FSOE_PROCESS_DEF_LEN];
} FSOE_PDES_TYP;

typedef struct
{
    unsigned short Block_Nr;
    unsigned short Free[2];
    FSOE_SAFEPARA_TYP SafePara;
    unsigned long ulCrc;
    FSOE_PDES_TYP P_Des;
} FSoE_Typ;

typedef struct
{
    unsigned short usFirstWord;
} DEVICEDESCRIPTOR_TYP;

typedef struct
{
    unsigned short usFirstWord;
} DEVICE_EA_TYP;

typedef struct
{
    unsigned short usFirstWord;
} SMX100_BASIS_IO_TYP;

typedef struct
{
    unsigned short usFirstWord;
} DEVICE_Analog_Typ;

typedef struct
{
    unsigned short usFirstWord;
} F_In_Typ;

typedef struct
{
    unsigned short usFirstWord;
} F_Out_Typ;

typedef struct
{
    unsigned short usFirstWord;
} PLC_Timer_Typ;

typedef struct
{
    unsigned short usFirstWord;
} RESTART_BLOCK_Typ;

typedef struct
{
    unsigned short usFirstWord;
} CONFBOOL_BLOCK_Typ;

typedef struct
{
    unsigned short usFirstWord;
} CONF_FLIPFLOP_Typ;

typedef struct
{
    unsigned short usFirstWord;
} SMX100_PLC_TYP;

typedef struct
{
    unsigned short usFirstWord;
} LINKTABLE_Typ;

typedef struct
{
    unsigned short usFirstWord;
} SMX100PARAM2_HEADER_TYP;

typedef struct
{
    unsigned short usFirstWord;
} TKrsConfigData_Header;

typedef struct
{
    unsigned short usFirstWord;
} PSC_TYP;

typedef struct
{
    unsigned short usFirstWord;
} ELC_TYP;

typedef struct
{
    unsigned short usFirstWord;
} OLC_TYP;

typedef struct
{
    unsigned short usFirstWord;
} DMC_TYP;

typedef struct
{
    unsigned short usFirstWord;
} JSS_TYP;

typedef struct
{
    unsigned short usFirstWord;
} ESS_TYP;

typedef struct
{
    unsigned short usFirstWord;
} ZSC_TYP;

typedef struct
{
    unsigned short usFirstWord;
} MSC_TYP;

typedef struct
{
    unsigned short usFirstWord;
} SLA_TYP;

typedef struct
{
    unsigned short usFirstWord;
} SRS_TYP;

typedef struct
{
    unsigned short usFirstWord;
} SRX_TYP;

typedef struct
{
    unsigned short usFirstWord;
} EDM_TYP;

typedef struct
{
    unsigned short usFirstWord;
} FBUS_SLAVE;

typedef struct
{
    unsigned short usFirstWord;
} AXIS_TYP;

typedef struct
{
    unsigned short usFirstWord;
} DEM_TYP;

typedef struct
{
    unsigned short usFirstWord;
} SRA;

typedef struct
{
    unsigned short usFirstWord;
} Robot;

typedef struct
{
    unsigned short usFirstWord;
} SCU_SLAVE_WITH_SAFEDATA;

typedef struct
{
    unsigned short usFirstWord;
} EOS_TYP;

";
    }
}
