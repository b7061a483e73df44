/*
 * Models a saved canvas text item whose font, sizes, colors and border are serialized, all set to
 * defaults in the constructor. Font family and weight are saved as strings, and their WPF objects
 * live in non-serialized fields that the getters rebuild lazily after loading. Every setter hands
 * the old and new value to the undo framework before assigning.
 */
namespace SafePLC.MVVM.Model.Document
{
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Media;
    using SafePLC.Core.UndoFw;

    /// <summary>
    /// Saved text item
    /// </summary>
    [DataContract(IsReference = false)]
    internal class VisualTextItemM : VisualCanvasItemM
    {
        private const double DefaultFontSize = 20;

        /// <summary>
        /// Not serialized; null after deserialization until FontFamily is read.
        /// </summary>
        private FontFamily _fontFamily;
        /// <summary>
        /// Null means not yet resolved from _fontWeightAsString, which is the state after loading.
        /// </summary>
        private FontWeight? _fontWeight;

        [DataMember] private string _fontFamilyAsString;
        [DataMember] private string _fontWeightAsString;
        /// <summary>
        /// Defaults are set only in the constructor, which deserialization skips, so a value
        /// missing from the stream stays at its type default, e.g. 0 for a size.
        /// </summary>
        [DataMember] private double _fontSize;
        [DataMember] private double _scaledFontSize;
        [DataMember] private Color _textColor;
        [DataMember] private Color _backgroundColor;
        [DataMember] private Color _borderColor;
        [DataMember] private double _borderThickness;

        public VisualTextItemM(int version, ElementData elementData, VisualData visualData) : base(version, elementData, visualData)
        {
            // The string forms are filled together with the objects, so a new item saves its font
            // even if the getters are never read.
            _fontFamily = new FontFamily("Segoe UI");
            _fontFamilyAsString = _fontFamily.ToString();
            _fontWeight = Core.Constants.TextItemDefaultFontWeight;
            _fontWeightAsString = _fontWeight.ToString();
            _fontSize = DefaultFontSize;
            _scaledFontSize = DefaultFontSize;
            _textColor = Core.Constants.TextItemDefaultFontColor;
            _backgroundColor = Core.Constants.TextItemDefaultBackgroundColor;
            _borderColor = Core.Constants.TextItemDefaultBorderColor;
            _borderThickness = 0;
        }

        public override Core.ICloneableObj Clone(Core.CloneMgr mgr)
        {
            var clone = (VisualTextItemM)base.Clone(mgr);
            DropTarget = SchemeTypeM.NotDefined;
            return clone;
        }

        public FontFamily FontFamily
        {
            get
            {
                if (_fontFamily == null && _fontFamilyAsString != null)
                {
                    // Recreated from the saved name on the first read and cached for later reads.
                    _fontFamily = new FontFamily(_fontFamilyAsString);
                }
                return _fontFamily;
            }
            set
            {
                // The old value comes from the getter, which may first rebuild the family.
                Undo.OnChangingProperty(this, nameof(FontFamily), FontFamily, value, true, true);
                _fontFamily = value;
                // Updating the string is what persists the change; a null value throws on
                // ToString.
                _fontFamilyAsString = value.ToString();
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                // Parses the saved name with the invariant culture; if no FontWeight results, the
                // field stays null and the next read tries again.
                if (_fontWeight == null && !string.IsNullOrEmpty(_fontWeightAsString))
                {
                    var converter = new FontWeightConverter();
                    if (converter.CanConvertFrom(_fontWeightAsString.GetType()))
                    {
                        var obj = converter.ConvertFromInvariantString(_fontWeightAsString);
                        if (obj is FontWeight weight)
                            _fontWeight = weight;
                    }
                }
                return _fontWeight ?? Core.Constants.TextItemDefaultFontWeight;
            }
            set
            {
                // The raw nullable field is passed as the old value, so it is null if the getter
                // has not run since loading.
                Undo.OnChangingProperty(this, nameof(FontWeight), _fontWeight, value, true, true);
                _fontWeight = value;
                _fontWeightAsString = value.ToString();
            }
        }

        public double FontSize
        {
            get => _fontSize;
            set
            {
                // nameof on the private field keeps the field name passed to undo in step with
                // renames.
                Undo.OnChangingField(this, nameof(_fontSize), _fontSize, value, true, true);
                _fontSize = value;
            }
        }

        public double ScaledFontSize
        {
            get => _scaledFontSize;
            set
            {
                Undo.OnChangingField(this, nameof(_scaledFontSize), _scaledFontSize, value, true, true);
                _scaledFontSize = value;
            }
        }

        public Color TextColor
        {
            get => _textColor;
            set
            {
                Undo.OnChangingField(this, nameof(_textColor), _textColor, value, true, true);
                _textColor = value;
            }
        }

        public Color BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                Undo.OnChangingField(this, nameof(_backgroundColor), _backgroundColor, value, true, true);
                _backgroundColor = value;
            }
        }

        public Color BorderColor
        {
            get => _borderColor;
            set
            {
                Undo.OnChangingField(this, nameof(_borderColor), _borderColor, value, true, true);
                _borderColor = value;
            }
        }

        public double BorderThickness
        {
            get => _borderThickness;
            set
            {
                Undo.OnChangingField(this, nameof(_borderThickness), _borderThickness, value, true, true);
                _borderThickness = value;
            }
        }
    }
}
