/*
 * Builds a list of signal rows. It starts with one row for each LogicalConnectorVM child of a
 * master device, and slave devices can add their rows and later remove them by device. Each row
 * reads its device, signal type and link live from the wrapped connector rather than holding
 * copies.
 */
using System.Linq;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.ViewModel.Document
{
    class SignalTableRow
    {
        LogicalConnectorVM _deviceConnectorVM;

        public SignalTableRow(LogicalConnectorVM deviceConnectorVM)
        {
            _deviceConnectorVM = deviceConnectorVM;
        }

        public LogicalConnectorVM DeviceConnectorVM
        {
            get
            {
                return _deviceConnectorVM;
            }
        }

        /// <summary>
        /// This is null when the connector's parent is not a LogicalDeviceVM, because the cast uses
        /// as.
        /// </summary>
        public LogicalDeviceVM LogicalDevice
        {
            get
            {
                return DeviceConnectorVM.ParentVM as LogicalDeviceVM;
            }
        }

        public string Signal
        {
            get
            {
                return DeviceConnectorVM.SignalType;
            }
        }

        /// <summary>
        /// The fields are tab-separated: device name, connector name, signal, then the linked
        /// connector's name and that connector's parent name. An unlinked connector ends with a
        /// trailing tab and nothing after it, e.g. "D1\tIn1\tBOOL\t".
        /// </summary>
        public override string ToString()
        {
            return LogicalDevice.Name + "\t" + DeviceConnectorVM.Name + "\t" + Signal+ "\t" + (DeviceConnectorVM.LinkedConnectorVM != null ? (DeviceConnectorVM.LinkedConnectorVM.Name + "\t" + DeviceConnectorVM.LinkedConnectorVM.ParentVM.Name) : "");
        }
    }

    class SignalTableVM : GalaSoft.MvvmLight.ObservableObject
    {
        UndoObservableCollection<SignalTableRow> _signalList = new UndoObservableCollection<SignalTableRow>();

        public SignalTableVM(LogicalDeviceVM masterDevice)
        {
            foreach (LogicalConnectorVM deviceConnector in masterDevice.ChildrenVMReadOnly.OfType<LogicalConnectorVM>())
            {
                _signalList.Add(new SignalTableRow(deviceConnector));
            }
        }

        public UndoObservableCollection<SignalTableRow> SignalList
        {
            get
            {
                return _signalList;
            }
        }

        public void AddSlaveDevice(LogicalDeviceVM slaveDevice)
        {
            foreach (LogicalConnectorVM deviceConnector in slaveDevice.ChildrenVMReadOnly.OfType<LogicalConnectorVM>())
            {
                SignalList.Add(new SignalTableRow(deviceConnector));
            }
        }

        public void RemoveSlaveDevice(LogicalDeviceVM slaveDevice)
        {
            // ToList takes a snapshot of the matches before any removal, so the collection is not
            // changed while it is being enumerated. The object casts make the match a reference
            // comparison.
            foreach (SignalTableRow row in SignalList.Where(row => (object)row.LogicalDevice == (object)slaveDevice).ToList())
            {
                SignalList.Remove(row);
            }
        }
    }
}
