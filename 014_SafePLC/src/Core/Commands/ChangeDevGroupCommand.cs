using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Switches the active document to another device group (parameter: the group id). The
    /// library shows the devices of the new group, and each device of the document is dropped
    /// again from the library in its place, so that it takes the definition and the requirements
    /// of the new group. While a device is being dropped, JustReplacingDevice tells the logical
    /// tree which device the drop replaces.
    /// </summary>
    internal sealed class ChangeDevGroupCommand : UndoBaseCommand
    {
        internal ChangeDevGroupCommand() : base("IDS_Undo_Change_Device_Group") { }

        /// <summary>The device the running drop replaces; null outside the command.</summary>
        public LogicalDeviceVM JustReplacingDevice { get; private set; }

        public override bool CanExecute(object parameter)
        {
            string groupId = parameter as string;
            return base.CanExecute(parameter) && ActiveDocument != null && !string.IsNullOrEmpty(groupId)
                && ActiveDocument.DeviceGroupId != groupId;
        }

        protected override bool OnExecute(object parameter)
        {
            string groupId = (string)parameter;
            DocumentVM document = ActiveDocument;
            document.DeviceGroupId = groupId;
            SafePlcApi.Current.setDeviceGroup(groupId);

            SchemeVM scheme = ActiveScheme;
            if (scheme == null || scheme.ActiveSheetVM == null)
                return true;

            // Masters first, so the slaves find their new master when they are dropped.
            List<LogicalDeviceVM> devices = document.LogicalTreeVM.RealMasterDevicesVM.ToList();
            devices.AddRange(devices.SelectMany(master => master.GetAllDescendantsAs<LogicalDeviceVM>()).ToList());

            bool allReplaced = true;
            foreach (LogicalDeviceVM device in devices)
            {
                var visual = device.GetVisualChildForSchemeType(scheme.SchemeType);
                if (visual == null || string.IsNullOrEmpty(device.LibraryId))
                    continue;
                JustReplacingDevice = device;
                try
                {
                    var dropped = scheme.ActiveSheetVM.DoLibraryDrop(device.LibraryId, new Point(visual.AbsLeft, visual.AbsTop), false);
                    allReplaced &= dropped != null && dropped.Any();
                }
                finally
                {
                    JustReplacingDevice = null;
                }
            }
            return allReplaced;
        }
    }
}
