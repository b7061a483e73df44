/*
 * Table library property: a template of columns for new rows, plus default and maximum counts for
 * rows and for columns. Each count setter throws NotSupportedException if it would put a default
 * above its maximum. A null count turns the check off, because lifted comparisons with null are
 * false.
 */
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using System;

namespace SafePLC.MVVM.Model
{
    class LibraryPropertyTable : LibraryBaseProperty
    {
        /// <summary>
        /// Each added column appends one ColumnDefinition holding a header and a converted default
        /// value.
        /// </summary>
        private UndoObservableCollection<ColumnDefinition> _rowTemplate = new UndoObservableCollection<ColumnDefinition>();

        public UndoObservableCollection<ColumnDefinition> RowTemplate
        {
            get { return _rowTemplate; }
            set { _rowTemplate = value; }
        }

        private Nullable<int> _maxMaxRowsCount;
        private Nullable<int> _defaultRowsCount;
        private Nullable<int> _maxMaxColumnsCount;
        private Nullable<int> _defaultColumnsCount;

        public Nullable<int> DefaultRowsCount
        {
            get { return _defaultRowsCount; }
            set{
                // Example: with MaxRowsCount 8, setting 9 throws, while 8 or null passes.
                if(value > MaxRowsCount)
                {
                    throw new NotSupportedException("For now DefaultRowCount must not be more than MaxRowsCout!");
                }
                _defaultRowsCount = value;
            }
            
        }
        public Nullable<int> MaxRowsCount
        {
            get { return _maxMaxRowsCount; }
            set
            {
                // To raise both row counts, set the maximum before the default, or a default above
                // the old maximum throws.
                if(value < DefaultRowsCount)
                {
                    throw new NotSupportedException("For now MaxRowCount must not be less than DefaultRowsCout!");
                }
                _maxMaxRowsCount = value;
            }
        }
        
        public Nullable<int> DefaultColumnsCount
        {
            get { return _defaultColumnsCount; }
            set
            {
                // The same rule applies to columns, independently of the row counts.
                if (value > MaxColumnsCount)
                {
                    throw new NotSupportedException("For now DefaultColumnsCount must not be more than MaxColumnsCount!");
                }
                _defaultColumnsCount = value;
            }
        }
        public Nullable<int> MaxColumnsCount
        {
            get { return _maxMaxColumnsCount; }
            set
            {
                // Example: DefaultColumnsCount 4 makes setting 3 throw. Setting null always
                // passes.
                if (value < DefaultColumnsCount)
                {
                    throw new NotSupportedException("For now MaxColumnsCount must not be less than DefaultColumnsCount!");
                }
                _maxMaxColumnsCount = value;
            }
        }
        public void AddColumnToRowTemplate(string type, string defaultValue, string header)
        {
            // The type name and text go to Utils.GetDefaultValue, and its result is stored as the
            // column default.
            var dValue=SafePLC.Core.Utilities.Utils.GetDefaultValue(type, defaultValue);
            RowTemplate.Add(new SafePLC.Core.Utilities.ColumnDefinition() { Header=header, DefaultValue=dValue });
        }
    }
}
