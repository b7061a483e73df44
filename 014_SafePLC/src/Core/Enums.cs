/*
 * Shared enumerations for editing modes, element kinds, operators, property kinds, filters, flags
 * and selection.
 */
namespace SafePLC.Core
{
    /// <summary>
    /// Public because the public interfaces IMainVM and ISimpleDialog use it in their members.
    /// </summary>
    public enum ActionModes { None, PanMode, DrawingConnectionMode, PastingMode }

    enum ActionSubModes { None, PanningMode }

    enum BitOperators { None, Set, Add, Remove }

    enum ElementTypes
    {
        NotDefined,
        Element,
        LogicalElement,
        LogicalDevice,
        LogicalTitle,
        VisualChildItem,
        VisualTextItem,
        VisualTitleItem,
        VisualItem,
        ElementGroup,
        VisualConnector,
        Network,
        StoredGroup,
        StoredProfile,
        DiagnosisTab,
        DiagnosisWindow,
        ExportElement
    }

    enum FilterKind { Elements, Others, Unknown }

    /// <summary>
    /// Bit values are combined with |. No member uses 32. DefaultItem is 64|128|256 = 448, and
    /// DefaultChild is 64 alone.
    /// </summary>
    [System.Flags]
    enum Flags : ulong
    {
        None = 0,
        Disabled = 1,
        Read_Only = 2,
        Invisible = 4,
        AcceptsReturn = 8,
        UpdateSourceOnPropChange = 16,
        Selectable = 64,
        Moveable = 128,
        Resizeable = 256,
        DefaultItem = Selectable | Moveable | Resizeable,
        DefaultChild = Selectable,
        NotAlignedToGrid = 512,
        Next = 1024
    }

    enum LogicalDeviceTypeM { Unknown, Master, Slave, Complex }

    enum LogicalOperators { None, AND, OR }

    /// <summary>
    /// Public because IMessageWindowVM.SetActiveOutputType takes it.
    /// </summary>
    public enum MessageWindowOutputType { Application, Compilation, DeviceInterface }

    enum Operators
    {
        None,
        Equal,
        NotEqual,
        Less,
        LessEqual,
        More,
        MoreEqual,
        Add,
        Subtract,
        Contains
    }

    enum Orientation { None, Left, Top, Right, Bottom }

    /// <summary>
    /// Both is 1|2 = 3, so a test for Horizontal or Vertical alone is also true for Both.
    /// </summary>
    [System.Flags]
    enum OrientationFlag
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        Both = Horizontal | Vertical
    }

    enum PropertyType
    {
        PropertyUnknown,
        PropertyBool,
        PropertyEnum,
        PropertyEnumDynamic,
        PropertyEnumDynamicDisplayName,
        PropertyInt,
        PropertyFloat,
        PropertyString,
        PropertyIcon,
        PropertyContent,
        PropertyDialog,
        PropertyTable,
        PropertyTableString,
        PropertyUInt
    }

    enum SelectionModes { Normal, Add, Remove, Reverse }

    enum ValueType { EBool, EEnum, EInt, EFloat, EString, EId }
}
