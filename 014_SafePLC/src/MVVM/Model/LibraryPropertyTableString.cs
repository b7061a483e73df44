/*
 * Subclass of LibraryPropertyTable adding no members; its parameterless constructor only calls the
 * base constructor.
 */
using SafePLC.Core;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Library;


namespace SafePLC.MVVM.Model
{
    class LibraryPropertyTableString : LibraryPropertyTable
	{
        public LibraryPropertyTableString() :
			base()
		{
		}
	}
}
