/*
 * Formats a localized text into a named variable. Parse reads the format from the XML element's
 * content, the target from the To attribute (Acc by default), and arguments from Arg0, Arg1, …
 * attributes, which must run without gaps from zero. Evaluate resolves each argument against the
 * inputs, localizes string arguments and stores the result of string.Format in the target.
 * Evaluate always returns null; its effect is the change to the inputs dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core.Xml;
using SafePLC.Core;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    internal class StringFormatInstruction : BaseInstruction
    {
        private string _targetVariable;
        private string[] _arguments;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            if (string.IsNullOrEmpty(Right)) return null;

            // When the target is Acc and it holds null, AccDefault is used as its starting value.
            if ((_targetVariable == "Acc") && (inputs["Acc"] == null)) inputs["Acc"] = inputs["AccDefault"];
            // The target may be missing, null or a string; any other type is reported and nothing
            // is written.
            if (inputs.ContainsKey(_targetVariable) && (inputs[_targetVariable] != null) && (!(inputs[_targetVariable] is string)))
            {
                AddErrorLine(ref error, "Using StringFormat instruction is allowed only for string. Found: " + inputs[_targetVariable].GetType() + ".");
                return null;
            }

            string format = LocalizationMgr.GetString(Right, false);
            if ((_arguments == null) || (!_arguments.Any()))
            {
                // With no arguments, the localized format is stored unchanged.
                inputs[_targetVariable] = format;
            }
            else
            {
                List<object> args = new List<object>();
                foreach (string arg in _arguments)
                {
                    object evaluated = EvaluateInput(arg, inputs, ref error);
                    // String arguments are treated as localization keys too.
                    if (evaluated is string) evaluated = LocalizationMgr.GetString((string)evaluated, false);
                    args.Add(evaluated);
                }
                try
                {
                    inputs[_targetVariable] = string.Format(format, args.ToArray());
                }
                catch (System.FormatException e)
                {
                    // On a bad format the error is recorded and the unformatted text is stored
                    // instead.
                    AddErrorLine(ref error, e.Message);
                    inputs[_targetVariable] = format;
                }
            }

            return null;
        }

        public static new BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            StringFormatInstruction si = new StringFormatInstruction();
            si.NodeLocationInfo = parentNode.GetLocationInfo();

            si.Right = parentNode.Value;

            if (parentNode.Attribute("To") != null) si._targetVariable = parentNode.Attribute("To").Value;
            // An empty To attribute also falls back to Acc.
            if (string.IsNullOrEmpty(si._targetVariable)) si._targetVariable = "Acc";

            if (parentNode.HasAttributes)
            {
                Dictionary<int, string> args = new Dictionary<int, string>();
                foreach (XAttribute attr in parentNode.Attributes())
                {
                    if (attr.Name.LocalName.StartsWith("Arg"))
                    {
                        int index = -1;
                        // Attributes like "ArgX" whose suffix is not a number are ignored.
                        if (int.TryParse(attr.Name.LocalName.Substring("Arg".Length), out index))
                        {
                            args.Add(index, attr.Value);
                            FillInputs(attr.Value, inputs, ref error, si);
                        }
                    }
                }
                if (args.Any())
                {
                    // E.g. Arg0 and Arg2 give max 2 and report a missing Arg1; any gap or a
                    // missing Arg0 leaves _arguments null, so Evaluate then formats with no
                    // arguments.
                    if (!args.ContainsKey(0)) si.AddErrorLine(ref error, "Not found attribute Arg0.");
                    else
                    {
                        int max = args.Keys.Max();
                        bool missingItems = false;
                        for (int i = 0; i < max; i++) { if (!args.ContainsKey(i)) { si.AddErrorLine(ref error, "Not found attribute Arg" + i + "."); missingItems = true; } }
                        // Values are ordered by index so that Arg0 fills {0}, Arg1 fills {1}, and
                        // so on.
                        if (!missingItems) si._arguments = args.OrderBy(pair => pair.Key).Select(pair => pair.Value).ToArray();
                    }
                }
            }

            return si;
        }
    }
}
