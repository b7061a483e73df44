/*
 * Builds the ribbon commands for compiling the PMT model and driving the connected device, and
 * keeps their state in step with application events. The constructor subscribes to model-changed,
 * user-edited and report-signed events; a model change stores the model, marks compilation dirty
 * and asks the model to create its PMT file. Compiling first publishes a validation event whose
 * subscribers vote, then compiles, and on success loads the values and config files from the
 * model's folder into the two send commands. Compile state is shown by swapping the compile
 * button's icons and caption through the ribbon service.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Services.Dialogs;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Commands.DeviceInterfaceCommands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SafePmt.Application.Core;
using SafePmt.Application.Core.Pmt.Model;
using SafePmt.Application.Core.ShellInterfaces;
using SafePmt.Application.SafePlcAdapter.Helpers;
using SafePmt.Application.SafePlcAdapter.PubSubEvents;
using static SafePLC.Core.Branding;
using IContainerProvider = Prism.Ioc.IContainerProvider;
using RelayCommand = SafePmt.Application.SafePlcAdapter.Helpers.RelayCommand;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.DeviceInterface
{
    internal class DeviceInterfaceCommandsProvider : INotifyPropertyChanged
    {
        /// <summary>
        /// Ribbon key that identifies the compile button when its icons and caption are swapped
        /// later.
        /// </summary>
        private const string _compileCommandKey = "Compile";
        /// <summary>
        /// Both files are read from the directory holding the model file after a successful
        /// compile.
        /// </summary>
        private const string PmtValuesFileName = "PMTValues.bin";
        private const string PmtCfgFileName = "configNew.toc";
        private readonly IDialogService _dialogService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRibbonService _ribbonService;
        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger _logger;
        private readonly IContainerProvider _containerProvider;
        private ICommand CompileCommand { get; set; }

        /// <summary>
        /// Taken from the shared Commands set with as-casts; the constructor and compile path
        /// dereference these fields, so each must really be of the cast type.
        /// </summary>
        private readonly DeviceInterfaceGenerateSafePMTReportCommand
            _reportCommand = Commands.DeviceInterfaceGenerateSafePMTReportCommand as DeviceInterfaceGenerateSafePMTReportCommand;

        private readonly DeviceInterfaceLockConfigCommand
            _lockConfigCommand = Commands.DeviceInterfaceLockConfigCommand as DeviceInterfaceLockConfigCommand;

        private readonly DeviceInterfaceSendConfigPmt2Command
            _sendConfigPmt2ValuesCommand =
                Commands.DeviceInterfaceSendConfigPmt2Command as DeviceInterfaceSendConfigPmt2Command;

        private readonly DeviceInterfaceSendConfigCommand
            _sendConfigPmt2Command = Commands.DeviceInterfaceSendConfigCommand as DeviceInterfaceSendConfigCommand;

        private readonly ILogger _appLogger;
        private IPmtModel _pmtModel;

        /// <summary>
        /// Two loggers come from the factory: one named after this class for report-signed messages
        /// and one named PMT Application for file errors. The report command gets
        /// SuppressOutputFileSaveDialog set to true, and each stream it reports as generated is
        /// republished as a PmtReportCreated event.
        /// </summary>
        public DeviceInterfaceCommandsProvider(IDialogService dialogService,
            IEventAggregator eventAggregator, IRibbonService ribbonService, ILoggerFactory loggerFactory,
            IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _dialogService = dialogService;
            _eventAggregator = eventAggregator;
            _ribbonService = ribbonService;
            _loggerFactory = loggerFactory;
            _logger = _loggerFactory.Create(nameof(DeviceInterfaceCommandsProvider));
            _appLogger = _loggerFactory.Create("PMT Application");
            _eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtModelUserEdited>().Subscribe(OnPmtUserEdited);
            _eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtModelChanged>().Subscribe(OnPmtModelChanged);
            eventAggregator.GetEvent<ApplicationCoreModuleEvents.PdfReportSignedChanged>()
                .Subscribe(OnEnableLockChanged);
            _reportCommand.AfterReportFileGeneratedEvent += AfterReportFileGenerated;
            _reportCommand.SuppressOutputFileSaveDialog = true;

            ModifyLicenseCommand();
        }

        private void AfterReportFileGenerated(Stream outputFileStream)
        {
            _eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtReportCreated>().Publish(outputFileStream);
        }

        /// <summary>
        /// An iterator, so items are built only when enumerated; every enumeration creates a new
        /// compile command and replaces CompileCommand.
        /// </summary>
        public IEnumerable<IRibbonCommand> GetCommands()
        {
            // Only this command has a Key, which lets OnPostCompile and ResetCompilation change
            // its icons and caption; it starts in the not-compiled look.
            yield return new RibbonCommand
            {
                Key = _compileCommandKey,
                Title = "IDS_Pmt_Compile",
                Glyph = Icon_Not_Compiled_16,
                LargeGlyph = Icon_Not_Compiled_32,
                Command = GetCompileCommand(),
                TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Pmt_Compile")
            };
            yield return new RibbonCommand
            {
                Title = "IDS_Connection_Connect",
                Glyph = Icon_Connected_16,
                LargeGlyph = Icon_Connected_32,
                Command = Commands.DeviceInterfaceConnectCommand,
                TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Master_Device")
            };
            yield return new RibbonCommand
            {
                Title = "IDS_Connection_Disconnect",
                Glyph = Icon_Disconnected_16,
                LargeGlyph = Icon_Disconnected_32,
                Command = Commands.DeviceInterfaceDisconnectCommand,
                TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Master_Device")
            };
            yield return new RibbonCommand
            {
                Title = "IDS_Connection_Start",
                Glyph = Icon_Start_16,
                LargeGlyph = Icon_Start_32,
                Command = Commands.DeviceInterfaceRunCommand,
                TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Master_Device")
            };
            yield return new RibbonCommand
            {
                Title = "IDS_Connection_Stop",
                Glyph = Icon_Stop_16,
                LargeGlyph = Icon_Stop_32,
                Command = Commands.DeviceInterfaceStopCommand,
                TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Master_Device")
            };

            yield return new RibbonCommand
            {
                Title = "IDS_Connection_Send_Configuration",
                Glyph = Icon_Send_File_16,
                LargeGlyph = Icon_Send_File_32,
                Command = _sendConfigPmt2Command,
                TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Master_Device")
            };
            yield return new RibbonCommand
            {
                Title = "IDS_Connection_Send_Pmt_Configuration",
                Glyph = Icon_PMT_Export_16,
                LargeGlyph = Icon_PMT_Export_32,
                Command = _sendConfigPmt2ValuesCommand,
                TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Master_Device")
            };
            yield return new RibbonCommand
            {
                Title = "IDS_Connection_Validate",
                Glyph = Icon_Validate_16,
                LargeGlyph = Icon_Validate_32,
                Command = _reportCommand,
                TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Master_Device")
            };

            yield return new RibbonCommand
            {
                Title = "IDS_Connection_Lock_Configuration",
                Glyph = Icon_Lock_Config_16,
                LargeGlyph = Icon_Lock_Config_32,
                Command = _lockConfigCommand,
                TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Master_Device")
            };

            yield return new RibbonCommand
            {
                Title = "IDS_Connection_License_Activation",
                Glyph = Icon_Activate_License_16,
                LargeGlyph = Icon_Activate_License_32,
                Command = Commands.DeviceInterfaceLicenseActivationCommand,
                TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Master_Device")
            };

            yield return new RibbonCommand
            {
                Title = "IDS_Connection_Settings",
                Glyph = Icon_Connection_Settings_16,
                LargeGlyph = Icon_Connection_Settings_32,
                Command = new DelegateCommand(ShowSettings),
                TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Pmt_Tools")
            };

            // Reset is published as an event so whichever data view subscribes performs it.
            yield return new RibbonCommand
            {
                Title = "IDS_Pmt_Reset_Values",
                Glyph = Icon_Refresh_16,
                Command = new DelegateCommand(ResetAllValuesToDefaultCommand),
                TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", "IDS_Pmt_Data_View"),
                CommandStyle = RibbonCommandStyle.Subtle
            };
        }

        private ICommand GetCompileCommand()
        {
            CompileCommand = new RelayCommand(OnCompile, CanCompile);
            return CompileCommand;
        }

        /// <summary>
        /// Enabled only once a model is set and its PmtFile is non-null, which OnPmtModelChanged
        /// asks the model to create.
        /// </summary>
        private bool CanCompile()
        {
            return _pmtModel?.PmtFile != null;
        }

        /// <summary>
        /// A failed validation skips compilation but still runs OnPostCompile, so the button shows
        /// not compiled and the document is marked dirty.
        /// </summary>
        private void OnCompile()
        {
            if (!OnPreCompile())
            {
                OnPostCompile(isSuccessfulCompile: false);
                return;
            }

            OnPostCompile(isSuccessfulCompile: _pmtModel.CompilePmtFile());
        }

        /// <summary>
        /// Subscribers each add a bool to the shared list. No answers count as failure; otherwise
        /// every answer must be true, e.g. [true, true] passes and [true, false] fails.
        /// </summary>
        private bool OnPreCompile()
        {
            var result = new List<bool>();
            _eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtMetadataValidation>().Publish(result);

            if(!result.Any())
            {
                return false;
            }
            return result.All(r => r == true);
        }

        private void OnPostCompile(bool isSuccessfulCompile)
        {
            if (isSuccessfulCompile)
            {
                // Values are handed over without a check; a false result from the config setter is
                // only logged, and the compile still counts as successful.
                _sendConfigPmt2ValuesCommand.SetPmtValues(GetPmtValuesBinary(_pmtModel));
                if (!_sendConfigPmt2Command.SetPmtExportConfig(GetPmtCfgBinary(_pmtModel)))
                {
                    _appLogger.LogError("IDS_Pmt_File_Unable_To_Save_PMT_To_Interface");
                }
            }
            // Runs for both outcomes, so the dirty flag is cleared only by a successful compile.
            _reportCommand.ActiveDocument.IsCompilationDirty = !isSuccessfulCompile;
            if (isSuccessfulCompile)
            {
                _ribbonService.ChangeCommandIconsAndName(_compileCommandKey, Icon_Compiled_16, Icon_Compiled_32,
                    LocalizationMgr.GetString("IDS_Home_Compiled"));
            }
            else
            {
                _ribbonService.ChangeCommandIconsAndName(_compileCommandKey, Icon_Not_Compiled_16, Icon_Not_Compiled_32,
                    LocalizationMgr.GetString("IDS_Home_Not_Compiled"));
            }
        }

        /// <summary>
        /// Returns null after logging when the file is missing; for example, a model at dir/model
        /// is paired with dir/configNew.toc.
        /// </summary>
        private byte[] GetPmtCfgBinary(IPmtModel pmtModel)
        {
            var cfgPath = Path.Combine(Path.GetDirectoryName(pmtModel.FilePath), PmtCfgFileName);
            if (!File.Exists(cfgPath))
            {
                _appLogger.LogError(LocalizationMgr.GetString("IDS_Pmt_File_Cfg_File_Not_Exists"), cfgPath);
                return null;
            }
            return File.ReadAllBytes(cfgPath);
        }

        /// <summary>
        /// Same lookup as the config file but for the values file, logging through a newly created
        /// PMT Application logger.
        /// </summary>
        private byte[] GetPmtValuesBinary(IPmtModel pmtModel)
        {
            var valuesPath = Path.Combine(Path.GetDirectoryName(pmtModel.FilePath), PmtValuesFileName);
            if (!File.Exists(valuesPath))
            {
                _loggerFactory.Create("PMT Application").LogError(LocalizationMgr.GetString("IDS_Pmt_File_Values_File_Not_Exists"), valuesPath);
                return null;
            }
            return File.ReadAllBytes(valuesPath);
        }

        private void ResetAllValuesToDefaultCommand()
        {
            _eventAggregator.GetEvent<ResetAllDataViewValuesToDefaultEvent>().Publish();
        }

        /// <summary>
        /// Only edits that leave the model dirty invalidate the compiled state; the source and
        /// tabId parts are ignored.
        /// </summary>
        private void OnPmtUserEdited((bool isDirty, Guid? source, string tabId) valueTuple)
        {
            if (valueTuple.isDirty)
            {
                ResetCompilation();
            }
        }

        /// <summary>
        /// Unlike a failed compile, this sets the caption from the IDS_Undo_Compile string.
        /// </summary>
        private void ResetCompilation()
        {
            _reportCommand.ActiveDocument.IsCompilationDirty = true;
            _ribbonService.ChangeCommandIconsAndName(_compileCommandKey, Icon_Not_Compiled_16, Icon_Not_Compiled_32,
                LocalizationMgr.GetString("IDS_Undo_Compile"));
        }

        /// <summary>
        /// A null model is accepted: the report path and stored model become null and no PMT file
        /// is created. Afterwards PropertyChanged is raised with the name CompileCommand.
        /// </summary>
        private void OnPmtModelChanged(IPmtModel model)
        {
            _reportCommand.ReportDirectoryPath = model?.ReportDirectoryPath;
            _pmtModel = model;
            ResetCompilation();

            var appLogger = _loggerFactory.Create("PMT Application");
            model?.CreatePmtFile(appLogger);
            NotifyPropertyChanged(nameof(CompileCommand));
        }

        /// <summary>
        /// Runs the shared show-settings command before opening the dialog named
        /// ConnectionSettingsViewAdapter.
        /// </summary>
        private void ShowSettings()
        {
            Commands.DeviceInterfaceShowSettingsCommand.Execute(null);

            _dialogService.ShowDialog("ConnectionSettingsViewAdapter");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// When the license command is a DeviceInterfaceSARCLicense, it gets a resolver that takes
        /// the DevExpress dialog service from the container each time it is invoked, not at
        /// construction.
        /// </summary>
        private void ModifyLicenseCommand()
        {
            if (!(Commands.DeviceInterfaceLicenseActivationCommand is DeviceInterfaceSARCLicense deviceInterfaceSarcLicense))
            {
                return;
            }

            deviceInterfaceSarcLicense.DialogServiceResolver = () => _containerProvider.Resolve<DevExpress.Mvvm.IDialogService>();
        }

        /// <summary>
        /// Logs the signed state, then forwards it to the lock command.
        /// </summary>
        private void OnEnableLockChanged(bool isReportSigned)
        {
            _logger.LogInfo(string.Format(LocalizationMgr.GetString("IDS_Report_File_Is"),
                isReportSigned
                    ? string.Format(LocalizationMgr.GetString("IDS_Report_File_Signed"))
                    : string.Format(LocalizationMgr.GetString("IDS_Report_File_Not_Signed"))));
            _lockConfigCommand.SetReportSigned(isReportSigned);
        }
    }
}
