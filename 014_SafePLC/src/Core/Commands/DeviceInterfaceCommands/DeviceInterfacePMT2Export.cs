/*
 * Exports the active device into a PMT2 file, an OPC package built with System.IO.Packaging at a
 * path the user picks. OnExecute makes sure a compilation helper exists, triggers safe mode and
 * picks the CRC data. It then switches the logical tree into PMT structure mode for a moment to
 * build a directory of browser icons, and hands both to SavePMT2File. SavePMT2File checks that the
 * configuration, PMT metadata, structure definition and export tree view all exist, then asks for
 * the target path. It writes parts for the CRC table, icons, custom views, configuration,
 * metadata, export view, structure, library files, report files and localization resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using System.Windows;
using DevExpress.Mvvm;
using SafePLC.Common;
using SafePLC.Core.Compiler;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.TreeViewScheme;
using ZipLib;

namespace SafePLC.Core.Commands.DeviceInterfaceCommands
{
    internal class DeviceInterfacePMT2Export : DeviceInterfaceBaseCommand
    {
        /// <summary>
        /// Part and folder names used inside the package. Package.CreatePart throws when a part URI
        /// already exists, so every name written in one export must be distinct.
        /// </summary>
        private const string crcPath = "CRCTable.bin";
        private const string fileWithMetaData = "PMTMetaDataView.xml";
        private const string fileWithExportTreeview = "ExportTreeView.xml";
        private const string fileConfiguration = "Configuration.toc";
        private const string fileStructure = "StructureDefinition.xml";
        private const string imageDirectoryName = "Image";
        private const string libraryDirectoryName = "Library";
        private const string reportDirectoryName = "Report";


        public override bool CanExecute(object parameter)
        {
            // Enabled only for a real active device whose master view model exists and is not DCS.
            return IsRealActiveDiVM && ActiveDiVM.MasterVM != null && !ActiveDiVM.MasterVM.IsDCS;
        }

        protected override bool OnExecute(object parameter)
        {
            // SavePMT2File casts this helper to CompilationHelper to open the save dialog, so it
            // is created here when absent.
            if (ActiveDiVM.Device.CompilationHelper == null)
            {
                ActiveDiVM.Device.CompilationHelper = CompilationHelper.NewInstance(null);
            }
            ActiveDiVM.TriggerSafeMode(true);
            // CRC data from the connection comes first, and the device's config buffer is the
            // fallback; if both are null, no CRC part is written.
            var crc = ActiveDiVM.ConnectClassInstance.Crcdata ?? ActiveDiVM.Device.ConfigBuffer;
            DirectoryInfo imageDirectory = null;
            // The previous mode is saved so the tree is switched back only when this command
            // turned PMT structure mode on. The icon directory is gathered from the browser
            // folders while that mode is active.
            bool wasInPmtStructureMode = ActiveDocument.LogicalTreeVM.IsInPmtStructureMode;

            if (!wasInPmtStructureMode)
            {
                ActiveDocument.LogicalTreeVM.IsInPmtStructureMode = true;
            }
            imageDirectory = ActiveDocument.LogicalTreeVM.ChildrenForBrowser.SourceCollection.Cast<SimpleBrowserFolderVM>().BrowserStructureToLibraryIconsDirectory();

            SavePMT2File(crc, imageDirectory);

            if (!wasInPmtStructureMode)
            {
                ActiveDocument.LogicalTreeVM.IsInPmtStructureMode = wasInPmtStructureMode;
            }

            return true;
        }

        /// <summary>
        /// Creates PMT2 source file
        /// </summary>
        /// <param name="crc">crc data</param>
        public void SavePMT2File(byte[] crc, DirectoryInfo iconsDirectoryPath = null)
        {
            // Checks run in order: configuration, metadata, structure, then tree view. The first
            // missing item logs an error line to the message window and returns before the dialog
            // opens or any file is created.
            var deviceConfiguration = ActiveDiVM.MasterVM.ModelAsLogicalDeviceM.DeviceConfiguration; ;

            // Only the "Modular200" entry of the device configuration is exported; it becomes the
            // Configuration.toc part.
            if (deviceConfiguration == null || deviceConfiguration["Modular200"] == null)
            {
                SafePlcApi.Current.Main.MessageWindow.AddDiLine("Device configuration is empty", AlneZo.SharedEnums.MessageKind.mkError);
                return;
            }
            byte[] cfg = deviceConfiguration["Modular200"];

            var pmtData = ActiveDiVM.MasterVM.GetPmtDataString();
            if (pmtData == null || string.IsNullOrEmpty(pmtData))
            {
                SafePlcApi.Current.Main.MessageWindow.AddDiLine("No data to export", AlneZo.SharedEnums.MessageKind.mkError);
                return;
            }

            var structure = SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.GetDocumentContentStream(fileStructure);
            if (structure == null)
            {
                SafePlcApi.Current.Main.MessageWindow.AddDiLine("Structure definition did not generate after compilation.", AlneZo.SharedEnums.MessageKind.mkError);
                return;
            }

            var treeView = ActiveDiVM.MasterVM.GetExportTreeView();
            if (string.IsNullOrEmpty(treeView))
            {
                SafePlcApi.Current.Main.MessageWindow.AddDiLine("Device did not contain export tree view configuration.", AlneZo.SharedEnums.MessageKind.mkError);
                return;
            }

            // A null path means the dialog closed without a choice, and the method returns without
            // writing or logging anything.
            string path = ((CompilationHelper)ActiveDiVM.Device.CompilationHelper).ShowFileDialogPMT(true);
            if (path == null)
            {
                return;
            }

            // FileMode.Create replaces an existing file at the chosen path.
            using (Package package = Package.Open(path, FileMode.Create))
            {
                if (crc != null)
                {
                    // crc files
                    Uri uri = PackUriHelper.CreatePartUri(new Uri(crcPath, UriKind.Relative));
                    PackagePart part = package.CreatePart(uri, "application/octet-stream");

                    part.GetStream().Write(crc, 0, crc.Length);
                }

                // icons
                if (iconsDirectoryPath != null)
                {
                    // The icon directory is deleted recursively in finally, so it is removed after
                    // copying even if reading a file or creating a part throws.
                    try
                    {
                        // Only top-level files are taken, because GetFiles is called without a
                        // search option. Each file keeps only its name under the Image folder, so
                        // a.png becomes the part Image\a.png.
                        var files = Directory.GetFiles(iconsDirectoryPath.FullName);
                        foreach (var file in files)
                        {
                            Uri uri = PackUriHelper.CreatePartUri(new Uri(imageDirectoryName + "\\" + Path.GetFileName(file), UriKind.Relative));
                            PackagePart part = package.CreatePart(uri, "application/octet-stream");

                            byte[] fileBytes = File.ReadAllBytes(file);
                            part.GetStream().Write(fileBytes, 0, fileBytes.Length);
                        }
                    }
                    finally
                    {
                        Directory.Delete(iconsDirectoryPath.FullName, true);
                    }
                }


                // CUSTOM VIEWS
                CreateCustomViews(package);

                // configuration file
                Uri uriConfig = PackUriHelper.CreatePartUri(new Uri(fileConfiguration, UriKind.Relative));
                PackagePart partConfig = package.CreatePart(uriConfig, "application/octet-stream");

                // The configuration bytes go through CopyStream from a fresh MemoryStream
                // positioned at 0.
                var cfgStream = new MemoryStream(cfg);
                CopyStream(cfgStream, partConfig.GetStream());

                // metadata
                Uri uriMeta = PackUriHelper.CreatePartUri(new Uri(fileWithMetaData, UriKind.Relative));
                PackagePart partMeta = package.CreatePart(uriMeta, "text/xml");

                // Encoding.Unicode.GetBytes gives UTF-16 little-endian bytes with no byte order
                // mark; the metadata and export tree view strings are both stored this way.
                var metaStream = new MemoryStream(Encoding.Unicode.GetBytes(pmtData));
                CopyStream(metaStream, partMeta.GetStream());

                // export view
                Uri uriExport = PackUriHelper.CreatePartUri(new Uri(fileWithExportTreeview, UriKind.Relative));
                PackagePart partExport = package.CreatePart(uriExport, "text/xml");

                var exportStream = new MemoryStream(Encoding.Unicode.GetBytes(treeView));
                CopyStream(exportStream, partExport.GetStream());

                // add structure
                Uri uriStructure = PackUriHelper.CreatePartUri(new Uri(fileStructure, UriKind.Relative));
                PackagePart partStructure = package.CreatePart(uriStructure, "text/xml");

                // The structure stream is copied from its current position, so only bytes after
                // that position reach the part.
                CopyStream(structure, partStructure.GetStream());


                // add library files
                CreateDeviceFiles(package);

                // add report files
                CreateReportFiles(package);

                // localization resources
                var locUris = GetLocalizationResourceUris();
                // Each file from the branding localization folder is added flat under
                // /Resources/Localization by its file name, as a text/plain part.
                foreach (var uri in locUris)
                {
                    var locResStream = new MemoryStream(File.ReadAllBytes(uri.LocalPath));
                    var locResFile = Path.GetFileName(uri.LocalPath);

                    Uri locResPartUri = PackUriHelper.CreatePartUri(new Uri(Path.Combine("/Resources/Localization", locResFile), UriKind.Relative));
                    var locResPackagePart = package.CreatePart(locResPartUri, "text/plain");

                    if (locResPackagePart == null)
                        throw new InvalidOperationException("Can't create package part");

                    CopyStream(locResStream, locResPackagePart.GetStream());

                    locResStream.Dispose();
                }

                package.Close();
            }
        }

        /// <summary>
        ///  mapping of properties with their associated view files
        /// </summary>
        private void CreateCustomViews(Package package)
        {
            // Selects elements that have at least one property marked for export, then adds the
            // master itself. Each element with a PropertyString "IDP_DESC_ViewFile" adds its view
            // file under Views\<LibraryId>.
            var associated = ActiveDiVM.MasterVM.GetExportablePmtProperties().Where(f => f.Value.Any(d => d.IsSelectedForExport)).Select(f => f.Key).ToList();
            associated.Add(ActiveDiVM.MasterVM);

            foreach (var element in associated)
            {
                var viewProperty = element.GetProperty("IDP_DESC_ViewFile") as PropertyString;
                if (viewProperty != null)
                {
                    CreateCustomViewsForElement(package, element.LibraryId, new List<string> { viewProperty.ValueString });
                }
            }
        }

        private void CreateCustomViewsForElement(Package package, string associatedObjectName, List<string> customViewPaths)
        {
            string rootFolderName = "Views";
            foreach (var customViewPath in customViewPaths)
            {
                string error = "";
                // A view is skipped silently when the library returns no stream or sets an error,
                // so a missing view file does not stop the export.
                Stream stream = SafePlcApi.Current.LibraryHandler.LibrarySystem.GetStream(customViewPath, ref error);
                if (stream != null && string.IsNullOrEmpty(error))
                {
                    Uri uri = PackUriHelper.CreatePartUri(new Uri(rootFolderName + "\\" + associatedObjectName + "\\" + Path.GetFileName(customViewPath), UriKind.Relative));
                    PackagePart part = package.CreatePart(uri, "application/octet-stream");
                    stream.CopyTo(part.GetStream());
                }
            }
        }


        /// <summary>
        /// Copies in 4096-byte chunks from the source's current position until Read returns 0.
        /// Neither stream is closed here.
        /// </summary>
        private void CopyStream(Stream source, Stream target)
        {
            const int bufSize = 0x1000;

            byte[] buf = new byte[bufSize];

            int bytesRead = 0;

            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
            {
                target.Write(buf, 0, bytesRead);
            }
        }

        private static IEnumerable<Uri> GetLocalizationResourceUris()
        {
            // A trailing backslash is added to the folder path. When the folder does not exist, no
            // localization parts are written.
            var dirPath = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(true, "Localization") + @"\";
            if (Directory.Exists(dirPath))
            {
                // Select is deferred, so the Uris are built only when SavePMT2File enumerates
                // them.
                return Directory.GetFiles(dirPath).Select(x => new Uri(x, UriKind.Absolute));
            }

            return Enumerable.Empty<Uri>();
        }

        private void CreateDeviceFiles(Package package)
        {
            // The dispatch file is copied as Library\Dispatch.xml only when a path is set; if the
            // file is missing, ReadAllBytes throws.
            if (!string.IsNullOrEmpty(ActiveDiVM.CurrentDispatchFile))
            {
                Uri uriDispatch = PackUriHelper.CreatePartUri(new Uri("Library\\Dispatch.xml", UriKind.Relative));
                PackagePart partDispatch = package.CreatePart(uriDispatch, "text/xml");

                var dispatchFile = File.ReadAllBytes(ActiveDiVM.CurrentDispatchFile);
                partDispatch.GetStream().Write(dispatchFile, 0, dispatchFile.Length);
            }

            // enums and dicts
            var error = "";
            // Both XML loads share one error variable and neither checks it; a null result just
            // leaves that part out. Loaded XML is stored as UTF-16 text from ToString.
            var resDicts = XmlExtension.LoadXmlWithVersionCheck(null, Path.Combine("Devices", "Connection", "DiDyn", "di_dyn_dicts.xml"), ref error, "Root");
            if (resDicts != null)
            {
                // export to a file
                Uri uriDicts = PackUriHelper.CreatePartUri(new Uri($"{libraryDirectoryName}\\di_dyn_dicts.xml", UriKind.Relative));
                PackagePart partDicts = package.CreatePart(uriDicts, "text/xml");

                var stream = new MemoryStream(Encoding.Unicode.GetBytes(resDicts.ToString()));
                CopyStream(stream, partDicts.GetStream());
            }

            var resEnums = XmlExtension.LoadXmlWithVersionCheck(null, Path.Combine("Devices", "Connection", "DiDyn", "di_dyn_enums.xml"), ref error, "Root");

            if (resEnums != null)
            {
                // export to a file
                Uri uriEnums = PackUriHelper.CreatePartUri(new Uri($"{libraryDirectoryName}\\di_dyn_enums.xml", UriKind.Relative));
                PackagePart partEnums = package.CreatePart(uriEnums, "text/xml");

                var stream = new MemoryStream(Encoding.Unicode.GetBytes(resEnums.ToString()));
                CopyStream(stream, partEnums.GetStream());
            }
        }

        private void CreateReportFiles(Package package)
        {
            if (!string.IsNullOrEmpty(ActiveDiVM.CurrentReportDir))
            {
                // Files in the report directory, including subfolders, are added under the Report
                // folder.
                IncludeDirectoryRecursively(package, ActiveDiVM.CurrentReportDir, reportDirectoryName);
            }
        }

        private void IncludeDirectoryRecursively(Package package, string sourceDirPath, string dstRelativePath = null)
        {
            var filesInSourceDir = Directory.GetFiles(sourceDirPath, "*.*", SearchOption.AllDirectories);
            foreach (var file in filesInSourceDir)
            {
                // The source prefix is removed to get a relative path. For example, source C:\R
                // and file C:\R\sub\x.txt give sub\x.txt, stored as Report\sub\x.txt.
                var fileRelativePath = file.Replace(sourceDirPath, string.Empty).TrimStart('\\');
                // Without dstRelativePath, the file lands at the package root under its relative
                // path.
                var partUriRelativePath = dstRelativePath != null ? dstRelativePath + @"\" + fileRelativePath : fileRelativePath;

                Uri uri = PackUriHelper.CreatePartUri(new Uri(partUriRelativePath, UriKind.Relative));
                PackagePart part = package.CreatePart(uri, "application/octet-stream");
                var fileBytes = File.ReadAllBytes(file);
                var stream = new MemoryStream(fileBytes);
                
                CopyStream(stream, part.GetStream());
            }
        }
    }

}
