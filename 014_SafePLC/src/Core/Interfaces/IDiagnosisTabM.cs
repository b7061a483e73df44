/*
 * Model side of a diagnosis tab, exposing its data as raw bytes.
 */
namespace SafePLC.Core.Interfaces
{
    interface IDiagnosisTabM
    {
        byte[] Data { get; }
    }
}
