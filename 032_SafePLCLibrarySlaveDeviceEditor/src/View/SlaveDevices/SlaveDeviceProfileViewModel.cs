/*
 * Represents one profile (encoder combination) of a device. The Name setter renames the library
 * object under a wait cursor. The rename and delete commands are built once. Delete removes this
 * entry from the device's profile collection, and with it the encoder combination. The delete
 * command is given no can-execute check.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Media;
using SafePlc.Common.Localization.Extensions;
using SafePLC.Common.Gui.Behaviors.CommonHandlers;
using SafePLC.Common.Gui.Commands;
using SafePLC.Common.Gui.Helpers;
using SafePLC.Common.Gui.Interactions;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using SafePLC.LibrarySlaveDeviceEditor.Common;
using ObservableObject = System.Collections.ObjectModel.ObservableCollection<SafePLC.LibraryProvider.LibraryObjects.Interfaces.IEncoderCombination>;

namespace SafePLC.LibrarySlaveDeviceEditor.View.SlaveDevices
{
    public class SlaveDeviceProfileViewModel : SlaveDeviceObjectViewModel<IEncoderCombination>
    {
        /// <summary>
        /// The owning device's profile collection. Removing from it also removes the encoder
        /// combination from the device's list.
        /// </summary>
        private readonly ICollection<SlaveDeviceProfileViewModel> _parentCollection;
        private readonly IInteractionHandler _interactionHandler;
        private ImageSource _icon;
        private bool _isInEditMode;
        private IEnumerable<GuiCommandDescriptor> _commands;
        private NameChangingHandler _nameChangingHandler;

        public SlaveDeviceProfileViewModel(
            SlaveDeviceObjectViewModel parent, IEncoderCombination encoderCombination, 
            ICollection<SlaveDeviceProfileViewModel> parentCollection, IInteractionHandler interactionHandler)
            :base(parent, encoderCombination)
        {
            _parentCollection = parentCollection;
            _interactionHandler = interactionHandler;
        }

        public override string DisplayName => LibraryObject.DisplayName.L();

        public string Name
        {
            get => DisplayName;
            set
            {
                // Same rule as a device rename: ordinal comparison against the localized name,
                // InvalidatePath before the change, and the event raised for DisplayName.
                if (string.Equals(value, DisplayName))
                {
                    return;
                }

                InvalidatePath();
                using (new OverrideCursor(Cursors.Wait))
                {
                    LibraryObject.DisplayName = value;
                }

                RaisePropertyChanged(nameof(DisplayName));
            }
        }

        public string Version => LibraryObject.Version;
        public string ModuleIndent => LibraryObject.ModuleIndent;
        public string ECatRevision => LibraryObject.ECatRevision;
        /// <summary>
        /// Loaded through ResourceProvider and cached after the first load.
        /// </summary>
        public ImageSource Icon => _icon ?? (_icon = ResourceProvider.LoadImage(Const.ProfileIconPath));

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
        /// Created once and cached, so every binding gets the same handler instance.
        /// </summary>
        public NameChangingHandler NameChangingHandler =>
            _nameChangingHandler ?? (_nameChangingHandler = new NameChangingUniqueHandler(_interactionHandler,GetSiblingNames));

        public IEnumerable<GuiCommandDescriptor> Commands => _commands ?? (_commands = GetCommands().ToList());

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
                    Title = "IDS_Delete".L(),
                    Command = new DelegateCommand(ExecuteDeleteCommand),
                    Key = Key.Delete
                }
            };
        }

        private void ExecuteRenameCommand()
        {
            IsInEditMode = true;
        }

        /// <summary>
        /// Removes the profile under a wait cursor; no enablement check applies.
        /// </summary>
        private void ExecuteDeleteCommand()
        {
            using (new OverrideCursor(Cursors.Wait))
            {
                _parentCollection.Remove(this);
            }
        }

        /// <summary>
        /// Only the other profiles of the same device count as siblings.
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
            public const string ProfileIconPath = "new-16x16.png";
        }
    }
}
