// Stand-in for the DevExpress data-aware export (DevExpress.Export, DevExpress.Export.Xl,
// DevExpress.XtraExport.Helpers): the cell a handler may reformat before it is written.
using DevExpress.Utils;

namespace DevExpress.Export
{
    public enum ExportType
    {
        Default,
        DataAware,
        WYSIWYG
    }

    public enum UnboundExpressionExportMode
    {
        AsFormula,
        AsValue
    }

    public delegate void CustomizeCellEventHandler(CustomizeCellEventArgs e);

    public class CustomizeCellEventArgs
    {
        public object Value { get; set; }

        public Xl.XlFormattingObject Formatting { get; } = new Xl.XlFormattingObject();

        public bool Handled { get; set; }
    }
}

namespace DevExpress.Export.Xl
{
    /// <summary>
    /// A cell's number format, e.g. "#,##0.00".
    /// </summary>
    public class XlNumberFormat
    {
        private readonly string format;

        private XlNumberFormat(string format)
        {
            this.format = format;
        }

        public static XlNumberFormat Number2 { get; } = new XlNumberFormat("#,##0.00");

        public static implicit operator XlNumberFormat(string format) => new XlNumberFormat(format);

        public override string ToString() => this.format;
    }

    public class XlFormattingObject
    {
        public XlNumberFormat NumberFormat { get; set; }

        public FormatType FormatType { get; set; }
    }
}

namespace DevExpress.XtraExport.Helpers
{
    public enum ColumnEditTypes
    {
        Text,
        Calc,
        Boolean
    }

    public interface IColumn
    {
        ColumnEditTypes ColEditType { get; }
    }

    /// <summary>
    /// A cell of a grid's column and row.
    /// </summary>
    public class CustomizeCellEventArgsExtended : DevExpress.Export.CustomizeCellEventArgs
    {
        public CustomizeCellEventArgsExtended(IColumn column, object row, object value)
        {
            this.Column = column;
            this.Row = row;
            this.Value = value;
        }

        public IColumn Column { get; }

        public object Row { get; }
    }
}
