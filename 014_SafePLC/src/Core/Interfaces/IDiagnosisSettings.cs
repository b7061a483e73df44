namespace SafePLC.Core.Interfaces
{
    /// <summary>
    /// Public face of the diagnosis settings (DiagnosisSettingsVM).
    /// </summary>
    public interface IDiagnosisSettings
    {
    }
}
