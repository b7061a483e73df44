/*
 * Table library property: a row template of column definitions, plus default and maximum row
 * counts whose setters keep the default from exceeding the maximum.
 */
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;

namespace SafePLC.MVVM.Model {
    internal class LibraryPropertyTable: LibraryBaseProperty {
        UndoObservableCollection<ColumnDefinition> _rowTemplate = new UndoObservableCollection<ColumnDefinition>();

        public UndoObservableCollection<ColumnDefinition> RowTemplate {
            get { return _rowTemplate ; } 
            set { _rowTemplate = value; }   
        }

        private int? _maxMaxRowsCount;

        public int? DefaultRowsCount {
            get {
                return _defaultRowsCount;
            }
            set {
                // A comparison with a null side is false in C#, so the check is skipped while
                // either count is unset. Example: with a maximum of 10, setting 12 throws, and
                // with no maximum any value passes.
                if(value > MaxRowsCount) {
                    throw new System.NotSupportedException("For now DefaultRowCount must not be more than MaxRowsCout!");
                }
                _defaultRowsCount = value;

            }
        }

        public int? MaxRowsCount {
            get {
                return _maxMaxRowsCount;
            }
            set {
                // When raising both counts, set the maximum first. Moving default 5 and maximum 10
                // to 20 and 30 throws if the default is set first.
                if( value < DefaultRowsCount) {
                    throw new System.NotSupportedException("For now MaxRowCount must not be less than DefaultRowsCout!");
                }
                _maxMaxRowsCount = value;
            }
        }

        int? _defaultRowsCount;

        /// <summary>
        /// The column's default is whatever Utils.GetDefaultValue returns for the type name and
        /// text.
        /// </summary>
        public void AddColumnToRowTemplate(string type, string defaultValue, string header) {
            object newDefaultvalue = Utils.GetDefaultValue(type, defaultValue);
            RowTemplate.Add(new ColumnDefinition() { Header = header, DefaultValue = newDefaultvalue});
        }
   }
}
