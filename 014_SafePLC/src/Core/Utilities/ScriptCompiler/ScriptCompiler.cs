using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CSharp;

namespace SafePLC.Core.Utilities.ScriptCompiler
{
    /// <summary>
    /// Compiles the C# scripts of the library (diagnosis and code functions) at run time with the
    /// Framework's C# code provider. A script may use every assembly the program has loaded; each
    /// source is compiled once.
    /// </summary>
    public static class ScriptCompiler
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<string, System.Reflection.Assembly> _compiled = new Dictionary<string, System.Reflection.Assembly>();
        private static CSharpCodeProvider _provider;

        /// <summary>
        /// Creates the code provider in the background, so the first script does not wait for it.
        /// </summary>
        public static Task InitializeAsync()
        {
            return Task.Run(() => GetProvider());
        }

        private static CSharpCodeProvider GetProvider()
        {
            lock (_lock)
            {
                return _provider ?? (_provider = new CSharpCodeProvider());
            }
        }

        /// <summary>
        /// Compiles the library file filePath and returns its type typeName (full or simple name).
        /// Returns the compiler errors, or null on success; type is null when errors are returned.
        /// </summary>
        public static CompilerErrorCollection CompileFileAndGetTypeFromCompiledAssembly(string filePath, string typeName, out Type type)
        {
            type = null;
            var library = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            string source = library != null ? library.GetText(filePath) : null;
            if (source == null)
            {
                return new CompilerErrorCollection { new CompilerError(filePath, 0, 0, "", "Script file was not found.") };
            }

            System.Reflection.Assembly assembly;
            lock (_lock)
            {
                if (!_compiled.TryGetValue(source, out assembly))
                {
                    var parameters = new CompilerParameters { GenerateInMemory = true, GenerateExecutable = false };
                    parameters.ReferencedAssemblies.AddRange(GetReferences());

                    var results = GetProvider().CompileAssemblyFromSource(parameters, source);
                    var errors = results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
                    if (errors.Any())
                    {
                        var collection = new CompilerErrorCollection();
                        errors.ForEach(e => collection.Add(e));
                        return collection;
                    }

                    assembly = results.CompiledAssembly;
                    _compiled.Add(source, assembly);
                }
            }

            type = assembly.GetType(typeName) ?? assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
            if (type == null)
            {
                return new CompilerErrorCollection { new CompilerError(filePath, 0, 0, "", "Type " + typeName + " was not found in the script.") };
            }
            return null;
        }

        /// <summary>
        /// The files of the assemblies loaded now and of those the core references (a script may use
        /// one that is not loaded yet), one per assembly name.
        /// </summary>
        private static string[] GetReferences()
        {
            foreach (var name in typeof(ScriptCompiler).Assembly.GetReferencedAssemblies())
            {
                try
                {
                    System.Reflection.Assembly.Load(name);
                }
                catch (Exception)
                {
                    // An assembly that is not beside the program cannot be offered to the scripts.
                }
            }

            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .GroupBy(a => a.GetName().Name)
                .Select(g => g.First().Location)
                .ToArray();
        }
    }
}
