/*
 * Library element that creates diagnosis tab models. Each call clones the stored element data
 * through a new clone manager, then builds a DiagnosisTabM from ProtocolXml, used as the protocol
 * file path, and from the element's categories, used as table view categories.
 */
namespace SafePLC.MVVM.Model.Library.LibraryObjects
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Categories;
    using Document;
    using DeviceInterface.Diagnosis;
    using SafePLC.Core;
    using SafePLC.MVVM.ViewModel.Document;

    internal class LibraryDiagnosisTab :
        LibraryElement
    {
        public string ProtocolXml { get; set; }

        public ObjectM CreateInstance()
        {
            var mgr = new CloneMgr(null, true);
            var elementData = (ElementData)mgr.Clone(ElementData);
            return CreateInstance(visualData: null, elementData: elementData, logicalParent: null, activeMaster: null);
        }

        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, LogicalDeviceVM activeMaster)
        {
            if (elementData == null)
                return null;
            // A category that is not a TableViewCategory is kept as a null entry, not dropped.
            var categories = LibraryElementData.Categories.ToDictionary(pair => pair.Key, pair => pair.Value as TableViewCategory);
            return new DiagnosisTabM(ProtocolXml, elementData, categories);
        }

        /// <summary>
        /// All placement and parent arguments are ignored; the result always holds exactly one
        /// instance.
        /// </summary>
        public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, LogicalDeviceVM activeMaster)
        {
            var mgr = new CloneMgr(null, true);
            var elementData = (ElementData)mgr.Clone(ElementData);
            var instance = CreateInstance(visualData: null, elementData: elementData, logicalParent: null, activeMaster: null);
            return new List<ObjectM> { instance };
        }

        public override FrameworkElement GetDescriptionContent()
        {
            return null;
        }

        /// <summary>
        /// Categories added here reach every tab created afterwards.
        /// </summary>
        public void AddCategory(string key, TableViewCategory category)
        {
            LibraryElementData.AddCategory(key, category);
        }
    }
}
