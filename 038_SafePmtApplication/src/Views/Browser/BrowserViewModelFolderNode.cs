/*
 * Builds a browser folder node from an export tree node, with children built lazily. The children
 * are sub-folders created from the export node's own children, followed by item nodes for logical
 * elements from every exportable sheet. An element is included when one of its properties has an
 * offset table whose name equals one of this folder's parameter values. The list is computed on
 * first access and cached. It is sorted by display name only when it holds no folders.
 */
using SafePmt.Application.Core.ShellInterfaces;
using SafePmt.Model.Interfaces;
using System.Collections.Generic;
using System.Linq;
using SafePLC.LibraryProvider.Model.Descriptors.PmtExport;

namespace SafePmt.Application.Views.Browser
{
    public class BrowserViewModelFolderNode : BrowserViewModelNode
    {
        private readonly PmtExportNode _node;
        private readonly IPmtData _pmtData;
        private IEnumerable<BrowserViewModelNode> _children;

        public BrowserViewModelFolderNode(PmtExportNode node, IPmtData pmtData, IIconProvider iconProvider) : base(iconProvider)
        {
            _node = node;
            _pmtData = pmtData;
        }

        #region Overrides of BrowserViewModelNode

        public override string Id => null;
        public override string IconKey => _node.DisplayName;
        public override string DefaultIconKey => "library_folder-16x16.png";
        public override string DisplayName => _node.DisplayName;
        
        public override IEnumerable<BrowserViewModelNode> Children
        {
            get
            {
                // The null check caches an empty list as well, so a folder with nothing under it
                // is not searched again.
                if (_children != null)
                    return _children;
                return _children = GetChildren();
            }
        }

        #endregion

        private IEnumerable<BrowserViewModelNode> GetChildren()
        {
            // Sub-folders share this node's data and icon provider, and their own children stay
            // unbuilt until they are read.
            IEnumerable<BrowserViewModelNode> childFolders = _node.Children.Select(x => new BrowserViewModelFolderNode(x, _pmtData, IconProvider)).Cast<BrowserViewModelNode>();

            // Each element is added at most once per occurrence, even when several of its
            // properties match. The item gets the element's library id as its Id and the element's
            // Id as its associated id.
            IEnumerable<BrowserViewModelItemNode> childElements = _pmtData
                .ExportableSheets
                .SelectMany(x => x.LogicalElements)
                .Where(x => x.ExportableProperties.Where(p => p.PMTOffsetTable != null)
                    .Any(y => _node.Parameters.Any(z => z.Value == y.PMTOffsetTable.Name)))
                .Select(b => new BrowserViewModelItemNode(b,IconProvider,b.Id));

            var res = childFolders.Concat(childElements).ToList();
            // For example, [FolderA, ItemZ, ItemB] keeps its order, while [ItemZ, ItemB] becomes
            // [ItemB, ItemZ]. An empty list passes All and is returned empty.
            if (!res.All(r => r is BrowserViewModelItemNode))
                return res;
            return res.OrderBy(s => s.DisplayName).ToList();
        }
    }
}
