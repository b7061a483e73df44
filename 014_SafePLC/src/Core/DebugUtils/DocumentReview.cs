/*
 * Walks an ObjectM tree depth-first, either checking it or writing it to a text log.
 * ReviewForMissingParents looks at VisualItemM and VisualChildItemM nodes whose LogicalElementM
 * has a null ParentM. It shows an error dialog for each one and removes that node from its parent
 * before a save. SaveDocumentReview clears the target file and calls SaveObjectMTree.
 * SaveObjectMTree logs one indented line per node, formatted by node type, and raises the same
 * null-parent dialog without changing the tree.
 */
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.DebugUtils
{
    class DocumentReview
    {
        /// <summary>
        /// A preparation for model to be saved. Reports every item whose LogicalElementM has a null parent
        /// and removes such items from their parent.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>false if document error was found</returns>
        public static bool ReviewForMissingParents(ObjectM obj)
        {
            // ok reflects only this node's own check; results from children are handled by removal
            // below and never make this method return false.
            bool ok = true;

            // A null node counts as an error, so a null entry in a parent's ChildrenM is removed
            // by the caller's loop.
            if (obj == null)
            {
                return false;
            }

            // VisualItemM is tested before VisualChildItemM, so an object that is both takes only
            // the first branch.
            if (obj is VisualItemM)
            {
                VisualItemM vItem = (VisualItemM)obj;
                // A null LogicalElementM is not an error; only a present element with a null
                // ParentM fails the check.
                if (vItem.LogicalElementM != null)
                    if (vItem.LogicalElementM.ParentM == null)
                    {
                        string msg = "LogicalElementM with null parent referenced from " + obj.GetType().Name +
                        " was found.\r\nVisualItemM: " + vItem.ElementData.LibraryObjectId + "\r\nLogicalElementM: " +
                        vItem.LogicalElementM.ElementData.LibraryObjectId + "\r\n\r\nPlease log a bug with used workflow.";
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msg, "Error",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                        ok = false;
                    }
            }
            else if (obj is VisualChildItemM)
            {
                VisualChildItemM vChildItem = (VisualChildItemM)obj;
                if (vChildItem.LogicalElementM != null)
                    if (vChildItem.LogicalElementM.ParentM == null)
                    {
                        string msg = "LogicalElementM with null parent referenced from " + obj.GetType().Name +
                        " was found.\r\nVisualChildItemM: " + vChildItem.ElementData.LibraryObjectId + "\r\nLogicalElementM: " +
                        vChildItem.LogicalElementM.ElementData.LibraryObjectId + "\r\n\r\nPlease log a bug with used workflow.";
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msg, "Error",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                        ok = false;
                    }
            }

            // Each child is reviewed before it may be removed, so its own subtree is checked and
            // pruned first and its dialogs appear even when the child itself is then dropped.
            for (int i = 0; i < obj.ChildrenM.Count; i++)
            {
                if (!ReviewForMissingParents((ObjectM)obj.ChildrenM[i]))
                {
                    obj.RemoveChild(obj.ChildrenM[i]);
                    // Stepping i back makes the loop test the same index again after RemoveChild,
                    // instead of moving past the entry now in that position.
                    i--;
                }
            }

            return ok;
        }

        public static void SaveDocumentReview(DocumentM doc, string filename)
        {
            // Any earlier file is deleted before the tree is written line by line through
            // SimpleLog.Log.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            // The root starts with no indentation; each level below adds one space.
            SaveObjectMTree("", doc, filename);
        }

        /// <summary>
        /// Indentation grows by one space per depth, e.g. a DocumentM at "", its VisualTreeM at " "
        /// and a SchemeM under that at "  ".
        /// </summary>
        public static void SaveObjectMTree(string spaces, ObjectM obj, string filename)
        {
            // A null node is logged as the word "null" and its recursion stops, so null children
            // show up in the dump instead of throwing.
            if (obj == null)
            {
                SimpleLog.Log(filename, spaces + "null");
                return;
            }

            // The first matching type test wins, so a type that derives from an earlier-listed
            // type is written in the earlier format.
            if (obj is VisualTreeM)
            {
                SimpleLog.Log(filename, spaces + obj.GetType().Name + " (" + obj.ChildrenM.Count + " schemes)");
            }
            else if (obj is SchemeM)
            {
                SchemeM scheme = (SchemeM)obj;
                SimpleLog.Log(filename, spaces + scheme.SchemeTypeM.ToString() + " (" + obj.GetType().Name + ")");
            }
            else if (obj is SheetM)
            {
                SheetM sheet = (SheetM)obj;
                SimpleLog.Log(filename, spaces + obj.GetType().Name + " " + obj.Name);
            }
            else if (obj is ConnectionManagerM)
            {
                ConnectionManagerM connMgr = (ConnectionManagerM)obj;
                // Connections.Count() is a LINQ count, so the whole sequence is enumerated for
                // this line.
                SimpleLog.Log(filename, spaces + obj.GetType().Name + " " + obj.Name + " (" + connMgr.Connections.Count() + " connections)");
            }
            else if (obj is VisualItemM)
            {
                VisualItemM visualItem = (VisualItemM)obj;
                string vips = spaces + obj.GetType().Name + " " + visualItem.ElementData.LibraryObjectId;
                if (visualItem.LogicalElementM != null)
                {
                    vips += " LogicalElement: " + visualItem.LogicalElementM.ElementData.LibraryObjectId;
                }
                // Unlike ReviewForMissingParents, this only appends a marker and shows a dialog;
                // the node stays in the tree.
                if (visualItem.LogicalElementM != null)
                    if (visualItem.LogicalElementM.ParentM == null)
                    {
                        vips += " LogicalElement.ParentM is null!";
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("LogicalElementM with null parent referenced from\r\n" + vips, "Error",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                SimpleLog.Log(filename, vips);
            }
            else if (obj is VisualConnectorM)
            {
                VisualConnectorM visualConn = (VisualConnectorM)obj;
                string vcs = spaces + obj.GetType().Name + " " + visualConn.ConnectionType.ToString() +
                    " " + visualConn.Pos.ToString() + " " + visualConn.ElementData.LibraryObjectId;
                SimpleLog.Log(filename, vcs);
            }
            else if (obj is VisualChildItemM)
            {
                VisualChildItemM visualItem = (VisualChildItemM)obj;
                string vcis = spaces + obj.GetType().Name + " " + visualItem.ElementData.LibraryObjectId;
                if (visualItem.LogicalElementM != null)
                {
                    vcis += " LogicalElement: " + visualItem.LogicalElementM.ElementData.LibraryObjectId;
                }
                if (visualItem.LogicalElementM != null)
                    if (visualItem.LogicalElementM.ParentM == null)
                    {
                        vcis += " LogicalElement.ParentM is null!";
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("LogicalElementM with null parent referenced from\r\n" + vcis, "Error",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                SimpleLog.Log(filename, vcis);
            }
            else if (obj is LogicalTreeM)
            {
                LogicalTreeM logicalTree = (LogicalTreeM)obj;
                SimpleLog.Log(filename, spaces + obj.GetType().Name + " (" + obj.ChildrenM.Count + " children)");
            }
            else if (obj is LogicalDeviceM)
            {
                LogicalDeviceM logicalDevice = (LogicalDeviceM)obj;
                string lds = spaces + obj.GetType().Name + " " + logicalDevice.DevType.ToString() + " " + logicalDevice.ElementData.LibraryObjectId;
                SimpleLog.Log(filename, lds);
            }
            else if (obj is LogicalItemM)
            {
                LogicalItemM logicalItem = (LogicalItemM)obj;
                string lcis = spaces + obj.GetType().Name;
                // The name is added only when non-empty, e.g. an unnamed item logs just its type
                // name, InstanceLogicalType and LibraryObjectId.
                if (!string.IsNullOrEmpty(obj.Name))
                {
                    lcis += " " + obj.Name;
                }
                lcis += " " + logicalItem.InstanceLogicalType + " " + logicalItem.ElementData.LibraryObjectId;
                SimpleLog.Log(filename, lcis);
            }
            else
            {
                // Any other node type logs only its type name and Name.
                SimpleLog.Log(filename, spaces + obj.GetType().Name + " " + obj.Name);
            }

            // Children are written after their parent line, giving a pre-order listing where
            // deeper nodes have more leading spaces.
            foreach (ObjectM child in obj.ChildrenM)
            {
                SaveObjectMTree(spaces + " ", child, filename);
            }
        }
    }
}
