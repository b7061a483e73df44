/*
 * Root of the import tree. It wraps the structure and creates one device view model per slave
 * device on first access. It holds a weak link to the import view model, through which it provides
 * the interaction handler that devices use for their dialogs. It has no parent and a null Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrilaVo.View.Services.Collector.Interfaces;
using SafePLC.Common.Gui.Interactions;
using SafePLC.LORRITOR.Import.Model;

namespace PrilaVo.View.ViewModels.LORRITORStructureViewModels
{
    public class LORRITORStructureViewModel : LORRITORObjectViewModel<IESIStructure>
    {
        private readonly WeakReference _importViewModelReference;
        private IList<LORRITORDeviceViewModel> _lorritorDevices;

        public LORRITORStructureViewModel(IESIStructure lorritorStructure, PrilaVoViewModel importViewModel, IESIDataCollector lorritorDataCollector)
            : base(lorritorStructure, null, lorritorDataCollector)
        {
            // Weak, so the tree does not keep the import view model alive; once it is collected,
            // InteractionHandler is null and rename prompts are refused.
            _importViewModelReference = new WeakReference(importViewModel);
        }

        /// <summary>
        /// Each device's constructor looks this structure up through the parent chain, which works
        /// because devices are only created after this object exists.
        /// </summary>
        public IEnumerable<LORRITORDeviceViewModel> Devices => _lorritorDevices ?? (_lorritorDevices = InitializeDevices().ToList());

        public IInteractionHandler InteractionHandler => GetImportViewModel()?.GetInteractionHandler();

        public override string Name => null;

        protected override IEnumerable<LORRITORObjectViewModel> GetNestedElements()
        {
            return Devices;
        }

        private IEnumerable<LORRITORDeviceViewModel> InitializeDevices()
        {
            // Deferred until Devices materializes it; passing this as parent is what lets devices
            // find their siblings when renaming.
            return Model.SlaveDevices.Select(x => new LORRITORDeviceViewModel(x, this, DataCollector));
        }

        private PrilaVoViewModel GetImportViewModel()
        {
            return _importViewModelReference?.Target as PrilaVoViewModel;
        }
    }
}
