/*
 * Logs the string value of the element's expression as a warning through SafePlcApi. Parse stores
 * the element text as Right and passes it to FillInputs. Evaluate logs the resolved text, or the
 * word "null" when resolution yields null, and returns null either way.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    class LogInstruction : BaseInstruction
    {
        public override Object Evaluate(Dictionary<string, Object> inputs, MVVM.ViewModel.Document.LogicalDeviceVM device, MVVM.ViewModel.Document.ObjectVM item, ref string error)
        {
            var txt = EvaluateInputAsString(Right, inputs, ref error);
            if (txt == null)
                SafePlcApi.Current.Log.AddWarning("null");
            else
                SafePlcApi.Current.Log.AddWarning(txt.ToString());
            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, Object> inputs, ref string error)
        {
            var retVal = new LogInstruction();
            retVal.NodeLocationInfo = parentNode.GetLocationInfo();
            retVal.Right = parentNode.Value;
            BaseCode.FillInputs(retVal.Right, inputs, ref error, retVal);
            return retVal;
        }
    }
}
