/*
 * Display wrapper for a library profile: Name is the profile Id passed through L(), and
 * ModuleIndent is passed through unchanged.
 */
using SafePLC.LORRITOR.Import;
using SafePlc.Common.Localization;
using SafePlc.Common.Localization.Extensions;

namespace PrilaVo.View.ViewModels.LibraryStructureViewModels
{
    public class LibraryProfileViewModel
    {
        public LibraryProfileViewModel(ILibrarySlaveDeviceProfileInfo profileInfo)
        {
            _profileInfo = profileInfo;
        }

        public string Name => _profileInfo.Id.L();

        public string ModuleIndent => _profileInfo.ModuleIndent;

        private readonly ILibrarySlaveDeviceProfileInfo _profileInfo;
    }
}
