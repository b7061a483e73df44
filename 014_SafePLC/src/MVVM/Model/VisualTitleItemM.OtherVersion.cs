using System.Windows;
using System.Windows.Media;

using SafePLC.Core;
using SafePLC.Core.UndoFw;

using System.Runtime.Serialization;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model.Compilation.Code;
using SafePLC.Base.Content;

namespace SafePLC.MVVM.Model {
    /// <summary>
    /// A Title Visual Item Model.
    /// </summary>
    [DataContract]
    internal class VisualTitleItemM : VisualItemM {
        #region Members

        /// <summary>
        /// FontSize of text.
        /// </summary>
        [DataMember]
        private double _fontSize;

        /// <summary>
        /// FontFamily of the selected text.
        /// </summary>
        private FontFamily _fontFamily;

        /// <summary>
        /// FontWeight of the selected text.
        /// </summary>
        private FontWeight? _fontWeight;

        /// <summary>
        /// FontFamily of the selected text - serialized as string.
        /// </summary>
        [DataMember]
        private string _fontFamilyAsString;

        /// <summary>
        /// FontWeight of the selected text - serialized as string.
        /// </summary>
        [DataMember]
        private string _fontWeightAsString;

        /// <summary>
        /// Foreground color of the selected text.
        /// </summary>
        [DataMember]
        private Color _textColor;

        /// <summary>
        /// Background color of the selected text.
        /// </summary>
        [DataMember]
        private Color _backgroundColor;

        #endregion

        #region Properties

        /// <summary>
        /// FontFamily of the selected text.
        /// </summary>
        public FontFamily FontFamily {
            // The font family is not a data member, so after deserialization it is null. It is
            // rebuilt here from the stored name the first time it is read.
            get {
                if (_fontFamily == null && _fontFamilyAsString != null) {
                    _fontFamily = new FontFamily(_fontFamilyAsString);
                }
                return _fontFamily;
            }
            set {
                // The undo entry is recorded before the fields change. The old value is read
                // through the getter, so a family that has not been rebuilt yet is rebuilt first.
                // The value must not be null, because its name is taken with ToString.
                Undo.OnChangingProperty(this, "FontFamily", FontFamily, value, true, true);
                _fontFamily = value;
                _fontFamilyAsString = value.ToString();
            }
        }

        /// <summary>
        /// FontWeight of the selected text.
        /// </summary>
        public FontWeight FontWeight {
            get {
                // The weight is parsed once from the stored string with the invariant converter
                // and then cached. If the string is empty or does not convert, the field stays
                // null and the default weight is returned on every read.
                if (!_fontWeight.HasValue && !string.IsNullOrEmpty(_fontWeightAsString)) {
                    var converter = new FontWeightConverter();
                    if (converter.CanConvertFrom(_fontWeightAsString.GetType())) {
                        var convertedFromString = converter.ConvertFromInvariantString(_fontWeightAsString);
                        if (convertedFromString is FontWeight) {
                            _fontWeight = (FontWeight)convertedFromString;
                        }
                    }
                }
                return _fontWeight == null ? Constants.TextItemDefaultFontWeight : _fontWeight.Value;
            }
            set {
                Undo.OnChangingProperty(this, "FontWeight", FontWeight, value, true, true);
                _fontWeight = value;
                _fontWeightAsString = value.ToString();
            }
        }

        /// <summary>
        /// FontSize of text.
        /// </summary>
        public double FontSize {
            get {
                return _fontSize;
            }
            set {
                // The name passed here matches the backing field. Keep the two in step if the
                // field is renamed; the same applies to the color setters.
                Undo.OnChangingField(this, "_fontSize", _fontSize, value, true, true);
                _fontSize = value;
            }
        }

        /// <summary>
        /// Foreground color of the selected text.
        /// </summary>
        public Color TextColor {
            get {
                return _textColor;
            }
            set {
                Undo.OnChangingField(this, "_textColor", _textColor, value, true, true);
                _textColor = value;
            }
        }

        /// <summary>
        /// Background color of the selected text.
        /// </summary>
        public Color BackgroundColor {
            get {
                return _backgroundColor;
            }
            set {
                Undo.OnChangingField(this, "_backgroundColor", _backgroundColor, value, true, true);
                _backgroundColor = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public VisualTitleItemM(int version, ElementData elementData, VisualData visualData)
            : base (version, elementData, visualData) {
            // Default fonts
            _fontFamily = new FontFamily("Segoe UI");
            // Both the object and its string form are filled, so a save made before any property
            // is touched still writes the font settings.
            _fontFamilyAsString = _fontFamily.ToString();
            _fontWeight = Constants.TextItemDefaultFontWeight;
            _fontWeightAsString = _fontWeight.ToString();
            _fontSize = 14;
            _textColor = Constants.TextItemDefaultFontColor;
            _backgroundColor = Constants.TitleItemDefaultBackgroundColor;
        }
        #endregion

    }
}
