/*
 * Provides the base view model for items placed directly on a sheet canvas, which act as the root
 * that child elements reach through MyCanvasItemVM. It reads the schemes an item may be dropped on
 * from its library definition, and keeps an enable flag the view can bind to. It scrolls its
 * parent sheet to the item on request. It builds a context menu whose entries depend on the kind
 * of logical element behind the item, the device type and the target scheme, then appends the base
 * entries. After a paste, child and connector positions are refreshed; the drop hook is left empty
 * for subclasses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.ContextMenu;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// an object which is placed on the canvas
    /// </summary>
    abstract class VisualCanvasItemVM : VisualElementVM, IPastableVM
    {
        /// <summary>
        /// Starts true, so every item is enabled until a caller clears it through IsEnabled.
        /// </summary>
        private bool _isEnabled = true;

        protected VisualCanvasItemVM(VisualElementM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview=false)
            : base(model, modelToViewModelMap, isPreview)
        {
            // Every canvas item allows renaming unless a subclass changes it later.
            IsRenamingAllowed = true;
        }

        public VisualCanvasItemM ModelAsVisualCanvasItemM
        {
            // Uses a soft cast, so this returns null rather than throwing when the model is not a
            // VisualCanvasItemM.
            get { return Model as VisualCanvasItemM; }
        }

        public override string KeyToDragDataTemplate
        {
            get
            {
                return "DragTemplateVisuaItemVM";
            }
        }

        /// <summary>
        /// the elements in the library can define on which scheme they are supported
        /// </summary>
        public SchemeTypeM[] LibraryDropSchemes
        {
            get
            {
                // This is null when there is no definition or the definition is not a
                // LibraryElement; the property then returns null, not an empty array.
                LibraryElement definition = ModelAsElementObjectM.GetDefinition() as LibraryElement;
                if (definition != null)
                {
                    return definition.DropSchemes;
                }

                return null;
            }
        }

        /// <summary>
        /// when the visual item does not have the scheme in the LibraryDropSchemes, we can indicate that with this flag 
        /// (it is a lighter solution then remodel and create VMs again)
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set 
            { 
                // The value is stored and the change raised even when the new value equals the old
                // one.
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public override VisualCanvasItemVM MyCanvasItemVM
        {
            get
            {
                // A canvas item is its own canvas root; child items walk up their parents until
                // they reach this override.
                return this;
            }
        }

        public virtual void OnDropped()
        {
            //can be overwrote
        }

        /// <summary>
        /// invoked from ViewModel when user pasted this object (after its model was added to the document model)
        /// </summary>
        public virtual void OnPasted()
        {
            // Child and connector positions are refreshed once the pasted model is already part of
            // the document model.
            UpdateChildrenAndConnectorPositions(true);
        }

        public override void BringToView()
        {
            // Nothing happens when the item has no parent sheet or the sheet has no canvas.
            SheetVM parentSheet = ParentSheetVM;

            if (parentSheet != null)
            {
                // The sheet is brought into view before the canvas scrolls, so the scroll acts on
                // the visible sheet.
                parentSheet.BringToView();
                ICanvas canvas = parentSheet.MyCanvas;
                if (canvas != null)
                {
                    // Scrolls to the expanded bounding box; the second argument is true only for
                    // VisualItemVM instances whose device is a master or complex device.
                    canvas.ScrollToItem(BoundingBoxExpanded, this is VisualItemVM && IsMasterOrComplexDev);
                }
            }        
        }

        protected override IEnumerable<IContextMenuItemVM> GetContextMenu(bool isForBrowser, bool deleteAllSelected)
        {
            // Copy, cut and move-to-sheet are offered only for logical items, logical devices or
            // text items.
            if (LogicalElementVM is LogicalItemVM || LogicalElementVM is LogicalDeviceVM || this is VisualTextItemVM)
            {
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Copy", true), Commands.CopyCommand, Branding.Icon_Copy_16);

                //cut command
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Cut", true), Commands.CutCommand, Branding.Icon_Cut_16);

                //move items to sheet command
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_MoveToSheet", true), Commands.MoveItemToSheetCommand);

                // The parameterless entry closes the clipboard group.
                yield return new ContextMenuItemVM();
            }

            ILockableObjectVM lockableObject = LogicalElementVM as ILockableObjectVM;
            // Locking entries appear only when the element supports locking for this instance, and
            // only the entry that matches the current lock state is shown.
            if (lockableObject != null && lockableObject.IsSupportedLockingForInstance)
            {
                if (lockableObject.IsLocked)
                {
                    yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Unlock", true), Commands.UnlockObjectVMCommand) { CommandParameter = lockableObject };
                }
                else
                {
                    yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Lock", true), Commands.LockObjectVMCommand) { CommandParameter = lockableObject };
                }
            }

            LogicalDeviceVM device = LogicalElementVM as LogicalDeviceVM;
            // All device entries, including replace and restructure, are skipped for dummy
            // devices.
            if (device != null && !device.IsDummyDevice)
            {
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Replace_Device", true), Commands.ReplaceDeviceCommand) { CommandParameter = device };

                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Home_Restructure", true), Commands.DeviceRestructureCommand);

                // Only complex devices can be exported to the library, and the export gets the
                // device model rather than its view model.
                if (device.DevType == LogicalDeviceTypeM.Complex)
                {
                    yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Export_To_Library", true), Commands.ExportToLibraryCommand) { CommandParameter = device.ModelAsLogicalDeviceM };                
                }

                if (device.DevType == LogicalDeviceTypeM.Master)
                {
                    yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Device_Interface", true), Commands.DeviceInterfaceOpenForDeviceCommand) { CommandParameter = device };

                    yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Show_Device_Properties", true), Commands.ShowDevicePropertiesCommand) { CommandParameter = device };

                    DocumentVM document = device.RootDocument;
                    if (document != null)
                    {
                        // The SMMC master entry needs both global network mode on the document and
                        // the MasterToMaster network kind enabled on the device.
                        if (document.IsGlobalNetworkMode && device.IsNetworkEnabled(NetworkVM.NetworkKind_MasterToMaster))
                        {
                            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Set_As_SMMC_Master", true), Commands.SetAsSMMCMasterCommand) { CommandParameter = device };
                        }
                    }
                }

                yield return new ContextMenuItemVM();
            }

            // Grouping from a selection is offered only on the Functional, FastChannel and Groups
            // schemes.
            if (TargetScheme == SchemeTypeM.Functional || TargetScheme == SchemeTypeM.FastChannel || TargetScheme == SchemeTypeM.Groups)
            {
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Create_Group_From_Selection", true), Commands.CreateGroupFromSelectionCommand);
            }

            // Base entries come last, so the entries built here appear above them in the menu.
            foreach (var contextMenuItemVM in base.GetContextMenu(isForBrowser, deleteAllSelected))
            {
                yield return contextMenuItemVM;
            }
        }
    }
}
