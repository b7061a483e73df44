/*
 * Backs a document properties dialog with a device group selector and one tab per master device.
 * The constructor wraps the device group definitions in a collection view, selects the document's
 * current group, and only then listens for selection changes. A user's group change goes through
 * DeviceGroupSettingsOnCurrentChanged. That handler asks for confirmation when real master devices
 * exist, then either runs the change command or puts the selection back through
 * SetCurrentDevGroup. ShowConnectionSettings switches to a device's tab and asks, by message, for
 * its connection settings to be expanded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using SafePLC.Core.ViewModelBaseExtension;
using SafePLC.MVVM.ViewModel.Document;


namespace SafePLC.MVVM.ViewModel
{
    class DocumentPropertiesVM : ViewModelBase, IDocumentProperties
    {
        private int _selectedTabIdx;


        /// <summary>
        /// Without an open document nothing is built and DeviceGroupSettings stays null, which
        /// SetCurrentDevGroup tolerates. A missing or empty definition set gets a single Default
        /// entry, so the selector always has at least one item.
        /// </summary>
        public DocumentPropertiesVM()
        {
            if (SafePlcApi.Current.MainVM.DocVM != null)
            {
                Dictionary<string, string> devGroups = SafePlcApi.Current.DeviceGroupDefinitions;
                if (devGroups == null)
                {
                    devGroups = new Dictionary<string, string>();
                }
                if (!devGroups.Any())
                {
                    devGroups.Add("Default", "IDS_Device_Group_Default");
                }
                DeviceGroupSettings = CollectionViewSource.GetDefaultView(devGroups);
                SetCurrentDevGroup(SafePlcApi.Current.MainVM.DocVM.DeviceGroupId);
                // Subscribed after the initial selection, so selecting the document's own group
                // does not run the change handler.
                DeviceGroupSettings.CurrentChanged += DeviceGroupSettingsOnCurrentChanged;
            }
        }


        public int SelectedTabIdx
        {
            get
            {
                return _selectedTabIdx;
            }
            set
            {
                _selectedTabIdx = value;
                RaisePropertyChanged("SelectedTabIdx");
            }
        }

        public ICollectionView DeviceGroupSettings { get; private set; }


        #region IDocumentProperties

        public bool ShowConnectionSettings(LogicalDeviceVM deviceVM)
        {
            if (!ActivateDeviceTab(deviceVM))
            {
                return false;
            }
            ExpandConnectionSettings();
            return true;
        }


        /// <summary>
        /// Finds the view item whose key equals devGroup; an unknown key leaves the selection
        /// unchanged. With refresh, the move is queued on the dispatcher at ContextIdle instead of
        /// done at once. It then runs after the current work finishes rather than inside the
        /// CurrentChanged handler that asked for it.
        /// </summary>
        public void SetCurrentDevGroup(string devGroup, bool refresh = false)
        {
            if (DeviceGroupSettings == null)
            {
                return;
            }
            object itemToChange = null;
            foreach (object item in DeviceGroupSettings)
            {
                if (item is KeyValuePair<string, string>)
                {
                    if (((KeyValuePair<string, string>) item).Key == devGroup)
                    {
                        itemToChange = item;
                        break;
                    }
                }
            }
            if (itemToChange != null)
            {
                if (refresh)
                {
                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() => DeviceGroupSettings.MoveCurrentTo(itemToChange)),
                        DispatcherPriority.ContextIdle, null);
                }
                else
                {
                    DeviceGroupSettings.MoveCurrentTo(itemToChange);
                }
            }
        }

        #endregion


        #region Helpers

        /// <summary>
        /// Tab 0 is the general page, so the device list index is shifted by one: the third master
        /// device, at index 2, selects tab 3. A device missing from the list shows a message and
        /// returns false.
        /// </summary>
        private bool ActivateDeviceTab(LogicalDeviceVM deviceVM)
        {
            if (deviceVM == null)
            {
                return false;
            }
            int index = MainVM.Singleton.DocVM.LogicalTreeVM.DummyXorMasterDevicesVM.ToList().IndexOf(deviceVM);
            if (index == -1)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Device not found among tabs!");
                return false;
            }
            SelectedTabIdx = index + 1;
            return true;
        }

        private void ExpandConnectionSettings()
        {
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("ExpandConnectionSettings"));
        }

        /// <summary>
        /// Runs when the selected group changes. Nothing happens without a document, or when the
        /// new key equals the document's group, which also makes the reverting move a no-op when it
        /// comes back here. With real master devices present, a Yes/No prompt decides; declining
        /// reverts the selection later through SetCurrentDevGroup with refresh.
        /// </summary>
        private void DeviceGroupSettingsOnCurrentChanged(object sender, EventArgs e)
        {
            DocumentVM doc = SafePlcApi.Current.MainVM.DocVM;
            if (doc == null)
            {
                return;
            }
            if (DeviceGroupSettings.CurrentItem != null)
            {
                string s = ((KeyValuePair<string, string>) DeviceGroupSettings.CurrentItem).Key;
                if (doc.DeviceGroupId != s)
                {
                    bool changeIt = true;
                    var devs = doc.LogicalTreeVM.RealMasterDevicesVM;
                    if (devs.Any())
                    {
                        MessageBoxResult res = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_Device_Group_Changed_DocumentProps", s), "IDS_Attention", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (res != MessageBoxResult.Yes)
                        {
                            changeIt = false;
                        }
                    }
                    if (changeIt)
                    {
                        if (Commands.ChangeDevGroupCommand.CanExecute(s))
                        {
                            Commands.ChangeDevGroupCommand.Execute(s);
                        }
                    }
                    else
                    {
                        SetCurrentDevGroup(doc.DeviceGroupId, true);
                    }
                }
            }
        }

        #endregion
    }
}
