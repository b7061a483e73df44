/*
 * Translates a string through LocalizationMgr.GetString and stores the result in the To variable,
 * or in Acc when To is missing or empty. When the element has inner text, that text is evaluated
 * as a string expression and translated. Otherwise the current string value of the target variable
 * is translated in place. Parse registers the variables used by the inner text through FillInputs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using System.Xml.Linq;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    class TranslateInstruction : BaseInstruction
    {
        /// <summary>
        /// This is never left empty after Parse; it falls back to Acc.
        /// </summary>
        private string _targetVariable;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            string inString = null;
            // Without inner text, the current value of the target variable is used instead.
            if (Right != null && Right.Length > 0)
            {
                inString = EvaluateInputAsString(Right, inputs, ref error);
            }
            if (inString == null)
            {
                // The key is checked before the indexer is used, so a missing target reports an
                // error instead of throwing.
                if (inputs.ContainsKey(_targetVariable) && inputs[_targetVariable] is String)
                {
                    inputs[_targetVariable] = LocalizationMgr.GetString((inputs[_targetVariable] as string), false);
                }
                else
                {
                    // If the target key is missing or null, the message reports null as the found type.
                    object found;
                    inputs.TryGetValue(_targetVariable, out found);
                    AddErrorLine(ref error, "Using Translate instruction is allowed only for string. Found: " + (found == null ? "null" : found.GetType().ToString()) + ".");
                }
            }
            else
            {
                // Evaluated text replaces whatever the target held, whatever its previous type.
                inputs[_targetVariable] = LocalizationMgr.GetString(inString, false);
            }

            return null;
        }

        public static new BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            TranslateInstruction result = new TranslateInstruction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            result.Right = parentNode.Value;

            if (parentNode.Attribute("To") != null)
            {
                result._targetVariable = parentNode.Attribute("To").Value;
            }
            // An empty To value also falls back to Acc, not only a missing attribute.
            if (String.IsNullOrEmpty(result._targetVariable))
            {
                result._targetVariable = "Acc";
            }

            // Variables in the inner text are registered only when there is text to evaluate.
            if (result.Right != null && result.Right.Length > 0)
            {
                FillInputs(result.Right, inputs, ref error, result);
            }

            return result;
        }
    }
}
