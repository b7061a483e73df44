using System.Windows.Forms.Integration;
using ConnectionClassLibrary;
using GalaSoft.MvvmLight;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model.DeviceInterface.Diagnosis;

namespace SafePLC.MVVM.ViewModel.DeviceInterface.Diagnosis
{
    /// <summary>
    /// The function block tab of the diagnosis: hosts the device layer's diagnosis control, which
    /// reads the process image over the connection and shows the values of the function blocks
    /// (connectors) that were added to it.
    /// </summary>
    class FunctionBlockVM : ViewModelBase, IDiagnosisTab
    {
        private readonly FunctionBlockM _model;
        private bool _isActive;

        public FunctionBlockVM(FunctionBlockM model, ConnectClass connectClass, global::Diagnosis.FunctionBlockEvent blockListener)
        {
            _model = model;
            Control = new global::Diagnosis.DiagnosisControl();
            Control.Dock = System.Windows.Forms.DockStyle.Fill;
            Control.SetConnection = connectClass;
            Control.ActivateFunctionBlock();
            if (blockListener != null)
                Control.BlockValueAddListener(blockListener);
            Host = new WindowsFormsHost { Child = Control };
            ConnectClass = connectClass;
        }

        public global::Diagnosis.DiagnosisControl Control { get; private set; }

        public WindowsFormsHost Host { get; private set; }

        public ConnectClass ConnectClass { get; set; }

        public string Name
        {
            get { return LocalizationMgr.GetString("IDS_Function_Blocks"); }
        }

        /// <summary>The tab is the selected one; the control reads the device only then.</summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                Control.Hold = !value;
                RaisePropertyChanged("IsActive");
            }
        }

        public void AddFunctionBlock(global::Diagnosis.FunctionBlockStruct block)
        {
            Control.AddFunctionBlock(block);
        }

        public void Refresh()
        {
            if (ConnectClass != null)
                _model.Refresh(ConnectClass);
        }

        public void Cleanup()
        {
            Control.Hold = true;
            Host.Child = null;
            Control.Dispose();
            Host.Dispose();
        }
    }
}
