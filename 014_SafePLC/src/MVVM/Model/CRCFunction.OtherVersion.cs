/*
 * Connects a CRC routine, loaded by reflection, to the configuration bytes it must checksum. Parse
 * first builds an ordinary DllFunction from the same XML node and copies its method and target
 * variable into a CRCFunction. It then reads a TOC struct name and index when the Function
 * attribute contains CreateCRC_TOCSTRUCT, and a DataStart and DataEnd range otherwise. Evaluate
 * puts the selected bytes into the shared inputs dictionary, adds the bounds for the range form,
 * and lets the base class invoke the routine and store its result.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using SafePLC.Core.Configuration;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
  class CRCFunction : DllFunction
  {
    int _index = 0;
    /// <summary>
    /// -1 means no range was parsed. For the range form, Parse guarantees 0 &lt;= _dataStart &lt;
    /// _dataEnd.
    /// </summary>
    int _dataStart = -1;
    int _dataEnd = -1;
    string _structName = "";

    private CRCFunction(DllFunction src)
      : base(src)
    {
    }

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            object configMapping;
            // The mapping must exist and be a ConfigurationMapping or a subclass; otherwise
            // evaluation stops with an error.
            if (!inputs.TryGetValue("ConfigurationMapping", out configMapping) || !(configMapping is SafePLC.Core.Configuration.ConfigurationMapping))
            {
                AddErrorLine(ref error, "CRCFunction evaluate error: Configuration object missing.");
                return null;
            }
            
            // These are exact type tests rather than is. A ConfigurationMappingToc takes only this
            // branch, and the next branch matches only the exact base type, so at most one of them
            // runs.
            if (configMapping.GetType() == typeof(ConfigurationMappingToc))
            {
        byte[] data;
        // If the TOC array fails to compile, evaluation stops before the entry for _structName is
        // looked up.
        if (!(configMapping as ConfigurationMappingToc).CompileTocArray(out data, ref error))
          return null;

        SafePLC.Core.Configuration.Toc.TocEntry tocEntry = (configMapping as ConfigurationMappingToc).GetTocEntry(_structName);
        // An unknown struct name stops evaluation without adding an error line.
        if (tocEntry == null)
          return null;
        inputs["Configuration.Data"] = tocEntry.GetData;
      }

      if (configMapping.GetType() == typeof(ConfigurationMapping))
      {
        object dataObj;
        if (!inputs.TryGetValue("ConfigurationData", out dataObj) || !(dataObj is byte[]))
        {
                    AddErrorLine(ref error, "CRCFunction evaluate error: Data object missing.");
                    return null;
        }

        byte[] data = (byte[])dataObj;

        // Only the end needs a run-time check, because Parse already bounded the start. Example
        // with a 60-byte array: DataEnd 60 passes and DataEnd 61 fails.
        if (_dataEnd > data.Length)
        {
                    AddErrorLine(ref error, "CRCFunction evaluate error: DataEnd out of Configuration.Data range.");
                    return null;
        }

        inputs["Configuration.Data"] = data;
        inputs["DataStart"] = _dataStart;
        inputs["DataEnd"] = _dataEnd;
      }
      // The base call invokes the routine with the staged inputs and writes its result to the
      // target variable.
      return base.Evaluate(inputs, ref error);
    }

        new public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            // The base parse loads the method and reads To. It is given null instead of the
            // caller's inputs.
            DllFunction dllFunction = (DllFunction)DllFunction.Parse(parentNode, null, ref error);
      if (dllFunction == null)
        return null;

      CRCFunction crcFunction = new CRCFunction(dllFunction);

      if (parentNode.Attributes["Function"] == null)
      {
                crcFunction.AddErrorLine(ref error, "CRCFunction parsing error: Funtion attribute missing.");
        return null;
      }

      // This is a substring test, so any Function name containing CreateCRC_TOCSTRUCT selects the
      // TOC form. That form needs index and structName instead of a range.
      if (parentNode.Attributes["Function"].InnerText.Contains("CreateCRC_TOCSTRUCT"))
      {
                if (parentNode.Attributes["index"] == null || !MathUtils.TryParseIntegerOrHexNumber(parentNode.Attributes["index"].InnerText, out crcFunction._index))
        {
                    crcFunction.AddErrorLine(ref error, "CRCFunction parsing error: index attribute missing.");
          return null;
        }

        if (parentNode.Attributes["structName"] == null)
        {
                    crcFunction.AddErrorLine(ref error, "CRCFunction parsing error: structName attribute missing.");
          return null;
        }
        crcFunction._structName = parentNode.Attributes["structName"].InnerText;
      }
      else
      {
                if (parentNode.Attributes["DataStart"] == null || !MathUtils.TryParseIntegerOrHexNumber(parentNode.Attributes["DataStart"].InnerText, out crcFunction._dataStart))
        {
                    crcFunction.AddErrorLine(ref error, "CRCFunction parsing error: DataStart attribute missing or not a number.");
          return null;
        }

                if (parentNode.Attributes["DataEnd"] == null || !MathUtils.TryParseIntegerOrHexNumber(parentNode.Attributes["DataEnd"].InnerText, out crcFunction._dataEnd))
        {
                    crcFunction.AddErrorLine(ref error, "CRCFunction parsing error: DataEnd attribute missing or not a number.");
          return null;
        }
                if (crcFunction._dataStart < 0)
        {
                    crcFunction.AddErrorLine(ref error, "CRCFunction parsing error: DataStart < 0.");
          return null;
        }
                // Example: DataStart 0x10 with DataEnd 0x10 fails here, while 0x10 with 0x20
                // passes.
                if (crcFunction._dataStart >= crcFunction._dataEnd)
        {
                    crcFunction.AddErrorLine(ref error, "CRCFunction parsing error: DataStart >= DataEnd.");
          return null;
        }
      }

      return crcFunction;
    }
  }
}
