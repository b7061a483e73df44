/*
 * Builds the data collector entry for one module, together with entries for its analog output
 * groups. WithGroups calls Build on each group builder and appends each result to a list. Build
 * pairs the module with settings whose IsSelected is always true.
 */
using PrilaVo.View.Helpers;
using SafePLC.LORRITOR.Import;
using SafePLC.LORRITOR.Import.Model;
using System.Collections.Generic;

using Settings = SafePLC.LORRITOR.Import.Settings;

namespace PrilaVo.View.Services.Collector.Builders
{
	public class LORRITORModuleBuilder
	{
		private readonly IESIModule _module;

		private readonly List<IDataCollectorEntry<IESIAnalogOutputGroup, Settings.IESIAnalogOutputGroupImportSettings>> _groupEntries;

		private readonly LORRITORModuleImportSettings _settings;

		public LORRITORModuleBuilder(IESIModule module) 
		{
			this._module = module;
			this._groupEntries = new List<IDataCollectorEntry<IESIAnalogOutputGroup, Settings.IESIAnalogOutputGroupImportSettings>>();
			// The settings hold this same list instance, so groups added by WithGroups later, even
			// after Build, still show up in GroupEntries.
			this._settings = new LORRITORModuleImportSettings(this._groupEntries);
		}

		public LORRITORModuleBuilder WithGroups(IEnumerable<LORRITORGroupBuilder> groupBuilders)
		{
			// A null sequence throws here, and calling WithGroups twice appends to the list
			// instead of replacing it.
			foreach (var groupBuilder in groupBuilders)
			{
				this._groupEntries.Add(
					groupBuilder.Build());
			}

			return this;
		}

		public IDataCollectorEntry<IESIModule, Settings.IESIModuleImportSettings> Build()
		{
			return DataCollectorEntry<IESIModule, Settings.IESIModuleImportSettings>.Create(this._module, this._settings);
		}

		private class LORRITORModuleImportSettings : Settings.IESIModuleImportSettings
		{
			public bool IsSelected => true;

			public IEnumerable<IDataCollectorEntry<IESIAnalogOutputGroup, Settings.IESIAnalogOutputGroupImportSettings>> GroupEntries { get; }

			public LORRITORModuleImportSettings(IEnumerable<IDataCollectorEntry<IESIAnalogOutputGroup, Settings.IESIAnalogOutputGroupImportSettings>> groupEntries)
			{
				this.GroupEntries = groupEntries;
			}
		}
	}
}
