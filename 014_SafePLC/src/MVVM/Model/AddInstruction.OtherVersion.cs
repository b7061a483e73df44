/*
 * Implements the Add instruction, which changes one entry of the inputs dictionary in place. Parse
 * takes the right-hand text from the element's inner text and the target name from the To
 * attribute, using "Acc" when that attribute is absent. Parse also calls FillInputs so that every
 * braced name in the right side is registered. Evaluate reads the target's current value and picks
 * the operation from its runtime type: string concatenation, boolean OR, or numeric addition that
 * keeps the Int32, Int64 or double type. Problems are appended to the ref error string, and
 * Evaluate returns null on every path.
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
    /// <summary>
    /// Instruction adding right side to target variable.
    /// </summary>
    class AddInstruction : BaseInstruction {
        #region Private Fields

        /// <summary>
        /// Name of the dictionary entry that Evaluate reads and overwrites. Only Parse sets it,
        /// either from the To attribute or to "Acc".
        /// </summary>
        private string _targetVariable;

        #endregion

        #region Public Methods

        /// <summary>
        /// Evaluate instruction without for loop counter.
        /// </summary>
        /// <param name="inputs"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public override object Evaluate(Dictionary<string, object> inputs, ref string error) {
            // The target is checked with ContainsKey first, so a missing target produces an error
            // message instead of a KeyNotFoundException from the indexer just below.
            if (!inputs.ContainsKey(_targetVariable)) {
                AddErrorLine(ref error, "Missing input variable: {" + _targetVariable + "}");
                return null;
            }
            object currentValue = inputs[_targetVariable];
            if (currentValue == null) {
                // Only the Acc target falls back to the AccDefault entry. The fallback value is
                // used as the starting value and the sum is then stored under Acc, so a null Acc
                // becomes AccDefault plus the right side.
                if (_targetVariable == "Acc") {
                    currentValue = inputs["AccDefault"];
                }
            }

            if (currentValue == null) {
                AddErrorLine(ref error, "{" + _targetVariable + "} is null");
            }
            else if (currentValue.GetType() == typeof(string)) {
                string right = EvaluateInputAsString(Right, inputs, ref error);
                if (right == null) {
                    AddErrorLine(ref error, "Cannot Add null to {" + _targetVariable + "}. Right side is: " + Right);
                }
                else {
                    // Concatenation example: a target holding "ab" with Right "{x}" and x = "c"
                    // stores "abc".
                    inputs[_targetVariable] = (string)currentValue + right;
                }
            }
            else if (currentValue.GetType() == typeof(bool)) {
                bool? right = EvaluateInputAsBool(Right, inputs, ref error);
                if (right == null) {
                    AddErrorLine(ref error, "Cannot Add null to {" + _targetVariable + "}. Right side is: " + Right);
                }
                else {
                    // For bool targets, adding means logical OR. false plus "True" stores true,
                    // and a target that is already true stays true whatever the right side is.
                    inputs[_targetVariable] = (bool)currentValue || right.Value;
                }
            }
            else if (currentValue.GetType() == typeof(Int32) || currentValue.GetType() == typeof(Int64) || currentValue.GetType() == typeof(double)) {
                // The right side is always evaluated as a double, even for integer targets. Each
                // branch below casts the sum back to the target's own type.
                double? right = EvaluateInputAsDouble(Right, inputs, ref error);
                if (right == null) {
                    AddErrorLine(ref error, "Cannot Add null to {" + _targetVariable + "}. Right side is: " + Right);
                }
                else {
                    if (currentValue.GetType() == typeof(Int32)) {
                        // The cast truncates toward zero. 5 plus 2.7 gives 7.7, stored as int 7,
                        // and 5 plus -2.7 gives 2.3, stored as 2.
                        inputs[_targetVariable] = (int)((int)currentValue + (double)right);
                    }
                    else if (currentValue.GetType() == typeof(Int64)) {
                        inputs[_targetVariable] = (long)((long)currentValue + (double)right);
                    }
                    else if (currentValue.GetType() == typeof(double)) {
                        inputs[_targetVariable] = (double)currentValue + (double)right;
                    }
                }
            }
            else {
                // Any other target type, such as float, short or an enum, is reported as an error
                // and left unchanged.
                AddErrorLine(ref error, "Cannot Add to {" + _targetVariable + "}. Type: " + currentValue.GetType().ToString());
            }
            // Returning null lets an enclosing Code sequence carry on with its next child.
            return null;
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Parse AddInstruction from XmlNode.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error) {
            AddInstruction addInstruction = new AddInstruction();
            addInstruction._xmlPath = parentNode.GetXmlPath();
            // The untrimmed inner text is stored as the right side. Trim is used only for the
            // emptiness test on the next line.
            addInstruction.Right = parentNode.InnerText;
            if (addInstruction.Right.Trim().Length == 0) {
                addInstruction.AddErrorLine(ref error, "Empty AddInstruction instruction.");
                return null;
            }
            if (parentNode.Attributes["To"] != null) {
                addInstruction._targetVariable = parentNode.Attributes["To"].InnerText;
            }
            else {
                addInstruction._targetVariable = "Acc";
            }
            // Adds every {name} in the right side to inputs with a null value while parsing.
            FillInputs(addInstruction.Right, inputs, ref error, addInstruction);
            return addInstruction;
        }
        #endregion
    }
}
