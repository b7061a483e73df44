/*
 * Opens a Windows Forms import window from an application command and turns the modules chosen in
 * it into library profiles linked to a slave device. CanExecute checks the base command and the
 * main view model, and OnExecute shows the form, which the PrilaVoer property builds lazily and
 * wires to the handlers. The import button handler either generates a new slave from templates or
 * takes an existing one. It then calls importModules to write profile folders and XML from
 * templates, and addProfileToSlave writes encoder combinations into the slave's definition text.
 * The form field is cleared when the form closes and after an import, so the next run builds a new
 * form with a freshly read slave list, while a static text cache keyed by device path is shared by
 * all instances.
 */
namespace SafePLC.Core.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using PrilaVo;
    using PrilaVo.Core;
    using MVVM.Model;
    using MVVM.ViewModel.Library;
    using Utilities;

    /// <summary>
    /// Implements the import LORRITOR command. This command opens the LORRITOR importer and adds
    /// the selected modules as profiles to the library.
    /// </summary>
    internal sealed class ImportLORRITORCommand : BaseCommand
    {
        /// <summary>
        /// the LORRITOR in WF
        /// </summary>
        private LORRITORForm prilaVoer;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportLORRITORCommand" /> class.
        /// </summary>
        public ImportLORRITORCommand()
        {
        }

        /// <inheritdoc />
        public override bool CanExecute(object parameter)
        {
            // The base check runs first; when it fails, the document state is not consulted at
            // all.
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            // Beyond the base rule, the command is only available while the main view model allows
            // the document to be changed.
            return MainVM.CanManipulateDocument;
        }

        /// <inheritdoc />
        protected override bool OnExecute(object parameter)
        {
            // Reading the property creates and wires the form on first use; BringToFront then
            // raises an already open window above the others.
            this.PrilaVoer.Show();
            this.PrilaVoer.BringToFront();          
            return true;
        }

        /// <summary>
        /// Builds the form once and caches it in the field. Closing the form or finishing an import
        /// sets the field back to null, so the next access builds a new form and reloads the slave
        /// list.
        /// </summary>
        private LORRITORForm PrilaVoer
        {
            get
            {
                if (this.prilaVoer == null)
                {
                    this.prilaVoer = new LORRITORForm(new LocalizationHelper());
                    // The order of the slave list matters: both slaveChanged and the import
                    // handler treat index 0 as the entry that creates a new slave from a module,
                    // and every other entry as an existing ComboboxItemSlave.
                    this.prilaVoer.SlavesComboBox.Items.AddRange(this.getAllSlaves());
                    if (this.prilaVoer.SlavesComboBox.Items.Count > 0)
                    {
                        // Index 0 is preselected when the list is not empty, so the form opens in
                        // the new-slave mode.
                        this.prilaVoer.SlavesComboBox.SelectedIndex = 0;
                    }

                    // Handlers are attached only inside the creation branch, so repeated
                    // executions never subscribe them twice on the same form.
                    this.prilaVoer.SlavesComboBox.SelectedIndexChanged += this.slaveChanged;
                    this.prilaVoer.ImportLORRITORButton.Click += this.importESIbutton_Click;
                    this.prilaVoer.FormClosing += LORRITORClosing;
                    this.prilaVoer.ErrorButton.Click += this.showError;
                }

                return this.prilaVoer;
            }
        }

        /// <summary>
        /// Creates a message with the errors that occurred in the LORRITOR file
        /// </summary>
        /// <param name="sender">ig</param>
        /// <param name="e">ig</param>
        public void showError(object sender, EventArgs e)
        {
            // The message key is taken from the ErrorButton's Tag, so the Tag must hold a non-null
            // value before the button is clicked, because ToString is called on it.
            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                LocalizationMgr.GetStringFormat(this.prilaVoer.ErrorButton.Tag.ToString()),
                            "IDS_Warning",
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Enables or disables the textbox for the new slave name
        /// </summary>
        /// <param name="sender">ig</param>
        /// <param name="e">ig</param>
        private void slaveChanged(object sender, EventArgs e)
        {
            // Index 0 is the new-slave entry, so only that entry shows the input for a new slave
            // name, and every other entry hides it.
            if (((ComboBox)sender).SelectedIndex == 0)
            {
                this.prilaVoer.changeVisibleNewName(true);
            }
            else
            {
                this.prilaVoer.changeVisibleNewName(false);
            }
        }

        /// <summary>
        /// Imports the LORRITOR to import the modules
        /// </summary>
        /// <param name="sender">ig</param>
        /// <param name="e">ig</param>
        private void importESIbutton_Click(object sender, EventArgs e)
        {
            // Passed by ref through importModules, which appends the text of any problem reported
            // by template loading or file writing.
            string error = string.Empty;

            // Disabled before the work starts, so the import cannot be started a second time from
            // the same form.
            this.prilaVoer.ImportLORRITORButton.Enabled = false;
            List<Module> selectedModules = this.prilaVoer.selectedModules();

            LibraryLogicalDevice libraryObject;
            // Entry 0 means a new slave: a module and a non-empty name are required, and each
            // missing value shows a warning and returns before any file is written.
            if (this.prilaVoer.SlavesComboBox.SelectedIndex == 0)
            {
                if (this.prilaVoer.SlaveModule == null)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                    LocalizationMgr.GetStringFormat("IDS_Please_Select_Device"),
                                "IDS_Warning",
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                    return;
                }

                if (this.prilaVoer.newSlaveName.Length == 0)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                    LocalizationMgr.GetStringFormat("IDS_Please_Set_Name"),
                               "IDS_Warning",
                               MessageBoxButton.OK,
                               MessageBoxImage.Exclamation);
                    return;
                }

                // Writes the new slave's folders and definition files from the slave template and
                // returns the loaded device that receives the profiles.
                libraryObject = this.generateSlaveFormTemplate(this.prilaVoer.SlaveModule, this.prilaVoer.newSlaveName);
            }
            else
            {
                // Every entry other than 0 is expected to be a ComboboxItemSlave; its view model's
                // library object is cast to LibraryLogicalDevice, and the cast throws if it is
                // another type.
                ComboboxItemSlave i = (ComboboxItemSlave)this.prilaVoer.SlavesComboBox.SelectedItem;
                libraryObject = (LibraryLogicalDevice)i.Value.LibObject;
            }

            // Any error text collected by the import is shown first. The library is saved and a
            // new document is opened before the form closes.
            this.importModules(libraryObject, selectedModules, false, ref error);
            // The collected error text is shown as it stands, without passing through the
            // localization lookup used for the other messages.
            if (!string.IsNullOrEmpty(error))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                                error,
                                "IDS_Warning",
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
            }

            // The library is saved even when errors were reported, so whatever was written before
            // an error is kept.
            SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();
            Commands.NewDocumentCommand.Execute(null);
            this.prilaVoer.Close();
            // Close already raises FormClosing, whose handler clears the field; the assignment
            // here clears it as well.
            this.prilaVoer = null;
        }

        /// <summary>
        /// Imports all selected modules from the LORRITOR file to the library
        /// </summary>
        /// <param name="Slave">the slave 'Object'</param>
        /// <param name="modules">all selected modules</param>
        /// <param name="isAutomatic">search for existing 'functional' profile from automatic import</param>
        /// <param name="error">error return</param>
        public void importModules(LibraryLogicalDevice Slave, List<Module> modules, bool isAutomatic, ref string error)
        {
            // Nothing is imported for a null slave or one that can act as master, so profiles are
            // only linked to slave-only devices.
            if (Slave == null || Slave.CanBeMasterDevice())
            {
                return;
            }

            // Folder whose files are copied and patched for each new profile.
            string templateProfilePath = PropertiesProvider.ProfilesLibraryPath + "\\" + "Template Profile";

            // Names of the profiles already in the library; each new profile's display name is
            // added as it is created.
            List<string> profileNameList = SafePlcApi.Current.LibraryProvider.LibrarySystem.getExistingProfiles(PropertiesProvider.ProfilesLibraryPath);
            // CRC keys handled in this batch, both new and already existing; the two dictionaries
            // map each key to the module's ident and revision for addProfileToSlave.
            List<string> existingProfilesCRC = new List<string>();
            Dictionary<string, string> existingProfilesCRCModuleIdent = new Dictionary<string, string>();
            Dictionary<string, string> existingProfilesCRCRevision = new Dictionary<string, string>();

            List<string> freeProfileNamesCRC = new List<string>();

            XElement xmlRoot = null;
            foreach (Module m in modules)
            {
                xmlRoot = m.XmlModule;
                // Display name is the module name with "/" turned into "-" plus the CRC in
                // brackets, so a module "Drive/A" with Crc32 "#x1A2B" becomes "Drive-A (#x1A2B)".
                string profileName = this.getFreeProfileName(profileNameList, xmlRoot.Element("Name").Value.Replace("/", "-") + " (" + xmlRoot.Attribute("Crc32").Value + ")");
                string profileNameUnderscore = profileName.Replace(" ", "_");

                // The CRC without its "#x" prefix is the profile key; "#x1A2B" becomes "1A2B", and
                // library ids are built as "IDE_" plus this key.
                string profileNameCRC = this.getFreeProfileName(profileNameList, xmlRoot.Attribute("Crc32").Value.Replace("#x", string.Empty));

                // The folder is named after the CRC key and gets a numeric suffix when a folder of
                // that name already exists.
                string profileFolderName = this.getFreeFolderName(PropertiesProvider.ProfilesLibraryPath, profileNameCRC);

                // A profile counts as existing when its key was already seen in this batch or the
                // library already holds the id "IDE_" plus the key; no files are written for it,
                // and the existing profile is only linked to the slave.
                if (existingProfilesCRC.Contains(profileNameCRC) || SafePlcApi.Current.LibraryProvider.LibrarySystem.LibDictionary.Keys.Contains("IDE_" + profileNameCRC))
                {
                    //profile already exists
                    LibraryObject alreadyExistingLibraryObject;

                    // Manual imports warn the user with the existing profile's display name;
                    // automatic imports skip the message and only link the profile.
                    if (!isAutomatic)
                    {
                        SafePlcApi.Current.LibraryProvider.LibrarySystem.LibDictionary.TryGetValue("IDE_" + profileNameCRC, out alreadyExistingLibraryObject);

                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                                     LocalizationMgr.GetStringFormat("IDS_Profile_Cannot_Create", profileName, alreadyExistingLibraryObject.DisplayName),
                                     "IDS_Warning",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Exclamation);
                    }

                    // The same CRC may occur twice in one batch; the later module's values are kept.
                    existingProfilesCRCModuleIdent[profileNameCRC] = m.ModuleIdent;
                    existingProfilesCRCRevision[profileNameCRC] = m.Revision;
                    // Added even when the key is already present, so the final list can hold the
                    // same key more than once.
                    existingProfilesCRC.Add(profileNameCRC);

                    // This single profile is linked to the slave at once; the whole batch list is
                    // linked again at the end.
                    addProfileToSlave(Slave, new List<string> { profileNameCRC }, null, existingProfilesCRCModuleIdent, existingProfilesCRCRevision);
                }
                else
                {
                    // A new profile is registered in the batch list and both maps before its files
                    // exist, so the final addProfileToSlave call links it too.
                    existingProfilesCRC.Add(profileNameCRC);
                    existingProfilesCRCModuleIdent.Add(profileNameCRC, m.ModuleIdent);
                    existingProfilesCRCRevision.Add(profileNameCRC, m.Revision);

                    string folderPath = PropertiesProvider.ProfilesLibraryPath + "\\" + profileFolderName;

                    SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(folderPath);

                    profileNameList.Add(profileName);

                    // create functional profile
                    string functionalProfilePath = folderPath + "\\" + profileFolderName + " - Functional";

                    // The functional profile sits in its own subfolder inside the profile folder
                    // and is built from the functional template.
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(functionalProfilePath);
                    XElement funcProfileXML = XmlExtension.LoadXmlWithVersionCheck(null, templateProfilePath + "\\Template Profile - Functional\\def_Template_Profile - Functional.xml", ref error, "Root");

                    // remove adding this file into xml
                    funcProfileXML.Attribute("FilePathForXmlLine").Remove();

                    // The functional part gets the id "IDE_<key>_Functional", for example
                    // "IDE_1A2B_Functional", and shares the display name of the main profile.
                    funcProfileXML.Element("VisualItem").SetAttributeValue("Id", "IDE_" + profileNameCRC + "_Functional");
                    funcProfileXML.Element("VisualItem").SetAttributeValue("DisplayName", profileName);

                    // RxPdo
                    XElement funcPRxPdo = funcProfileXML.Element("VisualItem").Element("Children").Element("ChildrenArray");
                    // The first ChildrenArray under Children holds the RxPdo entries; its Number
                    // attribute is set to the count the module computes for it.
                    int c = m.getCountEntryInRxPdo(funcPRxPdo);
                    funcPRxPdo.SetAttributeValue("Number", c);

                    // TxPdo
                    XElement funcPTxPdo = funcProfileXML.Element("VisualItem").Element("Children").Elements().Last();
                    // The last child of Children is taken as the TxPdo array. This must run before
                    // the axis child is added below, because that child would otherwise become the
                    // last element.
                    int d = m.getCountEntryInTxPdo(funcPTxPdo);
                    funcPTxPdo.SetAttributeValue("Number", d);

                    // check if commingFromProfileImporter
                    if (this.prilaVoer != null)
                    {
                        // check checkbox
                        if (this.prilaVoer.IsSetSpeedOrPosition)
                        {
                            // The axis child is added only when the import runs from the open form
                            // with its speed or position option set; calls without a form skip it.
                            funcProfileXML.Element("VisualItem").Element("Children").Add(this.idchAxisChild());
                        }
                    }

                    SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(functionalProfilePath + "\\def_" + profileFolderName + " - Functional.xml", funcProfileXML.ToString(), ref error);

                    // add the code.xml file
                    XElement funcCodeXml = XmlExtension.LoadXmlWithVersionCheck(null, templateProfilePath + "\\code.xml", ref error, "Root");

                    funcCodeXml.Attribute("FilePathForXmlLine").Remove();
                    // Input code goes inside the template's Code element, while the output code is
                    // appended directly to the root of code.xml.
                    funcCodeXml.Element("PropertyString").Element("DefaultValue").Element("Code").Add(m.getCodeInputs());
                    funcCodeXml.Add(m.getCodeOutputs());
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(folderPath + "\\code.xml", funcCodeXml.ToString(), ref error);

                    XElement templateProDef = XmlExtension.LoadXmlWithVersionCheck(null, templateProfilePath + "\\def_Template_Profile.xml", ref error, "Root");

                    //// remove adding this file into xml
                    templateProDef.Attribute("FilePathForXmlLine").Remove();
                    templateProDef.Element("LogicalElement").SetAttributeValue("Id", "IDE_" + profileNameCRC);
                    templateProDef.Element("LogicalElement").SetAttributeValue("moduleIdent", m.ModuleIdent);
                    templateProDef.Element("LogicalElement").SetAttributeValue("eCatRevision", m.Revision);
                    templateProDef.Element("LogicalElement").SetAttributeValue("DisplayName", profileName);

                    // The module's properties are inserted after the sixth child of Properties, so
                    // the template must have at least six children there or the index throws.
                    templateProDef.Element("LogicalElement").Element("Properties").Elements().ToArray()[5].AddAfterSelf(m.getDefProperties());
                    templateProDef.Element("LogicalElement").Element("Properties").Element("PropertyGrid").Add(m.getDefPropertyGrid());
                    templateProDef.Element("LogicalElement").Element("Configurations").Element("Configuration").Element("Code").Add(m.getDefCode());

                    SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(folderPath + "\\def_" + profileFolderName + ".xml", templateProDef.ToString(), ref error);
                    SafePlcApi.Current.LibraryProvider.LibrarySystem.CopyFile(templateProfilePath + "\\" + "Profile.png", folderPath + "\\" + "Profile.png");
                    freeProfileNamesCRC.Add(profileNameUnderscore);

                    // The main profile is loaded first because the object it returns becomes the
                    // parent passed when the functional profile is loaded on the next line.
                    LibraryObject profileLibraryObject = SafePlcApi.Current.LibraryProvider.LibrarySystem.LoadProfile(templateProDef, folderPath + "\\def_" + profileFolderName + ".xml", null, true, ref error);

                    SafePlcApi.Current.LibraryProvider.LibrarySystem.LoadProfile(funcProfileXML, functionalProfilePath + "\\def_" + profileFolderName + " - Functional.xml", profileLibraryObject, true, ref error);
                }
            }

            // Links every key of the batch, new and existing, to the slave in one call, using the
            // ident and revision maps filled above.
            addProfileToSlave(Slave, existingProfilesCRC, null, existingProfilesCRCModuleIdent, existingProfilesCRCRevision);
        }

        /// <summary>
        /// Builds a Child element that places the axis functional library object at the relative
        /// position (0.5, 1.09) inside the functional profile.
        /// </summary>
        private XElement idchAxisChild()
        {
            XElement child = new XElement("Child");
            child.SetAttributeValue("Id", "IDCH_Axis1");
            child.SetAttributeValue("LibraryObjectId", "IDE_TR_Profile_Axis_functional");

            XElement position = new XElement("Position");
            position.SetAttributeValue("RelativeX", "0.5");
            position.SetAttributeValue("RelativeY", "1.09");
            child.Add(position);

            return child;
        }

        /// <summary>
        /// Creates a new slave device from the slave template: a device folder with Network,
        /// Terminal and Wiring subfolders, patched definition XML, an image, and an entry in
        /// library_structure.xml. It returns the device loaded from the patched XML.
        /// </summary>
        private LibraryLogicalDevice generateSlaveFormTemplate(Module module, string newSlaveName)
        {
            string slaveFolder = "DORNEZA\\Devices\\SMX 2xx Slaves";
            string templateSlaveFolderName = slaveFolder + "\\" + "Template Slave";

            // Only "/" is changed for the display name; the folder name below is cleaned further.
            string slaveName = newSlaveName.Replace("/", "-");

            // Spaces, slashes, backslashes, colons and the characters * ? " < > | ' all become
            // "_", so "My Slave:1" turns into "My_Slave_1".
            string name = System.Text.RegularExpressions.Regex.Replace(slaveName, @"[ /\\:*?""<>|']", "_");
            string folderName = this.getFreeFolderName(slaveFolder, name.Replace(@"\", "_"));

            string error = string.Empty;
            // The current tick count is the unique part of all four ids, for example
            // "ID_Dev_<ticks>_Slave_Network".
            long actualTime = DateTime.Now.Ticks;
            string id = actualTime.ToString();

            string destinationPath = slaveFolder + "\\" + folderName;
            string networkPath = destinationPath + "\\" + folderName + " - Network";
            string terminalPath = destinationPath + "\\" + folderName + " - Terminal";
            string wiringPath = destinationPath + "\\" + folderName + " - Wiring";

            // All four folders are created before any file is written into them.
            SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(destinationPath);
            SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(networkPath);
            SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(terminalPath);
            SafePlcApi.Current.LibraryProvider.LibrarySystem.CreateDirectory(wiringPath);

            //// RESOURCES
            XElement xmlRoot = XmlExtension.LoadXmlWithVersionCheck(null, templateSlaveFolderName + "\\Template Slave - Network" + "\\def_Template_Slave_network.xml", ref error, "Root");

            // Each template must carry a FilePathForXmlLine attribute, because Remove is called on
            // it without a null check; the same holds for the other three templates below.
            xmlRoot.Attribute("FilePathForXmlLine").Remove();
            xmlRoot.Element("VisualItem").SetAttributeValue("Id", "ID_Dev_" + id + "_Slave_Network");
            xmlRoot.Element("VisualItem").SetAttributeValue("DisplayName", slaveName);
            SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(destinationPath + "\\" + folderName + " - Network" + "\\def_" + folderName + "_network.xml", xmlRoot.ToString(), ref error);

            XElement xmlRootTerminal = XmlExtension.LoadXmlWithVersionCheck(null, templateSlaveFolderName + "\\Template Slave - Terminal" + "\\def_Template_Slave_terminal.xml", ref error, "Root");

            xmlRootTerminal.Attribute("FilePathForXmlLine").Remove();
            xmlRootTerminal.Element("VisualItem").SetAttributeValue("Id", "ID_Dev_" + id + "_Slave_Terminal");
            xmlRootTerminal.Element("VisualItem").SetAttributeValue("DisplayName", slaveName);
            SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(destinationPath + "\\" + folderName + " - Terminal" + "\\def_" + folderName + "_terminal.xml", xmlRootTerminal.ToString(), ref error);

            XElement xmlRootWiring = XmlExtension.LoadXmlWithVersionCheck(null, templateSlaveFolderName + "\\Template Slave - Wiring" + "\\def_Template_Slave_wiring.xml", ref error, "Root");

            xmlRootWiring.Attribute("FilePathForXmlLine").Remove();
            xmlRootWiring.Element("VisualItem").SetAttributeValue("Id", "ID_Dev_" + id + "_Slave_Wiring");
            xmlRootWiring.Element("VisualItem").SetAttributeValue("DisplayName", slaveName);
            SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(destinationPath + "\\" + folderName + " - Wiring" + "\\def_" + folderName + "_wiring.xml", xmlRootWiring.ToString(), ref error);

            // DEVICE
            XElement xmlRootDefJPG = XmlExtension.LoadXmlWithVersionCheck(null, templateSlaveFolderName + "\\def_Template_Slave.xml", ref error, "Root");

            // remove adding this file into "xmlRootDefJPG"
            xmlRootDefJPG.Attribute("FilePathForXmlLine").Remove();
            xmlRootDefJPG.Element("LogicalDevice").SetAttributeValue("Id", "ID_Dev_" + id + "_Slave");
            xmlRootDefJPG.Element("LogicalDevice").SetAttributeValue("DisplayName", slaveName);

            // Only the PropertyInt whose Id is IDP_Appparalength gets the module's value; all
            // other integer properties keep their template defaults.
            foreach (var wi in xmlRootDefJPG.Element("LogicalDevice").Element("Properties").Elements("PropertyInt"))
            {
                if (wi.Attribute("Id").Value.Equals("IDP_Appparalength"))
                {
                    wi.Element("DefaultValue").SetValue(module.Appparalength);
                }
            }

            // Each of these loops scans every WriteInt in the first Configuration's Code and sets
            // the value when its Path matches exactly; a path missing from the template leaves the
            // template unchanged.
            foreach (var wi in xmlRootDefJPG.Element("LogicalDevice").Element("Configurations").Element("Configuration").Element("Code").Elements("WriteInt"))
            {
                if (wi.Attribute("Path").Value.Equals("ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4020].DATA[0].LINKTABLE_Typ.MACAdresse"))
                {
                    wi.SetValue(module.MACAdresse);
                }
            }

            foreach (var wi in xmlRootDefJPG.Element("LogicalDevice").Element("Configurations").Element("Configuration").Element("Code").Elements("WriteInt"))
            {
                if (wi.Attribute("Path").Value.Equals("ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.LengthIn"))
                {
                    wi.SetValue(module.LengthIn);
                }
            }

            foreach (var wi in xmlRootDefJPG.Element("LogicalDevice").Element("Configurations").Element("Configuration").Element("Code").Elements("WriteInt"))
            {
                if (wi.Attribute("Path").Value.Equals("ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.LengthOut"))
                {
                    wi.SetValue(module.LengthOut);
                }
            }

            foreach (var wi in xmlRootDefJPG.Element("LogicalDevice").Element("Configurations").Element("Configuration").Element("Code").Elements("WriteInt"))
            {
                // The input data length is written both to the descriptor's LengthIn and to the
                // first PAE_Def entry's Len, and the output length likewise to LengthOut and
                // PAA_Def below.
                if (wi.Attribute("Path").Value.Equals("ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAE_Def[0].Len"))
                {
                    wi.SetValue(module.LengthIn);
                }
            }

            foreach (var wi in xmlRootDefJPG.Element("LogicalDevice").Element("Configurations").Element("Configuration").Element("Code").Elements("WriteInt"))
            {
                if (wi.Attribute("Path").Value.Equals("ENTRY[{_RealIndex}].DATA[0].ENTRY[0x4040].DATA[0].FSoE_Typ.P_Des.PAA_Def[0].Len"))
                {
                    wi.SetValue(module.LengthOut);
                }
            }

            SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(destinationPath + "\\def_" + folderName + ".xml", xmlRootDefJPG.ToString(), ref error);
            SafePlcApi.Current.LibraryProvider.LibrarySystem.CopyFile(templateSlaveFolderName + "\\" + "Template_Slave.jpg", destinationPath + "\\" + "Template_Slave.jpg");

            // Adding this device in the "library_structure.xml":
            XElement libraryStructure = XmlExtension.LoadXmlWithVersionCheck(null, "library_structure.xml", ref error, "LibraryStructures");

            // Descends from the Structure named "Slave Devices" to the IDS_Slave_Device folder and
            // then to the IDS_Axis_Slave_Device folder, appending one Item with Import set and the
            // device id as its text. If the path is absent nothing is added, and each matching
            // folder gets its own Item.
            foreach (XElement system in libraryStructure.Elements("Structure"))
            {
                if (system.Attribute("Name").Value.Equals("Slave Devices"))
                {
                    foreach (XElement slaveDevicesOrOther in system.Elements("Folder"))
                    {
                        if (slaveDevicesOrOther.Attribute("DisplayName").Value.Equals("IDS_Slave_Device"))
                        {
                            foreach (var axisOrSafety in slaveDevicesOrOther.Elements("Folder"))
                            {
                                if (axisOrSafety.Attribute("DisplayName").Value.Equals("IDS_Axis_Slave_Device"))
                                {
                                    XElement newLibraryObject = new XElement("Item");
                                    newLibraryObject.SetAttributeValue("Import", true);
                                    newLibraryObject.Value = "ID_Dev_" + id + "_Slave";
                                    axisOrSafety.Add(newLibraryObject);
                                }
                            }
                        }
                    }
                }
            }

            // The structure file is written back and reloaded before the slave itself is loaded.
            SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile("library_structure.xml", libraryStructure.ToString(), ref error);
            SafePlcApi.Current.LibraryProvider.LibrarySystem.loadStructure();

            // The slave is loaded from the patched XML already in memory, with the path of the
            // file written above, and cast to a logical device.
            return (LibraryLogicalDevice)SafePlcApi.Current.LibraryProvider.LibrarySystem.LoadSlave(xmlRootDefJPG, destinationPath + "\\def_" + folderName + ".xml", null, ref error);
        }

        /// <summary>
        /// Device path mapped to the definition text written by the first addProfileToSlave call
        /// for that path; later updates are not stored.
        /// </summary>
        private static Dictionary<string, string> filesText = new Dictionary<string, string>();
        /// <summary>
        /// Builds encoder combinations for the given profile keys from the slave's definition text,
        /// writes the updated text back to the device file, and parses the new combinations into
        /// the slave object. The two optional maps supply module ident and revision per key.
        /// </summary>
        internal static void addProfileToSlave(LibraryLogicalDevice slaveLibObj, List<string> freeProfileNamesCRC, Dictionary<string, IEnumerable<Tuple<string, string>>> propertiesMap, Dictionary<string, string> existingProfilesCRCandModuleIdent = null, Dictionary<string, string> existingProfilesCRCandRevision = null)
        {
            string devPath = slaveLibObj.Path;

            string text = SafePlcApi.Current.LibraryProvider.LibrarySystem.GetText(devPath);
            // When the library returns no text for the path, the cached text from an earlier call
            // is used instead.
            if (text == null && filesText.ContainsKey(devPath))
            {
                text = filesText[devPath];
            }

            // With neither library text nor cached text, nothing is written.
            if (text == null)
            {
                return;
            }

            // encoderCombination
            string combinations = SafePlcApi.Current.LibraryProvider.GetCombinationsForSlave(freeProfileNamesCRC, text, existingProfilesCRCandModuleIdent, existingProfilesCRCandRevision, propertiesMap);

            string error = string.Empty;

            // The combinations string replaces the last closing EncoderCombinations tag, so it
            // must end with that tag itself for the file to stay well formed.
            string newText = addEncoderCombinations(text, "</EncoderCombinations>", combinations);

            // Only the first text written for a path is cached; an existing entry is left as it
            // is.
            if (!filesText.ContainsKey(devPath))
            {
                filesText.Add(devPath, newText);
            }

            SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(devPath, newText, ref error);
            // Wraps the new combinations in an opening Axis 1 tag so they parse as one element;
            // this relies on the combinations string ending with the closing tag.
            XmlExtension.ParseEncoderCombinations(XElement.Parse("<EncoderCombinations Axis=\"1\">" + combinations), slaveLibObj, null, devPath, ref error);
        }

        /// <summary>
        /// Returns the text unchanged when the Axis 1 property already exists. Otherwise it adds
        /// "ProfileBlock," at the start of every AllowedChildrenLogTypes value, inserts the Profile
        /// enum property before the last &lt;PropertyGrid&gt;, and adds the profiles category after
        /// every &lt;/Category&gt;.
        /// </summary>
        private static string addPropertyGrid(string text)
        {
            if (text.Contains("ENCODER_COMBINATIONS_AXIS_1"))
            {
                return text;
            }

            text = text.Replace("AllowedChildrenLogTypes=\"", "AllowedChildrenLogTypes=\"ProfileBlock,");
            text = ReplaceLastOccurrence(text, "<PropertyGrid>", "<PropertyEnumDynamic Id=\"ENCODER_COMBINATIONS_AXIS_1\" DisplayName=\"Profile\">\n\t\t<ListedValues>\n\t\t  <Value DisplayName=\"IDS_None\">None</Value>\n\t\t</ListedValues>\n\t\t<DefaultValue>None</DefaultValue>\n\t  </PropertyEnumDynamic>\n\t  <PropertyGrid>");
            text = text.Replace("</Category>", "</Category>\n\t\t<Category Id=\"IDC_Encoder_Combination\" DisplayName=\"IDS_Profiles\" ExpandedByDefault=\"True\">\n\t\t  <Property>ENCODER_COMBINATIONS_AXIS_1</Property>\n\t\t</Category>");

            return text;
        }

        /// <summary>
        /// When Find does not occur, it retries with the last &lt;/Properties&gt; tag and a
        /// replacement that opens a new Axis 1 EncoderCombinations element right after it, followed
        /// by the given text.
        /// </summary>
        private static string addEncoderCombinations(string Source, string Find, string Replace)
        {
            if (Source.LastIndexOf(Find) == -1)
            {
                return addEncoderCombinations(Source, "</Properties>", "</Properties>\n\t<EncoderCombinations Axis=\"1\">\n\t" + Replace);
            }
            else
            {
                return ReplaceLastOccurrence(Source, Find, Replace);
            }
        }

        /// <summary>
        /// Replaces only the last occurrence of Find and returns Source unchanged when it is
        /// absent; for example, "a-b-c" with "-" and "+" gives "a-b+c".
        /// </summary>
        private static string ReplaceLastOccurrence(string Source, string Find, string Replace)
        {
            int place = Source.LastIndexOf(Find);

            if (place == -1)
            {
                return Source;
            }

            return Source.Remove(place, Find.Length).Insert(place, Replace);
        }

        /// <summary>
        /// Returns moduleName exactly as given, so the names list has no effect on the result.
        /// </summary>
        private string getFreeProfileName(List<string> namesList, string moduleName)
        {
            return moduleName;
        }

        /// <summary>
        /// Appends or raises a numeric suffix until no folder of that name exists. If "Name" exists
        /// it has a single part, so i stays 0 and "Name 0" is tried; if that exists, its last part
        /// "0" parses, so "Name 1" follows. A taken "My Name" has a non-numeric last part and
        /// becomes "My Name 2".
        /// </summary>
        private string getFreeFolderName(string slaveFolder, string folderName)
        {
            if (SafePlcApi.Current.LibraryProvider.LibrarySystem.DirectoryExists(slaveFolder + "\\" + folderName))
            {
                string[] folderNameSplit = folderName.Split(' ');

                int i = 0;
                if (folderNameSplit.Count() >= 2)
                {
                    if (int.TryParse(folderNameSplit[folderNameSplit.Count() - 1], out i))
                    {
                        i++;
                        folderName = string.Join(" ", folderNameSplit.Take(folderNameSplit.Count() - 1));
                    }
                    else
                    {
                        i = 2;
                    }
                }

                return this.getFreeFolderName(slaveFolder, folderName.Trim() + " " + i);
            }

            return folderName;
        }

        /// <summary>
        /// Returns all slaves in an array for the combobox
        /// </summary>
        /// <returns>an array with all slaves</returns>
        private Object[] getAllSlaves()
        {
            // The slave list comes from the library view model and is turned into an object array
            // because ComboBox item collections take objects.
            var s = SafePlcApi.Current.MainVM.LibraryVM.getAllSlaves();

            return s.ToArray();
        }

        /// <summary>
        /// if lorritor window closed, set the prilaVoer to null
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void LORRITORClosing(object sender, FormClosingEventArgs e)
        {
            // Clearing the field on close makes the next execution build a new form and read the
            // slave list again.
            this.prilaVoer = null;
        }

        /// <summary>
        /// Class for the Slaves combobox. Implements a own ToString method.
        /// </summary>
        public class ComboboxItemSlave
        {
            /// <summary>
            /// Gets or sets the text.
            /// </summary>
            public string Text
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the value.
            /// </summary>
            public LibraryObjectVM Value
            {
                get;
                set;
            }

            /// <summary>
            /// own toString
            /// </summary>
            /// <returns>The text of the object</returns>
            public override string ToString()
            {
                // The combo box shows each item through ToString, so this text is what the user
                // sees, while Value carries the view model whose library object the import uses.
                return this.Text;
            }
        }
    }
}
