/*
 * Saves the current document to a chosen file, with the format taken from the extension. Saving is
 * offered only to a logged-in user when no JALSANOR topology is loaded, and it needs a hardlock.
 * OnExecute logs to the script, calls SaveDocument and then MainVM.AfterSave. SaveDocument records
 * save metadata and dispatches to writers for zip packages, XML, gzip, PDF and K2S archives, while
 * a PMT name is passed on under an .spl2 name. The K2S writer saves the JALSANOR topology XML and
 * calls SaveDocument again for the inner document file. SerializeDocument is the shared XML step,
 * and errors are appended to a ref string.
 */
namespace SafePLC.Core.Commands
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Win32;
    using System.IO;
    using System.IO.Compression;
    using System.Text;
    using SafePLC.MVVM.ViewModel;
    using SafePLC.Core.Utilities;
    using System.Xml;
    using System.Xml.Serialization;
    using SafePLC.MVVM.Model.Document;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using SafePLC.Core.UndoFw;
    using SafePLC.MVVM.Model;
    using SafePLC.MVVM.Model.Document.Jalsanor;
    using System.Reflection;
    using SafePLC.Core.Interfaces;
    using System.Printing;
    using SafePLCBase.Core.Utilities;
    using SafePLC.MVVM.ViewModel.Document;
    using PdfSharp.Xps;
    using PdfSharp.Xps.XpsModel;
    using Utils = SafePLC.Core.Utilities.Utils;

    class SaveDocumentAsCommand : IODocumentCommand
    {
        public SaveDocumentAsCommand()
        {
            // Ctrl+Shift+S, with the display text built from the localized Ctrl name.
            Gesture = new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift, LocalizationMgr.GetString("IDS_Key_Ctrl") + "+Shift+S");
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;
            // Without a current user the command stays disabled.
            if (SafePLC.MVVM.ViewModel.MainVM.CurrentUser == null)
                return false;
            if (SafePlcApi.isJALSANORTopologyLoaded)//save-as is disabled when in Jalsanor topology mode
                return false;
            return true;
        }

        protected override bool OnPreExecute(object parameter)
        {
            //checking for hardlock's presence
            if (SafePlcApi.Current.Hardlock.CheckLock() <= 0)
            {
                // A CheckLock result of zero or less blocks the save with a warning before the
                // base pre-execution runs.
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Hardlock_Not_Found"), LocalizationMgr.GetString("IDS_Warning"));
                return false;
            }

            return base.OnPreExecute(parameter);
        }

        protected override bool OnExecute(object parameter)
        {

            // Logged before the name is checked, so failed saves appear in the script too.
            this.WriteCommnadToScript(parameter);
            string fileName = parameter as string;
            string error = "";
            if (string.IsNullOrEmpty(fileName))
            {
                error = "Cannot save because file name is missing or empty.";
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error, LocalizationMgr.GetString("IDS_Document_not_saved"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;// one condition of SaveDocument ... save wasnt made, so it should return false as well...
            }
            bool result = SaveDocument(fileName, ref error);
            // AfterSave runs whether or not SaveDocument succeeded, but only when a file name was
            // given.
            MainVM.AfterSave();
            // A failure with no error text returns false without a message.
            if (!result && !string.IsNullOrEmpty(error))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error, LocalizationMgr.GetString("IDS_Document_not_saved"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            return result;
        }

        protected override string ShowFileDialog()
        {
            // The proposed name is the default document name with the configured setting's
            // extension, replaced by the current file's name when one is open; the filter and
            // index calls pass true here.
            string filename = String.Format("{0}.{1}", Constants.DocumentDefaultFileName, Utils.SaveDocumentSettingsToExtension(PropertiesProvider.SaveDocumentSetting));
            if (!string.IsNullOrEmpty(MainVM.CurrentFilePath))
                filename = Path.GetFileName(MainVM.CurrentFilePath);

            //set default directory for dialog
            string defaultdir = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;
            if (!Directory.Exists(defaultdir)) // if recently opened file was moved to another location, or was deleted
                defaultdir = "";
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog() { Title = LocalizationMgr.GetString("IDS_Save_SafePLC2_Document_As"), Filter = Utils.GetDocumentFilterString(true), FilterIndex = Utils.GetFilterIndexForFileDialog(filename, true), InitialDirectory = defaultdir, FileName = filename };
            // Anything other than a true result from the dialog returns null to the caller.
            if (!dlg.ShowDialog().Value)
                return null;
            return dlg.FileName;
        }

        protected override void WriteCommnadToScript(object parameter)
        {
            // No script line is written when there is no file name yet; an empty string writes
            // just the class name.
            if (parameter == null)
                return;
            string script = this.GetType().Name;
            string _filenameFull = parameter as string;
            if (!string.IsNullOrEmpty(_filenameFull))
                script += ";" + "Filename=" + _filenameFull;
            AddLineToScript(script);
        }

        /// <summary>
        /// Save current Document into file specified by filename. File type (xml,gz or zip) is determined by filename extension.
        /// If executed correctly returns true;
        /// otherwise returns false and fills error string wit appropriate message
        /// </summary>
        /// <param name="filename">File to save Document to</param>
        /// <param name="error">If execution fails, error contains reason of a failure</param>
        /// <returns>true if execution succeded, otherwise false</returns>
        bool SaveDocument(string filename, ref string error)
        {
            // RecordData controls whether the document's name, save date and full path are
            // updated; BeforeSave on the model runs either way, after the name is set.
            if (RecordData)
            {
                MainVM.DocVM.Name = Path.GetFileNameWithoutExtension(filename);
                MainVM.DocVM.Model.BeforeSave();
                MainVM.DocVM.SavedOnDate = DateTime.Today;
                MainVM.DocVM.SavedToFileFullPath = filename;
            }
            else
                MainVM.DocVM.Model.BeforeSave();

            // SafePLC2 and SafePLC3 both go to the zip writer, differing only in whether known
            // profiles and the library root path go into the package; K2S also takes the
            // document's temporary path.
            DocumentFileExtension ext = Utils.GetDocumentExtensionFromFileName(filename);
            switch (ext)
            {
                case DocumentFileExtension.SafePLC2:
                    return SaveDocumentZip(filename, SaveDocumentSetting.WithLibraryOnlyUnknownProfiles, ref error);
                case DocumentFileExtension.SafePLC3:
                    return SaveDocumentZip(filename, SaveDocumentSetting.WithLibraryEvenKnownProfiles, ref error);
                case DocumentFileExtension.Xml:
                    return SaveDocumentXml(filename, /*withFormating*/true, ref error);
                case DocumentFileExtension.CompactXml:
                    return SaveDocumentXml(filename,/*withFormating*/false, ref error);
                case DocumentFileExtension.GzXml:
                    return SaveDocumentGz(filename, ref error);
                case DocumentFileExtension.Pdf:
                    return SaveDocumentPdf(filename, ref error);
                case (DocumentFileExtension.K2S):
                    return SaveDocumentK2s(filename, MainVM.DocVM.TempFileFullPath, ref error);
                case (DocumentFileExtension.PMT):
                    // String.Replace swaps every ".pmt" in the whole path, case-sensitively, so
                    // "C:\a.pmt" becomes "C:\a.spl2"; the result of TryExecute on
                    // Commands.SaveDocumentAsCommand with that path is returned.
                    return Commands.SaveDocumentAsCommand.TryExecute(filename.Replace(".pmt", ".spl2"));
                default:
                    // += keeps earlier messages, such as one added during an enclosing K2S save.
                    error += "Cannot save document because file extension: " + ext + " is not supported!";
                    return false;
            }
        }

        /// <summary>
        /// Serializes current document
        /// </summary>
        /// <param name="output">Output stream, where serialized data are written into</param>
        /// <param name="withFormatting">If true, resulting xml will be formatted, otherwise resulting xml stream will be compact</param>
        void SerializeDocument(Stream output, bool withFormatting, DocumentM document = null)
        {
            // preserveObjectReferences is true, so shared model objects are written once with ids;
            // int.MaxValue leaves the object graph size unlimited.
            DataContractSerializer ser = new DataContractSerializer(typeof(DocumentM), null, int.MaxValue, false, true, null);
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = withFormatting, Encoding = System.Text.Encoding.UTF8 };
            using (XmlWriter writer = XmlWriter.Create(output, settings))
            {
                // A given document is serialized instead of MainVM.DocVM.Model, but the parent
                // review below always checks ModelAsDocumentM.
                if (document != null)
                    ser.WriteObject(writer, document);
                else
                    ser.WriteObject(writer, MainVM.DocVM.Model);
            }

            // Runs only after the writer is disposed and the XML flushed.
            DebugUtils.DocumentReview.ReviewForMissingParents(MainVM.DocVM.ModelAsDocumentM);
        }

        bool SaveDocumentXml(string filename, bool withFormating, ref string error)
        {
            try
            {
                // File.Create truncates an existing file.
                using (FileStream outputStream = File.Create(filename))
                {
                    SerializeDocument(outputStream, withFormating);
                }
            }
            catch (Exception ex)
            {
                // Errors are appended, not assigned, so earlier text in error survives.
                error += "Saving to xml failed with following exception: \r\n";
                error += ex.ToString();
                return false;
            }
            return true;
        }

        bool SaveDocumentGz(string filename, ref string error)
        {
            try
            {
                // The streams are disposed in reverse order, gzip first, so the trailer is written
                // before the file closes.
                using (FileStream outputStream = File.Create(filename))
                using (GZipStream gz = new GZipStream(outputStream, CompressionMode.Compress))
                {
                    SerializeDocument(gz, withFormatting: false);
                }
            }
            catch (Exception ex)
            {
                error += "Saving to xml failed with following exception: \r\n";
                error += ex.ToString();
                return false;
            }
            return true;
        }


        bool SaveDocumentK2s(string filename, string tempFileFullPath, ref string error)
        {
            try
            {
                #region userPaths, temp directory
                // The topology model is created on demand, so BeforeSave and serialization always
                // have an object to work on.
                if (MainVM.JalsanorTopologyM == null) MainVM.JalsanorTopologyM = new JalsanorTopologyM();
                MainVM.JalsanorTopologyM.BeforeSave();
                
                //save all to opened spl2 / create new topology and save to new spl2
                if (SafePlcApi.isJALSANORTopologyLoaded)
                {
                    // The topology file goes into the folder of the XML command-line argument.
                    // WriteAllText empties it first because FileMode.OpenOrCreate below does not
                    // truncate, so a shorter topology would otherwise leave old bytes at the end.
                    string tempfilename = Path.GetDirectoryName(SafePlcApi.Current.getCommandLineArg(Constants.CommandLineArgXML)) + "\\ECATSafeTopology_from_SafePLC2.xml";
                    File.WriteAllText(tempfilename, string.Empty);//clear file
                    var ns = new XmlSerializerNamespaces();
                    ns.Add("", "");//because JALSANOR has no namespaces in xml
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(JalsanorTopologyM));
                    var filestream = new FileStream(tempfilename, FileMode.OpenOrCreate);
                    serializer.Serialize(filestream, MainVM.JalsanorTopologyM, ns);
                    filestream.Close();
                    //save spl2 file
                    string splfilename = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineArgSPL);
                    // SaveDocument overwrites SavedToFileFullPath when RecordData is set, so the
                    // previous path is kept and restored after saving to the SPL command-line
                    // path; that inner save is dispatched by the path's own extension.
                    string original = MainVM.DocVM.SavedToFileFullPath;
                    bool rb = SaveDocument(splfilename, ref error);
                    MainVM.DocVM.SavedToFileFullPath = original;
                    return rb;
                }
                //no opened spl2
                else
                {
                    // A new temporary tree is built only when no temporary path exists under the
                    // opened-document folder. The tree holds the document under SafePLC2 and the
                    // device files under LORRITOR.
                    if (tempFileFullPath == null || !tempFileFullPath.Contains(AppInfo.Paths.OpenedDocumentTempDir))
                    {
                        //new temp dirs
                        string newdocFilePath = ZipLib.ZipMgr.GetNewTempFileName(AppInfo.Paths.OpenedDocumentTempDir) + "_dir";
                        // Example: if GetNewTempFileName gives "T\x1", the tree is "T\x1_dir" with
                        // SafePLC2 and LORRITOR subfolders, and the document path becomes
                        // "T\x1_dir\SafePLC2\JALSANOR_SafePLC2.spl2".
                        Directory.CreateDirectory(newdocFilePath);
                        tempFileFullPath = newdocFilePath + "\\SafePLC2" + "\\JALSANOR_SafePLC2.spl2";
                        Directory.CreateDirectory(newdocFilePath + "\\SafePLC2");
                        Directory.CreateDirectory(newdocFilePath + "\\LORRITOR");

                        // A LORRITOR folder given on the command line is copied flat: only its
                        // top-level files are taken, keeping their names.
                        string jalsanorLorritorFolder = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineArgLORRITORFolder);
                        // With no LORRITOR folder on the command line, an empty placeholder file is
                        // written so the LORRITOR folder still ends up in the archive.
                        if (jalsanorLorritorFolder != null)
                            foreach (string sourcePath in Directory.GetFiles(jalsanorLorritorFolder))
                                File.Copy(sourcePath, newdocFilePath + "\\LORRITOR" + "\\" + Path.GetFileName(sourcePath));
                        else
                        {
                            FileStream stream_2 = File.Create(newdocFilePath + "\\LORRITOR" + "\\" + "empty.txt");
                            stream_2.Dispose();
                            stream_2.Close();
                        }
                    }
                }

                // When an existing temporary path is reused, its folder is taken as given and no
                // LORRITOR files are copied again.
                string path = Path.GetDirectoryName(tempFileFullPath);
                #endregion

                try
                {
                    var ns = new XmlSerializerNamespaces();
                    ns.Add("", "");//because JALSANOR has no namespaces in xml
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(JalsanorTopologyM));
                    // Create truncates an existing file, so no old bytes from a longer topology
                    // already there remain at the end.
                    var filestream = new FileStream(path + "\\ECATSafeTopology_from_SafePLC2.xml", FileMode.Create);
                    // The topology file lands in the same folder as the inner document.
                    serializer.Serialize(filestream, MainVM.JalsanorTopologyM, ns);
                    filestream.Close();
                }
                catch (Exception ex)
                {
                    // A failure here returns before the document is saved or zipped.
                    error += "Saving to xml failed with following exception: \r\n";
                    error += ex.ToString();
                    return false;
                }
                // The inner save dispatches on the .spl2 path; AfterSave runs on both outcomes,
                // and a failed inner save skips zipping.
                if (!SaveDocument(tempFileFullPath, ref error))
                {
                    MainVM.AfterSave();
                    return false;
                }
                // For dir "T\x1_dir\SafePLC2", cutting the last 9 characters leaves "T\x1_dir",
                // the folder that is zipped into filename.
                MainVM.AfterSave();
                //save to zip
                string dir = Path.GetDirectoryName(tempFileFullPath);
                // This removes the trailing "\SafePLC2" from the folder path, so the zip is built
                // from its parent folder and also takes in LORRITOR and the topology file.
                ZipLib.ZipMgr.SaveFilesFromDirToZip(dir.Substring(0, dir.Length - "\\SafePLC2".Length), filename);
            }
            catch (Exception ex)
            {
                // The outer catch also covers failures in directory creation, copying and zipping,
                // and adds the stack trace to the message.
                error += "Saving failed with following exception: \r\n";
                error += ex.ToString() + "\r\n";
                error += ex.StackTrace;
                return false;
            }
            return true;
        }

        bool SaveDocumentZip(string filename, SaveDocumentSetting setting, ref string error)
        {
            try
            {
                using (MemoryStream uncompressed = new MemoryStream())
                {
                    using (GZipStream gz = new GZipStream(uncompressed, CompressionMode.Compress))
                    {
                        // Only the setting without known profiles passes ModelAsDocumentM
                        // explicitly; the other settings serialize MainVM.DocVM.Model.
                        if (setting == SaveDocumentSetting.WithLibraryWithoutKnownProfiles)
                        {
                            SerializeDocument(gz, withFormatting: false, document: SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM);
                        }
                        else
                        {
                            SerializeDocument(gz, withFormatting: false);
                        }
                    }

                    // The gzip stream is closed before ToArray, so the compressed bytes are
                    // complete. With known profiles, the package gets the library root path and
                    // the slaves-and-profiles XML; with only unknown profiles, that XML without a
                    // library path; without known profiles, neither.
                    if (setting == SaveDocumentSetting.WithLibraryEvenKnownProfiles)
                        return ZipLib.ZipMgr.DocumentToZip(uncompressed.ToArray(), "gz", GetDocumentInfo(), MainVM.LibraryVM.RootPath, filename, GetSlavesAndProfiles(), ref error);
                    else if (setting == SaveDocumentSetting.WithLibraryOnlyUnknownProfiles)
                        return ZipLib.ZipMgr.DocumentToZip(uncompressed.ToArray(), "gz", GetDocumentInfo(), null, filename, GetSlavesAndProfiles(), ref error);
                    else if (setting == SaveDocumentSetting.WithLibraryWithoutKnownProfiles)
                        return ZipLib.ZipMgr.DocumentToZip(uncompressed.ToArray(), "gz", GetDocumentInfo(), null, filename, null, ref error);
                }
            }
            catch (Exception ex)
            {
                error += "Saving failed with following exception: \r\n";
                error += ex.ToString() + "\r\n";
                error += ex.StackTrace;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes a zip package without known profiles; a null name does nothing, and the result
        /// and any error text are discarded.
        /// </summary>
        public void SavePMTfile(string filename)
        {
            if (filename == null)
                return;
            string error = "";
            this.SaveDocumentZip(filename, SaveDocumentSetting.WithLibraryWithoutKnownProfiles, ref error);
        }
        bool SaveDocumentPdf(string filename, ref string error)
        {
            try
            {
            List<ObjectVM> results = new List<ObjectVM>();
            // Every SheetVM descendant is collected and printed.
            MainVM.DocVM.GetAllDescendants(results, child => child is SheetVM);

            using (var pckg = new MemoryStream())
            {
                // The package and XPS document are disposed before the stream is reopened, so the
                // converter reads a complete XPS package from the same memory stream.
                using (System.IO.Packaging.Package package = System.IO.Packaging.Package.Open(pckg, FileMode.Create))
                using (var xpsDoc = new System.Windows.Xps.Packaging.XpsDocument(package))
                {
                    SafePLC.Core.Utilities.Printing.PrintUtils.PrintDocument(System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xpsDoc), MainVM.DocVM, results, false);
                }

                using (XpsDocument xpsModel = XpsDocument.Open(pckg))
                {
                    PdfSharp.Xps.XpsConverter.Convert(xpsModel, filename, 0);
                }
            }
            }
            catch (Exception ex)
            {
                error += "Saving failed with following exception: \r\n";
                error += ex.ToString() + "\r\n";
                error += ex.StackTrace;
                return false;
            }
            return true;
        }

        

        string GetDocumentInfo()
        {
            ILibrarySystem librarySystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            // Returns null when no library system is loaded, so the zip writer gets no document
            // info.
            if (librarySystem == null)
            {
                return null;
            }

            DocumentInfoM documentInfo = new DocumentInfoM();
            // DocumentVersion keeps only the low 16 bits of the entry assembly's revision, so a
            // revision of 65540 gives 4.
            documentInfo.DocumentVersion = Assembly.GetEntryAssembly().GetName().Version.MinorRevision;
            documentInfo.ProgramVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            documentInfo.LibraryVersion = librarySystem.Version;

            DataContractSerializer ser = new DataContractSerializer(typeof(DocumentInfoM), null, int.MaxValue, false, true, null);

            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true, Encoding = System.Text.Encoding.UTF8 };
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                ser.WriteObject(writer, documentInfo); 
            }
            // Returned as an indented XML string.
            return sb.ToString();
        }

        string GetSlavesAndProfiles()
        {
            // For one branding name no profile data is packaged at all, and null reaches the zip
            // writer.
            if ((AppInfo.BrandingNameOrDefault as String).Equals("LTi"))
                return null;

            if (SafePlcApi.Current.LibraryProvider.LibrarySystem == null)
            {
                return null;
            }

            SlavesAndProfilesM slavesAndProfilesM = new SlavesAndProfilesM();

            // guid is passed by ref to every GetStream call and reused across profiles.
            string guid = "";
            // Each profile value is read from the library system and stored as a file entry under
            // that value.
            foreach (string profile in MainVM.ProfilesLibrary.Values)
            {
                slavesAndProfilesM.AddFile(profile, Utils.GetByteArray(SafePlcApi.Current.LibraryProvider.LibrarySystem.GetStream(profile, ref guid)));
            }

            // A profile whose id has no slave path gets no reference, though its file was still
            // added above.
            foreach (string profileId in MainVM.ProfilesLibrary.Keys)
            {
                string slavePath = MainVM.GetSlavePathByProfileId(profileId);
                if (slavePath != null)
                    slavesAndProfilesM.AddProfileRef(slavePath, profileId);
            }
            // The profile-to-functional map and the profile properties from MainVM are copied in
            // as they are.
            slavesAndProfilesM.setProfileAndFunctional(MainVM.MapToLoadProfiles);
            slavesAndProfilesM.setProfileProperties(MainVM.ProfilesProperties);

            // Serialized the same way as the document info, as an indented XML string.
            DataContractSerializer ser = new DataContractSerializer(typeof(SlavesAndProfilesM), null, int.MaxValue, false, true, null);

            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true, Encoding = System.Text.Encoding.UTF8 };
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                ser.WriteObject(writer, slavesAndProfilesM);
            }
            return sb.ToString();
        }
    }
}
