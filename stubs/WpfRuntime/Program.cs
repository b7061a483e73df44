// Stand-in for WPF at test time. Mono has no WPF, so the core's classes, which hold WPF types,
// cannot load under it. This tool writes loadable copies of the Framework's WPF reference
// assemblies: the ReferenceAssembly mark is dropped and every member gets the body "return the
// default value" (null, zero, nothing), as in a process where no WPF application runs. No window
// is ever shown; the tests reach the core's own logic only.
// Usage: WpfRuntime.exe <reference assembly folder> <output folder>
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

internal static class Program
{
	private static readonly string[] AssemblyNames =
	{
		"PresentationFramework", "PresentationCore", "ReachFramework", "UIAutomationTypes", "UIAutomationProvider"
	};

	private static int Main(string[] args)
	{
		var resolver = new DefaultAssemblyResolver();
		resolver.AddSearchDirectory(args[0]);
		// Mono brings its own WindowsBase, which lacks the internal types (EffectiveValueEntry ...)
		// that some WPF members name: Mono cannot lay out a class holding such a member.
		var monoResolver = new DefaultAssemblyResolver();
		monoResolver.AddSearchDirectory(Path.GetDirectoryName(typeof(object).Assembly.Location));
		Directory.CreateDirectory(args[1]);
		foreach (string name in AssemblyNames)
		{
			var assembly = AssemblyDefinition.ReadAssembly(Path.Combine(args[0], name + ".dll"),
				new ReaderParameters { AssemblyResolver = resolver });
			var mark = assembly.CustomAttributes.FirstOrDefault(a => a.AttributeType.Name == "ReferenceAssemblyAttribute");
			if (mark != null)
				assembly.CustomAttributes.Remove(mark);
			foreach (TypeDefinition type in assembly.MainModule.GetTypes())
			{
				foreach (MethodDefinition method in type.Methods.Where(m => m.HasBody))
					method.Body = DefaultBody(method);
				foreach (MethodDefinition method in type.Methods.Where(m => !m.IsPublic && !m.IsFamily
					&& new[] { m.ReturnType }.Concat(m.Parameters.Select(p => p.ParameterType)).Any(t => MissingInMono(t, monoResolver))).ToList())
					type.Methods.Remove(method);
				foreach (FieldDefinition field in type.Fields.Where(f => MissingInMono(f.FieldType, monoResolver)).ToList())
					type.Fields.Remove(field);
			}
			assembly.Name.HasPublicKey = true;
			assembly.MainModule.Attributes &= ~ModuleAttributes.StrongNameSigned;
			assembly.Write(Path.Combine(args[1], name + ".dll"));
		}
		return 0;
	}

	// A WindowsBase type that Mono's own WindowsBase does not hold.
	private static bool MissingInMono(TypeReference type, IAssemblyResolver monoResolver)
	{
		TypeReference element = type.GetElementType();
		if (element.Scope == null || element.Scope.Name != "WindowsBase")
			return false;
		AssemblyDefinition windowsBase = monoResolver.Resolve(AssemblyNameReference.Parse(element.Scope.ToString()));
		return windowsBase.MainModule.GetType(element.FullName) == null;
	}

	private static MethodBody DefaultBody(MethodDefinition method)
	{
		var body = new MethodBody(method);
		ILProcessor il = body.GetILProcessor();
		TypeReference returnType = method.ReturnType;
		if (returnType.MetadataType == MetadataType.Void)
		{
		}
		else if (returnType.IsByReference || returnType.IsPointer)
		{
			il.Emit(OpCodes.Ldc_I4_0);
			il.Emit(OpCodes.Conv_U);
		}
		else if (returnType.IsValueType || returnType.IsGenericParameter)
		{
			var local = new VariableDefinition(returnType);
			body.Variables.Add(local);
			body.InitLocals = true;
			il.Emit(OpCodes.Ldloca_S, local);
			il.Emit(OpCodes.Initobj, returnType);
			il.Emit(OpCodes.Ldloc_0);
		}
		else
		{
			il.Emit(OpCodes.Ldnull);
		}
		il.Emit(OpCodes.Ret);
		return body;
	}
}
