/*
 * One slot of a slave device, whose child view models are its modules, created on first access
 * from the module list given by the caller. The slot's name comes from the model. When the model
 * has none, it is "Slot n" by 1-based position among the parent device's slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrilaVo.View.Services.Collector.Interfaces;
using SafePLC.LORRITOR.Import.Model;

namespace PrilaVo.View.ViewModels.LORRITORStructureViewModels
{
    public class LORRITORDeviceSlotViewModel : LORRITORObjectViewModel<IESISlaveDeviceSlot>
    {
        /// <summary>
        /// Supplied by the caller rather than read from the model; the device passes the slot's
        /// modules already materialized.
        /// </summary>
        private readonly IEnumerable<IESIModule> _sourceModules;
        private IList<LORRITORDeviceModuleViewModel> _modules;

        public LORRITORDeviceSlotViewModel(IESISlaveDeviceSlot model, IEnumerable<IESIModule> modules, LORRITORObjectViewModel parent, IESIDataCollector lorritorDataCollector)
            : base(model, parent, lorritorDataCollector)
        {
            _sourceModules = modules;
        }

        public override string Name => GetSlotName();

        protected override IEnumerable<LORRITORObjectViewModel> GetNestedElements()
        {
            return Modules;
        }

        public IEnumerable<LORRITORDeviceModuleViewModel> Modules => _modules ?? (_modules = InitializeDeviceModules().ToList());

        private string GetSlotName()
        {
            return Model.Name ?? GenerateSlotName();
        }

        /// <summary>
        /// Needs a parent device. The position is taken from the device's Slots, which only holds
        /// slots that have modules, so numbering skips empty model slots. If this slot is not in
        /// that list, IndexOf gives -1 and the name becomes "Slot 0".
        /// </summary>
        private string GenerateSlotName()
        {
            var device = FindParentViewModel<LORRITORDeviceViewModel>();
            var index = device.Slots.ToList().IndexOf(this);
            return $"Slot {++index}";
        }

        /// <summary>
        /// Select is deferred; the Modules property materializes it once, so each module view model
        /// is created only once.
        /// </summary>
        private IEnumerable<LORRITORDeviceModuleViewModel> InitializeDeviceModules()
        {
            return _sourceModules.Select(x => new LORRITORDeviceModuleViewModel(x, this, DataCollector));
        }
    }
}
