// Settings of the device interface (window places, language, last report and send choices),
// kept per user.
namespace SMXDeviceInterface.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance serves the whole process. Synchronized wraps it so each read or
        /// write through the indexer takes a lock, which lets more than one thread use these
        /// settings. A read followed by a write of the same setting is still two separate locked
        /// steps, not one.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Callers go through this property. A second new Settings() would hold its own copy of
        /// every value, and saving both copies can leave the file with whichever saved last.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Every property below follows one pattern. UserScoped keeps the value per user, and it
        /// reaches disk only when Save is called on the instance, so changes made without Save are
        /// gone at exit. The default string is parsed into the property type whenever a user has no
        /// stored value, here false.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool D_GotoRUN
        {
            // The indexer key must match the property name exactly. ApplicationSettingsBase builds
            // its list of settings from the property names, so a mismatched key compiles but
            // throws SettingsPropertyNotFoundException at run time. Renaming a property also
            // renames its stored key, so values saved under the old name are no longer read and
            // the default comes back.
            get { return ((bool)(this["D_GotoRUN"])); }
            // Assigning through the indexer raises SettingChanging and then PropertyChanged for
            // this key, so handlers bound to the settings see each assignment.
            set { this["D_GotoRUN"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool D_Lock
        {
            get { return ((bool)(this["D_Lock"])); }
            set { this["D_Lock"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool D_Report
        {
            get { return ((bool)(this["D_Report"])); }
            set { this["D_Report"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool D_SendConfig
        {
            get { return ((bool)(this["D_SendConfig"])); }
            set { this["D_SendConfig"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool D_SendPDF
        {
            get { return ((bool)(this["D_SendPDF"])); }
            set { this["D_SendPDF"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool D_SendPRF
        {
            get { return ((bool)(this["D_SendPRF"])); }
            set { this["D_SendPRF"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool D_SendSMF
        {
            get { return ((bool)(this["D_SendSMF"])); }
            set { this["D_SendSMF"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool E_ExportReport
        {
            get { return ((bool)(this["E_ExportReport"])); }
            set { this["E_ExportReport"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool E_GenerateExport
        {
            get { return ((bool)(this["E_GenerateExport"])); }
            set { this["E_GenerateExport"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool E_Report
        {
            get { return ((bool)(this["E_Report"])); }
            set { this["E_Report"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool E_SendPDF
        {
            get { return ((bool)(this["E_SendPDF"])); }
            set { this["E_SendPDF"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool E_SendPRF
        {
            get { return ((bool)(this["E_SendPRF"])); }
            set { this["E_SendPRF"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool E_SendSMF
        {
            get { return ((bool)(this["E_SendSMF"])); }
            set { this["E_SendSMF"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool E_ValidateSave
        {
            get { return ((bool)(this["E_ValidateSave"])); }
            set { this["E_ValidateSave"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P_Complete
        {
            get { return ((bool)(this["P_Complete"])); }
            set { this["P_Complete"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P_Lock
        {
            get { return ((bool)(this["P_Lock"])); }
            set { this["P_Lock"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P_PMTReport
        {
            get { return ((bool)(this["P_PMTReport"])); }
            set { this["P_PMTReport"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P_Report
        {
            get { return ((bool)(this["P_Report"])); }
            set { this["P_Report"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P_Save
        {
            get { return ((bool)(this["P_Save"])); }
            set { this["P_Save"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P_SendConfig
        {
            get { return ((bool)(this["P_SendConfig"])); }
            set { this["P_SendConfig"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P_SendPDF
        {
            get { return ((bool)(this["P_SendPDF"])); }
            set { this["P_SendPDF"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P_SendPRF
        {
            get { return ((bool)(this["P_SendPRF"])); }
            set { this["P_SendPRF"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P_SendSMF
        {
            get { return ((bool)(this["P_SendSMF"])); }
            set { this["P_SendSMF"] = value; }
        }

        /// <summary>
        /// The unprefixed members and the Device-prefixed members are stored under separate keys.
        /// This holds for top-most, size, position and windows state, so writing one of a pair
        /// never changes the other.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool bTopMost
        {
            get { return ((bool)(this["bTopMost"])); }
            set { this["bTopMost"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DevicebTopMost
        {
            get { return ((bool)(this["DevicebTopMost"])); }
            set { this["DevicebTopMost"] = value; }
        }

        /// <summary>
        /// Report types are plain strings, not an enum, so any text can be stored here. The default
        /// "PDF" is returned as written until a user value exists.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PDF")]
        public string D_ReportType
        {
            get { return ((string)(this["D_ReportType"])); }
            set { this["D_ReportType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PDF")]
        public string E_ExportReportType
        {
            get { return ((string)(this["E_ExportReportType"])); }
            set { this["E_ExportReportType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PDF")]
        public string E_ReportType
        {
            get { return ((string)(this["E_ReportType"])); }
            set { this["E_ReportType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PDF")]
        public string P_PMTReportType
        {
            get { return ((string)(this["P_PMTReportType"])); }
            set { this["P_PMTReportType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PDF")]
        public string P_ReportType
        {
            get { return ((string)(this["P_ReportType"])); }
            set { this["P_ReportType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TrySerial
        {
            get { return ((string)(this["TrySerial"])); }
            set { this["TrySerial"] = value; }
        }

        /// <summary>
        /// Size and position all start at 0 for a user with nothing stored. A left or top of 0 is
        /// also a real screen position, so only a width or height of 0 tells "never stored" apart
        /// from a saved place.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int iHeight
        {
            get { return ((int)(this["iHeight"])); }
            set { this["iHeight"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int iWidth
        {
            get { return ((int)(this["iWidth"])); }
            set { this["iWidth"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int iTop
        {
            get { return ((int)(this["iTop"])); }
            set { this["iTop"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int iLeft
        {
            get { return ((int)(this["iLeft"])); }
            set { this["iLeft"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DeviceiHeight
        {
            get { return ((int)(this["DeviceiHeight"])); }
            set { this["DeviceiHeight"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DeviceiWidth
        {
            get { return ((int)(this["DeviceiWidth"])); }
            set { this["DeviceiWidth"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DeviceiTop
        {
            get { return ((int)(this["DeviceiTop"])); }
            set { this["DeviceiTop"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DeviceiLeft
        {
            get { return ((int)(this["DeviceiLeft"])); }
            set { this["DeviceiLeft"] = value; }
        }

        /// <summary>
        /// This also reads 0 until a distance has been stored.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int iScopeSplitterDistance
        {
            get { return ((int)(this["iScopeSplitterDistance"])); }
            set { this["iScopeSplitterDistance"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int iLanguage
        {
            get { return ((int)(this["iLanguage"])); }
            set { this["iLanguage"] = value; }
        }

        /// <summary>
        /// Byte settings hold 0 to 255. An int has to be cast explicitly to assign it here, and in
        /// an unchecked context that cast wraps, e.g. an int of 300 becomes 44.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte bWindowsState
        {
            get { return ((byte)(this["bWindowsState"])); }
            set { this["bWindowsState"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte DevicebWindowsState
        {
            get { return ((byte)(this["DevicebWindowsState"])); }
            set { this["DevicebWindowsState"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte bDiagAxis
        {
            get { return ((byte)(this["bDiagAxis"])); }
            set { this["bDiagAxis"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte bScopeAxis
        {
            get { return ((byte)(this["bScopeAxis"])); }
            set { this["bScopeAxis"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte bScopeAccessID
        {
            get { return ((byte)(this["bScopeAccessID"])); }
            set { this["bScopeAccessID"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte bScopeSchema
        {
            get { return ((byte)(this["bScopeSchema"])); }
            set { this["bScopeSchema"] = value; }
        }
    }
}
