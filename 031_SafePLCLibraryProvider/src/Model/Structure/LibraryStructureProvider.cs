using System.Linq;
using System.Xml.Linq;
using SafePLC.LibraryProvider.Services;

namespace SafePLC.LibraryProvider.Model.Structure
{
    /// <summary>
    /// This class implements the library structure provider
    /// </summary>
    internal class LibraryStructureProvider
    {
        private readonly ILibraryService _libraryService;
        /// <summary>
        /// Built once on first access and reused afterwards, so later changes to the XML do not
        /// rebuild this folder.
        /// </summary>
        private LibraryStructureFolder _slaveDevicesFolder;
        /// <summary>
        /// Loaded once and then edited in place. Element removals mark it as changed, and
        /// UpdateStructure writes the whole document back.
        /// </summary>
        private XDocument _structureDocument;

        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryStructureProvider"/>
        /// </summary>
        /// <param name="libraryService"><see cref="ILibraryService"/></param>
        public LibraryStructureProvider(ILibraryService libraryService)
        {
            _libraryService = libraryService;
        }

        /// <summary>
        /// Gets the structure folder for the slave devices
        /// </summary>
        public LibraryStructureFolder SlaveDevicesFolder => _slaveDevicesFolder ?? (_slaveDevicesFolder = GetSlaveDevicesFolder());

        /// <summary>
        /// Updates the library structure
        /// </summary>
        public void UpdateStructure()
        {
            // Writes back the document loaded earlier. It depends on GetStructureDocument having
            // run, which happens when SlaveDevicesFolder is first accessed.
            _libraryService.CreateFile(Const.StructureXmlMoniker, _structureDocument.ToString());
        }

        private LibraryStructureFolder GetSlaveDevicesFolder()
        {
            var structureDocument = GetStructureDocument();
            if (structureDocument.Root == null)
            {
                return LibraryStructureFolder.Empty;
            }
            var slaveDeviceStructureElement = structureDocument.Root.Elements(Const.StructureElement)
                                                               .Where(x => ((string)x.Attribute(Const.StructureNameAttribute)).StartsWith(Const.SlaveDevicesStructure))
                                                               .Elements("Folder").FirstOrDefault();
            if (slaveDeviceStructureElement == null)
            {
                return LibraryStructureFolder.Empty;
            }
            return new LibraryStructureFolder(this, slaveDeviceStructureElement);
        }

        private XDocument GetStructureDocument()
        {
            if (_structureDocument != null)
            {
                return _structureDocument;
            }

            var structureText = _libraryService.GetStringData(Const.StructureXmlMoniker);
            // A malformed structure file makes Parse throw, and nothing is cached in that case.
            _structureDocument = XDocument.Parse(structureText);
            return _structureDocument;
        }

        /// <summary>
        /// This class provides constants for this class
        /// </summary>
        private static class Const
        {
            /// <summary>
            /// Structure xml file moniker
            /// </summary>
            public const string StructureXmlMoniker = "library_structure.xml";
            /// <summary>
            /// Structure element
            /// </summary>
            public const string StructureElement = "Structure";
            /// <summary>
            /// Structure name attribute
            /// </summary>
            public const string StructureNameAttribute = "Name";
            /// <summary>
            /// Slave devices structure value
            /// </summary>
            public const string SlaveDevicesStructure = "Slave Devices";
        }
    }
}
