/*
 * Chooses one code block by the value of a variable expression and runs it. Parse requires a Param
 * attribute in braces, so it names a variable rather than a constant. It collects Case children
 * keyed by their Value, or Value1, Value2 and so on, plus an optional Default child, each parsed
 * as a non-empty Code block. Evaluate turns the expression's value into text with ToString and
 * looks it up, falling back to the Default entry. Because Default shares the string-keyed map, a
 * Case with value Default and a Default node collide as duplicates.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace SafePLC.MVVM.Model
{
  class Switch : BaseCode
  {
    /// <summary>
    /// Kept in its braced form, for example {Mode}, and evaluated against inputs at each Evaluate.
    /// </summary>
    string _expression;
    /// <summary>
    /// Several case values may point at the same Code object.
    /// </summary>
    Dictionary<string, Code> _mapCases = new Dictionary<string, Code>();

    public override object Evaluate(Dictionary<string, object> inputs, ref string error)
    {
      // A null value, for example from an unset variable, ends evaluation with an error.
      object result = EvaluateInput(_expression, inputs, ref error);

        if (result == null)
        {
            AddErrorLine(ref error, "No Switch expresion defined.");
            return null;
        }

        Code code = null;

        // Matching is on exact ToString text. Example: int 3 matches Case Value="3" and a bool
        // true matches "True".
        if (!_mapCases.TryGetValue(result.ToString(), out code))
            if (!_mapCases.TryGetValue("Default", out code))
                return null; // No code section to execute could be defined.

        // A null block stops evaluation with an error that names the value.
        if (code == null)
        {
            // Creates an error because code was defined (i.e. case was defined) but has no instructions.
            // This is though an error.
            AddErrorLine(ref error, "No code section for Switch case: " + result.ToString() + " .");
            return null;
        }

        // The selected block runs on the same inputs, and its result is returned.
        return code.Evaluate(inputs, ref error);
    }

    public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
    {
      Switch newSwitch = new Switch();
      newSwitch._xmlPath = SafePLC.Core.Utilities.XmlExtension.GetXmlPath(parentNode);

            // ChildNodes also counts comments and text, so a Switch without Case or Default can
            // pass here and still fail the empty-map check below.
            if (parentNode.ChildNodes.Count == 0)
            {
                newSwitch.AddErrorLine(ref error, "No <Case> nodes in <Switch> element.");
                return null;
            }

            if (parentNode.Attributes["Param"] == null)
            {
                newSwitch.AddErrorLine(ref error, "Missing Param attribute in <Switch> node.");
                return null;
            }

            newSwitch._expression = parentNode.Attributes["Param"].InnerText;
            if (string.IsNullOrEmpty(newSwitch._expression))
            {
                newSwitch.AddErrorLine(ref error, "Empty Switch expression.");
                return null;
            }

            // The expression must be wrapped in braces, so a literal such as 3 is rejected.
            if(!newSwitch._expression.StartsWith("{") || !newSwitch._expression.EndsWith("}"))
            {
                // Sorry folks, need to have this condition in current version.
                // Later we might decide that allowing constants only for some simple variables might not be harmful.
                newSwitch.AddErrorLine(ref error, "Cannot use constant for Switch expression.");
                return null;
            }

            foreach (XmlNode child in parentNode.ChildNodes)
              {
                  if (child.Name == "Case")
                  {
                      // For case can be defined one value or multiple values.
                      // The format of the definition is:
                      //      <Case Value="value">
                      //            <-- Code. -->
                      //        </Case>
                      // or
                      //      <Case Value1="value1" Value2="value2" ...>
                      //            <-- Code. -->
                      //      </Case>
                      // With first format single value can be defined.
                      // With second format multiple values can be defined.
        string[] value = new string[child.Attributes.Count];
        // The array is sized by the total attribute count, which bounds the number of values.
        // Example: Value1="1" Value2="2" gives {"1","2"}. When Value is present, only Value is
        // read.
        if(child.Attributes["Value"] != null)
        {
                         value[0] = child.Attributes["Value"].InnerText;
                      }
                      else
                      {
                          int valueCount = 0;
                          string valueID = "Value1";
                          // Numbering must be consecutive. Example: Value1 and Value3 without
                          // Value2 gives only Value1's value.
                          while (child.Attributes[valueID] != null)
                          {
                              value[valueCount++] = child.Attributes[valueID].InnerText;
                              valueID = "Value" + (valueCount + 1).ToString();
                          }
                      }
                      // This also catches a Case that has attributes but neither Value nor Value1.
                      if (value.Length == 0 || value[0] == null)
                      {
                          newSwitch.AddErrorLine(ref error, "Missing Value attribute in <Case> node of <Switch Param=" + newSwitch._expression + ">.");
                          return null;
                      }
                      // Parsed with this Switch as parent. The resulting block is shared by all
                      // values of the Case.
                      BaseCode caseCode = BaseCode.Parse(child, inputs, ref error, newSwitch);

                      if (caseCode == null || !(caseCode is Code) || (caseCode as Code).Codes.Count == 0)
                      {
                          newSwitch.AddErrorLine(ref error, "No code sections in <Case> node of <Switch Param=" + newSwitch._expression + ">.");
                          return null;
                      }
                      foreach (string v in value)
                      {
                      if (v == null)
                          continue;
                      // A value repeated across Cases, or within one Case, makes the whole Switch
                      // fail to parse.
                      if (newSwitch._mapCases.ContainsKey(v))
                      {
                              newSwitch.AddErrorLine(ref error, "Duplicate node: <Case Value=" + v + "> in <Switch Param=" + newSwitch._expression + ">.");
                          return null;
                      }
                      newSwitch._mapCases.Add(v, caseCode as Code);
                  }
              }
              else if (child.Name == "Default")
              {
                  BaseCode defaultCode = BaseCode.Parse(child, inputs, ref error, newSwitch);

                  if (defaultCode == null || !(defaultCode is Code) || (defaultCode as Code).Codes.Count == 0)
                  {
                      newSwitch.AddErrorLine(ref error, "No code sections in <Default> node of <Switch Param=" + newSwitch._expression + ">.");
                      return null;
                  }
                  // The key is the element name Default, so a second Default, or a Case with that
                  // value, is a duplicate.
                  if (newSwitch._mapCases.ContainsKey(child.Name))
                  {
                              newSwitch.AddErrorLine(ref error, "Duplicate node: <Default> in <Switch Param=" + newSwitch._expression + ">.");
                      return null;
                  }
                  newSwitch._mapCases.Add(child.Name, defaultCode as Code);
              }
          }

          // Without a Case or Default, there is nothing to choose from.
          if (newSwitch._mapCases.Count == 0)
          {
              newSwitch.AddErrorLine(ref error, "No <Case> nodes in <Switch Expr=" + newSwitch._expression + ">.");
              return null;
          }

          // The variables in the expression are registered only after all cases parsed
          // successfully.
          FillInputs(newSwitch._expression, inputs, ref error, newSwitch);

      return newSwitch;
    }
    }
}
