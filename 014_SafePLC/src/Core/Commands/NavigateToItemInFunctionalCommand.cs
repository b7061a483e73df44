using System;
using System.Linq;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Shows and selects the element whose Id the parameter holds, on the functional scheme where
    /// it has a visual item there; the links in the compiler output use it.
    /// </summary>
    internal sealed class NavigateToItemInFunctionalCommand : BaseCommand
    {
        public static NavigateToItemInFunctionalCommand Current { get; } = new NavigateToItemInFunctionalCommand();

        public override bool CanExecute(object parameter)
        {
            return parameter is Guid && ActiveDocument != null;
        }

        protected override bool OnExecute(object parameter)
        {
            if (!(parameter is Guid) || ActiveDocument == null)
                return false;

            var id = (Guid)parameter;
            var element = ActiveDocument.LogicalTreeVM.GetAllDescendantsAs<LogicalElementVM>().FirstOrDefault(e => e.Id == id);
            if (element == null)
                return false;

            ActiveDocument.NavigateToLogElement(element, true, SchemeTypeM.Functional);
            ActiveDocument.ClearSelSet();
            element.IsSelected = true;
            return true;
        }
    }
}
