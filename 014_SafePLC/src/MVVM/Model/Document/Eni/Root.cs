using System;
using System.Xml.Serialization;

namespace SafePLC.MVVM.Model.Document.Eni
{
    /// <summary>
    /// Root of an imported network topology (the devices of the network with their safe modules),
    /// read with the XmlSerializer like the other classes of this namespace.
    /// </summary>
    [Serializable()]
    [XmlRoot("Root", IsNullable = false)]
    public class Root
    {
        [XmlArrayItem(IsNullable = false)]
        public Device[] Devices { get; set; }
    }
}
