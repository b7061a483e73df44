/*
 * Condition that tests a single input for null or an empty string, or the opposite when built in
 * IsNotNullAndNotEmpty mode. Parse takes the trimmed element text, rejects empty text and anything
 * BoolFunction.TestForExpression treats as an expression, passes it to FillInputs and keeps the
 * name without braces. Evaluate reads that name from the inputs and returns a boxed bool.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    class IsNullOrEmptyProperty : BaseCode
    {
        private string _left;
        private bool _actAsIsNotNullAndNotEmpty;

        public string Left
        {
            get { return _left; }
            set { _left = value; }
        }

        public bool ActAsIsNotNullAndNotEmpty
        {
            get { return _actAsIsNotNullAndNotEmpty; }
            set { _actAsIsNotNullAndNotEmpty = value; }
        }

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // Looking up a name that is not in the inputs throws KeyNotFoundException.
            object o = inputs[_left];

            if (_actAsIsNotNullAndNotEmpty)
            {
                // Whitespace-only strings and non-string values like 0 or false count as present,
                // so they pass this test.
                return (o != null && !(o is string && string.IsNullOrEmpty((string)o)));
            }

            return o == null || (o is string && string.IsNullOrEmpty((string)o));
        }

        /// <summary>
        /// The mode comes from the caller's flag. A leading '!' in the text changes only how many
        /// characters are cut, not the result.
        /// </summary>
        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, bool actAsIsNotNullAndNotEmpty, ref string error)
        {
            IsNullOrEmptyProperty result = new IsNullOrEmptyProperty();

            result.NodeLocationInfo = parentNode.GetLocationInfo();
            result._actAsIsNotNullAndNotEmpty = actAsIsNotNullAndNotEmpty;

            string inp = parentNode.Value.Trim();

            if (inp.Length == 0)
            {
                result.AddErrorLine(ref error, "Empty IsNullOrEmpty condition.");
                return null;
            }

            // Compound conditions are refused here, and the message names the mode being parsed.
            if (BoolFunction.TestForExpression(inp))
            {
                string errorText = "Expression found in ";

                if (result._actAsIsNotNullAndNotEmpty)
                {
                    errorText += "IsNotNullAndNotEmpty";
                }
                else
                {
                    errorText += "IsNullOrEmpty";
                }

                errorText += " instead simple property.\r\nParsing text: " + inp;

                result.AddErrorLine(ref error, errorText);

                return null;
            }

            FillInputs(inp, inputs, ref error, result);

            // Example: !{Speed} (length 8) yields Substring(2, 5) and {Speed} (length 7) yields
            // Substring(1, 5), both Speed.
            if (inp.IndexOf("!{") == 0)
            {
                result._left = inp.Substring(2, inp.Length - 3);
            }
            else
            {
                result._left = inp.Substring(1, inp.Length - 2);
            }

            return result;
        }
    }
}
