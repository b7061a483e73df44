/*
 * Library object that produces function block diagnosis tabs. Every creation path ends in the
 * protected CreateInstance, which ignores its arguments and returns a new FunctionBlockM built
 * without arguments. DiagnosisM calls the public CreateInstance when it builds a window's tabs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AlneZo;
using SafePLC.MVVM.Model.DeviceInterface.Diagnosis;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model.Library.LibraryObjects
{
    class LibraryFunctionBlockDiagnosisTab : LibraryObject
    {
        #region Public Methods..................................................

        public ObjectM CreateInstance() 
        {
            // All arguments are null, since the override below does not read them.
            return CreateInstance(null, null, null, null);
        }

        #endregion Public Methods

        #region Overrides.........................................

        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, LogicalDeviceVM activeMaster)
        {
            FunctionBlockM element = new FunctionBlockM();
            return element;
        }

        /// <summary>
        /// This creates a function block diagnosis tab object
        /// </summary>
        public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, LogicalDeviceVM activeMaster)
        {
            // The insert point, parents and preview are ignored; each call returns a one-item list
            // with a fresh block.
            ObjectM o = CreateInstance(null, null, null, null);
            
            List<ObjectM> created = new List<ObjectM>() { o };
            return created;
        }

        public override FrameworkElement GetDescriptionContent()
        {
            // This is only called when loading it from the library.
            // Just don't show a preview while hovering over it
            return null;
        }

        #endregion // Overrides
    }
}
