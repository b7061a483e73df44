/*
 * Lets the user export a property of an element to one of the logical elements above it by adding
 * a property reference there. The command parameter is a pair of the property-grid item and the
 * property name, and CanExecute and OnExecute both unpack it through the same helper and collect
 * the same chain of logical ancestors. OnExecute turns that chain into a single-path nested tree
 * for a selection dialog. Ancestors that already reference the property are shown but cannot be
 * chosen, and the reference is added to whichever ancestor the user picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace SafePLC.Core.Commands
{
    internal class ExportPropertyCommand : UndoBaseCommand
    {
        #region constructors

        public ExportPropertyCommand()
            : base("IDS_Undo_Export_Property")
        {
        }

        #endregion

        #region overrides

        public override bool CanExecute(object parameter)
        {
            ElementObjectVM propOwner;
            string propName;
            if (!GetPropertyOwnerAndNameFromParam(parameter, out propOwner, out propName))
            {
                return false;
            }
            var logicalParents = GetLogicalParentsBranch(propOwner);
            // The command is disabled when the element has no logical ancestor to export to or
            // when its properties cannot be changed.
            return logicalParents.Any() && propOwner.CanChangeMyProperties && base.CanExecute(parameter);
        }

        protected override bool OnExecute(object parameter)
        {
            ElementObjectVM propOwner;
            string propName;
            if (!GetPropertyOwnerAndNameFromParam(parameter, out propOwner, out propName))
            {
                return false;
            }
            if (!propOwner.HasProperty(propName))
            {
                return false;
            }
            // get the dialog showing all logical parents
            var logicalParents = GetLogicalParentsBranch(propOwner);
            if (!logicalParents.Any())
            {
                return false; // quick exit
            }
            // The ancestor list runs from nearest to farthest, and each new item wraps the
            // previous one as its only child, so the farthest ancestor becomes the root. For
            // parents [A, B, C] with A nearest, the tree is C > B > A.
            SimpleTreeDialogItem root = null;
            // create the dialog structure
            foreach (var logicalParent in logicalParents)
            {
                // An ancestor that already references this property stays visible for context.
                // CanBeChosen is false, and its name suffix and tooltip say why.
                var propRefExists = logicalParent.HasPropertyReference(propOwner, propName);
                var child = new SimpleTreeDialogItem
                {
                    Data = logicalParent,
                    Name = propRefExists ? logicalParent.Name + " - " + LocalizationMgr.GetString("IDS_Already_Exists") : logicalParent.Name,
                    Icon = logicalParent.Icon,
                    CanBeChosen = !propRefExists,
                    Tooltip = propRefExists ? LocalizationMgr.GetString("IDS_Exported_Property_Is_There") : null
                };
                if (root != null)
                {
                    child.Children = new List<SimpleTreeDialogItem> {root};
                }
                root = child;
            }
            var res = SafePlcApi.Current.SimpleDialogProvider.ShowTreeView("IDS_Export_Property", "IDS_Select_Item_For_Property_Export", new[] { root }, null, "SimpleDialogTreeViewItemTemplate") as SimpleTreeDialogItem;
            // A null result covers both a cancelled dialog and a returned object that is not a
            // SimpleTreeDialogItem.
            if (res == null)
            {
                return false;
            }
            // create property reference
            var target = res.Data as ElementObjectVM;
            if (target == null)
            {
                return false;
            }
            // A false result from AddPropertyReference is reported to the user with the same
            // already-exists message used in the tree.
            if (!target.AddPropertyReference(propOwner, propName))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Exported_Property_Is_There", "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        #endregion

        #region helpers

        /// <summary>
        /// Both out values start as null. The method returns true only for a
        /// Tuple&lt;IPropertyGridItem, string&gt; whose item instance is an ElementObjectVM and
        /// whose name is non-empty, so callers should trust the outputs only on true.
        /// </summary>
        private static bool GetPropertyOwnerAndNameFromParam(object parameter, out ElementObjectVM propOwner, out string propName)
        {
            propName = null;
            propOwner = null;
            var itemInfoTuple = parameter as Tuple<IPropertyGridItem, string>;
            if (itemInfoTuple == null)
            {
                return false;
            }
            propOwner = itemInfoTuple.Item1.Instance as ElementObjectVM;
            if (propOwner == null)
            {
                return false;
            }
            propName = itemInfoTuple.Item2;
            if (string.IsNullOrEmpty(propName))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the nearest logical ancestor by trying three sources in turn: the element's own
        /// ancestors, then the ancestors of the logical element behind a visual item, then the
        /// logical owner of the sheet the element sits on. From that ancestor it walks upward,
        /// appending every further LogicalElementVM ancestor, so index 0 is the nearest. An empty
        /// list means there is nothing to export to.
        /// </summary>
        private static IList<LogicalElementVM> GetLogicalParentsBranch(ElementObjectVM obj)
        {
            var logicalParents = new List<LogicalElementVM>();
            var logicalParent = obj.GetFirstAncestorAs<LogicalElementVM>();
            if (logicalParent == null)
            {
                var visualObj = obj as VisualItemVM;
                if (visualObj != null && visualObj.LogicalElementVM != null)
                {
                    logicalParent = visualObj.LogicalElementVM.GetFirstAncestorAs<LogicalElementVM>();
                }
                if (logicalParent == null)
                {
                    var sheet = obj.GetFirstAncestorAs<SheetVM>();
                    if (sheet != null && sheet.Owner is LogicalElementVM)
                    {
                        logicalParent = (LogicalElementVM)sheet.Owner;
                    }
                }
            }
            if (logicalParent != null)
            {
                logicalParents.Add(logicalParent);
                var lastParent = logicalParent;
                while (lastParent != null)
                {
                    lastParent = lastParent.GetFirstAncestorAs<LogicalElementVM>();
                    if (lastParent != null)
                    {
                        logicalParents.Add(lastParent);
                    }
                }
            }
            return logicalParents;
        }

        #endregion

        #region nested objects

        /// <summary>
        /// Tree node handed to the dialog. Data carries the LogicalElementVM that the node stands
        /// for, which OnExecute reads back from the chosen node.
        /// </summary>
        class SimpleTreeDialogItem : ISimpleDialogTreeItem
        {
            public object Data { get; set; }
            public string Name { get; set; }
            public string Tooltip { get; set; }
            public ImageSource Icon { get; set; }
            public IEnumerable<ISimpleDialogTreeItem> Children { get; set; }
            public bool CanBeChosen { get; set; }
            public bool IsSelected { get; set; }
        };

        #endregion
    }
}
