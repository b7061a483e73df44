/*
 * Represents one logical element as a leaf of the browser tree. The constructor copies the
 * element's library id into both Id and IconKey, copies its display name, and stores a
 * caller-supplied associated logical element id. Children is null, which GetDescendantsAndSelf
 * treats as having no children.
 */
using SafePmt.Application.Core.ShellInterfaces;
using SafePmt.Model.Interfaces;
using System.Collections.Generic;
using SafePmt.Model;

namespace SafePmt.Application.Views.Browser
{
    public class BrowserViewModelItemNode : BrowserViewModelNode, IAssociatedBrowserNode
    {
        public BrowserViewModelItemNode(PmtExportableLogicalElement element, IIconProvider iconProvider, string associatedLogicalElementId) : base(iconProvider)
        {
            Id = element.LibraryId;
            IconKey = element.LibraryId;
            DisplayName = element.DisplayName;
            AssociatedLogicalElementId = associatedLogicalElementId;
        }

        #region Overrides of BrowserViewModelNode
        
        public override string Id { get; }
        public override string IconKey { get; }
        public override string DefaultIconKey => "default_icon-16x16.png";
        public override string DisplayName { get; }
        public override IEnumerable<BrowserViewModelNode> Children => null;
        #endregion

        public string AssociatedLogicalElementId { get; }
    }
}
