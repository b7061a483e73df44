/*
 * Holds the fixed names and numbers shared across the application: command-line argument keys,
 * library object type strings, reserved dynamic property ids and prefixes, property-path
 * fragments, geometry and timing defaults, and default text styling. Three helpers sort a library
 * object type string into peripheral, functional-block or stored-object categories by substring
 * matching. Because of this, type names with extra words still land in a category, and two short
 * names need exact comparison. The list and array getters near the end build a new instance on
 * every read, so callers never share one.
 */
namespace SafePLC.Core
{
    using SafePLC.MVVM.ViewModel.Document;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Static holder that is never instantiated; its static readonly and writable static fields are
    /// initialised by the runtime before they are first used.
    /// </summary>
    public static class Constants
    {

        // command line things
        public static string ProgramDataFolderName = "SafePLC2";
        /// <summary>
        /// Argument keys are writable static fields rather than const, so code that uses them reads
        /// the current value at run time instead of a compiled-in copy.
        /// </summary>
        public static string CommandLineArgXML = "xmlPath";
        public static string CommandLineArgSPL = "spl2Path";
        public static string CommandLineArgLORRITORFolder = "lorritorDirectory";
        public static string CommandLineArgIp = "ip";
        public static string CommandLineArgPassword = "password";
        public static string CommandLineRecording = "recording";
        public static string CommandLineSchema = "schema";
        public static string CommandLineDevice = "device";
        public static string CommandLineAxis = "axis";
        public static string CommandLineRecordingPath = "recordingPath";

        /// <summary>
        /// assembly name of example service component implementation
        /// </summary>
        public static string CommandLineRPCcom = "/com";
        /// <summary>
        /// IP address for example service component server.
        /// </summary>
        public static string CommandLineRPCaddr = "/addr";

        // used to check if LibraryObjectId refers to peripheral type
        public const string LibLogType_Compact = "Compact";
        /// <summary>
        /// These type strings are matched mostly by substring in IsPeripheral, IsFunctionalBlock
        /// and IsStoredObject below. Changing a value can silently move library types between those
        /// categories.
        /// </summary>
        public const string LibLogType_Modular = "Modular";
        public const string LibLogType_MasterDevice = "MasterDevice";
        public const string LibLogType_SlaveDevice = "SlaveDevice";
        public const string LibLogType_ComplexDevice = "ComplexDevice";
        public const string LibLogType_SlaveDeviceIO = "SlaveDeviceIO";
        public const string LibLogType_SlaveDeviceAxis = "SlaveDeviceAxis";
        public const string LibLogType_SlaveDeviceDecentralIO = "SlaveDeviceDecentralIO";
        public const string LibLogType_SlaveDeviceDecentralAxis = "SlaveDeviceDecentralAxis";
        public const string LibLogType_SlaveDeviceNetworkInterface = "SlaveDeviceNetworkInterface";
        /// <summary>
        /// IsPeripheral tests for this word as a substring, so InputPeripheral, OutputPeripheral,
        /// EncoderPeripheral and SDBusGroupPeripheral all count as peripherals without being named
        /// in the helper.
        /// </summary>
        public const string LibLogType_Peripheral = "Peripheral";
        public const string LibLogType_InputPeripheral = "InputPeripheral";
        public const string LibLogType_OutputPeripheral = "OutputPeripheral";
        public const string LibLogType_EncoderPeripheral = "EncoderPeripheral";
        /// <summary>
        /// The value is EncoderCombination, without the word Peripheral, which is why IsPeripheral
        /// has to test it as a separate substring.
        /// </summary>
        public const string LibLogType_EncoderCombinationPeripheral = "EncoderCombination";
        public const string LibLogType_SDBusGroupPeripheral = "SDBusGroupPeripheral";
        /// <summary>
        /// ProfileBlock also lacks Peripheral and is added to IsPeripheral on its own. It does not
        /// contain LogicalBlock, so IsFunctionalBlock does not claim it.
        /// </summary>
        public const string LibLogType_ProfileBlock = "ProfileBlock";

        // used to check if LibraryObjectId refers to functional block
        public const string LibLogType_TerminalIn = "TerminalIn";
        public const string LibLogType_TerminalOut = "TerminalOut";
        public const string LibLogType_LogicalBlock = "LogicalBlock";
        public const string LibLogType_SafeMonitoringBlock = "SafeMonitoringBlock";
        public const string LibLogType_MutingFunction = "MutingFunction";
        public const string LibLogType_TimerBlock = "TimerBlock";

