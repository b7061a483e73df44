/*
 * Saves the current document to a file the user picks, with the format chosen from the file's
 * extension. OnPreExecute requires a hardlock unless IsDeveloper reports true, ShowFileDialog
 * proposes a name and folder, and OnExecute logs the command to the script before calling
 * SaveDocument. SaveDocument updates the document's save metadata, then dispatches to XML, gzip,
 * zip-package or PDF writers. All but the PDF writer serialize the model through
 * SerializeDocument; the PDF writer prints the sheets instead. Errors come back through a ref
 * string and are shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Xps.Packaging;
using System.Xml;
using Ionic.Zip;
using Microsoft.Win32;
using PdfSharp.Xps;
using SafePLC.Core.DebugUtils;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.Printing;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLCBase.Core.Utilities;
using ZipLib;

namespace SafePLC.Core.Commands
{
    internal class SaveDocumentAsCommand : IODocumentCommand
    {
        #region constructor
        public SaveDocumentAsCommand()
        {
            // Ctrl+Shift+S; the display text uses the localized name of the Ctrl key.
            Gesture = new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift, LocalizationMgr.GetString("IDS_Key_Ctrl") + "+Shift+S");
        }
        #endregion

        protected override bool OnPreExecute(object parameter)
        {
            // A CheckLock result of zero or below counts as no hardlock; a developer setup skips
            // the check.
            if ((SafePlcApi.Current.Hardlock.CheckLock() <= 0) && (!SafePlcApi.Current.Hardlock.IsDeveloper()))
            {
                //Hardlock not available
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Hardlock_Not_Found"), LocalizationMgr.GetString("IDS_Warning"));
                return false;
            }

            return base.OnPreExecute(parameter);
        }

        #region Base implementation (OnExecute, WriteCommnadToScript, ShowFileDialog)


        protected override bool OnExecute(object parameter)
        {
            // The script line is written before validation, so a failed save is still recorded.
            WriteCommnadToScript(parameter);

            string path = parameter as string;
            string error = "";

            if (String.IsNullOrEmpty(path))
            {
                error = "Cannot save because file name is missing or empty.";
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error, LocalizationMgr.GetString("IDS_Document_not_saved"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // error starts empty so the writers can assign or append to it.
            var result = SaveDocument(path, ref error);

            // A false result with an empty error returns false without a message box.
            if (!result && !string.IsNullOrEmpty(error))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error, LocalizationMgr.GetString("IDS_Document_not_saved"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false; // abort command
            }

            return result;
        }

        protected override string ShowFileDialog()
        {
            // The proposed name is the default document name with the extension of the configured
            // save setting, or the current file's name when there is one.
            string saveFilename = string.Format("{0}.{1}", Constants.DocumentDefaultFileName, Utils.SaveDocumentSettingsToExtension(PropertiesProvider.SaveDocumentSetting));

            if (!String.IsNullOrEmpty(MainVM.CurrentFilePath))
            {
                saveFilename = Path.GetFileName(MainVM.CurrentFilePath);
            }

            string documentPath = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;

            // A stored default folder that no longer exists is replaced by an empty string.
            if (!Directory.Exists(documentPath))
            {
                documentPath = "";
            }

            var dlg = new SaveFileDialog
            {
                Title = LocalizationMgr.GetString("IDS_Save_SafePLC2_Document_As"),
                Filter = Utils.GetDocumentFilterString(),
                FilterIndex = Utils.GetFilterIndexForFileDialog(saveFilename),
                InitialDirectory = documentPath,
                FileName = saveFilename
            };

            // ShowDialog returns a nullable bool; only an explicit false cancels and returns null.
            bool? result = dlg.ShowDialog();

            if (result == false)
                return null;

            string filePath = dlg.FileName;

            return filePath;
        }

        protected override void WriteCommnadToScript(object parameter)
        {
            // Nothing is logged when no path is given yet.
            if(parameter == null) return; // filepath is null when saving to new file
            string command = GetType().Name;
            string path = parameter as string;
            // Example: saving to "a.pcx" logs the class name followed by ";Filename=a.pcx"; an
            // empty string logs the class name alone.
            if(!string.IsNullOrEmpty(path)) command += ";Filename=" + path;

            AddLineToScript(command);
        }
        #endregion

        #region Save document

        bool SaveDocument(string filename, ref string error)
        {
            // With RecordData set, the document takes the file's base name, today's date, the full
            // path and the auto-arrange state; otherwise only BeforeSave runs.
            if (RecordData)
            {
                MainVM.DocVM.Name = Path.GetFileNameWithoutExtension(filename);

                MainVM.DocVM.Model.BeforeSave();

                MainVM.DocVM.SavedOnDate = DateTime.Today;
                MainVM.DocVM.SavedToFileFullPath = filename;

                MainVM.DocVM.IsAutoArrangeActivated = MainVM.IsAutoArrange;
            }
            else
            {
                MainVM.DocVM.Model.BeforeSave();
            }

            // .pcz and .pcx both go to the zip writer and differ only in the setting, while the
            // two .xpcu forms differ only in indentation.
            var savedDocType = Utils.GetDocumentExtensionFromFileName(filename);

            switch (savedDocType)
            {
                case DocumentFileExtension.pcz:
                    return SaveDocumentZip(filename, SaveDocumentSetting.UsePSC1Config, ref error);

                case DocumentFileExtension.pcx:
                    return SaveDocumentZip(filename, SaveDocumentSetting.UseLibraryReferences, ref error);

                case DocumentFileExtension.xpcu:
                    return SaveDocumentXml(filename, true, ref error);

                case DocumentFileExtension.xpcu_min:
                    return SaveDocumentXml(filename, false, ref error);

                case DocumentFileExtension.xpcu_gz:
                    return SaveDocumentGz(filename, ref error);

                case DocumentFileExtension.pdf:
                    return SaveDocumentPdf(filename, ref error);
                
                default:
                    // += appends, so any earlier text in error is kept.
                    error += "Cannot save document because file extension: " + savedDocType + " is not supported!";
                    return false;
            }

        }

        private void SerializeDocument(Stream output, bool withFormating)
        {
            // preserveObjectReferences is true, so shared objects in the model graph are written
            // once and referenced by id; int.MaxValue leaves the object graph size unlimited.
            var ser = new DataContractSerializer(typeof(DocumentM), new List<Type>(), Int32.MaxValue, false, true, null);
            var settings = new XmlWriterSettings
            {
                Indent = withFormating,
                Encoding = Encoding.UTF8
            };
            // The writer is disposed inside the using, so all XML is flushed to output before the
            // parent review runs.
            using (XmlWriter writer = XmlWriter.Create(output, settings))
            {
                ser.WriteObject(writer, MainVM.DocVM.Model);
            }

            DocumentReview.ReviewForMissingParents(MainVM.DocVM.ModelAsDocumentM);
        }

        bool SaveDocumentXml(string filename, bool withFormating, ref string error)
        {
            try
            {
                // File.Create overwrites any existing file of that name.
                using (var str = File.Create(filename))
                {
                    SerializeDocument(str, withFormating);
                }
            }
            catch (Exception ex)
            {
                error = "Saving to xml failed with following exception: \r\n";
                error += ex.ToString();
                return false;
            }

            return true;
        }

        bool SaveDocumentGz(string filename, ref string error)
        {
            try
            {
                using (var fStream = File.Create(filename))
                {
                    // Disposing the gzip stream writes the gzip trailer and then closes the file
                    // stream.
                    using (GZipStream zipStream = new GZipStream(fStream, CompressionMode.Compress))
                    {
                        SerializeDocument(zipStream, false);
                    }
                }
            }
            catch (Exception ex)
            {
                error = "Saving to xml failed with following exception: \r\n";
                error += ex.ToString();
                return false;
            }

            return true;
        }

        bool SaveDocumentZip(string filename, SaveDocumentSetting setting, ref string error)
        {
            try
            {

                // The gzip stream is disposed before ToArray, so the compressed bytes are
                // complete; ToArray still works after the gzip stream has closed the memory
                // stream.
                using (MemoryStream ms = new MemoryStream())
                {
                    using (GZipStream zipStream = new GZipStream(ms, CompressionMode.Compress))
                    {
                        SerializeDocument(zipStream, false);
                    }
                    // UsePSC1Config passes the PLC XML library's root catalogue to the zip, and
                    // UseLibraryReferences passes null in its place; both pass the document info
                    // XML.
                    if (setting == SaveDocumentSetting.UsePSC1Config)
                    {
                        return ZipMgr.DocumentToZip(ms.ToArray(), "gz", GetDocumentInfo(), SafePlcApi.Current.LibraryProvider.PLC_XML_Lib.RootCatalogue, filename, ref error);
                    }
                    else if (setting == SaveDocumentSetting.UseLibraryReferences)
                    {
                        return ZipMgr.DocumentToZip(ms.ToArray(), "gz", GetDocumentInfo(),null, filename, ref error);
                    }
                }
            }
            catch (Exception ex)
            {
                // This message also appends the stack trace after the exception text.
                error = "Saving failed with following exception: \r\n";
                error += ex.ToString() + "\r\n";
                error += ex.StackTrace;
                return false;
            }

            return true;

        }

        bool SaveDocumentPdf(string filename, ref string error)
        {
            // Only SheetVM descendants are collected, and all of them are printed.
            var sheetVMs = new List<ObjectVM>();
            MainVM.DocVM.GetAllDescendants(sheetVMs, (child) =>
            {
                return child is SheetVM;
            });

            using (MemoryStream ms = new MemoryStream())
            {
                // The package and XPS document are closed before the memory stream is reopened for
                // conversion to PDF, so the XPS content is complete when read.
                using (System.IO.Packaging.Package package = System.IO.Packaging.Package.Open(ms, FileMode.Create))
                {
                    using (XpsDocument doc = new XpsDocument(package))
                    {
                        System.Windows.Xps.XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);
                        PrintUtils.PrintDocument(writer, MainVM.DocVM, sheetVMs, false);
                    }
                }
                // open document
                using (PdfSharp.Xps.XpsModel.XpsDocument xpsDoc = PdfSharp.Xps.XpsModel.XpsDocument.Open(ms))
                { 
                    // Convert XPS to PDF document
                    XpsConverter.Convert(xpsDoc, filename, 0);
                }
            }
            return true;
        }

        private string GetDocumentInfo()
        {
            ILibrarySystem library = SafePlcApi.Current.LibraryProvider.LibrarySystem;

            // Without a library system no document info is produced, and null reaches the zip
            // writer.
            if (library == null) return null;

            DocumentInfoM info = new DocumentInfoM();
            // DocumentVersion keeps only the low 16 bits of the entry assembly's revision, so a
            // revision of 65540 gives 4.
            info.DocumentVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.MinorRevision;
            info.ProgramVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
            info.LibraryVersion = library.Version;

            var ser = new DataContractSerializer(typeof(DocumentInfoM), new List<Type>(), Int32.MaxValue, false, true, null);
            var settings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = Encoding.UTF8
            };

            // The info is returned as an indented XML string rather than bytes.
            var str = new StringBuilder();

            using (XmlWriter writer = XmlWriter.Create(str, settings))
            {
                ser.WriteObject(writer, info);
            }

            return str.ToString();
        }
        #endregion
    }
}
