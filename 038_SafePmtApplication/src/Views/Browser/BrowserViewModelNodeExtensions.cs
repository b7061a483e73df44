/*
 * Flattens a browser subtree into a list in pre-order: the node first, then each child's subtree
 * in order. A null Children counts as none. Reading Children makes folder nodes build their
 * children.
 */
using System.Collections.Generic;

namespace SafePmt.Application.Views.Browser
{
    public static class BrowserViewModelNodeExtensions
    {
        public static IEnumerable<BrowserViewModelNode> GetDescendantsAndSelf(this BrowserViewModelNode node)
        {
            List<BrowserViewModelNode> children = new List<BrowserViewModelNode>();
            var nodes = node.Children ?? new BrowserViewModelNode[0];
            children.Add(node);
            foreach (var subNode in nodes)
            {
                children.AddRange(subNode.GetDescendantsAndSelf());
            }
            return children;
        }
    }
}
