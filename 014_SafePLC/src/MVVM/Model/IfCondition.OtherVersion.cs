/*
 * Compares two right-hand expressions with a relational or Contains operator, for nodes parsed
 * from XmlNode trees. Parse takes the operator from the element name or the Oper attribute. It
 * reads Left and Right from attributes, child elements or the node's text, trims both, and
 * registers their placeholders with FillInputs. Evaluate resolves each side with EvaluateInput and
 * converts mismatched types in two passes: first numeric and bool conversions, then conversion to
 * invariant strings. It finally hands same-typed values to the EnumsUtils comparers. Any side that
 * cannot be evaluated or compared yields an error and a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using SafePLC.Core;
using SafePLC.Core.Utilities;

using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Library;

using SafePLC.MVVM.Model.Library.Programs;
using SafePLC.MVVM.Model.Library.ProGroups;
using SafePLC.MVVM.Model.Library.Modules;
using SafePLC.MVVM.Model.Library.LibraryObjects;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyInstruction;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;


namespace SafePLC.MVVM.Model {
    class IfCondition : BaseCode {
        #region Public Properties

        /// <summary>
        /// Left-hand expression text. Parse trims it, and EvaluateInput resolves it.
        /// </summary>
        private string _left;
        public string Left {
            get { return _left; }
            set { _left = value; }
        }

        /// <summary>
        /// Comparison operator; Parse accepts only Equal, NotEqual, Less, LessEqual, More,
        /// MoreEqual and Contains.
        /// </summary>
        private Operators _operator;
        public Operators Operator {
            get { return _operator; }
            set { _operator = value; }
        }

        private string _right;
        public string Right {
            get { return _right; }
            set { _right = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Evaluate IfCondition.
        /// </summary>
        /// <param name="inputs"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public override object Evaluate(Dictionary<string, object> inputs, ref string error) {
            // Each side can be a placeholder, "!{name}", "True"/"False", a number or plain text. A
            // literal such as "5" can therefore become an int while a placeholder can hold any
            // type.
            object left = EvaluateInput(_left, inputs, ref error);
            object right = EvaluateInput(_right, inputs, ref error);
            // A null on either side stops the comparison, and returning null lets an enclosing
            // Code continue with its next child.
            if (left == null || right == null) {
                if (left == null && right == null) {
                    AddErrorLine(ref error, "Cannot compare left and right because both cannot be evaluated. Left: " + _left + " right " + _right + ".");
                }
                else if (left == null) {
                    AddErrorLine(ref error, "Cannot compare left and right because left cannot be evaluated. Left: " + _left + ".");
                }
                else {
                    AddErrorLine(ref error, "Cannot compare left and right because right cannot be evaluated. Right " + _right + ".");
                }
                return null;
            }
            if (left.GetType() != right.GetType()) {
                // Int and double are widened to double. For example, left 2.5 against right 3
                // compares 2.5 with 3.0.
                if (left.GetType() == typeof(double) && right.GetType() == typeof(int)) {
                    right = (double)(int)right;
                }
                else if (left.GetType() == typeof(int) && right.GetType() == typeof(double)) {
                    left = (double)(int)left;
                }
                else if (left.GetType() == typeof(int) && right.GetType() == typeof(string)) {
                    // A string compared with an int is parsed as an integer when possible. If
                    // parsing fails the string stays, and the second pass turns the int into a
                    // string.
                    int value;
                    if (MathUtils.TryParseIntegerOrHexNumber((string)right, out value)) {
                        right = value;
                    }
                }
                else if (left.GetType() == typeof(string) && right.GetType() == typeof(int)) {
                    int value;
                    if (MathUtils.TryParseIntegerOrHexNumber((string)left, out value)) {
                        left = value;
                    }
                }
                else if (left.GetType().IsEnum || right.GetType().IsEnum) {
                    // Enum values are converted to their names, so an enum compared with the
                    // string "Auto" compares names.
                    if (left.GetType().IsEnum) {
                        left = left.ToString();
                    }
                    if (right.GetType().IsEnum) {
                        right = right.ToString();
                    }
                }
                else if (left.GetType() == typeof(bool) && right.GetType() == typeof(string)) {
                    // Against a bool, only the exact string "True" becomes true; any other string,
                    // including "true", becomes false.
                    if ((string)right == "True") {
                        right = true;
                    }
                    else {
                        right = false;
                    }
                }
                else if (left.GetType() == typeof(string) && right.GetType() == typeof(bool)) {
                    if ((string)left == "True") {
                        left = true;
                    }
                    else {
                        left = false;
                    }
                }
            }
            // Second pass: if the types still differ and one side is a string, the other side is
            // written as an invariant string. For example, "abc" against 5 compares "abc" with
            // "5".
            if (left.GetType() != right.GetType()) {
                if (left.GetType() == typeof(string)) {
                    if (right.GetType() == typeof(int)) {
                        right = ((int)right).ToStringInvariant();
                    }
                    else if (right.GetType() == typeof(double)) {
                        right = ((double)right).ToStringInvariant();
                    }
                    else if (right.GetType() == typeof(bool)) {
                        right = ((bool)right) ? "True" : "False";
                    }
                }
                else if (right.GetType() == typeof(string)) {
                    if (left.GetType() == typeof(int)) {
                        left = ((int)left).ToStringInvariant();
                    }
                    else if (left.GetType() == typeof(double)) {
                        left = ((double)left).ToStringInvariant();
                    }
                    else if (left.GetType() == typeof(bool)) {
                        left = ((bool)left) ? "True" : "False";
                    }
                }
            }

            // continue if left and right is the same type
            if (left.GetType() == right.GetType()) {
                if (left.GetType() == typeof(bool)) {
                    return EnumsUtils.CompareBools((bool)left, _operator, (bool)right, ref error);
                }
                if (left.GetType() == typeof(double)) {
                    return EnumsUtils.CompareDoubles((double)left, _operator, (double)right, ref error);
                }
                if (left.GetType() == typeof(int)) {
                    return EnumsUtils.CompareInts((int)left, _operator, (int)right, ref error);
                }
                if (left.GetType() == typeof(string)) {
                    return EnumsUtils.CompareStrings((string)left, _operator, (string)right, ref error);
                }

                AddErrorLine(ref error, "Cannot compare left and right because they are of not supported type: " + left.GetType().ToString() + ".");

                return null;
            }

            // Mismatches that no step handles, such as int against long or bool against double,
            // are reported here.
            AddErrorLine(ref error, "Cannot compare left and right because different types. Left is " + left.GetType().ToString() + " and right is " + right.GetType().ToString() + ".");
            return null;
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Parse IfCondition from XmlNode.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, Operators operatorInput, ref string error) {
            IfCondition condition = new IfCondition();
            // The path is stored first so that every later AddErrorLine can report the node's file
            // and line.
            condition._xmlPath = parentNode.GetXmlPath();
            // Cond passes Operators.None, so the operator has to come from the Oper attribute.
            if (operatorInput == Operators.None) {
                XmlAttribute xmlOperator = parentNode.Attributes["Oper"];
                if (xmlOperator != null) {
                    // Enum.TryParse compares names case-sensitively, so "equal" fails to parse and
                    // the operator falls back to None, which the check below rejects.
                    if (!Enum.TryParse(xmlOperator.Value, out condition._operator)) {
                        condition.AddErrorLine(ref error, "Cannot parse Operator from string: " + xmlOperator.Value + ".");
                        condition._operator = Operators.None;
                    }
                }
                else {
                    condition.AddErrorLine(ref error, "Missing Oper attributes for IfCondition node.");
                    condition._operator = Operators.None;
                }
            }
            else {
                condition._operator = operatorInput;
            }
            // None and any other operator value are rejected here, so the node is dropped.
            if (condition._operator != Operators.Equal &&
                condition._operator != Operators.NotEqual &&
                condition._operator != Operators.Less &&
                condition._operator != Operators.LessEqual &&
                condition._operator != Operators.More &&
                condition._operator != Operators.MoreEqual &&
                condition._operator != Operators.Contains
            ) {
                condition.AddErrorLine(ref error, "IfCondition with not supported operator: " + condition._operator.ToString() + ".");
                return null;
            }
            // A Left attribute takes precedence over a Left child element.
            if (parentNode.Attributes["Left"] != null) {
                condition._left = parentNode.Attributes["Left"].Value;
            }
            else if (parentNode["Left"] != null) {
                condition._left = parentNode["Left"].InnerText;
            }
            // For the right side, a Right child element comes first, then a Right attribute, then
            // the node's own text.
            if (parentNode["Right"] != null) {
                condition._right = parentNode["Right"].InnerText;
            }
            else if (parentNode.Attributes["Right"] != null) {
                condition._right = parentNode.Attributes["Right"].Value;
            }
            else if (condition._left != null && parentNode.ChildNodes.Count == 1 && parentNode.ChildNodes[0].GetType() == typeof(XmlText)) {
                condition._right = parentNode.InnerText;
            }
            else {
                condition.AddErrorLine(ref error, "Missing Right side of IfContition.");
                return null;
            }

            // The node's text becomes the left side when Right came from an element or attribute,
            // as in <Equal Right="5">{x}</Equal>.
            if (condition._left == null && parentNode.ChildNodes.Count == 1 && parentNode.ChildNodes[0].GetType() == typeof(XmlText)) {
                condition._left = parentNode.InnerText;
            }
            if (condition._left == null) {
                condition.AddErrorLine(ref error, "Left side of IfContition is null.");
                return null;
            }
            if (condition._right == null) {
                condition.AddErrorLine(ref error, "Right side of IfContition is null.");
                return null;
            }

            // Both sides are trimmed, so whitespace-only text fails the emptiness checks below.
            condition._left = condition.Left.Trim();
            condition._right = condition.Right.Trim();

            if (string.IsNullOrEmpty(condition._left)) {
                condition.AddErrorLine(ref error, "Left side of IfContition is empty.");
                return null;
            }
            if (string.IsNullOrEmpty(condition._right)) {
                condition.AddErrorLine(ref error, "Right side of IfContition is empty.");
                return null;
            }

            // Every placeholder on either side is added to inputs with a null value.
            FillInputs(condition._left, inputs, ref error, condition);
            FillInputs(condition._right, inputs, ref error, condition);

            return condition;
        }
        #endregion
    }
}
