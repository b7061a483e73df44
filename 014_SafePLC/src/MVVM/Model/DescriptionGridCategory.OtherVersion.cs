using System.Runtime.Serialization;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Serialized layout and keys for one text entry in the description grid.
    /// </summary>
    [DataContract]
    class DescriptionGridCategory : BaseCategory
    {
        #region Members to serialize
        /// <summary>
        /// The collection is created once and exposed get-only, so callers always work on this same
        /// instance.
        /// </summary>
        [DataMember]
        UndoObservableCollection<PropertyInCategory> _propertiesIds = new UndoObservableCollection<PropertyInCategory>();
        [DataMember]
        string _reportKey;
        [DataMember]
        string _xmlValueKey;
        [DataMember]
        string _xmlLockKey;
        /// <summary>
        /// Width and Height stay 0 when never assigned.
        /// </summary>
        [DataMember]
        double _width;
        [DataMember]
        double _height;
        [DataMember]
        bool _wrapText;
        [DataMember]
        bool _acceptsReturn;
        #endregion

        #region Methods

        /// <summary>
        /// List of key of properties which will be shown in category. If PropertyId specify file name, e.g. devicePhoto.png, image will be loaded.
        /// </summary>
        public UndoObservableCollection<PropertyInCategory> PropertiesIds { get { return _propertiesIds; } }
        /// <summary>
        /// Key, that will be used when report will be exporetd. Can have same key as XmlValueKey.
        /// </summary>
        public string ReportKey { get { return _reportKey; } set { _reportKey = value; } }
        /// <summary>
        /// Key, that will be used when .SPR project wil be saved/loaded. Can have same key as ReportKey.
        /// </summary>
        public string XmlValueKey { get { return _xmlValueKey; } set { _xmlValueKey = value; } }
        /// <summary>
        /// Key, that will be used when .SPR project wil be saved/loaded. Can have same key as ReportKey.
        /// </summary>
        public string XmlLockKey { get { return _xmlLockKey; } set { _xmlLockKey = value; } }
        /// <summary>
        /// Specify width of textbox
        /// </summary>
        public double Width { get { return _width; } set { _width = value; } }
        /// <summary>
        /// Specify height of textbox
        /// </summary>
        public double Height { get { return _height; } set { _height = value; } }
        /// <summary>
        /// These setters assign directly without Undo.OnChangingField, unlike BaseObjAttrib.Parent
        /// and LogicalEncoderCombItemM.AxisNumber.
        /// </summary>
        public bool WrapText { get { return _wrapText; } set { _wrapText = value; } }
        public bool AcceptsReturn { get { return _acceptsReturn; } set { _acceptsReturn = value; } }
        #endregion // Methods
    }

}
