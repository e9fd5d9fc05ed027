/*
 * Makes the Enter key expand or collapse a tree node in the lookup's dropdown grid. Each
 * key-handling override sends Enter to one shared routine, which toggles the first selected node
 * when that node has children and then marks the key as handled.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Grid.LookUp;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    public class LookUpEditExtended:LookUpEdit
    {
        protected override bool ProcessVisualClientKeyDown(KeyEventArgs e)
        {
            // With the popup closed, the key is reported as unhandled here and is not passed to
            // the base handler.
            if (IsPopupOpen != true)
            {
                return false;
            }
            if (e.Key == Key.Return) { SelectionFunction(e); }
            return base.ProcessVisualClientKeyDown(e);
        }

        private void SelectionFunction(KeyEventArgs e)
        {
            var tree = GetGridControl()?.View as DevExpress.Xpf.Grid.TreeListView;
            var rows = tree?.GetSelectedRows();
            if (rows == null || !rows.Any()) return;
            var node = tree.GetNodeByRowHandle(rows.First().RowHandle);
            // Leaf nodes return here without setting Handled, so Enter keeps its base behaviour on
            // them.
            if (node?.HasChildren != true) return;
            node.IsExpanded = !node.IsExpanded;
            e.Handled = true;
        }

        protected override bool ProcessVisualClientPreviewKeyDown(KeyEventArgs e)
        {
            if (IsPopupOpen != true)
            {
                return false;
            }
            if (e.Key == Key.Return)
            {
                SelectionFunction(e);
            }
            return base.ProcessVisualClientPreviewKeyDown(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SelectionFunction(e);
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
