/*
 * Imports either a .pak patch package or an EtherCAT XML configuration, chosen by the file's
 * extension. XML import opens a new document and attaches the parsed XML to it. It then drops a
 * library item for each Slave whose vendor id and product code match an entry read from the
 * Lorritor_import.xml device configuration. Package import loads the package and picks a profile
 * type from the .idf file it contains. Export.dat, plus CRC.dat for SDC, is then handed to
 * ProfileGeneratorClass, which writes the device definition files.
 */
namespace SafePLC.Core.Commands
{
    using System;
    using System.IO;

    using Microsoft.Win32;

    using AlneZo;

    using Xml = System.Xml;

    /// <summary>
    /// Import patch command.
    /// </summary>
    internal class ImportPatchCommand : IOCommand
    {
        /// <summary>
        /// Raw bytes read from the package in ImportPatch; they stay in these fields after the call
        /// returns.
        /// </summary>
        private byte[] CRCData;
        private byte[] ExportData;
        /// <summary>
        /// One entry from Lorritor_import.xml: the library id to drop, the vendor id and product
        /// code used for matching, and Master, which is true whenever the element carries a Master
        /// attribute, whatever its value.
        /// </summary>
        public struct LORRITOR_Import
        {
            public LORRITOR_Import(string _id, string _VendorId, string _ProductCode,bool _Master)
            {
                id = _id;
                VendorId = _VendorId;
                ProductCode = _ProductCode;
                Master = _Master;
            }

            public string id;
            public string VendorId;
            public string ProductCode;
            public bool Master;

        }

        /// <summary>
        /// The can execute.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            // Enabled only while a library system is loaded, since XML import drops library items
            // into the document.
            return SafePlcApi.Current.LibraryProvider.LibrarySystem != null;
        }

        /// <summary>
        /// The on execute.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        protected override bool OnExecute(object parameter)
        {
            string filename = (string)parameter;
            // A null parameter yields false; a parameter of any type other than string makes the
            // cast throw InvalidCastException.
            return !string.IsNullOrEmpty(filename) && this.Import(filename);
        }

        /// <summary>
        /// This is called to resolve the filename, when <see cref="BaseCommand.Execute"/> is called without the <see cref="BaseCommand.parameter"/> as string.
        /// </summary>
        /// <returns>filename or null.</returns>
        protected override string ShowFileDialog()
        {
            string filename = string.Empty;
            string initialDirectory = string.Empty;
            initialDirectory = AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath;

            // An empty directory lets the dialog choose its own starting folder.
            if (!Directory.Exists(initialDirectory))
            {
                initialDirectory = string.Empty;
            }

            string filter = SafePLCBase.Core.Utilities.Utils.GetImportPatchFilterString(false);

            OpenFileDialog dlg = new OpenFileDialog
            {
                Title = LocalizationMgr.GetString("IDS_Import_Patch", true),
                Filter = filter,
                InitialDirectory = initialDirectory,
                FileName = filename
            };

            if (dlg.ShowDialog() == false)
            {
                return null;
            }

            return dlg.FileName;
        }

        private bool Import(string filename)
        {
            // The extension is upper-cased, so ".pak" and ".Pak" both match; any other extension
            // returns false.
            switch (Path.GetExtension(filename).ToUpper())
            {
                case ".PAK":
                    return this.ImportPatch(filename);

                case ".XML":
                    return this.ImportXML(filename);
            }

            return false;
        }

        private bool ImportXML(string filename)
        {
            var xml = new Xml.XmlDocument();
            xml.Load(filename);

            // Only XML with an EtherCATConfig root holding a Config element is imported; otherwise
            // false is returned and no new document is created.
            if (xml["EtherCATConfig"] != null && xml["EtherCATConfig"]["Config"] != null)
            {
                // The new document must exist before the drops below so the library items land in
                // it.
                Commands.NewDocumentCommand.TryExecute();

                if (ActiveDocument != null)
                {
                    ActiveDocument.ModelAsDocumentM.Import = xml;
                }

                System.Collections.Generic.Dictionary<string, LORRITOR_Import> lorritor = new System.Collections.Generic.Dictionary<string, LORRITOR_Import>();
                string xmlpath = string.Empty;

                System.Xml.Linq.XElement doc = Core.Utilities.XmlExtension.LoadXmlWithVersionCheck(null, Path.Combine("Devices", "Configurations", "Lorritor_import.xml"), ref xmlpath, "Root");

                //save each child name and its attribute values into LORRITOR_import struct
                try
                {
                    // Keys are element names; any error, such as a missing Id, VendorId or
                    // ProductCode attribute, a duplicate name or a null doc, stops the loop, and
                    // the entries read so far are still used.
                    foreach (System.Xml.Linq.XElement item in doc.Elements())
                    {
                        if (item.Name != "ModuleIdent")
                        {
                            bool attr = false;
                            if (item.Attribute("Master") != null)
                            {
                                attr = true;
                            }
                            lorritor.Add(item.Name.ToString(), new LORRITOR_Import(item.Attribute("Id").Value.ToString(), item.Attribute("VendorId").Value.ToString(), item.Attribute("ProductCode").Value.ToString(),attr));
                        }
                    }
                }
                catch (Exception)
                {

                }

                //travers lorritor_import to add library master and slave
                foreach (Xml.XmlNode node in xml["EtherCATConfig"]["Config"].ChildNodes)
                {
                    // node["Info"] is the first child element named Info; slaves without both
                    // VendorId and ProductCode are skipped.
                    if (node.Name == "Slave" && node["Info"] != null && node["Info"]["VendorId"] != null && node["Info"]["ProductCode"] != null)
                    {
                        foreach (LORRITOR_Import item in lorritor.Values)
                        {
                            //check vendor id and product code
                            if ((item.ProductCode == node["Info"]["ProductCode"].InnerText) && (item.VendorId == node["Info"]["VendorId"].InnerText))
                            {
                                // Every matching entry causes its own drop, so a slave matching
                                // two entries drops two library items.
                                string param = "DropCommand;Effects=" + "Move" + ";LibraryId=" + item.id;
                                Commands.DropCommand.TryExecute(param);
                                Commands.RestructureCommand.TryExecute(null);
                            }
                        }
                    }
                }

                // A final restructure runs after all drops, even when nothing matched.
                Commands.RestructureCommand.TryExecute();

                return true;
            }

            return false;

        }

