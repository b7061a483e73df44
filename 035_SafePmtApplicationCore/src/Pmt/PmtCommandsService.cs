/*
 * Adds the Open, Save and Save As commands for PMT files to the ribbon's main area. All three go
 * into the "IDS_Pmt_File" group on the "IDS_Ribbon_Page_Home" page, and each is bound to a command
 * exposed by the PMT service.
 */
namespace SafePmt.Application.Core.Pmt
{
	using ShellInterfaces;
	using SafePlc.Common.Localization.Manager;
	using Prism.Events;
	using Prism.Ioc;

	internal class PmtCommandsService
	{
		private readonly IRibbonService _ribbonService;
		private readonly IPmtService _pmtService;
		private readonly IIconProvider _iconProvider;
		
		#region Constructors

		public PmtCommandsService(IRibbonService ribbonService, IPmtService pmtService, IIconProvider iconProvider)
		{
			_ribbonService = ribbonService;
			_pmtService = pmtService;
			_iconProvider = iconProvider;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Called from the plugin's Initialize. Nothing here records a previous call, so each call
		/// registers all three commands again.
		/// </summary>
		public void Initialize()
		{
			// The calls are chained because RegisterCommand returns the same service. Only Open
			// gets a large glyph; Save and Save As carry just a 16x16 one.
			_ribbonService.RegisterCommand(new RibbonCommand
			{
				Title = "IDS_Control_Open",
				Glyph = _iconProvider.GetIcon("open_document-16x16.png"),
				LargeGlyph = _iconProvider.GetIcon("open_document-32x32.png"),
				Command = _pmtService.OpenPmtCommand,
				TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Pmt_File")
			}, RibbonCommandTargetSection.MainArea)
				.RegisterCommand(new RibbonCommand
				{
					Title = "IDS_Control_Save",
					Glyph = _iconProvider.GetIcon("save_document-16x16.png"),
					TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Pmt_File"),
					Command = _pmtService.SavePmtCommand
				}, RibbonCommandTargetSection.MainArea)
				.RegisterCommand(new RibbonCommand
				{
					Title = "IDS_Control_Save_As",
					Glyph = _iconProvider.GetIcon("save_as_document-16x16.png"),
					TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Pmt_File"),
					Command = _pmtService.SavePmtAsCommand
				}, RibbonCommandTargetSection.MainArea);
		}
		#endregion
    }
}