        /// <summary>
        /// Axis and Group are compared with == in IsFunctionalBlock, not Contains, because they are
        /// substrings of other types. SlaveDeviceAxis, SlaveDeviceDecentralAxis, GroupInput,
        /// StoredGroup and SDBusGroupPeripheral each contain one of them.
        /// </summary>
        public const string LibLogType_Axis = "Axis";
        public const string LibLogType_Group = "Group";

        public const string LibLogType_GroupInput = "GroupInput";
        public const string LibLogType_GroupOutput = "GroupOutput";

        public const string LibLogType_AnalogAdder = "AnalogAdder";

        public const string LibLogType_FunctionalInput = "FunctionalInput";
        public const string LibLogType_FunctionalOutput = "FunctionalOutput";
        public const string LibLogType_SafeMonitoringChild= "SafeMonitoringChild";

        public const string LibLogType_Network = "Network";
        public const string LibLogType_SDBusElement = "SDBusElement";
        public const string LibLogType_LogicalTitle = "LogicalTitle";

        /// <summary>
        /// StoredUserGroup does not contain StoredGroup, and StoredUserProfile does not contain
        /// StoredProfile, because User sits in the middle; that is why IsStoredObject lists all
        /// four.
        /// </summary>
        public const string LibLogType_StoredGroup = "StoredGroup";
        public const string LibLogType_StoredUserGroup = "StoredUserGroup";
        public const string LibLogType_StoredProfile = "StoredProfile";
        public const string LibLogType_StoredUserProfile = "StoredUserProfile";
        
        /// <summary>
        /// Returns true when logType contains Peripheral, EncoderCombination or ProfileBlock
        /// anywhere. For example, InputPeripheral passes the first test, while
        /// SlaveDeviceNetworkInterface fails all three and returns false. string.Contains is
        /// ordinal and case-sensitive, and a null logType throws NullReferenceException at the
        /// first call.
        /// </summary>
        public static bool IsPeripheral(string logType)
        {
            return logType.Contains(LibLogType_Peripheral) || logType.Contains(LibLogType_EncoderCombinationPeripheral) || logType.Contains(LibLogType_ProfileBlock);
        }

        /// <summary>
        /// Mixes substring tests with two exact comparisons. Trace: SlaveDeviceAxis contains Axis
        /// but is not equal to it and holds none of the other substrings, so the result is false.
        /// GroupInput fails == Group but passes the GroupInput substring test, so the result is
        /// true. Nothing here excludes peripherals, so a string could satisfy both this and
        /// IsPeripheral.
        /// </summary>
        public static bool IsFunctionalBlock(string logType)
        {
            return logType.Contains(LibLogType_TerminalIn) || logType.Contains(LibLogType_TerminalOut) || logType.Contains(LibLogType_LogicalBlock) || logType.Contains(LibLogType_SafeMonitoringBlock) || logType.Contains(LibLogType_MutingFunction) || logType.Contains(LibLogType_TimerBlock)
                || logType == LibLogType_Axis || logType == LibLogType_Group || logType.Contains(LibLogType_GroupInput) || logType.Contains(LibLogType_GroupOutput) || logType.Contains(LibLogType_AnalogAdder) 
                || logType.Contains(LibLogType_FunctionalInput) || logType.Contains(LibLogType_FunctionalOutput) || logType.Contains(LibLogType_SafeMonitoringChild);
        }

        /// <summary>
        /// True when logType contains any of the four stored-object names. Only substrings are
        /// checked, so longer names that embed one also match, and a null argument throws as in the
        /// other helpers.
        /// </summary>
        public static bool IsStoredObject(string logType)
        {
            return logType.Contains(LibLogType_StoredGroup) || logType.Contains(LibLogType_StoredUserGroup) ||
                   logType.Contains(LibLogType_StoredProfile) || logType.Contains(LibLogType_StoredUserProfile);
        }

        //object IDs for reserved peripherals and other library objects
        //defined in xml.
        public const string LibraryObjectID_BaseConnector = "ID_Base_Connector";
        /// <summary>
        /// The BaseConnector id above is a prefix of this id and of the terminal connector id
        /// below. A StartsWith test on it therefore matches all three, and only an exact comparison
        /// separates them.
        /// </summary>
        public const string LibraryObjectID_BaseConnector_With_Label = "ID_Base_Connector_With_Label";
        public const string LibraryObjectID_TerminalConnector = "ID_Base_Connector_Terminal";

        public const string LibraryObjectID_ConnectionEnd = "IDE_ConnectionEnd";

        public const string LibraryObjectID_MasterToMasterNetwork = "ID_Network_Master_To_Master";

        //postfixes

