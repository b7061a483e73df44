using System.Collections.Generic;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;


namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Describes compilation property
    /// </summary>
    class LibraryPropertyDialog : LibraryPropertyString
    {
        /// <summary>
        /// A dialog property has the same defaults, migrations and fallback rules as a string
        /// property; its dialog is the function DllFunction ("namespace.type.method") of the DLL
        /// DllPath beside the program, handed the data ProvidedDataDef names.
        /// </summary>
        public LibraryPropertyDialog()
        {
        }

        public string DllPath { get; set; }

        public string DllFunction { get; set; }

        public Dictionary<string, string> ProvidedDataDef { get; } = new Dictionary<string, string>();
    }
}
