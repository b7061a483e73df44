/*
 * Converts between an XML topology of devices and the document's logical device layout under the
 * active master. Load makes three passes over _jalsanorDevices. The first pass finds, or drops
 * onto the sheet, each master-capable module and links it to its topology device. The second
 * places the remaining modules and assigns slot-based slave addresses and encoder combinations,
 * and the third deletes layout children whose unique identifier is not in the topology. BeforeSave
 * goes the other way: it rebuilds the device list from the master's children and creates a pair of
 * cross-linked safe modules for each child, one on the child's topology device and one on the
 * master's. Both methods start from MainVM.Singleton.DocVM.ActiveMasterDevice, so a master must be
 * active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Windows;

using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model.Document.Jalsanor
{
    /// <summary>
    /// XML root of an exported topology. The device list is serialized through the public field
    /// _jalsanorDevices under "Devices"/"Device"; the JalsanorDevices property is ignored by the serializer.
    /// </summary>
    [XmlRootAttribute(ElementName = "Root", Namespace = "")]
    public class JalsanorTopologyM
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the root when reading.
        /// </summary>
        public JalsanorTopologyM()
        {
        }

        [XmlIgnore]
        public List<JalsanorDeviceM> JalsanorDevices
        {
            // The getter never returns null: a null backing list is replaced with a new empty one
            // on first read, while the setter stores whatever reference it is given.
            get
            {
                if (_jalsanorDevices == null)
                {
                    _jalsanorDevices = new List<JalsanorDeviceM>();
                }
                return _jalsanorDevices;
            }
            set
            {
               _jalsanorDevices = value;
            }
        }

        /// <summary>
        /// The list of Jalsanor-Devices in this Topology.
        /// </summary>    
        [XmlArray("Devices")]
        [XmlArrayItem("Device")]
        public List<JalsanorDeviceM> _jalsanorDevices = new List<JalsanorDeviceM>();

        /// <summary>
        /// This method gets called before xml-Deserializion
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
        }

        /// <summary>
        /// Creates a Layout from TopologyM.
        /// </summary>
        /// <returns>succes or not</returns>
        internal bool Load(ref string error)
        {

            // Stays true unless at least one master-capable module resolves to a layout device, so
            // an empty device list makes Load fail.
            bool failed = true;

            foreach (JalsanorDeviceM jalsanorDevice in _jalsanorDevices)
            {
                foreach (LibraryObject module in jalsanorDevice.getSlavesOrMaster())   
                {
                    // The first pass handles only logical-device modules that can act as master;
                    // all other modules wait for the second pass.
                    if (module is LibraryLogicalDevice && module.CanBeMasterDevice())
                    {
                        // Reuses the active master or a matching child when one exists, and
                        // otherwise drops a new device on the sheet.
                        LogicalDeviceVM device = getOrAddDeviceToLayout(module, jalsanorDevice.jalsanorUniqueIdentifier);
                        // ObjectVM is assigned even when the lookup returns null; the second pass
                        // checks it to decide whether a slave must stand in for the master.
                        jalsanorDevice.ObjectVM = device;
                        
                        if (device != null)
                        {
                            device.ModelAsLogicalDeviceM.JalsanorDeviceM = jalsanorDevice;
                            device.ModelAsLogicalDeviceM.JalsanorUniqueIdentifier = jalsanorDevice.jalsanorUniqueIdentifier;
                            // The ECat address comes from the topology device, and the slave
                            // address comes only from its first safe module, if there is one.
                            device["IDP_ECatAddress"] = jalsanorDevice.ecatAddress;

                            if(jalsanorDevice._jalsanorSafeModules.Count > 0)
                            {
                                  device["IDP_Slave_Address"] = jalsanorDevice._jalsanorSafeModules[0].fsoeSlaveAddress;
                            }

                            failed = false;
                        }
                    }
                }
            }

            if (failed)
            {
                // Load returns before the slave and cleanup passes, and any devices the first pass
                // added stay in the layout.
                error = LocalizationMgr.GetStringFormat("IDS_JALSANOR_Without_Master");
                return false;
            }

            // Collects every topology unique identifier; the cleanup pass deletes layout children
            // whose identifier is not in this list.
            List<String> jalsanorUniqueIdentifierList = new List<string>();

            foreach (JalsanorDeviceM jalsanorDevice in _jalsanorDevices)
            {
                jalsanorUniqueIdentifierList.Add(jalsanorDevice.jalsanorUniqueIdentifier);

                List<LibraryObject> slavesOrMaster = jalsanorDevice.getSlavesOrMaster();
                // Slot counts only the non-master logical modules of this device, starting at 1,
                // e.g. modules [master, A, B] give A slot 1 and B slot 2.
                int slot = 1;
                foreach (LibraryObject module in slavesOrMaster)
                {
                    if (module is LibraryLogicalDevice && !module.CanBeMasterDevice())
                    {
                        LogicalDeviceVM device = getOrAddDeviceToLayout(module, jalsanorDevice.jalsanorUniqueIdentifier);

                        //If the Device Hasnt a Master. Manchmal ist das ein Node ohne Master
                        if (jalsanorDevice.ObjectVM == null)
                        {
                            jalsanorDevice.ObjectVM = device;
                            device.ModelAsLogicalDeviceM.JalsanorDeviceM = jalsanorDevice;
                        }
                        device.ModelAsLogicalDeviceM.JalsanorDeviceM = jalsanorDevice;

                        device.ModelAsLogicalDeviceM.JalsanorUniqueIdentifier = jalsanorDevice.jalsanorUniqueIdentifier;
                        device["IDP_ECatAddress"] = jalsanorDevice.ecatAddress;
                        // The slave address comes from the safe module with the same slot number,
                        // so the n-th slave module pairs with slot n.
                        device["IDP_Slave_Address"] = jalsanorDevice.ModuleBySlot(slot).fsoeSlaveAddress;

                        if (jalsanorDevice._jalsanorSafeModules != null && jalsanorDevice._jalsanorSafeModules.Count > 0)
                        {
                            JalsanorSafeModuleM jalsanorModule = jalsanorDevice.ModuleBySlot(slot);
                            // Replaces any existing ConnectsTo with a link to this library
                            // module's ident and ECat revision.
                            jalsanorModule.ConnectsTo = new JalsanorConnectsTo();
                            jalsanorModule.ConnectsTo.moduleIdent = module.ModuleIdent;
                            jalsanorModule.ConnectsTo.eCatRevision = module.ECatRevision;

                            // A combination is chosen when its module ident matches the safe
                            // module's and its revision matches the topology device's; when
                            // several match, the last one wins because each match overwrites
                            // ENCODER_COMBINATIONS_AXIS_1.
                            foreach (LibraryEncoderCombination encoder in ((LibraryLogicalDevice)module).EncoderCombinations)
                            {
                                //Module ident und Revision matchen beide
                                if (jalsanorModule != null && encoder.ModuleIdentInt() == jalsanorModule.ModuleIdentInt()
                                    && encoder.RevisionInt() == jalsanorDevice.RevisionInt())
                                {
                                    device["ENCODER_COMBINATIONS_AXIS_1"] = encoder.Id;
                                    // The safe module remembers the parent of the matched layout
                                    // device.
                                    jalsanorModule.ConnectedToDevice = device.ParentDeviceVM;
                                }
                            }
                        }

                        slot++;
                    }
                }
            }

            // Lösche alle Visual Devices mit nicht vorhandenen Topology Devices
            foreach (JalsanorDeviceM jalsanorDevice in _jalsanorDevices)
            {
                // Looks up each master-capable module's layout device again with the same
                // arguments as the first pass and inspects its children.
                foreach (LibraryObject module in jalsanorDevice.getSlavesOrMaster())
                {
                    if (module is LibraryLogicalDevice && module.CanBeMasterDevice())
                    {

                        // Iterates a copy of ChildrenVM, so DoDelete inside the loop does not
                        // change the collection being enumerated.
                        foreach (ObjectVM deviceObject in getOrAddDeviceToLayout(module, jalsanorDevice.jalsanorUniqueIdentifier).ChildrenVM.ToArray())
                        {
                            if (deviceObject is LogicalDeviceVM)
                            {
                                string uniqueIdentifier = ((LogicalDeviceVM)deviceObject).ModelAsLogicalDeviceM.JalsanorUniqueIdentifier;
                                // Children with no unique identifier are deleted as well as those
                                // whose identifier is missing from the topology.
                                if (uniqueIdentifier == null || !jalsanorUniqueIdentifierList.Contains(uniqueIdentifier))
                                {
                                    deviceObject.DoDelete();
                                }
                            }
                        }
                    }
                }
            }

            // Turns on auto arrange after loading, since new devices were all dropped at the same
            // point (100,100).
            MainVM.Singleton.IsAutoArrange = true;
            return true;
        }

        /// <summary>
        /// Fügt ein Device an Position [100,100] hinzu, falls es noch nicht im Layout vorhanden ist.
        /// </summary>
        /// <param name="device">LogicalDevice Library Object.</param>
        /// <param name="jalsanorUniqueIdentifier">Uniqueidentifier aus Topologie.</param>
        /// <returns>DeviceVM</returns>
        private LogicalDeviceVM getOrAddDeviceToLayout(LibraryObject device, string jalsanorUniqueIdentifier)
        {
            // A null library object returns null without changing the layout.
            if (device == null)
                return null;

            LogicalDeviceVM activeMaster = MainVM.Singleton.DocVM.ActiveMasterDevice;

            // The master matches when the "productCode-vendorId" strings are equal, e.g. "100-2"
            // on both sides, and its stored unique identifier equals the requested one;
            // string.Equals counts two nulls as equal.
            if ((activeMaster.GetLibraryObjectVM().LibObject.ECatProductCode + "-" +
                activeMaster.GetLibraryObjectVM().LibObject.ECatVendorID).Equals(device.ECatProductCode + "-" + device.ECatVendorID)
                && string.Equals(activeMaster.ModelAsLogicalDeviceM.JalsanorUniqueIdentifier, jalsanorUniqueIdentifier))
            {
                return activeMaster;
            }

            foreach (ObjectVM deviceObject in activeMaster.ChildrenVM)
            {
                // Children match on the integer module ident plus an equal, non-null unique
                // identifier; the requested identifier is called directly, so it must not be null
                // once a child passes the first checks.
                if (deviceObject is LogicalDeviceVM && ((LogicalDeviceVM)deviceObject).GetLibraryObjectVM().LibObject.ModuleIdentInt() == device.ModuleIdentInt()
                    && ((LogicalDeviceVM)deviceObject).ModelAsLogicalDeviceM.JalsanorUniqueIdentifier != null
                    && jalsanorUniqueIdentifier.Equals(((LogicalDeviceVM)deviceObject).ModelAsLogicalDeviceM.JalsanorUniqueIdentifier))
                {
                    return (LogicalDeviceVM)deviceObject;
                }
            }

            // With no match, drops the library object on the active sheet at (100,100) and returns
            // the logical element of the first visual item created.
            return (LogicalDeviceVM) ((VisualItemVM)SafePlcApi.Current.MainVM.DocVM.ActiveSheetVM.DoLibraryDrop(device.Id,
                                                                                           new System.Windows.Point() { X = 100, Y = 100 },
                                                                                           true).First()).LogicalElementVM;

        }

        #region Model2Model

        /// <summary>
        /// Creates a <see cref="JalsanorTopology"/> from <see cref="LogicalSheetM"/>. 
        /// </summary>
        internal void BeforeSave()
        {
            // Keys are "vendorId--productCode" for the master and "vendorId--productCode--address"
            // for children, e.g. vendor 2, product "100" and address 5 give "2--100--5". The
            // dictionary's values become the new device list, so each key yields exactly one
            // topology device.
            Dictionary<string, JalsanorDeviceM> deviceHash = new Dictionary<string, JalsanorDeviceM>();

            LogicalDeviceVM masterDeviceVM = MainVM.Singleton.DocVM.ActiveMasterDevice;
            LibraryLogicalElement LibraryLogElementMaster = masterDeviceVM.ModelAsLogicalDeviceM.LibraryLogElement;

            JalsanorDeviceM jalsanorDevice;
            // Uses the topology device already linked to the master if there is one, then one
            // found by unique identifier in the current list, and otherwise builds a new one.
            if (masterDeviceVM.ModelAsLogicalDeviceM.JalsanorDeviceM != null)
            {
                jalsanorDevice = masterDeviceVM.ModelAsLogicalDeviceM.JalsanorDeviceM;
            }
            else
            {
                jalsanorDevice = getJalsanorDeviceByJalsanorUniqueIdentifier(masterDeviceVM.ModelAsLogicalDeviceM.JalsanorUniqueIdentifier);
            }

            // If Object is new
            if (jalsanorDevice == null)
            {
                jalsanorDevice = new JalsanorDeviceM();
                jalsanorDevice.deviceName = masterDeviceVM.BrowserName;
                // A non-numeric vendor ID becomes 0, and the product code keeps only the part
                // before the first comma, e.g. "100,101" gives "100".
                jalsanorDevice.eCatVendorID = int.TryParse(LibraryLogElementMaster.ECatVendorID, out int res) ? res : 0;
                if (LibraryLogElementMaster.ECatProductCode != null)
                {
                    jalsanorDevice.eCatProductCode = LibraryLogElementMaster.ECatProductCode.Split(',')[0];
                }
                jalsanorDevice.eCatRevision = LibraryLogElementMaster.ECatRevision;
                // int.Parse throws if IDP_ECatAddress exists but does not hold an integer.
                jalsanorDevice.ecatAddress = masterDeviceVM.HasProperty("IDP_ECatAddress") ? int.Parse(masterDeviceVM["IDP_ECatAddress"].ToString()) : 0;
                masterDeviceVM.ModelAsLogicalDeviceM.JalsanorDeviceM = jalsanorDevice;
            }


            jalsanorDevice.safePlcUniqueIdentifier = int.Parse(masterDeviceVM["IDP_LogDevAddr"].ToString());
            // Safe modules are rebuilt from scratch on every save, so modules read from a loaded
            // topology are discarded here.
            jalsanorDevice._jalsanorSafeModules = new List<JalsanorSafeModuleM>();

            string KeyMaster = jalsanorDevice.eCatVendorID + "--" + jalsanorDevice.eCatProductCode;

            deviceHash.Add(KeyMaster, jalsanorDevice);

            JalsanorDeviceM masterJalsanorDevice = jalsanorDevice;

            // Holds ADK2G axis devices: the first time a device is seen it is added, and the next
            // time it is removed.
            List<JalsanorDeviceM> singleSlaveDevices = new List<JalsanorDeviceM>();

            foreach (ObjectVM objectVM in masterDeviceVM.ChildrenVM)
            {
                if (objectVM is LogicalDeviceVM)
                {

                    LogicalDeviceVM deviceVM = (LogicalDeviceVM)objectVM;
                    LibraryLogicalElement LibraryLogElementSlave = deviceVM.ModelAsLogicalDeviceM.LibraryLogElement;
                    int vendorID = int.TryParse(LibraryLogElementSlave.ECatVendorID, out int slaveVendorID) ? slaveVendorID : 0;

                    // The product code comes from the linked topology device if there is one, else
                    // from the first comma part of the library code, else it is empty.
                    string ProductCode = deviceVM.ModelAsLogicalDeviceM.JalsanorDeviceM == null ? 
                        LibraryLogElementSlave.ECatProductCode == null ? "" : LibraryLogElementSlave.ECatProductCode.Split(',')[0]
                        : deviceVM.ModelAsLogicalDeviceM.JalsanorDeviceM.eCatProductCode;                  

                    string Key = vendorID + "--" + ProductCode;
                  
                    //Check if Device shouldBeSingleSlave
                    bool shouldBeSingleSlave = LibraryLogElementSlave.Id.Equals("ID_Dev_ADK2G_Axis1") || LibraryLogElementSlave.Id.Equals("ID_Dev_ADK2G_Axis2");

                    bool islastJalsanorAdk2G_2 = false;


                    // An Axis2 uses its address minus 1 as the key suffix, so Axis2 at address 5
                    // takes suffix 4, the same as a device at address 4.
                    if (LibraryLogElementSlave.Id.Equals("ID_Dev_ADK2G_Axis2"))
                    {
                        Key += "--" + (Int32.Parse(deviceVM["IDP_LogDevAddr"].ToString()) - 1).ToString();
                        islastJalsanorAdk2G_2 = true;

                    }
                    else
                    {
                        // A null address makes the key end in "--", because concatenating null
                        // adds nothing.
                        Key += "--" + deviceVM["IDP_LogDevAddr"]?.ToString();

                    }

                    // Only ADK2G axis devices may reuse an existing key; they then add their
                    // modules to that shared topology device.
                    if (deviceHash.ContainsKey(Key) && (LibraryLogElementSlave.Id.Equals("ID_Dev_ADK2G_Axis2") || LibraryLogElementSlave.Id.Equals("ID_Dev_ADK2G_Axis1")))
                    {
                        jalsanorDevice = deviceHash[Key];
                    }
                    else
                    {
                        if (islastJalsanorAdk2G_2)
                        {
                            // An Axis2 whose key was not created earlier is skipped entirely and
                            // produces no modules.
                            continue;
                        }

                        // Single-slave devices ignore the linked topology device and are looked up
                        // by unique identifier instead.
                        if (!shouldBeSingleSlave && deviceVM.ModelAsLogicalDeviceM.JalsanorDeviceM != null)
                        {
                            jalsanorDevice = deviceVM.ModelAsLogicalDeviceM.JalsanorDeviceM;
                        }
                        else
                        {
                            jalsanorDevice = getJalsanorDeviceByJalsanorUniqueIdentifier(deviceVM.ModelAsLogicalDeviceM.JalsanorUniqueIdentifier);
                        }

                        if (jalsanorDevice == null)
                        {
                            jalsanorDevice = new JalsanorDeviceM();
                            jalsanorDevice.deviceName = deviceVM.BrowserName;
                            jalsanorDevice.eCatVendorID = vendorID;
                            jalsanorDevice.eCatProductCode = ProductCode;
                            jalsanorDevice.eCatRevision = LibraryLogElementSlave.ECatRevision;
                            jalsanorDevice.ecatAddress = deviceVM.HasProperty("IDP_ECatAddress") ? int.Parse(deviceVM["IDP_ECatAddress"].ToString()) : 0;
                            deviceVM.ModelAsLogicalDeviceM.JalsanorDeviceM = jalsanorDevice;
                        }

                        // Dictionary.Add throws if two non-ADK2G children produce the same key.
                        deviceHash.Add(Key, jalsanorDevice);
                        jalsanorDevice._jalsanorSafeModules = new List<JalsanorSafeModuleM>();
                    }

                    // Sonderbehandlung Axis2 & Axis1
                    if (shouldBeSingleSlave)
                    {
                        // Example: Axis1 at 4 adds the device with the flag false, and Axis2 at 5
                        // finds the same key and takes the device out again, so the pair ends up
                        // as one device that is kept.
                        if (singleSlaveDevices.Contains(jalsanorDevice))
                        {
                            singleSlaveDevices.Remove(jalsanorDevice);
                        }
                        else
                        {
                            jalsanorDevice.isisJalsanorADK2G_2 = islastJalsanorAdk2G_2;
                            singleSlaveDevices.Add(jalsanorDevice);
                        }
                    }

                    #region JalsanorModule
                    // **** Slave-Device ****

                    // JALSANOR-Device -> Geräte Adresse
                    if (islastJalsanorAdk2G_2)
                    {
                        // An Axis2 reports the address one below its own, the same address its
                        // Axis1 partner uses.
                        jalsanorDevice.safePlcUniqueIdentifier = int.Parse(deviceVM["IDP_LogDevAddr"].ToString()) - 1; ;
                    }
                    else
                    {
                        jalsanorDevice.safePlcUniqueIdentifier = int.Parse(deviceVM["IDP_LogDevAddr"].ToString());
                    }


                    // Slave-Device conntected to JALSANOR-Device via ModuleIdent
                    JalsanorSafeModuleM jalsanorSafeModuleSlave = new JalsanorSafeModuleM();

                    LogicalEncoderCombItemM Encoder = deviceVM.ModelAsLogicalDeviceM.EncoderCombination;

                    // if the combination is set we want to restore this combination
                    if (Encoder != null)
                    {
                        jalsanorSafeModuleSlave.moduleIdent = Encoder.LibraryLogElement.ModuleIdentInt().ToString();
                        jalsanorSafeModuleSlave.revision = Encoder.LibraryLogElement.ECatRevisionInt().ToString();
                    }
                    // if this is a new sheet
                    else if (!string.IsNullOrEmpty(LibraryLogElementSlave.ProfileModuleIdent))
                    {
                        jalsanorSafeModuleSlave.moduleIdent = LibraryLogElementSlave.ProfileModuleIdentInt().ToString();
                        jalsanorSafeModuleSlave.revision = LibraryLogElementSlave.ECatRevisionInt().ToString();
                    }
                    else
                    {
                        // With neither an encoder combination nor a profile ident, both ident and
                        // revision are written as "0".
                        jalsanorSafeModuleSlave.moduleIdent = "0";
                        jalsanorSafeModuleSlave.revision = "0";
                    }

                    jalsanorSafeModuleSlave.ConnectsTo = new JalsanorConnectsTo();
                    // The slave-side module points at the master's topology device through both
                    // unique identifiers.
                    jalsanorSafeModuleSlave.ConnectsTo.jalsanorUniqueIdentifier = masterJalsanorDevice.jalsanorUniqueIdentifier;
                    jalsanorSafeModuleSlave.ConnectsTo.safePlcUniqueIdentifier = masterJalsanorDevice.safePlcUniqueIdentifier;

                    // Slots run 1, 2, … in the order modules are added to this device, e.g. an
                    // Axis2 that shares its Axis1's device gets slot 2.
                    jalsanorSafeModuleSlave.slot = jalsanorDevice._jalsanorSafeModules.Count() + 1;

                    if (deviceVM.HasProperty("IDP_Slave_Address") && deviceVM["IDP_Slave_Address"] != null)
                    {
                        jalsanorSafeModuleSlave.fsoeSlaveAddress = Int32.Parse((deviceVM["IDP_Slave_Address"].ToString()));
                    }


                    // **** Master-Device ****

                    JalsanorSafeModuleM jalsanorSafeModuleMaster = new JalsanorSafeModuleM();
                    jalsanorSafeModuleMaster.moduleIdent = (LibraryLogElementSlave.ModuleIdentInt()).ToString();
                    jalsanorSafeModuleMaster.revision = LibraryLogElementSlave.ECatRevisionInt().ToString();
                    jalsanorSafeModuleMaster.ConnectsTo = new JalsanorConnectsTo();
                    jalsanorSafeModuleMaster.ConnectsTo.jalsanorUniqueIdentifier = jalsanorDevice.jalsanorUniqueIdentifier;
                    jalsanorSafeModuleMaster.ConnectsTo.safePlcUniqueIdentifier = jalsanorDevice.safePlcUniqueIdentifier;
                    // The master-side slot is the child's logical device address, not a running
                    // count.
                    jalsanorSafeModuleMaster.slot = Int32.Parse(deviceVM["IDP_LogDevAddr"].ToString());


                    if (masterDeviceVM.HasProperty("IDP_Slave_Address") && masterDeviceVM["IDP_Slave_Address"] != null)
                    {
                        // The master-side FSoE address is the master's own IDP_Slave_Address, so
                        // it is the same for every child.
                        jalsanorSafeModuleMaster.fsoeSlaveAddress = Int32.Parse(masterDeviceVM["IDP_Slave_Address"].ToString());
                    }

                    // Connect Master with Slave
                    jalsanorSafeModuleSlave.ConnectsTo.moduleIdent = jalsanorSafeModuleMaster.moduleIdent;
                    // Each module's ConnectsTo copies ident, revision and slot from its partner,
                    // so both ends reference each other.
                    jalsanorSafeModuleSlave.ConnectsTo.eCatRevision = jalsanorSafeModuleMaster.revision;
                    jalsanorSafeModuleSlave.ConnectsTo.slot = jalsanorSafeModuleMaster.slot.ToString();

                    // Connect Slave with Master
                    jalsanorSafeModuleMaster.ConnectsTo.moduleIdent = jalsanorSafeModuleSlave.moduleIdent;
                    jalsanorSafeModuleMaster.ConnectsTo.eCatRevision = jalsanorSafeModuleSlave.revision;
                    jalsanorSafeModuleMaster.ConnectsTo.slot = jalsanorSafeModuleSlave.slot.ToString();

                    #endregion
                    // Each child adds one module to its own topology device and one to the
                    // master's.
                    jalsanorDevice._jalsanorSafeModules.Add(jalsanorSafeModuleSlave);
                    masterJalsanorDevice._jalsanorSafeModules.Add(jalsanorSafeModuleMaster);

                }

            }

            // The dictionary's values replace the list, in whatever order Dictionary enumeration
            // yields.
            _jalsanorDevices.Clear();
            JalsanorDevices = deviceHash.Values.ToList();
            //Remove Devices, that shouldBeSingleSlave
            foreach (JalsanorDeviceM deviceM in singleSlaveDevices)
            {
                // Only devices still left in the set and flagged by an Axis2 are dropped; paired
                // Axis1/Axis2 devices were already taken out of the set and stay.
                if (deviceM.isisJalsanorADK2G_2)
                {
                    JalsanorDevices.Remove(deviceM);
                }                
            }
        }

        private JalsanorDeviceM getJalsanorDeviceByJalsanorUniqueIdentifier(string jalsanorUniqueIdentifier)
        {
            // A null or empty identifier never matches. Otherwise the search returns the first
            // equal identifier in the current list, which BeforeSave reads before replacing it.
            if (string.IsNullOrEmpty(jalsanorUniqueIdentifier))
            {
                return null;
            }

            foreach (JalsanorDeviceM jalsanorDevice in JalsanorDevices)
            {
                if (jalsanorDevice.jalsanorUniqueIdentifier != null && jalsanorDevice.jalsanorUniqueIdentifier.Equals(jalsanorUniqueIdentifier))
                {
                    return jalsanorDevice;
                }
            }

            return null;
        }

        #endregion
    }
}