        public const string DynProperty_WithUnitPostfix = "_WITH_UNIT";
        /// <summary>
        /// The length and last letter describe the _WITH_UNIT string above, which has ten
        /// characters ending in T. Each suffix below carries the same triple. Nothing derives them,
        /// so the number and letter must be changed together with the string.
        /// </summary>
        public const int DynProperty_WithUnitPostfixLength = 10;
        public const char DynProperty_WithUnitPostfixLastLetter = 'T';

        public const string DynProperty_WithValueValidationPostfix = "_VALUE_VALIDATION";
        /// <summary>
        /// _VALUE_VALIDATION counts 1 + 5 + 1 + 10 = 17 characters and ends in N.
        /// </summary>
        public const int DynProperty_WithValueValidationPostfixLength = 17;
        public const char DynProperty_WithValueValidationPostfixLastLetter = 'N';

        public const string DynProperty_WithTooltipPostfix = "_TOOLTIP";
        /// <summary>
        /// _TOOLTIP has 8 characters ending in P, and _VALUES below has 7 ending in S.
        /// </summary>
        public const int DynProperty_WithTooltipPostfixLength = 8;
        public const char DynProperty_WithTooltipPostfixLastLetter = 'P';

        public const string DynProperty_WithValuesPostfix = "_VALUES";
        public const int DynProperty_WithValuesPostfixLength = 7;
        public const char DynProperty_WithValuesPostfixLastLetter = 'S';

        //reserved properties Ids
        public const string DynPropertyID_Height = "IDP_Height";
        public const string DynPropertyID_Width = "IDP_Width";

        public const string DynPropertyID_Padding_Left = "IDP_Padding_Left";
        public const string DynPropertyID_Padding_Top = "IDP_Padding_Top";
        public const string DynPropertyID_Padding_Right = "IDP_Padding_Right";
        public const string DynPropertyID_Padding_Bottom = "IDP_Padding_Bottom";


        public const string DynPropertyID_Fixed_Position = "IDP_Fixed_Position";
        public const string DynPropertyID_Comment = "IDP_Comment";

        public const string DynPropertyID_ConnectorInpOut = "IDP_BaseConnector_Inp_Out";
        public const string DynPropertyID_ConnectorType = "IDP_BaseConnector_Type";
        public const string DynPropertyID_ConnectorId = "IDP_Connector_Id";
        public const string DynPropertyID_VisualConnectorName = "IDP_Visual_Connector_Name";

        public const string DynPropertyID_AssemblyCode_FC = "IDP_AssemblyCode_FC";
        /// <summary>
        /// IDP_AssemblyCode is a prefix of both neighbouring ids, IDP_AssemblyCode_FC and
        /// IDP_AssemblyCode_For_Sorting_Blocks, so only exact comparison tells the three apart.
        /// </summary>
        public const string DynPropertyID_AssemblyCode = "IDP_AssemblyCode";
        public const string DynPropertyID_AssemblyCode_For_Sorting_Blocks = "IDP_AssemblyCode_For_Sorting_Blocks";

        // adresa do PLC
        public const string DynPropertyID_SymbolAddress = "IDP_Symbol_Address";
        public const string DynPropertyID_Preset_SymbolAddress = "IDP_Preset_Symbol_Address";

        public const string DynPropertyID_ValidOnlyIfConnected = "IDP_ValidOnlyIfConnected";

        public const string DynPropertyID_LogicalConnectorId = "IDP_Logical_Connector_Id";
        public const string DynPropertyID_IsInactive = "IDP_IsInactive";

        public const string DynPropertyID_Local_Network_Enabled = "IDP_Local_Network_Enabled";
        public const string DynPropertyID_FastChannel_Enabled = "IDP_FastChannel_Enabled";

        public const string DynPropertyID_TerminalIn = "IDP_TerminalIn";

        public const string DynPropertyID_LogicalDeviceAddress = "IDP_LogDevAddr";
        
        public const string DynPropertyID_LogicalECatAddress = "IDP_ECatAddress";

        public const string DynPropertyID_LogicalSMMCMasterAddress = "IDP_LogSMMCMasterAddr";

        public const string DynPropertyID_Nr_Of_Axis = "IDP_Nr_Of_Axis";

        public const string DynPropertyID_MyTerminalOutLibId = "IDP_My_TerminalOut_LibId";
        public const string DynPropertyID_ConnectedElementName = "IDP_Connected_Element_Name";
        /// <summary>
        /// IDP_Connected_Label, two lines below, is a prefix of this IDP_Connected_LabelText value,
        /// so the two ids are distinct only under exact comparison.
        /// </summary>
        public const string DynPropertyID_ConnectedLabelText = "IDP_Connected_LabelText";
        public const string DynPropertyID_ConnectedConnectorId = "IDP_Connected_Connector_Id";
        public const string DynPropertyID_ConnectedSignal_Label = "IDP_Connected_Signal_Label";
        public const string DynPropertyID_ConnectedLabel = "IDP_Connected_Label";

