/*
 * Adds to a logical item its scheme type, fixed at construction, and a text color that starts at
 * the default font color and changes through the undo framework.
 */
using System;
using System.Windows.Media;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    internal class LogicalTerminalInM : LogicalItemM
    {
        [DataMember]
        private readonly SchemeTypeM _type;
        [DataMember]
        private Color _textColor;

        public LogicalTerminalInM(int version, ElementData elementData, string instanceLogicalType, SchemeTypeM type)
            : base(version, elementData, instanceLogicalType)
        {
            _type = type;
            _textColor = Constants.TextItemDefaultFontColor;
        }

        public SchemeTypeM Type { get { return _type; } }

        public Color TextColor
        {
            get { return _textColor; }
            // Every assignment, even of an equal color, goes through the undo call, which is
            // passed undoAndSave: true.
            set
            {
                Undo.OnChangingField(this, "_textColor", _textColor, value, undoAndSave: true);
                _textColor = value;
            }
        }
    }
}
