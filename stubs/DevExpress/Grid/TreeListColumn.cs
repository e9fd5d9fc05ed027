// Plain stand-in for the DevExpress tree list column: the field it shows and its options.
using DevExpress.Data;
using DevExpress.Utils;
using System.Linq;
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class TreeListColumn : GridColumn
    {
        public UnboundColumnType UnboundType { get; set; }

        /// <summary>
        /// The unbound column's value; the stand-in computes a plain field expression, "[Field]".
        /// </summary>
        public string UnboundExpression { get; set; }

        public bool AllowUnboundExpressionEditor { get; set; }

        public double Width { get; set; }

        public string Name { get; set; }

        public FilterPopupMode FilterPopupMode { get; set; }

        /// <summary>
        /// The column's wanted place among the shown ones; -1 keeps its place in the tree list's columns.
        /// </summary>
        public int VisibleIndex { get; set; } = -1;

        internal TreeListControl TreeOwner { get; set; }

        /// <summary>
        /// The column's place among the tree list's shown columns; -1 when hidden.
        /// </summary>
        public new int ActualVisibleIndex => this.Visible && this.TreeOwner != null ? Shown(this.TreeOwner).IndexOf(this) : -1;

        internal static System.Collections.Generic.List<TreeListColumn> Shown(TreeListControl control)
            => control.Columns.Where(c => c.Visible).Select((c, i) => (c, i)).OrderBy(p => p.c.VisibleIndex < 0 ? p.i : p.c.VisibleIndex).Select(p => p.c).ToList();

        public FixedStyle Fixed { get; set; }

        public DefaultBoolean AllowSorting { get; set; }

        public DefaultBoolean AllowMoving { get; set; }

        public HorizontalAlignment HorizontalHeaderContentAlignment { get; set; }

        public bool IsSmart { get; set; }
    }

    public enum FilterPopupMode
    {
        Default,
        Disabled
    }
}