        /// <summary>
        /// Skips the extension switch in Import and always treats the file as a package; the result
        /// is discarded.
        /// </summary>
        public void OnExecute(string filename)
        {
            this.ImportPatch(filename);
        }

        private bool ImportPatch(string filename)
        {
            SimplePackage.Package package = new SimplePackage.Package();

            if (!File.Exists(filename))
            {
                DiMessageHelper.ShowMessage("No file detected !");
                return false;
            }
            // Only a return value of 1 counts as a loaded package; any other value returns false
            // without a message.
            int result = package.LoadPackage(filename, null);

            if (1 == result)
            {
                try
                {
                    string ProfileName = string.Empty;
                    string ProfileType = string.Empty;

                    // The checks run in order, so a package holding several .idf files takes the
                    // last match: SDU over SMX over SDC. For SDC the name is the .idf content
                    // decoded as UTF-16; otherwise it is the file name, e.g. "Line3.pak" gives
                    // "Line3".
                    if (package.FileNames().Contains("SDCProfile.idf"))
                    {
                        ProfileName = System.Text.Encoding.Unicode.GetString(package.GetFileContent("SDCProfile.idf"));
                        ProfileType = "SDC";
                    }
                    if (package.FileNames().Contains("SMXProfile.idf"))
                    {
                        ProfileName = Path.GetFileNameWithoutExtension(filename);
                        ProfileType = "SMXCompact";
                    }

                    if (package.FileNames().Contains("SDUProfile.idf"))
                    {
                        ProfileName = Path.GetFileNameWithoutExtension(filename);
                        ProfileType = "SDUCompact";
                    }
                    
                    // test package content
                    if (ProfileName != string.Empty)
                    {

                        ExportData = package.GetFileContent("Export.dat");
                        ProfileGeneratorClass pgc = new ProfileGeneratorClass();
                        pgc.Init(ProfileType);
                        pgc.languageID = 0;
                        pgc.LoadProfiles();
                        pgc.CRC_Table_Modular = null;
                        if (ProfileType == "SMXCompact")
                        {
                            pgc.GetExportDataSMXcompact(ExportData);
                            pgc.ExportSMXCompact(ProfileName, "Library\\DORNEZA\\Devices\\SMX 2xx Slaves\\SMX Compact\\def_SMX_Compact.xml");
                            pgc = new ProfileGeneratorClass();
                        }
                        if (ProfileType == "SDUCompact")
                        {
                            pgc.GetExportDataSMXcompact(ExportData);
                            pgc.ExportSMXCompact(ProfileName, "Library\\DORNEZA\\Devices\\SMX 2xx Slaves\\SDU Slave\\def_SDU_Slave.xml");
                            // An SDU profile is written to two library definition files from the
                            // same export data.
                            pgc.ExportSMXCompact(ProfileName, "Library\\IXSATO\\DCS\\Devices\\SDU-S Slave\\def_SDU_Slave.xml");
                            pgc = new ProfileGeneratorClass();
                        }
                        if (ProfileType == "SDC")
                        {
                            pgc.GetExportData(ExportData);
                            // CRC.dat is read only for SDC packages; the compact types use
                            // Export.dat alone.
                            CRCData = package.GetFileContent("CRC.dat");
                            pgc.GetCRCData(CRCData);
                            pgc.ExportSDC(ProfileName);
                            pgc = new ProfileGeneratorClass();
                        }

                    }
                }
                catch (Exception e)
                {
                    // Any exception shows two messages, a generic one followed by the exception
                    // text, and returns false.
                    DiMessageHelper.ShowMessage("Import Not Successful!");
                    DiMessageHelper.ShowMessage(e.Message);
                    return false;
                }
                return true;
            }

            return false;
        }
    }
}
