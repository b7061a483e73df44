using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Library;
using System;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Command for saving library object
    /// </summary>
	internal class ExportToLibraryCommand : BaseCommand
	{
        /// <summary>
        /// Command constructor.
        /// </summary>
		public ExportToLibraryCommand()
		{ }
        /// <summary>
        /// Check the argument if it can be used for execute.
        /// </summary>
        /// <param name="parameter">argument</param>
        /// <returns>Success.</returns>
		public override bool CanExecute(object parameter)
		{
			// Unlike the other commands, base.CanExecute is not consulted here.
			var lob = parameter as ILibExportableObjectM;
			return lob != null && lob.CanExportToLibrary;
		}
        /// <summary>
        /// Execute command
        /// </summary>
        /// <param name="parameter">argument</param>
        /// <returns>command success</returns>
		protected override bool OnExecute(object parameter)
		{
			var elem = parameter as ILibExportableObjectM;
			if (elem == null)
				return false;

            Type objType;
            // objType tells the library which kind of user objects to reload.
            var res = elem.ExportToLibrary(out objType);
            if (res)
            {
                var reloadedObjects = MainVM.DocVM.Library.ReloadUserStoredObjects(objType);
                MainVM.DocVM.UpdateLibraryView();
                // Expand reloaded library objects
                foreach (var lo in reloadedObjects)
                {
                    // Reloaded objects are expanded after the view update so the exported item is
                    // visible.
                    lo.IsExpanded = true;
                }
            }
            return res;
		}
	}
}
