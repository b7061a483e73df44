/*
 * Wraps a CRC routine loaded by reflection and prepares its inputs in one of three forms, chosen
 * at parse time from the Function attribute text. A name containing CreateCRC_TOCSTRUCT reads a
 * struct name and index, and one containing UniversalCRC32 or UniversalCRC16 reads a struct name
 * and polynomial. Any other name reads a DataStart and DataEnd byte range. Evaluate picks the
 * polynomial form when _polynom is non-null and the other two by the runtime type of the
 * ConfigurationMapping input. It stages the values in the shared inputs dictionary and lets the
 * base DllFunction invoke the routine and store its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Xml.Linq;
using SafePLC.Core.Xml;
using SafePLC.Core.Configuration.Toc;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    class CRCFunction : DllFunction
    {
        /// <summary>
        /// -1 marks an unparsed range. For the range form, Parse guarantees 0 &lt;= _dataStart &lt;
        /// _dataEnd.
        /// </summary>
        private int _dataStart = -1;
        private int _dataEnd = -1;
        private int _index;
        /// <summary>
        /// Set only for the UniversalCRC forms. Evaluate uses a non-null value to choose the
        /// polynomial path.
        /// </summary>
        private string _polynom;
        /// <summary>
        /// In the polynomial form this names an input variable, and that variable's value is what
        /// gets handed over.
        /// </summary>
        private string _structName = "";

        private CRCFunction(DllFunction src) : base(src) { }

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            if (_polynom != null)
            {
                object structName = new object();
                // If the named variable was never put into inputs, evaluation stops silently with
                // no error line.
                if (!inputs.ContainsKey(_structName))
                {
                    return null;
                }
                structName = inputs[_structName];
                
                // The keys are removed before Add because Add throws when a key already exists,
                // for example one left by an earlier evaluation.
                inputs.Remove("polynomial");
                inputs.Remove("structName");
                inputs.Add("polynomial", _polynom);
                // Example: structName="Cfg" in the XML passes the current inputs["Cfg"] object to
                // the routine as inputs["structName"], together with the polynomial text.
                inputs.Add("structName", structName);
            }
            else
            {
                object outConfigurationMapping;
                if (!inputs.TryGetValue("ConfigurationMapping", out outConfigurationMapping) || !(outConfigurationMapping is Core.Configuration.ConfigurationMapping))
                {
                    AddErrorLine(ref error, "CRCFunction evaluate error: Configuration object missing.");
                    return null;
                }
                
                // These are exact type tests. A ConfigurationMappingToc takes only this branch and
                // the next branch matches only the exact base class, so at most one of them runs.
                if (outConfigurationMapping.GetType() == typeof(Core.Configuration.ConfigurationMappingToc))
                {
                    byte[] dummy;
                    // The TOC array must compile before the entry lookup; if it fails, evaluation
                    // stops.
                    if (!((Core.Configuration.ConfigurationMappingToc)outConfigurationMapping).CompileTocArray(out dummy, "CRCFunction", ref error))
                    {
                        return null;
                    }

                    // The entry is found by both the struct name and the parsed index.
                    TocEntry tocEntry = ((Core.Configuration.ConfigurationMappingToc)outConfigurationMapping).GetTocEntry(_structName, _index);
                    if (tocEntry == null)
                    {
                        return null;
                    }
                    inputs["Configuration.Data"] = tocEntry.GetData;
                }
                if (outConfigurationMapping.GetType() == typeof(Core.Configuration.ConfigurationMapping))
                {
                    object configurationData;
                    if (!inputs.TryGetValue("ConfigurationData", out configurationData) || !(configurationData is byte[]))
                    {
                        AddErrorLine(ref error, "CRCFunction evaluate error: Data object missing.");
                        return null;
                    }
                    byte[] configData = (byte[])configurationData;
                    // Only the end is checked at run time, because Parse bounded the start.
                    // Example with a 60-byte array: DataEnd 60 passes and DataEnd 61 fails.
                    if (_dataEnd > configData.Length)
                    {
                        AddErrorLine(ref error, "CRCFunction evaluate error: DataEnd out of Configuration.Data range.");
                        return null;
                    }
                    inputs["Configuration.Data"] = configData;
                    inputs["DataStart"] = _dataStart;
                    inputs["DataEnd"] = _dataEnd;
                    
                }

            }
            // Every form ends here. The base call invokes the routine and writes its result to the
            // target variable.
            return base.Evaluate(inputs, device, item, ref error);
        }

        public static new BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            // The base parse loads the method and reads To. It is given null instead of the
            // caller's inputs.
            DllFunction baseResult = (DllFunction)DllFunction.Parse(parentNode, null, ref error);

            if (baseResult == null)
            {
                return null;
            }

            CRCFunction result = new CRCFunction(baseResult);

            if (parentNode.Attribute("Function") == null)
            {
                result.AddErrorLine(ref error, "CRCFunction parsing error: Funtion attribute missing.");
                return null;
            }
            // These are substring tests checked in order, so a name matching both the TOC and
            // UniversalCRC patterns takes the TOC form.
            if (parentNode.Attribute("Function").Value.Contains("CreateCRC_TOCSTRUCT"))
            {
                if (parentNode.Attribute("index") == null || !MathUtils.TryParseIntegerOrHexNumber(parentNode.Attribute("index").Value, out result._index))
                {
                    result.AddErrorLine(ref error, "CRCFunction parsing error: index attribute missing.");
                    return null;
                }
                if (parentNode.Attribute("structName") == null)
                {
                    result.AddErrorLine(ref error, "CRCFunction parsing error: structName attribute missing.");
                    return null;
                }
                result._structName = parentNode.Attribute("structName").Value;

            }
            else if (parentNode.Attribute("Function").Value.Contains("UniversalCRC32") || parentNode.Attribute("Function").Value.Contains("UniversalCRC16"))
            {
                if (parentNode.Attribute("structName") == null)
                {
                    result.AddErrorLine(ref error, "CRCFunction parsing error: structName attribute missing.");
                    return null;
                }
                result._structName = parentNode.Attribute("structName").Value;

                // The polynomial is kept as raw attribute text; no numeric parsing happens here.
                if (parentNode.Attribute("Polynomial") == null)
                {
                    result.AddErrorLine(ref error, "CRCFunction parsing error: Polynomial attribute missing.");
                    return null;
                }
                result._polynom = parentNode.Attribute("Polynomial").Value;
            }
            else
            {
                if (parentNode.Attribute("DataStart") == null || !MathUtils.TryParseIntegerOrHexNumber(parentNode.Attribute("DataStart").Value, out result._dataStart))
                {
                    result.AddErrorLine(ref error, "CRCFunction parsing error: DataStart attribute missing or not a number.");
                    return null;
                }

                if (parentNode.Attribute("DataEnd") == null || !MathUtils.TryParseIntegerOrHexNumber(parentNode.Attribute("DataEnd").Value, out result._dataEnd))
                {
                    result.AddErrorLine(ref error, "CRCFunction parsing error: DataEnd attribute missing or not a number.");
                    return null;
                }

                if (result._dataStart < 0)
                {
                    result.AddErrorLine(ref error, "CRCFunction parsing error: DataStart < 0.");
                    return null;
                }

                // Example: DataStart 0x10 with DataEnd 0x10 fails, while 0x10 with 0x20 passes.
                if (result._dataStart >= result._dataEnd)
                {
                    result.AddErrorLine(ref error, "CRCFunction parsing error: DataStart >= DataEnd.");
                    return null;
                }
            }
            return result;
        }
    }
}
