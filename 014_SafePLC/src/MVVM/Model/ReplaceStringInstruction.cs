/*
 * Replaces every occurrence of the Old text with the New text and always writes the result to Acc.
 * The source is the inner text evaluated as a string expression when there is one, and otherwise
 * the string already held in Acc. Parse requires a non-empty Old and a present New, and registers
 * the variables used by the inner text through FillInputs.
 */
using System;
using System.Collections.Generic;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Xml;
using System.Xml.Linq;

namespace SafePLC.MVVM.Model
{
    class ReplaceStringInstruction : BaseInstruction
    {
        private string _oldString;
        private string _newString;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            string inString = null;
            // Without inner text, the current Acc string is used as the source.
            if (Right != null && Right.Length > 0)
            {
                inString = EvaluateInputAsString(Right, inputs, ref error);
            }
            if (inString == null)
            {
                // The indexer needs an Acc entry. A value that is not a string leaves Acc
                // unchanged and adds an error.
                if (inputs["Acc"] is String)
                {
                    inputs["Acc"] = (inputs["Acc"] as string).Replace(_oldString, _newString);
                }
                else
                {
                    AddErrorLine(ref error, "Using ReplaceString instruction is allowed only for string. Found: " + inputs["Acc"].GetType().ToString() + ".");
                }
            }
            else
            {
                // Every occurrence is replaced. Example: "A_B_C" with Old "_" and New "." gives
                // "A.B.C".
                inputs["Acc"] = inString.Replace(_oldString, _newString);
            }

            return null;
        }

        public static new BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            ReplaceStringInstruction result = new ReplaceStringInstruction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            if (parentNode.Attribute("Old") != null)
            {
                result._oldString = parentNode.Attribute("Old").Value;
            }

            // An empty Old is rejected, since String.Replace throws on an empty search string.
            if (String.IsNullOrEmpty(result._oldString))
            {
                result.AddErrorLine(ref error, "Old attribute of ReplaceString is missing or empty.");
                return null;
            }

            if (parentNode.Attribute("New") != null)
            {
                result._newString = parentNode.Attribute("New").Value;
            }

            // An empty New is allowed and removes each occurrence of Old.
            if (result._newString == null)
            {
                result.AddErrorLine(ref error, "New attribute of ReplaceString is missing.");
                return null;
            }

            // XElement.Value concatenates all descendant text, which becomes the optional source
            // expression.
            result.Right = parentNode.Value;

            if (result.Right != null && result.Right.Length > 0)
            {
                FillInputs(result.Right, inputs, ref error, result);
            }

            return result;
        }
    }
}
