using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SafePLC.Core.Commands
{
    abstract class BaseSelCommand : UndoBaseCommand
    {
        #region Constructors

        /// <summary>
        /// New commands accept multiple selections and no types until the subclass fills the lists.
        /// </summary>
        protected BaseSelCommand(string undoName)
            : base(undoName)
        {
            IsSingleSelect = false;
            SupportedSelections = new List<Type>();
            IgnorableSelections = new List<Type>();
        }

        #endregion

        #region Properties

        public bool IsSingleSelect { get; set; }

        public List<Type> SupportedSelections { get; set; }

        public List<Type> IgnorableSelections { get; set; }

        public List<ISelectionObj> SelSet
        {
            get
            {
                var doc = ActiveDocument;
                // ActiveDocument is not null-checked here, so SelSet needs an open document.
                return doc.SelectionSet;
            }
        }

        #endregion


        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            // pomijamy obiekty, na ktorych ta komenda nie dziala
            var limSelSet = SelSet.Where(obj => !IgnorableSelections.Any(obj2 => obj2.IsAssignableFrom(obj.GetType()))).ToList();

            // jeczeli lista zaznaczenia jest pusta albo zawiera wiecej niz jedna pozycje - wychodzimy (taka regula dla tej komendy)
            if(limSelSet.Count == 0)
                return false;

            // With IsSingleSelect exactly one non-ignored object is required.
            if(IsSingleSelect && limSelSet.Count != 1)
                return false;

            // jezeli lista zaznaczenia zawiera obiekty nie obslugiwane przez ta komende, wychodzimy
            if (limSelSet.Any(obj => SupportedSelections.All(obj2 => !obj2.IsAssignableFrom(obj.GetType()))))
                return false;

            // jeczeli choc jeden z obiektow zaznaczenia nie spelnia warunkow, wychodzimy
            if (limSelSet.Any(obj => !OnValidSelection(obj)))
                return false;

            return true;
        }

        /// <summary>
        /// Override to add per-object checks; the base rejects non-writable objects and read-only
        /// connection items.
        /// </summary>
        protected virtual bool OnValidSelection(ISelectionObj sel)
        {
            var vonisoVm = sel as ObjectVM;
            if (vonisoVm != null && !vonisoVm.CanWrite)
                return false;

            var citemVm = sel as ConItemVM;
            if (citemVm != null && citemVm.IsReadOnly)
                return false;

            return true;
        }
    }
}
