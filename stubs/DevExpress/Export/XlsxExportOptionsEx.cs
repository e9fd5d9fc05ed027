// Stand-in for the DevExpress export options (DevExpress.XtraPrinting): how a grid is written to a
// spreadsheet, with the handlers that reformat its cells.
using DevExpress.Export;

namespace DevExpress.XtraPrinting
{
    public enum TextExportMode
    {
        Value
    }

    public class XlsxExportOptionsEx
    {
        public ExportType ExportType { get; set; }

        public bool RawDataMode { get; set; }

        public TextExportMode TextExportMode { get; set; }

        public bool SuppressEmptyStrings { get; set; }

        public UnboundExpressionExportMode UnboundExpressionExportMode { get; set; }

        public event CustomizeCellEventHandler CustomizeCell;

        internal void RaiseCustomizeCell(CustomizeCellEventArgs e) => this.CustomizeCell?.Invoke(e);
    }
}
