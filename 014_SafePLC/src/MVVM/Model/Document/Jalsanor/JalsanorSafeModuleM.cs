/*
 * One safe module inside a device's SafeModuleList. Ident and revision are stored as strings for
 * XML and parsed to ints when they are compared.
 */
namespace SafePLC.MVVM.Model.Document.Jalsanor
{
    using System.Xml.Serialization;
    using PrilaVo;
    using SafePLC.MVVM.ViewModel.Document;

    public class JalsanorSafeModuleM
    {
        [XmlAttribute]
        public string moduleIdent;

        [XmlAttribute]
        public string revision;

        [XmlAttribute]
        public int slot;

        [XmlAttribute]
        public int fsoeSlaveAddress;

        /// <summary>
        /// IsNullable makes a missing connection serialize as an element marked nil rather than
        /// being left out.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public JalsanorConnectsTo ConnectsTo;

        /// <summary>
        /// Internal, so the XML serializer does not write it.
        /// </summary>
        internal LogicalDeviceVM ConnectedToDevice { get; set; }

        public int ModuleIdentInt()
        {
            return LORRITORModel.parseModuleIdent(moduleIdent);
        }

        public int RevisionInt()
        {
            return LORRITORModel.parseModuleIdent(revision);
        }
    }
}
