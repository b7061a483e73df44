/*
 * Turns an XML function definition into a dictionary of named inputs plus a parsed code tree, then
 * runs that code against a template element. Parse scans the text of the first child element for
 * brace-delimited tokens and registers each one through BaseInstruction.FillInputs. It then builds
 * Code with BaseCode.Parse over the same Inputs dictionary. EvaluateFunctions stores the template,
 * the root element name and zeroed Acc/AccDefault values into Inputs, lets
 * LORRITORCompiler.evaluateInputs produce the dictionary the code runs with, and returns the
 * template object it was given. Parse has to run first, because evaluation uses Code.
 */
using SafePLC.Core.Compiler.LORRITOR;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace SafePLC.MVVM.Model
{
    class LORRITORFunction : BaseFunction
    {
        /// <summary>
        /// Convenience overload that evaluates with no item by passing null.
        /// </summary>
        public XElement EvaluateFunctions(XElement template, string rootElement, LogicalDeviceVM device, ref string error)
        {
            return EvaluateFunctions(template, rootElement, device, null, ref error);
        }
        public XElement EvaluateFunctions(XElement template, string rootElement, LogicalDeviceVM device, ObjectVM item,
                                          ref string error)
        {
            // Inputs belongs to the instance, so each call overwrites these keys, and Acc and
            // AccDefault start again at 0 on every evaluation.
            Inputs["LORRITOR-template"] = template;
            Inputs["rootElement"] = rootElement;
            Inputs["Acc"] = 0;
            Inputs["AccDefault"] = 0;
            var inputs = LORRITORCompiler.evaluateInputs(Inputs, device, item);
            Code.Evaluate(inputs, device, item, ref error);
            return template;
        }

        public static LORRITORFunction Parse(XElement parentNode, ref string error)
        {
            LORRITORFunction result = new LORRITORFunction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            // A definition with no child elements is an error: the message goes into error and the
            // caller gets null.
            if (!parentNode.HasElements)
            {
                result.AddErrorLine(ref error, "Empty function definition.");
                return null;
            }

            if (parentNode.Elements().All(t => t.NodeType != XmlNodeType.Element))
            {
                return null; // comments
            }

            result.Inputs["AllowToSetPropertyValuesFromCode"] = true;

            // Find variables everywhere in code
            string code = parentNode.Elements().First(t => t.NodeType == XmlNodeType.Element).ToString();
            // Matches single-word tokens such as {Speed}, and also an empty {}; each match is
            // passed with its braces to FillInputs.
            var regex = new Regex(@"{\w*}");
            foreach (var math in regex.Matches(code))
            {
                BaseInstruction.FillInputs(math.ToString(), result.Inputs, ref error, result);
            }

            // The greedy .* runs from the first { to the last } on one line, so "{a} x {b}" is one
            // match whose inner text holds braces and is skipped, while "{a b}" is registered.
            var attributeRegex = new Regex(@"{.*}");    // { <start>
            foreach (Match match in attributeRegex.Matches(code))
            {
                string matching = match.Value.Substring(1, match.Value.Length - 2);
                if (!matching.Contains("{") && !matching.Contains("}"))
                {
                    // <start> }
                    BaseInstruction.FillInputs(match.Value, result.Inputs, ref error, result);
                }
            }

            if (code.Count(c => c == '{') > 1)
            {
                // For a match such as "{x{y}z}" the inner text is "x{y}z"; the first { at index 1
                // comes before the first } at index 3, so the whole span is registered.
                var attributeRegex2 = new Regex(@"{.*{.*}.*}");     // {  {  }  }
                foreach (Match match in attributeRegex2.Matches(code))
                {
                    string matching = match.Value.Substring(1, match.Value.Length - 2);
                    if (matching.IndexOf('{') < matching.IndexOf('}'))    //  {  {  }
                    {
                        BaseInstruction.FillInputs(match.Value, result.Inputs, ref error, result);
                    }
                }
            }


            // Code is parsed from the same first element after all tokens have been added to
            // Inputs, so the parser sees the filled dictionary.
            result.Code = BaseCode.Parse(parentNode.Elements().First(t => t.NodeType == XmlNodeType.Element), result.Inputs, ref error, result);
            if (result.Code == null)
            {
                result.AddErrorLine(ref error, "Other nodes than Code nodes not yet supported.");
                return null;
            }

            return result;
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public override object GetValue(ref string error)
        {
            return null;
        }

        private string _name = "";
    }
}
