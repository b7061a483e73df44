using System;
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Replaces a string with its localized text looked up through LocalizationMgr and writes it to
    /// the To variable (default Acc).
    /// </summary>
    class TranslateInstruction : BaseInstruction
    {
        string _targetVariable;

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            string expressionInstructionValue = null;
            if (Right != null && Right.Length > 0)
            {
                expressionInstructionValue = EvaluateInputAsString(Right, inputs, ref error);
            }

            if (expressionInstructionValue == null)
            {
                // Without a Right side, the target must already hold a string. Otherwise an error
                // is added and the value stays unchanged.
                if (inputs.ContainsKey(_targetVariable) && inputs[_targetVariable] is string)
                {
                    inputs[_targetVariable] = SafePLC.Core.LocalizationMgr.GetString((string)(inputs[_targetVariable]), false);
                }
                else
                {
                    AddErrorLine(ref error, "Using Translate instruction is allowed only for string. Found: " + (inputs.ContainsKey(_targetVariable) && inputs[_targetVariable] != null ? inputs[_targetVariable].GetType().ToString() : "null") + ".");
                }
            }
            else // There is right side in Translate instruction, which is different then null.
                inputs[_targetVariable] = SafePLC.Core.LocalizationMgr.GetString(expressionInstructionValue, false);

            return null;
        }

        new public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            TranslateInstruction newTranslateInstruction = new TranslateInstruction();
            newTranslateInstruction._xmlPath = SafePLC.Core.Utilities.XmlExtension.GetXmlPath(parentNode);

            newTranslateInstruction.Right = parentNode.InnerText; 

            if (parentNode.Attributes["To"] != null)
                newTranslateInstruction._targetVariable = parentNode.Attributes["To"].InnerText;
            // An empty To attribute also falls back to Acc, whereas SubtractInstruction keeps an
            // empty To as it is.
            if (String.IsNullOrEmpty(newTranslateInstruction._targetVariable))
                newTranslateInstruction._targetVariable = "Acc";

            if (newTranslateInstruction.Right != null && newTranslateInstruction.Right.Length > 0)
            {
                FillInputs(newTranslateInstruction.Right, inputs, ref error, newTranslateInstruction);
            }

            return newTranslateInstruction;
        }
    }
}
