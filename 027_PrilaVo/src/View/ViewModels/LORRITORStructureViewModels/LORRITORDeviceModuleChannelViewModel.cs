/*
 * View model for one analog output channel of a module. It shows the model's name, or an empty
 * string when that is null, and it is a leaf of the selection tree.
 */
using System.Collections.Generic;
using PrilaVo.View.Services.Collector.Interfaces;
using SafePLC.LORRITOR.Import.Model;

namespace PrilaVo.View.ViewModels.LORRITORStructureViewModels
{
    public class LORRITORDeviceModuleChannelViewModel : LORRITORObjectViewModel<IESIAnalogOutput>
    {
        public LORRITORDeviceModuleChannelViewModel(IESIAnalogOutput model, LORRITORObjectViewModel parent, IESIDataCollector lorritorDataCollector)
            : base(model, parent, lorritorDataCollector)
        {
        }

        public override string Name => Model.Name ?? string.Empty;

        /// <summary>
        /// An empty array ends selection propagation at channels.
        /// </summary>
        protected override IEnumerable<LORRITORObjectViewModel> GetNestedElements()
        {
            return new LORRITORObjectViewModel[0];
        }
    }
}
