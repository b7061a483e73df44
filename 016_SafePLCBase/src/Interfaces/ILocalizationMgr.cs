namespace SafePLCBase.Interfaces
{
    /// <summary>
    /// interface to the applications LocalizationMgr-instance
    /// </summary>
    public interface ILocalizationMgr
    {
        /// <summary>
        /// return a localized string
        /// </summary>
        /// <param name="IDS_string">identifier used in localization resources</param>
        /// <returns>localized string corresponding to passed identifier</returns>
        string GetStringInstance(string IDS_string);

        /// <summary>
        /// return a localized, formatted string
        /// </summary>
        /// <param name="IDS_string">identifier used in localization resources (passed string contains formatting information)</param>
        /// <param name="args">arguments to replace the formatting information in passed string with</param>
        /// <returns>localized, formatted string corresponding to passed identifier</returns>
        string GetStringFormatInstance(string IDS_string, params object[] args);
    }
}