        public const string DynPropertyID_TypeOfSignal = "IDP_Type_Of_Signal";
        public const string DynPropertyID_EncoderIndex = "IDP_EncoderIndex";
        public const string DynPropertyID_ConnectorOrientation = "IDP_Connector_Orientation";

        public const string DynPropertyId_InputOutput = "IDP_Input_Output";

        public const string DynPropertyId_IsCircleVisible = "IDP_Is_Circle_Visible";
        public const string IDP_Is_Label_Visible = "IDP_Is_Label_Visible";

        public const string DynPropertyID_Text = "IDP_Text";
        
        //some property used for certain types of peripherals to group bool properties
        public const string DynPropertyID_emptyPropertyStringInsteadVoluntaryProperty = "IDP_empty_property_string_instead_voluntary_property";

        /// <summary>
        /// IDP_Start_Test is a prefix of IDP_Start_Test_Symbol_Address on the next line.
        /// </summary>
        public const string DynPropertyID_Start_Test = "IDP_Start_Test";
        public const string DynPropertyID_Start_Test_Symbol_Address = "IDP_Start_Test_Symbol_Address";
        /// <summary>
        /// IDP_OutputSymbolAddress is likewise a prefix of IDP_OutputSymbolAddressIndex below it.
        /// </summary>
        public const string DynPropertyID_OutputSymbolAddress = "IDP_OutputSymbolAddress";
        public const string DynPropertyID_OutputSymbolAddressIndex = "IDP_OutputSymbolAddressIndex";

        public const string DynPropertyID_ConfigDefinitionFile = "IDP_ConfigDefinitionFile";
        public const string DynPropertyID_OpCodeDefinitionFile = "IDP_OpCodeDefinitionFile";
        public const string DynPropertyID_FcCodeDefinitionFile = "IDP_FcCodeDefinitionFile";
        public const string DynPropertyID_LORRITORDefinitionFile = "IDP_LORRITORDefinitionFile";

        public const string DynPropertyID_Group_EAA0_1_EAA0_6 = "IDP_Group_EAA0_1_EAA0_6";
        public const string DynPropertyID_Group_EAA0_7_EAA0_10 = "IDP_Group_EAA0_7_EAA0_10";

        public const string DynPropertyID_Group_EAA1_1_EAA1_2 = "IDP_Group_EAA1_1_EAA1_2";
        public const string DynPropertyID_Group_EAA1_1_EAA1_6 = "IDP_Group_EAA1_1_EAA1_6";
        public const string DynPropertyID_Group_EAA1_7_EAA1_8 = "IDP_Group_EAA1_7_EAA1_8";
        public const string DynPropertyID_Group_EAA1_7_EAA1_10 = "IDP_Group_EAA1_7_EAA1_10";
        public const string DynPropertyID_BlockType = "IDP_BlockType";
        /// <summary>
        /// Holds the same string as DynPropertyID_ConnectorOrientation, so both names address one
        /// property. Changing one value without the other would split them into two keys.
        /// </summary>
        public const string DynPropertyID_TerminalInOut_Connector_Orientation = "IDP_Connector_Orientation";

        public const string DynPropertyID_NetworkName = "IDP_Network_Name";

        public const string DynPropertyID_Label = "IDP_Label";

        //used to set priority of resource slot
        public const string DynPropertyID_Resource_Prefix = "RESOURCE_";

        //used to set element type which can take resource slot owner role
        public const string DynPropertyID_Resource_Owner_Prefix = "RESOURCEOWNER_";

        //used to mark that element is using given resource type
        public const string DynPropertyID_Used_Resource_Prefix = "USED_RESOURCE_";
        /// <summary>
        /// The resource prefixes above end in an underscore, so RESOURCE_ is not a prefix of
        /// RESOURCEOWNER_, and USED_RESOURCE_ starts with a different word. Under StartsWith the
        /// three resource kinds therefore stay distinct. The two prefixes here follow the same
        /// trailing-underscore form.
        /// </summary>
        public const string DynPropertyID_EncoderCombinationsAxis_Prefix = "ENCODER_COMBINATIONS_AXIS_";
        public const string DynPropertyID_EMUSignals_Prefix = "EMU_SIGNALS_";
        /// <summary>
        /// Unlike the two prefixes above it, this is a complete id with the usual IDP_ start.
        /// </summary>
        public const string DynPropertyID_AxisAndDeviceForEncoderComb = "IDP_AXIS_AND_DEVICE_FOR_ENCODER_COMB";

        public const string DynPropertyID_AxisCount = "IDP_Axis_Count";

