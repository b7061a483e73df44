/*
 * Runs a LORRITOR import in one of two modes and reports whether it succeeded. The data collector
 * keeps its contents between calls, so each public entry point clears it first. Profile mode then
 * puts a snapshot of the chosen device into the collector. After that, both modes follow the same
 * path: file picker, view creation, modal dialog. If the picker returns no path, the dialog is
 * never shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PrilaVo.View;
using PrilaVo.View.Services.Collector.Interfaces;
using SafePlc.Common.Localization.Extensions;
using SafePLC.Common.Gui.Helpers;
using SafePLC.Common.Gui.Interactions;
using SafePLC.LORRITOR.Import;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;
using SafePLC.LibrarySlaveDeviceEditor.View.SlaveDevices;

namespace SafePLC.LibrarySlaveDeviceEditor.View
{
    /// <summary>
    /// Opens the vendor LORRITOR file picker and the import dialog, in device mode or profile mode, and
    /// returns whether the dialog reported success.
    /// </summary>
    public class LibraryPrilaVoAdapter
    {
        private readonly IInteractionHandler _interactionHandler;
        /// <summary>
        /// The collector keeps its data between imports, which is why both entry points empty it
        /// before anything else.
        /// </summary>
        private readonly IESIDataCollector _lorritorDataCollector;
        private readonly PrilaVoViewFactory _prilaVoViewFactory;

        public LibraryPrilaVoAdapter(IInteractionHandler interactionHandler, IESIDataCollector lorritorDataCollector, PrilaVoViewFactory prilaVoViewFactory)
        {
            _interactionHandler = interactionHandler;
            _lorritorDataCollector = lorritorDataCollector;
            _prilaVoViewFactory = prilaVoViewFactory;
        }

        /// <summary>
        /// Device mode starts with an empty collector, with no device put into it beforehand.
        /// </summary>
        public bool ImportSlaveDevice()
        {
            ClearDataCollector();
            return Import(PrilaVoViewMode.Device);
        }
        /// <summary>
        /// Clearing has to come before seeding; in the reverse order the device just added would be
        /// wiped. The device must not be null, because its members are read to build the snapshot.
        /// </summary>
        public bool ImportProfiles(SlaveDeviceItemViewModel device)
        {
            ClearDataCollector();
            IncludeDeviceIntoImport(device);
            return Import(PrilaVoViewMode.Profiles);
        }

        /// <summary>
        /// Returns false without opening a dialog when the picker is cancelled or gives an empty
        /// path. Otherwise it returns whatever the dialog reports.
        /// </summary>
        private bool Import(PrilaVoViewMode mode)
        {
            var dialogWindowDescriptor = new DialogWindowDescriptor
            {
                Title = "IDS_Import_Slave_Device".L(),
                DefaultHeight = 400,
                DefaultWidth = 700
            };
            
            // Only files with the .xml extension are offered in the picker.
            var fileFilter = new FileFilter { Title = "LORRITOR File", Extension = ".xml" };
            var fileFilters = new List<FileFilter> { fileFilter };

            var file = _interactionHandler.GetFilePath(GetFilePathReason.OpenFile, fileFilters, null);
            if (string.IsNullOrEmpty(file))
            {
                return false;
            }

            var settings = new PrilaVoViewSettings { LORRITORFilePath = file, Mode = mode };
            PrilaVoView view;
            // The wait cursor covers only the view creation, where the LORRITOR file is read; it is
            // restored before the modal dialog opens.
            using (new OverrideCursor(Cursors.Wait))
            {
                view = _prilaVoViewFactory.CreatePrilaVoView(settings);
            }

            return _interactionHandler.ShowDialog(dialogWindowDescriptor, view);
        }

        private void IncludeDeviceIntoImport(SlaveDeviceItemViewModel device)
        {
            // Profile Id takes the profile's Name, which is its localized display name.
            // ProfilesInfo is a deferred LINQ query, so the device's profiles are read when the
            // collector enumerates it, not when this method runs.
            var libraryDeviceInfo = new LibrarySlaveDeviceInfo
            {
                Id = device.Id,
                DisplayName = device.DisplayName,
                ECatVendorId = device.ECatVendorId,
                ECatProductCode = device.ECatProductCode,
                ProfilesInfo = device.Profiles.Select(x=>new LibrarySlaveDeviceProfileInfo
                { 
                    Id = x.Name, 
                    ModuleIndent = x.ModuleIndent 
                }),
                AllowedChildrenLogTypes = device.AllowedChildrenLogTypes
            };
            
            _lorritorDataCollector.IncludeSlaveDeviceToImport(libraryDeviceInfo);
        }

        private void ClearDataCollector()
        {
            _lorritorDataCollector.ClearImportingData();
        }

        /// <summary>
        /// Plain property bags that satisfy the collector's interfaces; they exist only to carry
        /// the device snapshot into the import.
        /// </summary>
        private class LibrarySlaveDeviceInfo : ILibrarySlaveDeviceInfo
        {
            public string Id { get; set; }
            public string DisplayName { get; set; }
            public string ECatVendorId { get; set; }
            public string ECatProductCode { get; set; }
            public IEnumerable<ILibrarySlaveDeviceProfileInfo> ProfilesInfo { get; set; }
            public LibraryLogType AllowedChildrenLogTypes { get; set; }
        }

        private class LibrarySlaveDeviceProfileInfo : ILibrarySlaveDeviceProfileInfo
        {
            public string Id { get; set; }
            public string ModuleIndent { get; set; }
        }
    }
}
