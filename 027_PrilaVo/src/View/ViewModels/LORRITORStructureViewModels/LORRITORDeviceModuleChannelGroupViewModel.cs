/*
 * Presents one analog output group of an imported device module as a list of selectable channels,
 * and acts as that group's import settings because GetSettings returns the view model itself. The
 * channel list is built on first access and also serves as this node's nested elements. Setting
 * SelectedChannel updates the chosen output and the calculate-by-position flag, tells the
 * enclosing module view model, and then raises change notification.
 */
using System.Collections.Generic;
using System.Linq;
using PrilaVo.View.Services.Collector.Interfaces;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Settings;
using SafePlc.Common.Localization.Extensions;

namespace PrilaVo.View.ViewModels.LORRITORStructureViewModels
{
    public class LORRITORDeviceModuleChannelGroupViewModel : LORRITORObjectViewModel<IESIAnalogOutputGroup, IESIAnalogOutputGroupImportSettings>, IESIAnalogOutputGroupImportSettings
    {
        private readonly IESIAnalogOutputGroup _group;
        private IList<LORRITORDeviceModuleChannelViewModel> _channels;
        private LORRITORDeviceModuleChannelViewModel _selectedChannel;

        /// <summary>
        /// The two pseudo-channels are static, so every group shares the same instances, and
        /// SelectedChannel relies on this by comparing references.
        /// </summary>
        static LORRITORDeviceModuleChannelGroupViewModel()
        {
            NoneChannel = new LORRITORDeviceModuleNoneChannelViewModel();
            CalculateByPositionChannel = new LORRITORDeviceModuleCalculateByPositionChannelViewModel();
        }

        public LORRITORDeviceModuleChannelGroupViewModel(IESIAnalogOutputGroup group, LORRITORObjectViewModel parent, IESIDataCollector lorritorDataCollector) : 
            base(group, parent, lorritorDataCollector)
        {
            _group = group;
            // Assigns the field directly rather than through the setter, so SelectedAnalogOutput
            // and CalculateSpeedByPosition keep their defaults and the parent is not notified at
            // construction.
            _selectedChannel = NoneChannel;
        }

        public static LORRITORDeviceModuleNoneChannelViewModel NoneChannel { get; }

        public static LORRITORDeviceModuleCalculateByPositionChannelViewModel CalculateByPositionChannel { get; }

        /// <summary>
        /// ToList makes the channel view models once, so later enumerations return the same
        /// instances.
        /// </summary>
        public IEnumerable<LORRITORDeviceModuleChannelViewModel> Channels => _channels ?? (_channels = InitializeChannels().ToList());

        public LORRITORDeviceModuleChannelViewModel SelectedChannel
        {
            get => _selectedChannel;
            set
            {
                _selectedChannel = value;
                SelectedAnalogOutput = _selectedChannel.Model;
                // True only for the shared calculate-by-position instance; picking a real output
                // afterwards resets it to false.
                CalculateSpeedByPosition = ReferenceEquals(_selectedChannel, CalculateByPositionChannel); 
                // The parent is told only after both derived properties are updated, so it sees
                // consistent values.
                NotifyParentModuleThatSelectedChannelIsChanged();
                RaisePropertyChanged(nameof(SelectedChannel));
            }
        }

        public AnalogOutputGroupType Type => _group.GroupType;

        public override string Name => GetChannelGroupName();

        protected override IEnumerable<LORRITORObjectViewModel> GetNestedElements() => Channels;

        protected override IESIAnalogOutputGroupImportSettings GetSettings() => this;

        public IESIAnalogOutput SelectedAnalogOutput { get; private set; }

        public bool CalculateSpeedByPosition { get; private set; }

        private string GetChannelGroupName()
        {
            switch (_group.GroupType)
            {
                case AnalogOutputGroupType.Position:
                    return "IDS_Position".L();
                case AnalogOutputGroupType.Speed:
                    return "IDS_Speed".L();
                default:
                    // This fallback name is not localized.
                    return "Group";
            }
        }

        /// <summary>
        /// Yields the none entry first, then calculate-by-position for Speed groups only, then one
        /// view model per model output in model order; a Speed group with two outputs gives four
        /// entries.
        /// </summary>
        private IEnumerable<LORRITORDeviceModuleChannelViewModel> InitializeChannels()
        {
            yield return NoneChannel;

            if (_group.GroupType == AnalogOutputGroupType.Speed) yield return CalculateByPositionChannel;

            foreach (var channelViewModel in Model.AnalogOutputs.Select(x => new LORRITORDeviceModuleChannelViewModel(x, this, DataCollector)))
            {
                yield return channelViewModel;
            }
        }

        private void NotifyParentModuleThatSelectedChannelIsChanged()
        {
            FindParentViewModel<LORRITORDeviceModuleViewModel>().OnSelectedChannelChanged();
        }
    }
}
