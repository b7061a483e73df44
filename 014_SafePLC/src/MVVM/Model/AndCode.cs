using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Configuration;
using SafePLC.Core.Configuration.AdditionalData;
using SafePLC.Core.Configuration.ExtraOptions;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;
using SafePLC.MVVM.ViewModel.Common.ElectricalCircuitComponent;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Bool instruction And. Returns true, if all child are true and not null.
    /// </summary>
	class AndCode : Code
    {
        /// <summary>
        /// Evaluate code passed as a parameter to Parse function.
        /// Return null if error occur.
        /// </summary>
        /// <param name="inputs">Dictionary of inputs parameters</param>
        /// <param name="error">If error result, set error message to this parameter.</param>
        /// <returns>Result of Code.</returns>
        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            // An And with no children yields false, not true.
            if (Codes.Count == 0)
            {
                // And instruction is skipped. It should always be used with proper inputs {Signal1} && ...
                return false;
            }

            // Children are evaluated in order and evaluation stops at the first false. A null or
            // non-bool child stops it with null, even if a later child would be false.
            foreach (var code in Codes)
            {
                object result = code.Evaluate(inputs, ref error);
                if (result is bool)
                {
                    if ((bool) result)
                    {
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (result == null)
                    {
                        AddErrorLine(ref error, "Part of And code return null result.");
                    }
                    else
                    {
                        AddErrorLine(ref error, "Part of And code return not bool result. Returned type: " + result.GetType().ToString()+ ".");
                    }
                    return null;
                }
            }
            return true;
        }

		/// <summary>
		/// Parse And node.
		/// </summary>
		/// <param name="parentNode">XML node for parsing.</param>
		/// <param name="inputs">Inputs to be filled out with parsing.</param>
		/// <param name="error">If error occur let this reference know about it.</param>
		public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
		{
		    // Children that fail to parse are dropped, so the And evaluates only the parsed ones.
		    var code = new AndCode();
            code._xmlPath = parentNode.GetXmlPath();

            foreach (XmlNode node in parentNode.ChildNodes)
			{
				var parsedNode = Parse(node, inputs, ref error, code);
                if (parsedNode != null) code.Codes.Add(parsedNode);
			}

            return code;
		}
	}
}
