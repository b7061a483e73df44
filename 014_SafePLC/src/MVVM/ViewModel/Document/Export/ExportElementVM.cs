/*
 * Wraps an export element model for the export browser and for export. The element's library
 * definition supplies its icon, default name, export table and active-users property ids. The
 * definition also supplies the functions that read data from a configuration or write the element
 * to PeXml, and each function's inputs are filled from this element through PropertyEvaluator
 * before it runs. A configuration cache on the model lets such functions store values that later
 * property-path lookups return ahead of normal properties. Changing an active-users property or
 * the children triggers an active-user refresh across the whole export tree.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using SafePLC.MVVM.ViewModel.Browser;
using System.Xml;
using SafePLC.Core;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document.Export;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model.Library.Export;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Configuration;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.ViewModel.Document.Export
{
    internal class ExportElementVM : ElementObjectVM, IBrowserExportItemVM
    {
        public ExportElementVM(ExportElementM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview)
            : base(model, modelToViewModelMap, isPreview)
        {
        }

        #region Helper Properties

        public ExportElementM ModelAsExportElementM
        {
            // This is null when Model is not an ExportElementM.
            get { return Model as ExportElementM; }
        }
        #endregion

        #region IBrowserObjectVM

        public override ImageSource Icon
        {
            // Returns no icon when the model has no definition.
            get { return ModelAsExportElementM.GetDefinition() == null ? null : ModelAsExportElementM.GetDefinition().GetIcon(); }
        }

        public override double IconSize { get { return 16; } }

        public string BrowserFolderPath
        {
            get
            {
                // Folder nodes compare this value with their ChildrenFilter. It is null when the
                // property is absent or its value is not a string.
                if (HasDynamicProperty("IDP_BrowserFolder"))
                    return this["IDP_BrowserFolder"] as string;
                return null;
            }
        }
        #endregion

        public override string DefaultNameIDS
        {
            get
            {
                // An IDP_Name dynamic property overrides the definition's display name, and with
                // neither available the literal "NULL" is returned.
                if (HasDynamicProperty("IDP_Name"))
                    return this["IDP_Name"] as string;

                var definition = ModelAsExportElementM.GetDefinition();
                return definition == null ? "NULL" : definition.DisplayName;
            }
        }

        public override bool IsDocSelSetFriendly { get { return true; } }

        #region Active Users

        public int CheckmarkIconSize { get { return 16; } }

        private IEnumerable<string> _allActiveUsersPropertyids;
        /// <summary>
        /// Computed on first use and cached for the instance's lifetime, including the empty result
        /// when the definition is not a LibraryExportElement.
        /// </summary>
        private IEnumerable<string> AllActiveUsersPropertyIds
        {
            get
            {
                if (_allActiveUsersPropertyids == null)
                {
                    var libraryExportElement = ModelAsExportElementM.GetDefinition() as LibraryExportElement;
                    _allActiveUsersPropertyids = libraryExportElement == null ? Enumerable.Empty<string>() : libraryExportElement.Table.GetActiveUsersPropertyIds();
                }

                return _allActiveUsersPropertyids;
            }
        }

        private bool _isAnyUserActiveForAnyProperty;
        public bool IsAnyUserActiveForAnyProperty
        {
            get
            {
                return _isAnyUserActiveForAnyProperty;
            }
            set
            {
                if (_isAnyUserActiveForAnyProperty == value)
                    return;

                Undo.OnChangingField(this, "_isAnyUserActiveForAnyProperty", _isAnyUserActiveForAnyProperty, value, true);
                _isAnyUserActiveForAnyProperty = value;
                RaisePropertyChanged("IsAnyUserActiveForAnyProperty");
            }
        }
        #endregion

        /// <summary>
        /// Errors are appended to the caller's error string. It returns false when there is no
        /// library export element and true when there are no functions. Each function that accepts
        /// configurationName has its inputs filled from this element and then runs, and the first
        /// one that leaves error non-empty logs it and stops the loop, so later functions do not
        /// run.
        /// </summary>
        public bool GetDataFromConfiguration(LogicalDeviceVM masterDevice, string configurationName, byte[] configurationData, ConfigurationMapping mapping, ref string error)
        {
            // look up library element for the element union, otherwise it is device-specific and will not work
            var libraryExportElement = ModelAsExportElementM.GetDefinition() as LibraryExportElement;
            if (libraryExportElement == null)
            {
                error += "Cannot obtain LibraryExportElement from library.";
                return false;
            }

            var getDataFromConfigurationFunctions = libraryExportElement.GetDataFromConfigurations;
            if (!getDataFromConfigurationFunctions.Any())
                return true;

            foreach (var getDataFunction in getDataFromConfigurationFunctions)
            {
                if (getDataFunction != null && getDataFunction.CanBeCalledForConfiguration(configurationName))
                {
                    string perr = null;

                    // get proper group cell values from the current element group
                    PropertyEvaluator.FillInputsForGlobalFunction(this, getDataFunction, ref perr);

                    getDataFunction.GetDataFromConfiguration(masterDevice, configurationData, mapping, ref error);
                    if (!string.IsNullOrEmpty(error))
                    {
                        SafePlcApi.Current.Log.AddError(error, false);
                        return false; // exit export
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Logs an error and returns null when the definition is not a LibraryExportElement.
        /// </summary>
        public ExportTable GetExportTable()
        {
            var libraryExportElement = ModelAsExportElementM.GetDefinition() as LibraryExportElement;
            if (libraryExportElement == null)
            {
                SafePlcApi.Current.Log.AddError("Cannot obtain LibraryExportElement from library.");
                return null;
            }

            return libraryExportElement.Table;
        }

        /// <summary>
        /// Picks every definition property whose key ends with "_Active_Users". The definition is
        /// cast directly, so it must be a LibraryElement.
        /// </summary>
        public IEnumerable<BaseProperty> GetActiveUsersDynProperties()
        {
            const string postfix = "_Active_Users";
            return ((LibraryElement)ModelAsExportElementM.GetDefinition()).ElementData.Properties.Where(p => p.Key.EndsWith(postfix)).Select(p => p.Value);
        }

        // This mechanism is used for dynamic properties created in export functions and which are accessed from global functions as groups.
        public void SetConfigurationCache(string part, object value)
        {
            ModelAsExportElementM.ConfigurationCache[part] = value;
        }

        // This mechanism is used for dynamic properties created in export functions and which are accessed from global functions as groups.
        public override object GetValueFromPropertyPath(string path, out ElementObjectVM owner, out string dynamicPropertyName, bool showAssert)
        {
            // The cache is checked first, so a cached path shadows a real property with the same
            // path. Owner and dynamic property name then come back null.
            if (ModelAsExportElementM.ConfigurationCache.ContainsKey(path))
            {
                owner = null;
                dynamicPropertyName = null;
                return ModelAsExportElementM.ConfigurationCache[path];
            }

            return base.GetValueFromPropertyPath(path, out owner, out dynamicPropertyName, showAssert);
        }

        /// <summary>
        /// Follows the same pattern as GetDataFromConfiguration. When the definition has no writer
        /// function, nothing is written and true is returned, and an error from the writer is
        /// logged and returns false.
        /// </summary>
        public bool WriteToPeXml(LogicalDeviceVM masterDevice, XmlDocument doc, XmlElement parent, ref string error)
        {
            // export element data from properties
            // look up library element for the element union, otherwise it is device-specific and will not work
            var libraryExportElement = ModelAsExportElementM.GetDefinition() as LibraryExportElement;
            if (libraryExportElement == null)
            {
                error += "Cannot obtain LibraryExportElement from library.";
                return false;
            }

            // only export element value to xml if the function is not null
            if (libraryExportElement.WriteExportElementToPeXml == null)
                return true;

            // if the function is present, we need to fill inputs
            string perr = null;

            // get proper group cell values from the current element group
            PropertyEvaluator.FillInputsForGlobalFunction(this, libraryExportElement.WriteExportElementToPeXml, ref perr);

            libraryExportElement.WriteExportElementToPeXml.WriteExportElementToPeXml(masterDevice, doc, parent, ref error);
            if (!string.IsNullOrEmpty(error))
            {
                SafePlcApi.Current.Log.AddError(error, false);
                return false; // exit export
            }
            return true;
        }

        /// <summary>
        /// After the element's own grid update, the shared document grid is refreshed as well, but
        /// only while this element is selected.
        /// </summary>
        public override void UpdateMyPropertyGrid()
        {
            base.UpdateMyPropertyGrid();

            // when dependency property changed, ie. I am still selected, update the PropertyGrid
            if (IsSelected)
            {
                // update grid
                var docVm = RootDocument;
                if (docVm != null)
                    docVm.UpdatePropertyGrid();
            }
        }

        #region Browser

        /// <summary>
        /// The element's own flag is set by the first active-users property holding a non-empty
        /// string. The children loop does not break, so every child is refreshed; for example, no
        /// own active users plus one active child still gives true.
        /// </summary>
        public bool RefreshIsAnyUserActiveForAnyPropertyOnSelfAndChildren()
        {
            bool isAnyUserActiveForAnyProperty = false;

            // check for active properties
            foreach (var idp in AllActiveUsersPropertyIds)
            {
                if (!string.IsNullOrEmpty(this[idp] as string))
                {
                    isAnyUserActiveForAnyProperty = true;
                    break;
                }
            }

            // check for active children
            bool isTableInChildrenHierarchyWithActiveGroups = false;
            foreach (var child in ChildrenForBrowser.OfType<IBrowserExportItemVM>())
            {
                if (child.RefreshIsAnyUserActiveForAnyPropertyOnSelfAndChildren())
                    isTableInChildrenHierarchyWithActiveGroups = true;
            }

            return IsAnyUserActiveForAnyProperty = isAnyUserActiveForAnyProperty || isTableInChildrenHierarchyWithActiveGroups;
        }

        public void RefreshIsAnyUserActiveForAnyPropertyOnWholeTree()
        {
            // Uses the nearest ExportTreeVM ancestor and does nothing when there is none.
            var exportTreeVM = GetFirstAncestorAs<ExportTreeVM>();
            if (exportTreeVM != null)
                exportTreeVM.RefreshIsAnyUserActiveForAnyPropertyOnWholeTree();
        }

        protected override void OnDynamicPropertyChanged(string propertyName)
        {
            base.OnDynamicPropertyChanged(propertyName);
            // Only changes to active-users properties start the costly whole-tree refresh; other
            // properties get only the base handling.
            if (AllActiveUsersPropertyIds.Any(id => id == propertyName))
                RefreshIsAnyUserActiveForAnyPropertyOnWholeTree();
        }
        #endregion

        protected override void OnChildrenChanged()
        {
            // Adding or removing children can change the aggregated flag, so the tree is refreshed
            // after the base handling.
            base.OnChildrenChanged();
            RefreshIsAnyUserActiveForAnyPropertyOnWholeTree();
        }
    }
}
