using PrilaVo.View.Services.Collector.Interfaces;
using SafePLC.LORRITOR.Import;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Settings;
using System.Collections.Generic;

namespace PrilaVo.View.Services.Collector.Builders
{
    /// <summary>
    /// Builder implementation for <see cref="IESIDataCollector"/>.
    /// </summary>
    public class LORRITORCollectorBuilder
    {
        #region Fields

        /// <summary>
        /// All builder calls act on this one collector, and Build returns the same instance.
        /// </summary>
        private readonly IESIDataCollector _dataCollector;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="LORRITORCollectorBuilder"/>.
        /// </summary>
        /// <param name="dataCollector"><see cref="IESIDataCollector"/> instance.</param>
        public LORRITORCollectorBuilder(IESIDataCollector dataCollector)
        {
            _dataCollector = dataCollector;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Including devices in to import.
        /// </summary>
        /// <param name="deviceBuilders">List of device builder.</param>
        /// <returns><see cref="LORRITORCollectorBuilder"/> instance.</returns>
        public LORRITORCollectorBuilder WithDevices(IEnumerable<LORRITORDeviceBuilder> deviceBuilders)
        {
            // Each device is built and passed to the collector at once; calling this twice adds
            // the devices twice.
            foreach (var device in deviceBuilders)
            {
                var includeDeviceSettings = device.Build();
                _dataCollector.IncludeDeviceToImport(includeDeviceSettings);
            }

            return this;
        }

        /// <summary>
        /// Including modules in to import.
        /// </summary>
        /// <param name="moduleBuilders">List of module builder.</param>
        /// <returns><see cref="LORRITORCollectorBuilder"/> instance.</returns>
        public LORRITORCollectorBuilder WithModules(IEnumerable<LORRITORModuleBuilder> moduleBuilders)
        {
            // Modules added here are separate from those attached to each device through the
            // device builder.
            foreach (var module in moduleBuilders)
            {
                var includeModuleSettings = module.Build();
                _dataCollector.IncludeModuleToImport(includeModuleSettings);
            }
            return this;
        }

        /// <summary>
        /// Setting library device to replace with target device.
        /// </summary>
        /// <param name="device">Library device info.</param>
        /// <returns><see cref="LORRITORCollectorBuilder"/> instance.</returns>
        public LORRITORCollectorBuilder WithLibraryDevice(ILibrarySlaveDeviceInfo device)
        {
            // The library device identifies the existing device to be replaced by the imported
            // one.
            _dataCollector.IncludeSlaveDeviceToImport(device);

            return this;
        }

        /// <summary>
        /// Building a new <see cref="IESIDataCollector"/> instance.
        /// </summary>
        /// <returns><see cref="IESIDataCollector"/> instance.</returns>
        public IESIDataCollector Build()
        {
            // No new object is created here; later changes through this builder still reach the
            // returned collector.
            return _dataCollector;
        }

        #endregion
    }
}
