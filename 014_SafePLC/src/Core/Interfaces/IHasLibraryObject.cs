using System.Windows.Forms;
using SafePLC;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
namespace SafePLC.Core.Interfaces
{
    /// <summary>
    /// Interface for classes which can provide LibraryObject for their definition
    /// </summary>
    interface IHasLibraryObject
    {
        /// <summary>
        /// Returns the library object this instance is defined by.
        /// </summary>
        LibraryObject GetDefinition();
    }
}
