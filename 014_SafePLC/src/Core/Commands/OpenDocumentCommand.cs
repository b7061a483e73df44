/*
 * Opens a saved document from disk and installs it as the active document view model. Before XML
 * has been marked as loaded, OnExecute may first read a JALSANOR topology named on the command
 * line. OpenDocument then chooses a loader by file extension: plain XML, gzip, zip packages copied
 * to the temp folder, or K2S archives that carry their own LORRITOR module files and topology.
 * Loaders parse through DeserializeDocument, which rewrites the XML with PostProcess before
 * DataContractSerializer reads it, and most end in OpenDocumentFinish. Errors build up in a string
 * passed by ref and are shown by OnExecute; the static SafePlcApi flags isXmlLoaded and
 * isJALSANORTopologyLoaded link these steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Microsoft.Win32;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document.Jalsanor;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLCBase.Core.Utilities;
using ZipLib;

namespace SafePLC.Core.Commands
{
    #region OpenDocument
    internal class OpenDocumentCommand : IODocumentCommand
    {
        public OpenDocumentCommand()
        {
            // Ctrl+O, with the Ctrl part of the display text taken from the localized key name.
            Gesture = new KeyGesture(Key.O, ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl", true) + "+O");
        }

        /// <summary>
        /// A command for callers without a window (the TOC compiler provider): useWaitCursor false
        /// shows no wait cursor.
        /// </summary>
        public OpenDocumentCommand(bool useWaitCursor) : this()
        {
            UseWaitCursor = useWaitCursor;
        }

        /// <summary>
        /// The current document is closed first. If CloseDocumentCommand does not run, the stored
        /// FileName is cleared and the open is abandoned.
        /// </summary>
        protected override bool OnPreExecute(object parameter)
        {
            if (!Commands.CloseDocumentCommand.TryExecute(null))
            {
                FileName = null;
                return false;
            }
            return base.OnPreExecute(parameter);
        }

        /// <summary>
        /// Opening is disabled while the static flag says a JALSANOR topology is loaded; within
        /// this file that flag is cleared only inside OpenDocument.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter)) return false;
            if (SafePlcApi.isJALSANORTopologyLoaded)
            {
                return false;
            }
            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            // Starts empty; the command-line topology load and the chosen loader append to it,
            // though the zip and K2S loaders reset it first.
            string error = "";
            JalsanorTopologyM jalsanorTopologyM = null;
            // Until isXmlLoaded is set, a topology named by the LORRITOR-folder and XML
            // command-line arguments is loaded and its modules imported before the requested file
            // opens. That import also runs NewDocumentCommand when the topology is found.
            if (!SafePlcApi.isXmlLoaded)
            {
                var eSIfolder = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineArgLORRITORFolder);
                if (eSIfolder != null)
                {
                    var xmlFilename = SafePlcApi.Current.getCommandLineArg(Constants.CommandLineArgXML);
                    if (!string.IsNullOrEmpty(xmlFilename))
                    {
                        jalsanorTopologyM = LoadAllLORRITORAndImportByTopology(xmlFilename, eSIfolder, ref error);
                        // Set whether or not a topology was read; OpenDocument clears it again
                        // before loading the file.
                        SafePlcApi.isJALSANORTopologyLoaded = true;
                    }
                }
            }

            // The call is recorded in the script before the file name is checked. A null parameter
            // records nothing.
            WriteCommnadToScript(parameter);
            // A parameter that is not a string counts as a missing file name.
            string filename = parameter as string;
            if (string.IsNullOrEmpty(filename))
            {
                // Cannot open document because file name is missing or empty
                error = LocalizationMgr.GetString("IDS_Cannot_open_document_because_file_name_is_missing_or_empty", true);
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error, LocalizationMgr.GetString("IDS_Cannot_open_document", true), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            var ret = OpenDocument(filename, ref error);

            // A failure that leaves error empty, such as answering No to the newer-version prompt
            // in OpenDocumentZip, shows no dialog here, still reaches the block below and returns
            // false.
            if (!ret && !string.IsNullOrEmpty(error))
            {
                // Cannot open document because {0}
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error, LocalizationMgr.GetString("IDS_Cannot_open_document", true), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // A command-line topology is applied only after the document has been opened, and the
            // information message is shown only if its Load succeeds.
            if (!SafePlcApi.isXmlLoaded)
            {
                SafePlcApi.isXmlLoaded = true;
                if (jalsanorTopologyM != null)
                {
                    if (OpenJalsanorTopology(jalsanorTopologyM, ref error))
                    {
                        SafePlcApi.isJALSANORTopologyLoaded = true;
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_JALSANOR_Can_not_add_device"), "IDS_Info", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            return ret;
        }

        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            // After the open, the functional output table row names are refreshed and the
            // application menu popup is asked to close through the MvvmLight messenger. The
            // property grid is updated last, after the base post-processing.
            MainVM.FunctionalOutputTableVM.Refresh();   //Update fot row name after opening a file
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("CloseApplicationMenuPopup"));
            base.OnPostExecute(parameter, isAborted);
            MainVM.DocVM.UpdatePropertyGrid();
        }

        protected override string ShowFileDialog()
        {
            // The preselected filter follows the extension of the currently open file when there
            // is one, otherwise the configured save setting.
            string filesettingname = SafePLC.Core.Utilities.Utils.SaveDocumentSettingsToExtension(PropertiesProvider.SaveDocumentSetting);
            if (!string.IsNullOrEmpty(MainVM.CurrentFilePath))
            {
                filesettingname = SafePLC.Core.Utilities.Utils.GetFileNameExtension(MainVM.CurrentFilePath);
            }
            OpenFileDialog dlg = new OpenFileDialog()
            {
                Title=LocalizationMgr.GetString("IDS_Open_SafePLC2_Document", true),
                DefaultExt = SafePLC.Core.Utilities.Utils.GetDocumentLabelAndExtension(PropertiesProvider.SaveDocumentSetting),
                Filter = SafePLC.Core.Utilities.Utils.GetDocumentFilterString(includeDefaultExtensions: false),
                FilterIndex = SafePLC.Core.Utilities.Utils.GetFilterIndexForFileDialog(filesettingname, includeDefaultExtensions: false),
                InitialDirectory = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath
            };
            var returnValue = dlg.ShowDialog();
            // Cancelling the dialog returns null instead of a path.
            if (!returnValue.Value) return null;
            return dlg.FileName;
        }

        /// <summary>
        /// Builds a line from the runtime type name, e.g.
        /// OpenDocumentCommand;Filename=C:\docs\a.sp2. An empty string records only the type name.
        /// </summary>
        protected override void WriteCommnadToScript(object parameter)
        {
            if (parameter == null) return;
            string line = GetType().Name;
            string name = parameter as string;
            if (!string.IsNullOrEmpty(name))
            {
                line += ";Filename=" + name;
            }
            AddLineToScript(line);
        }

        private bool OpenDocument(string filename, ref string error)
        {
            // Every open starts a new undo command; OpenDocumentFinish later clears the undo
            // history.
            SafePLC.Core.UndoFw.Undo.NewUndoCommand("IDS_Undo_Open_Document");

            DocumentFileExtension ext = SafePLC.Core.Utilities.Utils.GetDocumentExtensionFromFileName(filename);
            // Cleared before every load, including the nested call that OpenDocumentK2s makes for
            // the extracted file.
            SafePlcApi.isJALSANORTopologyLoaded = false;
            // SP2, SP2_S and K2S4 share the zip loader with different settings, and xml and XML
            // share the plain XML loader.
            switch (ext)
            {
                case DocumentFileExtension.SP2: return OpenDocumentZip(filename, SaveDocumentSetting.Default, ref error);
                case DocumentFileExtension.SP2_S: return OpenDocumentZip(filename, SaveDocumentSetting.WithLibrary, ref error);
                case DocumentFileExtension.xml: return OpenDocumentXml(filename, ref error);
                case DocumentFileExtension.XML: return OpenDocumentXml(filename, ref error);
                case DocumentFileExtension.gz:  return OpenDocumentGz(filename, ref error);
                case DocumentFileExtension.K2S: return OpenDocumentK2s(filename, ref error);
                case DocumentFileExtension.K2S4: return OpenDocumentZip(filename, SaveDocumentSetting.Project, ref error);
            }
            // An extension that is not handled appends an English message to whatever error
            // already holds.
            error = error + "Cannot open document because file extension: " + ext.ToString() + " is not supported!";
            return false;
        }    

        /// <summary>
        /// Parses a DocumentM from input and returns null with error appended on failure.
        /// PostProcess rewrites the XML into a GZip-compressed memory buffer. That buffer is
        /// decompressed back to text, bare anyType tags are patched, and the result is read by a
        /// serializer that keeps object references (z:Id/z:Ref) and allows int.MaxValue objects.
        /// </summary>
        internal DocumentM DeserializeDocument(Stream input, ref string error, Version docVersion)
        {
            DocumentM result = null;
            var ser = new System.Runtime.Serialization.DataContractSerializer(typeof(DocumentM), null, int.MaxValue, false, true, null);

            try
            {
                using (MemoryStream decompressedStream = new MemoryStream())
                {
                    // leaveOpen true keeps the memory stream usable after the compressor is
                    // disposed. Disposing it at the end of this using flushes the final GZip
                    // block, which is why Position is reset only afterwards.
                    using (GZipStream decompressor = new GZipStream(decompressedStream, CompressionMode.Compress, true))
                    {
                        PostProcess(input, decompressor);
                    }
                    decompressedStream.Position = 0;
                    using (GZipStream decompressor = new GZipStream(decompressedStream, CompressionMode.Decompress))
                    {
                        // The decompressed bytes are copied to a second stream and read as one
                        // string so the text can be patched before parsing.
                        MemoryStream decompressedStream2 = new MemoryStream();
                        decompressor.CopyTo(decompressedStream2);
                        decompressedStream2.Position = 0;
                        string newXmlStr = new System.IO.StreamReader(decompressedStream2).ReadToEnd();
                        // Every bare <d12p1:anyType> start tag gets an i:type that declares its
                        // content as an XML Schema unsignedByte, so those items deserialize as
                        // bytes. Start tags that already carry attributes are not matched.
                        newXmlStr = newXmlStr.Replace("<d12p1:anyType>", "<d12p1:anyType xmlns:d17p1=\"http://www.w3.org/2001/XMLSchema\" i:type=\"d17p1:unsignedByte\">");
                        // The text is encoded back as UTF-8, so every character is kept before it
                        // is parsed.
                        using (var succ = System.Xml.XmlReader.Create(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(newXmlStr))))
                        {
                            result = (DocumentM)ser.ReadObject(succ, true);
                        }      
                    }
                }
            }
            catch (System.Runtime.Serialization.SerializationException exc)
            {
                // Keeps only the first two lines of the exception text: "A\nB\nC\nD" becomes
                // "A\nB...". With fewer than two line breaks the whole text is kept.
                string message = exc.ToString();
                int startIndex = 0;
                int skipLines = 2;
                while (skipLines-- > 0 && startIndex < message.Length)
                {
                    startIndex = message.IndexOf('\n', startIndex + 1);
                    if (startIndex == -1) break;
                }
                if (startIndex != -1)
                {
                    message = message.Substring(0, startIndex) + "...";
                }
                error = error + LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception", true) + " " + message;
                return null;
            }
            catch (Exception exc)
            {
                // Any other failure, such as malformed XML or a repeated z:Id value in
                // PostProcess, is reported with the full exception text.
                error = error + LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception", true) + " " + exc.ToString();
                return null;
            }
            // A null from ReadObject still counts as a failure, because callers test the result
            // for null.
            if (result == null) error = error + "Deserialization failed ReadObject returned null.";
            return result;
        }

        /// <summary>
        /// Reads an uncompressed document file directly. DeserializeDocument adds its own error
        /// text, so a null result just returns false here.
        /// </summary>
        private bool OpenDocumentXml(string filename, ref string error)
        {
            DocumentM deserializedDocument = null;
            try
            {
                using (FileStream fs = File.OpenRead(filename))
                {
                    deserializedDocument = DeserializeDocument(fs, ref error, null);
                }
            }
            catch (Exception exc)
            {
                error = error + LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception", true) + " " + exc.ToString();
                return false;
            }
            if (deserializedDocument == null) return false;
            OpenDocumentFinish(deserializedDocument, filename);
            return true;
  
        }

        /// <summary>
        /// Like OpenDocumentXml, but the file is decompressed through GZip before it is parsed.
        /// </summary>
        private bool OpenDocumentGz(string filename, ref string error)
        {
            DocumentM deserializedDocument = null;
            try
            {
                using (FileStream fs = File.OpenRead(filename))
                {
                    using (GZipStream gzip = new GZipStream(fs, CompressionMode.Decompress))
                    {
                        deserializedDocument = DeserializeDocument(gzip, ref error, null);
                    }
                }
            }
            catch(Exception exc)
            {
                error = error + LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception", true) + " " + exc.ToString();
                return false;
            }
            if (deserializedDocument == null) return false;
            OpenDocumentFinish(deserializedDocument, filename);
            return true;
        }

        /// <summary>
        /// Opens a gzip-compressed document the same way as OpenDocumentGz.
        /// </summary>
        private bool OpenDocumentPMT(string filename, ref string error)
        {
            DocumentM deserializedDocument = null;
            try
            {
                using (FileStream fs = File.OpenRead(filename))
                {
                    using (GZipStream gzip = new GZipStream(fs, CompressionMode.Decompress))
                    {
                        deserializedDocument = DeserializeDocument(gzip, ref error, null);
                    }
                }
            }
            catch(Exception exc)
            {
                error = error + LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception", true) + " " + exc.ToString();
                return false;
            }
            if (deserializedDocument == null) return false;
            OpenDocumentFinish(deserializedDocument, filename);
            return true;
        }

        /// <summary>
        /// Opens a zip-packaged document from a copy in the temp folder, in this order: copy,
        /// library load (WithLibrary only), document info and version check plus slave/profile
        /// import (all settings but Project), then document parsing. A Project file is stored on
        /// DocVM as it is; any other file goes through the parent review and the library
        /// branding/version check before OpenDocumentFinish.
        /// </summary>
        private bool OpenDocumentZip(string filename, SaveDocumentSetting setting, ref string error)
        {
            // Resetting error drops text gathered earlier by the caller, so the later checks on
            // error see only this load.
            error = "";
            string origFileName = filename;

            // Copy the sp2 file to the application temp folder
            filename = ZipMgr.CopyZipToTemp(filename, AppInfo.Paths.OpenedDocumentTempDir, ref error);
            // A returned path is not enough: any error text from the copy also fails the open.
            if ( string.IsNullOrEmpty(filename) || !string.IsNullOrEmpty(error) )
            {
                error = error + "Copy file: " + origFileName + " to temp folder failed!";
                return false;
            }

            // Load library from the sp2 file to the application temp folder
            if (setting == SaveDocumentSetting.WithLibrary)
            {
                if (ZipMgr.ContainsLibrary(filename, ref error))
                {
                    SafePlcApi.Current.LibraryProvider.LoadLibrary(ref error, filename);
                }
                else error = "File should contain library but no library found!";
            }


            // Stops on a library load error, or on a WithLibrary file that has no library.
            if (!string.IsNullOrEmpty(error))
            {
                return false;
            }

            // Load WizApp info from the sp2 file to the application temp folder
            bool isOlderVersion = false;
            Version version = null;
            if (setting != SaveDocumentSetting.Project)
            {
                SafePLC.MVVM.Model.Document.DocumentInfoM docInfo = null;
                try
                {
                    // Errors reading the info entry go to a local err and are not reported; a null
                    // stream just leaves docInfo null.
                    string err = "";
                    using (MemoryStream stream = ZipMgr.GetDocumentInfoFromZip(filename, ref err))
                    {
                        if (stream != null)
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                var ser = new System.Runtime.Serialization.DataContractSerializer(typeof(SafePLC.MVVM.Model.Document.DocumentInfoM));
                                using (var succ = System.Xml.XmlReader.Create(reader))
                                {
                                    docInfo = (SafePLC.MVVM.Model.Document.DocumentInfoM)ser.ReadObject(succ, true);
                                    succ.Close();
                                }
                            }
                            stream.Dispose();
                            stream.Close();
                        }
                    }
                }
                catch (Exception exc)
                {
                    error = error + LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception", true) + " " + exc.ToString();
                    return false;
                }
                if (docInfo != null)
                    version = new Version(docInfo.ProgramVersion);
                if (version == null)
                    version = new Version(1, 0, 0, 1);

                if (version > System.Reflection.Assembly.GetEntryAssembly().GetName().Version)
                {
                    if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_File_saved_in_version_question", version), LocalizationMgr.GetString("IDS_Undo_Open_Document", true), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return false;
                    }
                    isOlderVersion = true;
                }
                // Load slaves and profiles info from the sp2 file
                SafePLC.MVVM.Model.SlavesAndProfilesM slavesAndProfilesInfo = null;
                try
                {
                    // As with the document info, entry errors stay local, and the slaves and
                    // profiles are imported only when the entry was read.
                    string err = "";
                    using (MemoryStream stream = ZipMgr.GetSlavesAndProfilesFromZip(filename, ref err))
                    {
                        if (stream != null)
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                var ser = new System.Runtime.Serialization.DataContractSerializer(typeof(SlavesAndProfilesM));
                                using (var succ = System.Xml.XmlReader.Create(reader))
                                {
                                    slavesAndProfilesInfo = (SlavesAndProfilesM)ser.ReadObject(succ, true);
                                    succ.Close();
                                }
                            }
                            stream.Dispose();
                            stream.Close();
                        }
                    }
                }
                catch (Exception exc)
                {
                    error = error + LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception", true) + " " + exc.ToString();
                    return false;
                }
                if (slavesAndProfilesInfo != null) slavesAndProfilesInfo.ImportAll();
            }
           
            // Load document from the sp2 file to the application temp folder
            DocumentM deserializedDocument = null;
            // The document entry uses the shared error. A null stream leaves deserializedDocument
            // null, and the open fails.
            using (Stream stream = ZipMgr.GetDocumentFromZip(filename, ref error))
            {
                if (stream != null)
                    deserializedDocument = DeserializeDocument(stream, ref error, version);
            }
            if (deserializedDocument == null)
                return false;

            // A Project file stops here: the model is assigned to DocVM.ModelAsDocumentM without
            // the parent review, library validation or OpenDocumentFinish.
            if (setting == SaveDocumentSetting.Project)
            {
                // Set the document in MainViewModel if its request
                SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM = deserializedDocument;
                return true;
            }

            SafePLC.Core.DebugUtils.DocumentReview.ReviewForMissingParents(deserializedDocument);
            
            ILibrarySystem libSys = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            // TempFileFullPath and OpenDocumentFinish both get the original path, not the temp
            // copy.
            deserializedDocument.TempFileFullPath = origFileName;
            // A missing library system also takes the else branch. The dialog appears only when
            // the validation left a message.
            if (libSys != null && SafePLC.Core.Utilities.PublicUtils.ValidateDocumentBrandingAndVersion(deserializedDocument.LibraryBranding, deserializedDocument.LibraryVersion,
            libSys.Branding, libSys.Version, ref error))
            {
                OpenDocumentFinish(deserializedDocument, origFileName, isOlderVersion);
            }
            else
            {
                if (!string.IsNullOrEmpty(error))
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error, LocalizationMgr.GetString("IDS_Library_Ids_Error_Title", true), MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens a K2S archive. The copy in the temp folder is extracted, and the LORRITOR module
        /// files and topology inside it are imported. The extracted document is then opened through
        /// OpenDocument, which chooses its loader by that file's own extension.
        /// </summary>
        private bool OpenDocumentK2s(string filename, ref string error)
        {
            error = "";
            string origFileName = filename;

            // Copy the zip file to the application temp folder
            filename = ZipMgr.CopyZipToTemp(filename, AppInfo.Paths.OpenedDocumentTempDir, ref error);
            if (string.IsNullOrEmpty(filename) || !string.IsNullOrEmpty(error))
            {
                error = error + "Copy file: " + origFileName + " to temp folder failed!";
                return false;
            }
            string xmlFilename = "";
            // The LORRITOR folder path is built from the temp zip path, because the extracted contents
            // go into "<zip>_dir".
            var eSIfolder = filename + "_dir" + "\\" + "LORRITOR";

            // The returned path of the extracted document replaces filename. For a temp copy at
            // C:\Tmp\p.k2s, eSIfolder above is C:\Tmp\p.k2s_dir\LORRITOR.
            filename = ZipMgr.ExtractJALSANORZip(filename, AppInfo.Paths.OpenedDocumentTempDir, ref error, ref xmlFilename);

            if (!string.IsNullOrEmpty(error))
            {
                error = "It is not simple ZIP file(" + origFileName + ")." + "\n" + "Err: " + error;
                return false;
            }

            // The topology path is rebuilt from the LORRITOR folder, which replaces whatever path
            // ExtractJALSANORZip returned.
            xmlFilename = eSIfolder.Replace("\\LORRITOR", "\\SafePLC2\\ECATSafeTopology_from_JALSANOR.xml");
            // Continuing the example, the topology path is
            // C:\Tmp\p.k2s_dir\SafePLC2\ECATSafeTopology_from_JALSANOR.xml. A null topology is not
            // an error here, but a found one also runs NewDocumentCommand before the document
            // below is opened.
            JalsanorTopologyM jalsanorTopologyM = LoadAllLORRITORAndImportByTopology(xmlFilename, eSIfolder, ref error);

            // The imported topology is applied only after the extracted document has opened; its
            // Load result becomes the result of the whole open.
            if (OpenDocument(filename, ref error))
            {
 
                if (jalsanorTopologyM != null)
                {
                    return OpenJalsanorTopology(jalsanorTopologyM, ref error);
                }
                else
                {
                    // With no JALSANOR export present, the topology saved earlier by SafePLC2 is loaded
                    // instead, and a null result is accepted.
                    MainVM.JalsanorTopologyM = LoadTopology(xmlFilename.Replace("ECATSafeTopology_from_JALSANOR", "ECATSafeTopology_from_SafePLC2"), ref error);
                    return true;
                }
            }
            return false;
        }

        //Check if we have all LORRITOR info (import it by logic Device type
        internal JalsanorTopologyM LoadAllLORRITORAndImportByTopology(string xmlFilename, string eSIfolder, ref string error)
        {
            // Returns null, with the library and document untouched, when no topology file exists
            // or it cannot be parsed. Otherwise each safe module of each device is matched against
            // the LORRITOR modules by a key such as 3-vendor-2-product-100-1 (ident, vendor,
            // product, revision). A match is collected for each logical device that has no
            // ProfileModuleIdent, can be a slave, and has no profile for that module and revision.
            JalsanorTopologyM jalsanorTopologyM = LoadTopology(xmlFilename, ref error);
            if (jalsanorTopologyM == null) return null;

            var moduleList = ExtractLORRITORMap(eSIfolder);

            Dictionary<LibraryObject, List<PrilaVo.Core.Module>> newLibraryModules = new Dictionary<LibraryObject, List<PrilaVo.Core.Module>>();


            foreach (var jalsanorDevice in jalsanorTopologyM.JalsanorDevices)
            {
                foreach (var jalsanorSlave in jalsanorDevice._jalsanorSafeModules)
                {
                    // The key must match the format used in ExtractLORRITORMap exactly: ident, vendor,
                    // product and revision.
                    string key = jalsanorSlave.ModuleIdentInt() + "-vendor-" + jalsanorDevice.eCatVendorID + "-product-" + jalsanorDevice.eCatProductCode + "-" + jalsanorDevice.eCatRevision;

                    foreach (var logicalDevice in jalsanorDevice.getSlavesOrMaster())
                    {
                        if ((string.IsNullOrEmpty(logicalDevice.ProfileModuleIdent)) &&
                            (logicalDevice.CanBeSlaveDevice()) &&
                            (jalsanorDevice.getProfile(jalsanorSlave.ModuleIdentInt(), jalsanorDevice.RevisionInt(), logicalDevice, ref error) == null) &&
                            (moduleList.ContainsKey(key)))
                        {
                            // One logical device can gather several modules, so its list grows
                            // with each match.
                            if (newLibraryModules.ContainsKey(logicalDevice))
                            {
                                newLibraryModules[logicalDevice].Add(moduleList[key]);
                            }
                            else
                            {
                                newLibraryModules.Add(logicalDevice, new List<PrilaVo.Core.Module> { moduleList[key] });
                            }
                        }
                    }                    
                }
            }

            //Add new devices to Library
            foreach (var masterLogical in newLibraryModules.Keys)
            {
                ((ImportLORRITORCommand)Commands.ImportLORRITORCommand).importModules((LibraryLogicalDevice)masterLogical, newLibraryModules[masterLogical], true, ref error);
            }
            // The library is saved and a new document is created once a topology was loaded, even
            // when no module matched.
            SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();
            Commands.NewDocumentCommand.Execute(null);
            return jalsanorTopologyM;

        }

        /// <summary>
        /// Returns null without touching error when neither the JALSANOR nor the SafePLC2 topology
        /// file exists. A parse failure appends to error and also returns null.
        /// </summary>
        internal static JalsanorTopologyM LoadTopology(string xmlFilename, ref string error)
        {
            //if file doesn't exits we should try if we have document from convert under SafePLC2 dir
            if (!File.Exists(xmlFilename))
            {
                // When the JALSANOR export is missing, the copy converted by SafePLC2 in the same
                // folder is tried.
                xmlFilename = xmlFilename.Replace("from_JALSANOR.xml", "from_SafePLC2.xml");
            }

            //if file exists go ahead and open JALSANOR_Topology.xml
            if (!File.Exists(xmlFilename))
            {
                return null;
            }
            JalsanorTopologyM topology = null;
            try
            {
                // This file is read with XmlSerializer, unlike the document, which uses
                // DataContractSerializer.
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(JalsanorTopologyM));
                using (FileStream fs = new FileStream(xmlFilename, FileMode.Open))
                {
                    topology = (JalsanorTopologyM)serializer.Deserialize(fs);
                }
            }
            catch (Exception exc)
            {
                error = error + LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception", true) + " " + exc.ToString();
                return topology;
            }

            return topology;
        }

        /// <summary>
        /// Builds the key-to-module map from every *.xml file directly inside the folder, using the
        /// same key format as LoadAllLORRITORAndImportByTopology. When two modules share a key, the
        /// first one read is kept.
        /// </summary>
        private Dictionary<string, PrilaVo.Core.Module> ExtractLORRITORMap(string eSIfolder)
        {
            var productNameTag = "EtherCATInfo";
            Dictionary<string, PrilaVo.Core.Module> moduleList = new Dictionary<string, PrilaVo.Core.Module>();

            // A trailing double quote is cut off before the folder is listed, so a path such as
            // C:\esi" becomes C:\esi.
            if (eSIfolder.EndsWith("\""))
            {
                eSIfolder = eSIfolder.Substring(0, eSIfolder.Length - 1);
            }
            //foreach * theoretical we need only one XML file;
            foreach (var fileName in Directory.GetFiles(eSIfolder, "*.xml"))
            {
                PrilaVo.LORRITORModel lorritorModel = new PrilaVo.LORRITORModel(fileName, Path.GetFileName(fileName), productNameTag, true);

                
                foreach (var module in lorritorModel.AllModules)
                {
                    string key = module.ModuleIdentInt() + "-vendor-" + module.VendorId + "-product-" + module.ProductCode + "-" + module.Revision;
                    if (!moduleList.ContainsKey(key))
                        moduleList.Add(key, module);
                }
            }
            return moduleList;
        }

        /// <summary>
        /// The flag and the topology are set before Load runs, so both stay set even if Load fails.
        /// </summary>
        internal bool OpenJalsanorTopology(JalsanorTopologyM documentM, ref string error)
        {
            SafePlcApi.isXmlLoaded = true;
            MainVM.JalsanorTopologyM = documentM;
            return MainVM.JalsanorTopologyM.Load(ref error);
            
        }
        /// <summary>
        /// Turns a parsed model into the active DocumentVM. Undo recording is off for the whole
        /// build and restored afterwards, and the history is then cleared, so nothing done while
        /// opening can be undone.
        /// </summary>
        private void OpenDocumentFinish(SafePLC.MVVM.Model.DocumentM openedDocument, string fileName, bool isOlderVersion = false)
        {
            bool isUndoEnabled = SafePLC.Core.UndoFw.UndoRoot.Current.IsUndoEnabled;
            SafePLC.Core.UndoFw.UndoRoot.Current.IsUndoEnabled = false;
            openedDocument.Name = SafePLC.Core.Utilities.Utils.GetFileNameWithoutExtension(Path.GetFileName(fileName));
            openedDocument.SavedToFileFullPath = fileName;
            // When library references cannot be resolved, the active document is marked clean and
            // replaced by a new document, and the opened model is not used. Undo is restored
            // before the early return.
            if (!openedDocument.SetReferencesToLibraryObjects())
            {
                ActiveDocument.IsDocumentDirty = false;
                Commands.NewDocumentCommand.TryExecute(null);
                SafePLC.Core.UndoFw.UndoRoot.Current.IsUndoEnabled = isUndoEnabled;
                return;
            }

            Dictionary<ICloneableObj, IObjectVM> clonedToSourceDict = new Dictionary<ICloneableObj, IObjectVM>();
            // IsOpening is a static flag held true only while the view model is built, its
            // references resolved and OnLoaded run. The same clonedToSourceDict goes to the
            // constructor and to ResolveViewModelReferences.
            DocumentVM.IsOpening = true;
            var docVM = new DocumentVM(SafePlcApi.Current.MainVM.LibraryVM, openedDocument, clonedToSourceDict);
            docVM.ResolveViewModelReferences(clonedToSourceDict);
            docVM.OnLoaded();
            if(docVM.ActiveMasterDevice != null)
                docVM.ActiveMasterDevice.setFastChannelVisibility();
            DocumentVM.IsOpening = false;
            // The static encoder flags are reset for the newly opened document.
            DocumentVM.HasEncodersChildrenRequirements = false;
            DocumentVM.EncoderChecked = false;
            openedDocument.UpdateGroupList();
            // The new view model becomes the active one only after it has been fully built.
            SafePlcApi.Current.MainVM.DocVM = docVM;
            SafePLC.Core.UndoFw.UndoRoot.Current.IsUndoEnabled = isUndoEnabled;
            SafePLC.Core.UndoFw.UndoRoot.Current.Clear();
        }

        /// <summary>
        /// Copies XML from inStream to outStream node by node and inlines values that are shared by
        /// reference. An element's attributes are buffered and written when the next node is read.
        /// If that node is text and the element has z:Id, the text is stored under that id and z:Id
        /// is dropped. An empty element whose z:Ref names a stored id gets that text instead of its
        /// attributes, so &lt;a z:Id="i1"&gt;7&lt;/a&gt; and &lt;b z:Ref="i1"/&gt; become
        /// &lt;a&gt;7&lt;/a&gt; and &lt;b&gt;7&lt;/b&gt;.
        /// </summary>
        private static void PostProcess(Stream inStream, Stream outStream)
        {
            var idToValueDict = new Dictionary<string, string>();
            var elementName = "";
            var attributesDict = new Dictionary<string, Tuple<string, string, string, string>>();

            XmlNodeType lastNodeType = XmlNodeType.None;
            var settings = new System.Xml.XmlWriterSettings { Indent = false, Encoding = System.Text.Encoding.UTF8 };
            using (var xmlReader = System.Xml.XmlReader.Create(inStream))
            using (var xmlWriter = System.Xml.XmlWriter.Create(outStream, settings))
            {
                while (xmlReader.Read())
                {
                    // Runs only on the node right after a start tag with buffered attributes.
                    // lastNodeType changes right after, so the attributes are written once.
                    if (lastNodeType == XmlNodeType.Element && !string.IsNullOrEmpty(elementName) && attributesDict.Any())
                    {
                        bool id = xmlReader.NodeType == XmlNodeType.Text && attributesDict.ContainsKey("z:Id");
                        if (id)
                        {
                            string idValue = attributesDict["z:Id"].Item3;
                            // A second element with the same z:Id value makes Add throw, and
                            // DeserializeDocument reports that as an error.
                            idToValueDict.Add(idValue, xmlReader.Value);
                        }

                        foreach (var pair in attributesDict)
                        {
                            string key = pair.Key;
                            string prefix = pair.Value.Item1;
                            string localName = pair.Value.Item2;
                            string value = pair.Value.Item3;
                            string namespaceURI = pair.Value.Item4;

                            if (id && key == "z:Id")
                            {
                                continue;
                            }
                            xmlWriter.WriteAttributeString(prefix, localName, namespaceURI, value);
                        }
                    }

                    lastNodeType = xmlReader.NodeType;
                    // Comments, CDATA and insignificant whitespace match no case and are not
                    // written.
                    switch (lastNodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                // The element is started now, but its attributes wait in
                                // attributesDict, because the node that follows decides whether
                                // z:Id is kept.
                                xmlWriter.WriteStartElement(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI);
                                elementName = xmlReader.Name;
                                attributesDict.Clear();
                                if (xmlReader.HasAttributes)
                                {
                                    while (xmlReader.MoveToNextAttribute())
                                    {
                                        attributesDict.Add(xmlReader.Name, new Tuple<string, string, string, string>(xmlReader.Prefix, xmlReader.LocalName, xmlReader.Value, xmlReader.NamespaceURI));
                                    }
                                    // Returning to the element lets IsEmptyElement and
                                    // WriteAttributes below read the element itself, not its last
                                    // attribute.
                                    xmlReader.MoveToElement();
                                }
                                // Empty elements are closed at once and their buffer is cleared,
                                // so the pending-attribute step above skips them. Without a
                                // resolvable z:Ref, all of the reader's attributes are copied
                                // unchanged; with one, every attribute is dropped for the text.
                                if (xmlReader.IsEmptyElement)
                                {
                                    string val = "";
                                    if (attributesDict.ContainsKey("z:Ref"))
                                    {
                                        string refValue = attributesDict["z:Ref"].Item3;
                                        if (idToValueDict.ContainsKey(refValue))
                                        {
                                            val = idToValueDict[refValue];
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(val))
                                    {
                                        xmlWriter.WriteString(val);
                                    }
                                    else xmlWriter.WriteAttributes(xmlReader, true);
                                    xmlWriter.WriteEndElement();
                                    elementName = "";
                                    attributesDict.Clear();
                                }
                                break;
                            }
                        case XmlNodeType.Text:
                            {
                                xmlWriter.WriteString(xmlReader.Value);
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                 // WriteFullEndElement keeps an explicit end tag, so an element
                                 // read as <a></a> is not written self-closed.
                                 xmlWriter.WriteFullEndElement();
                                break;
                            }
                        case XmlNodeType.ProcessingInstruction:
                        case XmlNodeType.XmlDeclaration:
                            {
                                xmlWriter.WriteProcessingInstruction(xmlReader.Name, xmlReader.Value);
                                break;
                            }

                        case XmlNodeType.SignificantWhitespace:
                            {
                                xmlWriter.WriteWhitespace(xmlReader.Value);
                                break;
                            }

                    }
                }
                return;
            }
        }
    }
    #endregion
}
