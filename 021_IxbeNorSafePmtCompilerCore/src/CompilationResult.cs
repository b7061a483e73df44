/*
 * Holds the outcome of a compilation: the produced program stream and a list of severity-tagged
 * messages. Each added message makes the success and warning flags be recomputed over all
 * messages.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IxbeNor.SafePmt.Compiler.Core
{
    public class CompilationResult
    {
        public Stream PmtProgram { get; internal set; }

        public bool IsSuccessful { get; private set; }

        public bool HasWarning { get; private set; }

        public IList<CompilationMessage> CompilationMessages { get; private set; }

        internal void AddMessage(CompilationMessage message)
        {
            // The list stays null until the first message arrives.
            CompilationMessages = CompilationMessages ?? new List<CompilationMessage>();
            CompilationMessages.Add(message);

            //Severity = 3 is a warning, above it an error.
            IsSuccessful = CompilationMessages.All(r => r.Severity <= 3);
            // Severities 2 and 3 give IsSuccessful true and HasWarning true. Adding a 4 makes
            // IsSuccessful false, and it stays false because every later call rechecks the whole
            // list.
            HasWarning = CompilationMessages.Any(r => r.Severity == 3);
        }
    }

    public class CompilationMessage
    {
        public int Severity { get; }

        public string Message { get; }

        internal CompilationMessage(int severity, string message)
        {
            Severity = severity;
            Message = message;
        }
    }
}
