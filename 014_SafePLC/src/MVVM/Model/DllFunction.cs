/*
 * Runs a static method, loaded through BaseFunction.LoadDllFunction by reflection, and stores its
 * result in a variable of the shared inputs dictionary. Parse records the node location, loads the
 * method and reads the target name from To, defaulting to Acc. Evaluate resets inputs["Error"] and
 * passes the whole dictionary as the method's single argument. It then copies any error text the
 * method left and stores the result after comparing its type with the target's current value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core;
using System.Xml.Linq;
using System.Reflection;
using SafePLC.Core.Xml;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;

namespace SafePLC.MVVM.Model
{
    class DllFunction : BaseCode
    {
        private string _targetVariable;
        private MethodInfo _dllFunction;

        public DllFunction() {}

        /// <summary>
        /// Copies the loaded method and target name, so a subclass such as CRCFunction can be built
        /// from an already parsed DllFunction.
        /// </summary>
        protected DllFunction(DllFunction src)
        {
            if (src != null)
            {
                _targetVariable = src._targetVariable;
                _dllFunction = src._dllFunction;
            }
        }
                
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // Error is cleared first, so only text written during this call is reported.
            inputs["Error"] = "";

            // Invoking with a null target object calls a static method. The method gets the live
            // dictionary and may change any entry.
            object evaleResult = _dllFunction.Invoke(null, new object[] { inputs });

            if (!String.IsNullOrEmpty(inputs["Error"] as string))
            {
                AddErrorLine(ref error, (string)inputs["Error"]);
            }

            // A null result clears the target instead of keeping the previous value.
            if (evaleResult == null)
            {
                inputs[_targetVariable] = null;
                return null;
            }

            object _targetObj = null;
            if (inputs.ContainsKey(_targetVariable))
            {
                _targetObj = inputs[_targetVariable];
            }

            // When Acc is unset or null, AccDefault's type is used for the comparison. AccDefault
            // must then exist, because the indexer throws on a missing key.
            if(_targetObj == null && _targetVariable == "Acc")
            {
                _targetObj = inputs["AccDefault"];
            }

            // The result is stored unchanged when there is no prior value, the types match or the
            // result is a uint. Example: the target holds "5" and the result is int 7, so the next
            // branch stores "7".
            if (_targetObj == null || (_targetObj.GetType() == evaleResult.GetType() || evaleResult.GetType() == typeof(uint)))
            {
                inputs[_targetVariable] = evaleResult;
            }
            else if (_targetObj.GetType() == typeof(String))
            {
                inputs[_targetVariable] = evaleResult.ToString();
            }
            else if (evaleResult.GetType().FullName.Equals("System.UInt32"))
            {
                inputs[_targetVariable] = evaleResult;
            }
            else
            {
                AddErrorLine(ref error, "Target type is different then type returned from DllFunction. Target type is: " + _targetObj.GetType().ToString() + " Returned type is: " + evaleResult.GetType().ToString());
            }
            // The outcome is left in inputs; the return value is always null.
            return null;
        }

        /// <summary>
        /// A raw call: no Error reset, no type check and nothing stored.
        /// </summary>
        public object EvaluateDirect(Dictionary<string, object> inputs)
        {
            return _dllFunction.Invoke(null, new object[] { inputs });
        }


        public static new BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            DllFunction result = new DllFunction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            // With no node, parsing stops with an error before any method is loaded.
            if (parentNode == null)
            {
                result.AddErrorLine(ref error, "DllFunction parsing error: parentNode is not XElement.");
                return null;
            }

            result._dllFunction = BaseFunction.LoadDllFunction(parentNode, inputs, ref error, result);

            if (result._dllFunction == null)
            {
                return null;
            }

            // A missing To attribute makes Acc the target.
            if (parentNode.Attribute("To") != null)
            {
                result._targetVariable = parentNode.Attribute("To").Value;
            }
            else
            {
                result._targetVariable = "Acc";
            }

            return result;
        }
    }
}
