/*
 * Creates the application's commands once each, as static readonly IBaseCommand fields, so menus,
 * toolbars, key bindings and other commands all reach the same object through Commands.Name. The
 * instances are built when the Commands type is first used, in the order the fields are written,
 * and none can be swapped afterwards. Grouping comments in the class sort the fields by area:
 * documents, preview, editing, properties, browser, users, device interface, library, tracing,
 * test and alignment. Commands that call each other, as NewDocumentCommand calls
 * CloseDocumentCommand, read the field when they execute, by which time every field is set.
 */
using System.Linq;
using System.Windows;
using SafePLC.Core.BaseObservable;
using SafePLC.Core.GlobalObjects;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Commands.ComboBoxTooltip;
using SafePLC.Core.Commands.Device;
using SafePLC.Core.Commands.BrowserCommands;
using SafePLC.Core.Commands.DeviceInterfaceCommands;
using SafePLC.Core.Commands.TracingCommands;
using SafePLC.Core.Commands.TypeInformationCommand;
using SafePLC.MVVM.View.Library.Tabs;
using SafePLC.MVVM.View.Library;
using SafePLC.MVVM.ViewModel.LibraryBrowser;
using SafePLC.MVVM.ViewModel.Library;
using SafePLC.MVVM.ViewModel.Device;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.DevicePinVM;
using SafePLC.MVVM.ViewModel.PreviewDocument;
using SafePLC.MVVM.View.PrintPreview;
using SafePLC.MVVM.View;
using SafePLC.MVVM.ViewModel.Menu;
using SafePLC.MVVM.ViewModel.MessageTable;
using SafePLC.MVVM.ViewModel.Logic;
using SafePLC.Resources.Localization;
using SafePLC.MVVM.ViewModel.Properties;
using SafePLC.MVVM.ViewModel.Test;
using SafePLC.MVVM.View.Dialogs;
using System.IO.Compression;
using System.Windows.Controls;
using System.Windows.Threading;

