/*
 * Writes the evaluated element text to the application log as a warning. Parse keeps the raw text
 * as Right and passes it to FillInputs. Evaluate resolves it as a string and logs the literal text
 * "null" when resolution yields null, adding no error line of its own and returning null on both
 * paths.
 */
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Common.Code;
using SafePLC.Core.Utilities;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.Model
{
    class LogInstruction : BaseInstruction
    {
        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            var res = EvaluateInputAsString(Right, inputs, ref error);
            if (res == null) {
                SafePlcApi.Current.Log.AddWarning("null", true, true, false);
            } else {
                SafePlcApi.Current.Log.AddWarning(res.ToString(), true, true, false);
            }
            return null;
        }

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var instruction = new LogInstruction();

            instruction._xmlPath = parentNode.GetXmlPath();

            instruction.Right = parentNode.InnerText;

            FillInputs(instruction.Right, inputs, ref error, instruction);

            return instruction;
        }
    }
}
