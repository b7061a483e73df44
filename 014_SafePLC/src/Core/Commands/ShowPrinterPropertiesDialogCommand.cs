/*
 * Opens the printer driver's document-properties dialog for the queue selected in the PrintDialog
 * passed as the parameter. When the user confirms, the returned DEVMODE bytes are converted into a
 * PrintTicket that is set on that dialog. OnExecute clears _devModeOut,
 * OpenPrinterPropertiesDialog fills it only on confirmation, and OnExecute reads it afterwards;
 * any exception gives false.
 */
using System;
using System.Printing;
using System.Printing.Interop;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace SafePLC.Core.Commands
{
    class ShowPrinterPropertiesDialogCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {            
            try
            {            
                System.Windows.Controls.PrintDialog dialog = (System.Windows.Controls.PrintDialog)parameter;
                PrintQueue pq = dialog.PrintQueue;
                _devModeOut = null;
                // The main window's handle owns the driver dialog.
                OpenPrinterPropertiesDialog(pq.FullName, new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);
                if (_devModeOut != null)
                {
                    using (PrintTicketConverter converter = new PrintTicketConverter(pq.FullName, PrintTicketConverter.MaxPrintSchemaVersion))
                    {
                        dialog.PrintTicket = converter.ConvertDevModeToPrintTicket(_devModeOut);
                    }
                }
            
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        private const int DM_OUT_BUFFER = 14;

        /// <summary>
        /// Holds the DEVMODE bytes from the last confirmed dialog, or null.
        /// </summary>
        private byte[] _devModeOut;

        /// <summary>
        /// Gets a DEVMODE for the printer's default page settings as a global handle, which is
        /// locked to obtain a pointer for the driver calls.
        /// </summary>
        private void OpenPrinterPropertiesDialog(string printerName, IntPtr pHandle)
        {
            System.Drawing.Printing.PrinterSettings settings = new System.Drawing.Printing.PrinterSettings();
            settings.PrinterName = printerName;
            IntPtr mem_devin = settings.GetHdevmode(settings.DefaultPageSettings);
            IntPtr p = GlobalLock(mem_devin);

            // With fMode 0, DocumentProperties returns the number of bytes the driver's DEVMODE
            // needs, and that size sizes the output buffer.
            int size = DocumentProperties(pHandle, IntPtr.Zero, settings.PrinterName, IntPtr.Zero, p, 0);
            IntPtr mem_devout = Marshal.AllocHGlobal(size);

            int result = DocumentProperties(pHandle, IntPtr.Zero, settings.PrinterName, mem_devout, p, DM_OUT_BUFFER);
            GlobalUnlock(mem_devin);

            // 1 is IDOK. A cancelled dialog leaves _devModeOut null, so OnExecute keeps the
            // existing ticket.
            if (result == 1)
            {
                _devModeOut = new byte[size];
                Marshal.Copy(mem_devout, _devModeOut, 0, size);
            }

            settings.SetHdevmode(mem_devout);
            settings.DefaultPageSettings.SetHdevmode(mem_devout);

            // The handle from GetHdevmode and the output buffer are both freed after SetHdevmode
            // has used the output buffer.
            GlobalFree(mem_devin);
            Marshal.FreeHGlobal(mem_devout);
        }


        [DllImport("kernel32.dll", EntryPoint = "GlobalLock")]
        static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll", EntryPoint = "GlobalUnlock")]
        static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll", EntryPoint = "GlobalFree")]
        static extern bool GlobalFree(IntPtr hMem);


        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);
    }
}
