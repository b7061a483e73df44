/*
 * View model for one diagnosis tab: the constructor copies the model's named table categories into
 * collections of row view models, whose cells point back to this tab, then stores the connection
 * and works out visibility once. Tables are reached by name through the string indexer and through
 * dynamic member lookup, and both fall back to the base class when no table has that name. Paths
 * starting with "Data" are read from the model's data rather than through the base path logic.
 * Refresh has the model refresh against this tab, then updates local properties and makes every
 * row raise change notifications.
 */
using GalaSoft.MvvmLight.Command;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model.DeviceInterface.Diagnosis;
using SafePLC.MVVM.Model.Library.Categories;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Library;
using SMXDeviceInterface;
using AlneZo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace SafePLC.MVVM.ViewModel.DeviceInterface.Diagnosis
{
    class DiagnosisTabVM : VisualElementVM, IDiagnosisTab
    {
        /// <summary>
        /// Maps table name to its rows; entries are only added in the constructor, so the set of
        /// names is fixed for the tab's lifetime.
        /// </summary>
        readonly Dictionary<string, ObservableCollection<TableViewRowCategoryVM>> _tables;
        /// <summary>
        /// Evaluated once at construction; later changes to the data document or the connection do
        /// not change it.
        /// </summary>
        readonly bool _isVisible;
        bool _isActive;

        public DiagnosisTabVM(DiagnosisTabM model, DialogForm dialogForm, ConnectionClassLibrary.ConnectClass connectClass)
            : base(model, new Dictionary<SafePLC.Core.ICloneableObj, IObjectVM>())
        {
            // Dictionary.Add below throws if two categories yield the same key.
            _tables = new Dictionary<string, ObservableCollection<TableViewRowCategoryVM>>(model.TableViewCategories.Count);

            foreach (KeyValuePair<string, TableViewCategory> table in model.TableViewCategories)
            {
                ObservableCollection<TableViewRowCategoryVM> rows = new ObservableCollection<TableViewRowCategoryVM>();

                foreach (TableViewRowCategory row in table.Value.RowCategories)
                {
                    TableViewRowCategoryVM rowVM = new TableViewRowCategoryVM();
                    foreach (TableViewCellCategory cell in row.CellCategories)
                    {
                        // Each cell gets this tab as its owner, so cells can resolve values
                        // through this view model.
                        TableViewCellCategoryVM cellVM = new TableViewCellCategoryVM(cell.Id, cell.Value, this);
                        rowVM.Cells.Add(cellVM);
                    }
                    rows.Add(rowVM);
                }

                _tables.Add(table.Key, rows);
            }

            ConnectClass  = connectClass;
            // Model is already set by the base constructor, which GetVisibility relies on.
            _isVisible    = GetVisibility(dialogForm, connectClass);

            UpdateLocalProperties();
        }

        [System.Runtime.CompilerServices.IndexerName("DynamicInstanceProperty")]
        public override object this[string key]
        {
            get
            {
                // Case-sensitive ordinal match against table names; a name that matches no table
                // goes to the base indexer.
                foreach (KeyValuePair<string, ObservableCollection<TableViewRowCategoryVM>> table in _tables)
                    if (table.Key.Equals(key))
                        return table.Value;

                return base[key];
            }
            set
            {
                // Writes always go to the base, even for a table name, so tables cannot be
                // replaced through the indexer.
                base[key] = value;
            }
        }

        /// <summary>The tables by name, for a view that shows all of them.</summary>
        public IEnumerable<KeyValuePair<string, ObservableCollection<TableViewRowCategoryVM>>> Tables => _tables;

        public new DiagnosisTabM Model => (DiagnosisTabM)base.Model;

        public override VisualCanvasItemVM MyCanvasItemVM => null;

        public override bool IsRoundedToGrid => false;

        public ConnectionClassLibrary.ConnectClass ConnectClass { get; set; }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                RaisePropertyChanged("IsActive");
            }
        }

        public bool IsVisible => _isVisible;

        protected override bool MakeCompilationDirty => false;

        public sealed override void UpdateLocalProperties()
        {
            base.UpdateLocalProperties();
        }

        public override bool TryGetMember(System.Dynamic.GetMemberBinder binder, out object result)
        {
            // Lets dynamic bindings use a table name as a member name, e.g. a member named
            // "Errors" returns the rows of the "Errors" table if one exists.
            foreach (KeyValuePair<string, ObservableCollection<TableViewRowCategoryVM>> table in _tables)
                if (table.Key.Equals(binder.Name))
                {
                    result = table.Value;
                    return true;
                }

            return base.TryGetMember(binder, out result);
        }
        
        public override object GetValueFromPropertyPath(string path, out ElementObjectVM owner, out string dynamicPropertyName, bool showAssert = true)
        {
            // Any path with this prefix, such as "DataX", is handled here; there is no owning
            // element, and the whole path is reported as the dynamic name.
            if (path.StartsWith("Data"))
            {
                owner = null;
                dynamicPropertyName = path;
                return Model.GetPropertyFromData(path);
            }
            else
                return base.GetValueFromPropertyPath(path, out owner, out dynamicPropertyName, showAssert);            
        }
        
        public void Refresh()
        {
            Model.Refresh(this);
            UpdateLocalProperties();

            // Flattens the rows of all tables so that each row refreshes its bindings after the
            // model update.
            foreach (TableViewRowCategoryVM row in _tables.SelectMany(table => table.Value))
                row.NotifyPropertiesChange();
        }

        bool GetVisibility(DialogForm dialogForm, ConnectionClassLibrary.ConnectClass connectClass)
        {
            // No function means always visible; a function with no dialog form means hidden, since
            // its data document cannot be supplied.
            if (Model.VisibilityFunction == null)
                return true;

            if (dialogForm == null)
                return false;

            object result = Model.VisibilityFunction.Evaluate(new object[] { dialogForm.DataDoc, connectClass });

            // Only a boolean false hides the tab; null or any non-bool result counts as visible.
            return !(result is bool) || (bool)result;
        }
    }
}
