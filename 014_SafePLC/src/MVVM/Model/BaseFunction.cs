/*
 * Serves as the base for the model's value functions. Each function holds an inputs dictionary,
 * which is shared by whichever source a subclass evaluates: a code block, a method found by
 * reflection in a DLL, or a value of its own. It also holds the XML location used to tag errors.
 * Parsing fills Inputs and sets Code or DllFunction, and later evaluations read and write that
 * same dictionary. UpdateNofitications subscribes a view-model property to changes of every input
 * name, and LoadDllFunction finds and checks a static DLL method under the executable folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
    internal abstract class BaseFunction : ICanHaveError
    {
        /// <summary>
        /// Maps input name to current value. The dictionary is created once and never replaced, so
        /// the instance handed to parsers and to a DLL's variables method is the same one
        /// evaluation reads later.
        /// </summary>
        private Dictionary<string, object> _inputs = new Dictionary<string, object>();
        private BaseCode _code;
        private MethodInfo _dllFunction;

        /// <summary>
        /// Implementations append problems to error instead of throwing and still return a value.
        /// </summary>
        public abstract object GetValue(ref string error);

        public Dictionary<string, object> Inputs
        {
            get { return _inputs; }
        }

        public BaseCode Code
        {
            get { return _code; }
            set { _code = value; }
        }

        protected MethodInfo DllFunction
        {
            get { return _dllFunction; }
            set { _dllFunction = value; }
        }

        /// <summary>
        /// Holds the source file and line of the defining node. AddErrorLine reads both members, so
        /// this must be set before any error is reported; the Parse methods that take an XElement
        /// set it first.
        /// </summary>
        protected XElementLocationInfo NodeLocationInfo { get; set; }



        /// <summary>
        /// Delegates to XmlExtension.AddError, passing NodeLocationInfo's file name and line number
        /// so the message points at the defining node.
        /// </summary>
        public void AddErrorLine(ref string error, string add)
        {
            XmlExtension.AddError(ref error, add, NodeLocationInfo.FileName, true, null, NodeLocationInfo.LineNumber);
        }

        /// <summary>
        /// For each input name, arranges for destinationProperty on destinationObjectVM to be
        /// notified when that input changes. A name whose owner is found directly is registered as
        /// it is. Otherwise the name is resolved as a property path, and the resolved property's Id
        /// is registered on its owner. Names that resolve to neither are skipped without an error.
        /// </summary>
        public void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty)
        {
            foreach (KeyValuePair<string, object> input in Inputs)
            {
                ElementObjectVM notificationOwnerObject = destinationObjectVM.GetPropertyOwner(input.Key);
                if (notificationOwnerObject != null)
                {
                    notificationOwnerObject.AddPropertyNotification(input.Key, destinationObjectVM, destinationProperty, false);
                }
                else
                {
                    BaseProperty property = destinationObjectVM.GetPropertyFromPropertyPath(input.Key, out notificationOwnerObject, false);
                    if (notificationOwnerObject != null && property != null)
                    {
                        notificationOwnerObject.AddPropertyNotification(property.Id, destinationObjectVM, destinationProperty, false);
                    }
                }
            }
        }

        //Parse functions need to use this version as ParsedCode is not complete yet.
        public static MethodInfo LoadDllFunction(XElement parentNode, Dictionary<string, object> inputs, ref string error, ICanHaveError objForError)
        {
            // Reads the Dll and Function attributes, and a missing or empty one is reported
            // through objForError with a null result. The string overload then does the work into
            // a local buffer. That text is re-reported through objForError so it carries the
            // node's location.
            string dllName = null;
            string typeFunctionName = null;
            if (parentNode.Attribute("Dll") != null)
            {
                dllName = parentNode.Attribute("Dll").Value;
            }
            if (string.IsNullOrEmpty(dllName))
            {
                objForError.AddErrorLine(ref error, "Dll attribute is missing in DllFunction specification.");
                return null;
            }
            if (parentNode.Attribute("Function") != null)
            {
                typeFunctionName = parentNode.Attribute("Function").Value;
            }
            if (string.IsNullOrEmpty(typeFunctionName))
            {
                objForError.AddErrorLine(ref error, "Function attribute is missing in DllFunction specification.");
                return null;
            }
            string errorLoadingFunction = "";
            MethodInfo dllFunction = LoadDllFunction(dllName, typeFunctionName, inputs, ref errorLoadingFunction);
            if (!string.IsNullOrEmpty(errorLoadingFunction))
            {
                objForError.AddErrorLine(ref error, errorLoadingFunction);
            }
            return dllFunction;
        }

        /// <summary>
        /// Splits Function at its last dot into type and method, so "Lib.Calc.Sum" gives type
        /// "Lib.Calc" and method "Sum". Every failed step appends a CRLF-terminated message to
        /// error and returns null.
        /// </summary>
        public static MethodInfo LoadDllFunction(string dllName, string typeFunctionName, Dictionary<string, object> inputs, ref string error)
        {
            if (string.IsNullOrEmpty(dllName))
            {
                error += "Dll name is empty.\r\n";
                return null;
            }
            if (string.IsNullOrEmpty(typeFunctionName))
            {
                error += "Function name is empty.\r\n";
                return null;
            }
            //Find type and function name. Function attribute of DllFunction is in form namespace.type.functionname.
            string typeName = "";
            string functionName = "";
            int index = typeFunctionName.LastIndexOf('.');
            if (index != -1)
            {
                typeName = typeFunctionName.Substring(0, index);
                functionName = typeFunctionName.Substring(index + 1);
            }
            else
            {
                error += "Function attribute of DllFunction doesn't contains \".\"\r\n";
                return null;
            }
            if (string.IsNullOrEmpty(typeName))
            {
                error += "Type part of Function attribute of DllFunction is empty.\r\n";
                return null;
            }
            if (string.IsNullOrEmpty(functionName))
            {
                error += "Function name part of Function attribute of DllFunction is empty.\r\n";
                return null;
            }
            // Normalises the executable folder to end in exactly one separator. Without it, the
            // prefix test below could accept a sibling folder such as "app2" when the base is
            // "app".
            string baseDir = Path.GetFullPath(AppInfo.Paths.ExecutingDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, dllName));
            // Rejects rooted names and relative names such as "..\x.dll" that resolve outside the
            // executable folder; the prefix comparison ignores case.
            if (Path.IsPathRooted(dllName) || !fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                error += "Dll path is outside the executable directory. Dll: " + dllName + "\r\n";
                return null;
            }
            Assembly functionAssembly = null;
            try
            {
                // A missing or unloadable file throws here, and the exception message is added to
                // error instead of propagating.
                functionAssembly = Assembly.LoadFile(fullPath);
            }
            catch (Exception ex)
            {
                error += ex.Message;
                return null;
            }
            if (functionAssembly == null)
            {
                error += "Loading of dll failed. Dll path: " + fullPath + "\r\n";
                return null;
            }
            Type type = functionAssembly.GetType(typeName);
            if (type == null)
            {
                error += "Not found requested type in dll. Dll: " + fullPath + " Type: " + typeName + "\r\n";
                return null;
            }
            // Type.GetMethod with a name alone searches public methods only.
            MethodInfo fucntion = type.GetMethod(functionName);
            if (fucntion == null)
            {
                error += "Not found requested function in dll. Dll: " + fullPath + " Type: " + typeName + " Function: " + functionName + "\r\n";
                return null;
            }
            // Callers later invoke the method with Inputs as its argument, so its first parameter
            // must be exactly IDictionary<string, object>.
            if (!fucntion.GetParameters().Any())
            {
                error += "DllFunction has " + fucntion.GetParameters().Length + ", but requested is one or more parameters. Function path: " + dllName + ":" + typeName + "." + functionName + "\r\n";
                return null;
            }
            if (fucntion.GetParameters()[0].ParameterType != typeof(IDictionary<string, object>))
            {
                error += "DllFunction parameter type doesn't match. Function path: " + dllName + ":" + typeName + "." + functionName + "\r\n";
                return null;
            }
            // When inputs is given, a companion method named after the function plus "Variables"
            // must exist with the same first parameter. For example, Sum needs SumVariables. It is
            // invoked once here, statically, so the DLL can enter its input names into the
            // dictionary before any evaluation.
            if (inputs != null)
            {
                //Dictionary of defined inputs variables.
                string variablesFunctionName = functionName + "Variables";
                MethodInfo variablesFunction = type.GetMethod(variablesFunctionName);
                if (variablesFunction == null)
                {
                    error += "Not found requested variable function in dll. Missing function in " + fullPath + ", " + typeName + "." + variablesFunctionName + "\r\n";
                    return null;
                }
                if (!variablesFunction.GetParameters().Any())
                {
                    error += "DllFunction has " + fucntion.GetParameters().Length + ", but requested is one or more parameters. Function path: " + dllName + ":" + typeName + "." + variablesFunctionName + "\r\n";
                    return null;
                }
                if (variablesFunction.GetParameters()[0].ParameterType != typeof(IDictionary<string, object>))
                {
                    error += "DllFunction parameter type doesn't match. Function path: " + dllName + ":" + typeName + "." + variablesFunctionName + "\r\n";
                    return null;
                }
                //Inputs are empty dictionary - no need for copy
                variablesFunction.Invoke(null, new[] { inputs });
            }
            // Reached only after every check passed; the caller stores the result as DllFunction.
            return fucntion;
        }
    }
}
