using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using SafePLCBase.Core.Utilities;
using System.Collections;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace SafePLCBase.Interfaces
{
    /// <summary>
    /// interface describing a generic table
    /// </summary>
    public interface ITable : IList, INotifyPropertyChanged
    {
        /// <summary>
        /// describes the rows of the table - is implemented e.g. within the varconnection dynamic grid
        /// contains name info of the columns, to be defined, when no default columns are specified
        /// </summary>
        IEnumerable<IColumnDefinition> RowTemplate { get; }

        /// <summary>
        /// the command to be executed when pressing the "+" button and therefore adding a new row
        /// </summary>
        ICommand AddRowCommand { get; }

        /// <summary>
        /// Command that adds a row at a given position, unlike AddRowCommand.
        /// </summary>
        ICommand AddRowAtCommand { get; }

        /// <summary>
        /// Command that removes the row at a given position.
        /// </summary>
        ICommand RemoveRowAtCommand { get; }

        /// <summary>
        /// the command to be executed when pressing the "-" button and therefore removing an added row
        /// </summary>
        ICommand RemoveRowCommand { get; }

        /// <summary>
        /// the command to be executed when pressing the "Add Col" button and therefore adding a new column
        /// </summary>
        ICommand AddColumnCommand { get; }

        /// <summary>
        /// the command to be executed when pressing the "Remove Col" button and therefore removing an added column
        /// </summary>
        ICommand RemoveColumnCommand { get; }

        /// <summary>
        /// enumerates all rows of the table and returns their cell's string representation - each row is represented by a List<string>
        /// </summary>
        IEnumerable<IList<string>> RowsString { get; }

        /// <summary>
        /// enumerates all rows of the table and returns their cell's object representation - each row is represented by a List<object>
        /// </summary>
        IEnumerable<IList<object>> Rows { get; }

        /// <summary>
        /// enumerates all rows of the table which are marked as dirty - each row is represented as IEnumerable<string>
        /// </summary>
        /// <returns>all rows which are marked as dirty</returns>
        IEnumerable<IEnumerable<string>> GetDirtyRowsString();

        /// <summary>
        /// enumerates all rows of the table which are marked as dirty - each row is represented as IEnumerable<object>
        /// </summary>
        /// <returns>all rows which are marked as dirty</returns>
        IEnumerable<IEnumerable<object>> GetDirtyRows();

        /// <summary>
        /// returns true if the number of columns and rows of the table is zero
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// The DataGrid that displays this table; setting it ties the table to a WPF view.
        /// </summary>
        DataGrid TableView { get; set; }

        /// <summary>
        /// get the number of columns within the DynamicGrid
        /// </summary>
        int ColCount { get; set; }

        /// <summary>
        /// get the number of rows within the DynamicGrid
        /// </summary>
        int RowCount { get; set; }

        /// <summary>
        /// update the RowTemplate property of the Table
        /// </summary>
        void UpdateRowTemplate();

        /// <summary>
        /// update method 
        /// </summary>
        /// <returns>this instance of the table</returns>
        ITable UpdateTable();
    }
}
