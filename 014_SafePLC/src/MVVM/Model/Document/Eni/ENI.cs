using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SafePLC.MVVM.Model.Document.Eni
{
    #region device

    [Serializable()]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    public class Device
    {
        private SafeModule[] safeModuleListField;

        private uint identifierField;

        private string deviceNameField;

        private string vendorIDField;

        private string productCodeField;

        private string revisionField;

        private uint addressField;

        [XmlArrayItem(IsNullable = false)]
        public SafeModule[] SafeModuleList
        {
            get
            {
                return this.safeModuleListField;
            }
            set
            {
                this.safeModuleListField = value;
            }
        }

        [XmlAttribute]
        public uint Identifier
        {
            get
            {
                return this.identifierField;
            }
            set
            {
                this.identifierField = value;
            }
        }

        [XmlAttribute]
        public string deviceName
        {
            get
            {
                return this.deviceNameField;
            }
            set
            {
                this.deviceNameField = value;
            }
        }

        [XmlAttribute]
        public string VendorID
        {
            get
            {
                return this.vendorIDField;
            }
            set
            {
                this.vendorIDField = value;
            }
        }

        [XmlAttribute]
        public string ProductCode
        {
            get
            {
                return this.productCodeField;
            }
            set
            {
                this.productCodeField = value;
            }
        }

        [XmlAttribute]
        public string Revision
        {
            get
            {
                return this.revisionField;
            }
            set
            {
                this.revisionField = value;
            }
        }

        [XmlAttribute]
        public uint Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }
    }

    [Serializable()]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    public class SafeModule
    {
        private СonnectsTo connectsToField;

        private string moduleIdentField;

        private uint slotField;

        private uint fsoeSlaveAddressField;

        public СonnectsTo ConnectsTo
        {
            get
            {
                return this.connectsToField;
            }
            set
            {
                this.connectsToField = value;
            }
        }

        [XmlAttribute]
        public string moduleIdent
        {
            get
            {
                return this.moduleIdentField;
            }
            set
            {
                this.moduleIdentField = value;
            }
        }

        [XmlAttribute]
        public uint slot
        {
            get
            {
                return this.slotField;
            }
            set
            {
                this.slotField = value;
            }
        }

        [XmlAttribute]
        public uint fsoeSlaveAddress
        {
            get
            {
                return this.fsoeSlaveAddressField;
            }
            set
            {
                this.fsoeSlaveAddressField = value;
            }
        }
    }

    [Serializable()]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    public class СonnectsTo
    {
        private string moduleIdentField;

        private uint slotField;

        private uint identifierField;

        [XmlAttribute()]
        public string moduleIdent
        {
            get
            {
                return this.moduleIdentField;
            }
            set
            {
                this.moduleIdentField = value;
            }
        }

        [XmlAttribute()]
        public uint slot
        {
            get
            {
                return this.slotField;
            }
            set
            {
                this.slotField = value;
            }
        }

        [XmlAttribute()]
        public uint Identifier
        {
            get
            {
                return this.identifierField;
            }
            set
            {
                this.identifierField = value;
            }
        }
    }

    #endregion
}
