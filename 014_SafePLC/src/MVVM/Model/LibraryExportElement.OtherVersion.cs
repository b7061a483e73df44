/*
 * Library element that produces export model objects. Creating instances clones the library's
 * element data and wraps it in one ExportElementM carrying the library version. A list collects
 * configuration-reading delegates that callers register.
 */
using System.Collections.Generic;
using System.Windows;
using SafePLC.Core;
using SafePLC.MVVM.Model.Document.Export;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    internal class LibraryExportElement : LibraryElement
    {
        public List<GetDataFromConfigurationFunction> GetDataFromConfigurations { get; private set; }

        public LibraryExportElement() 
            : base()
        {
            GetDataFromConfigurations = new List<GetDataFromConfigurationFunction>();
        }

        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, LogicalDeviceVM activeMaster)
        {
            return new ExportElementM(Version, elementData);
        }

        public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, System.Windows.Point insertPoint,
            SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, LogicalDeviceVM activeMaster)
        {
            // Only the cloned element data is used here; the insert point, parents, child category
            // and master are ignored, and the returned list always holds exactly one object.
            var cloneMgr = new CloneMgr(null, true);
            var data = ((ElementData)cloneMgr.Clone(ElementData));

            var newObjM = CreateInstance(null, data, null, null);
            return new List<ObjectM>() { (ObjectM)newObjM };
        }

        public void AddGetDataFromConfigurationFunction(GetDataFromConfigurationFunction function)
        {
            // Null delegates are ignored, so this method never adds a null entry to the list.
            if (function != null)
                GetDataFromConfigurations.Add(function);
        }
    }
}
