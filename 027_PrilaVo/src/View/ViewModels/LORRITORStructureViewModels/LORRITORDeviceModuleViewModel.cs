/*
 * Represents one module of a slave device in the import tree and is also its own import settings
 * object. Its channel groups are built on first access from the model's analog output groups,
 * skipping empty ones, and they are its selection children. Selecting or deselecting the module
 * adds or removes its data collector entry. OnSelectedChannelChanged refreshes the position and
 * speed icons from the selections in the first two groups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PrilaVo.View.Services.Collector.Interfaces;
using SafePLC.LORRITOR.Import;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Settings;

namespace PrilaVo.View.ViewModels.LORRITORStructureViewModels
{
    public class LORRITORDeviceModuleViewModel : LORRITORObjectViewModel<IESIModule, IESIModuleImportSettings>, IESIModuleImportSettings
    {
        /// <summary>
        /// Filled once on first access to ChannelGroups, so later changes to the model's groups are
        /// not picked up.
        /// </summary>
        private IList<LORRITORDeviceModuleChannelGroupViewModel> _channelGroups;

        private Visibility _speedIconVisibility;
        private Visibility _positionIconVisibility;
        public LORRITORDeviceModuleViewModel(IESIModule model, LORRITORObjectViewModel parent, IESIDataCollector lorritorDataCollector)
            : base(model, parent, lorritorDataCollector)
        {
            // Both icons start hidden until a channel selection is evaluated.
            _speedIconVisibility = Visibility.Collapsed;
            _positionIconVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The view model itself implements IESIModuleImportSettings, so the data collector entry
        /// reads its settings straight from this object.
        /// </summary>
        protected override IESIModuleImportSettings GetSettings()
        {
            return this;
        }

        public IEnumerable<LORRITORDeviceModuleChannelGroupViewModel> ChannelGroups => _channelGroups ??
                                                                                  (_channelGroups =
                                                                                      InitializeChannelGroups().ToList());

        public Visibility SpeedIconVisibility
        {
            get => _speedIconVisibility;
            set
            {
                _speedIconVisibility = value;
                RaisePropertyChanged();
            }
        }

        public Visibility PositionIconVisibility
        {
            get => _positionIconVisibility;
            set
            {
                _positionIconVisibility = value;
                RaisePropertyChanged();
            }
        }

        public LORRITORDeviceViewModel GetParentDevice()
        {
            return FindParentViewModel<LORRITORDeviceViewModel>();
        }
        /// <summary>
        /// Exposes each channel group's data collector entry for the import.
        /// </summary>
        public IEnumerable<IDataCollectorEntry<IESIAnalogOutputGroup, IESIAnalogOutputGroupImportSettings>> GroupEntries => ChannelGroups.Select(x => x.DataCollectorEntry);

        public override string Name => GetDeviceModuleName();

        protected override IEnumerable<LORRITORObjectViewModel> GetNestedElements()
        {
            return ChannelGroups;
        }

        /// <summary>
        /// Called from IsSelected after the children have been updated, keeping the collector's
        /// module list in step with the selection.
        /// </summary>
        protected override void OnSelectionChanged(bool isSelected)
        {
            if (isSelected)
            {
                DataCollector.IncludeModuleToImport(DataCollectorEntry);
            }
            else
            {
                DataCollector.RemoveModuleFromImport(DataCollectorEntry);
            }
        }

        /// <summary>
        /// Needs at least two channel groups: group 0 drives the position icon and group 1 drives
        /// the speed icon. With fewer groups the list indexer throws. An icon is shown whenever its
        /// group's selection is anything other than the shared NoneChannel value.
        /// </summary>
        internal void OnSelectedChannelChanged()
        {
            var channelGroups = ChannelGroups.ToList();

            var ch1Selected = channelGroups[0].SelectedChannel;
            PositionIconVisibility = ch1Selected == LORRITORDeviceModuleChannelGroupViewModel.NoneChannel ? Visibility.Collapsed : Visibility.Visible;

            var ch2Selected = channelGroups[1].SelectedChannel;
            SpeedIconVisibility = ch2Selected == LORRITORDeviceModuleChannelGroupViewModel.NoneChannel ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Deferred with yield and run once by the ToList in ChannelGroups. Groups without analog
        /// outputs are dropped, so indices 0 and 1 count only non-empty groups.
        /// </summary>
        private IEnumerable<LORRITORDeviceModuleChannelGroupViewModel> InitializeChannelGroups()
        {
            foreach (var channelGroup in Model.AnalogOutputGroups)
            {
                if (channelGroup.AnalogOutputs.ToList().Any())
                {
                    yield return new LORRITORDeviceModuleChannelGroupViewModel(channelGroup, this, DataCollector);
                }
            }
        }

        /// <summary>
        /// Example: name "Servo" with ident "M1" gives "Servo (M1)"; with an empty or null ident it
        /// gives just "Servo".
        /// </summary>
        private string GetDeviceModuleName()
        {
            var moduleName = Model.Name ?? string.Empty;
            var moduleIdent = Model.ModuleIdent ?? string.Empty;
            return string.IsNullOrEmpty(moduleIdent)
                ? moduleName
                : $"{moduleName} ({moduleIdent})";
        }
    }
}
