/*
 * Turns the devices and modules chosen for an import, each paired with its import settings, into
 * an IPrilaVoData result. GetImportingData combines the mode, an optional target library device,
 * the converted device list and the separate module list. Each device is converted with only its
 * selected modules. Every module goes through GetModule, which reads the speed and position
 * channel choices from the module's group settings and builds a profile copy for PrilaVoModule.
 * The nested classes are property holders implementing the consumer's interfaces.
 */
using SafePLC.LORRITOR.Import;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Result;
using SafePLC.LORRITOR.Import.Settings;
using SafePLC.LORRITOR.Model;
using SafePLC.LORRITOR.Model.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrilaVo.View.Services.Collector
{
    /// <summary>
    /// Data collector for the LORRITOR import.
    /// </summary>
    public class PrilaVoingDataCollector
    {
        #region Fields

        /// <summary>
        /// Held as given and enumerated again on every GetImportingData call, so a lazy source is
        /// re-evaluated each time.
        /// </summary>
        private readonly IEnumerable<IDataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings>> _devices;
        private readonly IEnumerable<IDataCollectorEntry<IESIModule, IESIModuleImportSettings>> _modules;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="PrilaVoingDataCollector"/>.
        /// </summary>
        /// <param name="devices"></param>
        /// <param name="modules"></param>
        public PrilaVoingDataCollector(IEnumerable<IDataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings>> devices, IEnumerable<IDataCollectorEntry<IESIModule, IESIModuleImportSettings>> modules)
        {
            _devices = devices;
            _modules = modules;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Collect all importing data from model collections and settings.
        /// </summary>
        /// <returns></returns>
        public IPrilaVoData GetImportingData(PrilaVoMode mode, ILibrarySlaveDeviceInfo slaveDeviceInfo)
        {
            // Slave devices are materialized into lists, but Modules stays a lazy query, so each
            // enumeration by the consumer builds new PrilaVoModule objects.
            var importData = new PrilaVoData
            {
                Mode =  mode,
                TargetSlaveDevice = GetTargetSlaveDevice(slaveDeviceInfo),
                SlaveDevices = GetSlaveDevices(_devices),
                Modules = GetModules(_modules),
            };

            return importData;
        }

        #endregion Methods

        #region Private methods

        private static IPrilaVoTargetSlaveDevice GetTargetSlaveDevice(ILibrarySlaveDeviceInfo slaveDeviceInfo)
        {
            // Only the library device's Id is carried over; without a device the result's
            // TargetSlaveDevice is null.
            if (slaveDeviceInfo != null)
            {
                return new PrilaVoTargetSlaveDevice
                {
                    Id = slaveDeviceInfo.Id
                };
            }

            return null;
        }

        private static IEnumerable<IPrilaVoSlaveDevice> GetSlaveDevices(IEnumerable<IDataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings>> devices)
        {
            // ToList converts every device immediately rather than on each enumeration.
            return devices.Select(GetSlaveDevice).ToList();
        }

        private static IPrilaVoSlaveDevice GetSlaveDevice(IDataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings> deviceEntry)
        {
            // Materialized once, so the first module and the Modules property refer to the same
            // objects.
            List<IPrilaVoModule> modules = GetDeviceModules(deviceEntry).ToList();
            var firstModule = modules.FirstOrDefault();
            // Name falls back to the model's name only when CustomName is null; an empty custom
            // name is kept. DefaultModuleIdent is the first selected module's ident, or an empty
            // string when none is selected.
            var slaveDevice = new PrilaVoSlaveDevice
            {
                Name = deviceEntry.Settings.CustomName ?? deviceEntry.Model.Name,
                ProductCode = deviceEntry.Model.ProductCode.Create().ToString(),
                RevisionNo = deviceEntry.Model.RevisionNo.Create().ToString(),
                VendorId = deviceEntry.Model.VendorId.Create().ToString(),
                VendorName = deviceEntry.Model.VendorName.Trim(),
                PreviewPath = deviceEntry.Settings.PreviewPath,
                GroupName = deviceEntry.Model.GroupName.Trim(),
                Icon = deviceEntry.Model.Icon,
                Modules = modules,
                Slots = deviceEntry.Model.Slots,
                DefaultModuleIdent = firstModule?.ModuleIdent ?? String.Empty
            };

            return slaveDevice;
        }

        private static IEnumerable<IPrilaVoModule> GetDeviceModules(IDataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings> deviceEntry)
        {
            // Only entries whose settings mark them as selected are converted, in their original
            // order.
            return deviceEntry.Settings.ModuleEntries.Where(x => x.Settings.IsSelected).Select(GetModule).ToList();
        }

        private static IEnumerable<IPrilaVoModule> GetModules(IEnumerable<IDataCollectorEntry<IESIModule, IESIModuleImportSettings>> moduleEntries)
        {
            // Selection flags are not checked here, unlike GetDeviceModules; every module entry is
            // converted.
            return moduleEntries.Select(GetModule);
        }

        private static IPrilaVoModule GetModule(IDataCollectorEntry<IESIModule, IESIModuleImportSettings> moduleEntry)
        {
            IESIModule module = moduleEntry.Model;
            // Speed and the position-based flag both come from the first group of type Speed. With
            // no such group, Speed is null and the flag false.
            var speedChannelOutputGroup = GetChannelGroup(moduleEntry, AnalogOutputGroupType.Speed);
            var speedChannelOutput = speedChannelOutputGroup?.Settings.SelectedAnalogOutput;
            var positionBasedOnSpeedChannel = speedChannelOutputGroup?.Settings.CalculateSpeedByPosition == true;
            string speedChannelName = speedChannelOutput?.Name;
            // Revision goes through ToInt, so it is an integer's decimal string, while the
            // device's RevisionNo uses Create().ToString() directly.
            return new PrilaVoModule(module, GetModuleProfile(module))
            {
                Revision = module.ParentDevice.RevisionNo.Create().ToInt().ToString(),
                Speed = speedChannelName,
                Position = GetSelectedPositionChannel(moduleEntry),
                CalculateSpeedByPosition = positionBasedOnSpeedChannel
            };
        }

        private static string GetSelectedPositionChannel(IDataCollectorEntry<IESIModule, IESIModuleImportSettings> moduleEntry)
        {
            // Same lookup as for speed but for the Position group type. The result is null when no
            // such group exists or no output is selected.
            var positionChannelGroup = GetChannelGroup(moduleEntry, AnalogOutputGroupType.Position);
            var positionChannel = positionChannelGroup?.Settings.SelectedAnalogOutput;

            return positionChannel?.Name;
        }

        private static IDataCollectorEntry<IESIAnalogOutputGroup, IESIAnalogOutputGroupImportSettings> GetChannelGroup(IDataCollectorEntry<IESIModule, IESIModuleImportSettings> moduleEntry, AnalogOutputGroupType type)
        {
            // If several groups share the requested type, the first one wins.
            return moduleEntry.Settings.GroupEntries.FirstOrDefault(x => x.Model.GroupType == type);
        }

        private static IPrilaVoModuleProfile GetModuleProfile(IESIModule module)
        {
            // Objects and DataTypes are lazy Select queries, so each enumeration creates new
            // wrapper objects. Items is assigned by reference.
            IESIModuleProfile profile = module.Profile;
            return new PrilaVoModuleProfile
            {
                Objects = profile.Objects.Select(x => new PrilaVoModuleProfileObject
                {
                    Index = x.Index,
                    Name = x.Name,
                    Type = x.Type,
                    BitSize = x.BitSize,
                    SourceObject = x.SourceObject
                }),
                DataTypes = profile.DataTypes.Select(x => new PrilaVoModuleProfileDataType
                {
                    Name = x.Name,
                    BitSize = x.BitSize,
                    BaseType = x.BaseType,
                    Items = x.Items
                })
            };
        }

        #endregion Private methods

        #region Helpers

        /// <summary>
        /// Filled once in GetImportingData; consumers see it only through IPrilaVoData.
        /// </summary>
        private class PrilaVoData : IPrilaVoData
        {
            public PrilaVoMode Mode { get; set; }
            public IPrilaVoTargetSlaveDevice TargetSlaveDevice { get; set; }
            public IEnumerable<IPrilaVoSlaveDevice> SlaveDevices { get; set; }
            public IEnumerable<IPrilaVoModule> Modules { get; set; }
        }
        
        /// <summary>
        /// Holds just the library device's Id.
        /// </summary>
        private class PrilaVoTargetSlaveDevice : IPrilaVoTargetSlaveDevice
        {
            public string Id { get; set; }
        }

        /// <summary>
        /// Values are copied from the device model and its settings in GetSlaveDevice; Icon is the
        /// model's ImageSource as is.
        /// </summary>
        private class PrilaVoSlaveDevice : IPrilaVoSlaveDevice
        {
            public string Name { get; set; }
            public string ProductCode { get; set; }
            public string RevisionNo { get; set; }
            public string VendorId { get; set; }
            public string VendorName { get; set; }
            public string PreviewPath { get; set; }
            public string GroupName { get; set; }
            public System.Windows.Media.ImageSource Icon { get; set; }
            public string DefaultModuleIdent { get; set; }
            public IEnumerable<IPrilaVoModule> Modules { get; set; }
            public IEnumerable<IESISlaveDeviceSlot> Slots { get; set; }
        }

        /// <summary>
        /// Both sequences are the lazy projections built in GetModuleProfile.
        /// </summary>
        private class PrilaVoModuleProfile : IPrilaVoModuleProfile
        {
            public IEnumerable<IPrilaVoModuleProfileObject> Objects { get; set; }
            public IEnumerable<IPrilaVoModuleProfileDataType> DataTypes { get; set; }
        }

        private class PrilaVoModuleProfileObject : IPrilaVoModuleProfileObject
        {
            public string Index { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
            public int BitSize { get; set; }
            public ObjectType SourceObject { get; set; }
        }

        private class PrilaVoModuleProfileDataType : IPrilaVoModuleProfileDataType
        {
            public string Name { get; set; }
            public int BitSize { get; set; }
            public string BaseType { get; set; }
            /// <summary>
            /// Kept as objects; LorritorProcessData picks out the SubItemType entries with OfType.
            /// </summary>
            public IEnumerable<object> Items { get; set; }
        }

        private static class Const
        {
            public const string AuxiliaryNameOfPDO = "FSoE";
        }

        #endregion Helpers
    }
}
