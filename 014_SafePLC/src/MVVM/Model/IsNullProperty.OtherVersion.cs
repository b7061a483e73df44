/*
 * Tests whether one named input is null, or is not null when ActAsIsNotNull is set. Parse takes
 * the node's trimmed text, which must be a single braced reference such as "{Name}" or "!{Name}".
 * It rejects empty text and expressions, and stores the bare name in Left. Evaluate looks that
 * name up in inputs and returns a bool.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Utilities;
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Code that tests whether a property value is null (or not null)
    /// </summary>
    class IsNullProperty: BaseCode
    {
        /// <summary>
        /// The input key without braces or a leading "!".
        /// </summary>
        String _left = null;
        /// <summary>
        /// When true, the result is inverted into a not-null test.
        /// </summary>
        Boolean _actAsIsNotNull = false;

        public String Left
        {
            get
            {
                return _left;
            }
            set
            {
                _left = value;
            }
        }

        public Boolean ActAsIsNotNull
        {
            get
            {
                return _actAsIsNotNull;
            }
            set
            {
                _actAsIsNotNull = value;
            }
        }

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            // The key must be present in inputs; the Dictionary indexer throws
            // KeyNotFoundException for a missing key.
            object left = inputs[_left];
            if (_actAsIsNotNull)
                return (left != null);
            else
                return (left == null);
        }

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, Boolean actAsIsNotNull, ref string error)
        {
            IsNullProperty code = new IsNullProperty();
            code._xmlPath = parentNode.GetXmlPath();
            // The caller decides null versus not-null; the node text does not affect this choice.
            code._actAsIsNotNull = actAsIsNotNull;

            // InnerText joins all descendant text, and it is trimmed before the checks.
            String property = parentNode.InnerText.Trim();

            if (property.Length == 0)
            {
                code.AddErrorLine(ref error, "Empty IsNullProperty condition.");
                return null;
            }
            else if (BoolFunction.TestForExpression(property))
            {
                // The error names the test kind being parsed, "IsNull" or "IsNotNull", followed by
                // the offending text.
                String errorText = "Expression found in ";
                if (code._actAsIsNotNull)
                    errorText += "IsNotNull";
                else
                    errorText += "IsNull";

                errorText += " instead simple property.\r\nParsing text: " + property;

                code.AddErrorLine(ref error, errorText);
                return null;
            }

            // FillInputs receives the full text, braces included, with the shared inputs
            // dictionary.
            FillInputs(property, inputs, ref error, code);

            // "!{Speed}" and "{Speed}" both give "Speed". The leading "!" is only stripped here,
            // and inversion comes only from actAsIsNotNull.
            if (property.IndexOf("!{") == 0)
                code._left = property.Substring(2, property.Length - 3);
            else
                code._left = property.Substring(1, property.Length - 2);

            return code;
        }
    }
}
