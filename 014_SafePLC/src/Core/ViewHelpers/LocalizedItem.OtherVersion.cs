/*
 * Pairs a fixed value with a localization id; LocalizedValue and ToString look the id up through
 * LocalizationMgr on each call, so the shown text is localized while Value stays unchanged.
 */
namespace SafePLC.Core.ViewHelpers
{
    internal class LocalizedItem
    {
        public object Value
        { get; private set; }

        public string Ids
        { get; private set; }

        public string LocalizedValue
        {
            get { return LocalizationMgr.GetString(this.Ids, true); }
        }

        public LocalizedItem(object value, string ids)
        {
            this.Value = value;
            this.Ids = ids;
        }

        public override string ToString()
        {
            return this.LocalizedValue;
        }
    }
}
