using System.Runtime.Serialization;

namespace SafePLC.Core.Settings
{
    /// <summary>
    /// Canvas preferences kept in the user settings XML file: the margin around the diagram, the
    /// grid line thickness and the zoom range and step (1.0 = 100 %).
    /// </summary>
    [DataContractAttribute(IsReference = false)]
    public class CanvasSettings
    {
        #region Private Fields
        [DataMemberAttribute]
        private double _canvasMargin;
        [DataMemberAttribute]
        private double _gridThickness;
        [DataMemberAttribute]
        private double _zoomMin;
        [DataMemberAttribute]
        private double _zoomMax;
        [DataMemberAttribute]
        private double _zoomIncrement;
        #endregion

        public CanvasSettings()
        {
            Initialize();
        }

        private void Initialize()
        {
            _canvasMargin = 20d;
            _gridThickness = 1d;
            // The ribbon offers zoom levels from 10 % to 500 %.
            _zoomMin = 0.1d;
            _zoomMax = 5d;
            _zoomIncrement = 0.1d;
        }

        /// <summary>
        /// Restores the defaults before deserialization, so members missing from the file keep
        /// them.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        public double CanvasMargin { get { return _canvasMargin; } set { _canvasMargin = value; } }
        public double GridThickness { get { return _gridThickness; } set { _gridThickness = value; } }
        public double ZoomMin { get { return _zoomMin; } set { _zoomMin = value; } }
        public double ZoomMax { get { return _zoomMax; } set { _zoomMax = value; } }
        public double ZoomIncrement { get { return _zoomIncrement; } set { _zoomIncrement = value; } }
    }
}
