/*
 * Saves the loaded project to disk, either as one package file (.pmt) or as loose files with a
 * shared base name beside a .PeXml file, and provides small helpers to load and save raw byte
 * files, fill report settings and find report paths. SaveProject branches on Config.FormCase to
 * prepare the PeXML document, the configuration bytes and a CRC table buffer, then picks a
 * container and password from the export dialog and writes every available block under the same
 * base name. After a successful write it copies Cfg into BakCfg and clears DataIsDirty; a later
 * plain Save compares against that state. The nested Parameter class holds one configuration
 * field's properties, builds its PMT path string from its parent element and turns itself into a
 * Parameter XML node.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.ComponentModel;
using System.Xml;
using System.Windows;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO.Compression;
using System.Globalization;

using Diagnosis;
using ConnectionClassLibrary;
using Scope;

using TocExtractor;
using LibSMXReport;
using SimplePackage;

using AlneZo;

namespace SMXDeviceInterface
{
    public partial class DataClass : IDisposable
    {
        #region Public methods
        /// <summary>
        /// a function to save the project, depending on the case of use, the files that will be saved are set.
        /// </summary>
        public bool SaveProject(out string error_message, bool warn = true, bool Saveas = false, bool ForcedToSave = false)
        {
            // These Config values are only starting defaults: the PMT and Export/SafePMT branches
            // overwrite all three from the export dialog's controls, so Config decides the
            // container and password only when FormCase is neither of those.
            bool pkgcontainer = Config.PackageContainer;
            bool epcontainer = Config.PassProtect;
            string epassword = Config.password;

            // Callers get an empty message on every successful path, including the early
            // "unchanged" return below.
            error_message = "";
            // CrcBuf stays null unless an original CRC table exists for the current device type;
            // while it is null, no .CRC or .CRCM entry is written in either the package or the
            // folder path.
            byte[] CrcBuf = null;

            #region PMT case
            // PMT case: needs a loaded configuration, rebuilds the PeXML, optionally asks for
            // export options and a file name, skips unchanged data on a plain Save, and writes
            // fresh CRC data into the configuration before anything is saved.
            if (Config.FormCase == Config.ShowingCase.PMT)
            {
                #region check if there is a configuration loaded
                // This check runs before any dialog; the message is returned through error_message
                // even when warn is false.
                if (!MyParentClass.IsConfigLoaded)
                {
                    error_message = FastTranslate.Translate("No Project loaded !", MyParentClass.languageID);
                    if (warn)
                        DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                #endregion
                // The PeXML is rebuilt before the dialogs, so it has already been regenerated even
                // if the user cancels Save As afterwards.
                ReBuildPEXML(false);
                Device.Exp.LanguageID = MyParentClass.languageID;
                Device.Exp.Okbutton.Text = FastTranslate.Translate("Save", MyParentClass.languageID);
                // The export dialog appears only for Save As; on a plain Save its controls keep
                // their last state, and the lines below still read them.
                if (Saveas)
                {
                    Device.Exp.ShowDialog();
                    if (Device.Exp.DialogResult == DialogResult.Cancel)
                    {
                        error_message = FastTranslate.Translate("Save Canceled !", MyParentClass.languageID);
                        return false;
                    }
                }
                // These three dialog values replace the Config defaults and decide the
                // package-versus-folder path and the password used for the whole save.
                pkgcontainer = Device.Exp.PCradioButton.Checked;
                epcontainer = Device.Exp.EPcheckBox.Checked;
                epassword = Device.Exp.PasstextBox.Text;
                // This warning is informational: the save goes on, and it is shown even when warn
                // is false. The password hash file is added only in the package path.
                if (!pkgcontainer && MyParentClass.IsValuesLocked)
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("Warning! The lock values functionality will be activated only when using file container.", MyParentClass.languageID), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                if (Saveas)
                {
                    //Show SaveDialog
                    SaveFileDialog savef = new SaveFileDialog();
                    // The dialog starts in the folder of the current output name and suggests its
                    // bare file name.
                    savef.InitialDirectory = Path.GetDirectoryName(MyParentClass.outputFilename);
                    savef.FileName = Path.GetFileNameWithoutExtension(MyParentClass.outputFilename);

                    if (pkgcontainer)
                    {
                        savef.DefaultExt = "pmt";
                        savef.Filter = "All Files|*.*|Pmt Package Files|*.Pmt";
                    }
                    else
                    {
                        savef.DefaultExt = "pexml";
                        savef.Filter = "All Files|*.*|PeXml Files|*.PeXml";
                    }

                    // FilterIndex is 1-based, so 2 preselects the Pmt or PeXml filter instead of
                    // "All Files".
                    savef.FilterIndex = 2;
                    if (savef.ShowDialog() == DialogResult.Cancel)
                    {
                        error_message = FastTranslate.Translate("Save Canceled !", MyParentClass.languageID);
                        return false;
                    }
                    // The extension is stripped so that the suffixes appended later (".pmt",
                    // ".CFD", ".PeXml", ...) all share one base name; the directory part from
                    // GetDirectoryNameX is joined straight onto the bare name.
                    MyParentClass.outputFilename = MyParentClass.GetDirectoryNameX(savef.FileName) + Path.GetFileNameWithoutExtension(savef.FileName);
                }
                else
                {
                    // A plain Save writes nothing and reports success when Cfg still equals BakCfg
                    // byte for byte and DataIsDirty is false. BakCfg is refreshed only after a
                    // successful write, so this compares against the last saved state;
                    // ForcedToSave bypasses the check.
                    if (!ForcedToSave)
                        if (ByteArrayCompare(Device.Cfg, Device.BakCfg) && !MyParentClass.DataIsDirty)
                            return true;

                    // On a plain Save the stored name is normalised to the same extension-free
                    // form, so a name that still carries an extension is reduced to its base.
                    MyParentClass.outputFilename = MyParentClass.GetDirectoryNameX(MyParentClass.outputFilename) + Path.GetFileNameWithoutExtension(MyParentClass.outputFilename);
                }
                // temp holds only the configuration body after the header. For example, a
                // 1,000-byte Cfg with a 16-byte header gives a 984-byte temp copied from offset
                // 16.
                byte[] temp = new byte[Device.Cfg.Length - ConnectionConfig.HeaderLen];
                Buffer.BlockCopy(Device.Cfg, ConnectionConfig.HeaderLen, temp, 0, temp.Length);

                // For a compact device, SetCRC_Compact returns a structure, which is converted
                // back to bytes and copied over Cfg's body at HeaderLen. The header bytes stay as
                // they were, and the saved Cfg then carries the new CRC data.
                if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    temp = Device.StructureToByteArray(MyParentClass.SetCRC_Compact(temp), 0);
                    Buffer.BlockCopy(temp, 0, Device.Cfg, ConnectionConfig.HeaderLen, temp.Length);
                    // CrcBuf receives the original CRC table, not the values just computed. The
                    // structure is marshalled into unmanaged memory of Marshal.SizeOf bytes,
                    // copied out into the array, and the memory is freed again.
                    if (MyParentClass.OriCRC_Table_Compact != null)
                    {
                        CrcBuf = new byte[Marshal.SizeOf(typeof(ConnectionConfig.PMT_CRC_Compact))];
                        IntPtr mem = Marshal.AllocHGlobal(CrcBuf.Length);
                        Marshal.StructureToPtr(MyParentClass.OriCRC_Table_Compact, mem, true);
                        Marshal.Copy(mem, CrcBuf, 0, CrcBuf.Length);
                        Marshal.FreeHGlobal(mem);
                    }
                }
                else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {                   
                    // For a modular device, ProgBuffer is passed by reference and is the buffer
                    // later written as the .CFD100PROG1 data.
                    MyParentClass.SetCRC_Modular(ref temp, ref MyParentClass.ProgBuffer);
                    // As in the compact branch, this captures the original modular CRC table as
                    // raw bytes sized by Marshal.SizeOf.
                    if (MyParentClass.OriCRC_Table_Modular != null)
                    {
                        CrcBuf = new byte[Marshal.SizeOf(typeof(ConnectionConfig.PMT_CRC_Modular))];
                        IntPtr mem = Marshal.AllocHGlobal(CrcBuf.Length);
                        Marshal.StructureToPtr(MyParentClass.OriCRC_Table_Modular, mem, true);
                        Marshal.Copy(mem, CrcBuf, 0, CrcBuf.Length);
                        Marshal.FreeHGlobal(mem);
                    }
                }
            }
            #endregion
            #region Export & SafePmt case
            // Export and SafePMT cases: no loaded-configuration check and no unchanged-data
            // shortcut, so every call writes. BuildPEXML is used instead of ReBuildPEXML, no CRC
            // is recomputed, and only the original CRC table is captured, all before the dialog is
            // shown.
            if (Config.FormCase == Config.ShowingCase.Export || Config.FormCase == Config.ShowingCase.SafePMT)
            {
                // The name is normalised to its extension-free form first, so the Save As dialog
                // below starts from the base name.
                MyParentClass.outputFilename = MyParentClass.GetDirectoryNameX(MyParentClass.outputFilename) + Path.GetFileNameWithoutExtension(MyParentClass.outputFilename);
                // BuildPEXML fills MyParentClass.peXml, which both save paths later write out.
                BuildPEXML(false);

                if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    if (MyParentClass.OriCRC_Table_Compact != null)
                    {
                        CrcBuf = new byte[Marshal.SizeOf(typeof(ConnectionConfig.PMT_CRC_Compact))];
                        IntPtr mem = Marshal.AllocHGlobal(CrcBuf.Length);
                        Marshal.StructureToPtr(MyParentClass.OriCRC_Table_Compact, mem, true);
                        Marshal.Copy(mem, CrcBuf, 0, CrcBuf.Length);
                        Marshal.FreeHGlobal(mem);
                    }
                }
                else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    if (MyParentClass.OriCRC_Table_Modular != null)
                    {
                        CrcBuf = new byte[Marshal.SizeOf(typeof(ConnectionConfig.PMT_CRC_Modular))];
                        IntPtr mem = Marshal.AllocHGlobal(CrcBuf.Length);
                        Marshal.StructureToPtr(MyParentClass.OriCRC_Table_Modular, mem, true);
                        Marshal.Copy(mem, CrcBuf, 0, CrcBuf.Length);
                        Marshal.FreeHGlobal(mem);
                    }
                }


                // From here on the dialog handling matches the PMT branch: optional export dialog
                // on Save As, then container, password flag and password read from its controls.
                Device.Exp.LanguageID = MyParentClass.languageID;
                Device.Exp.Okbutton.Text = FastTranslate.Translate("Save", MyParentClass.languageID);
                if (Saveas)
                {
                    Device.Exp.ShowDialog();
                    if (Device.Exp.DialogResult == DialogResult.Cancel)
                    {
                        error_message = FastTranslate.Translate("Save Canceled !", MyParentClass.languageID);
                        return false;
                    }
                }
                pkgcontainer = Device.Exp.PCradioButton.Checked;
                epcontainer = Device.Exp.EPcheckBox.Checked;
                epassword = Device.Exp.PasstextBox.Text;
                // This warning is shown for the same reason as in the PMT branch and does not stop
                // the save.
                if (!pkgcontainer && MyParentClass.IsValuesLocked)
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("Warning! The lock values functionality will be activated only when using file container.", MyParentClass.languageID), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                if (Saveas)
                {
                    //Show SaveDialog
                    SaveFileDialog savef = new SaveFileDialog();
                    savef.InitialDirectory = Path.GetDirectoryName(MyParentClass.outputFilename);
                    savef.FileName = Path.GetFileNameWithoutExtension(MyParentClass.outputFilename);

                    if (pkgcontainer)
                    {
                        savef.DefaultExt = "pmt";
                        savef.Filter = "All Files|*.*|Pmt Package Files|*.Pmt";
                    }
                    else
                    {
                        savef.DefaultExt = "pexml";
                        savef.Filter = "All Files|*.*|PeXml Files|*.PeXml";
                    }

                    // FilterIndex 2 preselects the Pmt or PeXml filter.
                    savef.FilterIndex = 2;
                    if (savef.ShowDialog() == DialogResult.Cancel)
                    {
                        error_message = FastTranslate.Translate("Save Canceled !", MyParentClass.languageID);
                        return false;
                    }
                    // The chosen file name is stored without its extension so every output file
                    // shares this base.
                    MyParentClass.outputFilename = MyParentClass.GetDirectoryNameX(savef.FileName) + Path.GetFileNameWithoutExtension(savef.FileName);
                }
            }
            #endregion
            // Only the writing steps are inside this try. Exceptions from the dialogs, the PeXML
            // build or the CRC marshalling above reach the caller instead of becoming
            // error_message.
            try
            {

                #region Use of package
                // Package path: every entry is named with Path.GetFileName of base name plus
                // suffix. For example, a base of C:\p\job gives entries "job.PEXML", "job.CFD" and
                // so on, while the package itself is saved as C:\p\job.pmt.
                if (pkgcontainer)
                {
                    Package myPackage = new Package();
                    //Create a memory stream from the PeXML data
                    Stream PeMem = new MemoryStream();
                    // The PeXML document is serialised into memory so it can be added as a byte
                    // entry instead of a separate file.
                    MyParentClass.peXml.Save(PeMem);

                    //---Add additionnal files to the Package
                    //---the image
                    if (Picstream != null)
                        myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".IMG"),
                            StreamToByteArray(Picstream), true);
                    //---the password file
                    if (MyParentClass.IsValuesLocked)
                        myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".PSW"),
                            Encoding.ASCII.GetBytes(MyParentClass.PasswordHash), true);
                    //---the PeXml
                    myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".PEXML"),
                        StreamToByteArray(PeMem), true);
                    // The CRC entry's suffix depends on the device type: ".CRC" for compact and
                    // ".CRCM" for modular; for other types no CRC entry is added even if CrcBuf
                    // was set.
                    if (CrcBuf != null)
                    {
                        if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                        {
                            myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".CRC"),
                                CrcBuf, true);
                        }
                        else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                        {
                            myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".CRCM"),
                                CrcBuf, true);
                        }
                    }
                    //---the profile
                    if (MyParentClass.PRF != null)
                        myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".PRF"), MyParentClass.PRF, true);
                    //---PDF
                    if (MyParentClass.PDF != null)
                        myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".PDFbin"), MyParentClass.PDF, true);
                    //---SMF
                    if (MyParentClass.SMF != null)
                        myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".SMF"), MyParentClass.SMF, true);
                    //---CFD
                    if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                    {
                        // The current configuration is stored as .CFD. In PMT mode the _ORI entry
                        // takes OrgCfg; in the other modes it repeats Cfg, so both entries are
                        // identical there.
                        myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".CFD"), Device.Cfg, true);
                        if (Config.FormCase == Config.ShowingCase.PMT)
                            myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".CFD_ORI"), Device.OrgCfg, true);
                        else
                            myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".CFD_ORI"), Device.Cfg, true);
                    }
                    else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                    {
                        // A modular device stores its configuration and ProgBuffer as separate
                        // entries. The _ORI entry follows the same PMT-versus-other rule as the
                        // compact case.
                        myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".CFD100CONF1"), Device.Cfg, true);
                        myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".CFD100PROG1"), MyParentClass.ProgBuffer, true);
                        if (Config.FormCase == Config.ShowingCase.PMT)
                            myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".CFD100CONF1_ORI"), Device.OrgCfg, true);
                        else
                            myPackage.AddFile(Path.GetFileName(MyParentClass.outputFilename + ".CFD100CONF1_ORI"), Device.Cfg, true);
                    }                    
                    //---Validation Report
                    if (MyParentClass.ValidationReport != null)
                        myPackage.AddFile(Path.GetFileName(MyParentClass.ValidationReportFileName), MyParentClass.ValidationReport, true);
                    //---Export Report
                    if (MyParentClass.ExportReport != null)
                        myPackage.AddFile(Path.GetFileName(MyParentClass.ExportReportFileName), MyParentClass.ExportReport, true);
                    //---Saving
                    if (epcontainer)
                    {
                        // SavePackage returning 0 is treated as failure. The password is passed
                        // only when the encryption checkbox was ticked; otherwise null is passed.
                        if (myPackage.SavePackage(MyParentClass.outputFilename + ".pmt", epassword) == 0)
                        {
                            error_message = FastTranslate.Translate("Cannot export Package File!", MyParentClass.languageID);
                            if (warn)
                                DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return false;
                        }
                    }
                    else
                    {
                        // Without the password option the same package is saved with a null
                        // password; a return of 0 fails the save the same way.
                        if (myPackage.SavePackage(MyParentClass.outputFilename + ".pmt", null) == 0)
                        {
                            error_message = FastTranslate.Translate("Cannot export Package File!", MyParentClass.languageID);
                            if (warn)
                                DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return false;
                        }
                    }
                }
                #endregion
                #region Use of folder for PeXml setup
                else
                {
                    // Folder path: each block goes to its own file named base plus suffix. Unlike
                    // the package path, no image or password-hash file is written here, so locked
                    // values are not kept.
                    BinaryWriter Stm;
                    if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                    {
                        //Opening the CFD file
                        Stm = new BinaryWriter(File.Open(MyParentClass.outputFilename + ".CFD", FileMode.Create));
                        //Writing the data
                        Stm.Write(Device.Cfg);
                        //Closing the file
                        Stm.Close();

                        // The _ORI file takes OrgCfg only in PMT mode; in Export and SafePMT it is
                        // a second copy of Cfg.
                        if (Config.FormCase == Config.ShowingCase.PMT)
                        {
                            //Opening the CFD file
                            Stm = new BinaryWriter(File.Open(MyParentClass.outputFilename + ".CFD_ORI", FileMode.Create));
                            //Writing the data
                            Stm.Write(Device.OrgCfg);
                            //Closing the file
                            Stm.Close();
                        }
                        else
                        {
                            //Opening the CFD file
                            Stm = new BinaryWriter(File.Open(MyParentClass.outputFilename + ".CFD_ORI", FileMode.Create));
                            //Writing the data
                            Stm.Write(Device.Cfg);
                            //Closing the file
                            Stm.Close();
                        }
                    }
                    else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                    {
                        //Opening the CFD file
                        Stm = new BinaryWriter(File.Open(MyParentClass.outputFilename + ".CFD100CONF1", FileMode.Create));
                        //Writing the data
                        Stm.Write(Device.Cfg);
                        //Closing the file
                        Stm.Close();
                        //Opening the CFD file
                        BinaryWriter stm = new BinaryWriter(File.Open(MyParentClass.outputFilename + ".CFD100PROG1", FileMode.Create));
                        //Writing the data
                        stm.Write(MyParentClass.ProgBuffer);
                        //Closing the file
                        stm.Close();

                        // The modular _ORI file follows the same rule: OrgCfg in PMT mode, Cfg
                        // otherwise.
                        if (Config.FormCase == Config.ShowingCase.PMT)
                        {
                            //Opening the CFD file
                            Stm = new BinaryWriter(File.Open(MyParentClass.outputFilename + ".CFD100CONF1_ORI", FileMode.Create));
                            //Writing the data
                            Stm.Write(Device.OrgCfg);
                            //Closing the file
                            Stm.Close();
                        }
                        else
                        {
                            //Opening the CFD file
                            Stm = new BinaryWriter(File.Open(MyParentClass.outputFilename + ".CFD100CONF1_ORI", FileMode.Create));
                            //Writing the data
                            Stm.Write(Device.Cfg);
                            //Closing the file
                            Stm.Close();
                        }
                    }
                    //CRCFile
                    if (CrcBuf != null)
                    {
                        // The CRC file suffix depends on the device type: ".CRC" for compact,
                        // ".CRCM" for modular.
                        if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                        {
                            //Opening the CRC file
                            Stm = new BinaryWriter(File.Open(MyParentClass.outputFilename + ".CRC", FileMode.Create));
                            //Writing the data
                            Stm.Write(CrcBuf);
                            //Closing the file
                            Stm.Close();
                        }
                        else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                        {
                            //Opening the CRC file
                            Stm = new BinaryWriter(File.Open(MyParentClass.outputFilename + ".CRCM", FileMode.Create));
                            //Writing the data
                            Stm.Write(CrcBuf);
                            //Closing the file
                            Stm.Close();
                        }
                    }
                    // Optional blocks are written only when present; FileMode rules of
                    // WriteAllBytes mean existing files with the same name are overwritten.
                    if (MyParentClass.PRF != null)
                        File.WriteAllBytes(MyParentClass.outputFilename + ".PRF", MyParentClass.PRF);
                    if (MyParentClass.PDF != null)
                        File.WriteAllBytes(MyParentClass.outputFilename + ".PDFbin", MyParentClass.PDF);
                    if (MyParentClass.SMF != null)
                        File.WriteAllBytes(MyParentClass.outputFilename + ".SMF", MyParentClass.SMF);
                    // The report files use their own stored names rather than the project base
                    // name, so they may land in a different folder.
                    if (MyParentClass.ValidationReport != null)
                        File.WriteAllBytes(MyParentClass.ValidationReportFileName, MyParentClass.ValidationReport);
                    if (MyParentClass.ExportReport != null)
                        File.WriteAllBytes(MyParentClass.ExportReportFileName, MyParentClass.ExportReport);
                    // The PeXML is written last, after all binary files.
                    MyParentClass.peXml.Save(MyParentClass.outputFilename + ".PeXml");
                }
                #endregion
                // The saved state is recorded only after every write succeeded. This refreshed
                // BakCfg and the cleared DataIsDirty let the next plain Save skip unchanged data;
                // CopyTo needs BakCfg to be at least as long as Cfg.
                Device.Cfg.CopyTo(Device.BakCfg, 0);
                MyParentClass.DataIsDirty = false;
            }
            catch (Exception e)
            {
                // Files written before the failure stay on disk. The save reports false, and
                // BakCfg and DataIsDirty are left unchanged, so a later Save tries again.
                error_message = e.Message;
                if (warn)
                    DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Structure to byte array for SMF
        /// </summary>
        /// <param name="obj">SMF structure</param>
        /// <returns>byte arrary</returns>
        public static byte[] SMFStructureToByteArray(smx_cfg.SMF_Transfer_Typ obj)
        {
            //convert the structure into a byte array
            try
            {
                // The structure is marshalled in full, then only the first 208 + Anzahl_Y *
                // Anzahl_X bytes are kept. For example, Anzahl_Y = 4 and Anzahl_X = 5 keep 228
                // bytes.
                byte[] retbytes = Device.StructureToByteArray(obj, 0);
                if (retbytes == null)
                    return null;

                int length = 208 + obj.Anzahl_Y * obj.Anzahl_X;

                byte[] _retbytes = new byte[length];
                // If the marshalled array is shorter than the computed length, BlockCopy throws
                // and the catch below turns that into null, as it does for any other exception.
                Buffer.BlockCopy(retbytes, 0, _retbytes, 0, length);
                retbytes = null;
                return _retbytes;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Load a file to a byte array with fileheader offet
        /// </summary>
        /// <param name="Filter">extension</param>
        /// <param name="headerlength">header length to be considered</param>
        /// <returns>array of bytes</returns>
        public byte[] LoadfileRequest(string Filter, int headerlength = 0)
        {
            // Returns null when the user cancels, so callers must check for null before use.
            OpenFileDialog searchdialog = new OpenFileDialog();
            searchdialog.Filter = Filter;

            if (searchdialog.ShowDialog() == DialogResult.Cancel)
                return null;

            FileStream filename = null;
            filename = new FileStream(searchdialog.FileName, FileMode.Open, FileAccess.Read);
            // A file no longer than the header gives null rather than an empty array; a file
            // exactly headerlength bytes long is also rejected.
            if (filename.Length <= headerlength)
            {
                filename.Close();
                return null;
            }

            // The header bytes are skipped. For example, a 100-byte file with headerlength 16
            // returns the 84 bytes from offset 16.
            byte[] temp = new byte[filename.Length - headerlength];
            filename.Position = headerlength;
            filename.Read(temp, 0, temp.Length);
            filename.Close();
            return temp;
        }

        /// <summary>
        /// Save a byte array into a file, with header data if specified
        /// </summary>
        /// <param name="buffer">The Array</param>
        /// <param name="filter">file extension</param>
        /// <param name="headerlength">header length to be considered</param>
        public void SavefileRequest(byte[] buffer, string filter, int headerlength = 0, string DefaultFN = "")
        {
            // A null buffer returns at once without showing a dialog, so nothing tells the user
            // that nothing was saved.
            if (buffer == null)
                return;
            SaveFileDialog searchdialog = new SaveFileDialog();
            searchdialog.Filter = filter;
            searchdialog.FileName = DefaultFN;
            // The dialog is owned by the parent form, and cancelling writes nothing.
            if (searchdialog.ShowDialog(MyParentClass.mform) == DialogResult.Cancel)
                return;
            // The output is the buffer preceded by headerlength zero bytes. For example, a 10-byte
            // buffer with headerlength 4 gives 14 bytes, the first 4 of them zero.
            byte[] header = new byte[buffer.Length + headerlength];
            buffer.CopyTo(header, headerlength);
            FileStream filename = null;
            // Create truncates an existing file and CreateNew makes a new one, so either way the
            // file ends up holding exactly the new bytes.
            if (File.Exists(searchdialog.FileName))
                filename = new FileStream(searchdialog.FileName, FileMode.Create);
            else
                filename = new FileStream(searchdialog.FileName, FileMode.CreateNew);
            // Write the data to the file, byte by byte.
            filename.Write(header, 0, header.Length);
            // Close the stream.
            filename.Close();
        }
        
        /// <summary>
        /// Fills the report with the descriptions content.
        /// </summary>
        /// <param name="useDynamicDesc">Select the type of tags to be used.</param>
        public void FillReportWithDescriptions(bool useDynamicDesc)
        {
            // Use dynamic tags
            if (useDynamicDesc)
            {
                // In dynamic mode each description supplies its own report key, so the set of keys
                // follows whatever Description.DynamicDescriptions holds.
                foreach (DynamicDescription item in MyParentClass.Description.DynamicDescriptions)
                {
                    ReportGen.AddSetting(item.ReportKey, item.Value);
                }
            }
            else
            {
                // In the fixed mode every field of Description goes to a fixed "Fld_Des_" key. The
                // report definition has to use these exact key names for the values to show up.
                ReportGen.AddSetting("Fld_Des_Installation", MyParentClass.Description.Installation);
                ReportGen.AddSetting("Fld_Des_Customer", MyParentClass.Description.Customer);
                ReportGen.AddSetting("Fld_Des_Supplier", MyParentClass.Description.Supplier);
                ReportGen.AddSetting("Fld_Des_Installer", MyParentClass.Description.Installer);
                ReportGen.AddSetting("Fld_Des_Version", MyParentClass.Description.Version);
                ReportGen.AddSetting("Fld_Des_Phone1", MyParentClass.Description.Phone1);
                ReportGen.AddSetting("Fld_Des_Phone2", MyParentClass.Description.Phone2);
                ReportGen.AddSetting("Fld_Des_Phone3", MyParentClass.Description.Phone3);
                ReportGen.AddSetting("Fld_Des_Phone4", MyParentClass.Description.Phone4);
                ReportGen.AddSetting("Fld_Des_AKZ", MyParentClass.Description.AKZ);
                ReportGen.AddSetting("Fld_Des_Fax1", MyParentClass.Description.Fax1);
                ReportGen.AddSetting("Fld_Des_Fax2", MyParentClass.Description.Fax2);
                ReportGen.AddSetting("Fld_Des_Fax3", MyParentClass.Description.Fax3);
                ReportGen.AddSetting("Fld_Des_Fax4", MyParentClass.Description.Fax4);
                ReportGen.AddSetting("Fld_Des_FunctionalCharacteristic", MyParentClass.Description.FunctionalCharacteristic);
                ReportGen.AddSetting("Fld_Des_Desc", MyParentClass.Description.Desc);
                ReportGen.AddSetting("Fld_Des_EndCustomer", MyParentClass.Description.EndCustomer);
                ReportGen.AddSetting("Fld_Des_Labelling", MyParentClass.Description.Labelling);
                ReportGen.AddSetting("Fld_Des_Location", MyParentClass.Description.Location);
                ReportGen.AddSetting("Fld_Des_InstallerDesc", MyParentClass.Description.InstallerDesc);
                ReportGen.AddSetting("Fld_Des_Configuration", MyParentClass.Description.Configuration);
                ReportGen.AddSetting("Fld_Des_Date", MyParentClass.Description.Date);
                ReportGen.AddSetting("Fld_Des_Hardware", MyParentClass.Description.Hardware);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the path where the report file is located.
        /// </summary>
        /// <returns>The full path of report file.</returns>
        private static string GetReportPath()
        {
            // ReportDefFile is appended directly to the executable's folder with plain string
            // concatenation. When that file exists, the combined path is returned.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + Config.ReportDefFile))
                return Path.GetDirectoryName(Application.ExecutablePath) + Config.ReportDefFile;

            // Otherwise a rooted ReportDefFile is returned as it is, and a relative one falls back
            // to the executable's folder.
            return Path.IsPathRooted(Config.ReportDefFile) ? Config.ReportDefFile : Path.GetDirectoryName(Application.ExecutablePath);
        }

        /// <summary>
        /// Resolves the report directory the same way GetReportPath resolves the definition file,
        /// but checks with Directory.Exists.
        /// </summary>
        private static string GetReportDirPath()
        {
            string retDir = "";
            // Config.ReportDir is joined onto the executable folder with string concatenation, and
            // that path is returned when such a directory exists.
            if (Directory.Exists(Path.GetDirectoryName(Application.ExecutablePath) + Config.ReportDir))
                return Path.GetDirectoryName(Application.ExecutablePath) + Config.ReportDir;

            // Otherwise a rooted ReportDir is returned as it is, and a relative one falls back to
            // the executable's folder.
            return Path.IsPathRooted(Config.ReportDir) ? Config.ReportDir : Path.GetDirectoryName(Application.ExecutablePath);
        }
        #endregion
        #region internal Classes
        /// <summary>
        /// Parameter defines a structure used to collect the intrinsic parameter properties
        /// </summary>
        public partial class Parameter : IDisposable
        {
            #region Parameter Local variables
            /// <summary>
            /// Name is the element name of the FieldsWithID node and is the last segment of PMT_ID;
            /// it stays null when the constructor got no node.
            /// </summary>
            public string Name;
            public int NormFkt;
            public string[] DataList;
            public string[] DataList_DE;
            public double DefVal;
            public double Val;
            /// <summary>
            /// Only the constructor sets this to true, and only when it received a FieldsWithID
            /// node.
            /// </summary>
            public bool IsUsed = false;
            public bool IsMinMaxUsed = true;
            public bool MinMaxShow = true;
            /// <summary>
            /// Every axis, function and category property below reads through Parent.
            /// </summary>
            public DataClass.Element Parent = null;
            public XmlNode XML_Category = null;
            public XmlNode XML_FieldsWithID = null;
            public short PType = 0;
            public string NormStyle = null; //{ASCII | HEX | INCLUDE}
            public double NormConstFactor = 0.0;
            public int RoundFkt = -1; //{-1 | round}
            public int ByteOffs = 0;
            public int BitOffs = 0;
            public int BitLength = 0;
            public bool Visible = false;
            public bool Editable = false;
            public bool Active = false;
            public string ParamType = "";
            public string DefParamName = "";
            /// <summary>
            /// A non-empty ParamName takes priority over the language texts in GetParamName, and
            /// CreateXML writes it as DispTxt.
            /// </summary>
            public string ParamName = "";
            public string ParamText_EN = "";
            public string ParamText_DE = "";
            /// <summary>
            /// When false, CreateXML leaves out the Max element and writes only Min.
            /// </summary>
            public bool RangeFlag = true;
            public double DefMinVal = 0.0;
            public double DefMaxVal = 0.0;
            public double MinVal = 0.0;
            public double MaxVal = 0.0;
            public string Unit = "";
            public string Descr = "";
            public string DefDescr = "";
            public double EncodedVal = 0.0;
            public Tools.BinData bindata = null;
            public int RowID = -1; //RowID in the ParameterTable
            #endregion
            /// <summary>
            /// With a null FieldsWithID the object keeps only Parent: IsUsed stays false, Name
            /// stays null and Load is not called. Otherwise the fields are filled by Load from the
            /// configuration bytes.
            /// </summary>
            public Parameter(DataClass.Element P, XmlNode Category, XmlNode FieldsWithID, byte[] Configuration)
            {
                // This loads a Parameter element
                Parent = P;
                XML_FieldsWithID = FieldsWithID;
                if (XML_FieldsWithID == null)
                    return;
                IsUsed = true;
                Name = XML_FieldsWithID.Name;
                XML_Category = Category;
                NormFkt = 0;
                Load(Configuration);
            }
            #region Parameter Public Properties
            /// <summary>
            /// Function, FunctionID, ParameterCat and the axis IDs below all read straight from
            /// Parent, so accessing them with a null Parent throws NullReferenceException.
            /// </summary>
            public string Function
            {
                get { return Parent.Name; }
            }

            public int FunctionID
            {
                get { return Parent.ID; }
            }

            public string ParameterCat
            {
                get { return Parent.MasterCategory; }
            }
            public int InternalAxisID
            {
                get
                {
                    return Parent.GetInternalAxisID;
                }
            }

            public int AxisID
            {
                get
                {
                    return Parent.GetAxisID;
                }
            }

            public int AchsBGID
            {
                get
                {
                    return Parent.GetAchsBGID;
                }
            }
            /// <summary>
            /// Builds a path string from the parent category, compared in upper case. A category
            /// other than Supervision, AchsBG, Timer or Configuration gives an empty string.
            /// </summary>
            public string PMT_ID
            {
                get
                {
                    string ret = "";
                    switch (ParameterCat.ToUpper())
                    {
                        case "SUPERVISION":
                            {
                                // An AxisID of -1 means no axis segment. For example, AxisID 2,
                                // Function "Speed", FunctionID 3 and Name "Limit" give
                                // <PMT/Supervision(Axis="2")/Speed(Id="3")/Limit>.
                                if (AxisID == -1) //This is Function at the Achsbg
                                    ret = "<PMT/Supervision/" + Function + "(Id=\"" + FunctionID.ToString() + "\")/" + Name + ">";
                                else
                                    ret = "<PMT/Supervision(Axis=\"" + AxisID.ToString() + "\")/" + Function + "(Id=\"" + FunctionID.ToString() + "\")/" + Name + ">";
                            }
                            break;
                        case "ACHSBG":
                            {
                                if (AxisID == -1) //This is Function at the Achsbg
                                {
                                    ret = "<PMT/AchsBG(Id=\"" + AchsBGID.ToString() + "\")/" + Function + "(Id=\"" + FunctionID.ToString() + "\")/" + Name + ">";
                                }
                                else
                                {
                                    // When the function is itself the axis, its own FunctionID
                                    // names it. Any other function is nested under an Axis segment
                                    // that uses InternalAxisID, not AxisID.
                                    if (Function.ToUpper() == "Axis".ToUpper())
                                        ret = "<PMT/AchsBG(Id=\"" + AchsBGID.ToString() + "\")/" + Function +
                                            "(Id=\"" + FunctionID.ToString() + "\")/" + Name + ">";
                                    else
                                        ret = "<PMT/AchsBG(Id=\"" + AchsBGID.ToString() + "\")/Axis(Id=\"" + InternalAxisID.ToString() +
                                            "\")/" + Function + "(Id=\"" + FunctionID.ToString() + "\")/" + Name + ">";
                                }
                            }
                            break;
                        case "TIMER":
                            // Timer paths always carry AxisID, including -1, with no function
                            // segment.
                            ret = "<PMT/Timer(Axis=\"" + AxisID.ToString() + "\")/" + Name + ">";
                            break;
                        case "CONFIGURATION":
                            {
                                // Configuration paths always use Axis="0" and insert the parent's
                                // name when a parent is set.
                                if (Parent != null)
                                    ret = "<PMT/Configuration(Axis=\"0\")/" + Parent.Name + "/" + Name + ">";
                                else
                                    ret = "<PMT/Configuration(Axis=\"0\")/" + Name + ">";
                            }
                            break;
                    }
                    return ret;
                }
            }
            #endregion

            /// <summary>
            /// Returns a detached Parameter element; the caller has to append it to the document.
            /// The Nbr attribute takes refrence, and each child has a Type attribute of "str" or
            /// "dbl".
            /// </summary>
            public XmlNode CreateXML(XmlDocument doc, int refrence, int LangID)
            {
                XmlNode paramelem = doc.CreateNode(XmlNodeType.Element, "Parameter", "");
                XmlAttribute paramelemAttr = doc.CreateAttribute("Nbr");
                paramelemAttr.Value = refrence.ToString();
                paramelem.Attributes.Append(paramelemAttr);

                XmlNode paramelemChild = doc.CreateNode(XmlNodeType.Element, "PMT_ID", "");
                XmlAttribute Attr = doc.CreateAttribute("Type");
                Attr.Value = "str";
                paramelemChild.Attributes.Append(Attr);
                // The PMT_ID getter runs here, so an empty string is written for an unknown
                // category.
                paramelemChild.InnerText = PMT_ID;
                paramelem.AppendChild(paramelemChild);
                paramelemChild = doc.CreateNode(XmlNodeType.Element, "DispTxt", "");
                Attr = doc.CreateAttribute("Type");
                Attr.Value = "str";
                paramelemChild.Attributes.Append(Attr);
                // DispTxt takes ParamName as it stands, not GetParamName, so it stays empty when
                // ParamName is empty.
                paramelemChild.InnerText = ParamName;
                paramelem.AppendChild(paramelemChild);
                paramelemChild = doc.CreateNode(XmlNodeType.Element, "Descr", "");
                Attr = doc.CreateAttribute("Type");
                Attr.Value = "str";
                paramelemChild.Attributes.Append(Attr);
                paramelemChild.InnerText = Descr;
                paramelem.AppendChild(paramelemChild);
                // The en-GB number format keeps the decimal point a period whatever the current
                // culture, so 0.5 is written as "0.5".
                CultureInfo CInfo = new CultureInfo("en-GB");
                paramelemChild = doc.CreateNode(XmlNodeType.Element, "Min", "");
                Attr = doc.CreateAttribute("Type");
                Attr.Value = "dbl";
                paramelemChild.Attributes.Append(Attr);
                paramelemChild.InnerText = MinVal.ToString(CInfo.NumberFormat);
                paramelem.AppendChild(paramelemChild);
                if (RangeFlag)
                {
                    paramelemChild = doc.CreateNode(XmlNodeType.Element, "Max", "");
                    Attr = doc.CreateAttribute("Type");
                    Attr.Value = "dbl";
                    paramelemChild.Attributes.Append(Attr);
                    paramelemChild.InnerText = MaxVal.ToString(CInfo.NumberFormat);
                    paramelem.AppendChild(paramelemChild);
                }
                paramelemChild = doc.CreateNode(XmlNodeType.Element, "Unit", "");
                Attr = doc.CreateAttribute("Type");
                Attr.Value = "str";
                paramelemChild.Attributes.Append(Attr);
                paramelemChild.InnerText = Unit;
                paramelem.AppendChild(paramelemChild);
                paramelemChild = doc.CreateNode(XmlNodeType.Element, "IgnoreAttrb", "");
                Attr = doc.CreateAttribute("Type");
                Attr.Value = "str";
                paramelemChild.Attributes.Append(Attr);
                // IgnoreAttrb is always the literal "Axis".
                paramelemChild.InnerText = "Axis";
                paramelem.AppendChild(paramelemChild);
                return paramelem;
            }

            /// <summary>
            /// Only suppresses finalisation; no resource is released here.
            /// </summary>
            public void Dispose()
            {
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// A non-empty ParamName wins. Otherwise LangID 1 gives the German text, 2 the English
            /// text, and any other value DefParamName.
            /// </summary>
            public string GetParamName(int LangID)
            {
                if (ParamName.Length > 0) return ParamName;
                switch (LangID)
                {
                    case 1:
                        {
                            return ParamText_DE;
                        }
                    case 2:
                        {
                            return ParamText_EN;
                        }
                }
                return DefParamName;
            }

            /// <summary>
            /// LangID 1 returns DataList_DE when it is set. Every other case, including 1 without a
            /// German list, falls back to DataList.
            /// </summary>
            public string[] GetParamDatalist(int LangID)
            {
                switch (LangID)
                {
                    case 1:
                        {
                            if (DataList_DE != null) return DataList_DE;
                            break;
                        }
                    case 2:
                        {
                            break;
                        }
                }
                return DataList;
            }

            /// <summary>
            /// Same language choice as GetParamName, but without the ParamName override, so the
            /// default texts come back even after a rename.
            /// </summary>
            public string GetDefaultParamName(int LangID)
            {
                switch (LangID)
                {
                    case 1:
                        {
                            return ParamText_DE;
                        }
                    case 2:
                        {
                            return ParamText_EN;
                        }
                }
                return DefParamName;
            }
        }
        #endregion
    }
}
