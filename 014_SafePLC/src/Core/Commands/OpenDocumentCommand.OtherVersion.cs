using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using SafePLC.Core.DebugUtils;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLCBase.Core.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using ZipLib;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Opens the document
    /// </summary>
    class OpenDocumentCommand : IODocumentCommand
    {
        #region constructor
        public OpenDocumentCommand()
        {
            KeyGesture kg = new KeyGesture(Key.O, ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl") + "+O");
            this.Gesture = kg;
        }
        #endregion constructor

        #region overrides
        /// <summary>
        /// Closing the current document comes first. If the close is refused or fails, FileName is
        /// cleared and the open stops, so the current document stays loaded.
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
        /// The parameter is the file path. An empty path is reported and fails. A failed open with
        /// an empty error, such as declining the newer-version prompt, returns false without a
        /// message box.
        /// </summary>
        protected override bool OnExecute(object parameter)
        {

            WriteCommnadToScript(parameter);
            var inputString = parameter as string;
            string error = "";
            if (String.IsNullOrEmpty(inputString))
            {
                error = LocalizationMgr.GetString("IDS_Cannot_open_document_because_file_name_is_missing_or_empty");
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error, LocalizationMgr.GetString("IDS_Cannot_open_document"), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            var success = OpenDocument(inputString, ref error);
            if (!success && !string.IsNullOrEmpty(error))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error, LocalizationMgr.GetString("IDS_Cannot_open_document"), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return success;
        }
        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            MainVM.FunctionalOutputTableVM.Refresh();
            Messenger.Default.Send(new NotificationMessage("CloseApplicationMenuPopup"));
            base.OnPostExecute(parameter, isAborted);
        }
        /// <summary>
        /// The filter is preselected from the open document's extension when there is one,
        /// otherwise from the configured save setting. Returns null when the dialog is cancelled.
        /// </summary>
        protected override string ShowFileDialog()
        {  
            var saveMode = Utils.SaveDocumentSettingsToExtension(PropertiesProvider.SaveDocumentSetting);
            if (!String.IsNullOrEmpty(this.MainVM.CurrentFilePath))
            {
                saveMode = Utils.GetFileNameExtension(this.MainVM.CurrentFilePath);
            }

            var dlg = new OpenFileDialog
            {
                Title = LocalizationMgr.GetString("IDS_Open_SafePLC2_Document"),
                DefaultExt = Utils.GetDocumentLabelAndExtension(PropertiesProvider.SaveDocumentSetting),
                Filter = Utils.GetDocumentFilterString(),
                FilterIndex = Utils.GetFilterIndexForFileDialog(saveMode),
                InitialDirectory = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath
            };

            if (dlg.ShowDialog().Value == false)
                return null;            
            return dlg.FileName;
        }

        /// <summary>
        /// Records the command name plus ";Filename=" and the path. A null parameter records
        /// nothing; an empty string records only the name.
        /// </summary>
        protected override void WriteCommnadToScript(object parameter)
        {
            if (parameter == null)
                return;

            string commandString = this.GetType().Name;
            var filename = parameter as string;
            if (!String.IsNullOrEmpty(filename))
            {
                commandString += ";Filename=" + filename;
            }
            this.AddLineToScript(commandString);
        }
        #endregion overrides

        /// <summary>
        /// The undo command opens before any format is read. Both XML extensions share one reader,
        /// and only splbzip requires a bundled library. An unknown extension only appends to error;
        /// the caller shows it.
        /// </summary>
        public bool OpenDocument(string filename, ref string error)
        {

            Undo.NewUndoCommand("IDS_Undo_Open_Document");

            DocumentFileExtension extension = Utils.GetDocumentExtensionFromFileName(filename);
            switch (extension)
            {
                case DocumentFileExtension.splczip:
                    return OpenDocumentZip(filename, SaveDocumentSetting.Document, ref error);
                case DocumentFileExtension.splbzip:
                    return OpenDocumentZip(filename, SaveDocumentSetting.DocumentWithLibrary, ref error);
                case DocumentFileExtension.spljson:
                    return OpenDocumentXml(filename, ref error);
                case DocumentFileExtension.splbjson:
                    return OpenDocumentXml(filename, ref error);
                case DocumentFileExtension.splbgz:
                    return OpenDocumentGz(filename, ref error);
                default:
                    error += "Cannot open document because file extension: " + extension.ToString() + " is not supported!";
                    return false;
            }
        }

        /// <summary>
        /// Deserializes the document from an xml stream
        /// </summary>
        private DocumentM DeserializeDocument(Stream input, ref string error, Version docVersion)
        {
            
            DocumentM openedDocument = null;
            // preserveObjectReferences makes the serializer honour z:Id/z:Ref links, and
            // maxItemsInObjectGraph at int.MaxValue keeps large documents from hitting the item
            // quota.
            var settings = new DataContractSerializer(typeof(DocumentM), knownTypes: null, maxItemsInObjectGraph: int.MaxValue, ignoreExtensionDataObject: false, preserveObjectReferences: true, dataContractSurrogate: null);

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // The input is rewritten by PostProcess into a gzip buffer in memory.
                    // leaveOpen keeps ms alive, and the using block must end before rewinding so
                    // the compressor writes all its data.
                    using (var gs = new GZipStream(ms, CompressionMode.Compress, leaveOpen: true))
                        PostProcess(input, gs);

                    ms.Position = 0;

                    using (var gs = new GZipStream(ms, CompressionMode.Decompress))
                    using (var reader = XmlReader.Create(gs))
                    {
                        openedDocument = (DocumentM)settings.ReadObject(reader, verifyObjectName: true);
                    }
                }
            }
            catch (SerializationException ex)
            {
                // Only the first two lines of the exception text are kept, followed by "...".
                // Example: "A\nB\nC" becomes "A\nB...". With fewer than two line breaks the full
                // text stays.
                string exs = ex.ToString();
                int idx = 0;
                for (int cnt = 2; cnt > 0 && idx < exs.Length; cnt--)
                {
                    idx = exs.IndexOf('\n', idx + 1);
                    if (idx == -1) break;
                }
                if (idx != -1) exs = exs.Substring(0, idx) + "...";
                error += LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception") + " " + exs;
                return null;
            }


            catch (Exception ex)
            {
                error += LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception") + " " + ex.ToString();
                return null;
            }
            // A null result without an exception is also reported as a failure.
            if (openedDocument == null)
                error += "Deserialization failed ReadObject returned null.";
            return openedDocument;
        }
        private bool OpenDocumentXml(string filename, ref string error)
        {
            DocumentM openedDocument = null;
            try
            {
                using (FileStream fs = File.OpenRead(filename))
                {
                    openedDocument = DeserializeDocument(fs, ref error, docVersion: null);
                }
            }
            catch (Exception ex)
            {
                error += LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception") + " " + ex.ToString();
                return false;
            }
            if (openedDocument == null)
                return false;
            OpenDocumentFinish(openedDocument, filename);
            return true;
        }

        /// <summary>
        /// Open gz document
        /// </summary>
        private bool OpenDocumentGz(string filename, ref string error)
        {
            DocumentM openedDocument = null;
            try
            {
                using (FileStream fs = File.OpenRead(filename))
                using (var gs = new GZipStream(fs, CompressionMode.Decompress))
                {
                    openedDocument = DeserializeDocument(gs, ref error, docVersion: null);
                }                
            }
            catch (Exception ex)
            {
                error += LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception") + " " + ex.ToString();
                return false;
            }


            if (openedDocument == null )
                return false;
            OpenDocumentFinish(openedDocument, filename);
            return true;
        }


        private bool OpenDocumentZip(string filename, SaveDocumentSetting setting, ref string error)
        {
            string fileOrg = filename;
            // Work continues on a temp copy. fileOrg keeps the original path for the document's
            // saved path and messages.
            filename = ZipMgr.CopyZipToTemp(filename, AppInfo.Paths.OpenedDocumentTempDir, ref error);

            if (String.IsNullOrEmpty(filename) || !String.IsNullOrEmpty(error))
            {
                error += "Copy file: " + fileOrg + " to temp folder failed!";
                return false;
            }
            if (setting == SaveDocumentSetting.DocumentWithLibrary)
            {
                // The bundled library is loaded before the document is read, so validation below
                // runs against it. If it is missing, any earlier error text is replaced rather
                // than appended.
                if (ZipMgr.ContainsLibrary(filename, ref error))
                    SafePlcApi.Current.LibraryProvider.LoadLibrary(ref error, filename);
                else
                    error = "File should contain library but no library found!";
            }
            // Any error from the copy or library step aborts before the document is read.
            if (!string.IsNullOrEmpty(error))
            {
                return false;
            }
            
            DocumentInfoM docInfo = null;

            // Document info is optional. Without it, str is null, docInfo stays null and the
            // version falls back to 1.0.0.1.
            try
            {
                string logText = "";
                using (MemoryStream str = ZipMgr.GetDocumentInfoFromZip(filename, ref logText))
                {
                    if (str != null)
                    {
                        using (StreamReader sr = new StreamReader(str))
                        {
                            var settings = new DataContractSerializer(typeof(DocumentInfoM), knownTypes: null, maxItemsInObjectGraph: int.MaxValue, ignoreExtensionDataObject: false, preserveObjectReferences: true, dataContractSurrogate: null);
                            using (var reader = XmlReader.Create(sr))
                            {
                                docInfo = (DocumentInfoM)settings.ReadObject(reader, verifyObjectName: true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error += LocalizationMgr.GetString("IDS_Cannot_open_file_because_exception") + " " + ex.ToString();
                return false;
            }
            Version progVersion = null;
            if (docInfo != null)
                progVersion = new Version(docInfo.ProgramVersion);

            if (progVersion == null)
                progVersion = new Version(major: 1, minor: 0, build: 0, revision: 1);
            
            // A document from a newer program version needs the user's confirmation. Answering No
            // returns false with an empty error, so no further message appears.
            if (progVersion > Assembly.GetEntryAssembly().GetName().Version )
            {                
                if( SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetStringFormat("IDS_File_saved_in_version_question", progVersion), LocalizationMgr.GetString("IDS_Undo_Open_Document"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return false;
            }

            
            DocumentM openedDocument = null;
            using (Stream str = ZipMgr.GetDocumentFromZip(filename, ref error))
            {
                if (str != null)
                {
                    openedDocument = DeserializeDocument(str, ref error, progVersion);
                }
            }

            if (openedDocument == null)
                return false;

            // Missing parents are repaired before the library version is checked and view models
            // are built.
            DocumentReview.ReviewForMissingParents(openedDocument);
            var lvm = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            var lastVersionInRev15OrOlder = new DateTime(2017, 11, 27);
            var lastChange = new DateTime(2017, 7, 12);
            // LibraryVersion must hold at least three dot-separated integers forming a valid date.
            // Fewer parts throws an index exception; non-numeric parts throw a format exception.
            var currentDate = new DateTime(Convert.ToInt32(openedDocument.LibraryVersion.Split('.')[0]), Convert.ToInt32(openedDocument.LibraryVersion.Split('.')[1]), Convert.ToInt32(openedDocument.LibraryVersion.Split('.')[2]));
            
            // last change in this library version that affects saved document was 2017-07-12
            if (DateTime.Compare(currentDate, lastVersionInRev15OrOlder) < 0 && setting != SaveDocumentSetting.DocumentWithLibrary
                && DateTime.Compare(currentDate, lastChange) != 0)
            {
                // used old library version
                SafePlcApi.Current.LibraryProvider.LoadLibrary(ref error, AppInfo.Paths.ExecutingDir + "\\Resources\\Branding\\Alleza\\PrevLibraryVersion\\library7854_rev15.splib");
                // lvm is refreshed so the validation below checks against the library just loaded.
                lvm = SafePlcApi.Current.LibraryProvider.LibrarySystem;
                if (!string.IsNullOrEmpty(error))
                {
                    return false;
                }
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Info_Open_Project_With_Old_Lib", "IDS_Old_Library_Version_is_used", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            
            // A null library system fails here; a message box appears only if validation set an
            // error.
            if (lvm != null && PublicUtils.ValidateDocumentBrandingAndVersion(openedDocument.LibraryBranding, openedDocument.LibraryVersion, lvm.Branding, lvm.Version, ref error))
            {
                // The full original path is stored, not the temp copy.
                OpenDocumentFinish(openedDocument, fileOrg);
            }
            else
            {
                if (!string.IsNullOrEmpty(error))
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error, "IDS_Library_Ids_Error_Title", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Undo is suspended while the document is built so that construction records no undo
        /// steps. Afterwards it is restored to its previous state and the history is cleared.
        /// </summary>
        private void OpenDocumentFinish(DocumentM openedDocument, string fileName)
        {
            bool isUndoEnabled = UndoRoot.Current.IsUndoEnabled;
            UndoRoot.Current.IsUndoEnabled = false;
            openedDocument.Name = Utils.GetFileNameWithoutExtension(Path.GetFileName(fileName));
            openedDocument.SavedToFileFullPath = fileName;
            openedDocument.SetReferencesToLibraryObjects();

            var modelVMDict = new Dictionary<ICloneableObj, IObjectVM>();
            DocumentVM.IsOpening = true;
            // The constructor fills modelVMDict with every model/view-model pair. References are
            // resolved only afterwards, when all view models exist, and OnLoaded runs after
            // resolution.
            DocumentVM document = new DocumentVM(MainVM.LibraryVM, openedDocument, modelVMDict);
            document.ResolveViewModelReferences(modelVMDict);
            document.OnLoaded();

            DocumentVM.IsOpening = false;
            openedDocument.UpdateGroupList();

            MainVM.DocVM = document;

            UndoRoot.Current.IsUndoEnabled = isUndoEnabled;
            UndoRoot.Current.Clear();
        }

        /// <summary>
        /// Copies the XML and inlines shared text. A text element carrying z:Id loses that
        /// attribute, and a later empty element whose z:Ref points to it receives the text instead
        /// of its attributes. Only references after their target resolve; a repeated z:Id throws
        /// from Dictionary.Add.
        /// </summary>
        private static void PostProcess(Stream inStream, Stream outStream)
        {
            var replacements = new Dictionary<string, string>();
            string lastParentNodeName = "";
            // attribute namespace prefix, local name, value, name space
            Dictionary<string, Tuple<string, string, string, string>> lastParentAtrributes = new Dictionary<string, Tuple<string, string, string, string>>();
            XmlNodeType lastNodeType = XmlNodeType.None;

            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings()
            {
                Indent = false,
                Encoding = Encoding.UTF8
            };

            // Node types not handled in the switch, such as comments, CDATA and insignificant
            // whitespace, are not copied.
            using (XmlReader reader = XmlReader.Create(inStream))
            using (XmlWriter writer = XmlWriter.Create(outStream, xmlWriterSettings))
            {
                while (reader.Read())
                {
                    // after attributes of Element node was fully read - finish work with Element node attributes
                    if (lastNodeType == XmlNodeType.Element 
                        && !string.IsNullOrEmpty(lastParentNodeName) 
                        && lastParentAtrributes.Any())
                    {
                        // Example: <a z:Id="i5">x</a> … <b z:Ref="i5"/> becomes <a>x</a> …
                        // <b>x</b>.
                        var nodeWithRef = (reader.NodeType == XmlNodeType.Text && lastParentAtrributes.ContainsKey("z:Id")); // it is a text node with an id
                        if (nodeWithRef)
                        {
                            string refVal = lastParentAtrributes["z:Id"].Item3;
                            replacements.Add(refVal, reader.Value);
                        }
                        foreach (var attr in lastParentAtrributes)
                        {
                            string attr_name = attr.Key;
                            string attr_attr = attr.Value.Item1;
                            string attr_lName = attr.Value.Item2;
                            string attr_value = attr.Value.Item3;
                            string attr_ns = attr.Value.Item4;
                            if (nodeWithRef && attr_name == "z:Id")
                            { 
                                // the id attribute is removed from text nodes, their text replaces the empty nodes referencing them
                                continue;
                            }
                            else
                            {
                                writer.WriteAttributeString(attr_attr, attr_lName, attr_ns, attr_value);
                            }
                        }
                    }
                    lastNodeType = reader.NodeType;

                    switch (lastNodeType)
                    {
                        case XmlNodeType.Element:
                            writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                            lastParentNodeName = reader.Name;
                            lastParentAtrributes.Clear();

                            if (reader.HasAttributes)
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    lastParentAtrributes.Add(reader.Name, new Tuple<string, string, string, string>(reader.Prefix, reader.LocalName, reader.Value, reader.NamespaceURI));
                                }
                                // Returns the reader to the element so IsEmptyElement and
                                // WriteAttributes below see the element, not its last attribute.
                                reader.MoveToElement();
                            }
                            // Empty elements are closed at once, so their buffered attributes are
                            // cleared and cannot be applied to the next node.
                            if (reader.IsEmptyElement)
                            {
                                string replacement = "";
                                if (lastParentAtrributes.ContainsKey("z:Ref"))
                                {
                                    string refVal = lastParentAtrributes["z:Ref"].Item3;
                                    if (replacements.ContainsKey(refVal))
                                    {
                                        replacement = replacements[refVal];
                                    }
                                }
                                // With no replacement, an unknown reference or empty text, the
                                // attributes are copied unchanged. With a replacement, all
                                // attributes including z:Ref are dropped.
                                if (!string.IsNullOrEmpty(replacement))
                                {
                                    writer.WriteString(replacement);
                                }
                                else
                                {
                                    writer.WriteAttributes(reader, defattr: true);
                                }
                                writer.WriteEndElement();
                                // clear last parent
                                lastParentNodeName = "";
                                lastParentAtrributes.Clear();
                            }
                            break;
                        case XmlNodeType.Text:
                            writer.WriteString(reader.Value);
                            break;
                        case XmlNodeType.EndElement:
                            // Forces an explicit end tag even when only deferred attributes were
                            // written inside.
                            writer.WriteFullEndElement();
                            break;
                        case XmlNodeType.ProcessingInstruction:
                        case XmlNodeType.XmlDeclaration:
                            // The XML declaration passes through as a processing instruction named
                            // xml.
                            writer.WriteProcessingInstruction(reader.Name, reader.Value);
                            break;
                        case XmlNodeType.SignificantWhitespace:
                            writer.WriteWhitespace(reader.Value);
                            break;
                    }
                }
            }
        }
    }
}
