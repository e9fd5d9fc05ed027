/*
 * Extension helpers for DevExpress tree lists that check, select and uncheck nodes and list nodes
 * by their checked or visible state. The enumerators walk the tree with a TreeListNodeIterator, by
 * default through expanded branches only. They yield lazily, so the tree is read when the result
 * is enumerated, not when the method is called.
 */
using DevExpress.Xpf.Grid;
using Sage.PL.Common.Controls.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    public static class TreeListViewHelper
    {
        public static void CheckAndSelectAllVisibleNodes(this TreeListControl treeListControl)
        {
            // BeginSelection and EndSelection group the selection changes made by the loop into
            // one update.
            treeListControl.BeginSelection();
            // Uses this class's GetVisibleNodes with its default setting, so nodes under collapsed
            // parents are neither checked nor selected.
            foreach (var node in treeListControl.View.GetVisibleNodes())
            {
                node.IsChecked = true;
                treeListControl.SelectItem(node);
            }
            treeListControl.EndSelection();
        }

        public static void UncheckAndUnselectAllNodes(this TreeListControl treeListControl)
        {
            // View.Nodes holds only the root-level nodes; UncheckAllNodes below then clears check
            // marks across the whole view.
            treeListControl.View.Nodes.Where(x => x.IsChecked == true)
                ?.ForEach(x => x.IsChecked = false);
            treeListControl.BeginSelection();
            treeListControl.UnselectAll();
            treeListControl.View.UncheckAllNodes();
            treeListControl.EndSelection();
        }

        public static IEnumerable<TreeListNode> GetVisibleCheckedNodes(this TreeListView treeListView, bool iterateThroughExpandedNodesOnly = true)
        {
            var nodeIterator = new TreeListNodeIterator(treeListView.Nodes, iterateThroughExpandedNodesOnly);
            while (nodeIterator.MoveNext())
            {
                // IsChecked is nullable, and null, the indeterminate state, counts as unchecked
                // here and in GetCheckedNodes.
                if (nodeIterator.Current.IsVisible && nodeIterator.Current.IsChecked.HasValue &&
                    nodeIterator.Current.IsChecked.Value)
                {
                    yield return nodeIterator.Current;
                }
            }
        }


        public static IEnumerable<TreeListNode> GetCheckedNodes(this TreeListView treeListView, bool iterateThroughExpandedNodesOnly = true)
        {
            var nodeIterator = new TreeListNodeIterator(treeListView.Nodes, iterateThroughExpandedNodesOnly);
            while (nodeIterator.MoveNext())
            {
                if (nodeIterator.Current.IsChecked.HasValue && nodeIterator.Current.IsChecked.Value)
                {
                    yield return nodeIterator.Current;
                }
            }
        }


        public static IEnumerable<TreeListNode> GetVisibleNodes(this TreeListView treeListView, bool iterateThroughExpandedNodesOnly = true)
        {
            var nodeIterator = new TreeListNodeIterator(treeListView.Nodes, iterateThroughExpandedNodesOnly);
            while (nodeIterator.MoveNext())
            {
                if (nodeIterator.Current.IsVisible)
                {
                    yield return nodeIterator.Current;
                }
            }
        }

        public static IEnumerable<TreeListNode> GetChildNodes(IEnumerable<TreeListNode> treeListNodes)
        {
            foreach (var treeListNode in treeListNodes)
            {
                // Passing false makes the walk enter collapsed branches too, so the whole subtree
                // of each given node is yielded.
                var nodeIterator = new TreeListNodeIterator(treeListNode, false);
                while (nodeIterator.MoveNext())
                {
                    yield return nodeIterator.Current;
                }
            }
        }

        public static IEnumerable<T> GetNodesContentOfType<T>(this IEnumerable<TreeListNode> nodes)
            => nodes.Select(node => node.Content).OfType<T>();
    }
}
