/*
 * Holds the shared base for instruction and condition nodes built from XElement trees. The static
 * Parse maps an element's local name to the matching subclass parser and also expands Include
 * elements. Each subclass parser stores NodeLocationInfo so that AddErrorLine can cite file and
 * line. The protected Evaluate helpers turn right-hand text into values from the inputs
 * dictionary, from literals or, in numeric context, from an expression parser, and they accept one
 * level of braces inside a placeholder name. FillInputs uses the same brace walk as
 * EvaluateInputAsString to add each referenced name to inputs with a null value. Errors are
 * appended to a ref string rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Xml.Linq;
using SafePLC.Core.Xml;
using SafePLC.Core;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;
using SafePLC.MVVM.ViewModel.Document;
using GalaSoft.MvvmLight.Messaging;
using System.Diagnostics;
using System.Xml;
using SafePLC.Core.Utilities;
using System.Text.RegularExpressions;
using System.Windows;
using IxbeNor.SafePmt.Compiler.Parser;

namespace SafePLC.MVVM.Model
{
    abstract class BaseCode: ICanHaveError
    {
        #region Protected fields
        /// <summary>
        /// Source file and line of the parsed element. It is assigned by each Parse method and read
        /// by AddErrorLine, so it must be set before the first error is reported.
        /// </summary>
        protected XElementLocationInfo NodeLocationInfo { get; set; }
        #endregion

        #region Public methods
        public void AddErrorLine(ref string error, string add)
        {
            // Uses the stored location, so each message names the file and line of the element
            // that caused it.
            XmlExtension.AddError(ref error, add, NodeLocationInfo.FileName, lineNumber:NodeLocationInfo.LineNumber);
        }

        /// <summary>
        /// Substitutes placeholders in a path string from inputs. For example, "out/{name}.xml"
        /// with name = "A" becomes "out/A.xml".
        /// </summary>
        public string updatePath(Dictionary<string, object> inputs, string path)
        {
            // The pattern matches only word characters between braces: "{dev_1}" and "{}" match,
            // but "{a.b}" and "{a b}" are left untouched.
            var regex = new Regex(@"{\w*}");
            foreach(var match in regex.Matches(path))
            {
                // Strips the surrounding braces, turning "{name}" into the key "name". The lookup
                // uses the indexer, so that key must be present.
                string key = match.ToString().Substring(1, match.ToString().Length - 2);
                // Replace changes every occurrence of the matched placeholder, so a repeated
                // placeholder is substituted on its first match.
                path = path.Replace(match.ToString(), inputs[key].ToString());
            }
            return path;
        }
        #endregion

        #region Evaluate methods
        /// <summary>
        /// Runs the parsed node against inputs and the given device and item. Results are returned
        /// as objects, and problems are appended to error.
        /// </summary>
        public abstract object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error);
        #endregion

        #region Helpers
        /// <summary>
        /// Substitutes {name} placeholders in input with their values from inputs and returns the
        /// resulting text. It returns null only when the entire input is a single placeholder whose
        /// value is null.
        /// </summary>
        protected string EvaluateInputAsString(string input, Dictionary<string, object> inputs, ref string error)
        {
            string output = input;

            int startIndex = 0;

            while (startIndex < input.Length)
            {
                int nextPos = input.IndexOf('{', startIndex);

                if (nextPos != -1)
                {
                    // Counts braces across the whole input, not just after nextPos. With only one
                    // opening brace the nested walk below is skipped entirely.
                    int openBraceCount = input.Count(c => c == '{');

                    int nestedPairCount = 0;
                    int lastOpenIndex = nextPos;
                    int tempIndex = input.IndexOf('{', lastOpenIndex + 1);
                    // Walks past brace pairs that begin before the next close brace. The goal is
                    // to choose a closing brace for a key that contains a nested {..}. nestedPairCount
                    // records whether that happened.
                    while (openBraceCount > 1 && tempIndex > 0 && tempIndex < input.IndexOf('}', lastOpenIndex + 1))
                    {
                        lastOpenIndex = input.IndexOf('}', lastOpenIndex + 1);
                        tempIndex = input.IndexOf('{', lastOpenIndex + 1);
                        nestedPairCount += 1;
                    }
                    // The closing brace is searched after the last pair the walk passed. For
                    // "{a{b}}" the walk passes "{b}" at index 4, so the close is index 5 and the
                    // key is "a{b}". For "{a}{b}" the walk does not run, because the next '{' at 3
                    // comes after the '}' at 2.
                    int closeIndex = input.IndexOf('}', lastOpenIndex + 1);

                    if (closeIndex != -1)
                    {
                        // An empty "{}" is reported and skipped.
                        if (closeIndex - nextPos - 1 <= 0)
                        {
                            AddErrorLine(ref error, "Found {} which is not allowed. Skipping.");
                        }
                        else
                        {
                            string key = input.Substring(nextPos + 1, closeIndex - nextPos - 1);

                            if (inputs[key] == null)
                            {
                                // A null value is allowed only for a whole-input placeholder:
                                // "{in}" with in = null returns null. "x{in}" logs an error and
                                // becomes "xnull".
                                if (nextPos == 0 && closeIndex == input.Length - 1)
                                {
                                    return null;
                                }
                                else
                                {
                                    AddErrorLine(ref error, "Using of null property: " + key + ".");
                                    output = output.Replace("{" + key + "}", "null");
                                }
                            }
                            else
                            {
                                // The value's ToString is used, so numbers follow the current
                                // culture here. Replace also changes every occurrence of the same
                                // placeholder.
                                output = output.Replace("{" + key + "}", inputs[key].ToString());
                            }
                        }

                        // After a nested key, scanning restarts one character after its opening
                        // brace, so inner pairs are visited too. For "{a{b}}" the next pass reads
                        // the key "b", although the earlier Replace may already have removed "{b}"
                        // from the output.
                        if (nestedPairCount > 0)
                        {
                            startIndex = nextPos + 1;
                        }
                        else
                        {
                            // Without nesting, scanning continues after the closing brace.
                            // "{a}{b}" therefore reads a and then b.
                            startIndex = closeIndex + 1;
                        }
                    }
                    else
                    {
                        // An unclosed brace ends the scan, returning whatever has been substituted
                        // so far.
                        AddErrorLine(ref error, "Parsing error. Found { but not found } in: " + input + ".");
                        return output;
                    }
                }
                else
                {
                    return output;
                }
            }
            return output;
        }

        /// <summary>
        /// Resolves input to a bool from a placeholder, a negated placeholder or a "True"/"False"
        /// literal. It returns null for a null value and for anything it cannot read as a bool.
        /// </summary>
        protected bool? EvaluateInputAsBool(string input, Dictionary<string, object> inputs, ref string error)
        {
            // The second test also accepts input that ends in '}', contains more than one '}', and
            // has a '{' after index 0 that comes before the first '}'. In both cases the key is
            // the text between the first and last characters, so "{a{b}}" looks up "a{b}".
            if ((input[0] == '{' && input[input.Length - 1] == '}') || 
                (input.Count(c => c == '}') > 1 && input.IndexOf('{', 1) < input.IndexOf('}') && input.LastIndexOf('}') == input.Length - 1))
            {
                object ret = inputs[input.Substring(1, input.Length - 2)];

                if (ret == null)
                {
                    return null;
                }
                else if (ret is bool)
                {
                    return (bool)ret;
                }
                else if (ret is string)
                {
                    // String values count only if they are exactly "True" or "False". Any other
                    // string logs an error, falls through to the literal checks, and gets a second
                    // error and a null result.
                    if ((string)ret == "True")
                        return true;
                    else if ((string)ret == "False")
                        return false;
                    else
                        AddErrorLine(ref error, "Return value of evaluating input is True or False string. Input: " 
                            + input + " Returned string: " + (string)ret + ".");                    
                }
                else
                {
                    AddErrorLine(ref error, "Return value of evaluating input is not bool or string. Input: " 
                        + input + " Type: " + ret.GetType().ToString() + ".");
                }                
            }
            else if ((input[0] == '!' && input[1] == '{' && input[input.Length - 1] == '}'))
            {
                // For "!{flag}" the key is the text from index 2 up to the last character. Both
                // bool values and "True"/"False" strings are inverted.
                object ret = inputs[input.Substring(2, input.Length - 3)];

                if (ret == null)
                {
                    return null;
                }
                else if (ret is bool)
                {
                    return !(bool)ret;
                }
                else if (ret is string)
                {
                    if ((string)ret == "True")
                        return false;
                    else if ((string)ret == "False")
                        return true;
                    else
                        AddErrorLine(ref error, "Return value of evaluating input is True or False string. Input: " 
                            + input + " Returned string: " + (string)ret + ".");
                }
                else
                {
                    AddErrorLine(ref error, "Return value of evaluating input is not bool or string. Input: " 
                        + input + " Type: " + ret.GetType().ToString() + ".");
                }                
            }
            // Exact, case-sensitive literals. "true" or "1" is an error and yields null.
            if (input == "True")
            {
                return true;
            }
            else if (input == "False")
            {
                return false;
            }

            AddErrorLine(ref error, "Cannot evaluate input string as bool. Input: " + input + ".");
            return null;
        }

        protected double? EvaluateInputAsDouble(string input, Dictionary<string, object> inputs, ref string error)
        {
            // The placeholder path requires a leading '{' and either the first '}' at the end, as
            // in "{a}", or the nested shape, as in "{a{b}}". "{a}+{b}" matches neither and goes to
            // the expression parser.
            if (input[0] == '{' 
                && (input.IndexOf('}') == input.Length - 1
                || (input.Count(c => c == '}') > 1 && input.IndexOf('{', 1) < input.IndexOf('}') && input.LastIndexOf('}') == input.Length - 1)))
            {
                string key = input.Substring(1, input.Length - 2);

                // A missing key is reported as an error rather than letting the indexer throw.
                if (!inputs.ContainsKey(key))
                {
                    AddErrorLine(ref error, "Missing input variable: {" + key + "}");
                    return null;
                }

                object ret = inputs[key];

                if (ret == null)
                {
                    return null;
                }
                else if (ret is double)
                {
                    // Numeric values are widened to double. Long and ulong values beyond 2^53 can
                    // lose precision in this conversion, and types not listed, such as float or
                    // decimal, end in the error branch.
                    return (double)ret;
                }
                else if (ret is short)
                {
                    return (short)ret;
                }
                else if (ret is ushort)
                {
                    return (ushort)ret;
                }
                else if (ret is int)
                {
                    return (int)ret;
                }
                else if (ret is uint)
                {
                    return (uint)ret;
                }
                else if (ret is long)
                {
                    return (long) ret;
                }
                else if (ret is ulong)
                {
                    return (ulong)ret;
                }                 
                else if (ret is string)
                {
                    double d;
                    // Strings are parsed with the invariant culture, so "2.5" is accepted and
                    // "2,5" is reported.
                    if (double.TryParse(ret.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    {
                        return d;
                    }
                    else
                    {
                        AddErrorLine(ref error, "Cannot parse input variable: {" + key + "} = " 
                            + (string)ret + " as double");
                    }
                }
                else
                {
                    AddErrorLine(ref error, "Cannot parse input variable: {" + key + "}. Type: " 
                        + ret.GetType().ToString() + " as double");
                }

                return null;
            }

            double value;
            // A plain numeric literal such as "42" or "1e3" is returned directly without the
            // expression parser.
            if (double.TryParse(input, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            else
            {
                try
                {
                    //Parse input variable
                    ExprParser exprParser = new ExprParser();
                    // Placeholders inside an expression keep the same { } syntax, so "{a} * 2"
                    // with a = 4 evaluates to 8.
                    exprParser.AddVariableMarks("{", "}");

                    //Create user variable holder
                    UserVariableHolder holder = new UserVariableHolder();
                    // The holder gives the parser's variable callback access to the current inputs
                    // dictionary.
                    holder.inputs = inputs;
                    exprParser.UserVariableEvent += new ExprParser.UserVariableHandlerDelegate(holder.UserVariableHandler);

                    double result = exprParser.Parse(input);

                    if (!String.IsNullOrEmpty(holder.Error))
                    {
                        // A variable-lookup error is reported, but the parsed value is still
                        // returned.
                        AddErrorLine(ref error, holder.Error);
                    }

                    return result;
                }
                catch (ArithmeticException exc)
                {
                    AddErrorLine(ref error, "Expression parser failed: " + exc.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Chooses the helper for the target type. Every numeric target gets a boxed double? back
        /// and must be converted by the caller. UInt64, although GetDefaultVariableValue knows it,
        /// is reported as unsupported here.
        /// </summary>
        protected object EvaluateInputAsType(string input, Dictionary<string, object> inputs, Type targetType, ref string error)
        {
            if (targetType == typeof(string))
            {
                return EvaluateInputAsString(input, inputs, ref error);
            }
            else if (targetType == typeof(bool))
            {
                return EvaluateInputAsBool(input, inputs, ref error);
            }
            else if (targetType == typeof(Int16) || targetType == typeof(UInt16) || targetType == typeof(UInt32) || targetType == typeof(int) || targetType == typeof(long) || targetType == typeof(Double))
            {                
                return EvaluateInputAsDouble(input, inputs, ref error);
            }
            else
            {
                AddErrorLine(ref error, "Target type is not string, bool, Int16, UInt16, Int32, Int64 and double. Target type is: " + (targetType != null ? targetType.ToString() : "null"));
            }
            return null;
        }

        /// <summary>
        /// Evaluates input as object.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected object EvaluateInput(string input, Dictionary<string, object> inputs, ref string error)
        {
            // Resolves input, in order, as a placeholder, a negated placeholder, "True"/"False",
            // an integer, a double, and finally the raw text. The placeholder test is the same one
            // used by EvaluateInputAsDouble. The stored value is returned unchanged and may be
            // null or of any type.
            if(input[0] == '{' 
                && (input.IndexOf('}') == (input.Length - 1) 
                || (input.Count(c => c == '}') > 1 && input.IndexOf('{', 1) < input.IndexOf('}') && input.LastIndexOf('}') == input.Length - 1)))
            {
                return inputs[input.Substring(1, input.Length - 2)];
            }
            else if (input[0] == '!' && input[1] == '{')
            {
                // The key is the text from index 2 up to, but not including, the last character.
                // The last character is not checked to be '}'.
                object toNegate = inputs[input.Substring(2, input.Length - 3)];
                if (toNegate == null)
                {
                    return null;
                }
                else
                {
                    if (toNegate is bool)
                    {
                        return !((bool)toNegate);
                    }
                    else
                    {
                        // Negating a non-bool value is reported, and the value is returned without
                        // negation.
                        AddErrorLine(ref error, "Using negative operator (!) for not bool property. Property type is: " + toNegate.GetType().ToString() + ".");
                        return toNegate;
                    }
                }
            }
            else if (input == "True")
            {
                return true;
            }
            else if (input == "False")
            {
                return false;
            }

            int intValue;
            // Integer parsing comes before double, so accepted whole numbers come back as int,
            // which IfCondition compares as int.
            if (MathUtils.TryParseIntegerOrHexNumber(input, out intValue))
            {
                return intValue;
            }

            double doubleValue;
            if (double.TryParse(input, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
            {
                return doubleValue;
            }

            // Text matching none of the forms is returned as the raw string.
            return input;
        }

        /// <summary>
        /// Only a whole-input placeholder is resolved; literals such as "5" or "True" give null.
        /// </summary>
        protected object EvaluateInputAsObject(string input, Dictionary<string, object> inputs, ref string error)
        {
            if (input[0] == '{' && input[input.Length - 1] == '}')
            {
                return inputs[input.Substring(1, input.Length - 2)];
            }
            return null;
        }

        /// <summary>
        /// Uses the same brace walk as EvaluateInputAsString, but only records names. Each key
        /// found is written to inputs with a null value. "{a{b}}" adds both "a{b}" and "b".
        /// </summary>
        public static void FillInputs(string input, Dictionary<string, object> inputs, ref string error, ICanHaveError objForError)
        {
            int startIndex = 0;

            while (startIndex < input.Length)
            {
                int nextPos = input.IndexOf('{', startIndex);

                if (nextPos != -1)
                {
                    int openBraceCount = input.Count(c => c == '{');

                    int nestedPairCount = 0;
                    int lastOpenIndex = nextPos;
                    int tempIndex = input.IndexOf('{', lastOpenIndex + 1);
                    while (openBraceCount > 1 && tempIndex > 0 && tempIndex < input.IndexOf('}', lastOpenIndex + 1))
                    {
                        lastOpenIndex = input.IndexOf('}', lastOpenIndex + 1);
                        tempIndex = input.IndexOf('{', lastOpenIndex + 1);
                        nestedPairCount += 1;
                    }
                    int closeIndex = input.IndexOf('}', lastOpenIndex + 1);

                    if (closeIndex != -1)
                    {
                        if (closeIndex - nextPos - 1 <= 0)
                        {
                            // This message is appended without file or line information, unlike
                            // the unclosed-brace error below.
                            error += "Found {} which is not allowed. Skipping.\r\n";
                        }
                        else
                        {
                            string key = input.Substring(nextPos + 1, closeIndex - nextPos - 1);

                            // The assignment overwrites any value already stored under that key
                            // with null.
                            inputs[key] = null;
                        }

                        if (nestedPairCount > 0)
                        {
                            startIndex = nextPos + 1;
                        }
                        else
                        {
                            startIndex = closeIndex + 1;
                        }
                    }
                    else
                    {
                        // Reports through objForError, because this static method has no location
                        // of its own.
                        objForError.AddErrorLine(ref error, "Cannot fill inputs dictionary. Found { but not found } in: " + input + ".");
                        return;
                    }
                }
                else
                {
                    return;
                }

            }
        }
        #endregion

        #region Parse
        /// <summary>
        /// Maps the element's local name to the parser for that node type and returns the parsed
        /// object, or null for unknown names and failed includes. Comparison names build an
        /// IfCondition with a fixed operator, while Cond leaves the operator to the Oper attribute.
        /// </summary>
        public static BaseCode Parse(XElement node, Dictionary<string, object> inputs, ref string error, ICanHaveError objForError)
        {
            if (node.Name.LocalName == "And")
            {
                return AndCode.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Or")
            {
                return OrCode.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Code")
            {
                // Code, ElseCode, Case and Default all build a plain Code sequence of their child
                // elements.
                return Code.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "ElseCode")
            {
                return Code.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Case" 
                || node.Name.LocalName == "Default")
            {
                return Code.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Switch")
            {
                return Switch.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "If")
            {
                return If.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "CopyNode")
            {
                // The node functions CopyNode, CreateNode, RemoveNode, ChangeAttributeValue and
                // ChangeNodeValue, along with GetCRC32, each have their own parser.
                return CopyNodeFunction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "CreateNode")
            {
                return CreateNodeFunction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "RemoveNode")
            {
                return RemoveNodeFunction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "ChangeAttributeValue")
            {
                return ChangeAttributeValueFunction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "ChangeNodeValue")
            {
                return ChangeNodeValueFunction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "GetCRC32")
            {
                return GetCRC32Function.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Cond")
            {
                return IfCondition.Parse(node, inputs, Operators.None, ref error);
            }
            else if (node.Name.LocalName == "Equal")
            {
                return IfCondition.Parse(node, inputs, Operators.Equal, ref error);
            }
            else if (node.Name.LocalName == "NotEqual")
            {
                return IfCondition.Parse(node, inputs, Operators.NotEqual, ref error);
            }
            else if (node.Name.LocalName == "Less")
            {
                return IfCondition.Parse(node, inputs, Operators.Less, ref error);
            }
            else if (node.Name.LocalName == "LessEqual")
            {
                return IfCondition.Parse(node, inputs, Operators.LessEqual, ref error);
            }
            else if (node.Name.LocalName == "More")
            {
                return IfCondition.Parse(node, inputs, Operators.More, ref error);
            }
            else if (node.Name.LocalName == "MoreEqual")
            {
                return IfCondition.Parse(node, inputs, Operators.MoreEqual, ref error);
            }
            else if (node.Name == "Contains")
            {
                return IfCondition.Parse(node, inputs, Operators.Contains, ref error);
            }
            else if (node.Name.LocalName == "PropertyValue")
            {
                return ReturnInstruction.ParseAsPropertyValueInstruction(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "IsNull")
            {
                return IsNullProperty.Parse(node, inputs, false, ref error);
            }
            else if (node.Name.LocalName == "IsNotNull")
            {
                return IsNullProperty.Parse(node, inputs, true, ref error);
            }
            else if (node.Name.LocalName == "IsNullOrEmpty")
            {
                return IsNullOrEmptyProperty.Parse(node, inputs, false, ref error);
            }
            else if (node.Name.LocalName == "IsNotNullAndNotEmpty")
            {
                return IsNullOrEmptyProperty.Parse(node, inputs, true, ref error);
            }
            else if (node.Name.LocalName == "Not")
            {
                return Not.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Set")
            {
                return SetInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Add")
            {
                return AddInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Subtract")
            {
                return SubtractInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Translate")
            {
                return TranslateInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "StringFormat")
            {
                return StringFormatInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Return")
            {
                return ReturnInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "ElseReturn")
            {
                // ElseReturn is parsed exactly like Return.
                return ReturnInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "ReplaceString")
            {
                return ReplaceStringInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "WriteInt")
            {
                return WriteIntInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name == "WriteUInt")
            {
                return WriteUIntInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "WriteString")
            {
                return WriteStringInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "WriteBit")
            {
                return WriteBitInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "WriteHeader")
            {
                return WriteHeaderInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "WriteItem")
            {
                return WriteItemInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "WritePositionTable")
            {
                return WritePositionTableInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "LoadItem")
            {
                return LoadItemInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "GetItem")
            {
                return GetItemInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "DllFunction")
            {
                return DllFunction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "ScriptFunction")
            {
                return ScriptFunction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "CRCFunction")
            {
                return CRCFunction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "For")
            {
                return For.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Break")
            {
                return Break.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Continue")
            {
                return Continue.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "GetByteFromMACAddress")
            {
                return GetByteFromMACAddressInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "GetByteFromIPAddress")
            {
                return GetByteFromIPAddressInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "DynamicEvaluateAndSet")
            {
                return DynamicEvaluateAndSetInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "GetByteAndBitIndexForSymbolAddress")
            {
                return GetByteAndBitIndexForSymbolAddressInstruction.Parse(node, inputs, ref error);
            }
            else if(node.Name.LocalName == "ReadData")
            {
                return ReadDataInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "AddTocElement")
            {
                return AddTocElementInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "AddEnter")
            {
                return AddEnterInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "CreateExportElement")
            {
                return CreateExportElementInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Log")
            {
                return LogInstruction.Parse(node, inputs, ref error);
            }
            else if(node.Name.LocalName == "WritePropertyToPeXml")
            {
                return WritePropertyToPeXmlInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "WriteDescriptionToPeXml")
            {
                return WriteDescriptionToPeXmlInstruction.Parse(node, inputs, ref error);
            }
            else if(node.Name.LocalName == "StoreData")
            {
                return StoreDataInstruction.Parse(node, inputs, ref error);
            }
            else if (node.Name.LocalName == "Include")
            {
                // Include loads another element in place of this node; a null result makes this
                // node yield null.
                XElement includeCode = XmlExtension.TryParseIncludeNode(node, "", "", ref error);
                if (includeCode != null)
                {
                    if (includeCode.FirstNode != null && includeCode.FirstNode.NodeType == XmlNodeType.Element)
                    {
                        // When the included element's first node is an element, only that first
                        // element is parsed and returned.
                        return BaseCode.Parse((XElement)includeCode.FirstNode, inputs, ref error, objForError);
                    }
                    else
                    {
                        // Otherwise, for example when the first node is text or a comment, the
                        // included element is parsed as a Code sequence of all its child elements.
                        return Code.Parse(includeCode, inputs, ref error);
                    }
                }
                return null;
            }
            else if (node.NodeType == XmlNodeType.Comment)
            {
                return null;
            }
            else
            {
                // Unknown names are reported through objForError together with the parent's local
                // name, or "Parent" when the node has no parent.
                var parentName = node.Parent != null ? node.Parent.Name.LocalName : "Parent";
                objForError.AddErrorLine(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Have_Child_Type", parentName, node.Name.LocalName));
                return null;
            }
        }
        #endregion
    }
}
