/*
 * Library object for a function block diagnosis tab that stores its constructor value in
 * SarcOffset and passes it to each new FunctionBlockM. DiagnosisM uses the public CreateInstance
 * when building a window's tabs.
 */
namespace SafePLC.MVVM.Model.Library.LibraryObjects
{
    using System.Collections.Generic;
    using System.Windows;
    using Document;
    using DeviceInterface.Diagnosis;
    using SafePLC.MVVM.ViewModel.Document;

    internal class LibraryFunctionBlockDiagnosisTab : LibraryObject
    {
        public LibraryFunctionBlockDiagnosisTab(int _SO)
        {
            SarcOffset = _SO;
        }

        /// <summary>
        /// Public and writable, so a change affects only blocks created afterwards.
        /// </summary>
        public int SarcOffset;

        public ObjectM CreateInstance()
        {
            return CreateInstance(visualData: null, elementData: null, logicalParent: null, activeMaster: null);
        }

        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, LogicalDeviceVM activeMaster)
        {
            return new FunctionBlockM(SarcOffset);
        }

        /// <summary>
        /// All arguments are ignored; the list always holds one new block.
        /// </summary>
        public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, LogicalDeviceVM activeMaster)
        {
            var instance = CreateInstance(visualData: null, elementData: null, logicalParent: null, activeMaster: null);
            return new List<ObjectM> { instance };
        }

        public override FrameworkElement GetDescriptionContent()
        {
            return null;
        }
    }
}
