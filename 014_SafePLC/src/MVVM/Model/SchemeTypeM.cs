namespace SafePLC.MVVM.Model
{
    public enum SchemeTypeM
    {
        /// <summary>
        /// NotDefined comes first, so a default SchemeTypeM value is NotDefined.
        /// </summary>
        NotDefined,
        GlobalNetwork,
        Network,
        FastChannel,
        Terminal,
        Wiring,
        Functional,
        /// <summary>Group uses the same structure as functional scheme structure</summary>
        Groups,
        /// <summary>SDBusGroups uses the same structure as functional scheme structure</summary>
        SDBusGroups,
        /// <summary>TreeViewScheme shows properties of the document's elements as trees (PMT export)</summary>
        TreeViewScheme,
        /// <summary>Schemes of fixed content: their tabs offer no new-tab button (the shell's tab converter)</summary>
        DSafePlc,
        /// <summary>
        /// Inserting a member before this point shifts the numeric values of every member after it.
        /// </summary>
        ExpansionOnly,
        LibraryMacro
    }
}
