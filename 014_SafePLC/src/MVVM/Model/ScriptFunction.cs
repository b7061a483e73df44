/*
 * Binds a configuration node to a public static method compiled from a .cs script in the library
 * file system. Parse validates the File and Function attributes and splits Function into type and
 * method name. It confirms the file exists with a .cs extension, compiles it through
 * ScriptCompiler and looks the method up. The stored MethodInfo is then invoked by both Evaluate
 * overloads with a null instance.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;
using System.Xml.Linq;
using SafePLC.Core.Utilities.ScriptCompiler;
using System.Reflection;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    class ScriptFunction : BaseCode
    {
        private MethodInfo _dllFunction;

        public ScriptFunction() { }

        /// <summary>
        /// Shares the already compiled MethodInfo of src.
        /// </summary>
        protected ScriptFunction(ScriptFunction src)
        {
            _dllFunction = src._dllFunction;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, Object> inputs, ref string error)
        {
            var retval = new ScriptFunction();
            retval.NodeLocationInfo = parentNode.GetLocationInfo();

            if (parentNode.Attribute("File") == null || String.IsNullOrEmpty(parentNode.Attribute("File").Value))
            {
                error += "Missing File attribute.\r\n";
                return null;
            }

            if (parentNode.Attribute("Function") == null || String.IsNullOrEmpty(parentNode.Attribute("Function").Value))
            {
                error += "Missing Function attribute.\r\n";
                return null;
            }
            var filePath = parentNode.Attribute("File").Value;
            var funcPath = parentNode.Attribute("Function").Value;

            // The text before the last dot names the type and the rest names the method.
            // "Lib.Calc.Sum" resolves type "Lib.Calc" and method "Sum".
            int lastDot = funcPath.LastIndexOf('.');
            var objectName = funcPath.Substring(0, lastDot);
            var functionName = funcPath.Substring(lastDot + 1);

            var sys = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            // The file must exist in LibrarySystem and end in exactly ".cs"; uppercase ".CS" fails
            // this check.
            if (sys == null || !sys.FileExists(filePath) || System.IO.Path.GetExtension(filePath) != ".cs")
            {
                error += "Script file was not found.\r\n";
                return null;
            }

            Type t;
            var cErrs = ScriptCompiler.CompileFileAndGetTypeFromCompiledAssembly(filePath, objectName, out t);
            if (cErrs != null)
            {
                error = cErrs.Cast<object>().Aggregate(error, (current, err) => current + string.Format("Error in {0}: {1}\r\n", filePath, err));
                return null;
            }

            var func = t.GetMethod(functionName);
            if (func == null)
            {
                error += "Specified function name was not found.\r\n";
                return null;
            }

            retval._dllFunction = func;
            return retval;
        }

        public override Object Evaluate(Dictionary<string, Object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // Input values are passed as arguments in dictionary enumeration order, ignoring keys,
            // device and item.
            return _dllFunction.Invoke(null, inputs.Select(t => t.Value).ToArray());
        }
        
        public object Evaluate(params object[] inputs)
        {
            // A TargetInvocationException, which wraps an exception thrown inside the script
            // method, is caught and a new zero-filled 220-byte array is returned. Argument
            // mismatches raise other exceptions, which still propagate.
            try
            {
                return _dllFunction.Invoke(null, inputs);
            }
            catch(TargetInvocationException)
            {
                return new byte[220];
            }
        }
        
    }
}
