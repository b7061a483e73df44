/*
 * Data-contract model of a title item's text styling, with every setter recording an undo entry
 * before the change. Font family and weight are WPF objects that are not serialized, so each is
 * mirrored in a string field that is. Deserialization runs no constructor, so the getters rebuild
 * those objects from the strings on first read. Size and colors are serialized directly.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using SafePLC.Core;
using System.Windows.Media;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.Core.Interfaces;
using PrilaVo;

namespace SafePLC.MVVM.Model
{    
    /// <summary>The visual title item.</summary>
    [DataContract(IsReference = false)]
    class VisualTitleItemM : VisualItemM
    {
        #region Fields
        [DataMember]
        double _fontSize;

        /// <summary>
        /// Not serialized. These stay null after deserialization until the matching getter rebuilds
        /// them.
        /// </summary>
        System.Windows.Media.FontFamily _fontFamily;
        Nullable<FontWeight> _fontWeight;

        /// <summary>
        /// Persisted form of the family. The setter and the constructor keep it in step with
        /// _fontFamily.
        /// </summary>
        [DataMember]
        string _fontFamilyAsString;

        [DataMember]
        string _fontWeightAsString;

        [DataMember]
        Color _textColor;
        [DataMember]
        Color _backgroundColor;
        #endregion
        
        


        public System.Windows.Media.FontFamily FontFamily
        {
            get
            {
                // Rebuilt from the string and cached. Returns null if both fields are null.
                if (_fontFamily == null && _fontFamilyAsString != null)
                {
                    _fontFamily = new System.Windows.Media.FontFamily(_fontFamilyAsString);
                }

                return _fontFamily;
            }
            set
            {
                // The undo entry is taken before the fields change, so it holds the old value. The
                // value must be non-null, because its ToString is stored.
                Undo.OnChangingProperty(this, "FontFamily", FontFamily, value, true, true);
                _fontFamily = value;
                _fontFamilyAsString = value.ToString();
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                // Example: a stored "Bold" converts through FontWeightConverter and is cached. An
                // empty or unconvertible string leaves _fontWeight null.
                if (!_fontWeight.HasValue && !String.IsNullOrEmpty(_fontWeightAsString))
                {
                    FontWeightConverter fwc = new FontWeightConverter();
                    if (fwc.CanConvertFrom(_fontWeightAsString.GetType()))
                    {
                        object convertedFontWeight = fwc.ConvertFromInvariantString(_fontWeightAsString);

                        if (convertedFontWeight is FontWeight)
                        {
                            _fontWeight = (FontWeight) convertedFontWeight;
                        }
                    }
                }
                // The default weight is returned without being cached, so a later read tries the
                // conversion again.
                if (!_fontWeight.HasValue)
                    return Constants.TextItemDefaultFontWeight;
                return _fontWeight.Value;
            }
            set
            {
                // Reads the getter first, so the undo entry holds the resolved old weight,
                // including the default when nothing was stored.
                Undo.OnChangingProperty(this, "FontWeight", FontWeight, value, true, true);
                _fontWeight = value;
                _fontWeightAsString = value.ToString();
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                // Recorded against the field name, not the property name as the font setters do.
                Undo.OnChangingField(this, "_fontSize", _fontSize, value, true, true);
                _fontSize = value;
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

        #region Constructors

        public VisualTitleItemM(int version, ElementData elementData, VisualData visualData)
            : base(version, elementData, visualData)
        {
            // Defaults are Segoe UI, the shared default weight, size 14, and the constant text and
            // background colors. The strings are filled here too, so a newly built item serializes
            // complete.
            _fontFamily = new System.Windows.Media.FontFamily("Segoe UI");
            _fontFamilyAsString = _fontFamily.ToString();

            _fontWeight = Constants.TextItemDefaultFontWeight;
            _fontWeightAsString = _fontWeight.ToString();
            _fontSize = 14d;

            _textColor = Constants.TextItemDefaultFontColor;
            _backgroundColor = Constants.TitleItemDefaultBackgroundColor;
        }
        #endregion
    }
}
