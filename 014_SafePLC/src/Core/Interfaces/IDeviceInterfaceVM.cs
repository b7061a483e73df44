/*
 * Windows Forms hosts for the diagnostics and scope views, the diagnosis control, and a flag for
 * whether diagnosis is visible.
 */
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace SafePLC.Core.Interfaces
{
    public interface IDeviceInterfaceVM
    {
        WindowsFormsHost DiagnosticsHost { get; }
        WindowsFormsHost ScopeHost { get; }
        bool IsDiagnosisVisible { get; set; }

        UserControl DiagnosisControl { get; }
    }
}
