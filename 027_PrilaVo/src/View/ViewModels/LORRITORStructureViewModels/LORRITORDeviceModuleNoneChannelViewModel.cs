/*
 * A placeholder channel option meaning "no channel"; its name is the localized text for the
 * IDS_None key and it carries no model.
 */
using SafePlc.Common.Localization.Extensions;

namespace PrilaVo.View.ViewModels.LORRITORStructureViewModels
{
    public class LORRITORDeviceModuleNoneChannelViewModel : LORRITORDeviceModuleChannelViewModel
    {
        public LORRITORDeviceModuleNoneChannelViewModel()
            : base(null, null, null)
        {
        }

        public override string Name => "IDS_None".L();
    }
}
