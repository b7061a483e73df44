using System.Windows.Controls;

namespace SafePLC.MVVM.View.DeviceInterface
{
    /// <summary>
    /// Diagnosis window of the device interface (tabs of DiagnosisVM).
    /// </summary>
    public partial class DiagnosisV : UserControl
    {
        public DiagnosisV()
        {
            InitializeComponent();
        }
    }
}
