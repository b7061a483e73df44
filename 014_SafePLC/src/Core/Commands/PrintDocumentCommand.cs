/*
 * Prints the preview document on the printer chosen in the PrintDialog passed as the parameter. It
 * applies the copy count, page size and orientation kept on the main view model, and prints only
 * the page range set there. When the chosen queue is the XPS document writer, it instead asks for
 * a file and writes an XPS package built by PrintUtils from the document's sheets, not from the
 * preview document.
 */
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities.Printing;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;

namespace SafePLC.Core.Commands
{
    sealed class PrintDocumentCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            var selectedPageSize =
                   new System.Printing.PageMediaSize(MainVM.PrintPreviewPageMediaSizeName,
                                                     MainVM.PrintPreviewPageMediaSizeWidth,
                                                     MainVM.PrintPreviewPageMediaSizeHeight);

            // The parameter must be a PrintDialog; anything else makes the cast throw.
            var printDialog = (PrintDialog)parameter;
            // Copy count, page size and orientation of the preview are set on the dialog's ticket,
            // which keeps the printer properties chosen before.
            printDialog.PrintTicket.CopyCount = MainVM.PrintPreviewCopyCount;
            printDialog.PrintTicket.PageMediaSize = selectedPageSize;
            printDialog.PrintTicket.PageOrientation = MainVM.PrintPreviewPageOrientation;

            string pageRange = MainVM.PrintPreviewPageRange;
            // Limits the preview's pages to the range text from the preview settings.
            var ppag = new PageRangeDocumentPaginator(MainVM.PrintPreviewDocument.DocumentPaginator, pageRange);

            if (printDialog.PrintQueue.Name != "Microsoft XPS Document Writer")
            {
                printDialog.PrintDocument(ppag, "SafePLC document");
            }
            else
            {
                Microsoft.Win32.SaveFileDialog save = new Microsoft.Win32.SaveFileDialog();
                save.FileName = "SafePLC document";
                save.DefaultExt = ".xps";
                save.Filter = "Microsoft XPS document (.xps)|*.xps";
                var result = save.ShowDialog().Value;

                if (result)
                {
                    string path = save.FileName;
                    FileInfo fi = new FileInfo(path);
                    // A file held open elsewhere produces a warning, and nothing is written.
                    if (!IsLocked(fi))
                    {
                        // The old file is deleted first because the FileStream below uses
                        // OpenOrCreate, which would leave old bytes past the end of a shorter new
                        // package.
                        if (File.Exists(path))
                            File.Delete(path);

                        List<ObjectVM> descendants = new List<ObjectVM>();
                        // Only descendants that pass the SheetVM filter are collected for the XPS
                        // output.
                        this.MainVM.DocVM.GetAllDescendants(descendants, child => child is SheetVM);

                        // The package is built in memory and copied to disk only after the
                        // XpsDocument and Package are disposed, so the copy sees the finished
                        // package.
                        using (var stream = new MemoryStream())
                        {
                            using (Package pkg = Package.Open(stream, FileMode.Create))
                            {
                                using (XpsDocument doc = new XpsDocument(pkg))
                                {
                                    System.Windows.Xps.XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);
                                    PrintUtils.PrintDocumentWithFormat(writer, MainVM.DocVM, descendants, format: false);
                                }
                            }

                            stream.Seek(0, SeekOrigin.Begin);

                            using (Stream streamInOut = new FileStream(path, FileMode.OpenOrCreate))
                            {
                                stream.CopyTo(streamInOut);
                                streamInOut.Flush();
                            };
                        }
                    }
                    else
                    {
                        string text = "Cannot write to file, because the file is in use!";
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(text, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            return true;
        }



        /// <summary>
        /// Probes a file by opening it for writing; an IOException means it is in use.
        /// File.OpenWrite creates a missing file, so a new path gets an empty file here, which the
        /// caller deletes before writing. Other exceptions, such as UnauthorizedAccessException,
        /// pass to the caller.
        /// </summary>
        protected bool IsLocked(FileInfo f)
        {   
            try
            {       
                string file = f.FullName;
                FileStream fs = File.OpenWrite(file); 
                fs.Close();
                return false;     
            }     
            catch (IOException)     
            {         
                return true;     
            }      
        }
    }
}
