// Stand-in for WPF at test time. Mono has no WPF, so the core's classes, which hold WPF types,
// cannot load under it. This tool writes loadable copies of the Framework's WPF reference
// assemblies: the ReferenceAssembly mark is dropped and every member gets the body "return the
// default value" (null, zero, nothing), as in a process where no WPF application runs; only a
// collection property gives a new empty collection (enumerators and views of no items), and
// Application.Current is the application made last; constructors call their base. Members naming
// types that Mono's own WindowsBase and System.Xaml lack are left out, and a copy of Mono's
// WindowsBase is written beside them (see WriteWindowsBase). No window is ever shown; the tests
// reach the core's own logic only.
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
		"PresentationFramework", "PresentationCore", "ReachFramework", "UIAutomationTypes", "UIAutomationProvider",
		"WindowsFormsIntegration", "System.Printing"
	};

	private static int Main(string[] args)
	{
		var resolver = new DefaultAssemblyResolver();
		resolver.AddSearchDirectory(args[0]);
		// Mono brings its own WindowsBase and System.Xaml, which lack internal types (EffectiveValueEntry
		// ...) that some WPF members name: Mono cannot set up a class holding such a member.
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
				foreach (MethodDefinition method in type.Methods.Where(m => m.HasBody && m.IsConstructor && !m.IsStatic && !type.IsValueType))
					ChainConstructor(method, type);
				foreach (MethodDefinition method in type.Methods.Where(m => m.HasBody && m.Name.EndsWith("GetEnumerator")))
					EmptyEnumerator(method);
				foreach (MethodDefinition method in type.Methods.Where(m => m.HasBody && m.ReturnType.FullName == "System.ComponentModel.ICollectionView"))
					EmptyView(method);
				foreach (MethodDefinition getter in type.Properties.Where(p => p.GetMethod != null && p.GetMethod.HasBody && !p.GetMethod.IsStatic).Select(p => p.GetMethod))
					NewCollection(getter);
				foreach (MethodDefinition method in type.Methods.Where(m => !m.IsPublic && !m.IsFamily
					&& new[] { m.ReturnType }.Concat(m.Parameters.Select(p => p.ParameterType)).Any(t => MissingInMono(t, monoResolver))).ToList())
					type.Methods.Remove(method);
				foreach (MethodDefinition method in type.Methods.Where(m => m.Overrides.Any(o => MissingInMono(o.DeclaringType, monoResolver))).ToList())
					type.Methods.Remove(method);
				foreach (FieldDefinition field in type.Fields.Where(f => MissingInMono(f.FieldType, monoResolver)).ToList())
					type.Fields.Remove(field);
				foreach (InterfaceImplementation face in type.Interfaces.Where(i => MissingInMono(i.InterfaceType, monoResolver)).ToList())
					type.Interfaces.Remove(face);
			}
			TypeDefinition application = assembly.MainModule.GetType("System.Windows.Application");
			if (application != null)
				KeepCurrentApplication(application);
			assembly.Name.HasPublicKey = true;
			assembly.MainModule.Attributes &= ~ModuleAttributes.StrongNameSigned;
			assembly.Write(Path.Combine(args[1], name + ".dll"));
		}
		WriteWindowsBase(args[1], monoResolver);
		return 0;
	}

	// A type of an assembly that Mono brings itself (WindowsBase, System.Xaml ...) which that copy
	// does not hold; the copies written here hold all of their own types.
	private static bool MissingInMono(TypeReference type, IAssemblyResolver monoResolver)
	{
		var generic = type as GenericInstanceType;
		if (generic != null && generic.GenericArguments.Any(a => MissingInMono(a, monoResolver)))
			return true;
		TypeReference element = type.GetElementType();
		if (element.IsGenericParameter || element.Scope == null || AssemblyNames.Contains(element.Scope.Name)
			|| !(element.Scope is AssemblyNameReference))
			return false;
		try
		{
			return monoResolver.Resolve((AssemblyNameReference)element.Scope).MainModule.GetType(element.FullName) == null;
		}
		catch (AssemblyResolutionException)
		{
			return true;
		}
	}

	// Application.Current is the application made last (as the program's App), and an application
	// has the dispatcher of its thread (Mono's WindowsBase runs it), so the core's view models can
	// be made in a test.
	private static void KeepCurrentApplication(TypeDefinition application)
	{
		var current = new FieldDefinition("current", FieldAttributes.Private | FieldAttributes.Static, application);
		application.Fields.Add(current);
		MethodDefinition constructor = application.Methods.First(m => m.IsConstructor && !m.IsStatic && !m.HasParameters);
		MethodReference baseConstructor = application.Module.ImportReference(
			application.BaseType.Resolve().Methods.First(m => m.IsConstructor && !m.IsStatic && !m.HasParameters));
		ILProcessor il = constructor.Body.GetILProcessor();
		constructor.Body.Instructions.Clear();
		il.Emit(OpCodes.Ldarg_0);
		il.Emit(OpCodes.Call, baseConstructor);
		il.Emit(OpCodes.Ldarg_0);
		il.Emit(OpCodes.Stsfld, current);
		il.Emit(OpCodes.Ret);
		MethodDefinition getter = application.Properties.First(p => p.Name == "Current").GetMethod;
		getter.Body.Instructions.Clear();
		getter.Body.Variables.Clear();
		il = getter.Body.GetILProcessor();
		il.Emit(OpCodes.Ldsfld, current);
		il.Emit(OpCodes.Ret);
	}

	// A property holding a collection (InputBindings, Resources, MergedDictionaries, Inlines ...)
	// gives a new empty one, so that code filling it runs; what is put in is not kept.
	private static void NewCollection(MethodDefinition getter)
	{
		TypeReference type = getter.ReturnType;
		TypeDefinition definition;
		try
		{
			definition = type.IsArray || type.IsGenericParameter || type.IsValueType ? null : type.Resolve();
		}
		catch (AssemblyResolutionException)
		{
			return;
		}
		if (definition == null || definition.IsAbstract || definition.IsInterface || definition.FullName == "System.String"
			|| !IsCollection(definition))
			return;
		// The constructor with the fewest arguments (each null, 0 or false) that the getter may call.
		MethodDefinition constructor = definition.Methods
			.Where(m => m.IsConstructor && !m.IsStatic && (m.IsPublic || definition.Module == getter.Module && (m.IsAssembly || m.IsFamilyOrAssembly))
				&& m.Parameters.All(p => !p.ParameterType.ContainsGenericParameter) && m.Parameters.All(p => !p.ParameterType.IsValueType || p.ParameterType.MetadataType == MetadataType.Boolean || p.ParameterType.MetadataType == MetadataType.Int32))
			.OrderBy(m => m.Parameters.Count).FirstOrDefault();
		if (constructor == null)
			return;
		var reference = new MethodReference(".ctor", getter.Module.TypeSystem.Void, getter.Module.ImportReference(type)) { HasThis = true };
		foreach (ParameterDefinition parameter in constructor.Parameters)
			reference.Parameters.Add(new ParameterDefinition(getter.Module.ImportReference(parameter.ParameterType)));
		getter.Body = new MethodBody(getter);
		ILProcessor il = getter.Body.GetILProcessor();
		foreach (ParameterDefinition parameter in constructor.Parameters)
			il.Emit(parameter.ParameterType.IsValueType ? OpCodes.Ldc_I4_0 : OpCodes.Ldnull);
		il.Emit(OpCodes.Newobj, reference);
		il.Emit(OpCodes.Ret);
	}

	// A view (CollectionViewSource.View, GetDefaultView ...) is a view of no items.
	private static void EmptyView(MethodDefinition method)
	{
		TypeDefinition view = method.Module.GetType("System.Windows.Data.CollectionView");
		MethodDefinition constructor = view.Methods.First(m => m.IsConstructor && !m.IsStatic && m.Parameters.Count == 1);
		method.Body = new MethodBody(method);
		ILProcessor il = method.Body.GetILProcessor();
		il.Emit(OpCodes.Ldnull);
		il.Emit(OpCodes.Newobj, constructor);
		il.Emit(OpCodes.Ret);
	}

	// An enumerator of no items, so that such a collection enumerates as empty.
	private static void EmptyEnumerator(MethodDefinition method)
	{
		ModuleDefinition module = method.Module;
		TypeReference returnType = method.ReturnType;
		TypeReference item;
		TypeReference enumerable;
		if (returnType.FullName == "System.Collections.IEnumerator")
		{
			item = module.TypeSystem.Object;
			enumerable = module.ImportReference(typeof(System.Collections.IEnumerable));
		}
		else if (returnType is GenericInstanceType && returnType.Namespace == "System.Collections.Generic" && returnType.Name == "IEnumerator`1")
		{
			item = ((GenericInstanceType)returnType).GenericArguments[0];
			var generic = new GenericInstanceType(module.ImportReference(typeof(System.Collections.Generic.IEnumerable<>)));
			generic.GenericArguments.Add(item);
			enumerable = generic;
		}
		else
			return;
		var getEnumerator = new MethodReference("GetEnumerator", returnType.GetElementType() == returnType ? returnType : module.ImportReference(returnType.GetElementType()), enumerable) { HasThis = true };
		if (returnType is GenericInstanceType)
		{
			var result = new GenericInstanceType(getEnumerator.ReturnType);
			result.GenericArguments.Add(((GenericInstanceType)enumerable).ElementType.GenericParameters[0]);
			getEnumerator.ReturnType = result;
		}
		method.Body = new MethodBody(method);
		ILProcessor il = method.Body.GetILProcessor();
		il.Emit(OpCodes.Ldc_I4_0);
		il.Emit(OpCodes.Newarr, item);
		il.Emit(OpCodes.Callvirt, getEnumerator);
		il.Emit(OpCodes.Ret);
	}

	// A constructor calls the base constructor that takes the most of its own arguments (in order),
	// so that Mono's DependencyObject sets up its property store and metadata defaults hold.
	private static void ChainConstructor(MethodDefinition constructor, TypeDefinition type)
	{
		TypeDefinition baseType;
		try
		{
			baseType = type.BaseType == null ? null : type.BaseType.Resolve();
		}
		catch (AssemblyResolutionException)
		{
			return;
		}
		if (baseType == null)
			return;
		MethodDefinition best = null;
		int[] bestMap = null;
		foreach (MethodDefinition candidate in baseType.Methods.Where(m => m.IsConstructor && !m.IsStatic
			&& m.Parameters.All(p => !p.ParameterType.ContainsGenericParameter)
			&& (m.IsPublic || m.IsFamily || m.IsFamilyOrAssembly || m.IsAssembly && baseType.Module == type.Module)))
		{
			var map = new int[candidate.Parameters.Count];
			int next = 0;
			bool found = true;
			for (int i = 0; i < candidate.Parameters.Count && found; i++)
			{
				while (next < constructor.Parameters.Count && constructor.Parameters[next].ParameterType.FullName != candidate.Parameters[i].ParameterType.FullName)
					next++;
				found = next < constructor.Parameters.Count;
				if (found)
					map[i] = next++;
			}
			if (found && (best == null || candidate.Parameters.Count > best.Parameters.Count))
			{
				best = candidate;
				bestMap = map;
			}
		}
		if (best == null)
			return;
		MethodReference callee = type.Module.ImportReference(best);
		if (type.BaseType is GenericInstanceType)
		{
			callee = new MethodReference(".ctor", type.Module.TypeSystem.Void, type.Module.ImportReference(type.BaseType)) { HasThis = true };
			foreach (ParameterDefinition parameter in best.Parameters)
				callee.Parameters.Add(new ParameterDefinition(type.Module.ImportReference(parameter.ParameterType)));
		}
		constructor.Body = new MethodBody(constructor);
		ILProcessor il = constructor.Body.GetILProcessor();
		il.Emit(OpCodes.Ldarg_0);
		foreach (int index in bestMap)
			il.Emit(OpCodes.Ldarg, constructor.Parameters[index]);
		il.Emit(OpCodes.Call, callee);
		il.Emit(OpCodes.Ret);
	}

	// Mono's own WindowsBase, with DependencyObject.Equals and GetHashCode (there not implemented)
	// comparing by reference as in WPF, so that controls can be found in lists and dictionaries.
	// test.sh puts the test folder on MONO_PATH, so that this copy is taken before Mono's.
	private static void WriteWindowsBase(string folder, IAssemblyResolver monoResolver)
	{
		var windowsBase = AssemblyDefinition.ReadAssembly(Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "WindowsBase.dll"),
			new ReaderParameters { AssemblyResolver = monoResolver });
		TypeDefinition dependencyObject = windowsBase.MainModule.GetType("System.Windows.DependencyObject");
		foreach (MethodDefinition method in dependencyObject.Methods.Where(m => m.Name == "Equals" || m.Name == "GetHashCode"))
		{
			method.Body = new MethodBody(method);
			ILProcessor il = method.Body.GetILProcessor();
			il.Emit(OpCodes.Ldarg_0);
			if (method.Name == "Equals")
			{
				il.Emit(OpCodes.Ldarg_1);
				il.Emit(OpCodes.Ceq);
			}
			else
				il.Emit(OpCodes.Call, windowsBase.MainModule.ImportReference(
					typeof(System.Runtime.CompilerServices.RuntimeHelpers).GetMethod("GetHashCode", new[] { typeof(object) })));
			il.Emit(OpCodes.Ret);
		}
		// As in WPF, a property of a reference (or nullable) type takes null; Mono's copy refuses it.
		MethodDefinition isValidType = windowsBase.MainModule.GetType("System.Windows.DependencyProperty").Methods.First(m => m.Name == "IsValidType");
		MethodReference propertyType = windowsBase.MainModule.ImportReference(isValidType.DeclaringType.Properties.First(p => p.Name == "PropertyType").GetMethod);
		isValidType.Body = new MethodBody(isValidType);
		ILProcessor check = isValidType.Body.GetILProcessor();
		Instruction notNull = check.Create(OpCodes.Ldarg_0);
		check.Emit(OpCodes.Ldarg_1);
		check.Emit(OpCodes.Brtrue, notNull);
		check.Emit(OpCodes.Ldarg_0);
		check.Emit(OpCodes.Call, propertyType);
		check.Emit(OpCodes.Call, windowsBase.MainModule.ImportReference(typeof(Nullable).GetMethod("GetUnderlyingType")));
		check.Emit(OpCodes.Ldnull);
		check.Emit(OpCodes.Cgt_Un);
		check.Emit(OpCodes.Ldarg_0);
		check.Emit(OpCodes.Call, propertyType);
		check.Emit(OpCodes.Callvirt, windowsBase.MainModule.ImportReference(typeof(Type).GetProperty("IsValueType").GetMethod));
		check.Emit(OpCodes.Ldc_I4_0);
		check.Emit(OpCodes.Ceq);
		check.Emit(OpCodes.Or);
		check.Emit(OpCodes.Ret);
		check.Append(notNull);
		check.Emit(OpCodes.Call, propertyType);
		check.Emit(OpCodes.Ldarg_1);
		check.Emit(OpCodes.Callvirt, windowsBase.MainModule.ImportReference(typeof(Type).GetMethod("IsInstanceOfType")));
		check.Emit(OpCodes.Ret);
		// WPF's Dispatcher.Invoke(Action), which Mono's copy lacks: no dispatcher loop runs in a test, so
		// the action runs at once on the calling thread.
		TypeDefinition dispatcher = windowsBase.MainModule.GetType("System.Windows.Threading.Dispatcher");
		var invokeAction = new MethodDefinition("Invoke", MethodAttributes.Public | MethodAttributes.HideBySig, windowsBase.MainModule.TypeSystem.Void);
		invokeAction.Parameters.Add(new ParameterDefinition("callback", ParameterAttributes.None, windowsBase.MainModule.ImportReference(typeof(Action))));
		ILProcessor invoke = invokeAction.Body.GetILProcessor();
		invoke.Emit(OpCodes.Ldarg_1);
		invoke.Emit(OpCodes.Callvirt, windowsBase.MainModule.ImportReference(typeof(Action).GetMethod("Invoke")));
		invoke.Emit(OpCodes.Ret);
		dispatcher.Methods.Add(invokeAction);
		windowsBase.MainModule.Attributes &= ~ModuleAttributes.StrongNameSigned;
		windowsBase.Write(Path.Combine(folder, "WindowsBase.dll"));
	}

	private static bool IsCollection(TypeDefinition type)
	{
		for (TypeDefinition t = type; t != null; t = t.BaseType?.Resolve())
			if (t.Interfaces.Any(i => i.InterfaceType.FullName == "System.Collections.ICollection"))
				return true;
		return false;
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
