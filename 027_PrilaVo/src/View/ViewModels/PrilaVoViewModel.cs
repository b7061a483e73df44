/*
 * The constructor fills the slave device list, with None first, from the library provider and
 * subscribes to the shared collector's status changes. ApplySettings and the load command both
 * read a file through the import service into device view models. These are shown through a
 * filtered collection view, and each one is given this view model and the collector. Selecting a
 * slave device and working in the per-device view models feed the collector. Each status change
 * the collector reports decides whether slave selection stays open and whether the import command
 * is enabled. Import hands the collected data to the SafePLC service between the ImportStarted and
 * ImportCompleted events.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using PrilaVo.View.Services.Collector.Interfaces;
using PrilaVo.View.ViewModels.LORRITORStructureViewModels;
using PrilaVo.View.ViewModels.LibraryStructureViewModels;
using Prism.Commands;
using Prism.Mvvm;
using SafePLC.Common.Gui.Helpers;
using SafePLC.Common.Gui.Interactions;
using SafePLC.Common.ServiceProvider.Interfaces;
using SafePLC.LORRITOR.Import;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Result;

namespace PrilaVo.View.ViewModels
{
    /// <summary>
    /// Backs PrilaVoView. It lists the devices of an LORRITOR file and hands the data gathered by the
    /// shared collector to the import service.
    /// </summary>
    public class PrilaVoViewModel : BindableBase
    {
        /// <summary>
        /// The library list is read once here, so it reflects the library as it stood when this
        /// instance was built.
        /// </summary>
        public PrilaVoViewModel(IESIService lorritorService,
                                  IESIDataCollector lorritorDataCollector,
                                  IInteractionHandler interactionHandler,
                                  ISafePlcPrilaVoService safePlcPrilaVoService,
                                  IESILibraryDataProvider libraryDataProvider)
        {
            _lorritorService = lorritorService;
            _lorritorDataCollector = lorritorDataCollector;
            _lorritorDataCollector.ImportingDataStatusChanged += PrilaVoService_OnImportingDataStatusChanged;
            _interactionHandler = interactionHandler;
            _safePlcPrilaVoService = safePlcPrilaVoService;
            _libraryDataProvider = libraryDataProvider;

            _lorritorDevices = new ObservableCollection<LORRITORDeviceViewModel>();
            _librarySlaveDevices = new ObservableCollection<LibrarySlaveDeviceViewModel>();
            LoadLibrarySlaveDevices();

            // Slave selection starts open and closes only once the collector reports
            // DeviceImportingDataComplete.
            _isSlaveDeviceSelectionAllowed = true;

            EmptyFileMessageVisibility = Visibility.Collapsed;
        }
        
        public ICommand LoadLORRITORFileCommand
        {
            get
            {
                // Commands are created on first read and cached, so bindings always get the same
                // instance.
                return _loadLORRITORFileCommand ?? (_loadLORRITORFileCommand = new DelegateCommand(ExecuteLoadLORRITORFileCommand));
            }
        }

        public ICommand ImportCommand
        {
            get
            {
                // Whether import can run is checked again each time the collector's status
                // changes, through RaiseCanExecuteChanged in the status handler.
                return _importCommand ?? (_importCommand = new DelegateCommand(ExecuteImportCommand, CanExecuteImportCommand));
            }
        }

        public ICollectionView LORRITORDevices
        {
            get
            {
                // The filtered view is built on first access, and the filter is installed only
                // then.
                return _lorritorDevicesDefaultView ?? (_lorritorDevicesDefaultView = CreateLORRITORDevicesCollectionView());
            }
        }

        public bool AllowDeviceSelection
        {
            get => _allowDeviceSelection;
            set
            {
                _allowDeviceSelection = value;
                RaisePropertyChanged(nameof(AllowDeviceSelection));
            }
        }

        public LORRITORObjectViewModel SelectedLORRITORObject
        {
            get => _selectedLORRITORObject;
            set
            {
                _selectedLORRITORObject = value;
                RaisePropertyChanged(nameof(SelectedLORRITORObject));
            }
        }

        public ICollectionView LibrarySlaveDevices
        {
            // GetDefaultView returns the collection's shared default view, so every binding to it
            // shares the same current item and filtering.
            get { return _librarySlaveDevicesDefaultView ?? (_librarySlaveDevicesDefaultView = CollectionViewSource.GetDefaultView(_librarySlaveDevices)); }
        }

        public LibrarySlaveDeviceViewModel SelectedSlaveDevice
        {
            // A null selection reads back as None, so the view always sees an entry, while the
            // field keeps the raw value.
            get { return _selectedSlaveDevice ?? LibrarySlaveDeviceViewModel.None; }
            set
            {
                _selectedSlaveDevice = value;
                // Choosing None sends null to the collector, because None wraps a null device
                // info; this is the same as clearing the selection.
                _lorritorDataCollector.IncludeSlaveDeviceToImport(_selectedSlaveDevice?.GetSlaveDeviceInfo());
                RaisePropertyChanged(nameof(SelectedSlaveDevice));
            }
        }

        public bool IsSlaveDeviceSelectionAllowed
        {
            get { return _isSlaveDeviceSelectionAllowed; }
            set
            {
                _isSlaveDeviceSelectionAllowed = value;
                RaisePropertyChanged(nameof(IsSlaveDeviceSelectionAllowed));
            }
        }

        public Visibility EmptyFileMessageVisibility
        {
            get => _emptyFileMessageVisibility;
            set
            {
                _emptyFileMessageVisibility = value;
                RaisePropertyChanged(nameof(EmptyFileMessageVisibility));
            }
        }

        public event Action ImportStarted = () => { };
        public event Action ImportCompleted = () => { };

        /// <summary>
        /// Only PrilaVoViewMode.Device allows device selection; every other mode turns it off
        /// before the file is loaded.
        /// </summary>
        internal void ApplySettings(PrilaVoViewSettings settings)
        {
            AllowDeviceSelection = settings.Mode == PrilaVoViewMode.Device;

            LoadLORRITORStructure(settings.LORRITORFilePath);
        }

        /// <summary>
        /// Offers None and the slave devices the library holds now as targets for new profiles.
        /// </summary>
        private void LoadLibrarySlaveDevices()
        {
            // None is added first, so it is the first entry in the list.
            _librarySlaveDevices.Add(LibrarySlaveDeviceViewModel.None);

            foreach (var slaveDevice in _libraryDataProvider.GetSlaveDevices())
            {
                _librarySlaveDevices.Add(new LibrarySlaveDeviceViewModel(slaveDevice));
            }
        }

        internal IInteractionHandler GetInteractionHandler()
        {
            return _interactionHandler;
        }

        private void ExecuteLoadLORRITORFileCommand()
        {
            // A null or empty path means no file was chosen, and the current structure is left as
            // it is.
            var filePath = _interactionHandler.GetFilePath(GetFilePathReason.OpenFile);
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            // The wait-cursor helper is disposed when the block exits, even if loading throws.
            using (new OverrideCursor(Cursors.Wait))
            {
                LoadLORRITORStructure(filePath);
            }
        }

        private bool CanExecuteImportCommand()
        {
            // Import is enabled only once the collector holds complete data for either a device or
            // a profile.
            return _lorritorDataCollector.ImportingDataStatus == ImportingDataStatuses.DeviceImportingDataComplete 
                || _lorritorDataCollector.ImportingDataStatus == ImportingDataStatuses.ProfileImportingDataComplete;
        }

        private void ExecuteImportCommand()
        {
            // Both events are raised on the calling thread around a synchronous Import, which is
            // what lets the view show and then clear its wait cursor.
            ImportStarted();

            var importingData = _lorritorDataCollector.GetImportingData();
            _safePlcPrilaVoService.Import(importingData);

            ImportCompleted();
        }

        private void LoadLORRITORStructure(string lorritorFilePath)
        {
            // The list is cleared first, so a file that yields no structure leaves an empty list
            // with the empty-file message shown.
            _lorritorDevices.Clear();

            var lorritorStructure = _lorritorService.GetStructure(lorritorFilePath);

            if (lorritorStructure == null)
            {
                EmptyFileMessageVisibility = Visibility.Visible;
                return;
            }

            InitializeLORRITORDevicesCollection(lorritorStructure);

            // The count is taken through the filtered view, so a file whose devices all lack slots
            // still shows the message. For example, three devices with no slots make the view
            // empty, so the message is set to Visible.
            EmptyFileMessageVisibility = LORRITORDevices.OfType<LORRITORDeviceViewModel>().Any() ? Visibility.Collapsed : Visibility.Visible;
        }

        private void InitializeLORRITORDevicesCollection(IESIStructure lorritorStructure)
        {
            // Each load replaces the structure view model; the devices it builds share this view
            // model and the collector.
            _lorritorStructure = new LORRITORStructureViewModel(lorritorStructure, this, _lorritorDataCollector);

            foreach (var device in _lorritorStructure.Devices)
            {
                _lorritorDevices.Add(device);
            }
        }

        private ICollectionView CreateLORRITORDevicesCollectionView()
        {
            var lorritorDevicesCollectionView = CollectionViewSource.GetDefaultView(_lorritorDevices);

            // Devices with no slots are hidden. The cast holds because the source collection is
            // typed to LORRITORDeviceViewModel.
            lorritorDevicesCollectionView.Filter = x => ((LORRITORDeviceViewModel)x).Slots.Any();

            return lorritorDevicesCollectionView;
        }

        private void PrilaVoService_OnImportingDataStatusChanged()
        {
            // Once device data is complete, slave selection is locked; any other status opens it
            // again.
            IsSlaveDeviceSelectionAllowed = _lorritorDataCollector.ImportingDataStatus != ImportingDataStatuses.DeviceImportingDataComplete;

            // The null check skips the notification if the command has never been read and so does
            // not exist yet.
            _importCommand?.RaiseCanExecuteChanged();
        }

        private readonly ISafePlcPrilaVoService _safePlcPrilaVoService;
        private readonly IESILibraryDataProvider _libraryDataProvider;
        private readonly ObservableCollection<LORRITORDeviceViewModel> _lorritorDevices;
        private readonly ObservableCollection<LibrarySlaveDeviceViewModel> _librarySlaveDevices;
        private LibrarySlaveDeviceViewModel _selectedSlaveDevice;
        private bool _isSlaveDeviceSelectionAllowed;
        private ICollectionView _lorritorDevicesDefaultView;
        private ICollectionView _librarySlaveDevicesDefaultView;
        private LORRITORStructureViewModel _lorritorStructure;
        private LORRITORObjectViewModel _selectedLORRITORObject;
        private DelegateCommand _loadLORRITORFileCommand;
        private DelegateCommand _importCommand;
        private Visibility _emptyFileMessageVisibility;
        private readonly IESIService _lorritorService;
        private readonly IESIDataCollector _lorritorDataCollector;
        private readonly IInteractionHandler _interactionHandler;
        private bool _allowDeviceSelection;
    }
}
