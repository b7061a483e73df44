/*
 * Runs a static method, loaded through BaseFunction.LoadDllFunction by reflection, and stores its
 * result in a variable of the shared inputs dictionary. Parse records the XML path, loads the
 * method and reads the target name from To, defaulting to Acc. Evaluate resets inputs["Error"] and
 * passes the whole dictionary as the single argument. It then copies any error text left there and
 * stores the result after comparing its type with the target's current value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using SafePLC.Core;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;


namespace SafePLC.MVVM.Model
{
  class DllFunction : BaseCode
  {
        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            inputs["Error"] = "";
        // The method is invoked with a null target object, as a static method. It receives the
        // live dictionary and can change any entry.
        object result = _dllFunction.Invoke(null, new object[] { inputs });

      // Whatever the method wrote into Error is appended to the caller's error text.
      if (!string.IsNullOrEmpty(inputs["Error"] as string))
                AddErrorLine(ref error, (string)inputs["Error"]);

      // A null result clears the target instead of leaving the previous value.
      if (result == null)
      {
        inputs[_targetVariable] = null;
        return null;
      }

      object target = null;
      if (inputs.ContainsKey(_targetVariable))
          target = inputs[_targetVariable];

      // When Acc is unset or null, AccDefault's type is used for the check. AccDefault must then
      // be present, because the dictionary indexer throws on a missing key.
      if (target == null && _targetVariable == "Acc")
        target = inputs["AccDefault"];

      // A UInt32 result is stored whatever the target's type. Example: the target holds string "5"
      // and the routine returns int 7, so the next branch stores "7".
      if (target == null || target.GetType() == result.GetType() || result.GetType() == typeof(UInt32))
      {
        inputs[_targetVariable] = result;
      }
      else if (target.GetType() == typeof(string))
      {
        inputs[_targetVariable] = result.ToString();
      }
      else
      {
                // Should not happen!
                AddErrorLine(ref error, "Target type is different then type returned from DllFunction. Target type is: " + target.GetType().ToString() + " Returned type is: " + result.GetType().ToString());
      }
      // The useful result lives in inputs; the return value is always null.
      return null;
    }

    /// <summary>
    /// A raw call: no Error reset, no type check and nothing stored.
    /// </summary>
    public object EvaluateDirect(Dictionary<string, object> inputs)
    {
      return _dllFunction.Invoke(null, new object[] { inputs });
    }

    public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
    {
      DllFunction newDllFunction = new DllFunction();
      // The XML path is recorded before any check, so errors added below can refer to it.
      newDllFunction._xmlPath = SafePLC.Core.Utilities.XmlExtension.GetXmlPath(parentNode);

            if (!(parentNode is XmlElement))
            {
                newDllFunction.AddErrorLine(ref error, "DllFunction parsing error: parentNode is not XmlElement.");
                return null;
            }

            newDllFunction._dllFunction = BaseFunction.LoadDllFunction(parentNode as XmlElement, inputs, ref error, newDllFunction);
      if (newDllFunction._dllFunction == null)
        return null;

      // A missing To attribute makes Acc the target.
      if(parentNode.Attributes["To"] != null)
        newDllFunction._targetVariable = parentNode.Attributes["To"].InnerText;
      else
        newDllFunction._targetVariable = "Acc";

      return newDllFunction;
    }

    public DllFunction() { }

    /// <summary>
    /// Copies the loaded method and target name, so a subclass such as CRCFunction can be built
    /// from a parsed DllFunction.
    /// </summary>
    protected DllFunction(DllFunction src)
    {
      if (src != null)
      {
        _targetVariable = src._targetVariable;
        _dllFunction = src._dllFunction;
      }
    }

    string _targetVariable;
    MethodInfo _dllFunction;
  }
}
