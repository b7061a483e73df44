/*
 * Replaces a logical device on the active scheme with a library device chosen by the user.
 * OnExecute collects the visible library devices of the scheme's type that fit the device's role
 * and shows them in a tree dialog. It then drops the chosen one at the replaced device's visual
 * position on the active sheet. A missing precondition, an empty candidate list, or a cancelled or
 * folder selection returns false.
 */
using System;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Library;
using System.Linq;
using System.Collections.Generic;
using SafePLC.MVVM.Model;
using System.Windows;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Replaces device by another one.
    /// </summary>
    internal sealed class ReplaceDeviceCommand : UndoBaseCommand
    {
        //Constructor
        internal ReplaceDeviceCommand() : base("IDS_Undo_Replace_Device") { }

        protected override bool OnExecute(object parameter)
        {
            //has to be called from SchemeVM
            if (ActiveScheme == null)
                return false;

            //this object should be replaced by selected one
            LogicalDeviceVM deviceToReplace = (LogicalDeviceVM)parameter;

            var schemeType = ActiveScheme.SchemeType;

            var contextDoc = ActiveDocument;

            // Without a root library object for this scheme type there is nothing to offer.
            if (!contextDoc.Library.SchemesRootLibObjects.ContainsKey(schemeType))
                return false;

            //Retrieve all library objects
            var lobjs = contextDoc.Library.GetAllLibraryObjectsVMs(schemeType, false, false);

            //There are no library devices.
            if (!lobjs.Any())
                return false;

            // Stays null for master devices, which are matched by CanBeMasterDevice instead. For a
            // slave or complex device it holds the child types its root master supports, and it
            // stays null if that master is missing, which then rejects every candidate.
            IEnumerable<String> devLogicalTypesToFilter = null;

            // Device types other than master, slave and complex cannot be replaced.
            if (deviceToReplace.DevType != LogicalDeviceTypeM.Master)
            {
                if (deviceToReplace.DevType == LogicalDeviceTypeM.Slave)
                {
                    LogicalDeviceVM md = (LogicalDeviceVM)deviceToReplace.RootAsMasterDevice;
                    if (md != null)
                        devLogicalTypesToFilter = md.GetSupportedSlaveChildren();
                }
                else if (deviceToReplace.DevType == LogicalDeviceTypeM.Complex)
                {
                    LogicalDeviceVM md = (LogicalDeviceVM)deviceToReplace.RootAsMasterDevice;
                    if (md != null)
                        devLogicalTypesToFilter = md.GetSupportedComplexChildren();
                }
                else
                    return false;
            }

            // An element can replace another element only if input/output connection definition are the same and if element state definition are the same
            var fIndentifiedobjs = lobjs.Where(libObjVM =>
            {
                LibraryLogicalDevice device = libObjVM.LibObject as LibraryLogicalDevice;

                if (device != null && ((deviceToReplace.DevType == LogicalDeviceTypeM.Master && device.CanBeMasterDevice()) || (deviceToReplace.DevType != LogicalDeviceTypeM.Master && devLogicalTypesToFilter != null && device.HasAnyLogicalType(devLogicalTypesToFilter))))
                    return (libObjVM).IsVisible;

                return false;
            });

            // The Where is deferred, so the filter runs here and again when the dialog enumerates
            // the candidates.
            if (!fIndentifiedobjs.Any())
                return false;

            var selDev = SafePlcApi.Current.SimpleDialogProvider.ShowTreeView("IDS_Replace_Device", "IDS_Select_Device_For_Replacement", fIndentifiedobjs, null, "ReplaceDevDialogTreeViewItemTemplate");
            if (selDev != null)
            {
                // Picking a folder node ends the command with false.
                if (selDev is LibraryObjectVM && !((LibraryObjectVM) selDev).IsFolder)
                {
                    //instantiate selected logical device
                    LibraryObjectVM lobj = (LibraryObjectVM)selDev;

                    //get visual child of logical device
                    var logBehindVisual = deviceToReplace.GetVisualChildForSchemeType(contextDoc.ActiveSchemeVM.SchemeType);

                    if (logBehindVisual != null)
                    {
                        // The new device is dropped at the old visual's absolute top-left corner;
                        // the command succeeds only when the drop returns at least one object.
                        var retObjs = contextDoc.ActiveSchemeVM.ActiveSheetVM.DoLibraryDrop(lobj.Id, new Point(logBehindVisual.AbsLeft, logBehindVisual.AbsTop), true, null);
                        var result = retObjs;
                        return retObjs != null && result.Any();
                    }
                }
            }

            return false;
        }
    }
}
