// Plain stand-in for the DevExpress tree list unbound column event: the view asks for (or hands
// back) the value of a node's cell in a column that no property backs.
namespace DevExpress.Xpf.Grid.TreeList
{
    public class TreeListUnboundColumnDataEventArgs
    {
        public TreeListUnboundColumnDataEventArgs(TreeListNode node, ColumnBase column, bool isGetData, object value = null)
        {
            this.Node = node;
            this.Column = column;
            this.IsGetData = isGetData;
            this.Value = value;
        }

        public TreeListNode Node { get; }

        public ColumnBase Column { get; }

        public bool IsGetData { get; }

        public bool IsSetData => !this.IsGetData;

        public object Value { get; set; }
    }

    public delegate void TreeListUnboundColumnDataEventHandler(object sender, TreeListUnboundColumnDataEventArgs e);
}
