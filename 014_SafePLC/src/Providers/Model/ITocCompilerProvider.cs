/*
 * Declares a compiler that takes a status callback and a project file path, then returns a
 * compilation result.
 */
using System;

namespace SafePLC.Providers.Model
{
    public interface ITocCompilerProvider
    {
        TocCompilationResult Compile(Action<string> operStatus, string projectFilePath);
    }
}
