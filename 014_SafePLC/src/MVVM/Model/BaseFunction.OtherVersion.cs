using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
	/// <summary>
	/// Base for library values defined in XML. Parse fills either a constant, a property reference,
	/// a Code block or a DllFunction, and GetValue tries them in that order.
	/// </summary>
	internal abstract class BaseFunction : ICanHaveError
	{
		/// <summary>
		/// Keyed by referenced property names. It also carries the scratch keys "Acc", "AccDefault"
		/// and "Error" written during evaluation.
		/// </summary>
		private readonly Dictionary<string, object> _inputs = new Dictionary<string, object>();
		public Dictionary<string, object> Inputs
		{
			get { return _inputs; }
		}

		private BaseCode _code;
		public BaseCode Code
		{
			get { return _code; }
			set { _code = value; }
		}

		private MethodInfo _dllFunction;
		protected MethodInfo DllFunction
		{
			get { return _dllFunction; }
			set { _dllFunction = value; }
		}

		protected string _xmlPath;

		public abstract object GetValue(ref string error);

		public void AddErrorLine(ref string error, string add)
		{
			string file = XmlExtension.GetLibraryFilePathFromXmlPath(_xmlPath);
			int line = XmlExtension.GetLineNumberFromXmlPath(_xmlPath);
			XmlExtension.AddError(ref error, add, file, true, null, line);
		}

		/// <summary>
		/// Registers the destination property as a listener on every property this function reads,
		/// so a change in a source recomputes it. A key is first tried as a property id of an owner
		/// and then as a property path; keys resolving to neither are skipped.
		/// </summary>
		public void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty)
		{
			foreach (var input in this.Inputs)
			{
				ElementObjectVM sourceObjectVM = destinationObjectVM.GetPropertyOwner(input.Key);
				if (sourceObjectVM != null)
				{
					sourceObjectVM.AddPropertyNotification(input.Key, destinationObjectVM, destinationProperty, false);
				}
				else
				{
					BaseProperty prop = destinationObjectVM.GetPropertyFromPropertyPath(input.Key, out sourceObjectVM, false);
					if (sourceObjectVM != null && prop != null)
					{
						sourceObjectVM.AddPropertyNotification(prop.Id, destinationObjectVM, destinationProperty, false);
					}
				}
			}
		}

		/// <summary>
		/// Reads the Dll and Function attributes. Messages from the string overload go to a
		/// temporary buffer so they are reported once, with the library file and line.
		/// </summary>
		public static MethodInfo LoadDllFunction(XmlElement parentNode, Dictionary<string, object> inputs, ref string error, ICanHaveError objForError)
		{
			string dll = "";
			string typeFunction = "";
			if (parentNode.Attributes["Dll"] != null)
			{
				dll = parentNode.Attributes["Dll"].InnerText;
			}
			if (String.IsNullOrEmpty(dll))
			{
				objForError.AddErrorLine(ref error, "Dll attribute is missing in DllFunction specification.");
				return null;
			}

			if (parentNode.Attributes["Function"] != null)
			{
				typeFunction = parentNode.Attributes["Function"].InnerText;
			}
			if (String.IsNullOrEmpty(typeFunction))
			{
				objForError.AddErrorLine(ref error, "Function attribute is missing in DllFunction specification.");
				return null;
			}

			string errorTemp = "";
			// Parse always passes a non-null Inputs here, so the companion "Variables" method is
			// always required for DllFunction nodes.
			MethodInfo function = LoadDllFunction(dll, typeFunction, inputs, ref errorTemp);
			if (!String.IsNullOrEmpty(errorTemp))
			{
				objForError.AddErrorLine(ref error, errorTemp);
			}

			return function;
		}

		public static MethodInfo LoadDllFunction(string dllName, string typeFunctionName, Dictionary<string, object> inputs, ref string error)
		{
			if (String.IsNullOrEmpty(dllName))
			{
				error += "Dll name is empty.\r\n";
				return null;
			}
			if (String.IsNullOrEmpty(typeFunctionName))
			{
				error += "Function name is empty.\r\n";
				return null;
			}

			string typeName = "";
			string functionName = "";
			// Splits at the last dot: "Ns.Calc.GetMax" gives type "Ns.Calc" and method "GetMax". A
			// leading or trailing dot leaves an empty part, which is rejected below.
			int lastIndex = typeFunctionName.LastIndexOf('.');
			if (lastIndex != -1)
			{
				typeName = typeFunctionName.Substring(0, lastIndex);
				functionName = typeFunctionName.Substring(lastIndex + 1);
			}
			else
			{
				error += "Function attribute of DllFunction doesn't contains \".\"\r\n";
				return null;
			}
			if (String.IsNullOrEmpty(typeName))
			{
				error += "Type part of Function attribute of DllFunction is empty.\r\n";
				return null;
			}

			if (String.IsNullOrEmpty(functionName))
			{
				error += "Function name part of Function attribute of DllFunction is empty.\r\n";
				return null;
			}


			// Plug-ins are resolved only from the executable's directory. Assembly.LoadFile needs
			// an absolute path, which Path.GetFullPath gives here.
			string baseDir = Path.GetFullPath(AppInfo.Paths.ExecutingDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string dllPath = Path.GetFullPath(Path.Combine(baseDir, dllName));
			if (Path.IsPathRooted(dllName) || !dllPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
			{
				error += "Dll path is outside the executable directory. Dll: " + dllName + "\r\n";
				return null;
			}
			Assembly dll = null;
			try
			{
				dll = Assembly.LoadFile(dllPath);
			}
			catch (Exception ex)
			{
				error += ex.Message;
				return null;
			}
			if (dll == null)
			{
				error += "Loading of dll failed. Dll path: " + dllPath + "\r\n";
				return null;
			}

			Type type = dll.GetType(typeName);
			if (type == null)
			{
				error += "Not found requested type in dll. Dll: " + dllPath + " Type: " + typeName + "\r\n";
				return null;
			}

			// The method must not be overloaded, since GetMethod(name) throws
			// AmbiguousMatchException on overloads. It is invoked with a null target, so it must
			// be static.
			MethodInfo func = type.GetMethod(functionName);
			if (func == null)
			{
				error += "Not found requested function in dll. Dll: " + dllPath + " Type: " + typeName + " Function: " + functionName + "\r\n";
				return null;
			}

			if (!func.GetParameters().Any())
			{
				error += "DllFunction has " + func.GetParameters().Length + ", but requested is one or more parameters. Function path: " + dllName + ":" + typeName + "." + functionName + "\r\n";
				return null;
			}

			// Only the first parameter is checked, and it must be exactly IDictionary<string,
			// object>. A Dictionary parameter fails this test.
			if (func.GetParameters()[0].ParameterType != typeof(IDictionary<string, object>))
			{
				error += "DllFunction parameter type doesn't match. Function path: " + dllName + ":" + typeName + "." + functionName + "\r\n";
				return null;
			}

			// Call Variables function if requested
			if (inputs != null)
			{
				// The companion is the function name plus "Variables", e.g. GetMax and
				// GetMaxVariables. It gets the inputs dictionary once, at load time, before any
				// evaluation.
				string variablesFunctionName = functionName + "Variables";
				MethodInfo variablesFunc = type.GetMethod(variablesFunctionName);
				if (variablesFunc == null)
				{
					error += "Not found requested variable function in dll. Missing function in " + dllPath + ", " + typeName + "." + variablesFunctionName + "\r\n";
					return null;
				}

				if (!variablesFunc.GetParameters().Any())
				{
					error += "DllFunction has " + variablesFunc.GetParameters().Length + ", but requested is one or more parameters. Function path: " + dllName + ":" + typeName + "." + variablesFunctionName + "\r\n";
					return null;
				}

				if (variablesFunc.GetParameters()[0].ParameterType != typeof(IDictionary<string, object>))
				{
					error += "DllFunction parameter type doesn't match. Function path: " + dllName + ":" + typeName + "." + variablesFunctionName + "\r\n";
					return null;
				}

				variablesFunc.Invoke(null, new object[] { inputs });

			}

			return func;
		}
	}
}
