using Diagnosis;

namespace SMXDeviceInterface
{
    /// <summary>
    /// What a host hands to Device when it opens the device or export view.
    /// </summary>
    public class StartupParameters
    {
        public string DocName = "";
        public int Device_Type;
        public bool IsLocked;
        public int languageID;
        public int VendorID;
        public FunctionBlockEvent BlockEventHandler;
        public bool ActFunctionBlock;
        public string Xml_DescriptorFile = "";
        public int Data_length;
        public Config.ShowingCase ShowCase = Config.ShowingCase.Device;
        public string DeviceAddress;
        public bool SetDefaults;
        public int DefaultConnection_Media;
        public string DefaultIP = "";
        public string DefaultRPCIP = "";
        public string DefaultRPCDLLPath = "";
        public string DefaultEmulatorDLLPath = "";
        public bool DisableScope;
        public bool DisableDiagnosis;
        public bool DisableDiagnosisEncoders;
    }

    /// <summary>
    /// The start parameters of the host program, with the extended process image, the serial
    /// number and the title of the device.
    /// </summary>
    public class StartupParameters_Ex : StartupParameters
    {
        public bool allowVarConfigSize;
        public bool ExtendedPI;
        public uint DeviceSerial;
        public string DeviceTitle;
    }

    /// <summary>
    /// Start parameters of the binary (export) operation on a compact device.
    /// </summary>
    public class StartupParametersSMXCompact
    {
        public string DocName = "";
        public bool IsLocked;
        public byte languageID;
        public int VendorID;
        public FunctionBlockEvent BlockEventHandler;
        public bool ActFunctionBlock;
    }

    /// <summary>
    /// Start parameters of the binary (export) operation on a modular device.
    /// </summary>
    public class StartupParametersSMXModular : StartupParametersSMXCompact
    {
    }
}
