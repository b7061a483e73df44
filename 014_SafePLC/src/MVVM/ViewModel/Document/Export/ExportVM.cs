/*
 * Fills the export table with rows for the one export element currently selected and keeps those
 * rows notified. Activation and selection changes rebuild the rows, and deactivation clears them.
 * All rows of one build share a single PropertyGridWrapper around the selected element.
 * NotifyPropertyChanged passes changes on that element to the wrapper and forwards
 * ActiveUsersString and IsActive changes to every row.
 */
using System;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.Model.Library.Export;
using System.Linq;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using GalaSoft.MvvmLight;

namespace SafePLC.MVVM.ViewModel.Document.Export
{
    internal class ExportVM : ViewModelBase, IExportVM
    {
        public UndoObservableCollection<ExportTableRowVM> TableRowsVM { get; private set; }

        private PropertyGridWrapper _wrapper;
        private ExportElementVM _elementVM;

        public ExportVM()
        {
            TableRowsVM = new UndoObservableCollection<ExportTableRowVM>(false, false);
        }

        public void OnActivated()
        {
            if (MainVM.Singleton.DocVM != null)
            {
                MainVM.Singleton.DocVM.ExportUsersRepositoryVM.RefreshUsersVM();
            }
            RefreshTableRowsVM();
        }

        public void OnDeactivated()
        {
            TableRowsVM.Clear();
        }

        public void OnSelectionChanged()
        {
            RefreshTableRowsVM();
        }

        public void NotifyPropertyChanged(object instance, string propertyName)
        {
            // The change goes to the wrapper only when it comes from the element the current rows
            // were built for.
            if (_elementVM == instance)
            {
                _wrapper.RaisePropertyChangedForUndoProperty = propertyName;                                   
            }
            // Only these two property names are forwarded to the rows; all other names reach no
            // row.
            if (propertyName == "ActiveUsersString" || propertyName == "IsActive")
            {
                TableRowsVM.ForEach(r=>r.RaisePropertyChangedLight(propertyName));
            }
        }

        private void RefreshTableRowsVM()
        {
            // Clearing first means that every early return below leaves the table empty.
            TableRowsVM.Clear();

            var docVM = MainVM.Singleton.DocVM;
            if (docVM == null)
            {
                return;
            }

            var selectedElementVMs = docVM.SelectionSet.OfType<ExportElementVM>().ToList();

            // Selecting none or several export elements, for example two, yields no rows.
            if (selectedElementVMs.Count != 1)
            {
                return;
            }
            // The element and wrapper are kept until the next single-element refresh, so
            // NotifyPropertyChanged keeps matching against the last one even after the rows are
            // cleared.
            _elementVM = selectedElementVMs.Single();
            _wrapper = new PropertyGridWrapper() {Instance = _elementVM};

            var exportTable = _elementVM.GetExportTable();
            if (exportTable == null)
            {
                return;
            }                       
           
            exportTable.Rows.Select(r => new ExportTableRowVM(_wrapper, r)).ForEach(rvm => TableRowsVM.Add(rvm));
        }                      
    }
}