        public const string DynPropertyID_DeviceId = "IDP_Device_Id";
        /// <summary>
        /// The value IDP_Device_Var is a prefix of IDP_Device_Variant on the next line, so these
        /// ids differ only under exact comparison.
        /// </summary>
        public const string DynPropertyID_DeviceSubId = "IDP_Device_Var";
        public const string DynPropertyID_DeviceVariant = "IDP_Device_Variant";   // set at HW selection
        public const string DynPropertyID_DeviceConfigId = "IDP_DeviceConfigId";
        public const string DynPropertyID_AxisIndex = "IDP_AxisIndex";
        public const string DynPropertyID_Pulse_DeviceId = "IDP_Pulse_DeviceId";
        /// <summary>
        /// Named for SD bus elements, but the stored id is IDP_Slave_Address.
        /// </summary>
        public const string DynPropertyID_SDBusElementAddress = "IDP_Slave_Address";
        public const string DynPropertyID_SDBusElementAddressesMin = "IDP_Element_Addresses_Min";
        public const string DynPropertyID_SDBusElementAddressesMax = "IDP_Element_Addresses_Max";
        public const string DynPropertyID_SDBusElementsCountInGroup = "IDP_Elements_Count_In_Group";
        public const string DynPropertyID_SDBusElementsCountTotal = "IDP_Elements_Count_Total";

        /// <summary>
        /// special device that requires extended process image (f.e. GDI)
        /// </summary>
        public const string DynPropertyID_SupportsExtendedProcessImage = "IDP_Supports_Extended_Process_Image";
        /// <summary>
        /// special device that requires extended SCA (f.e. GDI or GDO)
        /// </summary>
        public const string DynPropertyID_SupportsExtendedSCA = "IDP_Supports_Extended_SCA";

        public const string DynPropertyIDP_Connection_DeviceAddress = "IDP_Connection_DeviceAddress";

        public const string DynProperty_ID_Signal_Label = "IDP_Signal_Label";

        public const string DynProperty_ID_HighActive = "IDP_HighActive";

        public const string DynPropertyID_Desc_Prefix = "IDP_DESC_";
        /// <summary>
        /// IDP_DESC_LOCK_ begins with IDP_DESC_ from the line above. Any lock id also passes a
        /// StartsWith check on the plain description prefix, so a check for the lock prefix has to
        /// come first to tell them apart.
        /// </summary>
        public const string DynPropertyID_Desc_Lock_Prefix = "IDP_DESC_LOCK_";

        public const string DynPropertyID_Drop_To_Functional_Scheme_Blocked = "IDP_Is_Drop_To_Functional_Scheme_Blocked";
        public const string DynPropertyID_Is_Drop_To_FastChannel_Scheme_Blocked = "IDP_Is_Drop_To_FastChannel_Scheme_Blocked";

        public const string DynPropertyID_RangeCheckerDll = "IDP_RangeCheckerDll";

        public const string DynPropertyID_DiagnosisId = "IDP_Diagnosis_Id";

        public const string DynPropertyID_Device_Series = "IDP_Device_Series";
        public const string DynPropertyID_Project_Series = "IDP_Project_Series";

        public const string DynPropertyID_OpCodeInstructionCount = "IDP_OpCodeInstructionCount";
        public const string DynPropertyID_MXAddressesCount = "IDP_MXAddressesCount";

        /// <summary>
        /// A postfix, meant to come after an id rather than before it like the prefixes above.
        /// </summary>
        public const string DynPropertyID_Active_Users_Postfix = "_Active_Users";

        // Array children properties
        public const string ChildrenArrayOrientationProp = "IDP_ChildrenArrayProp_Orientation";
        public const string ChildrenArrayOffsetProp = "IDP_ChildrenArrayProp_Offset";
        public const string ChildrenArrayOrderNumberProp = "IDP_ChildrenArrayProp_OrderNumber";

        // xml attribute tags
        public const string XmlAttribute_LibraryObjectId = "LibraryObjectId";

        // default geometry
        public const double ElementDefaultHeight = 60;
        /// <summary>
        /// Width equals height, giving a 60 by 60 default element; SpaceInNetworkScheme and
        /// SpaceInTerminalScheme build their vectors from these two values.
        /// </summary>
        public const double ElementDefaultWidth = 60;

        public const string OpenDialogString = "OpenDialog";

        public const double ConnectorSize = 7;                   // connector - "tlacitko" na blocich
        public const double ConnectionThumbSize = 10;            // velikost bodiku kam se lze chytnout
        /// <summary>
        /// Evaluates to -5, half of the 10-unit thumb. Shifting a thumb by this amount on both axes
        /// centres it on its point instead of placing its top-left corner there.
        /// </summary>
        public const double ConnectionThumbTranslate = -ConnectionThumbSize / 2;  // count from topleft

