/*
 * Wraps an IPmtModel in a TreeViewPropertiesSheet exposed as Sheet, raising PropertyChanged
 * whenever Sheet is replaced.
 */
using Prism.Mvvm;
using SafePmt.Application.Core.Pmt.Model;
using SafePLC.Common;
using SafePLC.MVVM.View.DataTreeViewScheme;
using System.Runtime.CompilerServices;
using SafePmt.Model;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.DataView
{
    internal class DataHierarchyViewModel : BindableBase
    {
        private TreeViewPropertiesSheet _sheet;

        public TreeViewPropertiesSheet Sheet
        {
            get { return _sheet; }
            set
            {
                _sheet = value;
                RaisePropertyChanged(nameof(Sheet));
            }
        }

        public DataHierarchyViewModel(IPmtModel pmtModel)
        {
            // A null model gives a null Sheet, which DataHierarchyView then uses as its grid's
            // data context.
            Sheet = pmtModel != null ? new TreeViewPropertiesSheet(pmtModel) : null;
        }
    }
}
