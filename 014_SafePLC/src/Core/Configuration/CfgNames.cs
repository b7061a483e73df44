/*
 * Holds fixed string constants grouped into regions, with no logic or state; because each is a C#
 * const, its value is compiled into every using site, so changing one requires rebuilding the code
 * that refers to it.
 */
namespace SafePLC.Core.Configuration
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal and its constants are
    /// reachable only within the same assembly.
    /// </summary>
    class CfgNames
    {
        #region Light wave sensor names

        public const string AchsBG = "AchsBG";
        public const string Axis = "Axis";
        public const string Sensor = "Sensor";
        public const string Addierer = "Addierer";
        public const string Analog = "Analog";

        #endregion

        public const string ConfigNode = "Config";
        public const string Export = "Export";
        public const string Visible = "Visible";
        public const string Structure = "Structure";
        public const string Properties = "Properties";
        public const string Definitions = "Definitions";
        public const string ExportDef = "ExportDef";



        /// <summary>
        /// The value differs from the constant's name, so code matching on this text sees "PMT",
        /// not "BaseStruct".
        /// </summary>
        public const string BaseStruct = "PMT";
        public const string Element = "Element";
        public const string Initial = "Initial";
        public const string Count = "Count";
        public const string IsExpanded = "IsExpanded";
        public const string Removable = "Removable";

        public const string GetId = "GetId";
        public const string IsMultiple = "IsMultiple";

        public const string Title = "Title";
        public const string bytes = "bytes";
        public const string bytesTitle = "Length (Bytes)";
        public const string InsertAfter = "InsertAfter";
        public const string IncOff = "IncOff";

        public const string StructReDef = "StructReDef";

        public const string ForceAfter = "ForceAfter";
        public const string ForceBefore = "ForceBefore";

        #region Configuration property

        public const string ByteOffs = "ByteOffs";
        public const string BitOffs = "BitOffs";
        public const string BitLength = "BitLength";
        public const string DataList = "DataList";
        /// <summary>
        /// The value is "Id" with a lower-case d, so case-sensitive comparisons against "ID" will
        /// not match.
        /// </summary>
        public const string ID = "Id";
        public const string IsReadOnly = "IsReadOnly";
        /// <summary>
        /// Has the same value as Visible, so both constants match the same text; editing one leaves
        /// the other unchanged.
        /// </summary>
        public const string IsVisible = "Visible";
        

        #endregion Configuration property

        public const string HeaderID = "HeaderID";
        public const string Direct = "Direct";

        public const string condition = "condition";

        public const string SpecialName = "SpecialName";
        
        public const string pem = "pem->";

        #region New configuration definition

        public const string Supervision = "Supervision";
        public const string Timer = "Timer";
        public const string Typ = "Typ";

        public const string General_flags = "General_flags";

        #endregion New configuration definition


        /// <summary>
        /// Empty constructor; every member is const, so no instance is needed to read them.
        /// </summary>
        public CfgNames()
        {

        }
    }
}