        public const double OffsetDistance = 18.5;               // vzdalenost pro odesilani konexi do okoli konektoru
        public const int MagnetPower = 5;                        // sila jakou se konektor "prilepi" na konektor
        public const int Repulse = 0;                            // sila jak "silne" se konektory odpuzuji

        #region Network

        public const double PointMargin = 1.5;                   // vzdalenost pak body a spojnice
        public const double PointSize = 8;                       // velikost bodu
        /// <summary>
        /// 8 + 2 * 1.5 = 11, the point itself plus the margin on each side.
        /// </summary>
        public const double PointActualSize = PointSize + 2 * PointMargin;  // skutecna velikost bodu

        #endregion

        public const double DefaultZoom = 0.75;

        public const double ClickRegion = 3;                     // oblast kolem cary kdy se posouva konec/ bod (mozno si chytnout)
        public const double DoubleClickTimems = 500;             // time in milisec for doubleclick keyboard input

        /// <summary>
        /// Same tolerance that EnumsUtils.CompareDoubles writes as the literal 1e-5. The two are
        /// not linked, so changing one leaves the other unchanged. Epsilon8 is 1000 times tighter.
        /// </summary>
        public const double Epsilon = 1e-5;
        public const double Epsilon8 = 1e-8;

        // TEXT
        public const string TextItemLibraryId = "IDE_Text_All";

        /* begin: text item defaults */
        public static readonly FontWeight TextItemDefaultFontWeight = FontWeights.Normal;
        public const string TextItemDefaultFontFamily = "Segoe UI";       // jediny platny font! (viz Settings v xml jako RichTextBox.FontFamily)
        /// <summary>
        /// FontWeight and Color are structs, which C# does not allow as const, so these defaults
        /// are static readonly. The string and number defaults beside them are const.
        /// </summary>
        public static readonly Color TextItemDefaultFontColor = Colors.Black;
        public static readonly Color TextItemDefaultBackgroundColor = Colors.Transparent;
        public static readonly Color TextItemDefaultBorderColor = Colors.DimGray;
        public const double TextItemDefaultItemBorderThickness = 0;
        /// <summary>
        /// The minimum scaled size of 10 is half the default text size of 20.
        /// </summary>
        public const double TextItemMinScaledFontSize = 10;
        public const double TextItemDefaultFontSize = 20;
        public const int TextItemNamePostfixLength = 20;
        /* end: text item defaults */

        // TITLE
        public static readonly Color TitleItemDefaultBackgroundColor = Colors.White;
        public const double TitleItemDefaultFontSize = 14;

        // FILTERS
        public const string TextFilterParameter = "Text";
        public const string TitleFilterParameter = "Title";

        // FUNCTIONAL SCHEME
        public const string FunctionalOutputFunctionalLibraryId = "IDE_Functional_Output_Functional";

        /// <summary>
        /// Starts with the RESOURCE_ prefix, so any StartsWith test on
        /// DynPropertyID_Resource_Prefix also matches this name.
        /// </summary>
        public const string NonSafeLogicDataOutputResourceName = "RESOURCE_NonSafeLogicDataOutput";

        // WPF elements orders in parent
        public const int DocumentVisualTreeIndex = 0;
        /// <summary>
        /// The visual and logical trees use different child positions, 0 and 1, so one index cannot
        /// stand in for the other.
        /// </summary>
        public const int DocumentLogicalTreeIndex = 1;

        // A minimum length of password
        public static readonly int MinimumLengthOfPassword = 5;

        // Allow encoder combination replace in xml or document
        public static readonly bool AllowEncoderCombReplace = true;

        // Speed of automatic scroll in autoscroll canvas
        public const double BrowserAutoScrollTolerance = 20;
        public const double BrowserAutoScrollOffset = 40;
        
        // Switch violation tabsheet after x miliseconds of movement over violation tabsheet binder.
        public const int SwitchTabSheetAtMovementMiliSec = 500;

        // Maximum lines in DI output window
        public const int MaxDiOutputLines = 100;
        /// <summary>
        /// The application output window keeps up to 500 lines, five times the 100 allowed in the
        /// DI window above.
        /// </summary>
        public const int MaxAppOutputLines = 500;

        public const string TerminalOutNaString = "N/A";

