/*
 * Condition that tests a single named input for null or an empty string, or the inverse when built
 * as IsNotNullAndNotEmpty. Parse accepts only a braced reference such as {Speed} or !{Speed},
 * rejecting empty text and anything BoolFunction.TestForExpression flags, and keeps the bare name.
 * Evaluate looks that name up in the inputs and returns a boxed bool.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using SafePLC.Core.Configuration;
using SafePLC.Core.Diagnosis;
using SafePLC.Core.Utilities;
using SafePLC.Core;
using SafePLC.Core.DebugExport;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
    class IsNullOrEmptyProperty : BaseCode
    {
        #region Members to serialize
        #endregion Members to serialize


        string _left = null;
        bool _actAsIsNotNullAndNotEmpty = false;

        #region Properties
        public string Left { get { return _left; } set { _left = value; } }
        public bool ActAsIsNotNullAndNotEmpty { get { return _actAsIsNotNullAndNotEmpty; } set { _actAsIsNotNullAndNotEmpty = value; } }
        #endregion

        #region Methods
        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            // The indexer throws KeyNotFoundException if the name is absent from the inputs.
            object leftResult = inputs[_left];
            if (_actAsIsNotNullAndNotEmpty)
            {
                // Only null and the empty string count as empty. A whitespace string and
                // non-string values such as 0 or false count as present.
                return !(leftResult == null || (leftResult is string && string.IsNullOrEmpty((string)leftResult)));
            }
            else
            {
                return (leftResult == null || (leftResult is string && string.IsNullOrEmpty((string)leftResult)));
            }
        }
        #endregion

        #region Parsing
        /// <summary>
        /// Negation comes from actAsIsNotNullAndNotEmpty. A leading '!' in the text is only
        /// stripped and does not invert the test.
        /// </summary>
        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, bool actAsIsNotNullAndNotEmpty, ref string error)
        {
            IsNullOrEmptyProperty cond = new IsNullOrEmptyProperty();
            cond._xmlPath = parentNode.GetXmlPath();
            
            cond._actAsIsNotNullAndNotEmpty = actAsIsNotNullAndNotEmpty;
            string condStr = parentNode.InnerText.Trim();

            if (condStr.Length == 0)
            {
                cond.AddErrorLine(ref error, "Empty IsNullOrEmpty condition.");
                return null;
            }
            else if (BoolFunction.TestForExpression(condStr))
            {
                string errorMsg = "Expression found in ";
                if (cond._actAsIsNotNullAndNotEmpty)
                    errorMsg += "IsNotNullAndNotEmpty";
                else
                    errorMsg += "IsNullOrEmpty";
                errorMsg += " instead simple property.\r\nParsing text: " + condStr;

                cond.AddErrorLine(ref error, errorMsg);
                return null;
            }
            else
            {//must be property e.g. {Property}

                // The braced text goes to BaseCode.FillInputs with the parse-time inputs before
                // the bare name is extracted.
                BaseCode.FillInputs(condStr, inputs, ref error, cond);

                // Example: !{Speed} (length 8) takes Substring(2, 5) and {Speed} (length 7) takes
                // Substring(1, 5), both giving Speed.
                if (condStr.IndexOf("!{") == 0)
                    cond._left = condStr.Substring(2, condStr.Length - 3);
                else
                    cond._left = condStr.Substring(1, condStr.Length - 2);//remove {}
            }

            return cond;
        }

        #endregion

    }
}
