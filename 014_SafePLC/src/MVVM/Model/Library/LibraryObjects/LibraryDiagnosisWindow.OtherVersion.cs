/*
 * Library element for a diagnosis window that produces a DiagnosisM whose tabs come from this
 * element's children. The parameterless CreateInstance and CreateInstances both clone the element
 * data through a new clone manager before building the model. The window model in turn asks each
 * diagnosis tab child to create its own tab model.
 */
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.Model.Document.Base;
using SafePLC.MVVM.Model.Document.Export;
using SafePLC.Core;
using System.Windows;
using SafePLC.MVVM.Model.Document.Properties;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.Core.Configuration;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.DFL;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.Languages;
using SafePLC.MVVM.Model.Settings;
using SafePLC.MVVM.Model.DeviceInterface.Diagnosis;

namespace SafePLC.MVVM.Model.Library.LibraryObjects
{
    /// <summary>
    /// Library object describing a diagnosis window and its tabs.
    /// </summary>
    class LibraryDiagnosisWindow : LibraryElement
    {
        #region Refresh Interval

        /// <summary>
        /// Stored on the library object only; nothing here passes it into the created window model.
        /// </summary>
        public int RefreshInterval
        {
            get;
            set;
        }

        #endregion

        #region Public Methods

        public ObjectM CreateInstance()
        {
            CloneMgr mgr = new CloneMgr();
            ElementData diagElementData = (ElementData)mgr.Clone(ElementData);
            return CreateInstance(null, diagElementData, null, null);
        }

        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, SafePLC.MVVM.ViewModel.Document.LogicalDeviceVM activeMaster)
        {
            if (elementData == null) return null;
            // Children are passed in their current order, which becomes the tab order; DiagnosisM
            // ignores children of other types.
            DiagnosisM elementObject = new DiagnosisM(elementData, Children.ToArray());
            return elementObject;
        }

        /// <summary>
        /// This creates the LibrayDiagnosisWindowObject instance.
        /// </summary>
        public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint, 
                        SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, SafePLC.MVVM.ViewModel.Document.LogicalDeviceVM activeMaster)
        {
            // The placement, preview and parent arguments are unused; each call returns one window
            // instance.
            CloneMgr mgr = new CloneMgr();
            ElementData diagElementData = (ElementData)mgr.Clone(ElementData);
            ObjectM o = CreateInstance(null, diagElementData, null, null);
            
            List<ObjectM> created = new List<ObjectM>() { o };
            return created;
        }

        public override FrameworkElement GetDescriptionContent()
        {
            // This is only called when loading it from the library.
            // Just don't show a preview while hovering over it
            return null;
        }

        #endregion
    }
}
