/*
 * Compares two right-hand expressions with a relational or Contains operator, for nodes parsed
 * from XElement trees. Parse fixes the operator from the element name or the Oper attribute. It
 * then takes Left and Right from attributes, child elements or the element's text, trims both, and
 * registers their placeholders. Evaluate resolves both sides with EvaluateInput and brings them to
 * a common type through numeric, enum, bool and string conversions. It passes them to the
 * EnumsUtils comparer for bool, double, int or string. The device and item arguments are not used,
 * and failures give null together with an error message.
 */
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace SafePLC.MVVM.Model
{
    internal class IfCondition : BaseCode
    {
        /// <summary>
        /// Raw left text, operator and right text. All three are filled by Parse and read by
        /// Evaluate.
        /// </summary>
        string _left;
        Operators _operator;
        string _right;

        public string Left { get { return _left; } set { _left = value; } }
        public Operators Operator { get { return _operator; } set { _operator = value; } }
        public string Right { get { return _right; } set { _right = value; } }

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // A literal such as "5" comes back as an int, while a placeholder returns whatever
            // value is stored, of any type.
            var leftItem = EvaluateInput(_left, inputs, ref error);
            var rightItem = EvaluateInput(_right, inputs, ref error);
            // Either side being null ends evaluation with a specific message and a null result.
            if (leftItem == null || rightItem == null)
            {
                if (leftItem == null && rightItem == null)
                {
                    AddErrorLine(ref error, "Cannot compare left and right because both cannot be evaluated. Left: " + _left + " right " + _right + ".");
                }
                else if (leftItem == null)
                {
                    AddErrorLine(ref error, "Cannot compare left and right because left cannot be evaluated. Left: " + _left + ".");
                }
                else
                {
                    AddErrorLine(ref error, "Cannot compare left and right because right cannot be evaluated. Right " + _right + ".");
                }
                // Cannot evaluate one of the item
                return null;
            }
            else
            {
                // Have to be same type, or int and double
                if (leftItem.GetType() != rightItem.GetType())
                {
                    if (leftItem.GetType() == typeof(double) && rightItem.GetType() == typeof(int))
                    {
                        // Int and double are widened to double, so 3 against 2.5 compares 3.0 with
                        // 2.5.
                        rightItem = (double)(int)rightItem;
                    }
                    else if (leftItem.GetType() == typeof(int) && rightItem.GetType() == typeof(double))
                    {
                        leftItem = (double)(int)leftItem;
                    }
                    else if (leftItem.GetType() == typeof(int) && rightItem.GetType() == typeof(string))
                    {
                        // Parse int or hex number from right item.
                        if (MathUtils.TryParseIntegerOrHexNumber((string)rightItem, out int rightInt))
                        {
                            rightItem = rightInt;
                        }
                    }
                    else if (leftItem.GetType() == typeof(string) && rightItem.GetType() == typeof(int))
                    {
                        // Parse int or hex number from left item.
                        if (MathUtils.TryParseIntegerOrHexNumber((string)leftItem, out int leftInt))
                        {
                            leftItem = leftInt;
                        }
                    }
                    else if (leftItem.GetType().IsEnum || rightItem.GetType().IsEnum)
                    {
                        // Enum values are converted to their names for comparison against a string
                        // or other value.
                        if (leftItem.GetType().IsEnum)
                        {
                            leftItem = leftItem.ToString();
                        }
                        if (rightItem.GetType().IsEnum)
                        {
                            rightItem = rightItem.ToString();
                        }
                    }
                    else if (leftItem.GetType() == typeof(bool) && rightItem.GetType() == typeof(string))
                    {
                        // Against a bool, only the exact string "True" becomes true; "true", "1"
                        // and any other text become false.
                        if ((string)rightItem == "True")
                        {
                            rightItem = true;
                        }
                        else
                        {
                            rightItem = false;
                        }
                    }
                    else if (leftItem.GetType() == typeof(string) && rightItem.GetType() == typeof(bool))
                    {
                        if ((string)leftItem == "True")
                        {
                            leftItem = true;
                        }
                        else
                        {
                            leftItem = false;
                        }
                    }
                }
                // Second pass: a remaining string on either side turns an int, double or bool on
                // the other side into an invariant string. For example, "abc" against 5 becomes
                // "abc" against "5".
                if (leftItem.GetType() != rightItem.GetType())
                {
                    if (leftItem.GetType() == typeof(string))
                    {
                        if (rightItem.GetType() == typeof(int))
                        {
                            rightItem = ((int)rightItem).ToStringInvariant();
                        }
                        else if (rightItem.GetType() == typeof(double))
                        {
                            rightItem = ((double)rightItem).ToStringInvariant();
                        }
                        else if (rightItem.GetType() == typeof(bool))
                        {
                            rightItem = ((bool)rightItem) ? "True" : "False";

                        }
                    }
                    else if (rightItem.GetType() == typeof(string))
                    {
                        if (leftItem.GetType() == typeof(int))
                        {
                            leftItem = ((int)leftItem).ToStringInvariant();
                        }
                        else if (leftItem.GetType() == typeof(double))
                        {
                            leftItem = ((double)leftItem).ToStringInvariant();
                        }
                        else if (leftItem.GetType() == typeof(bool))
                        {
                            leftItem = ((bool)leftItem) ? "True" : "False";
                        }
                    }
                }
                // Only bool, double, int and string have comparers. The result of the comparer is
                // returned as this node's value.
                if (leftItem.GetType() == rightItem.GetType())
                {
                    if (leftItem.GetType() == typeof(bool))
                    {
                        return EnumsUtils.CompareBools((bool)leftItem, _operator, (bool)rightItem, ref error);
                    }
                    else if (leftItem.GetType() == typeof(double))
                    {
                        return EnumsUtils.CompareDoubles((double)leftItem, _operator, (double)rightItem, ref error);
                    }
                    else if (leftItem.GetType() == typeof(int))
                    {
                        return EnumsUtils.CompareInts((int)leftItem, _operator, (int)rightItem, ref error);
                    }
                    else if (leftItem.GetType() == typeof(string))
                    {
                        return EnumsUtils.CompareStrings((string)leftItem, _operator, (string)rightItem, ref error);
                    }
                    else
                    {
                        // Values already of the same unsupported type, such as two longs or two
                        // values of one enum, land here, because the conversions above run only
                        // when the types differ.
                        AddErrorLine(ref error, "Cannot compare left and right because they are of not supported type: " + leftItem.GetType().ToString() + ".");
                    }
                }
                else
                {
                    // Mismatches with no conversion, such as int against long or bool against
                    // double, are reported here.
                    AddErrorLine(ref error, "Cannot compare left and right because different types. Left is " + leftItem.GetType().ToString() + " and right is " + rightItem.GetType().ToString() + ".");
                }
            }
            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, Operators operatorInput, ref string error)
        {
            // The location is set at creation so that every error raised during parsing can name
            // the file and line.
            var result = new IfCondition() { NodeLocationInfo = parentNode.GetLocationInfo() };
            // Cond passes Operators.None, so the operator must come from the Oper attribute.
            if (operatorInput == Operators.None)
            {
                var oper = parentNode.Attribute("Oper");
                if (oper != null)
                {
                    // Enum.TryParse is case-sensitive here, so "equal" fails and the operator is
                    // reset to None, which the check below then rejects.
                    if (!Enum.TryParse(oper.Value, out result._operator))
                    {
                        result.AddErrorLine(ref error, "Cannot parse Operator from string: " + oper.Value + ".");
                        result._operator = Operators.None; // Make sure the _operator is reseted
                    }
                }
                else
                {
                    result.AddErrorLine(ref error, "Missing Oper attributes for IfCondition node.");
                    result._operator = Operators.None;
                }
            }
            else
            {
                result._operator = operatorInput;
            }
            // Operators.None and any other value not listed cause the node to be rejected, and
            // Parse returns null.
            if (result._operator != Operators.Equal
                && result._operator != Operators.NotEqual
                && result._operator != Operators.Less
                && result._operator != Operators.LessEqual
                && result._operator != Operators.More
                && result._operator != Operators.MoreEqual
                && result._operator != Operators.Contains)
            {
                result.AddErrorLine(ref error, "IfCondition with not supported operator: " + result._operator.ToString() + ".");
                return null;
            }
            // A Left attribute wins over a Left child element.
            if (parentNode.Attribute("Left") != null)
            {
                result._left = parentNode.Attribute("Left").Value;
            }
            else if (parentNode.Element("Left") != null)
            {
                result._left = parentNode.Element("Left").Value;
            }
            // Right comes from a child element first, then from an attribute, then from the
            // element's text.
            if (parentNode.Element("Right") != null)
            {
                result._right = parentNode.Element("Right").Value;
            }
            else if (parentNode.Attribute("Right") != null)
            {
                result._right = parentNode.Attribute("Right").Value;
            }
            else if (result._left != null && !string.IsNullOrEmpty(parentNode.Value))
            {
                // Value joins the text of all descendants, so a Left child element's text is
                // included. <Equal><Left>{a}</Left>5</Equal> therefore gets the right side "{a}5".
                result._right = parentNode.Value;
            }
            else
            {
                result.AddErrorLine(ref error, "Missing Right side of IfContition.");
                return null;
            }
            // The element's text becomes the left side when Right came from an attribute or
            // element, as in <Equal Right="5">{x}</Equal>.
            if (result._left == null && !string.IsNullOrEmpty(parentNode.Value))
            {
                result._left = parentNode.Value;
            }
            if (result._left == null)
            {
                result.AddErrorLine(ref error, "Left side of IfContition is null.");
                return null;
            }
            if (result._right == null)
            {
                result.AddErrorLine(ref error, "Right side of IfContition is null.");
                return null;
            }
            // Trimming makes whitespace-only sides fail the emptiness checks that follow.
            result._left = result.Left.Trim();
            result._right = result.Right.Trim();
            if (string.IsNullOrEmpty(result._left))
            {
                result.AddErrorLine(ref error, "Left side of IfContition is empty.");
                return null;
            }
            if (string.IsNullOrEmpty(result._right))
            {
                result.AddErrorLine(ref error, "Right side of IfContition is empty.");
                return null;
            }
            // Placeholders on both sides are added to inputs with null values.
            FillInputs(result._left, inputs, ref error, result);
            FillInputs(result._right, inputs, ref error, result);
            return result;
        }
    }
}
