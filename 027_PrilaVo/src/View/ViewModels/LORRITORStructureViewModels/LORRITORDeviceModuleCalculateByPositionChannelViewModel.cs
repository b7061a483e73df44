/*
 * A placeholder channel option shown as "Calculate by position"; it has no model, parent or data
 * collector, so any member that touches Model would meet null.
 */
namespace PrilaVo.View.ViewModels.LORRITORStructureViewModels
{
    public class LORRITORDeviceModuleCalculateByPositionChannelViewModel : LORRITORDeviceModuleChannelViewModel
    {
        public LORRITORDeviceModuleCalculateByPositionChannelViewModel()
            : base(null, null, null)
        {
        }

        public override string Name => "Calculate by position";
    }
}
