/*
 * Represents one logical slave device in the tree and edits it in place. Its children are its
 * profiles, built lazily from the device's encoder combinations and cached. The rename,
 * import-profile and delete commands are built once, on first access. Rename only switches the
 * view into edit mode, and the Name setter writes the new name to the library object. Import hands
 * this device to the callback passed down from above. Delete removes the device from the
 * collection it belongs to, which also removes its model. Default devices cannot be deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Media;
using Prism.Mvvm;
using SafePlc.Common.Localization.Extensions;
using SafePLC.Common.Gui.Behaviors.CommonHandlers;
using SafePLC.Common.Gui.Commands;
using SafePLC.Common.Gui.Helpers;
using SafePLC.Common.Gui.Interactions;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;
using ObservableObject = System.Collections.ObjectModel.ObservableCollection<SafePLC.LibraryProvider.LibraryObjects.Interfaces.IEncoderCombination>;
using DelegateCommand = SafePLC.Common.Gui.Commands.DelegateCommand;

namespace SafePLC.LibrarySlaveDeviceEditor.View.SlaveDevices
{
    public class SlaveDeviceItemViewModel : SlaveDeviceObjectViewModel<ILibraryLogicalDevice>
    {
        private readonly IInteractionHandler _interactionHandler;
        private readonly Action<SlaveDeviceItemViewModel> _importProfileAction;
        /// <summary>
        /// The collection that created this item. Removing from it deletes the model too, and its
        /// other members supply the sibling names.
        /// </summary>
        private readonly ICollection<SlaveDeviceObjectViewModel> _parentCollection;
        private readonly SlaveDeviceViewModelFactory _slaveDeviceViewModelFactory;
        private ICollection<SlaveDeviceProfileViewModel> _profiles;
        private ImageSource _icon;
        private IEnumerable<GuiCommandDescriptor> _commands;
        private bool _isInEditMode;

        public SlaveDeviceItemViewModel(
            SlaveDeviceObjectViewModel parent,
            ILibraryLogicalDevice libraryObject,
            IInteractionHandler interactionHandler,
            Action<SlaveDeviceItemViewModel> importProfileAction,
            ICollection<SlaveDeviceObjectViewModel> parentCollection,
            SlaveDeviceViewModelFactory slaveDeviceViewModelFactory)
            :base(parent, libraryObject)
        {
            _interactionHandler = interactionHandler;
            _importProfileAction = importProfileAction;
            _parentCollection = parentCollection;
            _slaveDeviceViewModelFactory = slaveDeviceViewModelFactory;
        }

        public ImageSource Icon => _icon ?? (_icon = LoadImage(Const.DeviceIconPath));
        public override string DisplayName => LibraryObject.DisplayName.L();

        public string Name
        {
            get => DisplayName;
            set
            {
                // The comparison is ordinal against the localized name, so a change of letter case
                // alone still counts as a rename.
                if (string.Equals(value, DisplayName))
                {
                    return;
                }
                
                // InvalidatePath runs before the library object is renamed. The notification is
                // raised for DisplayName, not Name.
                InvalidatePath();
                using (new OverrideCursor(Cursors.Wait))
                {
                    LibraryObject.DisplayName = value;
                }

                RaisePropertyChanged(nameof(DisplayName));
            }
        }
        /// <summary>
        /// Read-only pass-throughs to the library device, read again on every access.
        /// </summary>
        public string Version => LibraryObject.Version;
        public string Id => LibraryObject.Id;
        public string ECatVendorId => LibraryObject.ECatVendorId;
        public string ECatProductCode => LibraryObject.ECatProductCode;
        public string ECatRevision => LibraryObject.ECatRevision;
        public LibraryLogType AllowedChildrenLogTypes => LibraryObject.AllowedChildrenLogTypes;

        /// <summary>
        /// Built on first access and reused until this view model is replaced by a tree rebuild.
        /// </summary>
        public IEnumerable<SlaveDeviceProfileViewModel> Profiles => _profiles ?? (_profiles = GetProfiles());
        public IEnumerable<GuiCommandDescriptor> Commands => _commands ?? (_commands = GetCommands().ToList());

        public bool IsInEditMode
        {
            get => _isInEditMode;
            set
            {
                if (_isInEditMode == value)
                {
                    return;
                }

                _isInEditMode = value;
                RaisePropertyChanged(nameof(IsInEditMode));
            }
        }

        /// <summary>
        /// A new handler is created on each read. It receives GetSiblingNames, which gives it the
        /// names of the other entries in the same collection.
        /// </summary>
        public NameChangingHandler NameChangingHandler => new NameChangingUniqueHandler(_interactionHandler, GetSiblingNames); 
        public override IEnumerable<SlaveDeviceObjectViewModel> Children => Profiles;

        private ICollection<SlaveDeviceProfileViewModel> GetProfiles()
        {
            // Each profile gets this device as parent and the profile collection itself, through
            // which it deletes itself.
            return new LibraryViewModelCollection<IEncoderCombination, SlaveDeviceProfileViewModel>(() => LibraryObject.EncoderCombinations, (x, y) => _slaveDeviceViewModelFactory.CreateProfileViewModel(this, x, y));
        }

        private IEnumerable<GuiCommandDescriptor> GetCommands()
        {
            return new List<GuiCommandDescriptor>
            {
                new GuiCommandDescriptor
                {
                    Title = "IDS_Rename".L(),
                    Command = new DelegateCommand(ExecuteRenameCommand),
                    Key = Key.F2
                },
                new GuiCommandDescriptor
                {
                    Title = "IDS_Import_Profile".L(),
                    Command = new DelegateCommand(ExecuteImportProfileCommand),
                    Key = Key.I,
                    Modifiers = ModifierKeys.Control
                },
                new GuiCommandDescriptor
                {
                    Title = "IDS_Delete".L(),
                    Command = new DelegateCommand(CanExecuteDeleteCommand, ExecuteDeleteCommand),
                    Key = Key.Delete
                }
            };
        }

        private void ExecuteRenameCommand()
        {
            IsInEditMode = true;
        }

        private void ExecuteImportProfileCommand()
        {
            _importProfileAction(this);
        }

        /// <summary>
        /// Removing through the parent collection also deletes the model from the folder's list;
        /// the wait cursor shows while that runs.
        /// </summary>
        private void ExecuteDeleteCommand()
        {
            using (new OverrideCursor(Cursors.Wait))
            {
                _parentCollection.Remove(this);
            }
        }

        private bool CanExecuteDeleteCommand()
        {
            return !LibraryObject.IsDefault;
        }

        /// <summary>
        /// For example, with siblings A and B and this device C, returns A and B. Folders in the
        /// same collection are included, because it holds every kind of tree entry.
        /// </summary>
        private string[] GetSiblingNames()
        {
            return _parentCollection
                .Where(x => x != this)
                .Select(x => x.DisplayName)
                .ToArray();
        }

        private static class Const
        {
            public const string DeviceIconPath = "slave_device-16x16.png";
        }
    }
}
