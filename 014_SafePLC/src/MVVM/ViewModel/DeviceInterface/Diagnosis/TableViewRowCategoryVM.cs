using System.Collections.ObjectModel;

namespace SafePLC.MVVM.ViewModel.DeviceInterface.Diagnosis
{
    /// <summary>
    /// One row of a diagnosis table: its cells, in the order of the library definition.
    /// </summary>
    class TableViewRowCategoryVM
    {
        public ObservableCollection<TableViewCellCategoryVM> Cells { get; } = new ObservableCollection<TableViewCellCategoryVM>();

        /// <summary>Makes every cell read its value again (after the tab was refreshed from the device).</summary>
        public void NotifyPropertiesChange()
        {
            foreach (TableViewCellCategoryVM cell in Cells)
                cell.NotifyValueChanged();
        }
    }
}
