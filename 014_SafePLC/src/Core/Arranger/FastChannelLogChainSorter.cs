using System.Collections.Generic;
using System.Linq;

using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Arranger {

  /// <summary> LogChainSorter for Fast Channel </summary> 
  class FastChannelLogChainSorter : LogChainSorter {
    /// <summary> Constructor </summary>
    /// <param name="sheet">IDE sheet</param>
    public FastChannelLogChainSorter(SheetVM sheet) : base(sheet) { }

    /// <summary> Sort devices. </summary> 
    /// <returns>true => success, false => failure.</returns> 
    public override bool Sort() {
      // collect all device logics
      List<VisualItemVM> devices = _sheet.GetAllDescendantsAs<VisualItemVM>()
          .Where(obj => obj.LibraryId != "IDE_ConnectionEnd" && !(obj is VisualTitleItemVM))
          .ToList();

      // If there are no devices, nothing is sorted and the method reports failure.
      if (devices.Count == 0) return false;

      // sort by position on the sheet
      devices.Sort((item1, item2) => {
        double top1 = item1.AbsTop.FloorToSquareSize();
        double top2 = item2.AbsTop.FloorToSquareSize();
        int compare = top1.CompareTo(top2);
        if (compare != 0) return compare;
        return item1.AbsLeft.CompareTo(item2.AbsLeft);
      });

      // get ide object
      ObjectVM objVM = (ObjectVM)_sheet.Owner;

      // collect sorted elements
      List<LogicalElementVM> elements = devices.Select(obj => obj.LogicalElementVM).ToList();

      // process
      return DeviceRestructure.SortLogElements(objVM, elements);
    }
  }
}
