/*
 * Backs the document properties dialog, whose pages Tabs lists. The device group definitions are
 * wrapped in a collection view whose current item follows the document's group. A user's change is
 * confirmed when real master devices exist and then applied through ChangeDevGroupCommand, or
 * undone through a deferred SetCurrentDevGroup. ShowConnectionSettings selects a device's page by
 * index and broadcasts a request to expand its connection settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.ViewModel
{
    internal class DocumentPropertiesVM : ViewModelBase, IDocumentProperties
    {
        private int _selectedTabIdx;

        /// <summary>
        /// Builds nothing without an open document, leaving DeviceGroupSettings null. A missing or
        /// empty definition set gets a single Default entry, so the selector always has an item to
        /// show.
        /// </summary>
        public DocumentPropertiesVM()
        {
            if (SafePlcApi.Current.MainVM.DocVM != null)
            {
                var devGroupDefinitions = SafePlcApi.Current.DeviceGroupDefinitions;
                if (devGroupDefinitions == null)
                {
                    devGroupDefinitions = new Dictionary<string, string>();
                }

                if (!devGroupDefinitions.Any())
                {
                    devGroupDefinitions.Add("Default", "IDS_Device_Group_Default");
                }

                DeviceGroupSettings = CollectionViewSource.GetDefaultView(devGroupDefinitions);
                SetCurrentDevGroup(SafePlcApi.Current.MainVM.DocVM.DeviceGroupId, false);

                // Subscribed only after the initial selection, so moving to the document's own
                // group does not trigger the change handler.
                DeviceGroupSettings.CurrentChanged += DeviceGroupSettingsOnCurrentChanged;
            }
        }

        /// <summary>
        /// Selected tab item in Document Properties dialog.
        /// </summary>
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

        /// <summary>
        /// The pages of the dialog: the general page (this) at index 0, then one page per master
        /// device, in the order ActivateDeviceTab counts them.
        /// </summary>
        public IEnumerable<object> Tabs
        {
            // A fresh list is built on each read; with no open document it holds just this object,
            // so only the general page exists.
            get
            {
                var devices = MainVM.Singleton.DocVM != null
                    ? MainVM.Singleton.DocVM.LogicalTreeVM.DummyXorMasterDevicesVM.Cast<object>()
                    : Enumerable.Empty<object>();
                return new object[] { this }.Concat(devices).ToList();
            }
        }

        /// <summary>
        /// Returns false for a null device or one not found among the tabs; the expand request is
        /// sent only after the tab switch succeeded.
        /// </summary>
        public bool ShowConnectionSettings(Document.LogicalDeviceVM deviceVM)
        {
            if (deviceVM == null)
            {
                return false;
            }

            var activationResult = ActivateDeviceTab(deviceVM);
            if (!activationResult)
            {
                return false;
            }
            
            ExpandConnectionSettings();
            return true;
        }

        /// <summary>
        /// Selects the view item whose key equals devGroup; an unknown key or a missing view
        /// changes nothing. With refresh, the move is queued on the dispatcher at ContextIdle and
        /// the method returns at once. This lets the caller, possibly a CurrentChanged handler,
        /// finish before the view moves again.
        /// </summary>
        public void SetCurrentDevGroup(string devGroup, bool refresh = false)
        {
            if (DeviceGroupSettings == null)
            {
                return;
            }

            object itemToChange = null;
            foreach (var item in DeviceGroupSettings)
            {
                if (item is KeyValuePair<string, string>)
                {
                    if (((KeyValuePair<string, string>)item).Key == devGroup)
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
                        DispatcherPriority.ContextIdle);
                    return;
                }

                DeviceGroupSettings.MoveCurrentTo(itemToChange);
            }
        }

        /// <summary>
        /// Device index n maps to tab n + 1 because tab 0 is the general page: the first master
        /// device, index 0, selects tab 1. A device not in the list shows an error box and leaves
        /// the tab unchanged.
        /// </summary>
        private bool ActivateDeviceTab(Document.LogicalDeviceVM deviceVM)
        {
            if (deviceVM == null)
            {
                return false;
            }

            int idx = MainVM.Singleton.DocVM.LogicalTreeVM.DummyXorMasterDevicesVM.ToList().IndexOf(deviceVM);

            if (idx == -1)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Device not found among tabs!", "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            SelectedTabIdx = idx + 1;
            return true;
        }

        /// <summary>
        /// Broadcast on the default MVVM Light messenger; any recipient registered for
        /// NotificationMessage receives it and can match on the notification text.
        /// </summary>
        private void ExpandConnectionSettings()
        {
            var expandMsg = new NotificationMessage("ExpandConnectionSettings");
            Messenger.Default.Send(expandMsg);
        }

        /// <summary>
        /// Runs on every selection change. Nothing happens without a document or when the selected
        /// key already equals the document's group.
        /// </summary>
        private void DeviceGroupSettingsOnCurrentChanged(object sender, EventArgs e)
        {
            var docVM = SafePlcApi.Current.MainVM.DocVM;

            if (docVM == null)
            {
                return;
            }

            if (DeviceGroupSettings.CurrentItem != null)
            {
                string newDeviceGroupId = ((KeyValuePair<string, string>)DeviceGroupSettings.CurrentItem).Key;
                if (docVM.DeviceGroupId != newDeviceGroupId)
                {
                    bool changeGroup = true;
                    // Short-circuit: the prompt appears only when real master devices exist, so
                    // with none the change is applied without asking.
                    if (docVM.LogicalTreeVM.RealMasterDevicesVM.Any() &&
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_Device_Group_Changed_DocumentProps", newDeviceGroupId), "IDS_Attention", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        changeGroup = false;
                    }

                    if (changeGroup)
                    {
                        if (Core.Commands.Commands.ChangeDevGroupCommand.CanExecute(newDeviceGroupId))
                        {
                            Core.Commands.Commands.ChangeDevGroupCommand.Execute(newDeviceGroupId);
                            return;
                        }
                    }
                    else
                    {
                        // Declined: the old group is reselected through the dispatcher. That move
                        // raises CurrentChanged again, where the keys now match and nothing more
                        // happens.
                        SetCurrentDevGroup(docVM.DeviceGroupId, true);
                    }
                }
            }
        }
    }
}
