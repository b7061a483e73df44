// Test doubles of what the tester calls in the 014 core (SafePlcApi, Commands) and of WPF's
// Application, which Mono lacks. "Compiling" runs the test's own Compiler on the opened layout.
using System;
using System.Windows.Input;

namespace System.Windows
{
    public class Application
    {
    }
}

namespace SafePLCBase.Interfaces
{
}

namespace SafePLC.Core.Interfaces
{
}

namespace SafePLC
{
    public class SafePlcApi
    {
        public static SafePlcApi Current { get; } = new SafePlcApi();

        public int InitializeCalls;

        public string docLibVersion => "1.0";

        public string LibraryVersion => "1.0";

        public void Initialize(System.Windows.Application app, object simpleDialog, object windowProvider) => InitializeCalls++;

        public void WaitForRender()
        {
        }
    }
}

namespace SafePLC.Core.Commands
{
    public static class Commands
    {
        public static string OpenedDocument;

        /// <summary>Writes the outputs of the layout it is given beside it.</summary>
        public static Action<string> Compiler;

        public static readonly ICommand OpenDocumentCommand = new Command(p => OpenedDocument = (string)p);

        public static readonly ICommand CompileCommand = new Command(p => Compiler(OpenedDocument));

        class Command : ICommand
        {
            readonly Action<object> execute;

            public Command(Action<object> execute) => this.execute = execute;

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter) => execute(parameter);
        }
    }
}
