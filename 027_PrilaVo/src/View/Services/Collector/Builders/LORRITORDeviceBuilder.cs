/*
 * Assembles one slave device's import entry. The device model is fixed at construction. A custom
 * name, a preview path and module entries produced by module builders are gathered into a private
 * settings object. Build pairs the device with that settings object through
 * DataCollectorEntry.Create. The settings object holds a reference to the builder's own module
 * list, so modules added through WithModules at any time are visible through its ModuleEntries.
 */
using SafePLC.LORRITOR.Import;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Settings;
using System.Collections.Generic;

namespace PrilaVo.View.Services.Collector.Builders
{
    /// <summary>
    /// Builder implementation for device entry.
    /// </summary>
    public class LORRITORDeviceBuilder
    {
        #region Fields

        private readonly IESISlaveDevice _device;
        /// <summary>
        /// Shared with _settings through its constructor: WithModules appends here, and the
        /// settings expose this same list as ModuleEntries.
        /// </summary>
        private readonly List<IDataCollectorEntry<IESIModule, IESIModuleImportSettings>> _moduleEntries;
        private readonly LORRITORSlaveDeviceImportSettings _settings;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="LORRITORDeviceBuilder"/>.
        /// </summary>
        /// <param name="device"></param>
        public LORRITORDeviceBuilder(IESISlaveDevice device)
        {
            _device = device;
            _moduleEntries = new List<IDataCollectorEntry<IESIModule, IESIModuleImportSettings>>();
            // Passing the list itself, not a copy, is what lets later WithModules calls reach
            // ModuleEntries.
            _settings = new LORRITORSlaveDeviceImportSettings(_moduleEntries);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Setting device custom name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns>Current builder instance.</returns>
        public LORRITORDeviceBuilder WithCustomName(string name)
        {
            // Later calls overwrite earlier ones. Left null, the collector falls back to the
            // device model's name.
            _settings.CustomName = name;
            return this;
        }

        /// <summary>
        /// Setting preview image path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns>Current builder instance.</returns>
        public LORRITORDeviceBuilder WithPreviewPath(string path)
        {
            _settings.PreviewPath = path;
            return this;
        }

        /// <summary>
        /// Assigning slave module entries.
        /// </summary>
        /// <param name="moduleBuilders"></param>
        /// <returns>Current builder instance.</returns>
        public LORRITORDeviceBuilder WithModules(IEnumerable<LORRITORModuleBuilder> moduleBuilders)
        {
            foreach (var module in moduleBuilders)
            {
                // Repeated calls append to the same list. Duplicates are not filtered.
                _moduleEntries.Add(module.Build());
            }
            return this;
        }

        /// <summary>
        /// Build slave device config.
        /// </summary>
        /// <returns>Slave configuration.</returns>
        public IDataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings> Build()
        {
            // Every call passes the same device and the same settings object to Create.
            return DataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings>.Create(_device, _settings);
        }

        #endregion Methods

        #region Helpers

        /// <summary>
        /// Mutable settings; CustomName and PreviewPath stay null unless the matching With method
        /// is called.
        /// </summary>
        private class LORRITORSlaveDeviceImportSettings : IESISlaveDeviceImportSettings
        {
            public LORRITORSlaveDeviceImportSettings(IEnumerable<IDataCollectorEntry<IESIModule, IESIModuleImportSettings>> moduleEntries)
            {
                ModuleEntries = moduleEntries;
            }

            public string CustomName { get; set; }
            public string PreviewPath { get; set; }
            public IEnumerable<IDataCollectorEntry<IESIModule, IESIModuleImportSettings>> ModuleEntries { get; }
        }

        #endregion Helpers
    }
}
