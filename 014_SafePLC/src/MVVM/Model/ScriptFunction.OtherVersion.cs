/*
 * Wraps a static method from a C# script file in the library file system so configuration code can
 * call it. Parse checks the File and Function attributes, compiles the .cs file with
 * ScriptCompiler, resolves the named type and public method, and keeps the MethodInfo. Both
 * Evaluate overloads invoke it with a null target, so the method must be static.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using SafePLC.Core.Common.Code;
using SafePLC.Core;
using SafePLC.Core.Utilities.ScriptCompiler;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.SimplePackage;

namespace SafePLC.MVVM.Model
{
    class ScriptFunction: BaseCode
    {
        private MethodInfo _dllFunction;

        public ScriptFunction()
        {

        }

        /// <summary>
        /// The copy shares the source's MethodInfo; nothing is recompiled.
        /// </summary>
        protected ScriptFunction(ScriptFunction src)
        {
            _dllFunction = src._dllFunction;
        }

        #region BaseCode Members

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {

            var res = new ScriptFunction();

            res._xmlPath = parentNode.GetXmlPath();

            if (parentNode.Attributes["File"] == null || string.IsNullOrEmpty(parentNode.Attributes["File"].InnerText)) {
                error += "Missing File attribute.\r\n";
                return null;
            }
            if (parentNode.Attributes["Function"] == null || string.IsNullOrEmpty(parentNode.Attributes["Function"].InnerText)) {
                error += "Missing Function attribute.\r\n";
                return null;
            }
            var attributeDLLPath = parentNode.Attributes["File"].InnerText;
            var attributeFunc = parentNode.Attributes["Function"].InnerText;
            // Function is split at its last dot: "Tools.Checksum.Compute" gives type
            // "Tools.Checksum" and method "Compute".
            var dotPosition = attributeFunc.LastIndexOf('.');
            var typeName = attributeFunc.Substring(0, dotPosition);
            var methodName = attributeFunc.Substring(dotPosition + 1);
            var libraries = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            // The extension test is an ordinal comparison, so "calc.CS" is refused even if the
            // file exists. A null LibrarySystem gives the same not-found error.
            if (libraries == null || !libraries.FileExists(attributeDLLPath) || Path.GetExtension(attributeDLLPath) != ".cs") {
                error += "Script file was not found.\r\n";
                return null;
            }

            Type type;
            var compilerError = ScriptCompiler.CompileFileAndGetTypeFromCompiledAssembly(attributeDLLPath, typeName, out type);
            if (compilerError != null) {
                error = compilerError.Cast<object>().Aggregate(error, (current, err) => current + string.Format("Error in {0}: {1}\r\n", attributeDLLPath, err));
                return null;
            }

            var method = type.GetMethod(methodName);
            if (method == null) {
                error += "Specified function name was not found.\r\n";
                return null;
            }

            res._dllFunction = method;

            return res;
        }

        /// <param name="inputs"> Input values in the order matching to the function in assembly.</param>
        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            // Dictionary values become positional arguments in the dictionary's enumeration order.
            // Keys are ignored, and error is not written.
            var invokeInputs = inputs.Select(t => t.Value).ToArray();
            return _dllFunction.Invoke(null, invokeInputs);
        }

        /// <summary>
        /// Arguments are passed straight to the script method, whose parameter count and types they
        /// must match.
        /// </summary>
        public object Evaluate(params object[] inputs)
        {
            return _dllFunction.Invoke(null, inputs);
        }

        #endregion
    }
}
