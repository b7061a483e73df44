/*
 * View model for one slave device in the import tree. It exposes table columns such as name,
 * vendor, codes, icon and preview, uses its slots as selection children, and is its own import
 * settings object. Selecting or deselecting the device adds or removes its entry in the data
 * collector. Custom names are checked against the other devices through a rename service, which
 * needs the parent structure, so the parent must be given at construction. A command lets the user
 * replace the preview through the structure's interaction handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using PrilaVo.View.Helpers;
using PrilaVo.View.Services;
using PrilaVo.View.Services.Collector.Interfaces;
using Prism.Commands;
using SafePLC.LORRITOR.Import;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Settings;

namespace PrilaVo.View.ViewModels.LORRITORStructureViewModels
{
    public class LORRITORDeviceViewModel : LORRITORObjectViewModel<IESISlaveDevice, IESISlaveDeviceImportSettings>, IESISlaveDeviceImportSettings
    {
        /// <summary>
        /// Built in the constructor and used by the CustomName setter for clash checks and
        /// proposals.
        /// </summary>
        private readonly LORRITORDeviceViewModelRenameService _renameService;
        private IList<LORRITORDeviceSlotViewModel> _slots;

        private string _customName;
        private ImageSource _icon;
        private ImageSource _preview;
        private ICommand _changePreviewCommand;

        public LORRITORDeviceViewModel(IESISlaveDevice model, LORRITORObjectViewModel parent, IESIDataCollector lorritorDataCollector)
            : base(model, parent, lorritorDataCollector)
        {
            // The base constructor has already stored the parent reference, so the structure
            // lookup inside works here.
            InitializeRenameService(out _renameService);
        }

        #region Table Properties

        public IEnumerable<LORRITORDeviceSlotViewModel> Slots => _slots ?? (_slots = InitializeDeviceSlots().ToList());

        public string DeviceName => GetDeviceName();

        public string VendorName => Model.VendorName;

        public string ProductCode => Model.ProductCode;

        public string RevisionNo => Model.RevisionNo;

        /// <summary>
        /// Read from the model on first access and cached; a null icon is read again on each
        /// access.
        /// </summary>
        public ImageSource Icon => _icon ?? (_icon = Model.Icon);

        public ImageSource Preview
        {
            // Falls back to the default preview without storing it, so PreviewPath stays unset
            // until the user picks an image.
            get => _preview ?? LORRITORDevicePreviewHelper.GetDefaultPreview();
            set
            {
                _preview = value;
                RaisePropertyChanged();
            }
        }

        public ICommand ChangePreviewCommand => _changePreviewCommand ??
                                                (_changePreviewCommand = new DelegateCommand(ExecuteChangePreviewCommand));

        #endregion

        public override string Name => GetDeviceName();

        protected override IEnumerable<LORRITORObjectViewModel> GetNestedElements()
        {
            return Slots;
        }

        protected override void OnSelectionChanged(bool isSelected)
        {
            if (isSelected)
            {
                DataCollector.IncludeDeviceToImport(DataCollectorEntry);
            }
            else
            {
                DataCollector.RemoveDeviceFromImport(DataCollectorEntry);
            }
        }

        protected override IESISlaveDeviceImportSettings GetSettings()
        {
            return this;
        }

        /// <summary>
        /// Returns the device name while no custom name is stored.
        /// </summary>
        public string CustomName
        {
            get => !string.IsNullOrEmpty(_customName) ? _customName : GetDeviceName();
            // The value may be replaced by a proposal or refused. PropertyChanged is raised in
            // every case so the binding reads back what was actually kept.
            set
            {
                ApplyCustomDeviceName(value);
                RaisePropertyChanged();
            }
        }

        public string PreviewPath { get; set; }

        /// <summary>
        /// Flattens every module of every slot into the module entries used for import.
        /// </summary>
        public IEnumerable<IDataCollectorEntry<IESIModule, IESIModuleImportSettings>> ModuleEntries => Slots.SelectMany(x => x.Modules).Select(x => x.DataCollectorEntry);

        #region Initialize

        private void InitializeRenameService(out LORRITORDeviceViewModelRenameService service)
        {
            var structure = FindParentViewModel<LORRITORStructureViewModel>();
            service = new LORRITORDeviceViewModelRenameService(this, structure);
        }

        /// <summary>
        /// Slots without modules are skipped; their module list is materialized once and handed to
        /// the slot view model.
        /// </summary>
        private IEnumerable<LORRITORDeviceSlotViewModel> InitializeDeviceSlots()
        {
            foreach (var slot in Model.Slots)
            {
                var deviceModules = slot.Modules.ToList();
                if (deviceModules.Any())
                {
                    yield return new LORRITORDeviceSlotViewModel(slot, deviceModules, this, DataCollector);
                }
            }
        }

        #endregion

        /// <summary>
        /// Example: Name null and Id " 1234 " give "1234"; both null give "n/a".
        /// </summary>
        private string GetDeviceName()
        {
            return (Model.Name ?? Model.Id ?? "n/a").Trim();
        }

        /// <summary>
        /// A unique name is stored as given. On a clash the proposal is stored only if the user
        /// accepts, otherwise the old custom name stays. Other devices are compared by their
        /// CustomName, which falls back to the device name, so two unrenamed identical devices
        /// already clash.
        /// </summary>
        private void ApplyCustomDeviceName(string name)
        {
            if (_renameService.IsDeviceNameValid(name))
            {
                _customName = name;
            }
            else if (_renameService.TryGetProposedName(name, out var proposedName))
            {
                _customName = proposedName;
            }
        }

        /// <summary>
        /// Nothing changes when the helper reports that no preview was chosen.
        /// </summary>
        private void ExecuteChangePreviewCommand()
        {
            if (!LORRITORDevicePreviewHelper.TryGetPreview(FindParentViewModel<LORRITORStructureViewModel>().InteractionHandler, out var preview, out var previewPath))
            {
                return;
            }

            Preview = preview;
            PreviewPath = previewPath;
        }
    }
}
