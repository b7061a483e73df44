using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// ViewModel of <see cref="LogicalSDBusGroupM"/>.
    /// </summary>
    internal class LogicalSDBusGroupVM : LogicalItemVM, ISheetOwnerVM
    {
        /// <summary>
        /// The group owns a separate sheet holding its elements. In preview mode it stays null, so
        /// every member checks for null before using it.
        /// </summary>
        readonly SheetVM _sheet;
        
        public LogicalSDBusGroupVM(LogicalSDBusGroupM model,
            Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap,
            bool isPreview) : base(model, modelToViewModelMap, isPreview)
        {
            if (!isPreview)
            {
                // The map is consulted first so that, when a whole tree is built, the sheet view
                // model already created for this sheet model is reused rather than duplicated.
                _sheet = (SheetVM)(
                        modelToViewModelMap != null && modelToViewModelMap.ContainsKey(model.SheetM)
                            ? modelToViewModelMap[model.SheetM]
                            : ObjectVM.CreateInstance(model.SheetM, this, modelToViewModelMap, false));
            }
        }

        #region Public Properties

        public SheetVM Sheet
        {
            get { return _sheet; }
        }

        public override string DefaultNameIDS
        {
            get { return "IDS_SD_Bus_Group"; }
        }

        public LogicalSDBusGroupM ModelAsLogicalSDBusGroupM
        {
            get { return (LogicalSDBusGroupM)Model; }
        }

        public override Type[] SupportedChildTypes
        {
            get
            {
                return new[]
                           {
                               typeof (LogicalElementVM), typeof(LogicalConnectorVM)
                           };
            }
        }

        #endregion Public Properties

        public override void ResolveViewModelReferences(Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
        {
            /* original VM doesn't have parent, so call ResolveViewModelReferences*/
            if (Sheet != null && Sheet.ParentVM == null)
            {
                Sheet.ResolveViewModelReferences(modelToViewModelMap);
            }
            base.ResolveViewModelReferences(modelToViewModelMap);
        }

        public override void OnLoaded()
        {
            /* original VM doesn't have parent, so call OnLoaded*/
            if (Sheet != null && Sheet.ParentVM == null)
            {
                Sheet.OnLoaded();
            }
            base.OnLoaded();
        }

        public override void OnLanguageChanged()
        {
            /* original VM doesn't have parent, so call OnLanguageChanged*/
            if (Sheet != null && Sheet.ParentVM == null)
            {
                Sheet.OnLanguageChanged();
            }
            base.OnLanguageChanged();
        }

        public override ObjectVM GetDescendantByModel(ObjectM model)
        {
            ObjectVM res = base.GetDescendantByModel(model);
            // The sheet's children are not children of the group, so the lookup falls back to the
            // sheet when the group's own subtree has no match.
            if (res == null && Sheet != null)
            {
                res = Sheet.GetDescendantByModel(model);
            }
            return res;
        }
        public void ShowMySheet()
        {
            if (Sheet != null)
            {
                Sheet.BringToView();
            }
        }

        /// <summary>
        /// Updates values of dynamic properties which need to be changed in case that this 'visualCanvasItem' has any next logic element, or in this object model is changed something due to some functionality. 
        /// Typically used to update values of dynamic properties, for example: height, width, locations etc. of logical items based on input and output logic elements.  
        /// </summary>
        /// <param name="withChildrenArrayChildNumberFix">If true, update 'ArrayChildNumber' property of item children based on their Y position. Set this to false if UpdateProperties method is currently being processed for array child item, in other cases set this to true.</param>
        public override void UpdateProperties(bool withChildrenArrayChildNumberFix = false)
        {
            base.UpdateProperties(withChildrenArrayChildNumberFix);
            if (Sheet == null)
            {
                return;
            }
            foreach (ElementObjectVM vis in Sheet.ChildrenVMReadOnly.OfType<ElementObjectVM>())
            {
                vis.UpdateProperties(withChildrenArrayChildNumberFix);
            }
        }

        /// <summary>
        /// Function is called after standard D&amp;D operation (AddChild, AttachChild) has finished.<br/>
        /// In this function ViewModels can update properties due to actions with other properties.
        /// </summary>
        /// <param name="customParams">Custom parameters.</param>
        /// <param name="autoConnectLogConnectors">Indicates whether logic inputs of dropped element should be auto-connected.</param>
        /// <returns>Value indicating whether attach operation in problems section should be marked by green tick.</returns>
        public override bool OnDropped(IDictionary<String, Object> customParams, bool autoConnectLogConnectors)
        {
            base.OnDropped(customParams, autoConnectLogConnectors);
            if (Sheet == null)
            {
                return false;
            }
            foreach (ConnectionManagerVM conn in Sheet.ChildrenVMReadOnly.OfType<ConnectionManagerVM>())
            {
                conn.Synchronize();
            }

            DocumentVM docVM = RootDocument;
            if (docVM != null)
            {
                var buses = docVM.GetSchemeChildByType(SchemeTypeM.SDBusGroups);
                // The sheet is attached to the bus groups scheme only once, and it is activated
                // only when that attach succeeds.
                if (buses != null && !buses.ChildrenVM.Contains(Sheet) && buses.AttachChild(Sheet, false, null, false))
                {
                    Sheet.IsActive = true;
                }
            }

            // A drop changes the number or order of bus elements, so the addresses of all groups
            // on the device are renumbered.
            UpdateDynPropsWithAddresses();

            return true;
        }

        /// <summary>
        /// Called after the object is pasted.
        /// </summary>
        public override void OnPasted()
        {
            base.OnPasted();
            if (Sheet != null)
            {
                foreach (VisualCanvasItemVM visChVM in Sheet.ChildrenVMReadOnly.OfType<VisualCanvasItemVM>())
                {
                    visChVM.OnPasted();
                }
            }
        }

        /// <summary>
        /// The check for the compatibility of child VM with this type of item (e.g. Connector with Element). Function is called in time of D&amp;D.<br/>
        /// It can also check if latest version of source file of child VM is inserted (only when child VM is file).
        /// </summary>
        /// <param name="childVM">The ViewModel which is going to be child of this item.</param>
        /// <returns>Null, if the child VM can be attached as child to this item, or message with cause why not.</returns>
        public override string CheckChildForAttach(ObjectVM childVM)
        {
            string baseRes = base.CheckChildForAttach(childVM);
            if (baseRes != null)
            {
                return baseRes;
            }
            LogicalElementVM elem = childVM as LogicalElementVM;
            if (elem != null)
            {
                if (!elem.IsLogTypeOf("SDBusElement"))
                {
                    // Only elements of the bus element logical type may be attached to a group.
                    return LocalizationMgr.GetStringFormat("IDS_Error_Not_Possible_To_Attach_Child_With_Flag", elem.InstanceLogicalType, Name);
                }
                // At least one visual item must either allow every scheme (null list) or list the
                // bus groups scheme explicitly.
                if (!elem.VisualItemsVM.Any(visCh => (visCh.LibraryDropSchemes == null
                    || visCh.LibraryDropSchemes.Contains(SchemeTypeM.SDBusGroups))))
                {
                    return LocalizationMgr.GetStringFormat("IDS_Error_Is_Not_Possible_To_Attach_To", childVM.Name, Name);
                }
            }
            return null;
        }

        public void OnMovedInParentChildren()
        {
            // The order of groups in the device decides the address ranges, so moving a group
            // renumbers every group.
            UpdateDynPropsWithAddresses();
        }
        #region Protected methods

        protected override void BeforeDelete()
        {
            base.BeforeDelete();
            // The sheet is deleted together with the group, but only when it is attached to a
            // parent.
            if (Sheet != null && Sheet.ParentVM != null)
            {
                Sheet.DoDelete();
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // During undo or redo the sheet's state is restored by the undo history itself, so it
            // is not pushed again from here.
            if (UndoRoot.Current.IsUndoingOrRedoing)
            {
                return;
            }
            if (Sheet != null)
            {
                if (propertyName == "Name")
                {
                    Sheet.OnOwnerNameChanged();
                    return;
                }
                else if (propertyName == "IsSelected" && !IsSelected)
                {
                    Sheet.IsSelected = false;
                }
            }
        }
        protected override void OnChildrenChanged()
        {
            base.OnChildrenChanged();
            UpdateDynPropsWithAddresses();
        }
        #endregion Protected methods

        #region Privates

        /// <summary>
        /// Updates dynamic props of logical items with slave addresses.
        /// </summary>
        private void UpdateDynPropsWithAddresses()
        {
            LogicalDeviceVM device = ParentDeviceVM;
            if (device != null)
            {
                // Addresses run across all groups of the parent device in child order, starting at
                // 1, so a group's numbers continue from the previous group. Example: groups with 2
                // and 3 addressed elements get 1-2 and 3-5.
                int startAddressTotal = 1;
                int elementsCountTotal = 0;
                foreach (LogicalSDBusGroupVM group in device.ChildrenVMReadOnly.OfType<LogicalSDBusGroupVM>())
                {
                    var groupElements = group.ChildrenVMReadOnly.OfType<LogicalItemVM>().Where(item => item.IsLogTypeOf("SDBusElement"));
                    // A group with no bus elements reports 0 as its minimum, and its maximum stays
                    // 0 too. If none of its elements carries a slave address, the minimum is the
                    // next free address and the maximum equals it.
                    int minAddressGroPart = groupElements.Any() ? startAddressTotal : 0;
                    int groMaxAddressCurr = minAddressGroPart;
                    int groElementsCount = 0;
                    foreach (LogicalItemVM elem in groupElements)
                    {
                        if (elem.HasDynamicProperty("IDP_Slave_Address"))
                        {
                            // This records the address about to be assigned, before the
                            // post-increment, so the maximum is the last address actually given
                            // out in this group.
                            groMaxAddressCurr = startAddressTotal;
                            elem["IDP_Slave_Address"] = startAddressTotal++;
                            // The browser name may show the slave address, so it is refreshed
                            // after each assignment.
                            elem.RaisePropertyChangedPublic("BrowserName");
                            ++groElementsCount;
                        }
                    }
                    // The total is only known after every group has been visited, so it is written
                    // in a second pass below.
                    elementsCountTotal += groElementsCount;
                    if (group.HasDynamicProperty("IDP_Element_Addresses_Min"))
                    {
                        group["IDP_Element_Addresses_Min"] = minAddressGroPart;
                    }
                    if (group.HasDynamicProperty("IDP_Element_Addresses_Max"))
                    {
                        group["IDP_Element_Addresses_Max"] = groMaxAddressCurr;
                    }
                    if (group.HasDynamicProperty("IDP_Elements_Count_In_Group"))
                    {
                        group["IDP_Elements_Count_In_Group"] = groElementsCount;
                    }
                }

                // update total count in all groups of device
                foreach (LogicalSDBusGroupVM group in device.ChildrenVMReadOnly.OfType<LogicalSDBusGroupVM>())
                {
                    if (group.HasDynamicProperty("IDP_Elements_Count_Total"))
                    {
                        group["IDP_Elements_Count_Total"] = elementsCountTotal;
                    }
                }
            }
        }

        #endregion Privates
    }
}
