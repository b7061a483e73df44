/*
 * Collects the import choices for one analog output group through chained calls and wraps the
 * group with them as a data collector entry. The constructor starts from default settings, with no
 * selected output and CalculateSpeedByPosition false. Each With call changes that one settings
 * object and returns the builder. Build pairs the group with the settings.
 */
using PrilaVo.View.Helpers;
using SafePLC.LORRITOR.Import;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Result;

using LORRITORModel = SafePLC.LORRITOR.Model;
using Settings = SafePLC.LORRITOR.Import.Settings;

namespace PrilaVo.View.Services.Collector.Builders
{
	public class LORRITORGroupBuilder
	{
		private readonly IESIAnalogOutputGroup _group;
		private readonly LORRITORAnalogOutputGroupImportSettings _settings;

		public LORRITORGroupBuilder(IESIAnalogOutputGroup group)
		{
			this._group = group;
			this._settings = new LORRITORAnalogOutputGroupImportSettings();
		}

		public LORRITORGroupBuilder WithSelectedAnalogOutput(IESIAnalogOutput output)
		{
			this._settings.SelectedAnalogOutput = output;
			return this;
		}

		public LORRITORGroupBuilder WithCalculateSpeedByPosition(bool value)
		{
			this._settings.CalculateSpeedByPosition = value;
			return this;
		}

		public IDataCollectorEntry<IESIAnalogOutputGroup, Settings.IESIAnalogOutputGroupImportSettings> Build()
		{
			return DataCollectorEntry<IESIAnalogOutputGroup, Settings.IESIAnalogOutputGroupImportSettings>.Create(this._group, this._settings);
		}

		/// <summary>
		/// Because this type is private, its values can only be set through the builder's With
		/// methods.
		/// </summary>
		private class LORRITORAnalogOutputGroupImportSettings : Settings.IESIAnalogOutputGroupImportSettings
		{
			public IESIAnalogOutput SelectedAnalogOutput { get; set; }

			public bool CalculateSpeedByPosition { get; set; }
		}
	}

}
