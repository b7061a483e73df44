namespace SafePLC.Core.ViewHelpers
{
    /// <summary>
    /// For items with multiple localized strings (BOOL Values) used on Model but without
    /// ViewModel. The LocalizedValue is not a Setting, so it isn't changed.
    /// </summary>
    internal class LocalizedItem
    {
        public LocalizedItem(object value, string ids)
        {
            this.Value = value;
            this.Ids = ids;
        }

        public object Value { get; private set; }

        public string Ids { get; private set; }

        /// <summary>
        /// Looked up on every read, so the text follows the current language. ToString returns it
        /// so lists show the localized text.
        /// </summary>
        public string LocalizedValue
        {
            get
            {
                return LocalizationMgr.GetString(this.Ids, true);
            }
        }
        
        public override string ToString()
        {
            return this.LocalizedValue;
        }
    }
}
