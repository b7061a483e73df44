using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Export;
using SafePLC.MVVM.ViewModel.Library;

using SafePLC.MVVM.View;

using SafePLC.MVVM.Model.Document.Export;
using SafePLC.MVVM.Model.Library.Export;
using SafePLC.MVVM.Model;

using SafePLC.MVVM.Model.Document;
using System.Xml;


namespace SafePLC.MVVM.Model
{
	/// <summary>
    /// Class represents for each LibraryExportItem defined in Xml configuration the method
    /// which should be called during Export operation and conditional Editor operators.
    /// </summary>
    class LibraryExportElement : LibraryElement
    {
        /// <summary>
        /// Delegates of methods for initializing data using Configuration information.
        /// One method is defined for every function in configuration Xml file.
        /// </summary>
        public List<GetDataFromConfigurationFunction> GetDataFromConfigurations { get; private set; }

        /// <summary>
        /// Delegate of method for transforming data table to XML for Export computer
        /// </summary>
        public WriteExportElementToPeXmlFunction WriteExportElementToPeXml { get; set; }

        /// <summary>
        /// Data table defined for this Export Element.
        /// </summary>
        public ExportTable Table { get; set; }

        /// <summary>
        /// Creates new instance of LibraryExportElement class.
        /// </summary>
        public LibraryExportElement()
        {
            GetDataFromConfigurations = new List<GetDataFromConfigurationFunction>();
        }

        /// <summary>
        /// Visual data, parent and master are ignored; only version and element data define the
        /// export element.
        /// </summary>
        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, LogicalDeviceVM activeMaster)
        {
            return new ExportElementM(this.Version, elementData);
        }

        /// <summary>
        /// Creates instances of this object.
        /// </summary>
        /// <param name="library">Library document.</param>
        /// <param name="insertPoint">The point where to insert the instance.</param>
        /// <param name="requestTo">The drag/drop operation target - whether the action was initiated from HSP or PLC cell editor</param>
        /// <param name="preview">Specifies whether to create instances only for preview. Undo/redo and events shouldn't be initialized if set to true.</param>
        /// <param name="logicalParent">Parent on logical tree</param>
        /// <param name="visualParent">Parent on visual tree</param>
        /// <param name="activeMaster">Specifies the master whose logical gate has joined to the hierarchy of created objects.</param>
        /// <returns>List of visual objects created</returns>
        public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, LogicalDeviceVM activeMaster)
        {
            // Always returns one element built from a deep clone of the library element data, so
            // instances never share data with the library. Insert point, preview, parents and
            // child category are ignored.
            List<ObjectM> retList;
            // The clone manager is created fresh for each call, so nothing is mapped across calls.
            CloneMgr clone = new CloneMgr(null, true);
            ElementData libraryElementData = (ElementData)clone.Clone(this.ElementData);
            var obj = CreateInstance(null, libraryElementData, null, null);
            retList = new List<ObjectM> { obj };
            return retList;
        }

        /// <summary>
        /// Adds the GetDataFromConfigurationFunction method delegate into the container. The method
        /// will then be called to initialize some instance data from configuration.
        /// </summary>
        /// <param name="function">Delegate which is called to initialize some instance data</param>
        public void AddGetDataFromConfigurationFunction(GetDataFromConfigurationFunction function)
        {
            // Null delegates are ignored, so every stored function can be invoked without a null
            // check.
            if(function != null)
            {
                GetDataFromConfigurations.Add(function);
            }
        }
    }
}
