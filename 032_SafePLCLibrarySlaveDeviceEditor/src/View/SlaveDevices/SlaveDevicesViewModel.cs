/*
 * Root of the slave-device tree. It builds the top-level collection from the provider's root
 * object, with the same folder, item and skip split that folders use. It passes its own
 * ImportProfile method down as the callback every device calls. Device and profile imports both go
 * through the adapter. On success the library is marked unsaved and the whole tree is rebuilt by
 * replacing Folders, which raises a property change so bindings pick up the new collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SafePlc.Common.Localization.Extensions;
using SafePLC.Common.Gui.Behaviors.CommonHandlers;
using SafePLC.Common.Gui.Commands;
using SafePLC.Common.Gui.Helpers;
using SafePLC.Common.Gui.Interactions;
using SafePLC.LORRITOR.Import;
using SafePLC.LibraryProvider;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;

namespace SafePLC.LibrarySlaveDeviceEditor.View.SlaveDevices
{
    public class SlaveDevicesViewModel : SlaveDeviceObjectViewModel
    {
        private readonly ILibraryProvider _libraryProvider;
        private readonly IInteractionHandler _interactionHandler;
        private readonly LibraryPrilaVoAdapter _libraryPrilaVoAdapter;
        private readonly SlaveDeviceViewModelFactory _slaveDeviceViewModelFactory;
        private ICollection<SlaveDeviceObjectViewModel> _folders;
        private IEnumerable<GuiCommandDescriptor> _commands;

        /// <summary>
        /// The base class gets the root object fetched at construction. Each rebuild in GetFolders
        /// fetches the root again through its delegate.
        /// </summary>
        public SlaveDevicesViewModel(ILibraryProvider libraryProvider, IInteractionHandler interactionHandler, LibraryPrilaVoAdapter libraryPrilaVoAdapter, SlaveDeviceViewModelFactory slaveDeviceViewModelFactory) 
            :base(libraryProvider.GetSlaveDevicesRootObject())
        {
            _libraryProvider = libraryProvider;
            _interactionHandler = interactionHandler;
            _libraryPrilaVoAdapter = libraryPrilaVoAdapter;
            _slaveDeviceViewModelFactory = slaveDeviceViewModelFactory;
            Folders = GetFolders();
        }
        
        public override IEnumerable<SlaveDeviceObjectViewModel> Children => Folders;

        /// <summary>
        /// The setter raises the notification on every assignment, even for the same reference.
        /// </summary>
        public ICollection<SlaveDeviceObjectViewModel> Folders
        {
            get => _folders;
            set
            {
                _folders = value;
                RaisePropertyChanged(nameof(Folders));
            } 
        }

        public IEnumerable<GuiCommandDescriptor> Commands => _commands ?? (_commands = GetCommands().ToList());

        /// <summary>
        /// Builds every view model in the tree anew; old ones are discarded, along with any
        /// IsInEditMode state they held.
        /// </summary>
        public void UpdateSlaveDevices()
        {
            Folders = GetFolders();
        }

        private ICollection<SlaveDeviceObjectViewModel> GetFolders()
        {
            var observableCollection = new LibraryViewModelCollection<ILibraryObject, SlaveDeviceObjectViewModel>( 
                () => _libraryProvider.GetSlaveDevicesRootObject().Children,
                (model, parent) =>
                {
                    switch (model.Type)
                    {
                        case LibraryStructureObjectType.Folder:
                            return _slaveDeviceViewModelFactory.CreateFolderViewModel(this, model, ImportProfile);
                        case LibraryStructureObjectType.Item:
                            return _slaveDeviceViewModelFactory.CreateDeviceViewModel(this,(ILibraryLogicalDevice)model, ImportProfile, parent);
                        default:
                            return null;
                    }
                });
            return observableCollection;
        }

        private IEnumerable<GuiCommandDescriptor> GetCommands()
        {
            return new List<GuiCommandDescriptor>
            {
                new GuiCommandDescriptor
                {
                    Title = "IDS_Import_Slave_Device".L(),
                    Command = new DelegateCommand(ImportSlaveDevice),
                    Key = Key.I,
                    Modifiers = ModifierKeys.Control
                }
            };
        }

        /// <summary>
        /// Steps in order: confirmation, adapter import, success message, then mark unsaved and
        /// rebuild. A declined prompt or a false result from the dialog returns quietly. Any
        /// exception is shown as a message with its text and is not rethrown.
        /// </summary>
        private void ImportSlaveDevice()
        {
            try
            {
                if (!_interactionHandler.ShowEnquiry("IDS_Caption".L(), "LIBRARY_EXPORT_QUESTION".L()))
                {
                    return;
                }

                if (!_libraryPrilaVoAdapter.ImportSlaveDevice())
                {
                    return;
                }

                _interactionHandler.ShowMessage("IDS_Caption".L(), "IDS_SLAVE_DEVICE_LIBRARY_IMPORT_EXPORT".L());
                
                _libraryProvider.MarkAsUnsaved();
                UpdateSlaveDevices();
            }
            catch (Exception exception)
            {
                _interactionHandler.ShowMessage("IDS_Caption".L(), exception.Message);
            }
        }

        /// <summary>
        /// The library is marked unsaved on success and the tree is rebuilt, so the new profiles show.
        /// </summary>
        private void ImportProfile(SlaveDeviceItemViewModel device)
        {
            // Exceptions from the adapter are not caught here and propagate to the command that
            // invoked the callback.
            if (!_libraryPrilaVoAdapter.ImportProfiles(device))
            {
                return;
            }
            
            _libraryProvider.MarkAsUnsaved();
            UpdateSlaveDevices();
        }
    }
}
