// Plain stand-in for the XtraReports bands (DevExpress.XtraReports.UI): they keep their controls,
// groups and sorting; placing them on pages is not done.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.XtraReports.UI
{
    /// <summary>
    /// Imitates the XtraReports bands: each subclass has one fixed kind, the report export writes
    /// bands in BandKind order, and group and detail bands keep group and sort fields.
    /// </summary>
    public enum BandKind
    {
        TopMargin,
        ReportHeader,
        PageHeader,
        GroupHeader,
        Detail,
        GroupFooter,
        ReportFooter,
        PageFooter,
        BottomMargin
    }

    /// <summary>
    /// Only None and Ascending here; DevExpress also has Descending.
    /// </summary>
    public enum XRColumnSortOrder
    {
        None,
        Ascending
    }

    public enum GroupUnion
    {
        None,
        WithFirstDetail
    }

    public enum PageBreak
    {
        None
    }

    public class GroupField
    {
        public GroupField(string fieldName, XRColumnSortOrder sortOrder = XRColumnSortOrder.Ascending)
        {
            this.FieldName = fieldName;
            this.SortOrder = sortOrder;
        }

        public string FieldName { get; }

        public XRColumnSortOrder SortOrder { get; }
    }

    public abstract class Band : XRControl
    {
        public abstract BandKind Kind { get; }

        public int Level { get; set; }

        public PageBreak PageBreak { get; set; }

        public bool RepeatEveryPage { get; set; }
    }

    public class TopMarginBand : Band
    {
        public override BandKind Kind => BandKind.TopMargin;
    }

    public class BottomMarginBand : Band
    {
        public override BandKind Kind => BandKind.BottomMargin;
    }

    public class ReportHeaderBand : Band
    {
        public override BandKind Kind => BandKind.ReportHeader;
    }

    public class PageHeaderBand : Band
    {
        public override BandKind Kind => BandKind.PageHeader;
    }

    public class PageFooterBand : Band
    {
        public override BandKind Kind => BandKind.PageFooter;
    }

    public class GroupHeaderBand : Band
    {
        public override BandKind Kind => BandKind.GroupHeader;

        public List<GroupField> GroupFields { get; } = new List<GroupField>();

        public GroupUnion GroupUnion { get; set; }
    }

    public class GroupFooterBand : Band
    {
        public override BandKind Kind => BandKind.GroupFooter;
    }

    public class DetailBand : Band
    {
        public override BandKind Kind => BandKind.Detail;

        public List<GroupField> SortFields { get; } = new List<GroupField>();
    }

    public class ReportFooterBand : Band
    {
        public override BandKind Kind => BandKind.ReportFooter;
    }

    public class BandCollection : List<Band>
    {
        /// <summary>
        /// The first band of that kind; <c>null</c> when there is none.
        /// </summary>
        public Band this[BandKind kind] => this.FirstOrDefault(b => b.Kind == kind);
    }
}
