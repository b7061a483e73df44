using System;
using System.Collections.Generic;
using SafePLC.Common.Gui.Interactions;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;

namespace SafePLC.LibrarySlaveDeviceEditor.View.SlaveDevices
{
    /// <summary>
    /// Creates the nodes of the slave device tree and hands them what they share: the interaction
    /// handler and this factory for their own children.
    /// </summary>
    public class SlaveDeviceViewModelFactory
    {
        private readonly IInteractionHandler _interactionHandler;

        public SlaveDeviceViewModelFactory(IInteractionHandler interactionHandler)
        {
            _interactionHandler = interactionHandler;
        }

        public SlaveDeviceFolderViewModel CreateFolderViewModel(SlaveDeviceObjectViewModel parent, ILibraryObject folder, Action<SlaveDeviceItemViewModel> importProfileAction)
        {
            // Folders are handed this factory but not the interaction handler, so their children
            // come from this same factory and share its handler.
            return new SlaveDeviceFolderViewModel(parent, folder, importProfileAction, this);
        }

        public SlaveDeviceItemViewModel CreateDeviceViewModel(SlaveDeviceObjectViewModel parent, ILibraryLogicalDevice device, Action<SlaveDeviceItemViewModel> importProfileAction, ICollection<SlaveDeviceObjectViewModel> parentCollection = null)
        {
            return new SlaveDeviceItemViewModel(parent, device, _interactionHandler, importProfileAction, parentCollection, this);
        }

        /// <summary>
        /// Profiles get no factory, so a profile node creates no child nodes through it; its
        /// parentCollection is required, unlike a device's.
        /// </summary>
        public SlaveDeviceProfileViewModel CreateProfileViewModel(SlaveDeviceObjectViewModel parent, IEncoderCombination profile, ICollection<SlaveDeviceProfileViewModel> parentCollection)
        {
            return new SlaveDeviceProfileViewModel(parent, profile, parentCollection, _interactionHandler);
        }
    }
}
