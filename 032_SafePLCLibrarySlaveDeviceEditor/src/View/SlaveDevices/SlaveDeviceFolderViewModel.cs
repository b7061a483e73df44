/*
 * Represents a folder in the slave-device tree. Its children are built from the folder object's
 * Children list on the first read of Children. Sub-folders become folder view models and items
 * become device view models; each gets this folder as parent and the same import callback. Objects
 * of any other type are left out. The child collection is cached, so it does not reflect later
 * changes to the folder's list until a new folder view model is built.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using SafePlc.Common.Localization.Extensions;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;

namespace SafePLC.LibrarySlaveDeviceEditor.View.SlaveDevices
{
    public class SlaveDeviceFolderViewModel : SlaveDeviceObjectViewModel<ILibraryObject>
    {
        /// <summary>
        /// Passed unchanged to every child, so a profile import requested anywhere in this subtree
        /// reaches the same handler.
        /// </summary>
        private readonly Action<SlaveDeviceItemViewModel> _importProfileAction;
        private readonly SlaveDeviceViewModelFactory _slaveDeviceViewModelFactory;
        private ICollection<SlaveDeviceObjectViewModel> _children;
        private ImageSource _icon;
        
        public SlaveDeviceFolderViewModel(
            SlaveDeviceObjectViewModel parent,
            ILibraryObject libraryObject,
            Action<SlaveDeviceItemViewModel> importProfileAction,
            SlaveDeviceViewModelFactory slaveDeviceViewModelFactory) 
            : base(parent, libraryObject)
        {
            _importProfileAction = importProfileAction;
            _slaveDeviceViewModelFactory = slaveDeviceViewModelFactory;
        }

        public ImageSource Icon => _icon ?? (_icon = LoadImage(Const.FolderIconPath));
        /// <summary>
        /// Localized through L() on every read.
        /// </summary>
        public override string DisplayName => LibraryObject.DisplayName.L();

        public override IEnumerable<SlaveDeviceObjectViewModel> Children => _children ?? (_children = GetChildren());

        private ICollection<SlaveDeviceObjectViewModel> GetChildren()
        {
            return new LibraryViewModelCollection<ILibraryObject, SlaveDeviceObjectViewModel>(
                () => LibraryObject.Children,
                (x,y)=>
                {
                    switch (x.Type)
                    {
                        case LibraryStructureObjectType.Folder:
                            return _slaveDeviceViewModelFactory.CreateFolderViewModel(this, x, _importProfileAction);
                        case LibraryStructureObjectType.Item:
                            // The cast assumes every Item-typed object is a logical device. y is
                            // this child collection; the device uses it to delete itself and to
                            // read its siblings' names.
                            return _slaveDeviceViewModelFactory.CreateDeviceViewModel(this,(ILibraryLogicalDevice)x, _importProfileAction, y);
                        default:
                            return null;
                    }
                });
        }

        private static class Const
        {
            public const string FolderIconPath = "library_folder_slave_device-16x16.png";
        }
    }
}
