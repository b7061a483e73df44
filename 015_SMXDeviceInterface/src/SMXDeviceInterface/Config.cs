using System;
using System.Runtime.InteropServices;
using System.Text;
using ConnectionClassLibrary;

namespace SMXDeviceInterface
{
    /// <summary>
    /// Switches and names of the device interface: the view it shows, the reports it writes, the
    /// features switched by "&lt;exe&gt;.xml" (PreConfig) and the firmware versions that features
    /// need; the interop records of the axis configuration.
    /// </summary>
    public static class Config
    {
        public enum ShowingCase { None, PMT, PMT_Modular, Export, Device, SafePMT, Diagnostics, ExportDialog, Diag = Diagnostics }

        /// <summary>
        /// Result of GetSyncState. The host program's spellings stand beside the ones of this part.
        /// </summary>
        public enum SyncState
        {
            None, Disconnected, NoConfig, ConfigNotSync, ProgramNotSync, Synced, Device_No_Sync,
            No_Config = NoConfig, NoData = NoConfig,
            Config_No_Sync = ConfigNotSync, ConfigTransfered = ConfigNotSync,
            Program_No_Sync = ProgramNotSync, ProgramTransfered = ProgramNotSync,
            Device_Sync = Synced, Synchronized = Synced
        }

        /// <summary>Vendor codes that the hardlock reports.</summary>
        public enum VENDOR { None = 0, ZALLEVIA = 1, EtherNetIP = 2, SCR_PAC = 3, EtherCAT = 4 }

        /// <summary>The languageID values of FastTranslate.</summary>
        public enum Language { English = 0, German = 1, Japanese = 3 }

        public static ShowingCase FormCase = ShowingCase.PMT;

        // Features, switched off or on by PreConfig
        public static bool PDFReport = false;
        public static bool PRFActivate = true;
        public static bool PDFActivate = true;
        public static bool SMFActivate = true;
        public static bool AnalogFunctions = true;
        public static bool FRam_Read = false;
        public static bool CANPacket = false;
        public static bool PMTInfoActivate = true;
        public static bool LockConfigActivate = true;
        public static bool SDDCInfoActivate = false;
        public static bool BlinkDeviceActivate = false;
        public static bool SkipCRCChecks = false;

        // Saving a project: package container, password protection and its password
        public static bool PackageContainer = false;
        public static bool PassProtect = false;
        public static string password = "";

        // Report definition (beside the program) and the name endings of the reports
        public static string ReportDefFile = "\\ReportDef.xml";
        public static string ReportDir = "\\Report\\";
        public static string ValidationReport = "_ValidationReport";
        public static string ExportReport = "_ExportReport";
        public static string PMTReport = "_PMTReport";
        public static string CompleteReport = "_CompleteReport";

        // Dispatch file of the device group, copied from the library by the host program
        public static string DispachXml = null;

        // Lowest firmware versions that support a feature: the firmware of the emulator (1.0.0.0)
        // has them all
        public static ConnectionConfig.Firmware MinPMTSupportVersion_Compact = new ConnectionConfig.Firmware(1, 0, 0, 0);
        public static ConnectionConfig.Firmware MinPMTSupportVersion_Modular = new ConnectionConfig.Firmware(1, 0, 0, 0);
        public static ConnectionConfig.Firmware MinPMTInfoVersion_Compact = new ConnectionConfig.Firmware(1, 0, 0, 0);
        public static ConnectionConfig.Firmware MinPMTInfoVersion_Modular = new ConnectionConfig.Firmware(1, 0, 0, 0);
        public static ConnectionConfig.Firmware MinPRFSMFVersion = new ConnectionConfig.Firmware(1, 0, 0, 0);

        /// <summary>Valid range and default of a parameter, as the range check returns it.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Range_typ
        {
            public double min;
            public double max;
            public double def;
        }

        public const int MAX_ENC_COMBINATIONS = 128;

        [StructLayout(LayoutKind.Sequential)]
        public struct IF_ENC_COMB_RECORD
        {
            public int m_AxisCfgID;
            public int m_EncA;
            public int m_EncB;
        }

        /// <summary>Which encoders (A, B) an axis configuration ID combines.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct IF_ENC_COMB_TABLE
        {
            public int m_NbrOfCombinations;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ENC_COMBINATIONS)]
            public IF_ENC_COMB_RECORD[] m_CombRecords;
        }

        /// <summary>One parameter of an encoder type: its name, whether it is shown, its limits.</summary>
        public struct IF_PARAMETER_RECORD_CSharp
        {
            public string m_pParName;
            public bool m_Visibility;
            public double m_numMin;
            public double m_numMax;
        }

        /// <summary>The parameters of one encoder type.</summary>
        public struct IF_PARAMETER_TABLE_CSharp
        {
            public string m_pEncoderName;
            public IF_PARAMETER_RECORD_CSharp[] m_Records;
        }

        /// <summary>
        /// The parameter table of an encoder type, from the axis configuration library.
        /// </summary>
        public static IF_PARAMETER_TABLE_CSharp GetParamTable(int encoder)
        {
            IF_PARAMETER_TABLE_CSharp table = new IF_PARAMETER_TABLE_CSharp();
            dllAxisCfg.AxisCfgLibrary.ParameterRecord[] records;
            table.m_pEncoderName = dllAxisCfg.AxisCfgLibrary.GetParameterTable(encoder, out records);
            table.m_Records = new IF_PARAMETER_RECORD_CSharp[records.Length];
            for (int i = 0; i < records.Length; i++)
            {
                table.m_Records[i].m_pParName = records[i].Name;
                table.m_Records[i].m_Visibility = records[i].Visible;
                table.m_Records[i].m_numMin = records[i].Min;
                table.m_Records[i].m_numMax = records[i].Max;
            }
            return table;
        }

        /// <summary>The text of a zero-terminated byte string that starts at offset.</summary>
        public static string cstr_to_string(byte[] cstr, int offset)
        {
            int end = offset;
            while (end < cstr.Length && cstr[end] != 0) end++;
            return Encoding.ASCII.GetString(cstr, offset, end - offset);
        }
    }
}
