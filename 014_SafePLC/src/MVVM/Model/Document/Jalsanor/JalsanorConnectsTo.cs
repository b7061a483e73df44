/*
 * A record read from XML attributes that names what a safe module connects to. The module ident is
 * kept as a string and turned into an int only when asked for.
 */
namespace SafePLC.MVVM.Model.Document.Jalsanor
{
    using System.Xml.Serialization;
    using PrilaVo;

    public class JalsanorConnectsTo
    {
        [XmlAttribute] public string jalsanorUniqueIdentifier;
        [XmlAttribute] public string moduleIdent;
        [XmlAttribute] public string eCatRevision;
        [XmlAttribute] public string slot;
        [XmlAttribute("safePlcUniqueIdentifier")] public int safePlcUniqueIdentifier;

        public int ModuleIdentInt()
        {
            return LORRITORModel.parseModuleIdent(moduleIdent);
        }
    }
}
