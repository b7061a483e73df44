/*
 * Replaces every occurrence of the Old attribute text with the New text and always writes the
 * result to Acc. When the element has inner text, that text is evaluated as a string expression
 * and used as the source. Otherwise the string already in Acc is edited. Parse requires a
 * non-empty Old and a present, possibly empty, New, and registers variables used by the inner text
 * through FillInputs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    class ReplaceStringInstruction : BaseInstruction
    {
        /// <summary>
        /// Both stay null until Parse sets them, and Parse returns null if either is unusable.
        /// </summary>
        string _oldString = null;
        string _newString = null;

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            string expressionInstructionValue = null;
            // Empty inner text skips evaluation, so the current Acc value is edited instead.
            if (Right != null && Right.Length > 0)
            {
                expressionInstructionValue = EvaluateInputAsString(Right, inputs, ref error);
            }

            // Not option to include variable defined on the left side since this would be to overloaded.
            if (expressionInstructionValue == null)
            {
                // Acc must exist in inputs because the indexer throws on a missing key. A
                // non-string value adds an error and leaves Acc unchanged.
                if (inputs["Acc"] is string)
                {
                    // String.Replace changes every occurrence. Example: Acc "A_B_C" with Old "_"
                    // and New "." becomes "A.B.C".
                    inputs["Acc"] = (inputs["Acc"] as string).Replace(_oldString, _newString);
                }
                else
                {
                    AddErrorLine(ref error, "Using ReplaceString instruction is allowed only for string. Found: " + inputs["Acc"].GetType().ToString() + ".");
                }
            }
            else // There is right side in ReplaceString instruction, which is different then null.
                inputs["Acc"] = expressionInstructionValue.Replace(_oldString, _newString);

                return null;
        }

        new public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            ReplaceStringInstruction newReplaceStringInstruction = new ReplaceStringInstruction();
            newReplaceStringInstruction._xmlPath = SafePLC.Core.Utilities.XmlExtension.GetXmlPath(parentNode);

            // A node without attributes cannot provide Old or New, so parsing stops early.
            if (parentNode.Attributes == null)
            {
                newReplaceStringInstruction.AddErrorLine(ref error, "Missing Old and New attributes in ReplaceStringInstruction.");
                return null;
            }

            if (parentNode.Attributes["Old"] != null)
                newReplaceStringInstruction._oldString = parentNode.Attributes["Old"].InnerText;
            // Old must be non-empty because String.Replace throws on an empty search string.
            if (String.IsNullOrEmpty(newReplaceStringInstruction._oldString))
            {
                newReplaceStringInstruction.AddErrorLine(ref error, "Old attribute of ReplaceString is missing or empty.");
                return null;
            }

            if (parentNode.Attributes["New"] != null)
                newReplaceStringInstruction._newString = parentNode.Attributes["New"].InnerText;
            // New may be empty, which deletes every occurrence of Old; only a missing attribute is
            // rejected.
            if (newReplaceStringInstruction._newString == null)
            {
                newReplaceStringInstruction.AddErrorLine(ref error, "New attribute of ReplaceString is missing.");
                return null;
            }

            // InnerText joins the text of all descendant nodes into the source expression.
            newReplaceStringInstruction.Right = parentNode.InnerText;
            if (newReplaceStringInstruction.Right != null && newReplaceStringInstruction.Right.Length > 0)
            {
                FillInputs(newReplaceStringInstruction.Right, inputs, ref error, newReplaceStringInstruction);
            }

            return newReplaceStringInstruction;
        }
    }
}