        // property names and property path parts
        public const string PropUseDefaultValue = "UseDefaultValue";
        public const string PropVisible = "Visible";
        public const string PropEnable = "Enable";
        public const string PropInputValidationCloseRange = "InputValidationCloseRange";
        public const string PropInputValidation = "InputValidation";
        public const string PropValueValidation = "ValueValidation";
        public const string PropValidationResult = "ValidationResult";
        public const string PropDefaultValue = "DefaultValue";
        public const string PropMinimum = "Minimum";
        public const string PropMaximum = "Maximum";
        public const string PropUnit = "Unit";
        public const string PropDescription = "Description";
        public const string PropComplexFunction = "ComplexFunction";
        public const string PropAdaptionFunction = "AdaptionFunction";
        /// <summary>
        /// AdaptionFunction and AdaptationFunction are different strings, so each is its own key
        /// and matching one never matches the other.
        /// </summary>
        public const string PropAdaptationFunction = "AdaptationFunction";
        public const string PropMigrationFunction = "MigrationFunction";
        public const string PropFromVersion = "FromVersion";
        public const string PropListedValues = "ListedValues";
        public const string PropRowCount = "RowCount";
        public const string PropColumnCount = "ColumnCount";
        public const string PropObject = "Object";
        /// <summary>
        /// Despite the member name, the value is Cell[, a bracketed path fragment like the ones
        /// that follow.
        /// </summary>
        public const string PropTableValue = "Cell[";
        public const string PropDisplayName = "DisplayName";
        /// <summary>
        /// Entries ending in [ open an indexed path part, and entries ending in . open a nested
        /// member path. They are fragments joined into longer property paths, not whole property
        /// names.
        /// </summary>
        public const string PropPathConnectors = "Connectors[";
        public const string PropPathMyMasterDeviceDot = "MyMasterDevice.";
        public const string PropPathMyAxisDeviceDot = "MyAxisDevice.";
        public const string PropPathMyAxisDot = "MyAxis.";
        public const string PropPathMyMyEncoder1Dot = "MyEncoder1.";
        public const string PropPathMyMyEncoder2Dot = "MyEncoder2.";
        /// <summary>
        /// LogicalParent. and VisualParent. both contain Parent., so a Contains or EndsWith test on
        /// this fragment also matches those two.
        /// </summary>
        public const string PropPathParentDot = "Parent.";
        public const string PropPathLogicalParentDot = "LogicalParent.";
        public const string PropPathVisualParentDot = "VisualParent.";
        public const string PropPathConnectionDot = "Connection.";
        public const string PropPathConnectedBlockBracket = "ConnectedBlock[";
        public const string PropResourceSlotsSquareBracket = "ResourceSlots[";
        public const string PropGlobalResourceAbsoluteFirstSlotIndexBracket = "GlobalResourceAbsoluteFirstSlotIndex[";
        public const string PropGlobalResourceRelativeFirstSlotIndexBracket = "GlobalResourceRelativeFirstSlotIndex[";
        public const string PropGlobalResourceSlotOwnerLogicalMasterAddressBracket = "GlobalResourceSlotOwnerLogicalMasterAddress[";
        /// <summary>
        /// The trailing bracket keeps this fragment apart from
        /// GlobalResourceSlotOwnerLogicalMasterAddress[ above. Without it, a StartsWith test would
        /// match both. The same holds for ResourceSlotCount[ against
        /// ResourceSlotCountForCurrentOwner[, and for ResourceSlotCustomName[ against its ForOwner
        /// form.
        /// </summary>
        public const string PropGlobalResourceSlotOwner = "GlobalResourceSlotOwner[";
        public const string PropResourceSlotCountSquareBracket = "ResourceSlotCount[";
        public const string PropResourceSlotCountForCurrentOwnerBracket = "ResourceSlotCountForCurrentOwner[";
        public const string PropResourceUsedSlotCountSquareBracket = "ResourceUsedSlotCount[";
        public const string PropResourceSlotOwnerSquareBracket = "ResourceSlotOwner[";
        public const string PropResourceSlotUserSquareBracket = "ResourceSlotUser[";
        public const string PropResourceSlotCustomSlotName = "ResourceSlotCustomName[";
        public const string PropResourceSlotCustomSlotNameForOwner = "ResourceSlotCustomNameForOwner[";
        public const string PropChildrenSquareBracket = "Children[";
        public const string PropChildrenArrayChildSquareBracket = "ChildrenArrayChild[";
        public const string PropPathLogicalConnectors = "LogicalConnectors[";
        public const string PropPathFreeLogicalConnectorsCount = "FreeLogicalConnectorsCount[";
        public const string PropLinkedConnectorDot = "LinkedConnector.";
        public const string PropVisualWiringConnectorDot = "VisualWiringConnector.";
        public const string PropEncoderCombination1Dot = "EncoderCombination1.";
        public const string PropEncoderCombination2Dot = "EncoderCombination2.";
        public const string PropDeviceSquareBracket = "Device[";
        public const string PropMastersSquareBracket = "Masters[";
        public const string PropDongleSerialNumber = "DongleSerialNumber";
        public const string PropGlobalNetworkSquareBracket = "GlobalNetwork[";
        public const string PropVisualElementSquareBracket = "VisualElement[";
        public const string PropCurrentObject = "CurrentObject";
        public const string PropCurrentPropertyName = "CurrentPropertyName";
        public const string PropName = "Name";
        public const string AllowToSetPropertyValuesFromCode = "AllowToSetPropertyValuesFromCode";

