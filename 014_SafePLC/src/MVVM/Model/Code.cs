/*
 * Represents an ordered list of child nodes parsed from an element's child elements. Evaluate runs
 * the children in order and returns the first non-null result, or null when there is none. Parse
 * records the element's location and passes every child element to BaseCode.Parse.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    class Code : BaseCode
    {
        #region Public properties
        public List<BaseCode> Codes
        {
            get
            {
                return _codes;
            }
        }
        List<BaseCode> _codes = new List<BaseCode>();
        #endregion

        #region Constructors
        public Code()
        {

        }
        #endregion

        #region Execute
        public override object Evaluate(Dictionary<string, object> inputs, MVVM.ViewModel.Document.LogicalDeviceVM device, MVVM.ViewModel.Document.ObjectVM item, ref string error)
        {
            //If evaluation result is not null break the execution and return the value
            object result = null;
            foreach(var code in _codes)
            {
                // The device and item are passed unchanged to every child. A non-null result ends
                // the loop and becomes this node's result.
                result = code.Evaluate(inputs, device, item, ref error);
                if(result != null)
                {
                    break;
                }
            }
            return result;
        }
        #endregion

        #region Parse
        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            Code code = new Code();
            // The location is set before the children are parsed, because unknown child elements
            // are reported through this object's AddErrorLine.
            code.NodeLocationInfo = parentNode.GetLocationInfo();

            // Elements() yields only child elements, so text and comments inside the node are
            // never passed to BaseCode.Parse.
            foreach (var node in parentNode.Elements())
            {
                var instruction = BaseCode.Parse(node, inputs, ref error, code);
                if (instruction != null)
                {
                    code.Codes.Add(instruction);
                }
            }
            return code;
        }
        #endregion
    }
}
