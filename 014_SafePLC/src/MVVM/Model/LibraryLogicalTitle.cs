/*
 * Library logical element that builds each instance as a LogicalTitleM from only its version and
 * element data.
 */
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    class LibraryLogicalTitle : LibraryLogicalElement
    {
        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, LogicalDeviceVM activeMaster)
        {
            return new LogicalTitleM(Version, elementData);
        }
    }
}
