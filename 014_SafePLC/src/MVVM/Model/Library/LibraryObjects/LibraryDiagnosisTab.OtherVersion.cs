/*
 * Library element for a diagnosis tab that turns its element data into a DiagnosisTabM. The
 * parameterless CreateInstance and CreateInstances both clone the stored element data through a
 * fresh clone manager, so each created tab owns separate data. They then pass ProtocolXml, as the
 * protocol file path, and the table view categories into the new model.
 */
using System;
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
using SafePLC.MVVM.Model.Library.Categories;

namespace SafePLC.MVVM.Model.Library.LibraryObjects
{
    /// <summary>
    /// Library object describing a diagnosis tab.
    /// </summary>
    class LibraryDiagnosisTab : LibraryElement
    {
        #region Properties

        /// <summary>
        /// Passed to DiagnosisTabM as the protocol file path it loads.
        /// </summary>
        public String ProtocolXml
        {
            get;
            set;
        }

        #endregion

        #region Public Methods

        public ObjectM CreateInstance()
        {
            CloneMgr mgr = new CloneMgr();
            ElementData tabElementData = (ElementData)mgr.Clone(ElementData);
            return CreateInstance(null, tabElementData, null, null);
        }

        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, SafePLC.MVVM.ViewModel.Document.LogicalDeviceVM activeMaster)
        {
            if (elementData == null) return null;

            // Each category becomes an entry; one that is not a TableViewCategory is kept with a
            // null value rather than skipped.
            Dictionary<String, TableViewCategory> tableViewCategories = LibraryElementData.Categories.ToDictionary(pair => pair.Key, pair => (pair.Value as TableViewCategory));

            DiagnosisTabM tabObject = new DiagnosisTabM(ProtocolXml, elementData, tableViewCategories);
            return tabObject;
        }

        /// <summary>
        /// This creates the LibraryDiagnosisTabobject instance.
        /// </summary>
        public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint,
                        SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, SafePLC.MVVM.ViewModel.Document.LogicalDeviceVM activeMaster)
        {
            // Ignores the insert point, the parents and the other arguments, and always returns a
            // one-item list.
            CloneMgr mgr = new CloneMgr();
            ElementData tabElementData = (ElementData)mgr.Clone(ElementData);
            ObjectM o = CreateInstance(null, tabElementData, null, null);
            
            List<ObjectM> created = new List<ObjectM>() { o };
            return created;
        }

        public override FrameworkElement GetDescriptionContent()
        {
            // This is only called when loading it from the library.
            // Just don't show a preview while hovering over it
            return null;
        }

        /// <summary>
        /// Stores the category under the key in the library element data, from where CreateInstance
        /// later hands it to each new tab.
        /// </summary>
        public void AddCategory(String key, TableViewCategory category) 
        {
            LibraryElementData.AddCategory(key, category);
        }

        #endregion
    }
}
