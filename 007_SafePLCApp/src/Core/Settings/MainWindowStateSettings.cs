/*
 * Holds the main window's position, size and state for serialization. Defaults are left 0, top 0,
 * width 1000, height 700 and Normal. They are applied at construction and again before
 * deserialization, because the serializer skips constructors, so members missing from the file
 * keep their defaults.
 */
using System.Runtime.Serialization;
using System.Windows;

namespace SafePLCApp.Core.Settings
{
    [DataContract]
    public class MainWindowStateSettings
    {
        [DataMember]
        private double _left;

        [DataMember]
        private double _top;

        [DataMember]
        private double _height;

        [DataMember]
        private double _width;

        /// <summary>
        /// Serialized with the rest, so a maximized or minimized state can be restored along with
        /// the bounds.
        /// </summary>
        [DataMember]
        private WindowState _windowState;

        public MainWindowStateSettings()
        {
            Initialize();
        }

        private void Initialize()
        {
            _left = 0;
            _top = 0;
            _height = 700;
            _width = 1000;
            _windowState = WindowState.Normal;
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        public double Left
        {
            get { return _left; }
            set { _left = value; }
        }

        public double Top
        {
            get { return _top; }
            set { _top = value; }
        }

        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public WindowState WindowState
        {
            get { return _windowState; }
            set { _windowState = value; }
        }
    }


}