using System.Printing;
using SafePLC.Core.Printing;
using UserManagementAPI;
using Emulator;
using DeviceInterface;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Static field initializers run top to bottom during type initialization. A constructor that
    /// read a field declared further down would therefore see null. If any single constructor
    /// throws, the whole Commands class fails with a TypeInitializationException, and every command
    /// becomes unreachable.
    /// </summary>
    public static class Commands
    {
        // Undo/Redo Commands from UndoFW
        public static readonly IBaseCommand UndoCommand = new UndoCommand();
        /// <summary>
        /// Each field gets its own new instance, so whatever state a command keeps, such as its
        /// enabled state or gesture, is shared by everything bound to that field.
        /// </summary>
        public static readonly IBaseCommand RedoCommand = new RedoCommand();

        // Document Commands
        public static readonly IBaseCommand NewDocumentCommand = new NewDocumentCommand();
        /// <summary>
        /// NewDocumentCommand below is reached through a field of this class, and its constructor
        /// sets the Ctrl+N gesture once, when this field is initialized.
        /// </summary>
        public static readonly IBaseCommand OpenDocumentCommand = new OpenDocumentCommand();
        public static readonly IBaseCommand OpenMostRecentDocumentCommand = new OpenMostRecentDocumentCommand();
        public static readonly IBaseCommand SaveDocumentCommand = new SaveDocumentCommand();
        public static readonly IBaseCommand SaveDocumentAsCommand = new SaveDocumentAsCommand();
        /// <summary>
        /// The field name and the class name differ here: CreateAutoRecoveryFileCommand holds a
        /// CreateAutoRecoveryCommand. Callers use the field name.
        /// </summary>
        public static readonly IBaseCommand CreateAutoRecoveryFileCommand = new CreateAutoRecoveryCommand();
        public static readonly IBaseCommand OpenAutoRecoveryCommand = new OpenAutoRecoveryCommand();
        /// <summary>
        /// Creating, opening and deleting auto-recovery files are three independent instances.
        /// Nothing in this class ties their order together.
        /// </summary>
        public static readonly IBaseCommand DeleteAutoRecoveryCommand = new DeleteAutoRecoveryCommand();
        public static readonly IBaseCommand PrintDocumentCommand = new PrintDocumentCommand();
        public static readonly IBaseCommand ExportLibraryCommand = new ExportLibraryCommand();
        public static readonly IBaseCommand ImportPatchCommand = new ImportPatchCommand();
        public static readonly IBaseCommand CopyToSDCardCommand = new CopyToSDCardCommand();
        
        public static readonly IBaseCommand ImportGroupCommand = new ImportGroupCommand();
        public static readonly IBaseCommand DonglelessCommand = new DonglelessCommand();

        // PreviewDocument Commands
        public static readonly IBaseCommand ResizePreviewDocumentCommand = new ResizePreviewDocumentCommand();
        /// <summary>
        /// This field has no Command suffix and carries the same name as its class,
        /// ChangePreviewDocumentMargin.
        /// </summary>
        public static readonly IBaseCommand ChangePreviewDocumentMargin = new ChangePreviewDocumentMargin();
        public static readonly IBaseCommand ShowPrintPreviewCommand = new ShowPrintPreviewCommand();
        public static readonly IBaseCommand CreatePreviewDocumentCommand = new CreatePreviewDocumentCommand();
        public static readonly IBaseCommand ShowPrinterPropertiesDialogCommand = new ShowPrinterPropertiesDialogCommand();

        // Device Commands
        public static readonly IBaseCommand ShowDevicePropertiesCommand = new ShowDevicePropertiesCommand();
        // Info-Center Commands
        public static readonly IBaseCommand SendNotificationCommand = new SendNotificationCommand();

        // PropertyView Commands
        public static readonly IBaseCommand ApplicationLoadedCommand = new ApplicationLoadedCommand();
        public static readonly IBaseCommand ShowGlobalSearchCommand = new ShowGlobalSearchCommand();

        // General Commands
        public static readonly IBaseCommand CloseDocumentCommand = new CloseDocumentCommand();
        /// <summary>
        /// NewDocumentCommand runs the CloseDocumentCommand field through TryExecute and stops as
        /// soon as that returns false. A close that does not go through therefore also cancels the
        /// new document.
        /// </summary>
        public static readonly IBaseCommand CloseWindowCommand = new CloseWindowCommand();
        public static readonly IBaseCommand ExitCommand = new ExitCommand();
        public static readonly IBaseCommand CancelActionModeCommand = new CancelActionModeCommand();
        /// <summary>
        /// The parameter must be a boxed System.Windows.Input.Key. KeyPressedCommand unboxes it,
        /// hands it to MainVM.InvokeKeyPressedEvent and always returns true, so a parameter of any
        /// other type throws on the cast.
        /// </summary>
        public static readonly IBaseCommand KeyPressedCommand = new KeyPressedCommand();

        // Copy Cut Paste Commands
        public static readonly IBaseCommand CopyCommand = new CopyCommand();
        public static readonly IBaseCommand CutCommand = new CutCommand();
        public static readonly IBaseCommand PasteCommand = new PasteCommand();
        /// <summary>
        /// Two delete commands exist side by side: one for the selected objects and one for a
        /// single object. They are separate instances with separate classes.
        /// </summary>
        public static readonly IBaseCommand DeleteSelectedObjectsCommand = new DeleteSelectedObjectsCommand();
        public static readonly IBaseCommand DeleteObjectCommand = new DeleteObjectCommand();
        public static readonly IBaseCommand SelectAllObjectsCommand = new SelectAllObjectsCommand();

        // Printing/Compiling Commands
        public static readonly IBaseCommand CompileCommand = new CompileCommand();

        // Document Options Commands
        public static readonly IBaseCommand ToggleIsLockedDocumentCommand = new ToggleIsLockedDocumentCommand();

        // Software Update
        public static readonly IBaseCommand SoftwareUpdateCommand = new SoftwareUpdateCommand();
        public static readonly IBaseCommand SoftwareUpdateErrorCommand = new SoftwareUpdateErrorCommand();

        // Creating
        public static readonly IBaseCommand DropCommand = new DropCommand();
        public static readonly IBaseCommand DropByClickCommand = new DropByClickCommand();
        public static readonly IBaseCommand AddTextCommand = new AddTextCommand();
        public static readonly IBaseCommand AddNewSheetCommand = new AddNewSheetCommand();
        public static readonly IBaseCommand AddTitleCommand = new AddTitleCommand();
        public static readonly IBaseCommand ReplaceDeviceCommand = new ReplaceDeviceCommand();
        public static readonly IBaseCommand ChangeDevGroupCommand = new ChangeDevGroupCommand();
        public static readonly IBaseCommand AutoArrangeCommand = new AutoArrangeCommand();
        public static readonly IBaseCommand RestructureCommand = new RestructureCommand();
        public static readonly IBaseCommand DeviceRestructureCommand = new DeviceRestructureCommand();
        public static readonly IBaseCommand MoveItemToSheetCommand = new MoveItemToSheetCommand();
        public static readonly IBaseCommand CreateGroupFromSelectionCommand = new CreateGroupFromSelectionCommand();

        // GlobalSearch
        public static readonly IBaseCommand GlobalSearchCommand = new GlobalSearchCommand();
        

        // Property
        public static readonly IBaseCommand PropChangeCommand = new SafePLC.Core.Commands.Property.BasePropertyChangeCommand();
        
        /// <summary>
        /// As with PropChangeCommand above, which holds a BasePropertyChangeCommand, the property
        /// commands are written with the full SafePLC.Core.Commands.Property namespace. No using
        /// directive in this file imports that namespace, so the bare class names would not
        /// resolve.
        /// </summary>
        public static readonly IBaseCommand ResetPropertyValueCommand = new SafePLC.Core.Commands.Property.ResetPropertyValueCommand();
        public static readonly IBaseCommand ExportPropertyCommand = new SafePLC.Core.Commands.Property.ExportPropertyCommand();
        public static readonly IBaseCommand DeleteExportedPropertyCommand = new SafePLC.Core.Commands.Property.DeleteExportedPropertyCommand();

        // HardwareConfig Commands
        public static readonly IBaseCommand SetAsSMMCMasterCommand = new SetAsSMMCMasterCommand();
        
        // TypeInformations
        public static readonly IBaseCommand LockObjectVMCommand = new LockObjectVMCommand();
        /// <summary>
        /// Locking comes in three object-level forms here, lock, lock-and-hide and unlock, plus two
        /// document-level ones below. Each is its own class.
        /// </summary>
        public static readonly IBaseCommand LockHideObjectVMCommand = new LockHideObjectVMCommand();
        public static readonly IBaseCommand UnlockObjectVMCommand = new UnlockObjectVMCommand();
        public static readonly IBaseCommand LockDocumentCommand = new LockDocumentCommand();
        public static readonly IBaseCommand UnlockDocumentCommand = new UnlockDocumentCommand();

        // Browser
        public static readonly IBaseCommand HideItemInBrowserCommand = new ShowHideItemInBrowserCommand(false, ShowHideItemInBrowserCommand.Mode.OneItem);
        /// <summary>
        /// The six browser fields share one class, ShowHideItemInBrowserCommand. The bool picks
        /// show (true) or hide (false), and Mode picks the scope: OneItem, AllOfType or All. For
        /// example, this field is (false, AllOfType) and hides every item of one type.
        /// </summary>
        public static readonly IBaseCommand HideAllItemsOfTypeInBrowserCommand = new ShowHideItemInBrowserCommand(false, ShowHideItemInBrowserCommand.Mode.AllOfType);
        public static readonly IBaseCommand HideAllItemsInBrowserCommand = new ShowHideItemInBrowserCommand(false, ShowHideItemInBrowserCommand.Mode.All);
        /// <summary>
        /// The show fields mirror the hide fields with true as the first argument.
        /// ShowItemInBrowserCommand and HideItemInBrowserCommand differ only in that flag.
        /// </summary>
        public static readonly IBaseCommand ShowItemInBrowserCommand = new ShowHideItemInBrowserCommand(true, ShowHideItemInBrowserCommand.Mode.OneItem);
        public static readonly IBaseCommand ShowAllItemsOfTypeInBrowserCommand = new ShowHideItemInBrowserCommand(true, ShowHideItemInBrowserCommand.Mode.AllOfType);
        public static readonly IBaseCommand ShowAllItemsInBrowserCommand = new ShowHideItemInBrowserCommand(true, ShowHideItemInBrowserCommand.Mode.All);

        // UserManagement
        public static readonly IBaseCommand ShowUserRightsDialogCommand = new ShowUserRightsDialogCommand();
        /// <summary>
        /// The full and the small user-rights dialog are separate commands, so each can be bound
        /// and enabled on its own.
        /// </summary>
        public static readonly IBaseCommand ShowSmallUserRightsDialogCommand = new ShowSmallUserRightsDialogCommand();
        public static readonly IBaseCommand ShowUserLoginDialogCommand = new ShowUserLoginDialogCommand();
        public static readonly IBaseCommand ShowUserServiceSettingsDialogCommand = new ShowUserServiceSettingsDialogCommand();
        
        // DeviceInterface
        public static readonly IBaseCommand DeviceInterfaceOpenCommand = new DeviceInterfaceOpenCommand();
        /// <summary>
        /// The device interface commands come from SafePLC.Core.Commands.DeviceInterfaceCommands,
        /// which is imported by a using directive here, so they are written by bare class name.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceCloseCommand = new DeviceInterfaceCloseCommand();
        public static readonly IBaseCommand DeviceInterfaceOpenFileCommand = new DeviceInterfaceOpenFileCommand();
        public static readonly IBaseCommand DeviceInterfaceSaveFileCommand = new DeviceInterfaceSaveFileCommand();
        public static readonly IBaseCommand DeviceInterfaceSaveAsFileCommand = new DeviceInterfaceSaveAsFileCommand();
        public static readonly IBaseCommand DeviceInterfaceConnectCommand = new DeviceInterfaceConnectCommand();
        public static readonly IBaseCommand DeviceInterfaceDisconnectCommand = new DeviceInterfaceDisconnectCommand();
        public static readonly IBaseCommand DeviceInterfaceRunCommand = new DeviceInterfaceRunCommand();
        public static readonly IBaseCommand DeviceInterfaceStopCommand = new DeviceInterfaceStopCommand();
        public static readonly IBaseCommand DeviceInterfaceShowSettingsCommand = new DeviceInterfaceShowSettingsCommand();
        public static readonly IBaseCommand DeviceInterfaceShowIPAdministratorCommand = new DeviceInterfaceShowIPAdministratorCommand();
        /// <summary>
        /// Configuration, PRF table, PDF and SMF each have their own send command. No shared send
        /// command with a mode argument is used here.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceSendConfigCommand = new DeviceInterfaceSendConfigCommand();
        public static readonly IBaseCommand DeviceInterfaceSendPRFTableCommand = new DeviceInterfaceSendPRFTableCommand();
        public static readonly IBaseCommand DeviceInterfaceSendPDFCommand = new DeviceInterfaceSendPDFCommand();
        public static readonly IBaseCommand DeviceInterfaceSendSMFCommand = new DeviceInterfaceSendSMFCommand();
        public static readonly IBaseCommand DeviceInterfaceValidateAndSaveCommand = new DeviceInterfaceValidateAndSaveCommand();
        public static readonly IBaseCommand DeviceInterfaceGeneratePMTReportCommand = new DeviceInterfaceGeneratePMTReportCommand();
        public static readonly IBaseCommand DeviceInterfaceLockConfigCommand = new DeviceInterfaceLockConfigCommand();
        public static readonly IBaseCommand DeviceInterfaceGenerateReportCommand = new DeviceInterfaceGenerateReportCommand();
        public static readonly IBaseCommand DeviceInterfaceSendSerialCommand = new DeviceInterfaceSendSerialCommand();
        public static readonly IBaseCommand DeviceInterfaceVerifyCommand = new DeviceInterfaceVerifyCommand();
        public static readonly IBaseCommand DeviceInterfaceUndoSelectedCommand = new DeviceInterfaceUndoSelectedCommand();
        public static readonly IBaseCommand DeviceInterfaceUndoGlobalCommand = new DeviceInterfaceUndoGlobalCommand();
        public static readonly IBaseCommand DeviceInterfaceChangeValueCommand = new DeviceInterfaceChangeValueCommand();
        public static readonly IBaseCommand DeviceInterfaceResetToOriginalSelectedCommand = new DeviceInterfaceResetToOriginalSelectedCommand();
        public static readonly IBaseCommand DeviceInterfaceResetToOriginalGlobalCommand = new DeviceInterfaceResetToOriginalGlobalCommand();
        public static readonly IBaseCommand DeviceInterfaceSelectAllCommand = new DeviceInterfaceSelectAllCommand();
        public static readonly IBaseCommand DeviceInterfaceActivateSelectedCommand = new DeviceInterfaceActivateSelectedCommand();
        public static readonly IBaseCommand DeviceInterfaceActivateAllCommand = new DeviceInterfaceActivateAllCommand();
        public static readonly IBaseCommand DeviceInterfaceActivateGlobalCommand = new DeviceInterfaceActivateGlobalCommand();
        /// <summary>
        /// The field and class names differ for two fields.
        /// DeviceInterfaceDeactivateSelectedCommand holds a DeviceInterfaceDeactivateSelected, and
        /// DeviceInterfaceDeactivateGlobalCommand holds a DeviceInterfaceDeactivateGlobal.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceDeactivateSelectedCommand = new DeviceInterfaceDeactivateSelected();
        public static readonly IBaseCommand DeviceInterfaceDeactivateAllCommand = new DeviceInterfaceDeactivateAllCommand();
        public static readonly IBaseCommand DeviceInterfaceDeactivateGlobalCommand = new DeviceInterfaceDeactivateGlobal();
        public static readonly IBaseCommand DeviceInterfaceLockValuesCommand = new DeviceInterfaceLockValuesCommand();
        public static readonly IBaseCommand DeviceInterfaceUnlockValuesCommand = new DeviceInterfaceUnlockValuesCommand();
        /// <summary>
        /// AddFunctionBlockCommand sits inside the device interface block but has no
        /// DeviceInterface prefix. It is reached by this field name like any other command.
        /// </summary>
        public static readonly IBaseCommand AddFunctionBlockCommand = new AddFunctionBlockCommand();
        public static readonly IBaseCommand DeviceInterfaceOpenForDeviceCommand = new DeviceInterfaceOpenForDeviceCommand();
        public static readonly IBaseCommand DeviceInterfaceDeviceMonitorCommand = new DeviceInterfaceDeviceMonitorCommand();
        public static readonly IBaseCommand DeviceInterfaceNetworkConfigCommand = new DeviceInterfaceNetworkConfigCommand();
        public static readonly IBaseCommand DeviceInterfaceTriggerSafeModeCommand = new DeviceInterfaceTriggerSafeModeCommand();
        public static readonly IBaseCommand DeviceInterfaceSendProfileConfigCommand = new DeviceInterfaceSendProfileConfigCommand();
        /// <summary>
        /// DeviceInterfaceFirmwareEditorCommand is backed by the class
        /// DeviceInterfaceFirmwareCommand, whose name has no Editor in it.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceFirmwareEditorCommand = new DeviceInterfaceFirmwareCommand();
        public static readonly IBaseCommand DeviceInterfaceDirectReportDeviceCommand = new DeviceInterfaceDirectReportDeviceCommand();
        public static readonly IBaseCommand DeviceInterfaceSaveCachedConfigurationCommand = new DeviceInterfaceSaveCachedConfigurationCommand();
        /// <summary>
        /// The submenu commands come in send and read pairs, for configuration and for program,
        /// each a separate instance.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceSendConfigSubmenuCommand = new DeviceInterfaceSendConfigSubmenuCommand();
        public static readonly IBaseCommand DeviceInterfaceSendProgramSubmenuCommand = new DeviceInterfaceSendProgramSubmenuCommand();
        public static readonly IBaseCommand DeviceInterfaceReadConfigSubmenuCommand = new DeviceInterfaceReadConfigSubmenuCommand();
        public static readonly IBaseCommand DeviceInterfaceReadProgramSubmenuCommand = new DeviceInterfaceReadProgramSubmenuCommand();
        public static readonly IBaseCommand DeviceInterfaceShowExportDialogCommand = new DeviceInterfaceShowExportDialogCommand();
        /// <summary>
        /// Sending and reading a whole project are separate from the configuration and program
        /// submenu commands above.
        /// </summary>
        public static readonly IBaseCommand DeviceInterfaceSendProjectCommand = new DeviceInterfaceSendProjectCommand();
        public static readonly IBaseCommand DeviceInterfaceReadProjectCommand = new DeviceInterfaceReadProjectCommand();

        // Library
        public static readonly IBaseCommand ExportToLibraryCommand = new ExportToLibraryCommand();
        public static readonly IBaseCommand ExportToFolderCommand = new ExportToFolderCommand();
        
        /// <summary>
        /// The group options and group picture commands are listed under Library. Setting a picture
        /// and resetting it to the default are two separate commands.
        /// </summary>
        public static readonly IBaseCommand GroupOptionsCommand = new GroupOptionsCommand();
        public static readonly IBaseCommand GroupChangePictureCommand = new GroupChangePictureCommand();
        public static readonly IBaseCommand GroupChangePictureToDefaultCommand = new GroupChangePictureToDefaultCommand();
        public static readonly IBaseCommand DeleteLibraryStoredObjectCommand = new DeleteLibraryStoredObjectCommand();
        public static readonly IBaseCommand UnlockLibraryStoredObjectCommand = new UnlockLibraryStoredObjectCommand();
        public static readonly IBaseCommand LockLibraryStoredObjectCommand = new LockLibraryStoredObjectCommand();
        /// <summary>
        /// Library-stored objects get the same lock, lock-and-hide and unlock trio as view-model
        /// objects, each as its own class.
        /// </summary>
        public static readonly IBaseCommand LockHideLibraryStoredObjectCommand = new LockHideLibraryStoredObjectCommand();
        public static readonly IBaseCommand ChangeIconOnLibraryStoredObjectCommand = new ChangeIconOnLibraryStoredObjectCommand();

        // Tracing
        public static readonly IBaseCommand TraceForwardCommand = new TraceForwardCommand();
        /// <summary>
        /// Tracing forward and tracing backward are two instances with no shared parameter, unlike
        /// the browser show/hide fields.
        /// </summary>
        public static readonly IBaseCommand TraceBackwardCommand = new TraceBackwardCommand();
        

        // Test
        public static readonly IBaseCommand OpenTestCommand = new OpenTestCommand();
        /// <summary>
        /// Opening a test and saving a script file are the two test-area commands. Script lines
        /// themselves are written by each command's WriteCommnadToScript, as NewDocumentCommand
        /// shows.
        /// </summary>
        public static readonly IBaseCommand SaveScriptFileCommand = new SaveScriptFileCommand();
        
        // ExportMenuExtension
        public static readonly IBaseCommand GenerateExportCommand = new GenerateExportCommand();
        
        // Alignment Commands with submenus
        public static readonly IBaseCommand ItemLeftAlignCommand = new ItemLeftAlignCommand();
        /// <summary>
        /// The four alignment commands are independent instances: left and right for items, and
        /// input and output alignment.
        /// </summary>
        public static readonly IBaseCommand ItemRightAlignCommand = new ItemRightAlignCommand();
        public static readonly IBaseCommand InputAlignCommand = new InputAlignCommand();
        public static readonly IBaseCommand OutputAlignCommand = new OutputAlignCommand();
        
        // PSC1Config
        public static readonly IBaseCommand OpenPSC1ConfigCommand = new OpenPSC1ConfigCommand() ;
        
        // DocumentPW
        public static readonly IBaseCommand ShowDocumentPWCommand = new ShowDocumentPWCommand();
    }
}
