// Plain stand-in for the DevExpress tree list column: the field it shows and its options.
using DevExpress.Data;
using DevExpress.Utils;
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class TreeListColumn : GridColumn
    {
        public object Header { get; set; }

        public UnboundColumnType UnboundType { get; set; }

        public bool AllowUnboundExpressionEditor { get; set; }

        public double Width { get; set; }

        public bool Visible { get; set; } = true;

        public FixedStyle Fixed { get; set; }

        public DefaultBoolean AllowSorting { get; set; }

        public DefaultBoolean AllowMoving { get; set; }

        public HorizontalAlignment HorizontalHeaderContentAlignment { get; set; }

        public bool IsSmart { get; set; }
    }
}
