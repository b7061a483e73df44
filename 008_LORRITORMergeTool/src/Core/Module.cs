namespace LORRITORMergeTool.Core {
    using System.Xml.Linq;

    /// <summary>
    /// Holds a module's identity and content together with the device and slot it belongs to.
    /// </summary>
    class Module {
        public string ModuleIdent { get; set; }
        public string ModuleClass { get; set; }
        public int DeviceId { get; set; }
        public int DeviceSlotId { get; set; }
        public XElement DeviceSlotContent { get; set; }
        public string ModuleContent { get; set; }

        /// <summary>
        /// A copy whose content can change without changing this one.
        /// </summary>
        public Module Copy() { return (Module)MemberwiseClone(); }
    }
}
