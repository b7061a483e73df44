/*
 * Checks whether one named input is null, or is not null when ActAsIsNotNull is set. Parse takes
 * the node's trimmed text, rejects empty text and anything BoolFunction.TestForExpression accepts,
 * hands the text to FillInputs, and keeps the bare name in Left. Evaluate reads that name from
 * inputs and returns a bool; device and item are passed in but not read.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    internal class IsNullProperty : BaseCode
    {
        #region Variables

        /// <summary>
        /// The input key, stored without "{", "}" or a leading "!".
        /// </summary>
        string _left;
        /// <summary>
        /// When true, Evaluate reports not-null instead of null.
        /// </summary>
        bool _actAsIsNotNull;
        #endregion

        #region Methods

        public string Left { get { return _left; } set { _left = value; } }
        public bool ActAsIsNotNull { get { return _actAsIsNotNull; } set { _actAsIsNotNull = value; } }

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // The key must be present in inputs, since the Dictionary indexer throws
            // KeyNotFoundException for a missing key.
            var leftItem = inputs[_left];
            if (_actAsIsNotNull)
            {
                return leftItem != null;
            }
            return leftItem == null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, bool actAsIsNotNull, ref string error)
        {
            var result = new IsNullProperty() { NodeLocationInfo = parentNode.GetLocationInfo() };
            // Set by the caller, not from the text. "!{X}" parses like "{X}", and the "!" does not
            // invert the result.
            result._actAsIsNotNull = actAsIsNotNull;
            // Value joins all descendant text; surrounding whitespace is removed before the
            // checks.
            var value = parentNode.Value.Trim();
            if (value.Length == 0)
            {
                result.AddErrorLine(ref error, "Empty IsNullProperty condition.");
                return null;
            }
            // Test for expression
            if (BoolFunction.TestForExpression(value))
            {
                // The error names the test kind being parsed, "IsNull" or "IsNotNull", followed by
                // the offending text.
                string errorText = "Expression found in ";
                if (result._actAsIsNotNull)
                {
                    errorText += "IsNotNull";
                }
                else
                {
                    errorText += "IsNull";
                }
                errorText += " instead simple property.\r\n" +
                    "Parsing text: " + value;
                result.AddErrorLine(ref error, errorText);
                return null;
            }
            // FillInputs receives the full braced text with the shared inputs dictionary, before
            // the braces are stripped.
            FillInputs(value, inputs, ref error, result);
            // For example, "!{Speed}" and "{Speed}" both leave "Speed" in _left.
            if (value.IndexOf("!{") == 0)
            {
                // Remove "!{" from the beggining and "}" from the end
                result._left = value.Substring(2, value.Length - 3);
            }
            else
            {
                // Remove "{" from the beggining and "}" from the end
                result._left = value.Substring(1, value.Length - 2);
            }
            return result;
        }
        #endregion
    }
}
