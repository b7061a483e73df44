using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using ConnectionClassLibrary;
using GalaSoft.MvvmLight;
using SafePLC.Core;
using SafePLC.Core.Diag;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model.DeviceInterface.Diagnosis;
using SMXDeviceInterface;

namespace SafePLC.MVVM.ViewModel.DeviceInterface.Diagnosis
{
    /// <summary>
    /// The diagnosis window of a connected device: one tab per tab of the library's diagnosis
    /// window, refreshed from the device while the diagnosis is shown.
    /// </summary>
    class DiagnosisVM : ViewModelBase
    {
        private const int RefreshIntervalMs = 1000;

        private readonly DispatcherTimer _timer;
        private IDiagnosisTab _selectedTab;

        public DiagnosisVM(DiagnosisM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview,
            DeviceInterfaceVM deviceInterfaceVM, DialogForm dialogForm, ConnectClass connectClass)
        {
            Tabs = new ObservableCollection<IDiagnosisTab>();
            foreach (IDiagnosisTabM tabM in model.TabModels)
            {
                // Only visible diagnosis tabs are listed; hidden ones are built and then dropped.
                if (tabM is DiagnosisTabM)
                {
                    var tabVM = new DiagnosisTabVM((DiagnosisTabM)tabM, dialogForm, connectClass);
                    if (tabVM.IsVisible)
                        Tabs.Add(tabVM);
                }
                else if (tabM is FunctionBlockM && FunctionBlockVM == null)
                {
                    // Only the first function block model gets a tab. Once FunctionBlockVM is set,
                    // later function block models are skipped.
                    FunctionBlockVM = new FunctionBlockVM((FunctionBlockM)tabM, connectClass,
                        new DeviceInterfaceVM.FunctionBlockEvent { MasterVM = deviceInterfaceVM?.MasterVM });
                    Tabs.Add(FunctionBlockVM);
                }
            }
            // The timer is created stopped, so nothing refreshes until StartUpdating.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(RefreshIntervalMs) };
            _timer.Tick += (s, e) => RefreshSelectedTab();
            // Set through the property so the first tab gets IsActive. It is false here because
            // the timer is not running yet.
            SelectedTab = Tabs.FirstOrDefault();
        }

        public ObservableCollection<IDiagnosisTab> Tabs { get; private set; }

        /// <summary>The function block tab; null when the library's diagnosis window has none.</summary>
        public FunctionBlockVM FunctionBlockVM { get; private set; }

        public IDiagnosisTab SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                // At most one tab is active. The old tab is switched off before the new one takes
                // the timer's state.
                if (_selectedTab != null)
                    _selectedTab.IsActive = false;
                _selectedTab = value;
                if (_selectedTab != null)
                    _selectedTab.IsActive = IsUpdating;
                RaisePropertyChanged("SelectedTab");
            }
        }

        public bool IsUpdating
        {
            // The timer itself is the updating flag, so no separate state can drift from it.
            get { return _timer.IsEnabled; }
        }

        public void StartUpdating()
        {
            _timer.Start();
            if (SelectedTab != null)
                SelectedTab.IsActive = true;
            // One immediate read, so the tab shows data without waiting a full interval.
            RefreshSelectedTab();
        }

        public void StopUpdating()
        {
            _timer.Stop();
            if (SelectedTab != null)
                SelectedTab.IsActive = false;
        }

        private void RefreshSelectedTab()
        {
            // A tab without a connection is never read.
            if (SelectedTab == null || SelectedTab.ConnectClass == null)
                return;
            try
            {
                SelectedTab.Refresh();
            }
            catch (Exception e)
            {
                // A failed read (device gone) stops the updates instead of repeating the error every tick.
                StopUpdating();
                SafePlcApi.Current.Log.AddError(e.Message, true, true, false);
            }
        }

        public override void Cleanup()
        {
            // The timer is stopped first so no tick refreshes a tab while it is being cleaned up.
            StopUpdating();
            if (FunctionBlockVM != null)
                FunctionBlockVM.Cleanup();
            base.Cleanup();
        }
    }
}
