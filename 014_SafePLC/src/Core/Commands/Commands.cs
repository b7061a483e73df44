/*
 * Creates the application's commands once each, as static readonly IBaseCommand fields, so menus,
 * bindings and other commands share one object per field and look it up as Commands.Name. Fields
 * are initialized in written order when the type is first used, which is why a field near the
 * bottom exists only after every field above it. Most device interface, browser and tracing
 * commands are written with a Core.Commands.… prefix, because this file has no using directives
 * for those namespaces. The first long run of fields has no grouping comments; the later fields
 * carry a few.
 */
using System.Linq;
using SafePLC.MVVM.Model;
using System.Windows;
using SafePLC.MVVM.ViewModel;
using System.Windows.Xps.Packaging;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;
#pragma warning disable 112

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// The class is static, so it never has instances, and every field is readonly after type
    /// initialization. If one constructor throws, the type initializer fails, and every later
    /// access to any field in Commands raises TypeInitializationException.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Each declaration is split in two, the field and then its new expression. There is
        /// exactly one instance per field for the life of the application domain.
        /// </summary>
        public static readonly IBaseCommand UndoCommand = 
            new UndoCommand();
        public static readonly IBaseCommand RedoCommand = 
            new RedoCommand();
        /// <summary>
        /// NewDocumentCommand's constructor runs here, during type initialization, and assigns its
        /// Ctrl+N gesture then. Its OnExecute reads Commands.CloseDocumentCommand only when it
        /// runs, by which time that field is set.
        /// </summary>
        public static readonly IBaseCommand NewDocumentCommand = 
            new NewDocumentCommand();
        public static readonly IBaseCommand OpenDocumentCommand = 
            new OpenDocumentCommand();
        public static readonly IBaseCommand OpenMostRecentDocumentCommand = 
            new OpenMostRecentDocumentCommand();
        public static readonly IBaseCommand SaveDocumentCommand = 
            new SaveDocumentCommand();
        public static readonly IBaseCommand SaveDocumentAsCommand = 
            new SaveDocumentAsCommand();
        /// <summary>
        /// The field name, CreateAutoRecoveryFileCommand, differs from the class it holds,
        /// CreateAutoRecoveryCommand. The open and delete counterparts below match their class
        /// names.
        /// </summary>
        public static readonly IBaseCommand CreateAutoRecoveryFileCommand =
            new CreateAutoRecoveryCommand();
        public static readonly IBaseCommand OpenAutoRecoveryCommand =
            new OpenAutoRecoveryCommand();
        public static readonly IBaseCommand DeleteAutoRecoveryCommand =
            new DeleteAutoRecoveryCommand();
        public static readonly IBaseCommand PrintDocumentCommand = 
            new PrintDocumentCommand();
        public static readonly IBaseCommand ExportLibraryCommand = 
            new ExportLibraryCommand();
        /// <summary>
        /// ProjectToMCCommand, ExportTwinCATCommand, ImportLORRITORCommand, ReloadLibraryCommand
        /// and ProfileManagementCommand are listed among the document commands. Each is created
        /// here by bare class name.
        /// </summary>
        public static readonly IBaseCommand ProjectToMCCommand =
            new ProjectToMCCommand();
        public static readonly IBaseCommand ImportPatchCommand =
            new ImportPatchCommand();
        public static readonly IBaseCommand ExportTwinCATCommand = 
            new ExportTwinCATCommand();
        public static readonly IBaseCommand ImportLORRITORCommand = 
            new ImportLORRITORCommand();
        public static readonly IBaseCommand ReloadLibraryCommand = 
            new ReloadLibraryCommand();
        public static readonly IBaseCommand ProfileManagementCommand =
            new ProfileManagementCommand();
        public static readonly IBaseCommand ImportGroupCommand =
            new ImportGroupCommand();
        /// <summary>
        /// The preview commands resize the preview, change its margin, show it, create it and open
        /// the printer dialog. ChangePreviewDocumentMargin has no Command suffix, and its field
        /// uses the class name unchanged.
        /// </summary>
        public static readonly IBaseCommand ResizePreviewDocumentCommand = 
            new ResizePreviewDocumentCommand();
        public static readonly IBaseCommand ChangePreviewDocumentMargin = 
            new ChangePreviewDocumentMargin();
        public static readonly IBaseCommand ShowPrintPreviewCommand = 
            new ShowPrintPreviewCommand();
        public static readonly IBaseCommand CreatePreviewDocumentCommand = 
            new CreatePreviewDocumentCommand();
        public static readonly IBaseCommand ShowPrinterPropertiesDialogCommand = 
            new ShowPrinterPropertiesDialogCommand();
        public static readonly IBaseCommand ShowDevicePropertiesCommand = 
            new ShowDevicePropertiesCommand();
        public static readonly IBaseCommand SendNotificationCommand = 
            new SendNotificationCommand();
        public static readonly IBaseCommand ApplicationLoadedCommand =
            new ApplicationLoadedCommand();
        public static readonly IBaseCommand ShowGlobalSearchCommand =
            new ShowGlobalSearchCommand();
        /// <summary>
        /// NewDocumentCommand calls CloseDocumentCommand through TryExecute and aborts when it
        /// returns false, so the outcome of closing decides whether a new document is made.
        /// </summary>
        public static readonly IBaseCommand CloseDocumentCommand =
            new CloseDocumentCommand();
        public static readonly IBaseCommand CloseWindowCommand =
            new CloseWindowCommand();
        public static readonly IBaseCommand ExitCommand =
            new ExitCommand();
        public static readonly IBaseCommand CancelActionModeCommand =
            new CancelActionModeCommand();
        /// <summary>
        /// KeyPressedCommand expects a boxed Key as its parameter, unboxes it and raises MainVM's
        /// key-pressed event with it. Any other parameter type makes the cast throw.
        /// </summary>
        public static readonly IBaseCommand KeyPressedCommand =
            new KeyPressedCommand();
        public static readonly IBaseCommand CopyCommand = 
            new CopyCommand();
        public static readonly IBaseCommand CutCommand = 
            new CutCommand();
        public static readonly IBaseCommand PasteCommand =
            new PasteCommand();
        /// <summary>
        /// Deleting the selected objects and deleting one object are separate commands with
        /// separate classes.
        /// </summary>
        public static readonly IBaseCommand DeleteSelectedObjectsCommand = 
            new DeleteSelectedObjectsCommand();
        public static readonly IBaseCommand DeleteObjectCommand = 
            new DeleteObjectCommand();
        public static readonly IBaseCommand SelectAllObjectsCommand =
            new SelectAllObjectsCommand();
        public static readonly IBaseCommand CompileCommand = 
            new CompileCommand();
        public static readonly IBaseCommand ToggleIsLockedDocumentCommand =
            new ToggleIsLockedDocumentCommand();
        /// <summary>
        /// Placing items has two entry points, dropping by drag and dropping by click, each its own
        /// instance.
        /// </summary>
        public static readonly IBaseCommand DropCommand = 
            new DropCommand();
        public static readonly IBaseCommand DropByClickCommand =
            new DropByClickCommand();
        public static readonly IBaseCommand AddTextCommand = 
            new AddTextCommand();
        public static readonly IBaseCommand AddNewSheetCommand = 
            new AddNewSheetCommand();
        public static readonly IBaseCommand AddTitleCommand =
            new AddTitleCommand();
        public static readonly IBaseCommand ReplaceDeviceCommand =
            new ReplaceDeviceCommand();
        public static readonly IBaseCommand ChangeDevGroupCommand =
            new ChangeDevGroupCommand();
        public static readonly IBaseCommand AutoArrangeCommand = 
            new AutoArrangeCommand();
        /// <summary>
        /// RestructureCommand and DeviceRestructureCommand are distinct classes and instances, so
        /// each can be bound and enabled independently.
        /// </summary>
        public static readonly IBaseCommand RestructureCommand =
            new RestructureCommand();
        public static readonly IBaseCommand DeviceRestructureCommand =
            new DeviceRestructureCommand();
        public static readonly IBaseCommand MoveItemToSheetCommand = 
            new MoveItemToSheetCommand();
        public static readonly IBaseCommand CreateGroupFromSelectionCommand =
            new CreateGroupFromSelectionCommand();
        /// <summary>
        /// PropChangeCommand holds a BasePropertyChangeCommand. The property commands here are
        /// named without a namespace prefix, so they resolve through this file's namespace and
        /// using directives.
        /// </summary>
        public static readonly IBaseCommand PropChangeCommand = 
            new BasePropertyChangeCommand();
        public static readonly IBaseCommand ResetPropertyValueCommand = 
            new ResetPropertyValueCommand();
        public static readonly IBaseCommand ExportPropertyCommand = 
            new ExportPropertyCommand();
        public static readonly IBaseCommand DeleteExportedPropertyCommand =
            new DeleteExportedPropertyCommand();
        public static readonly IBaseCommand SetAsSMMCMasterCommand =
            new SetAsSMMCMasterCommand();
        /// <summary>
        /// The object lock commands in this block are lock, unlock and the two document-level ones.
        /// The lock-and-hide variant is declared much further down, after all of these.
        /// </summary>
        public static readonly IBaseCommand LockObjectVMCommand = 
            new LockObjectVMCommand();
        public static readonly IBaseCommand UnlockObjectVMCommand =
            new UnlockObjectVMCommand();
        public static readonly IBaseCommand LockDocumentCommand =
            new LockDocumentCommand();
        public static readonly IBaseCommand UnlockDocumentCommand =
            new UnlockDocumentCommand();
        /// <summary>
        /// The browser fields all use ShowHideItemInBrowserCommand. The bool chooses show (true) or
        /// hide (false), and Mode chooses the scope: OneItem, AllOfType or All.
        /// Core.Commands.BrowserCommands resolves against the enclosing SafePLC namespace.
        /// </summary>
        public static readonly IBaseCommand HideItemInBrowserCommand =
             new Core.Commands.BrowserCommands.ShowHideItemInBrowserCommand(false,
                   Core.Commands.BrowserCommands.ShowHideItemInBrowserCommand.Mode.OneItem);
        public static readonly IBaseCommand HideAllItemsOfTypeInBrowserCommand =
             new Core.Commands.BrowserCommands.ShowHideItemInBrowserCommand(false, 
                   Core.Commands.BrowserCommands.ShowHideItemInBrowserCommand.Mode.AllOfType);
        /// <summary>
        /// HideAllItemsInBrowserCommand is (false, All), the widest hide.
        /// ShowAllItemsInBrowserCommand below is its mirror, (true, All).
        /// </summary>
        public static readonly IBaseCommand HideAllItemsInBrowserCommand =
            new Core.Commands.BrowserCommands.ShowHideItemInBrowserCommand(false, 
                  Core.Commands.BrowserCommands.ShowHideItemInBrowserCommand.Mode.All);
        /// <summary>
        /// The three show fields repeat the hide fields' modes in the same order, OneItem,
        /// AllOfType and All, with true as the first argument.
        /// </summary>
        public static readonly IBaseCommand ShowItemInBrowserCommand = 
            new Core.Commands.BrowserCommands.ShowHideItemInBrowserCommand(true,
                  Core.Commands.BrowserCommands.ShowHideItemInBrowserCommand.Mode.OneItem);
        public static readonly IBaseCommand ShowAllItemsOfTypeInBrowserCommand =
            new Core.Commands.BrowserCommands.ShowHideItemInBrowserCommand(true, 
                  Core.Commands.BrowserCommands.ShowHideItemInBrowserCommand.Mode.AllOfType);
        public static readonly IBaseCommand ShowAllItemsInBrowserCommand =
            new Core.Commands.BrowserCommands.ShowHideItemInBrowserCommand(true, 
                  Core.Commands.BrowserCommands.ShowHideItemInBrowserCommand.Mode.All);
        public static readonly IBaseCommand ShowUserRightsDialogCommand =
            new ShowUserRightsDialogCommand();
        public static readonly IBaseCommand ShowSmallUserRightsDialogCommand =
            new ShowSmallUserRightsDialogCommand();
        public static readonly IBaseCommand ShowUserLoginDialogCommand =
            new ShowUserLoginDialogCommand();
        /// <summary>
        /// Loading the last logged-in user is its own command, next to the login and settings
        /// dialogs.
        /// </summary>
        public static readonly IBaseCommand LoadLastLoggedInUserCommand =
            new LoadLastLoggedInUserCommand();
        public static readonly IBaseCommand ShowUserServiceSettingsDialogCommand =
            new ShowUserServiceSettingsDialogCommand();
        /// <summary>
        /// The device interface fields are written with the prefix
        /// Core.Commands.DeviceInterfaceCommands, because no using directive in this file imports
        /// that namespace.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceOpenCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceOpenCommand();
        public static readonly IBaseCommand DeviceInterfaceCloseCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceCloseCommand();
        public static readonly IBaseCommand DeviceInterfaceOpenFileCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceOpenFileCommand();
        public static readonly IBaseCommand DeviceInterfaceSaveFileCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSaveFileCommand();
        public static readonly IBaseCommand DeviceInterfaceSaveAsFileCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSaveAsFileCommand();
        public static readonly IBaseCommand DeviceInterfaceConnectCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceConnectCommand();
        public static readonly IBaseCommand DeviceInterfaceDisconnectCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceDisconnectCommand();
        public static readonly IBaseCommand DeviceInterfaceRunCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceRunCommand();
        public static readonly IBaseCommand DeviceInterfaceStopCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceStopCommand();
        public static readonly IBaseCommand DeviceInterfaceShowSettingsCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceShowSettingsCommand();
        public static readonly IBaseCommand DeviceInterfaceSendConfigCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendConfigCommand();
        /// <summary>
        /// The send-configuration variants follow: plain, export, export PMT, PMT and PMT complete,
        /// and later a PMT2 variant. Each is a separate class and instance.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceSendConfigExportCommand = 
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendConfigExportCommand();
        public static readonly IBaseCommand DeviceInterfaceSendConfigExportPMTCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendConfigExportPMTCommand();
        public static readonly IBaseCommand DeviceInterfaceSendConfigPmtCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendConfigPmtCommand();
        public static readonly IBaseCommand DeviceInterfaceSendConfigPmtCompleteCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendConfigPmtCompleteCommand();
        public static readonly IBaseCommand DeviceInterfaceSendPRFTableCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendPRFTableCommand();
        public static readonly IBaseCommand DeviceInterfaceSendPDFCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendPDFCommand();
        public static readonly IBaseCommand DeviceInterfaceSendSMFCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendSMFCommand();
        public static readonly IBaseCommand DeviceInterfaceValidateAndSaveCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceValidateAndSaveCommand();
        public static readonly IBaseCommand DeviceInterfaceGeneratePMTReportCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceGeneratePMTReportCommand();
        public static readonly IBaseCommand DeviceInterfaceLockConfigCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceLockConfigCommand();
        /// <summary>
        /// This field is qualified with Core.Commands alone, not with the DeviceInterfaceCommands
        /// sub-namespace used by its neighbours. The class is looked up in SafePLC.Core.Commands.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceGenerateSafePMTReportCommand =
            new Core.Commands.DeviceInterfaceGenerateSafePMTReportCommand();
        public static readonly IBaseCommand DeviceInterfaceSendConfigPmt2Command =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendConfigPmt2Command();
        /// <summary>
        /// The field is named for licence activation but holds an instance of
        /// DeviceInterfaceSARCLicense.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceLicenseActivationCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSARCLicense();
        public static readonly IBaseCommand DeviceInterfaceResetSecurityCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceResetSecurityCommand();
        /// <summary>
        /// Resetting security and the SCX safe mode command sit next to each other. The separate
        /// trigger-safe-mode command is declared further down.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceSCXSafeModeCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSCXSafeModeCommand();
        public static readonly IBaseCommand DeviceInterfaceGenerateReportCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceGenerateReportCommand();
        public static readonly IBaseCommand DeviceInterfaceSendSerialCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendSerialCommand();
        public static readonly IBaseCommand DeviceInterfaceVerifyCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceVerifyCommand();
        /// <summary>
        /// Firmware has several commands in this class: update here, and merge and editor further
        /// down. Each has its own class.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceFirmwareUpdateCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceFirmwareUpdateCommand();
        public static readonly IBaseCommand DeviceInterfaceUndoSelectedCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceUndoSelectedCommand();
        public static readonly IBaseCommand DeviceInterfaceUndoGlobalCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceUndoGlobalCommand();
        public static readonly IBaseCommand DeviceInterfaceChangeValueCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceChangeValueCommand();
        public static readonly IBaseCommand DeviceInterfaceResetToOriginalSelectedCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceResetToOriginalSelectedCommand();
        public static readonly IBaseCommand DeviceInterfaceResetToOriginalGlobalCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceResetToOriginalGlobalCommand();
        public static readonly IBaseCommand DeviceInterfaceSelectAllCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSelectAllCommand();
        public static readonly IBaseCommand DeviceInterfaceActivateSelectedCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceActivateSelectedCommand();
        public static readonly IBaseCommand DeviceInterfaceActivateAllCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceActivateAllCommand();
        public static readonly IBaseCommand DeviceInterfaceActivateGlobalCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceActivateGlobalCommand();
        /// <summary>
        /// Two device interface fields hold classes without the Command suffix.
        /// DeviceInterfaceDeactivateSelectedCommand holds DeviceInterfaceDeactivateSelected, and
        /// DeviceInterfaceDeactivateGlobalCommand holds DeviceInterfaceDeactivateGlobal.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceDeactivateSelectedCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceDeactivateSelected();
        public static readonly IBaseCommand DeviceInterfaceDeactivateAllCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceDeactivateAllCommand();
        public static readonly IBaseCommand DeviceInterfaceDeactivateGlobalCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceDeactivateGlobal();
        public static readonly IBaseCommand DeviceInterfaceLockValuesCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceLockValuesCommand();
        public static readonly IBaseCommand DeviceInterfaceUnlockValuesCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceUnlockValuesCommand();
        /// <summary>
        /// AddFunctionBlockCommand and AddFbusIOsCommand sit in the device interface block but are
        /// named without prefix or namespace.
        /// </summary>
        public static readonly IBaseCommand AddFunctionBlockCommand =
            new AddFunctionBlockCommand();
        public static readonly IBaseCommand AddFbusIOsCommand =
            new AddFbusIOsCommand();
        public static readonly IBaseCommand DeviceInterfaceOpenForDeviceCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceOpenForDeviceCommand();
        public static readonly IBaseCommand DeviceInterfaceDeviceMonitorCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceDeviceMonitorCommand();
        /// <summary>
        /// Sending and reading the whole project are separate from the per-area submenu commands
        /// further down.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceSendProjectCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendProjectCommand();
        public static readonly IBaseCommand DeviceInterfaceReadProjectCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceReadProjectCommand();
        public static readonly IBaseCommand DeviceInterfaceNetworkConfigCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceNetworkConfigCommand();
        public static readonly IBaseCommand DeviceInterfaceTriggerSafeModeCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceTriggerSafeModeCommand();
        public static readonly IBaseCommand DeviceInterfaceSendProfileConfigCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendProfileConfigCommand();
        public static readonly IBaseCommand DeviceInterfaceFirmwareMergeCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceFirmwareMergeCommand();
        /// <summary>
        /// DeviceInterfaceFirmwareEditorCommand is backed by DeviceInterfaceFirmwareCommand, whose
        /// class name has no Editor in it.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceFirmwareEditorCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceFirmwareCommand();
        public static readonly IBaseCommand DeviceInterfaceDirectReportDeviceCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceDirectReportDeviceCommand();
        public static readonly IBaseCommand DeviceInterfaceSaveCachedConfigurationCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSaveCachedConfigurationCommand();
        /// <summary>
        /// The submenu commands come in send and read sets. Send covers configuration, program and
        /// network. Read covers configuration, network, program and logbook, so logbook has a read
        /// command with no matching send.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceSendConfigSubmenuCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendConfigSubmenuCommand();
        public static readonly IBaseCommand DeviceInterfaceSendProgramSubmenuCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendProgramSubmenuCommand();
        public static readonly IBaseCommand DeviceInterfaceSendNetworkSubmenuCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceSendNetworkSubmenuCommand();
        public static readonly IBaseCommand DeviceInterfaceReadConfigSubmenuCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceReadConfigSubmenuCommand();
        public static readonly IBaseCommand DeviceInterfaceReadNetworkSubmenuCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceReadNetworkSubmenuCommand();
        public static readonly IBaseCommand DeviceInterfaceReadProgramSubmenuCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceReadProgramSubmenuCommand();
        public static readonly IBaseCommand DeviceInterfaceReadLogBookSubmenuCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceReadLogBookSubmenuCommand();
        public static readonly IBaseCommand DeviceInterfaceShowExportDialogCommand = 
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceShowExportDialogCommand();
        /// <summary>
        /// The CIP Safety editor command is the last of the contiguous device interface block. The
        /// IP administrator command is declared apart from the block, further down.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceCIPSafetyEditorCommand =
            new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceCIPSafetyEditorCommand();
        /// <summary>
        /// The library commands in this block export to the library or to a folder, and delete,
        /// lock, unlock or change the icon of stored objects. The group and lock-and-hide library
        /// commands are declared later.
        /// </summary>
        public static readonly IBaseCommand ExportToLibraryCommand =
                    new ExportToLibraryCommand();
        public static readonly IBaseCommand ExportToFolderCommand =
                    new ExportToFolderCommand();
        public static readonly IBaseCommand DeleteLibraryStoredObjectCommand =
                    new DeleteLibraryStoredObjectCommand();
        public static readonly IBaseCommand UnlockLibraryStoredObjectCommand =
                    new UnlockLibraryStoredObjectCommand();
        public static readonly IBaseCommand LockLibraryStoredObjectCommand =
                    new LockLibraryStoredObjectCommand();
        public static readonly IBaseCommand ChangeIconOnLibraryStoredObjectCommand =
                    new ChangeIconOnLibraryStoredObjectCommand();
        /// <summary>
        /// The tracing classes are written with the prefix Core.Commands.TracingCommands, as this
        /// file has no using directive for that namespace.
        /// </summary>
        public static readonly IBaseCommand TraceForwardCommand =
                    new Core.Commands.TracingCommands.TraceForwardCommand();
        public static readonly IBaseCommand TraceBackwardCommand =
                    new Core.Commands.TracingCommands.TraceBackwardCommand();
        public static readonly IBaseCommand OpenTestCommand =
                    new OpenTestCommand();
        public static readonly IBaseCommand SaveScriptFileCommand =
                    new SaveScriptFileCommand();
        public static readonly IBaseCommand GenerateExportCommand =
                    new GenerateExportCommand();
        /// <summary>
        /// ReleaseNotesCommand closes the two-line declarations. The fields after it are declared
        /// on one line each.
        /// </summary>
        public static readonly IBaseCommand ReleaseNotesCommand =
                    new ReleaseNotesCommand();

        /// <summary>
        /// The fields from here on are initialized after every field above. A constructor above
        /// that read one of these fields during its own construction would get null.
        /// </summary>
        public static readonly IBaseCommand CopyToSDCardCommand = new CopyToSDCardCommand();

        /// <summary>
        /// DeviceInterfaceShowIPAdministratorCommand belongs with the device interface commands by
        /// prefix and namespace, but it is created here, near the end of initialization.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceShowIPAdministratorCommand = new Core.Commands.DeviceInterfaceCommands.DeviceInterfaceShowIPAdministratorCommand();

        public static readonly IBaseCommand DonglelessCommand = new DonglelessCommand();

        // GlobalSearch
        public static readonly IBaseCommand GlobalSearchCommand = new GlobalSearchCommand();

        /// <summary>
        /// The group commands change a group's picture, reset it to the default picture, and open
        /// the group options.
        /// </summary>
        public static readonly IBaseCommand GroupChangePictureCommand = new GroupChangePictureCommand();

        public static readonly IBaseCommand GroupChangePictureToDefaultCommand = new GroupChangePictureToDefaultCommand();

        public static readonly IBaseCommand GroupOptionsCommand = new GroupOptionsCommand();

        /// <summary>
        /// InputAlignCommand is declared before the alignment comment, and OutputAlignCommand is
        /// declared further down. Item left and right alignment sit in between.
        /// </summary>
        public static readonly IBaseCommand InputAlignCommand = new InputAlignCommand();

        // Alignment Commands with submenus
        public static readonly IBaseCommand ItemLeftAlignCommand = new ItemLeftAlignCommand();

        public static readonly IBaseCommand ItemRightAlignCommand = new ItemRightAlignCommand();

        public static readonly IBaseCommand LockHideLibraryStoredObjectCommand = new LockHideLibraryStoredObjectCommand();

        /// <summary>
        /// The lock-and-hide commands for library-stored objects and for view-model objects are
        /// declared here, apart from their lock and unlock siblings above.
        /// </summary>
        public static readonly IBaseCommand LockHideObjectVMCommand = new LockHideObjectVMCommand();

        // PSC1Config
        public static readonly IBaseCommand OpenPSC1ConfigCommand = new OpenPSC1ConfigCommand() ;

        public static readonly IBaseCommand OutputAlignCommand = new OutputAlignCommand();

        // DocumentPW
        public static readonly IBaseCommand ShowDocumentPWCommand = new ShowDocumentPWCommand();

        // Software Update
        public static readonly IBaseCommand SoftwareUpdateCommand = new SoftwareUpdateCommand();

        /// <summary>
        /// SoftwareUpdateErrorCommand is the last field, so it is the last instance created during
        /// type initialization.
        /// </summary>
        public static readonly IBaseCommand SoftwareUpdateErrorCommand = new SoftwareUpdateErrorCommand();
    }
}
