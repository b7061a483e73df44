[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SafePmt.Application.Core.Tests")]
