/*
 * Models a text item on the canvas whose font, sizes, colors and border are serialized. Font
 * family and weight are saved as strings, and their WPF objects sit in non-serialized fields that
 * the getters rebuild lazily after loading. Each setter reports the old and new value to the undo
 * framework before assigning. Font family and weight are reported by property name, and the other
 * values by field name.
 */
using System;
using System.Windows;
using System.Runtime.Serialization;
using System.Windows.Media;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model.Library;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Document;

namespace SafePLC.MVVM.Model.Document
{
    [DataContract]
    class VisualTextItemM : VisualCanvasItemM
    {
        #region Member Variables
        [DataMember]
        String _fontFamilyAsString;
        [DataMember]
        String _fontWeightAsString;
        /// <summary>
        /// These initializers run only on construction; deserialization bypasses them, so values
        /// missing from the stream stay at their type defaults.
        /// </summary>
        [DataMember]
        double _fontSize = DefaultFontSize;
        [DataMember]
        double _scaledFontSize = DefaultFontSize;
        [DataMember]
        Color _textColor = Constants.TextItemDefaultFontColor;
        [DataMember]
        Color _backgroundColor = Constants.TextItemDefaultBackgroundColor;
        [DataMember]
        Color _borderColor = Constants.TextItemDefaultBorderColor;
        [DataMember]
        double _borderThickness;
        private const double DefaultFontSize = 20;

        /// <summary>
        /// Not serialized; null after loading until the FontFamily getter rebuilds it from the
        /// string.
        /// </summary>
        FontFamily _fontFamily;
        /// <summary>
        /// Nullable, so a loaded item whose weight is not yet resolved can be told apart from one
        /// already parsed.
        /// </summary>
        FontWeight? _fontWeight;
        #endregion // Member Variables

        #region Initialization and Cleanup
        public VisualTextItemM(int version, ElementData elementData, VisualData visualData)
            : base(version, elementData, visualData)
        {
            _fontFamily = new FontFamily("Segoe UI");
            _fontFamilyAsString = _fontFamily.ToString();
            _fontWeight = Constants.TextItemDefaultFontWeight;
            _fontWeightAsString = _fontWeight.ToString();
        }

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            VisualTextItemM o = (VisualTextItemM)base.Clone(mgr);
            this.DropTarget = SchemeTypeM.NotDefined;
            return o;
        }
        #endregion // Initialization and Cleanup

        #region Public Properties

        public FontFamily FontFamily
        {
            get
            {
                // Rebuilt on the first read after deserialization, then cached.
                if (_fontFamily == null && _fontFamilyAsString != null)
                    _fontFamily = new FontFamily(_fontFamilyAsString);
                return _fontFamily;
            }

            set 
            {
                // Reads the old value through the getter, so a family not yet rebuilt is created
                // first.
                Undo.OnChangingProperty(this, "FontFamily", FontFamily, value, true, true);
                _fontFamily = value;
                // Only the string is serialized, so updating it is what persists the change; a
                // null value throws here.
                _fontFamilyAsString = value.ToString();
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                // Parses the saved string with the invariant culture, e.g. "Bold". When no
                // FontWeight comes back, the field stays null, the default weight is returned and
                // parsing is tried again on the next read.
                if (_fontWeight == null && !String.IsNullOrEmpty(_fontWeightAsString))
                {
                    FontWeightConverter converter = new FontWeightConverter();
                    if (converter.CanConvertFrom(_fontWeightAsString.GetType()))
                    {
                        Object result = converter.ConvertFromInvariantString(_fontWeightAsString);
                        if (result is FontWeight)
                            _fontWeight = (FontWeight)result;
                    }
                }
                if (_fontWeight == null)
                    return Constants.TextItemDefaultFontWeight;
                else
                    return _fontWeight.Value;
            }

            set 
            {
                // Unlike the font family setter, this passes the raw field, which is still null if
                // the getter has not run since loading.
                Undo.OnChangingProperty(this, "FontWeight", _fontWeight, value, true, true);
                _fontWeight = value;
                _fontWeightAsString = value.ToString();
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                // The field name and the old value go to the undo framework, e.g. 20 when the size
                // changes from 20 to 14.
                Undo.OnChangingField(this, "_fontSize", _fontSize, value, true, true);
                _fontSize = value;
            }
        }

        public double ScaledFontSize
        {
            get { return _scaledFontSize; }
            set
            {
                Undo.OnChangingField(this, "_scaledFontSize", _scaledFontSize, value, true, true);
                _scaledFontSize = value;
            }
        }

        public Color TextColor
        {
            get { return _textColor; }
            set
            {
                Undo.OnChangingField(this, "_textColor", _textColor, value, true, true);
                _textColor = value;
            }
        }

        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                Undo.OnChangingField(this, "_backgroundColor", _backgroundColor, value, true, true);
                _backgroundColor = value;
            }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set
            {
                Undo.OnChangingField(this, "_borderColor", _borderColor, value, true, true);
                _borderColor = value;
            }
        }
        public double BorderThickness
        {
            get { return _borderThickness; }
            set
            {
                Undo.OnChangingField(this, "_borderThickness", _borderThickness, value, true, true);
                _borderThickness = value;
            }
        }

        #endregion // Public Properties
    }
}
