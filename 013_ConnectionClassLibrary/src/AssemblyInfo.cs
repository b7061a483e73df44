[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Diagnosis")]
