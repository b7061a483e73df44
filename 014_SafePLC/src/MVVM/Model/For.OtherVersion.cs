/*
 * Runs its child codes repeatedly over an integer range taken from the Index, From and To
 * attributes. Before each pass it writes the current counter into the inputs dictionary under the
 * Index name. Parse validates the attributes and collects the children. Evaluate resolves From and
 * To against the inputs on every call and handles the Break, Continue and non-null results that
 * come back from the body.
 */
using System.Xml;
using SafePLC.Core.Utilities;
using System.Collections.Generic;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// For cycle in code language
    /// </summary>
	class For : Code
	{
        /// <summary>
        /// Name of the inputs entry that receives the loop counter; the entry keeps its last value
        /// after the loop ends.
        /// </summary>
        private string _index;
	    private string _from;
	    private string _to;
		/// <summary>
		/// Evaluate <see cref="BaseCode"/> against inputs.
		/// Call all child codes.
		/// </summary>
		/// <param name="inputs">Dictionary of inputs parameters</param>
		/// <param name="error">String, to where error messages are set.</param>
		/// <returns>Result of returning instruction</returns>
		public override object Evaluate(Dictionary<string, object> inputs, ref string error)
		{
			object result = null;

		    double? from = EvaluateInputAsDouble(_from, inputs, ref error);
		    if (from == null)
		    {
		        AddErrorLine(ref error, "Cannot evaluated From attribute of For element, cannot evaludate: " + _from);
				return null;
		    }

		    double? to = EvaluateInputAsDouble(_to, inputs, ref error);
            if (to == null)
            {
                AddErrorLine(ref error, "Cannot evaluated From attribute of For element, cannot evaludate: " + _to);
                return null;
            }

		    // Both bounds are truncated toward zero (2.9 becomes 2) and both are inclusive; the
		    // step is -1 when counting down. From 3 To 1 visits 3, 2 and 1 and stops when i
		    // reaches 0, and equal bounds run the body once.
		    int fromInt = (int) from.Value;
		    int toInt = (int) to.Value;
		    int increment = fromInt > toInt ? -1 : 1;

		    for (int i = fromInt; i != toInt + increment; i += increment)
		    {
		        inputs[_index] = i;
				result = base.Evaluate(inputs, ref error);

				//pokud je to break nebo continue, vrat null
				if (result is Break)
				{
					// Break and Continue are consumed here and never escape the loop; after a
					// Break the method returns null.
					result = null;
					break;
				}
				if (result is Continue)
				{
					result = null;
					continue;
				}


				//jinak
		        if (result != null)
		        {
		            // Any other non-null result ends the loop at once and is passed up, so a
		            // returning instruction inside the body also leaves the enclosing code.
		            return result;
		        }
		    }

		    return result;
		}

		public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
		{
            var instruction = new For();
		    instruction._xmlPath = parentNode.GetXmlPath();

			// ChildNodes also counts text and comment nodes, so only a completely empty element is
			// rejected here.
			if (parentNode.ChildNodes.Count == 0)
			{
				instruction.AddErrorLine(ref error, "No code in For element.");
				return null;
			}

			if (parentNode.Attributes["Index"] == null)
			{
                instruction.AddErrorLine(ref error, "Missing Index attribute in <For> node.");
                return null;
			}

			instruction._index = parentNode.Attributes["Index"].InnerText;

			if (parentNode.Attributes["From"] == null)
			{
                instruction.AddErrorLine(ref error, "Missing From attribute in <For> node.");
                return null;
			}

			instruction._from = parentNode.Attributes["From"].InnerText;
		    // FillInputs registers the names used in From and To; the Index text is only stored.
		    FillInputs(instruction._from, inputs, ref error, instruction);

			if (parentNode.Attributes["To"] == null)
			{
                instruction.AddErrorLine(ref error, "Missing To attribute in <For> node.");
                return null;
			}

			instruction._to = parentNode.Attributes["To"].InnerText;
            FillInputs(instruction._to, inputs, ref error, instruction);

			foreach (XmlNode node in parentNode.ChildNodes)
			{
				// Each child node goes to the shared parser, and nodes it returns null for are
				// left out.
				var code = Parse(node, inputs, ref error, instruction);
				if (code != null) instruction.Codes.Add(code);
			}

			return instruction;
		}
	}
}
