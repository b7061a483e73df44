/*
 * Integer loop for the code language, read from an XElement with Index, From and To attributes and
 * run against the inputs together with a logical device and an object item. Each pass writes the
 * counter into the inputs under the Index name, calls LORRITORCompiler.evaluateDependentInputs
 * with the same device and item, and then evaluates the child codes through the base class. Parse
 * checks the attributes in order and returns null at the first one that is missing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SafePLC.Core;
using SafePLC.Core.Compiler.LORRITOR;
using SafePLC.Core.Configuration;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    class For : Code
    {
        /// <summary>
        /// Attribute texts kept by Parse. From and To are evaluated as numbers on every Evaluate
        /// call, so they may refer to other inputs.
        /// </summary>
        private string _index;
        private string _from;
        private string _to;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error) 
        {
            object retValue = null;

            double? from = EvaluateInputAsDouble(this._from, inputs, ref error);
            if (from == null)
            {
                this.AddErrorLine(ref error, "Cannot evaluated From attribute of For element, cannot evaludate: " + this._from);
                return null;
            }

            double? to = EvaluateInputAsDouble(this._to, inputs, ref error);
            if (to == null)
            {
                this.AddErrorLine(ref error, "Cannot evaluated From attribute of For element, cannot evaludate: " + this._to);
                return null;
            }

            // The explicit casts truncate toward zero, and null was ruled out above. Both bounds
            // are inclusive with a step of ±1: From 0 To 2 runs 0, 1, 2, and From 2 To 0 runs 2,
            // 1, 0.
            int start = (int)from;
            int end = (int)to;
            int toPreIncrement = (start > end) ? -1 : 1;

            for (int i = start; i != (end + toPreIncrement); i += toPreIncrement)
            {

                inputs[_index] = i;
                // Called after the counter is written and before the body runs, so it works with
                // the current index value.
                LORRITORCompiler.evaluateDependentInputs(inputs, device, item);

                retValue = base.Evaluate(inputs, device, item, ref error);

                // Break and Continue are consumed here and end as null. Any other non-null value
                // returns immediately, carrying a returning instruction out of the loop.
                if(retValue is Break)
                {
                    retValue = null;
                    break;
                }
                if(retValue is Continue)
                {
                    retValue = null;
                    continue;
                }
                if(retValue != null)
                {
                    return retValue;
                }

            }

            return retValue;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            For retValue = new For();
            retValue.NodeLocationInfo = parentNode.GetLocationInfo();

            // HasElements ignores text, so an element that holds only text is rejected as having
            // no code.
            if (!parentNode.HasElements)
            {
                retValue.AddErrorLine(ref error, "No code in For element.");
                return null;
            }

            if(parentNode.Attribute("Index") == null)
            {
                retValue.AddErrorLine(ref error, "Missing Index attribute in <For> node.");
                return null;
            }

            retValue._index = parentNode.Attribute("Index").Value;

            if (parentNode.Attribute("From") == null)
            {
                retValue.AddErrorLine(ref error, "Missing From attribute in <For> node.");
                return null;
            }

            retValue._from = parentNode.Attribute("From").Value;
            FillInputs(retValue._from, inputs, ref error, retValue);

            if (parentNode.Attribute("To") == null)
            {
                retValue.AddErrorLine(ref error, "Missing To attribute in <For> node.");
                return null;
            }

            retValue._to = parentNode.Attribute("To").Value;
            FillInputs(retValue._to, inputs, ref error, retValue);

            // Only element children are parsed. A child for which BaseCode.Parse returns null is
            // skipped and the loop continues.
            foreach (var item in parentNode.Elements())
            {
                BaseCode code = BaseCode.Parse(item, inputs, ref error, retValue);
                if (code != null)
                {
                    retValue.Codes.Add(code);
                }
            }


            return retValue;
        }
    }
}
