namespace SafePLC.LORRITOR.Import
{
    /// <summary>
    /// Provide required settings for <see cref="PrilaVoView"/>
    /// </summary>
    public class PrilaVoViewSettings
    {
        // Path to the LORRITOR file to initialize the view with
        public string LORRITORFilePath { get; set; }
        // LORRITOR import view mode
        public PrilaVoViewMode Mode { get; set; }
    }
}
