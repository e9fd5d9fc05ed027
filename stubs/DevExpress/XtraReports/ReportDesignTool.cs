// Stand-in for DevExpress.XtraReports.UI.ReportDesignTool: the report designer is not shown; the
// host (a test, the example) hears of each report opened in it.
using System;

namespace DevExpress.XtraReports.UI
{
    public class ReportDesignTool
    {
        public ReportDesignTool(XtraReport report)
        {
            this.Report = report;
        }

        /// <summary>
        /// Raised with each report the designer is opened for.
        /// </summary>
        public static event Action<XtraReport> DesignerShown;

        public XtraReport Report { get; }

        public void ShowDesignerDialog() => DesignerShown?.Invoke(this.Report);
    }
}
