/*
 * Serializable category description. It holds a list of PropertyInCategory entries, report, value
 * and lock keys, textbox width and height, and text-handling flags. Every accessor reads or writes
 * its field directly, with no validation, change notification or undo recording. Only the property
 * list gets an initial value.
 */
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;


namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class DescriptionGridCategory : BaseCategory
    {
        #region private attributes

        /// <summary>
        /// The initializer runs for new instances. DataContractSerializer does not run field
        /// initializers or constructors when it deserializes, so a loaded instance holds whatever
        /// list the stream contained.
        /// </summary>
        [DataMember]
        private UndoObservableCollection<PropertyInCategory> _propertiesIds = new UndoObservableCollection<PropertyInCategory>();

        [DataMember]
        private string _reportKey;
        [DataMember]
        private string _xmlValueKey;
        [DataMember]
        private string _xmlLockKey;
        /// <summary>
        /// Width and Height have no range check. Zero, negative or NaN values are stored exactly as
        /// given.
        /// </summary>
        [DataMember]
        private double _width;
        [DataMember]
        private double _height;
        [DataMember]
        private bool _wrapText;
        [DataMember]
        private bool _acceptsReturn;
        [DataMember]
        private bool _neverLoseFocus;

        #endregion

        #region public accessors

        /// <summary>
        /// The property has no setter, so callers can change the list's contents but cannot replace
        /// the collection instance.
        /// </summary>
        public UndoObservableCollection<PropertyInCategory> PropertiesIds
        {
            get { return _propertiesIds; }
        }

        public string ReportKey
        {
            get { return _reportKey; }
            set { _reportKey = value; }
        }

        public string XmlValueKey
        {
            get { return _xmlValueKey; }
            set { _xmlValueKey = value; }
        }

        public string XmlLockKey
        {
            get { return _xmlLockKey; }
            set { _xmlLockKey = value; }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public bool WrapText
        {
            get { return _wrapText; }
            set { _wrapText = value; }
        }

        public bool AcceptsReturn
        {
            get { return _acceptsReturn; }
            set { _acceptsReturn = value; }
        }

        public bool NeverLoseFocus
        {
            get { return _neverLoseFocus; }
            set { _neverLoseFocus = value; }
        }

        #endregion
    }
}
