using SafePLC.LORRITOR.Import.Result;

namespace SafePLC.Common.ServiceProvider.Interfaces
{
    /// <summary>
    /// Writes the imported slave devices or profiles into the library.
    /// </summary>
    public interface ISafePlcPrilaVoService
    {
        void Import(IPrilaVoData prilaVoData);
    }
}
