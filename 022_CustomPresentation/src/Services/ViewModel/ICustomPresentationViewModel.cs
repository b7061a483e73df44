namespace CustomPresentation.Services.ViewModel
{
    /// <summary>
    /// Exposes which loaded presentation is in use.
    /// </summary>
    public interface ICustomPresentationViewModel
    {
        /// <summary>
        /// Current presentation key must be equal to file name in resource folder.
        /// </summary>
        string ActivePresentationKey { get; set; }
    }
}
