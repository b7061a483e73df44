/*
 * Holds the commands for printing and print preview, for the native printer properties dialog, for
 * mapping property names to commands, and for replacing a logical device.
 * CreatePreviewDocumentCommand builds the preview from the visible schemes and stores it on
 * MainVM. PrintDocumentCommand later reads that preview and the other PrintPreview settings back
 * from MainVM, so preview creation has to run first. Both print commands expect their parameter to
 * be a WPF PrintDialog. ShowPrinterPropertiesDialogCommand can replace that dialog's PrintTicket
 * before printing. ReplaceDeviceCommand filters the library for devices that fit the selected
 * device, asks the user to choose one and drops it where the old device's visual sits.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Interop;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities.Printing;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using Microsoft.Win32;
using SafePLC.MVVM.ViewModel.Library;
using System;
using System.Printing;
using System.Printing.Interop;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using SafePLC.Core.Controls.Document;

namespace SafePLC.Core.Commands
{
    #region PrintDocument

    internal sealed class PrintDocumentCommand : BaseCommand
    {
        /// <summary>
        /// Returns true on every handled path, even when the printer is unavailable or the file is
        /// locked. A parameter that is not a PrintDialog throws InvalidCastException instead.
        /// </summary>
        protected override bool OnExecute(object parameter)
        {
            PageMediaSize pageMediaSize = new PageMediaSize(MainVM.PrintPreviewPageMediaSizeName, MainVM.PrintPreviewPageMediaSizeWidth, MainVM.PrintPreviewPageMediaSizeHeight);

            PrintDialog printDialog = (PrintDialog)parameter;
            // The preview's settings go onto the dialog's ticket, which keeps the printer
            // properties chosen before.
            printDialog.PrintTicket.CopyCount = MainVM.PrintPreviewCopyCount;
            printDialog.PrintTicket.PageMediaSize = pageMediaSize;
            printDialog.PrintTicket.PageOrientation = MainVM.PrintPreviewPageOrientation;
            
            string sPageRange = MainVM.PrintPreviewPageRange;
            // Wraps the preview's paginator so that only the pages selected by the range string
            // are sent to the printer.
            var pageRangePaginator = new PageRangeDocumentPaginator(MainVM.PrintPreviewDocument.DocumentPaginator, sPageRange);

            // When the XPS Document Writer is chosen, nothing is printed here. The user saves a
            // file instead, and that branch renders every SheetVM of the document through
            // PrintUtils rather than through pageRangePaginator.
            if (printDialog.PrintQueue.Name != "Microsoft XPS Document Writer")
            {
                try
                {
                    // A NullReferenceException from PrintDocument is reported to the user as an
                    // unavailable printer rather than allowed to propagate.
                    printDialog.PrintDocument(pageRangePaginator, "SafePLC document");
                }
                catch (NullReferenceException)
                {
                    string strMsg = "Printer " + printDialog.PrintQueue.Name + " is not available!";
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(strMsg, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return true;
                }   
            }
            else
            {
                var dlgSaveAsXPS = new SaveFileDialog { FileName = "SafePLC document", DefaultExt = ".xps", Filter = "Microsoft XPS document (.xps)|*.xps" };

                // Show save file dialog box
                bool? result = dlgSaveAsXPS.ShowDialog();
                // ShowDialog returns a nullable bool, so the save only goes ahead on an explicit
                // true. A cancel or a closed dialog does nothing.
                if (result != null && result.Value)
                {
                    // Save document
                    string pathXPS = dlgSaveAsXPS.FileName;

                    var file = new FileInfo(pathXPS);
                    // IsLocked opens the file for writing, which creates an empty file if none
                    // exists. That is why the Exists check below is normally true.
                    if (!IsLocked(file))
                    {
                        // The existing file is deleted because the FileStream below uses
                        // OpenOrCreate, which does not truncate. Without the delete, a longer old
                        // file would keep its trailing bytes after the copy.
                        if (File.Exists(pathXPS))
                        {
                            File.Delete(pathXPS);
                        }

                        var list = new List<ObjectVM>();
                        // Collects every SheetVM below the document, so the saved XPS holds all
                        // sheets no matter what the preview or page range shows.
                        MainVM.DocVM.GetAllDescendants(list, child => child is SheetVM);

                        // The package is built in memory first. Disposing the XpsDocument and the
                        // Package closes their parts into ms, so the stream holds a complete file
                        // before it is copied to disk.
                        using (var ms = new MemoryStream())
                        {
                            using (Package package = Package.Open(ms, FileMode.Create))
                            {
                                using (var xpsDoc = new XpsDocument(package))
                                {
                                    PrintUtils.PrintDocumentWithFormat(XpsDocument.CreateXpsDocumentWriter(xpsDoc),
                                        MainVM.DocVM, list, false);
                                }
                            }

                            // Writing leaves the stream position at the end. Without this rewind,
                            // CopyTo would copy zero bytes.
                            ms.Seek(0, SeekOrigin.Begin);

                            using (var fs = new FileStream(pathXPS, FileMode.OpenOrCreate))
                            {
                                ms.CopyTo(fs);
                                fs.Flush();
                            }
                        }
                    }
                    else
                    {
                        string strMsg = "Cannot write to file, because the file is in use!";
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(strMsg, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only when opening for write throws an IOException, as with a sharing
        /// violation. Other exceptions, such as UnauthorizedAccessException, propagate to the
        /// caller.
        /// </summary>
        protected bool IsLocked(FileInfo file)
        {
            try
            {
                File.OpenWrite(file.FullName).Close();
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }

    #endregion

    /// <summary>
    /// Opens the printer driver's own properties dialog for the PrintDialog's queue. The dialog's
    /// PrintTicket is replaced only when the user confirms with OK.
    /// </summary>
    internal class ShowPrinterPropertiesDialogCommand : BaseCommand
    {
        // Import required for native GlobalLock, GlobalUnlock and GlobalFree methods
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool GlobalFree(IntPtr hMem);
        [System.Runtime.InteropServices.DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", ExactSpelling = true, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        private const int DM_OUT_BUFFER = 14;
        private const int IDOK = 1;

        /// <summary>
        /// Reset to null before each dialog and set only on OK, so a null value after the call
        /// means the user cancelled. The field is instance state shared between the two methods.
        /// </summary>
        private PrintTicket _printTicket;

        protected override bool OnExecute(object parameter)
        {
            try
            {
                // Get printer defaults
                var printQueue = ((PrintDialog) parameter).PrintQueue;

                // Open printer properties dialog
                _printTicket = null;
                // The main window's handle is passed so that the native dialog is owned by it.
                OpenPrinterPropertiesDialog(printQueue.FullName, new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);
                if (_printTicket != null)
                {
                    ((PrintDialog) parameter).PrintTicket = _printTicket;
                }
            }
            catch (Exception)
            {
                // Any failure, whether a bad cast, a missing queue or a conversion error, yields
                // false and leaves the dialog's ticket unchanged.
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Works with two unmanaged buffers. The first is the input DEVMODE handle from
        /// PrinterSettings, which is locked, used, unlocked and freed. The second is an output
        /// buffer from AllocHGlobal, which receives the driver's result and is freed at the end.
        /// </summary>
        private void OpenPrinterPropertiesDialog(string printerName, IntPtr pHandle)
        {
            //This function show the printer property dialog window
            var printerSetting = new PrinterSettings {PrinterName = printerName};
            // GetHdevmode returns a global memory handle that the caller owns, which is why
            // GlobalFree is called on it below.
            IntPtr hDevMode = printerSetting.GetHdevmode(printerSetting.DefaultPageSettings);
            IntPtr pDevMode = GlobalLock(hDevMode);
            // With null output and mode 0, DocumentProperties returns the byte size the output
            // buffer needs, and that size drives the allocation below.
            int devModeSize = DocumentProperties(pHandle, IntPtr.Zero, printerSetting.PrinterName, IntPtr.Zero, pDevMode, 0);
            IntPtr ptrDevModeOutput = System.Runtime.InteropServices.Marshal.AllocHGlobal(devModeSize);
            // This call shows the driver dialog, with pDevMode as the input. Its return value is
            // compared with IDOK to tell OK from cancel.
            int dialogResult = DocumentProperties(pHandle, IntPtr.Zero, printerSetting.PrinterName, ptrDevModeOutput, pDevMode, DM_OUT_BUFFER);
            // The handle is unlocked before it is freed, because a locked global block should not
            // be released.
            GlobalUnlock(hDevMode);
            printerSetting.SetHdevmode(ptrDevModeOutput);
            printerSetting.DefaultPageSettings.SetHdevmode(ptrDevModeOutput);
            GlobalFree(hDevMode);
            if (dialogResult == IDOK)
            {
                // The unmanaged output is copied into a managed array because
                // ConvertDevModeToPrintTicket takes a byte array of exactly devModeSize bytes.
                var devMode = new byte[devModeSize];
                System.Runtime.InteropServices.Marshal.Copy(ptrDevModeOutput, devMode, 0, devModeSize);
                using (var converter = new PrintTicketConverter(printerName, PrintTicketConverter.MaxPrintSchemaVersion))
                {
                    _printTicket = converter.ConvertDevModeToPrintTicket(devMode);
                }
            }
            // The output buffer is released whether the user chose OK or cancel.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrDevModeOutput);
        }
    }

    internal sealed class CreatePreviewDocumentCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            //Add all schemes and fill mainwindow's property
            List<ObjectVM> schemeList = ActiveDocument.Schemes.Cast<SchemeVM>().Where(scheme => scheme.IsVisible && scheme.IsIncludedInPrintPreview).SelectMany(scheme => scheme.ChildrenVM).ToList();
            // schemeList holds the children of each visible scheme that is included in the
            // preview, flattened in scheme order.
            FixedDocument doc = PrintUtils.CreateFixedDocumentWithPages(ActiveDocument, schemeList);
            var shemeReference = new DocumentReference();
            shemeReference.SetDocument(doc);

            // The single FixedDocument is wrapped in a one-reference sequence, whose
            // DocumentPaginator PrintDocumentCommand later pages through.
            var docSequence = new FixedDocumentSequence();
            docSequence.References.Add(shemeReference);
            MainVM.PrintPreviewDocument = docSequence;

            return true;
        }
    }

    /// <summary>
    /// A static registry from property name to command. Registering a name again overwrites the
    /// earlier command, and any name never registered falls back to Commands.PropChangeCommand.
    /// </summary>
    internal class PropertyCommandManager
    {
        private System.Collections.Generic.Dictionary<string, IBaseCommand> _propCmds = new System.Collections.Generic.Dictionary<string, IBaseCommand>();

        /// <summary>
        /// The one shared instance is created when the type is first used. The protected
        /// constructor keeps outside code from making others.
        /// </summary>
        private static PropertyCommandManager _singleton = new PropertyCommandManager();

        protected PropertyCommandManager()
        {
        }

        public static void Register(string propertyName, IBaseCommand cmd)
        {
            _singleton._propCmds[propertyName] = cmd;
        }

        public static IBaseCommand CommandOf(string propertyName)
        {
            IBaseCommand cmd;
            if (!_singleton._propCmds.TryGetValue(propertyName, out cmd))
            {
                cmd = Commands.PropChangeCommand;
            }

            return cmd;
        }
    }
    
    #region ReplaceDevice

    /// <summary>
    /// An undoable command. The string passed to the base constructor is its undo label.
    /// </summary>
    internal sealed class ReplaceDeviceCommand : UndoBaseCommand
    {
        internal ReplaceDeviceCommand()
            : base("IDS_Undo_Replace_Device")
        {
        }

        /// <summary>
        /// Returns false when there is no active scheme or library root, when the library has no
        /// objects, or when the device type is unsupported. It also returns false when nothing
        /// matches, when the user cancels or picks a folder, when the device has no visual, or when
        /// the drop places nothing.
        /// </summary>
        protected override bool OnExecute(object parameter)
        {
            if (ActiveScheme == null)
                return false;

            var deviceToReplace = (LogicalDeviceVM)parameter;

            SchemeTypeM schemeType = ActiveScheme.SchemeType;
            DocumentVM document = ActiveDocument;

            // look for a library root node corresponding to the active scheme type
            if (!document.Library.SchemesRootLibObjects.ContainsKey(schemeType))
            {
                return false;
            }

            IEnumerable<LibraryObjectVM> allObjectsFromLibrary = document.Library.GetAllLibraryObjectsVMs(schemeType, windowClosing: false);
            if (!allObjectsFromLibrary.Any())
            {
                return false;
            }

            // filter library devices according to the deviceToReplace devType and logicalType
            IEnumerable<string> devLogicalTypesToFilter = null;
            // Master devices keep a null filter and are matched by CanBeMasterDevice in the
            // predicate below.
            if (deviceToReplace.DevType == LogicalDeviceTypeM.Master)
            {
            }
            else if (deviceToReplace.DevType == LogicalDeviceTypeM.Slave)
            {
                // For a slave without a root master, the filter stays null. The predicate then
                // rejects every object, and the command returns false.
                LogicalDeviceVM deviceToReplaceMaster = deviceToReplace.RootAsMasterDevice;
                if (deviceToReplaceMaster != null)
                {
                    devLogicalTypesToFilter = deviceToReplaceMaster.GetSupportedSlaveChildren();
                }
            }
            else if (deviceToReplace.DevType == LogicalDeviceTypeM.Complex)
            {
                LogicalDeviceVM deviceToReplaceMaster = deviceToReplace.RootAsMasterDevice;
                if (deviceToReplaceMaster != null)
                {
                    devLogicalTypesToFilter = deviceToReplaceMaster.GetSupportedComplexChildren();
                }
            }
            else
            {
                return false;
            }
            // A lazy query that is evaluated again each time it is enumerated. For example, if the
            // root master supports only slave type "A", only visible library devices with logical
            // type "A" pass.
            IEnumerable<LibraryObjectVM> foundObjectsFromLibrary = allObjectsFromLibrary.Where(libObjVM =>
            {
                var libDev = libObjVM.LibObject as LibraryLogicalDevice;
                if (libDev != null)
                {
                    if (deviceToReplace.DevType == LogicalDeviceTypeM.Master && libDev.CanBeMasterDevice() ||
                        deviceToReplace.DevType != LogicalDeviceTypeM.Master && devLogicalTypesToFilter != null && libDev.HasAnyLogicalType(devLogicalTypesToFilter))
                    {
                        return libObjVM.IsVisible;
                    }
                }
                return false;
            });

            // ask the user what device to place in layout
            if (foundObjectsFromLibrary.Any())
            {
                ISimpleDialogTreeItem deviceToPlaceChoice = SafePlcApi.Current.SimpleDialogProvider.ShowTreeView("IDS_Replace_Device",
                    "IDS_Select_Device_For_Replacement", foundObjectsFromLibrary, dlgTreeViewItemTemplateKey: "ReplaceDevDialogTreeViewItemTemplate");
                if (deviceToPlaceChoice != null)
                {
                    // The tree view can return folders, so only a non-folder LibraryObjectVM is
                    // placed.
                    var deviceToPlace = deviceToPlaceChoice as LibraryObjectVM;
                    if (deviceToPlace != null && !deviceToPlace.IsFolder)
                    {
                        // search visual object of the related style
                        VisualItemVM visualToReplace = deviceToReplace.GetVisualChildForSchemeType(document.ActiveSchemeVM.SchemeType);
                        if (visualToReplace != null)
                        {
                            // place deviceToPlace
                            // located at the top left corner of visualToReplace
                            var point = new Point(visualToReplace.AbsLeft, visualToReplace.AbsTop);
                            // The new device is dropped at the old visual's absolute top-left
                            // corner. The address selection dialog is shown during the drop.
                            IEnumerable<ObjectVM> newlyPlacedObjVMs = document.ActiveSchemeVM.ActiveSheetVM.DoLibraryDrop(deviceToPlace.Id, point, bShowDeviceSelectAddressDialog: true);
                            if (newlyPlacedObjVMs != null && newlyPlacedObjVMs.Any())
                            {
                                // Only the first placed object is checked. If it is a visual, its
                                // root master redistributes its slaves' resources, using the
                                // resources tied to its logical device address.
                                var newVisualObjVM = newlyPlacedObjVMs.First() as VisualItemVM;
                                if (newVisualObjVM != null)
                                {
                                    LogicalDeviceVM newMasterDevVM = newVisualObjVM.LogicalElementVM.RootAsMasterDevice;
                                    if (newMasterDevVM != null)
                                    {
                                        newMasterDevVM.ReorganizeResourcesOfSlaves(newMasterDevVM.GetResourcesTiedToLogDevAddr());
                                    }
                                }
                            }
                            // Success means the drop placed at least one object, whether or not
                            // the resource reorganization ran.
                            return newlyPlacedObjVMs != null && newlyPlacedObjVMs.Any();
                        }
                    }
                }
            }
            return false;
        }
    }

    #endregion
}
