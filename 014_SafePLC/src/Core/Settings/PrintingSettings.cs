/*
 * Printing choices that the settings XML keeps between runs: zoom, unit, margins, page range,
 * orientation, paper name and dimensions, grid flag and number of copies. Initialize writes the
 * defaults. Because the serializer does not call constructors, Initialize is called again from the
 * pre-deserialization hook, so fields missing from a file end up with these defaults rather than
 * zero or null.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Printing;

namespace SafePLC.Core.Settings
{
    [DataContractAttribute(IsReference = false)]
    public class PrintingSettings
    {
        #region Private Fields
        /// <summary>
        /// Each field name becomes an XML element name, so renaming one loses its stored value in
        /// existing files.
        /// </summary>
        [DataMemberAttribute]
        private double _zoom;
        [DataMemberAttribute]
        private string _unit;
        [DataMemberAttribute]
        private double _topMargin;
        [DataMemberAttribute]
        private double _rightMargin;
        [DataMemberAttribute]
        private string _pageRange;
        [DataMemberAttribute]
        private PageOrientation _pageOrientation;
        [DataMemberAttribute]
        private double _pageMediaSizeWidth;
        [DataMemberAttribute]
        private PageMediaSizeName _pageMediaSizeName;
        [DataMemberAttribute]
        private double _pageMediaSizeHeight;
        [DataMemberAttribute]
        private double _leftMargin;
        [DataMemberAttribute]
        private bool _isGridVisible;
        [DataMemberAttribute]
        private int _copyCount;
        [DataMemberAttribute]
        private double _bottomMargin;
        #endregion

        public PrintingSettings()
        {
            Initialize();
        }

        private void Initialize()
        {
            _zoom = 75d;
            _unit = "mm";
            _topMargin = 0d;
            _rightMargin = 0d;
            _pageRange = "";
            _pageOrientation = PageOrientation.Landscape;
            // The d suffix only marks a double literal; these dimensions are not derived from the
            // ISOA4 name and are not updated when it changes.
            _pageMediaSizeWidth = 793.7007874015748d;
            _pageMediaSizeName = PageMediaSizeName.ISOA4;
            _pageMediaSizeHeight = 1122.5196850393702d;
            _leftMargin = 0d;
            _isGridVisible = true;
            _copyCount = 1;
            _bottomMargin = 0d;
        }

        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Compact pass-through properties: no setter validates or raises a change notification, so
        /// any value, even a negative margin, is stored and later saved.
        /// </summary>
        public double Zoom { get { return _zoom; } set { _zoom = value; } }
        public string Unit { get { return _unit; } set { _unit = value; } }
        public double TopMargin { get { return _topMargin; } set { _topMargin = value; } }
        public double RightMargin { get { return _rightMargin; } set { _rightMargin = value; } }
        public string PageRange { get { return _pageRange; } set { _pageRange = value; } }
        public PageOrientation PageOrientation { get { return _pageOrientation; } set { _pageOrientation = value; } }
        public double PageMediaSizeWidth { get { return _pageMediaSizeWidth; } set { _pageMediaSizeWidth = value; } }
        public PageMediaSizeName PageMediaSizeName { get { return _pageMediaSizeName; } set { _pageMediaSizeName = value; } }
        public double PageMediaSizeHeight { get { return _pageMediaSizeHeight; } set { _pageMediaSizeHeight = value; } }
        public double LeftMargin { get { return _leftMargin; } set { _leftMargin = value; } }
        public bool IsGridVisible { get { return _isGridVisible; } set { _isGridVisible = value; } }
        /// <summary>
        /// CopyCount starts at 1 but accepts any int.
        /// </summary>
        public int CopyCount { get { return _copyCount; } set { _copyCount = value; } }
        public double BottomMargin { get { return _bottomMargin; } set { _bottomMargin = value; } }
    }
}
