// Stand-in for the DevExpress printing export options (DevExpress.XtraPrinting).
namespace DevExpress.XtraPrinting
{
    public enum XlsxExportMode
    {
        SingleFile
    }

    public class XlsxExportOptions
    {
        public XlsxExportMode ExportMode { get; set; }
    }
}
