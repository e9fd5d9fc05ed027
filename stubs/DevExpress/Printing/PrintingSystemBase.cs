// Stand-in for the DevExpress printing system (DevExpress.XtraPrinting, DevExpress.XtraPrinting.Native,
// DevExpress.XtraReports.UI): a document of bands, built when a link is exported.
using System;
using System.Collections.Generic;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraPrinting
{
    public class PrintingSystemBase
    {
        public PrintingDocument PrintingDocument { get; } = new PrintingDocument();

        /// <summary>
        /// Raised when the document's bands are laid out, before its pages are built.
        /// </summary>
        public event EventHandler BeforeBuildPages;

        internal void RaiseBeforeBuildPages() => this.BeforeBuildPages?.Invoke(this, EventArgs.Empty);
    }
}

namespace DevExpress.XtraPrinting.Native
{
    using DevExpress.XtraPrinting;

    public enum DocumentBandKind
    {
        PageHeader,
        ReportHeader,
        Detail,
        DetailReport,
        ReportFooter,
        PageFooter
    }

    public class PrintingDocument
    {
        public DocumentBand Root { get; } = new DocumentBand(DocumentBandKind.Detail);
    }

    public class DocumentBand
    {
        public DocumentBand(DocumentBandKind kind)
        {
            this.Kind = kind;
        }

        public DocumentBandKind Kind { get; }

        public PrintOnPages PrintOn { get; set; }

        public List<DocumentBand> Bands { get; } = new List<DocumentBand>();
    }
}

namespace DevExpress.XtraReports.UI
{
    public enum PrintOnPages
    {
        AllPages,
        NotWithReportHeader,
        NotWithReportFooter,
        NotWithReportHeaderAndFooter
    }
}
