/*
 * Display wrapper for a library slave device, with a lazily built list of profile wrappers. A
 * shared None instance, built on a null device info, stands for no device and shows "IDS_None"
 * through L().
 */
using System.Collections.Generic;
using System.Linq;
using SafePLC.LORRITOR.Import;
using SafePlc.Common.Localization.Extensions;

namespace PrilaVo.View.ViewModels.LibraryStructureViewModels
{
    public class LibrarySlaveDeviceViewModel
    {
        static LibrarySlaveDeviceViewModel()
        {
            None = new LibraryEmptySlaveDeviceViewModel();
        }

        public LibrarySlaveDeviceViewModel(ILibrarySlaveDeviceInfo slaveDeviceInfo)
        {
            _slaveDeviceInfo = slaveDeviceInfo;
        }

        public static LibrarySlaveDeviceViewModel None { get; }

        public IEnumerable<LibraryProfileViewModel> Profiles
        {
            get
            {
                // The list is built on first read and cached. For None, InitializeProfiles returns
                // null, so nothing is cached and each read returns null.
                return _profiles ?? (_profiles = InitializeProfiles());
            }
        }

        /// <summary>
        /// None returns null here; PrilaVoViewModel passes that value to the collector when None is
        /// selected.
        /// </summary>
        public ILibrarySlaveDeviceInfo GetSlaveDeviceInfo()
        {
            return _slaveDeviceInfo;
        }

        public virtual string Name => _slaveDeviceInfo.DisplayName;

        private IList<LibraryProfileViewModel> InitializeProfiles()
        {
            return _slaveDeviceInfo?.ProfilesInfo.Select(x => new LibraryProfileViewModel(x)).ToList();
        }

        private readonly ILibrarySlaveDeviceInfo _slaveDeviceInfo;

        private IList<LibraryProfileViewModel> _profiles;
    }

    public class LibraryEmptySlaveDeviceViewModel : LibrarySlaveDeviceViewModel
    {
        public LibraryEmptySlaveDeviceViewModel() : base(null)
        {
        }

        public override string Name => "IDS_None".L();
    }
}
