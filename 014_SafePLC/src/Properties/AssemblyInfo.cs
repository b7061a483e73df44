using System.Runtime.CompilerServices;

// The SafePMT adapter module drives the core through its internal view models and commands
// (MainVM, Commands), and the tests reach the internal classes.
[assembly: InternalsVisibleTo("SafePmt.Application.SafePlcAdapter")]
[assembly: InternalsVisibleTo("SafePLC.Tests")]
