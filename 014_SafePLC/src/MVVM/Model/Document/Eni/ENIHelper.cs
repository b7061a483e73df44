using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model.Document.Eni
{
    /// <summary>
    /// Holds all methods related to ENI topologies and projects.
    /// </summary>
    static class ENIHelper
    {
        /// <summary>
        /// Returns a dictionary that pairs up devices in the topology to their library devices.
        /// </summary>
        /// <param name="topology"></param>
        /// <returns></returns>
        internal static Dictionary<Device, LibraryObject> GetLibraryDevices(Root topology)
        {
            // Only library entries with an EtherCAT vendor id can be matched against topology
            // devices.
            var libDevices = SafePlcApi.Current.LibraryHandler.LibrarySystem.LibDictionary
                .Values
                .Where(d => d.ECatVendorID != null)
                .ToList();
            var deviceMap = new Dictionary<Device, LibraryObject>();

            foreach (var device in topology.Devices)
            {
                foreach (var libDevice in libDevices)
                {
                    // The product code field may list several comma-separated codes in decimal or
                    // hex; spaces are removed before parsing. The vendor id is compared as a raw
                    // string.
                    if (libDevice.ECatVendorID == device.VendorID &&
                        libDevice.ECatProductCode.Replace(" ", string.Empty).Split(',')
                            .Select(Utils.GetIntFromStringOrHex).Contains(device.ProductCodeInt()))
                    {
                        // The first matching library device wins; the break stops later matches.
                        deviceMap.Add(device, libDevice);
                        break;
                    }
                }
            }

            // if there are master devices, but they have not been populated in the device list, populate them here.
            foreach (var device in topology.Devices.Where(d => d.IsMaster()))
            {
                if (!deviceMap.ContainsKey(device))
                {
                    var smx200 = libDevices.FirstOrDefault(d => d.Id == "ID_Dev_SMX200");

                    if (smx200 == null)
                    {
                        throw new ApplicationException("Default master device SCU-1-EC not found in the library");
                    }
                    deviceMap.Add(device, smx200);
                }
            }

            return deviceMap;
        }

        /// <summary>
        /// Imports the devices in the project.
        /// </summary>
        /// <param name="topology"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        internal static bool Load(Root topology, ref string error)
        {
            // Throws if no default master is available for an unmatched master device.
            var deviceMap = GetLibraryDevices(topology);
            
            // Populate all master devices first.
            foreach (var device in topology.Devices.Where(d => d.IsMaster()))
            {
                // Only masters mapped to a LibraryLogicalDevice are placed; slave devices are
                // placed only through a master's modules.
                if(deviceMap[device] is LibraryLogicalDevice)
                {
                    // lets start with just master devices
                    var addedDevice = AddDeviceToLayout(deviceMap[device], 0);
                    if (addedDevice == null)
                    {
                        continue;
                    }
                    addedDevice.BrowserNameToEdit = device.deviceName;

                    // For the master devices, import the connected devices
                    if (device.SafeModuleList.Any())
                    {
                        // Slot 0 is the master; slaves take the following slots in module slot
                        // order and are placed 100 units apart on X.
                        int slot = 1;
                        foreach (var safeModule in device.SafeModuleList.OrderBy(m => m.slot))
                        {
                            var connectedDevice = topology.Devices.FirstOrDefault(d => d.Identifier == safeModule.ConnectsTo.Identifier);
                            // Connected devices without safe modules are skipped and do not use up
                            // a slot.
                            if (connectedDevice?.SafeModuleList != null && connectedDevice.SafeModuleList.Any() &&
                                deviceMap.ContainsKey(connectedDevice))
                            {
                                // Connected devices without a library match are skipped and do not
                                // use up a slot.
                                var addedSlaveDevice = AddDeviceToLayout(deviceMap[connectedDevice], slot++);
                                addedSlaveDevice["IDP_ECatAddress"] = (int)connectedDevice.Address;
                                addedSlaveDevice["IDP_Slave_Address"] = (int)connectedDevice.SafeModuleList.First().fsoeSlaveAddress;
                                addedSlaveDevice.BrowserNameToEdit = connectedDevice.deviceName;
                                foreach (var slaveModule in connectedDevice.SafeModuleList)
                                {
                                    foreach (var c in ((LibraryLogicalDevice)deviceMap[connectedDevice]).EncoderCombinations)
                                    {
                                        if (c.ModuleIdentInt() == slaveModule.ModuleIdentInt())
                                        {
                                            // If several modules match, the last match sets the
                                            // axis 1 encoder combination.
                                            addedSlaveDevice["ENCODER_COMBINATIONS_AXIS_1"] = c.Id;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // select device positioning to auto arrange
            MainVM.Singleton.IsAutoArrange = true;
            return true;
        }

        private static LogicalDeviceVM AddDeviceToLayout(LibraryObject device, int slotNumber)
        {
            if (device == null)
            {
                return null;
            }

            // The device is dropped onto the active sheet at X = 100 × slot, Y = 100; for example,
            // slot 2 goes to (200, 100).
            var objectVms = SafePlcApi.Current.MainVM
                .DocVM.ActiveSheetVM
                .DoLibraryDrop(device.Id, new Point { X = 100 * slotNumber, Y = 100 },  true);
            return (LogicalDeviceVM)((VisualItemVM)objectVms.First()).LogicalElementVM;
        }

        /// <summary>
        /// returns the vendor id as a int
        /// </summary>
        internal static int VendorIdInt(this Device device)
        {
            return Utils.GetIntFromStringOrHex(device.VendorID);
        }

        /// <summary>
        /// returns the product code as a int
        /// </summary>
        internal static int ProductCodeInt(this Device device)
        {
            return Utils.GetIntFromStringOrHex(device.ProductCode);
        }

        /// <summary>
        /// returns the revision as a int
        /// </summary>
        internal static int RevisionInt(this Device device)
        {
            return Utils.GetIntFromStringOrHex(device.Revision);
        }

        /// <summary>
        /// returns the module ident as a int
        /// </summary>
        internal static int ModuleIdentInt(this SafeModule safeModule)
        {
            return Utils.GetIntFromStringOrHex(safeModule.moduleIdent);
        }

        /// <summary>
        /// returns the module ident as a int
        /// </summary>
        internal static int ModuleIdentInt(this СonnectsTo connectsTo)
        {
            return Utils.GetIntFromStringOrHex(connectsTo.moduleIdent);
        }

        /// <summary>
        /// returns if the device is a master
        /// </summary>
        internal static bool IsMaster(this Device device)
        {
            // A device is a master when all of its safe modules have FSoE slave address 0. An
            // empty module list also counts as master; a null list does not.
            return device.SafeModuleList != null && device.SafeModuleList.All(m => m.fsoeSlaveAddress == 0);
        }
    }
}
