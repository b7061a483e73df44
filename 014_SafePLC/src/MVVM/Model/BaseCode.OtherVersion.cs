/*
 * Holds the shared base for instruction and condition nodes built from XmlNode trees. The static
 * Parse maps an element name to the matching subclass parser, and each of those parsers records
 * its node's XML path for error reporting. The protected Evaluate helpers turn right-hand text
 * into values: {name} placeholders are looked up in the inputs dictionary, "True"/"False" and
 * numbers are read as literals, and anything else in numeric context goes to an expression parser.
 * FillInputs uses the same brace scan as EvaluateInputAsString to add each referenced name to
 * inputs with a null value. All methods report problems by appending to a ref error string rather
 * than throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using SafePLC.Core;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model {
    /// <summary>
    /// Base class for all instructions and conditions.
    /// </summary>
    abstract class BaseCode : SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent.ICanHaveError {
        #region Protected Fields

        /// <summary>
        /// XML path of the node this object was parsed from. AddErrorLine derives the library file
        /// and line number from it, so subclasses assign it in Parse before reporting any error.
        /// </summary>
        protected string _xmlPath;

        #endregion

        #region Public Methods

        /// <summary>
        /// Evaluate instruction or condition with specified inputs.
        /// </summary>
        /// <param name="inputs"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract object Evaluate(Dictionary<string, object> inputs, ref string error);

        #endregion

        #region Public Methods. ICanHaveError

        /// <summary>
        /// Add error together with caller file and line number.
        /// </summary>
        /// <param name="error">Error string.</param>
        /// <param name="add">Error message to add.</param>
        public void AddErrorLine(ref string error, string add) {
            // The library file path and line number are both taken from the stored path, so every
            // message points back to the source XML.
            string library = _xmlPath.GetLibraryFilePathFromXmlPath();
            int lineNumber = _xmlPath.GetLineNumberFromXmlPath();
            XmlExtension.AddError(ref error, add, library, true, null, lineNumber);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Evaluates string with extracting input variables from inputs dictionary.
        /// For example input {in} in string "This is string {in}" is replaced with value in inputs["in"].
        ///	Returns null, if inputs[input] is null.
        /// </summary>
        protected string EvaluateInputAsString(string input, Dictionary<string, object> inputs, ref string error) {
            // The result starts as the raw input, and each placeholder found is replaced in this
            // copy while the scan reads the unchanged input.
            string result = input;

            int pos = 0;
            while (pos < input.Length) {
                int begin = input.IndexOf('{', pos);
                if (begin != -1) {
                    int end = input.IndexOf('}', begin + 1);
                    if (end != -1) {
                        // An empty "{}" is reported, and the scan then continues after its closing
                        // brace.
                        if (end - begin - 1 <= 0) {
                            AddErrorLine(ref error, "Found {} which is not allowed. Skipping.");
                        }
                        else {
                            // The name is read with the dictionary indexer, so it must already be
                            // a key in inputs; EvaluateInputAsDouble checks ContainsKey first, but
                            // this method does not.
                            string variable = input.Substring(begin + 1, end - begin - 1);
                            if (inputs[variable] == null) {
                                // A null value is allowed only when the whole input is a single
                                // placeholder: "{in}" with in = null returns null. "x{in}" with in
                                // = null logs an error and yields "xnull".
                                if (begin == 0 && end == input.Length - 1) {
                                    // dovolujeme jen jedine:
                                    // - "{in}".
                                    // jinde {in} nemuze byt, protoze pak by tu dynamicky string methodStringFormat nase xml mohla zustat null
                                    // a my nechceme, aby to padalo, tak kdyz se tu nebude splnovat nektery z temto predpokladu, nebudeme se snazit nahrazovat a vyvolame chybu
                                    return null;
                                }
                                else {
                                    AddErrorLine(ref error, "Using of null property: " + variable + ".");
                                    result = result.Replace("{" + variable + "}", "null");
                                }
                            }
                            else {
                                // Replace changes every occurrence at once, so "{a}-{a}" with a =
                                // 1 becomes "1-1". The value's own ToString is used, so numbers
                                // follow the current culture here.
                                result = result.Replace("{" + variable + "}", inputs[variable].ToString());
                            }
                        }
                        // Scanning resumes after the first closing brace, so braces are not
                        // nested. In "{a{b}}" the first match runs from index 0 to 4 and reads the
                        // key "a{b".
                        pos = end + 1;
                    }
                    else {
                        // An opening brace without a closing one stops the scan. The text is
                        // returned with only the earlier placeholders substituted.
                        AddErrorLine(ref error, "Parsing error. Found { but not found } in: " + input + ".");
                        return result;
                    }
                }
                else {
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Evaluates string with extracting input variables from inputs dictionary.
        /// For example input {in} in string "This is string {in}" is replaced with value in inputs["in"].
        /// Return false if inputs[input] is null.
        /// </summary>
        protected bool? EvaluateInputAsBool(string input, Dictionary<string, object> inputs, ref string error) {
            // Handles a whole-input placeholder such as "{flag}". A bool value is returned as is,
            // and a string counts only if it is exactly "True" or "False", compared
            // case-sensitively.
            if (input[0] == '{' && input[input.Length - 1] == '}') {
                object value = inputs[input.Substring(1, input.Length - 2)];
                if (value == null) {
                    return null;
                }
                if (value is bool) {
                    return (bool)value;
                }
                else if (value is string) {
                    if ((string)value == "True") {
                        return true;
                    }
                    if ((string)value == "False") {
                        return false;
                    }
                    // Input with an unusable value does not return here. It falls through to the
                    // literal checks below, fails both, and ends with a second error and a null
                    // result.
                    AddErrorLine(ref error, "Return value of evaluating input is True or False string. Input: " + input + " Returned string: " + (string)value + ".");
                }
                else {
                    AddErrorLine(ref error, "Return value of evaluating input is not bool or string. Input: " + input + " Type: " + value.GetType().ToString() + ".");
                }
            }
            else if (input[0] == '!' && input[1] == '{' && input[input.Length - 1] == '}') {
                object value = inputs[input.Substring(2, input.Length - 3)];
                if (value == null) {
                    return null;
                }
                if (value is bool) {
                    return !(bool)value;
                }
                else if (value is string) {
                    if ((string)value == "True") {
                        return false;
                    }
                    if ((string)value == "False") {
                        return true;
                    }
                    AddErrorLine(ref error, "Return value of evaluating input is True or False string. Input: " + input + " Returned string: " + (string)value + ".");
                }
                else {
                    AddErrorLine(ref error, "Return value of evaluating input is not bool or string. Input: " + input + " Type: " + value.GetType().ToString() + ".");
                }
            }
            // The bare literals "True" and "False" are accepted, again case-sensitively. Any other
            // text, for example "true" or "1", is an error and returns null.
            if (input == "True") {
                return true;
            }
            if (input == "False") {
                return false;
            }

            AddErrorLine(ref error, "Cannot evaluate input string as bool. Input: " + input + ".");
            return null;
        }

        /// <summary>
        /// Evaluates string with extracting input variables from inputs dictionary.
        /// For example input {in} in string "This is string {in}" is replaced with value in inputs["in"].
        /// Return null if inputs[input] is null.
        /// </summary>
        protected double? EvaluateInputAsDouble(string input, Dictionary<string, object> inputs, ref string error) {
            // The single-placeholder path applies only when the first closing brace is the last
            // character. "{a}" takes it, but "{a}+{b}" does not and reaches the expression parser
            // below.
            if (input[0] == '{' && input.IndexOf('}') == input.Length - 1) {
                string inputName = input.Substring(1, input.Length - 2);
                // Unlike the string and bool helpers, a missing key is reported as an error
                // instead of making the indexer throw.
                if (!inputs.ContainsKey(inputName)) {
                    AddErrorLine(ref error, "Missing input variable: {" + inputName + "}");
                    return null;
                }
                object value = inputs[inputName];
                if (value == null) {
                    return null;
                }
                // Double and the shown integer types are widened to double. Other types, such as
                // float, decimal or UInt64, end in the error branch below.
                if (value is double) {
                    return (double)value;
                }
                else if (value is Int16) {
                    return (Int16)value;
                }
                else if (value is UInt16) {
                    return (UInt16)value;
                }
                else if (value is UInt32) {
                    return (UInt32)value;
                }
                else if (value is Int32) {
                    return (Int32)value;
                }
                else if (value is Int64) {
                    return (Int64)value;
                }
                else if (value is string) {
                    double result;
                    // The invariant culture with Float style means "2.5" parses to 2.5, while
                    // "2,5" is rejected and reported.
                    if (double.TryParse(value.ToString(), System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out result)) {
                        return result;
                    }
                    else {
                        AddErrorLine(ref error, "Cannot parse input variable: {" + inputName + "} = " + (string)value + " as double");
                    }
                }
                else {
                    AddErrorLine(ref error, "Cannot parse input variable: {" + inputName + "}. Type: " + value.GetType().ToString() + " as double");
                }
                return null;
            }
            double directResult;
            // A plain numeric literal such as "3" or "-1.5e2" is returned directly without
            // involving the expression parser.
            if (double.TryParse(input, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out directResult)) {
                return directResult;
            }

            try {
                // Other text is handed to the expression parser with { and } as variable marks.
                // The holder's handler supplies values for names from inputs, so "{a} * 2" with a
                // = 4 gives 8.
                Parser.ExprParser parser = new Parser.ExprParser();
                parser.AddVariableMarks("{", "}");
                UserVariableHolder userVariableHolder = new UserVariableHolder(); userVariableHolder.inputs = inputs;
                parser.UserVariableEvent += new Parser.ExprParser.UserVariableHandlerDelegate(userVariableHolder.UserVariableHandler);
                double returnValue = parser.Parse(input);
                // An error recorded by the variable handler is reported, but the parsed value is
                // still returned.
                if (!String.IsNullOrEmpty(userVariableHolder.Error)) {
                    AddErrorLine(ref error, userVariableHolder.Error);
                }
                return returnValue;
            }
            catch (ArithmeticException ex) {
                AddErrorLine(ref error, "Expression parser failed: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Evaluates string with extracting input variables from inputs dictionary.
        /// For example input {in} in string "This is string {in}" is replaced with value in inputs["in"].
        /// Return null, if inputs[input] is null.
        /// </summary>
        protected object EvaluateInputAsType(string input, Dictionary<string, object> inputs, Type targetType, ref string error) {
            // All numeric target types get a boxed double? from EvaluateInputAsDouble, so callers
            // must convert to the exact type themselves. UInt64 is not in the list and is reported
            // as unsupported.
            if (targetType == typeof(string)) {
                return EvaluateInputAsString(input, inputs, ref error);
            }
            else if (targetType == typeof(bool)) {
                return EvaluateInputAsBool(input, inputs, ref error);
            }
            else if (targetType == typeof(Int16) || targetType == typeof(UInt16) || targetType == typeof(UInt32) || targetType == typeof(Int32) || targetType == typeof(Int64) || targetType == typeof(double)) {
                return EvaluateInputAsDouble(input, inputs, ref error);
            }
            else {
                AddErrorLine(ref error, "Target type is not string, bool, Int16, UInt16, Int32, Int64 and double. Target type is: " + (targetType == null ? "null" : targetType.ToString()));
            }
            return null;
        }

        /// <summary>
        /// Input can be:
        /// 1. "{variableName}" for get value from variable specified as {variableName}. 
        /// 2. "somethingelse" for use "somethingelse" as value. Possible values is string, bool or double.
        /// </summary>
        protected object EvaluateInput(string input, Dictionary<string, object> inputs, ref string error) {
            // A whole-input placeholder returns the stored value unchanged, of any type or null.
            // The lookup uses the indexer, so the key must exist.
            if (input[0] == '{' && input[input.Length - 1] == '}') {
                return inputs[input.Substring(1, input.Length - 2)];
            }
            // For "!{name}" the key is the text from index 2 up to, but not including, the last
            // character. The last character is not checked to be a closing brace.
            if (input[0] == '!' && input[1] == '{') {
                object value = inputs[input.Substring(2, input.Length - 3)];
                if (value == null) {
                    return null;
                }
                if (value is bool) {
                    return !(bool)value;
                }
                // Negating a non-bool is reported, and the value is returned without negation.
                AddErrorLine(ref error, "Using negative operator (!) for not bool property. Property type is: " + value.GetType().ToString() + ".");
                return value;
            }
            if (input == "True") {
                return true;
            }
            if (input == "False") {
                return false;
            }

            int integerValue;
            // Integer parsing is tried before double, so text accepted by
            // MathUtils.TryParseIntegerOrHexNumber becomes an int. IfCondition then compares it as
            // an int.
            if (MathUtils.TryParseIntegerOrHexNumber(input, out integerValue)) {
                return integerValue;
            }

            double directResult;
            if (double.TryParse(input, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out directResult)) {
                return directResult;
            }
            // Text that matches none of the forms is returned as the raw string itself, not null.
            return input;
        }

        /// <summary>
        /// Input can be:
        /// 1. "{variableName}" for get value from variable specified as {variableName} where value can be string, int, double or bool. 
        /// </summary>
        protected object EvaluateInputAsObject(string input, Dictionary<string, object> inputs, ref string error) {
            // Only a whole-input placeholder is resolved here; any literal, even "True" or "5",
            // returns null.
            if (input[0] == '{' && input[input.Length - 1] == '}') {
                return inputs[input.Substring(1, input.Length - 2)];
            }
            return null;
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Uses the same left-to-right brace scan as EvaluateInputAsString, but only records names.
        /// Each name found becomes a key in inputs with a null value. For example, "{a} and {b}"
        /// adds a and b.
        /// </summary>
        public static void FillInputs(string input, Dictionary<string, object> inputs, ref string error, SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent.ICanHaveError objForError) {
            int pos = 0;
            while (pos < input.Length) {
                int begin = input.IndexOf('{', pos);
                if (begin != -1) {
                    int end = input.IndexOf('}', begin + 1);
                    if (end != -1) {
                        if (end - begin - 1 <= 0) {
                            // This message is appended without file or line information, unlike
                            // the unclosed-brace error below.
                            error += "Found {} which is not allowed. Skipping.\r\n";
                        }
                        else {
                            string variable = input.Substring(begin + 1, end - begin - 1);
                            // The indexer assignment overwrites any value already stored under the
                            // same name with null.
                            inputs[variable] = null;
                        }
                        pos = end + 1;
                    }
                    else {
                        // Reports through objForError, because this static method has no node
                        // location of its own.
                        objForError.AddErrorLine(ref error, "Cannot fill inputs dictionary. Found { but not found } in: " + input + ".");
                        return;
                    }
                }
                else {
                    return;
                }
            }
        }

        /// <summary>
        /// Parse base code from xml node.
        /// </summary>
        public static BaseCode Parse(XmlNode node, Dictionary<string, object> inputs, ref string error, SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent.ICanHaveError objForError) {
            // Dispatches on the element name to the matching parser. Several names share one
            // parser: Code, ElseCode, Case and Default all build a Code sequence, and each
            // comparison name builds an IfCondition with a fixed operator.
            if (node.Name == "And") {
                return AndCode.Parse(node, inputs, ref error);
            }
            if (node.Name == "Or") {
                return OrCode.Parse(node, inputs, ref error);
            }
            if (node.Name == "Code") {
                return Code.Parse(node, inputs, ref error);
            }
            if (node.Name == "ElseCode") {
                return Code.Parse(node, inputs, ref error);
            }
            if (node.Name == "Case" || node.Name == "Default") {
                return Code.Parse(node, inputs, ref error);
            }
            if (node.Name == "Switch") {
                return Switch.Parse(node, inputs, ref error);
            }
            if (node.Name == "If") {
                return If.Parse(node, inputs, ref error);
            }
            if (node.Name == "Cond") {
                // Cond passes Operators.None, which makes IfCondition.Parse read the operator from
                // the Oper attribute instead.
                return IfCondition.Parse(node, inputs, Operators.None, ref error);
            }
            if (node.Name == "Equal") {
                return IfCondition.Parse(node, inputs, Operators.Equal, ref error);
            }
            if (node.Name == "NotEqual") {
                return IfCondition.Parse(node, inputs, Operators.NotEqual, ref error);
            }
            if (node.Name == "Less") {
                return IfCondition.Parse(node, inputs, Operators.Less, ref error);
            }
            if (node.Name == "LessEqual") {
                return IfCondition.Parse(node, inputs, Operators.LessEqual, ref error);
            }
            if (node.Name == "More") {
                return IfCondition.Parse(node, inputs, Operators.More, ref error);
            }
            if (node.Name == "MoreEqual") {
                return IfCondition.Parse(node, inputs, Operators.MoreEqual, ref error);
            }
            if (node.Name == "Contains") {
                return IfCondition.Parse(node, inputs, Operators.Contains, ref error);
            }
            if (node.Name == "PropertyValue") {
                return ReturnInstruction.ParseAsPropertyValueInstruction(node, inputs, ref error);
            }
            if (node.Name == "IsNull") {
                // The same parser serves IsNull and IsNotNull; the bool argument selects which
                // one.
                return IsNullProperty.Parse(node, inputs, false, ref error);
            }
            if (node.Name == "IsNotNull") {
                return IsNullProperty.Parse(node, inputs, true, ref error);
            }
            if (node.Name == "IsNullOrEmpty") {
                return IsNullOrEmptyProperty.Parse(node, inputs, false, ref error);
            }
            if (node.Name == "IsNotNullAndNotEmpty") {
                return IsNullOrEmptyProperty.Parse(node, inputs, true, ref error);
            }
            if (node.Name == "Not") {
                return Not.Parse(node, inputs, ref error);
            }
            if (node.Name == "Set") {
                return SetInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "Add") {
                return AddInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "Subtract") {
                return SubtractInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "Translate") {
                return TranslateInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "StringFormat") {
                return StringFormatInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "Return") {
                return ReturnInstruction.Parse(node, inputs, ref error);
            }
            // ElseReturn is parsed exactly like Return.
            if (node.Name == "ElseReturn") {
                return ReturnInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "ReplaceString") {
                return ReplaceStringInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "WriteInt") {
                return WriteIntInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "WriteUInt") {
                return WriteUIntInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "WriteString") {
                return WriteStringInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "WriteBit") {
                return WriteBitInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "WriteHeader") {
                return WriteHeaderInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "WriteItem") {
                return WriteItemInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "WritePositionTable") {
                return WritePositionTableInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "LoadItem") {
                return LoadItemInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "GetItem") {
                return GetItemInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "DllFunction") {
                return DllFunction.Parse(node, inputs, ref error);
            }
            if (node.Name == "ScriptFunction") {
                return ScriptFunction.Parse(node, inputs, ref error);
            }
            if (node.Name == "CRCFunction") {
                return CRCFunction.Parse(node, inputs, ref error);
            }
            if (node.Name == "For") {
                return For.Parse(node, inputs, ref error);
            }
            if (node.Name == "Break") {
                return Break.Parse(node, inputs, ref error);
            }
            if (node.Name == "Continue") {
                return Continue.Parse(node, inputs, ref error);
            }

            if (node.Name == "GetByteFromMACAddress") {
                return GetByteFromMACAddressInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "GetByteFromIPAddress") {
                return GetByteFromIPAddressInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "DynamicEvaluateAndSet") {
                return DynamicEvaluateAndSetInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "GetByteAndBitIndexForSymbolAddress") {
                return GetByteAndBitIndexForSymbolAddressInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "ReadData") {
                return ReadDataInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "AddTocElement") {
                return AddTocElementInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "Log") {
                return LogInstruction.Parse(node, inputs, ref error);
            }
            if (node.Name == "AddEnter") {
                return AddEnterInstruction.Parse(node, inputs, ref error);
            }
            // Comment nodes produce null, which Code.Parse leaves out of its child list.
            if (node is XmlComment) {
                // komentar je OK
                return null;
            }

            // Unknown names are reported through objForError with the node's parent name, or
            // "Parent" when the node has no parent.
            string parentName = node.ParentNode == null ? "Parent" : node.ParentNode.Name;
            objForError.AddErrorLine(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Have_Child_Type", node.Name, parentName));
            return null;
        }
        #endregion
    }
}
