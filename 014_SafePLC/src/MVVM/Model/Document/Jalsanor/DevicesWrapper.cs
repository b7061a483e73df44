using System.Collections.Generic;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model.Document.Jalsanor
{
    /// <summary>
    /// This class makes it possible to add the jalsanor devices in the correct order.
    /// </summary>
    internal class DevicesWrapper
    {
        // This map contains all the library objects for a specific eCatVendorID and eCatProductCode
        private Dictionary<string, List<LibraryObject>> LibraryObjectMap;

        // This list contains all eCatVendorID and eCatProductCode pairs
        private List<string> _eCatVendorIDAndeCatProductCodes;

        //This function saves all needed eCatVendorID and eCatProductCode.
        internal void addECatVendorIDAndeCatProductCodes(string key)
        {
            if (_eCatVendorIDAndeCatProductCodes == null)
            {
                _eCatVendorIDAndeCatProductCodes = new List<string>();
            }

            // Duplicate keys are kept, and each copy is walked again when the result is built.
            _eCatVendorIDAndeCatProductCodes.Add(key);
        }

        //This functions adds the devices to the data structure. Also it sets the ModuleIdentInt to the given profileModuleIdent.
        internal void addDevice(LibraryObject libObj, string eCatVendorIDAndeCatProductCode, int profileModuleIdent)
        {
            if (LibraryObjectMap == null)
            {
                LibraryObjectMap = new Dictionary<string, List<LibraryObject>>();
            }

            ((LibraryLogicalDevice)(object)libObj).ModuleIdentInt = profileModuleIdent;

            // The first device for a key creates its list; later ones are appended in arrival
            // order.
            if (!LibraryObjectMap.ContainsKey(eCatVendorIDAndeCatProductCode))
            {
                List<LibraryObject> devices = new List<LibraryObject>();

                devices.Add(libObj);
                LibraryObjectMap.Add(eCatVendorIDAndeCatProductCode, devices);
            }
            else
            {
                LibraryObjectMap[eCatVendorIDAndeCatProductCode].Add(libObj);
            }
        }

        //This function should be called to get the list of all remaining devices to add.
        internal List<LibraryObject> getOrderedDevicesToAdd()
        {
            List<LibraryObject> res = new List<LibraryObject>();

            // Output follows the order in which keys were registered.
            // addECatVendorIDAndeCatProductCodes must have been called at least once before this,
            // or the list is still null.
            foreach (string eCatVendorIDAndeCatProductCode in _eCatVendorIDAndeCatProductCodes)
            {
                List<string> ids = new List<string>();

                // A registered key with no devices adds nothing.
                if (LibraryObjectMap != null && LibraryObjectMap.ContainsKey(eCatVendorIDAndeCatProductCode))
                {
                    foreach (LibraryObject libObj in LibraryObjectMap[eCatVendorIDAndeCatProductCode])
                    {
                        // Ids are tracked per key only, so a device is dropped as a repeat within
                        // one key, but the same Id under two different keys is returned twice.
                        if (!ids.Contains(libObj.Id))
                        {
                            res.Add(libObj);
                            ids.Add(libObj.Id);
                        }
                    }
                }
            }
            return res;
        }

        //This function should be called to get the list of all remaining devices to add, without the devices already inserted under the active master.
        internal List<LibraryObject> getOrderedDevicesToAddWithoutInserted()
        {
            List<LibraryObject> res = getOrderedDevicesToAdd();

            List<LibraryObject> legacyPLCs = new List<LibraryObject>();
            LogicalDeviceVM master = MainVM.Singleton.DocVM.ActiveMasterDevice;
            // The active master itself is excluded too, not only its slaves.
            legacyPLCs.Add(master.GetLibraryObjectVM().LibObject);

            // Only direct children are checked, and only those that are LogicalDeviceVM.
            foreach (ObjectVM slave in master.ChildrenVM)
            {
                if (slave is LogicalDeviceVM)
                {
                    legacyPLCs.Add(((LogicalDeviceVM)(object)slave).GetLibraryObjectVM().LibObject);
                }
            }

            foreach (LibraryObject remove in legacyPLCs.ToArray())
            {
                // Remove drops only the first matching entry, using the object's equality, so a
                // second copy of the same object stays in the result.
                res.Remove(remove);
            }

            return res;
        }
    }
}
