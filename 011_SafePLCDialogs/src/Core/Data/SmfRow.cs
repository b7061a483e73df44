/*
 * Pairs a row index with its cells; the list passed in is stored by reference.
 */
using System.Collections.Generic;

namespace SafePLCDialogs.Core.Data
{
    public class SmfRow<T>
    {
        public int Index { get; set; }
        public List<SmfCell<T>> Cells { get; private set; }

        public SmfRow(int index, List<SmfCell<T>> cells)
        {
            Index = index;
            Cells = cells;
        }
    }
}