        /// <summary>
        /// Default names are writable static strings like the argument keys. LibraryZipDefaultName
        /// repeats library with the .splib extension but is not built from LibraryDefaultFileName,
        /// so renaming one leaves the other unchanged.
        /// </summary>
        public static string DocumentDefaultFileName = "default";
        public static string LibraryDefaultFileName = "library";
        public static string LibraryZipDefaultName = "library.splib";

        // Tooltip strings
        public const char DeviceTooltipSeparatorChar = '*';

        // Strings used as keys in CodeParameters dictionary during config validation parsing
        public const string ConfigurationParameter_ConfigurationMgr = "ConfigurationMgr";
        /// <summary>
        /// ConfigurationParameter_MasterDevice below holds the same text as
        /// LibLogType_MasterDevice, but the two are separate constants used for different lookups.
        /// </summary>
        public const string ConfigurationParameter_ConfigurationMapping = "ConfigurationMapping";
        public const string ConfigurationParameter_ConfigurationName = "ConfigurationName";
        public const string ConfigurationParameter_ConfigurationData = "ConfigurationData";
        public const string ConfigurationParameter_ConfigurationDataAreReadOnly = "ConfigurationDataAreReadOnly";
        public const string ConfigurationParameter_MasterDevice = "MasterDevice";
        public const string ConfigurationParameter_PRESET = "PRESET";

        // Strings used as keys in the LibraryConnectorData dictionary during .xml-file library parsing
        public const string WriteExportElementToPeXmlFunctionParameter_XmlDocument = "XmlDocument";
        public const string WriteExportElementToPeXmlFunctionParameter_ParentXmlElement = "ParentXmlElement";

        // Interval (in minutes) for periodic backup of project
        public const int AutoRecoveryMinimumInterval = 1;
        /// <summary>
        /// The backup interval is bounded from 1 minute to 60 minutes, one hour at most.
        /// </summary>
        public const int AutoRecoveryMaximumInterval = 60;

        #region Filters

        /// <summary>
        /// Builds a new list on every read, so a caller can sort or change its copy without
        /// affecting later reads. The five factors run from a quarter to four, each twice the one
        /// before.
        /// </summary>
        public static List<double> GridSizesMultipliers
        {
            get
            {
                return new List<double>
                {
                    0.25,
                    0.5,
                    1,
                    2,
                    4
                };
            }
        }

        /// <summary>
        /// Returns the size of one default element, 60 by 60. The terminal-scheme getter below
        /// yields the same value, but each reads the element defaults separately, so they can
        /// diverge only if edited apart.
        /// </summary>
        public static Vector SpaceInNetworkScheme
        {
            get
            {
                return new Vector(ElementDefaultWidth, ElementDefaultHeight);
            }
        }

        public static Vector SpaceInTerminalScheme
        {
            get
            {
                return new Vector(ElementDefaultWidth, ElementDefaultHeight);
            }
        }
        #endregion

        /// <summary>
        /// Interactions with these visual objects in visual browser will not scroll the visual browser and other scroll viewers
        /// (f.e. browser with functional logic blocks and terminals).
        /// Ctrl + wheeling still works.
        /// </summary>
        public static Type[] BrowserIgnoredVMTypes
        {
            // Creates a new array of six view-model types on each read, so changes one caller
            // makes to its array are not seen by any other caller.
            get
            {
                return new Type[] {
                        typeof(VisualTreeVM),
                        typeof(VisualConnectorVM),
                        typeof(ConnectionManagerVM),
                        typeof(LogicalConnectorVM),
                        typeof(VisualChildItemVM),
                        typeof(VisualTitleItemVM),
                    };
            }
        }


        /// <summary>
        /// Members take the values 0 through 6 in declaration order, TitleItem lowest and TextItem
        /// highest. Inserting or reordering a member shifts the number of every member after it.
        /// </summary>
        internal enum ZIndex
        {
            ZIndex_TitleItem,
            ZIndex_Item_Not_Selected,
            ZIndex_Item_Selected,
            ZIndex_Item_Preview,
            ZIndex_Connection,
            ZIndex_PointItem,
            ZIndex_TextItem
        };
    }
}
