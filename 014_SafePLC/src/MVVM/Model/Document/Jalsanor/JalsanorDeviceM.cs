/*
 * Describes one device read from XML, together with its list of safe modules, and finds matching
 * library entries for it. getSlavesOrMaster gathers the library objects whose vendor ID and
 * product code match the device. getProfile then picks, from one such object, the encoder
 * combination for a given module ident and revision. ModuleBySlot finds a module by its slot
 * number. The internal members are not written by the XML serializer.
 */
namespace SafePLC.MVVM.Model.Document.Jalsanor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using PrilaVo;
    using SafePLC.MVVM.ViewModel.Document;

    public class JalsanorDeviceM
    {
        [XmlAttribute] public string jalsanorUniqueIdentifier;

        [XmlArray("SafeModuleList")]
        [XmlArrayItem("SafeModule")]
        public List<JalsanorSafeModuleM> _jalsanorSafeModules = new List<JalsanorSafeModuleM>();

        [XmlAttribute("deviceName")] public string deviceName;
        [XmlAttribute] public int eCatVendorID;
        [XmlAttribute] public string eCatProductCode;
        [XmlAttribute("eCatRevision")] public string eCatRevision;
        [XmlAttribute("ecatAddress")] public int ecatAddress;
        [XmlAttribute("safePlcUniqueIdentifier")] public int safePlcUniqueIdentifier;

        internal bool isisJalsanorADK2G_2;
        internal ObjectVM ObjectVM { get; set; }

        /// <summary>
        /// A null device, or one that can be a master, gives null. Otherwise the first combination
        /// whose parsed ident and revision both equal the arguments is returned, and null if none
        /// match.
        /// </summary>
        internal LibraryEncoderCombination getProfile(int moduleIdent, int revision, LibraryObject device, ref string error)
        {
            if (device == null || device.CanBeMasterDevice())
                return null;

            // This makes sure the device is parsed before its combinations are read. Any problem
            // text goes into error, and the search below runs whatever this reports.
            SafePlcApi.Current.LibraryProvider.IsFullyParsed(device, ref error, true);

            foreach (LibraryEncoderCombination combination in ((LibraryLogicalDevice)device).EncoderCombinations)
            {
                if (combination.ModuleIdentInt() == moduleIdent &&
                    combination.RevisionInt() == revision)
                {
                    return combination;
                }
            }

            return null;
        }

        internal List<LibraryObject> getSlavesOrMaster()
        {
            var slaveOrMasters = new List<LibraryObject>();

            // The key is vendor ID, two dashes, then product code. For example, vendor 2 and code
            // "0x10" give "2--0x10".
            var slaveString = eCatVendorID + "--" + eCatProductCode;

            foreach (var lib in SafePlcApi.Current.LibraryProvider.LibrarySystem.LibDictionary.Values)
            {
                if (lib.ECatProductCode != null)
                {
                    // A library entry may list several product codes separated by commas. Spaces
                    // are stripped first, so "A, B" yields "A" and "B".
                    var productCodes = lib.ECatProductCode.Replace(" ", "").Split(',');

                    foreach (var productCode in productCodes)
                    {
                        var modulString = lib.ECatVendorID + "--" + productCode;

                        // Exact match on the whole string; an item can be added
                        // once per matching code.
                        if (slaveString == modulString)
                        {
                            slaveOrMasters.Add(lib);
                        }
                    }
                }
            }

            return slaveOrMasters;
        }

        /// <summary>
        /// This is a linear search. The first module with that slot wins, and null means no module
        /// uses the slot.
        /// </summary>
        internal JalsanorSafeModuleM ModuleBySlot(int slot)
        {
            foreach (var safeModule in _jalsanorSafeModules)
            {
                if (safeModule.slot == slot)
                {
                    return safeModule;
                }
            }

            return null;
        }

        /// <summary>
        /// The revision string goes through the same parser as module idents.
        /// </summary>
        public int RevisionInt()
        {
            return LORRITORModel.parseModuleIdent(eCatRevision);
        }
    }
}
