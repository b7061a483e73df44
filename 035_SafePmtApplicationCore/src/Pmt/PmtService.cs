/*
 * Keeps the single open PMT package and its model, and exposes open, save and save-as commands to
 * the UI. Opening loads the package through PmtFile, swaps in a new model and announces it over
 * the event aggregator. A successful save writes the package back and publishes PmtModelUserEdited
 * with false. The unsaved-changes flag is set only from that event, which this service also
 * publishes when the model reports an edit, so the flag follows both saves and edits.
 */
namespace SafePmt.Application.Core.Pmt
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Windows.Input;
	using SafePlc.Common.Localization.Extensions;
	using SafePLC.Common.Logger.Interfaces;
	using Prism.Commands;
	using Prism.Events;
	using SafePLC.Common.Gui.Helpers;
	using Microsoft.Extensions.Options;
	using Model;


	internal class PmtService : IPmtService
	{
		private readonly SafePLC.Common.Gui.Interactions.IInteractionHandler _interactionHandler;
		private readonly IEventAggregator _eventAggregator;
		private readonly ILogger _logger;
		private DelegateCommand _openPmtCommand;
		private DelegateCommand _savePmtCommand;
		private DelegateCommand _savePmtAsCommand;
		private PmtFile _openedPmtFile;
		private bool _isUserEditPmt;
		
		/// <summary>
		/// A configured startup file is opened before the edited-flag subscription below exists.
		/// </summary>
		public PmtService(SafePLC.Common.Gui.Interactions.IInteractionHandler interactionHandler, IEventAggregator eventAggregator, SafePLC.Common.Logger.Interfaces.ILoggerFactory loggerFactory, IOptions<SafePLC.Common.CommonModuleOptions> moduleOptions)
		{
			_interactionHandler = interactionHandler;
			_eventAggregator = eventAggregator;
			_logger = loggerFactory.Create("PmtService");
			


			if (!string.IsNullOrEmpty(moduleOptions.Value.StartupFilePath))
			{
				OpenPmtFile(moduleOptions.Value.StartupFilePath);
			}
			
			// Prism delivers this subscription on the publisher's thread by default, so the flag
			// is already updated when a Publish call returns; OpenPmtFile relies on that after
			// saving.
			eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtModelUserEdited>().Subscribe(editedTuple =>
			{
				_isUserEditPmt = editedTuple.isEdited;
			});
		}
		
		#region IPmtService Members
		
		public IPmtModel Pmt { get; private set; }

		/// <summary>
		/// Each command is created on first access and then reused.
		/// </summary>
		public ICommand OpenPmtCommand => _openPmtCommand ?? (_openPmtCommand = new DelegateCommand(OpenPmtFile));

		public ICommand SavePmtCommand => _savePmtCommand ?? (_savePmtCommand = new DelegateCommand(SavePmtFile, CanSavePmtFile));

		public ICommand SavePmtAsCommand => _savePmtAsCommand ?? (_savePmtAsCommand = new DelegateCommand(SavePmtFileAs, CanSavePmtFile));
		#endregion

		#region Private Command methods

		private void OpenPmtFile()
		{
			// Asks to save only when there are unsaved edits. Any answer other than Yes continues
			// to the open dialog without saving.
			if (_isUserEditPmt && _interactionHandler.ShowWarningConfirmationMessage(LocalizationManagerExtensions.L("IDS_Application_Title"), LocalizationManagerExtensions.L("IDS_Save_Changes")) == SafePLC.Common.Gui.Interactions.ResultOptions.Yes && SavePmtCommand.CanExecute(null))
			{
				SavePmtCommand.Execute(null);

				// A failed save keeps the edits, and the file stays open with them.
				if (_isUserEditPmt)
				{
					return;
				}
			}

			var filters = new List<SafePLC.Common.Gui.Interactions.FileFilter>
			{
				new SafePLC.Common.Gui.Interactions.FileFilter
				{
					Title = "PMT File",
					Extension = ".pmt2"
				}
			};
			var filePath = _interactionHandler.GetFilePath(SafePLC.Common.Gui.Interactions.GetFilePathReason.OpenFile, filters, null);

			// User canceled operation
			if (filePath == null)
			{
				return;
			}

			// Listeners are told of the coming switch, and the edited flag is cleared before the
			// new file loads, even if loading then fails.
			_eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtOpening>().Publish();
			_eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtModelUserEdited>().Publish((false, default, default));
			
			OpenPmtFile(filePath);
			// Save and Save as are re-queried, so they become available once a file with a package
			// is open.
			this._savePmtCommand.RaiseCanExecuteChanged();
			this._savePmtAsCommand.RaiseCanExecuteChanged();
		}

		private void SavePmtFile()
		{
			this.SavePmtFileCore(null);
		}

		private void SavePmtFileAs()
		{
			if (Pmt?.PmtFile == null)
			{
				return;
			}

			var filters = new List<SafePLC.Common.Gui.Interactions.FileFilter>
			{
				new SafePLC.Common.Gui.Interactions.FileFilter
				{
					Title = "PMT File",
					Extension = ".pmt2"
				}
			};
			var filePath = _interactionHandler.GetFilePath(SafePLC.Common.Gui.Interactions.GetFilePathReason.SaveFile, filters, "default.pmt2");

			// User canceled operation
			if (filePath == null)
			{
				return;
			}

			SavePmtFileCore(filePath);
		}

		/// <summary>
		/// A null path saves over the current file. Any exception is logged and leaves the edited
		/// flag set, since only a successful save publishes false.
		/// </summary>
		private void SavePmtFileCore(string path)
		{
			try
			{
				if (path == null)
				{
					_openedPmtFile.Save();
				}
				else
				{
					_openedPmtFile.Save(path);
					_eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtFilePathChanged>().Publish(path);
				}

				this._logger.Log(SafePLC.Common.Logger.Interfaces.LogLevels.Info, "PMT file is saved");
				
				_eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtModelUserEdited>().Publish((false, default, default));
			}
			catch (Exception exception)
			{
				this._logger.Log(SafePLC.Common.Logger.Interfaces.LogLevels.Error, "Failed to save PMT file", exception);
			}
		}

		private bool CanSavePmtFile()
		{
			return Pmt?.PmtFile != null && _openedPmtFile != null;
		}
		#endregion
		
		/// <summary>
		/// The field is assigned only after Load returns, so a missing file or a Load exception is
		/// just logged and the previous file and model stay.
		/// </summary>
		private void OpenPmtFile(string filePath)
		{
			try
			{
				if (!File.Exists(filePath))
				{
					throw new FileNotFoundException($"File '{filePath}' is not found");
				}

				_openedPmtFile = PmtFile.Load(filePath);

				if (_openedPmtFile == null)
				{
					return;
				}

				// The old model's edit handler is removed before the swap so that it stops
				// forwarding edits.
				if (Pmt is PmtModel pmtModel)
				{
					pmtModel.UserEditedPmtData -= PmtServiceUserEditedPmtData;
				}

				Pmt = new PmtModel(_openedPmtFile);

				if (Pmt is PmtModel pmtModel2)
				{
					pmtModel2.UserEditedPmtData += PmtServiceUserEditedPmtData;
				}

				// Shows the wait cursor while subscribers rebuild from the new model.
				using (new OverrideCursor(Cursors.Wait))
				{
					_eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtModelChanged>().Publish(Pmt);
					_eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtFilePathChanged>().Publish(Pmt.FilePath);
				}

				// A model without a package throws a localized message, which the catch below
				// logs.
				if (Pmt?.PmtFile == null)
				{
					throw new Exception(LocalizationManagerExtensions.L("IDS_Pmt_File_Property_Unable_To_Set_Reason_4"));
				}
			}
			catch (Exception ex)
			{
				this._logger.Log(SafePLC.Common.Logger.Interfaces.LogLevels.Error, "Can't open pmt file", ex);
			}
		}
		
		/// <summary>
		/// Republishes a model edit; the constructor's subscription picks it up and sets the edited
		/// flag.
		/// </summary>
		private void PmtServiceUserEditedPmtData(bool isEdited, Guid? propertyOwnerId, string propertyId)
		{
			_eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtModelUserEdited>().Publish((isEdited, propertyOwnerId, propertyId));
		}
	}
}
