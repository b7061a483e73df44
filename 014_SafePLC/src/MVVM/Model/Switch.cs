/*
 * Chooses and runs one code block by the value of a variable expression. Parse requires a Param
 * attribute in braces and collects Case children keyed by their Value, or Value1, Value2 and so
 * on, plus an optional Default child. Each must parse as a non-empty Code block. Evaluate converts
 * the expression's value to text with ToString, looks it up and falls back to the Default key.
 * Because Default lives in the same map, a Case whose value is Default and a Default element clash
 * as duplicates, and a runtime value of Default selects that block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Markup;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Switch over an input expression, evaluates the code of the matching case or the default
    /// </summary>

    class Switch : BaseCode
    {        
        /// <summary>
        /// map of Case values and Codes which are evaluated for the given condition
        /// </summary>
        Dictionary<string, Code> _mapCases = new Dictionary<string, Code>(); // map[expression value] : evaluatedCode

        /// <summary>
        /// Expression over which we are switching
        /// </summary>
        string _expression;

        /// <summary>
        /// Evaluates the code
        /// </summary>
        /// <param name="inputs"></param>
        /// <param name="device"></param>
        /// <param name="item"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // The expression is evaluated against inputs on every call; an unset variable yields
            // null and an error.
            object val = EvaluateInput(_expression, inputs, ref error);
            if (val == null)
            {
                AddErrorLine(ref error, "No Switch expresion defined.");
                return null;
            }

            Code testCase;
            // The lookup compares exact ToString text. Example: int 3 matches Case Value="3" and
            // bool true matches "True".
            if (_mapCases.TryGetValue(val.ToString(), out testCase) == false)
            { // try Default
                if (_mapCases.TryGetValue("Default", out testCase) == false)
                    return null;
            }
            // A null block stops evaluation with an error naming the value.
            if (testCase == null)
            {
                AddErrorLine(ref error, "No code section for Switch case: " + val.ToString() + " .");
                return null;                
            }
            
            // The matching block runs with the same inputs, device and item, and its result is
            // passed back.
            return testCase.Evaluate(inputs, device, item, ref error);
        }

        public static new BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            Switch switchCode = new Switch();
            switchCode.NodeLocationInfo = Core.Xml.XElementExtension.GetLocationInfo(parentNode);

            // HasElements counts only child elements, so a Switch holding only text fails here.
            if (parentNode.HasElements == false)
            {
                switchCode.AddErrorLine(ref error, "No <Case> nodes in <Switch> element.");
                return null;
            }

            if (parentNode.Attribute("Param") == null)
            {
                switchCode.AddErrorLine(ref error, "Missing Param attribute in <Switch> node.");
                return null;
            }
            switchCode._expression = parentNode.Attribute("Param").Value;

            if (String.IsNullOrEmpty(switchCode._expression))
            {
                switchCode.AddErrorLine(ref error, "Empty Switch expression.");
                return null;
            }
            // Braces mark a variable reference; a literal expression is rejected.
            if ((!switchCode._expression.StartsWith("{") || !switchCode._expression.EndsWith("}")))
            {
                switchCode.AddErrorLine(ref error, "Cannot use constant for Switch expression.");
                return null;
            }

            foreach (var node in parentNode.Elements())
            {
                if (node.Name.LocalName == "Case")
                {
                    //multiple values possible
                    string[] values = new string[node.Attributes().Count()];
                    
                    // backward compatibility. Original version with only a single value
                    if (node.Attribute("Value") != null)
                        values[0] = node.Attribute("Value").Value;
                    else
                    {                        
                    // Value1 = Value2 = ValueN attributes
                    int index = 0 ;
                        String attName = "Value1";
                        // The values array was sized by the attribute count. Numbering must be
                        // consecutive, so Value1 and Value3 without Value2 yield only the first
                        // value.
                        while (node.Attribute(attName) != null)
                        {
                            values[index++] = node.Attribute(attName).Value;
                            attName = "Value" + (index + 1);
                        }
                    }
                    // This also catches a Case with attributes but neither Value nor Value1.
                    if (values.Length == 0 || values[0]==null)
                    {
                        switchCode.AddErrorLine(ref error, "Missing Value attribute in <Case> node of <Switch Param=" + switchCode._expression + ">.");
                        return null;
                    }
                    
                    // Parsed with this Switch as parent. All values of this Case share the one
                    // resulting block.
                    var code = BaseCode.Parse(node, inputs, ref error, switchCode);
                    if (code == null || ((code is Code) == false) || (code as Code).Codes.Count == 0)
                    {
                        switchCode.AddErrorLine(ref error, "No code sections in <Case> node of <Switch Param=" + switchCode._expression + ">.");
                        return null;
                    }

                    // Unused trailing slots stay null and are skipped.
                    foreach (string val in values)
                    {
                        if (val == null)
                            continue;
                        // A value repeated across Cases, or inside one Case, makes the whole
                        // Switch fail to parse.
                        if (switchCode._mapCases.ContainsKey(val))
                        {
                            switchCode.AddErrorLine(ref error, "Duplicate node: <Case Value=" + val + "> in <Switch Param=" + switchCode._expression + ">.");
                            return null;
                        }
                        switchCode._mapCases.Add(val, code as Code);
                    }
                }
                else if (node.Name.LocalName == "Default")
                {
                    var code = BaseCode.Parse(node, inputs, ref error, switchCode);
                    if (code == null || ((code is Code) == false) || (code as Code).Codes.Count == 0)
                    {
                        switchCode.AddErrorLine(ref error, "No code sections in <Default> node of <Switch Param=" + switchCode._expression + ">.");
                        return null;
                    }
                    // A second Default element, or an earlier Case with value Default, counts as a
                    // duplicate.
                    if (switchCode._mapCases.ContainsKey(node.Name.LocalName))
                    {
                        switchCode.AddErrorLine(ref error, "Duplicate node: <Default> in <Switch Param=" + switchCode._expression + ">.");
                        return null;
                    }
                    switchCode._mapCases.Add(node.Name.LocalName, code as Code);
                }
            }

            // With neither a Case nor a Default, the Switch has nothing to select.
            if (switchCode._mapCases.Count == 0)
            {
                switchCode.AddErrorLine(ref error, "No <Case> nodes in <Switch Expr=" + switchCode._expression + ">.");
                return null;
            }

            // parse input parameters
            
            FillInputs(switchCode._expression, inputs, ref error, switchCode);//retrieve inner parameters            

            // The Switch is returned only after every Case parsed and the expression's variables
            // were registered.
            return switchCode;
        }
    }
}
