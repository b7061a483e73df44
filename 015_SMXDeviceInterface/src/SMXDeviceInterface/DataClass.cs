/*
 * Holds one device's parameter data and its link to the connected unit. XMLParser routes each
 * top-level node of a project XML document to one of four category objects, loads them, and
 * gathers their elements under a single export root. Tree view nodes are added only when a node
 * collection is passed in. ResetTotalToOrigin and UndoTotal rebuild the binary file handler over
 * the shared Device.Cfg bytes and reload three categories. The Send and Upload methods follow one
 * sequence: check that a buffer exists, prepare the device (StartDevice, except in UploadConfig),
 * check GotoStop, compare device types, upload, then report the result in a message box. Static
 * wrappers convert between a raw byte buffer and the peripheral struct around a call to the range
 * checker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using System.Threading;
using System.Drawing;
using System.IO;
using ConnectionClassLibrary;
using LibSMXReport;
using AlneZo;

namespace SMXDeviceInterface
{
    /// <summary>
    /// Note: C# dso all automatic grabage collection. only implement dispose if you have to. ( if you use direct connection to hardware, like files or so. )
    /// </summary>  
    public partial class DataClass : IDisposable
    {

        #region " Connection "

        /// <summary>
        /// Set once by the constructor. DeviceId allows this to be null, but the send, upload and
        /// safe-mode methods dereference it directly.
        /// </summary>
        private ConnectClass ConnectClass = null;

        #endregion

        #region " imports "

        // The sp100 normalisation (dllsp100Norm.dll) is the managed one of the Configuration part.
        public static int dllsp100NormCheck(int i_fkt, Byte[] io_pTyp, Double i_val, out Config.Range_typ o_rangeTyp, out int o_normVal, Double i_Zykluszeit, int i_actAxis, Int16 i_actAcc)
        {
            // The caller's array is pinned so its address stays fixed while PtrToStructure copies
            // the bytes into a managed struct. The handle is freed as soon as the copy is made,
            // and the array must be at least as large as the struct.
            GCHandle h = GCHandle.Alloc(io_pTyp, GCHandleType.Pinned);
            smx_cfg.SMXConfigPeripherie_TYP typ = (smx_cfg.SMXConfigPeripherie_TYP)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(smx_cfg.SMXConfigPeripherie_TYP));
            h.Free();
            o_rangeTyp = new Config.Range_typ();
            o_normVal = 0;
            int result = dllsp100NormCheck(i_fkt, ref typ, i_val, ref o_rangeTyp, ref o_normVal, i_Zykluszeit, i_actAxis, i_actAcc);
            Device.StructureToByteArray(typ).CopyTo(io_pTyp, 0);
            return result;
        }

        /// <summary>
        /// Passes the cycle time twice to the range checker: once under a named key in the
        /// variables dictionary and once as a plain argument. The checker fills a Range_typ from
        /// the SMXDeviceInterface_Conf namespace, so only min, max and def are copied into the
        /// caller's Config.Range_typ.
        /// </summary>
        public static int dllsp100NormCheck(int i_fkt, ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref Config.Range_typ o_rangeTyp, ref int o_normVal, Double i_Zykluszeit, int i_actAxis, Int16 i_actAcc)
        {
            SMXDeviceInterface_Conf.Config.Range_typ range = new SMXDeviceInterface_Conf.Config.Range_typ();
            Dictionary<string, object> variables = new Dictionary<string, object> { { "IDP_SSX_Cycle_Time", i_Zykluszeit } };
            int result = global::Configuration.RangeCheckerWrapper.dllsp100NormCheck(variables, i_fkt, ref io_pTyp, i_val, ref range, ref o_normVal, i_Zykluszeit, i_actAxis, i_actAcc, 2000000, false);
            o_rangeTyp.min = range.min;
            o_rangeTyp.max = range.max;
            o_rangeTyp.def = range.def;
            return result;
        }

        /// <summary>
        /// Writes the ASCII text "sp100Norm (Configuration &lt;assembly version&gt;)" into charBuff
        /// as a NUL-terminated string. The text is cut to sizeOfBuffer - 1 bytes, and the return
        /// value is the count without the terminator. Example: with sizeOfBuffer 10, nine bytes are
        /// copied, charBuff[9] = 0, and 9 is returned. With sizeOfBuffer 0, n becomes -1 and
        /// Array.Copy throws.
        /// </summary>
        public static int dllNormGetVersionKey(Byte[] charBuff, int sizeOfBuffer)
        {
            byte[] text = System.Text.Encoding.ASCII.GetBytes("sp100Norm (Configuration " + typeof(global::Configuration.SP100Norm).Assembly.GetName().Version + ")");
            int n = Math.Min(text.Length, sizeOfBuffer - 1);
            Array.Copy(text, charBuff, n);
            charBuff[n] = 0;
            return n;
        }

        // The axis configuration library (dllAxisCfg.dll) is a stand-in, see stubs/dllAxisCfg.
        public static int dllAxisCfgGetVersionKey(Byte[] charBuff, int sizeOfBuffer)
        {
            // Passes the buffer and size through unchanged and returns the library's result as is.
            return dllAxisCfg.AxisCfgLibrary.dllAxisCfgGetVersionKey(charBuff, sizeOfBuffer);
        }
        #endregion

        #region " Properties "

        /// <summary>
        /// Null when there is no connection. Every DynEnums.ValueOf lookup below passes this id, so
        /// the enum values are looked up per device.
        /// </summary>
        public string DeviceId { get { return ConnectClass == null ? null : ConnectClass.DeviceId; } }
        /// <summary>
        /// Progress text: set to a translated "Sending ..." message just before an upload and reset
        /// to an empty string once the upload attempt is over.
        /// </summary>
        public string Boarding = "";
        public bool ReportGeneration = false;
        public ReportGenerator ReportGen;

        #region " Device Information "

        public uint DeviceSerialNumber = 0;
        public string DeviceFirmwareVersion = "";
        public ConnectionClassLibrary.ConnectionConfig.Firmware DeviceFirmware = new ConnectionClassLibrary.ConnectionConfig.Firmware(0, 0, 0, 0);
        public uint DeviceUploadCounter = 0;

        #endregion

        #region " Categories "

        /// <summary>
        /// The constructor creates all four categories and Dispose sets them back to null.
        /// XMLParser, ResetTotalToOrigin and UndoTotal use them without null checks.
        /// </summary>
        public SupervisionCategory Supervision = null;
        public AchsBGCategory AchsBG = null;
        public PlcTimerCategory Timer = null;
        public Category Configuration = null;

        #endregion

        #region " Other Variables "
        /// <summary>
        /// The owning Device. It supplies the language id, the SMF/PRF/PDF/network/program buffers,
        /// the expected Device_Type, the load flag and the ClassId_Definitions dictionary.
        /// </summary>
        public Device MyParentClass = null;
        /// <summary>
        /// XD Project File version information
        /// </summary>
        public string XDVersion = "";
        public bool CompactCase = false;
        public bool dcsCase = false;
        public bool ModularCase = false;
        public bool TOCCase = false;
        public Font DefaultTreeviewFont = new Font("Microsoft Sans Serif", 8);
        public System.IO.Stream Picstream = null;
        #endregion

        /// <summary>
        /// Root of the export element tree, replaced on each XMLParser call. Its children are
        /// appended in this order: axis elements, supervision elements, the one timer element, then
        /// the configuration elements.
        /// </summary>
        public DataClass.Element StartElement;

        #endregion


        /// <summary>
        /// constructor
        /// </summary>
        public DataClass(Device P, ConnectClass CC)
        {
            // The parent and connection are stored before the categories are built, and each
            // category receives this instance as its owner.
            MyParentClass = P;
            ConnectClass = CC;
            AchsBG = new AchsBGCategory(this);
            Supervision = new SupervisionCategory(this);
            Timer = new PlcTimerCategory(this);
            Configuration = new Category(this);
        }
        /// <summary>
        /// Disposes the categories
        /// </summary>
        public void Dispose()
        {
            // Each category is disposed and then set to null, so a second Dispose call does
            // nothing. After Dispose, XMLParser and the reload methods will hit null categories.
            if (Timer != null)
            {
                Timer.Dispose();
                Timer = null;
            }
            if (Supervision != null)
            {
                Supervision.Dispose();
                Supervision = null;
            }
            if (AchsBG != null)
            {
                AchsBG.Dispose();
                AchsBG = null;
            }
            if (Configuration != null)
            {
                Configuration.Dispose();
                Configuration = null;
            }
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// XML Parser for Project File Version information
        /// </summary>
        private void pmt_xml_org_Version(XmlNode document)
        {
            // Looks only at direct children and compares names case-insensitively by upper-casing
            // them. If there are several VERSION children, the last one wins. If there are none,
            // XDVersion keeps its previous value.
            foreach (XmlNode n in document.ChildNodes)
            {
                switch (n.Name.ToUpper())
                {
                    case "VERSION":
                        XDVersion = n.InnerText;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a definition tree by recursion. Children go first: any child with its own child
        /// nodes and an ID element is parsed, and non-null results are added to Sub_Struct. A child
        /// that holds only text, such as the ID element itself, has no ID child element, so it is
        /// skipped. After that, the node's own ID must parse or the whole node, with its collected
        /// sub-structs, returns null.
        /// </summary>
        private ClassID_Def addClassId_Definitions(XmlNode Node)
        {
            ClassID_Def Tmp = new ClassID_Def();
            foreach (XmlNode Child in Node)
            {
                if (Child.HasChildNodes)
                {
                    if (Child["ID"] != null)
                    {
                        ClassID_Def Head_Struct = addClassId_Definitions(Child);
                        if (Head_Struct != null) Tmp.Sub_Struct.Add(Head_Struct);
                    }
                }
            }
            if (Node["ID"] == null) return null;
            // HexNumber does not accept a prefix, so every "0x" is removed first. "0x1A" becomes
            // "1A", which is 26, and "1A" without a prefix gives 26 as well. Text that is not hex
            // makes the node return null.
            if (!int.TryParse(Node["ID"].InnerText.Replace("0x", ""), NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out Tmp.ID)) return null;
            // Name, PMT_name, PMT_Cat and CStruct are optional. A missing one leaves that field at
            // the value ClassID_Def starts with.
            if (Node["Name"] != null) Tmp.Name = Node["Name"].InnerText;
            if (Node["PMT_name"] != null) Tmp.PMT_name = Node["PMT_name"].InnerText;
            if (Node["PMT_Cat"] != null) Tmp.PMT_Cat = Node["PMT_Cat"].InnerText;
            if (Node["CStruct"] != null) Tmp.CStruct = Node["CStruct"].InnerText;
            return Tmp;
        }

        /// <summary>
        /// The dictionary is cleared first, so a null document or a missing CLASSID_DEF leaves it
        /// empty. Entries are keyed by element name. The ContainsKey check keeps the first node of
        /// a given name that parses. A node whose ID fails is not added, so a later node with the
        /// same name can still take that key.
        /// </summary>
        public void loadClassId_Definitions(XmlNode document)
        {
            MyParentClass.ClassId_Definitions.Clear();

            if (document == null || document["CLASSID_DEF"] == null) return;
            foreach (XmlNode Node in document["CLASSID_DEF"].ChildNodes)
            {
                if (MyParentClass.ClassId_Definitions.ContainsKey(Node.Name)) continue;
                ClassID_Def toAdd = addClassId_Definitions(Node);
                if (toAdd != null) MyParentClass.ClassId_Definitions.Add(Node.Name, toAdd);
            }
        }
        /// <summary>
        /// Main XML parser for Project File.
        /// </summary>
        /// <remarks>load category information.</remarks>
        public void XMLParser(XmlNode document, TreeNodeCollection TreeViewNodes = null)
        {
            // create a start element for export
            StartElement = new DataClass.Element(document, document, null, Device.Cfg, this, ExportDataClass.PMT, true);

            // Top-level nodes are matched by upper-cased name, and unknown names are ignored. For
            // SUPERVISION, TIMER and CONFIGURATION, a node with an Axis attribute goes to
            // XML_FieldsWithID and one without goes to XML_Category. A later node of the same kind
            // replaces the earlier one.
            foreach (XmlNode node in document.ChildNodes)
            {
                switch (node.Name.ToUpper())
                {
                    case "CONFIG":
                        pmt_xml_org_Version(node);
                        break;
                    case "SUPERVISION":
                        if (node.Attributes["Axis"] == null)
                            Supervision.XML_Category = node;
                        else
                            Supervision.XML_FieldsWithID = node;
                        break;
                    // ACHSBG nodes that carry an Axis attribute are appended to a list, so all
                    // per-axis nodes are kept. A node without the attribute replaces the category
                    // node.
                    case "ACHSBG":
                        if (node.Attributes["Axis"] != null)
                            AchsBG.XML_FieldsWithID.Add(node);
                        else
                            AchsBG.XML_Category = node;
                        break;
                    case "TIMER":
                        if (node.Attributes["Axis"] != null)
                            Timer.XML_FieldsWithID = node;
                        else
                            Timer.XML_Category = node;
                        break;

                    case "CONFIGURATION":

                        if (node.Attributes["Axis"] != null)
                            Configuration.XML_FieldsWithID = node;
                        else
                            Configuration.XML_Category = node;
                        break;
                }


            }
            // Each category is loaded right before its elements are read, so the lists appended
            // are the ones that load produced. This sequence also fixes the child order under
            // StartElement.
            AchsBG.LoadCategoryInfo();
            StartElement.Childs.AddRange(AchsBG.AchsBGs);
            Supervision.LoadCategoryInfo();
            StartElement.Childs.AddRange(Supervision.Elements);
            Timer.LoadCategoryInfo();
            StartElement.Childs.Add(Timer.TimerElement);
            Configuration.LoadCategoryInfo();
            StartElement.Childs.AddRange(Configuration.Elements);
            // Without a node collection, parsing stops once the export tree is built. The
            // used-parameter refresh and the tree nodes are then skipped.
            if (TreeViewNodes == null) return;
            Supervision.RefreshUsedParameters();
            AchsBG.RefreshUsedParameters();
            Timer.RefreshUsedParameters();
            Configuration.RefreshUsedParameters();
            // Only categories whose Visiblity is true get a tree node, and they are added in this
            // fixed order.
            if (Supervision.Visiblity) TreeViewNodes.Add(Supervision.Tree_Node);//Create SupervisionTree node			
            if (AchsBG.Visiblity) TreeViewNodes.Add(AchsBG.Tree_Node);
            if (Timer.Visiblity) TreeViewNodes.Add(Timer.Tree_Node);
            if (Configuration.Visiblity) TreeViewNodes.Add(Configuration.Tree_Node);
        }

        /// <summary>
        /// Reloads the config in pmt case the original config
        /// </summary>
        public void ResetTotalToOrigin()
        {
            // Does nothing until the parent reports a loaded configuration.
            if (!MyParentClass.IsConfigLoaded) return;

            // In PMT mode the original bytes are copied back over Device.Cfg at offset 0, so
            // OrgCfg must not be longer than Cfg. If OrgCfg is null, the method returns and
            // nothing is reloaded.
            if (Config.FormCase == Config.ShowingCase.PMT)
            {
                if (Device.OrgCfg == null) return;
                Device.OrgCfg.CopyTo(Device.Cfg, 0);
                // The array is pinned only while Device.SMX is re-read from the restored bytes.
                // PtrToStructure copies the data, so the handle can be freed right after.
                GCHandle ConfigCfgPinnedHandle = GCHandle.Alloc(Device.Cfg, GCHandleType.Pinned);
                Device.SMX = (smx_cfg.SMXTransfer_TYP)Marshal.PtrToStructure(ConfigCfgPinnedHandle.AddrOfPinnedObject(), typeof(smx_cfg.SMXTransfer_TYP));
                ConfigCfgPinnedHandle.Free();
                // The handler is rebuilt after the bytes are restored, so it is created over the
                // restored array.
                MyParentClass.binfilehandler = new BinFileHandler(Device.Cfg);
                Supervision.Reload();
                AchsBG.Reload();
                Timer.Reload();
            }
            // In Export and SafePMT modes the categories are only reloaded and Device.Cfg is left
            // as it is. Any other FormCase (other than PMT) does nothing.
            if (Config.FormCase == Config.ShowingCase.Export ||
                Config.FormCase == Config.ShowingCase.SafePMT)
            {
                Supervision.Reload();
                AchsBG.Reload();
                Timer.Reload();
            }
        }

        /// <summary>
        /// Reload all but not reload config frmo the binary btye[] Device::Cfg array
        /// </summary>
        public void UndoTotal()
        {
            // Unlike ResetTotalToOrigin, this leaves Device.Cfg and Device.SMX alone. It rebuilds
            // the handler over the current bytes and reloads the categories, whatever FormCase is
            // set.
            if (!MyParentClass.IsConfigLoaded) return;
            MyParentClass.binfilehandler = new BinFileHandler(Device.Cfg);
            Supervision.Reload();
            AchsBG.Reload();
            Timer.Reload();
        }

        public UploadState SendSMF(bool ShowSuccess = true, bool warn = true)
        {
            // Returns Error before touching the device when no SMF buffer is loaded.
            if (MyParentClass.SMF == null)
            {
                if (warn) DiMessageHelper.ShowMessage(FastTranslate.Translate("No SMF Martix loaded !", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
                return UploadState.Error;
			}
            // StartDevice may connect, check the device type, and ask the user to confirm. If the
            // user declines, the result is Error.
            if (!StartDevice(warn)) return UploadState.Error;
			// Stays None unless the upload itself reports success. A false GotoStop, a device type
			// other than Compact, or a failed upload all end as None.
			UploadState UploadFin = UploadState.None;
			if (ConnectClass.GotoStop)
			{
				// Passes 500 to ConnectClass.Wait before the device type is compared again. The
				// other Send methods pass 1000.
				ConnectClass.Wait(500);
				if (!(MyParentClass.Device_Type == ConnectClass.ConnectedDeviceType))
				{
					UploadFin = UploadState.NotCompatible;
					if (warn) DiMessageHelper.ShowMessage(FastTranslate.Translate("Hardware is not compatible !", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
					return UploadState.NotCompatible;
				}
				if (UploadFin == UploadState.None)
				{
					Boarding = FastTranslate.Translate("Sending SMF Matrix", MyParentClass.languageID);
					if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
					{
						if (ConnectClass.Upload(MyParentClass.SMF, DynEnums.ValueOf("UploadCommand.SMF", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
							UploadFin = UploadState.Success;
					}
					else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
					{
					}
				}
			}
			// Cleared on every path that gets this far, including the path where GotoStop was
			// false.
			Boarding = "";
			// Only a success is announced, and only when warn is set. A result of None comes back
			// to the caller with no message.
			if (warn)
				if (UploadFin == UploadState.Success) DiMessageHelper.ShowMessage(FastTranslate.Translate("Sending Successfull.", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Information);
            return UploadFin;
        }


        /// <summary>
        /// Sets the device into and back from save mode
        /// </summary>
        public string TriggerSafeMode()
        {
            // Does nothing unless connected, and an EncoderBox device is refused with a message.
            // Otherwise Safe_Mode decides the action: request safe mode, which the operator must
            // confirm with the device pushbutton, or exit it. The method returns an empty string
            // on every path.
            if (ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", DeviceId))
            {
                if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                {
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("This function is not avaliable by connected device type!", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
                    return "";
                }
                if (!ConnectClass.Safe_Mode)
                {
                    ConnectClass.RequestSafeMode();
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("Please press the <SCP ACK> pushbutton within 15 seconds to activate safe mode", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
                }
                else
                {
                    ConnectClass.ExitSafeMode();
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("safe mode deactivated.", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
                }
            }
            return "";
        }
        public UploadState SendNetworkConfig(bool SCI = false)
        {
            // warn is fixed at true, so every message in this method is always shown.
            bool warn = true;
            if (MyParentClass.NetworkConfig == null)
            {
                if (warn) DiMessageHelper.ShowMessage(FastTranslate.Translate("No Network Configuration loaded !", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
                return UploadState.Error;
			}
            if (!StartDevice(warn)) return UploadState.Error;
			UploadState UploadFin = UploadState.None;
			if (ConnectClass.GotoStop)
			{
				ConnectClass.Wait(1000);
				if (!(MyParentClass.Device_Type == ConnectClass.ConnectedDeviceType))
				{
					UploadFin = UploadState.NotCompatible;
					if (warn) DiMessageHelper.ShowMessage(FastTranslate.Translate("Hardware is not compatible !", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
					return UploadState.NotCompatible;
				}
				if (UploadFin == UploadState.None)
				{
					Boarding = FastTranslate.Translate("Sending Network Configuration", MyParentClass.languageID);
					// The FRAM upload is used for every matching device type, and the SCI flag is
					// passed straight through. A result other than Success leaves None.
					if (ConnectClass.UploadFRAM(MyParentClass.NetworkConfig, SCI) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
						UploadFin = UploadState.Success;
				}
			}
			Boarding = "";
			if (warn)
				if (UploadFin == UploadState.Success) DiMessageHelper.ShowMessage(FastTranslate.Translate("Sending Successfull.", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Information);
            return UploadFin;
        }


        /// <summary>
        /// Sends .prf file to emulator
        /// </summary>
        /// <remarks>file generated with dataEditor</remarks>
        public UploadState SendPRF(bool ShowSuccess = true, bool warn = true)
        {
            // Follows the same sequence as SendSMF with a wait of 1000. The upload uses the PRF
            // command and is done only for Compact devices.
            if (MyParentClass.PRF == null)
            {
                if (warn) DiMessageHelper.ShowMessage(FastTranslate.Translate("No PRF Table loaded !", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
                return UploadState.Error;
			}
            if (!StartDevice(warn)) return UploadState.Error;
			UploadState UploadFin = UploadState.None;
			if (ConnectClass.GotoStop)
			{
				ConnectClass.Wait(1000);
				if (!(MyParentClass.Device_Type == ConnectClass.ConnectedDeviceType))
				{
					UploadFin = UploadState.NotCompatible;
					if (warn) DiMessageHelper.ShowMessage(FastTranslate.Translate("Hardware is not compatible !", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
					return UploadState.NotCompatible;
				}
				if (UploadFin == UploadState.None)
				{
					Boarding = FastTranslate.Translate("Sending PRF Table", MyParentClass.languageID);
					if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
					{
						if (ConnectClass.Upload(MyParentClass.PRF, DynEnums.ValueOf("UploadCommand.PRF", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
							UploadFin = UploadState.Success;
					}
					else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
					{
					}
				}
			}
			Boarding = "";
			if (warn)
				if (UploadFin == UploadState.Success) DiMessageHelper.ShowMessage(FastTranslate.Translate("Sending Successfull.", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Information);
            return UploadFin;
        }

        /// <summary>
        /// Sends .pdf file to emulator.
        /// </summary>
        /// <remarks>generated with MotionSafetyConfigurator</remarks>
        public UploadState SendPDF(bool ShowSuccess = true, bool warn = true)
        {
            // Follows the same sequence as SendPRF, with the PDF buffer and the PDF upload
            // command.
            if (MyParentClass.PDF == null)
            {
                if (warn) DiMessageHelper.ShowMessage(FastTranslate.Translate("No PDF Table loaded !", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
                return UploadState.Error;
			}
            if (!StartDevice(warn)) return UploadState.Error;
			UploadState UploadFin = UploadState.None;
			if (ConnectClass.GotoStop)
			{
				ConnectClass.Wait(1000);
				if (!(MyParentClass.Device_Type == ConnectClass.ConnectedDeviceType))
				{
					UploadFin = UploadState.NotCompatible;
					if (warn) DiMessageHelper.ShowMessage(FastTranslate.Translate("Hardware is not compatible !", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
					return UploadState.NotCompatible;
				}
				if (UploadFin == UploadState.None)
				{
					Boarding = FastTranslate.Translate("Sending PDF Table", MyParentClass.languageID);
					if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
					{
						if (ConnectClass.Upload(MyParentClass.PDF, DynEnums.ValueOf("UploadCommand.PDF", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
							UploadFin = UploadState.Success;
					}
					else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
					{
					}
				}
			}
			Boarding = "";
			if (warn)
				if (UploadFin == UploadState.Success) DiMessageHelper.ShowMessage(FastTranslate.Translate("Sending Successfull.", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Information);
            return UploadFin;
        }

        /// <summary>
        /// sends actual .xml as .cfg to connected emulator
        /// </summary>
        /// <remarks>shows errorHistory after send</remarks>
        public void UploadConfig()
        {
            // Returns without any message if an upload is already running or the device is not
            // connected. StartDevice is not called, so there is no confirmation prompt and no
            // automatic connect.
            ConnectClass.LanguageID = MyParentClass.languageID;
            if (ConnectClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Upload", DeviceId)) return;
            if (!(ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", DeviceId)))
            {
                return;
            }
            // If GotoStop is false, nothing is sent and no message is shown.
            if (ConnectClass.GotoStop)
            {
                UploadState UploadFin = UploadState.None;
                // remove the first 500 bytes
                
                
                Byte[] ConfigWithoutID = new Byte[Device.Cfg.Length - ConnectionConfig.HeaderLen];
                // Sends only the bytes after the header. Example: a Cfg of 1000 bytes with a
                // header of 100 gives a 900-byte buffer copied from index 100.
                Buffer.BlockCopy(Device.Cfg, ConnectionConfig.HeaderLen, ConfigWithoutID, 0, ConfigWithoutID.Length);
                // A device type mismatch sets NotCompatible, which skips the upload and shows the
                // matching message below.
                if (!(MyParentClass.Device_Type == ConnectClass.ConnectedDeviceType)) UploadFin = UploadState.NotCompatible;
                if (UploadFin == UploadState.None)
                {
                    if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                    {
                        if (ConnectClass.Upload(ConfigWithoutID, DynEnums.ValueOf("UploadCommand.Config", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                            UploadFin = UploadState.Success;
                    }
                    else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                    {
                        if (ConnectClass.Upload(ConfigWithoutID, DynEnums.ValueOf("UploadCommand.Config", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                            UploadFin = UploadState.Success;
                    }
                    else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                    {
                        // A Modular device needs four steps, each run only if the one before
                        // succeeded: select flash sector 1, upload the config, select sector 2,
                        // then upload ProgBuffer with the same Config command. A failure at any
                        // step leaves None.
                        if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId)))
                            if (ConnectClass.Upload(ConfigWithoutID, DynEnums.ValueOf("UploadCommand.Config", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR2", DeviceId)))
                                    if (ConnectClass.Upload(MyParentClass.ProgBuffer, DynEnums.ValueOf("UploadCommand.Config", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                                        UploadFin = UploadState.Success;
                    }
                }
                // These messages are shown whatever warn would be, since this method has no warn
                // flag. Exactly one of them appears for each GotoStop attempt.
                if (UploadFin == UploadState.Success) DiMessageHelper.ShowMessage(FastTranslate.Translate("Send Done Successfully.", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Information);
                if (UploadFin == UploadState.NotCompatible) DiMessageHelper.ShowMessage(FastTranslate.Translate("Hardware is not compatible !", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
                if (UploadFin == UploadState.None) DiMessageHelper.ShowMessage(FastTranslate.Translate("Send Cannot be compeleted !", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
            }
        }
        /// <summary>
        /// Starts the device in RUN / Normal mode
        /// </summary>
        public bool StartDevice(bool warn = true, bool HardwareCheck = true)
        {
            // Attempts a connection if not connected. Whether it worked is checked further down.
            if (!(ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", DeviceId))) ConnectClass.Connect();
            // Any transmit state other than Idle refuses the request. This check runs before the
            // emulator shortcut.
            if (!(ConnectClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Idle", DeviceId)))
            {
                if (warn)
                    DiMessageHelper.ShowMessage(FastTranslate.Translate("Device should be in Idle mode!", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
                return false;
            }
			else // normal connection 
			{
                // An emulator connection returns true here, so it skips the type check, the
                // connection check and the confirmation.
                if (ConnectClass.isEmulatorConnected())
                {
                    // our emulator can do everything, so we dont need any further tests. (only for devtests)
                    return true;
                }
                // A device type mismatch fails only when HardwareCheck is true.
                if (!(MyParentClass.Device_Type == ConnectClass.ConnectedDeviceType) & HardwareCheck)
                {
                    if (warn) DiMessageHelper.ShowMessage(FastTranslate.Translate("Hardware is not compatible !", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
                    return false;
                }
                // Catches the case where the Connect call above did not bring the link up.
                if (!(ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", DeviceId)))
                {
                    if (warn) DiMessageHelper.ShowMessage(FastTranslate.Translate("Device cannot be connected!", MyParentClass.languageID), MessageBoxButtons: MessageBoxButtons.OK, icon: MessageBoxIcon.Exclamation);
                    return false;
                }

                // The user is asked only when warn is set and the device is not already in Stop.
                // Any answer other than Yes returns false. With warn false the method goes
                // straight to true.
                if (warn)
                {
                    string qtxt = FastTranslate.Translate("This action will change device state. are you sure ?", MyParentClass.languageID);
                    string qtitle = FastTranslate.Translate("Confirm", MyParentClass.languageID);
                    if (!(ConnectClass.Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId)))
                        if (DiMessageHelper.ShowMessage(FastTranslate.Translate(qtxt, MyParentClass.languageID), qtitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return false;
                }
            }
            return true;
        }
    }
}
