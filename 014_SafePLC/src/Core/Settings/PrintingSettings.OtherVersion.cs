/*
 * Print options kept between runs: zoom, unit, four margins, page range, orientation, paper name
 * and size, grid visibility and copy count. Every field is a data member, so all of them travel
 * through the settings XML. Initialize provides the defaults both for new objects and before a
 * file is read. The properties only store and return values; nothing checks them against each
 * other.
 */
using System.Printing;
using System.Runtime.Serialization;

namespace SafePLC.Core.Settings
{
    [DataContract]
    public class PrintingSettings
    {
        /// <summary>
        /// Field names are the XML element names, so renaming one loses that value from existing
        /// files.
        /// </summary>
        [DataMember]
        private double _zoom;

        [DataMember]
        private string _unit;

        [DataMember]
        private double _topMargin;

        [DataMember]
        private double _rightMargin;

        [DataMember]
        private string _pageRange;

        /// <summary>
        /// Enums from System.Printing are written under their member names in the XML.
        /// </summary>
        [DataMember]
        private PageOrientation _pageOrientation;

        [DataMember]
        private double _pageMediaSizeWidth;

        [DataMember]
        private PageMediaSizeName _pageMediaSizeName;

        [DataMember]
        private double _pageMediaSizeHeight;

        [DataMember]
        private double _leftMargin;

        [DataMember]
        private bool _isGridVisible;

        [DataMember]
        private int _copyCount;

        [DataMember]
        private double _bottomMargin;

        public PrintingSettings()
        {
            Initialize();
        }

        private void Initialize()
        {
            _zoom                 = 75;
            _unit                 = "mm";
            _topMargin            = 0;
            _rightMargin          = 0;
            _pageRange            = "";
            _pageOrientation      = PageOrientation.Landscape;
            // The width and height are plain numbers stored next to the paper name; setting
            // PageMediaSizeName or PageOrientation later does not recompute them.
            _pageMediaSizeWidth   = 793.70078740157477;
            _pageMediaSizeName    = PageMediaSizeName.ISOA4;
            _pageMediaSizeHeight  = 1122.5196850393702;
            _leftMargin           = 0;
            _isGridVisible        = true;
            _copyCount            = 1;
            _bottomMargin         = 0;
        }
        
        /// <summary>
        /// Runs before member values are read, because the serializer bypasses the constructor; a
        /// value absent from the file keeps the default set here.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// The setters store values as given with no range checks, so a negative zoom or margin, or
        /// NaN, is kept and later saved.
        /// </summary>
        public double Zoom
        {
            get { return _zoom;  }
            set { _zoom = value; }
        }

        /// <summary>
        /// Unit is free text, and this class does not check it against any list.
        /// </summary>
        public string Unit
        {
            get { return _unit;  }
            set { _unit = value; }
        }

        public double TopMargin
        {
            get { return _topMargin;  }
            set { _topMargin = value; }
        }

        public double RightMargin
        {
            get { return _rightMargin;  }
            set { _rightMargin = value; }
        }

        /// <summary>
        /// PageRange is kept as an unparsed string and is empty by default.
        /// </summary>
        public string PageRange
        {
            get { return _pageRange;  }
            set { _pageRange = value; }
        }

        public PageOrientation PageOrientation
        {
            get { return _pageOrientation;  }
            set { _pageOrientation = value; }
        }

        public double PageMediaSizeWidth
        {
            get { return _pageMediaSizeWidth;  }
            set { _pageMediaSizeWidth = value; }
        }

        public PageMediaSizeName PageMediaSizeName
        {
            get { return _pageMediaSizeName;  }
            set { _pageMediaSizeName = value; }
        }

        public double PageMediaSizeHeight
        {
            get { return _pageMediaSizeHeight;  }
            set { _pageMediaSizeHeight = value; }
        }

        public double LeftMargin
        {
            get { return _leftMargin;  }
            set { _leftMargin = value; }
        }

        public bool IsGridVisible
        {
            get { return _isGridVisible;  }
            set { _isGridVisible = value; }
        }

        /// <summary>
        /// Any int is accepted, including zero or negative counts.
        /// </summary>
        public int CopyCount
        {
            get { return _copyCount;  }
            set { _copyCount = value; }
        }

        public double BottomMargin
        {
            get { return _bottomMargin;  }
            set { _bottomMargin = value; }
        }
    }
    
}
