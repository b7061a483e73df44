/*
 * Adds to a logical item the scheme type it belongs to, fixed at construction, and a text color
 * that starts at the default font color and changes through the undo framework.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using SafePLC;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    class LogicalTerminalInM : LogicalItemM
    {
        public LogicalTerminalInM(int version, ElementData elementData, string instanceLogicalType, SchemeTypeM type)
            : base(version, elementData, instanceLogicalType)
        {
            _type = type;
            _textColor = Constants.TextItemDefaultFontColor;
        }

        public SchemeTypeM Type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// No equality check: assigning the same color still goes through the undo call.
        /// </summary>
        public Color TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                Undo.OnChangingField(this, "_textColor", _textColor, value);
                _textColor = value;
            }
        }

        [DataMember]
        private readonly SchemeTypeM _type;

        /// <summary>
        /// Set to Constants.TextItemDefaultFontColor only in the constructor; a loaded item holds
        /// whatever was serialized.
        /// </summary>
        [DataMember]
        private Color _textColor;
    }
}
