/*
 * Library element that builds a diagnosis window model. Each creation clones the element data with
 * a new clone manager and hands it, with this element's children, to DiagnosisM, which makes one
 * tab model for each diagnosis tab or function block diagnosis tab child.
 */
namespace SafePLC.MVVM.Model.Library.LibraryObjects
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Document;
    using DeviceInterface.Diagnosis;
    using SafePLC.Core;
    using SafePLC.MVVM.ViewModel.Document;

    internal class LibraryDiagnosisWindow : LibraryElement
    {
        /// <summary>
        /// Kept on the library object; it is not passed to the created model here.
        /// </summary>
        public int RefreshInterval { get; set; }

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
            // Child order sets the tab order in the resulting window.
            var instance = new DiagnosisM(
                elementData,
                Children.ToArray());
            return instance;
        }

        /// <summary>
        /// Returns a single-item list whatever the insert point and parent arguments are.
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
    }
}
