namespace SafePlc.Common.Localization
{
    /// <summary>
    /// Localization keys used in code; each value is the key, translated with .L().
    /// </summary>
    public static class Resources
    {
        public const string IDS_Slave_Device_Editor = nameof(IDS_Slave_Device_Editor);

        public const string IDS_Are_you_sure_you_want_to_discard_all_the_changes = nameof(IDS_Are_you_sure_you_want_to_discard_all_the_changes);
    }
}
