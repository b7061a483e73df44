using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Supplies a return value by evaluating the Right text in the type that the Acc input
    /// currently holds. Both parse methods keep the node's text as Right, reject whitespace-only
    /// text, and run FillInputs on it. Evaluate reads Acc's runtime type, evaluates Right as
    /// string, bool or number to match, and casts a numeric result back to int, long or double.
    /// </summary>
    internal class ReturnInstruction : BaseInstruction
    {
        #region Methods

        /// <summary>
        /// Null is returned for a null Acc, for a failed evaluation of Right, and for an Acc type
        /// outside string, bool, int, long and double.
        /// </summary>
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // inputs must contain "Acc"; otherwise the Dictionary indexer throws
            // KeyNotFoundException.
            object current = inputs["Acc"];
            // A null Acc short-circuits, so Right is not evaluated at all.
            if (current == null)
            {
                return current;
            }
            else
            {
                var currentType = current.GetType();
                if (currentType == typeof(string))
                {
                    // A string Acc returns whatever EvaluateInputAsString gives, with no error
                    // check here.
                    return EvaluateInputAsString(Right, inputs, ref error);
                }
                else if (currentType == typeof(bool))
                {
                    // A bool Acc needs Right to evaluate to a bool; a null result adds an error
                    // and yields null.
                    var val = EvaluateInputAsBool(Right, inputs, ref error);
                    if (!val.HasValue)
                    {
                        AddErrorLine(ref error, "Cannot evaluate Return as bool. Right side is: " + Right);
                    }
                    else
                    {
                        return val.Value;
                    }
                }
                else if (currentType == typeof(int)
                    || currentType == typeof(long)
                    || currentType == typeof(double))
                {
                    // int, long and double all go through one double evaluation, and the error
                    // text says int for each.
                    var val = EvaluateInputAsDouble(Right, inputs, ref error);
                    if (!val.HasValue)
                    {
                        AddErrorLine(ref error, "Cannot evaluate Return as int. Right side is: " + Right);
                    }
                    else
                    {
                        if (currentType == typeof(int))
                        {
                            // The explicit cast truncates toward zero, e.g. 7.9 becomes 7 and -2.7
                            // becomes -2.
                            return (int)val.Value;
                        }
                        else if (currentType == typeof(long))
                        {
                            return (long)val.Value;
                        }
                        // A double Acc gets the evaluated value unchanged.
                        if (currentType == typeof(double))
                        {
                            return val.Value;
                        }
                    }
                }
                else
                {
                    AddErrorLine(ref error, "Cannot evaluate Return for {Acc}. Type: " + current.GetType().ToString());
                }
            }
            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var result = new ReturnInstruction() { NodeLocationInfo = parentNode.GetLocationInfo() };
            // Right holds the untrimmed text of the node and all its descendants; only the
            // emptiness check trims it.
            result.Right = parentNode.Value;
            if (result.Right.Trim().Length == 0)
            {
                result.AddErrorLine(ref error, "Empty ReturnInstruction instruction.");
                return null;
            }
            // FillInputs gets Right together with the shared inputs dictionary.
            BaseCode.FillInputs(result.Right, inputs, ref error, result);
            return result;
        }

        /// <summary>
        /// Builds the same kind of instruction from a PropertyValue node; whitespace-only text is
        /// rejected with a PropertyValue error.
        /// </summary>
        public static BaseCode ParseAsPropertyValueInstruction(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var result = new ReturnInstruction();
            result.Right = parentNode.Value;
            if (result.Right.Trim().Length == 0)
            {
                result.AddErrorLine(ref error, "Empty PropertyValue instruction.");
                return null;
            }
            BaseCode.FillInputs(result.Right, inputs, ref error, result);
            return result;
        }
        #endregion
    }
}
