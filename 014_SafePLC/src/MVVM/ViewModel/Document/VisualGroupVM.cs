/*
 * View model for a visual group. When the logical group has a sheet, the object browser shows that
 * sheet in place of the group's normal children. Connectors can be added one at a time with an
 * optional connection type. The context menu puts export entries ahead of the inherited ones, and
 * the logical side is reached by casting the base LogicalElementVM.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core.Commands;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.ContextMenu;
using SafePLC.MVVM.Model;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace SafePLC.MVVM.ViewModel.Document
{
    class VisualGroupVM : VisualItemVM
    {
        public VisualGroupVM(VisualGroupM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview = false)
            : base(model, modelToViewModelMap, isPreview)
        {            
        }

        public override System.ComponentModel.ICollectionView ChildrenForBrowser
        {
            get
            {
                // The sheet is wrapped in a one-item list, so the browser shows that sheet as the
                // group's only child.
                if (LogicalGroupVM != null && LogicalGroupVM.Sheet != null)
                    return CollectionViewSource.GetDefaultView(new List<object> { LogicalGroupVM.Sheet });

                return base.ChildrenForBrowser;
            }
        }

        public LogicalGroupVM LogicalGroupVM
        {
            get
            {
                // Casting through object throws InvalidCastException if the element is non-null
                // but not a LogicalGroupVM.
                return (LogicalGroupVM)(object)LogicalElementVM;
            }
        }

        public VisualConnectorVM AddNewConnector(bool input, string type)
        {
            List<ObjectVM> addedChildren = new List<ObjectVM>();

            if (!AddConnectorsToChildrenArray(ref addedChildren, 1, input))
                return null;

            // Any result other than exactly one added child counts as failure, so callers get null
            // instead of a partial result.
            if (addedChildren.Count != 1)
                return null;

            VisualConnectorVM visualConnector = addedChildren.OfType<VisualConnectorVM>().First();

            // A null or empty type leaves the connector's existing ConnectionType unchanged.
            if (!String.IsNullOrEmpty(type))
                visualConnector.ConnectionType = type;

            return visualConnector;
        }

        protected override IEnumerable<IContextMenuItemVM> GetContextMenu(bool isForBrowser, bool deleteAllSelected)
        {
            // This is an iterator, so items are produced lazily. The two export entries, both
            // passing the logical group's model, and an item built with no arguments come first,
            // followed by every inherited item.
            if (LogicalGroupVM != null)
            {
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Export_To_Folder"), Commands.ExportToFolderCommand)
                { CommandParameter = LogicalGroupVM.Model };

                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Export_To_Library"), Commands.ExportToLibraryCommand)
                { CommandParameter = LogicalGroupVM.Model };

                yield return new ContextMenuItemVM();
            }

            foreach (IContextMenuItemVM contextMenuItem in base.GetContextMenu(isForBrowser, deleteAllSelected))
            {
                yield return contextMenuItem;
            }
        }
    }
}
