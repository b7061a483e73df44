/*
 * Named diagnosis tab bound to a ConnectClass that can be activated and refreshed.
 */
using ConnectionClassLibrary;

namespace SafePLC.Core.Interfaces
{
    public interface IDiagnosisTab
    {
        ConnectClass ConnectClass { get; set; }
        bool IsActive { get; set; }
        string Name { get; }
        void Refresh();
    }
}
