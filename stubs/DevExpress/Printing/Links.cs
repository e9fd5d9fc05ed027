// Plain stand-in for the DevExpress WPF printing links (DevExpress.Xpf.Printing): a link lays its
// content out on pages of its printing system, one page for each part up to a page break, raises
// the printing system's events around it and saves its own texts (report header, a tree list's
// rows as shown, page footer) and the text of the pages' bricks; it draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;
using Margins = System.Drawing.Printing.Margins;

namespace DevExpress.Xpf.Printing
{
    public abstract class LinkBase : IDisposable
    {
        public PrintingSystemBase PrintingSystem { get; } = new PrintingSystemBase();

        public bool Landscape { get; set; }

        public Margins Margins { get; set; }

        /// <summary>
        /// Builds the pages and saves the text of their bricks, page by page.
        /// </summary>
        public void ExportToPdf(string filePath)
        {
            this.PrintingSystem.BuildPages(this.CountPages());
            File.WriteAllLines(filePath, this.PrintedTexts().Concat(
                this.PrintingSystem.Pages.SelectMany(page => page.Bricks.OfType<TextBrick>().Select(brick => brick.Text).Concat(new[] { "\f" }))));
        }

        protected virtual int CountPages() => 1;

        /// <summary>
        /// The texts the link prints itself (headers, rows, footers), a line each.
        /// </summary>
        internal virtual IEnumerable<string> PrintedTexts() => Enumerable.Empty<string>();

        internal static IEnumerable<string> Texts(object data)
            => data is IEnumerable<string> texts ? texts.Where(t => !string.IsNullOrEmpty(t)) : new[] { data?.ToString() }.Where(t => !string.IsNullOrEmpty(t));

        public void Dispose()
        {
        }
    }

    public class TemplatedLink : LinkBase
    {
        public DataTemplate PageHeaderTemplate { get; set; }

        public object PageHeaderData { get; set; }

        public DataTemplate ReportHeaderTemplate { get; set; }

        public object ReportHeaderData { get; set; }

        public DataTemplate PageFooterTemplate { get; set; }

        public object PageFooterData { get; set; }
    }

    /// <summary>
    /// Prints a grid's view.
    /// </summary>
    public class PrintableControlLink : TemplatedLink
    {
        public PrintableControlLink(TableView view)
        {
            this.View = view;
        }

        public TableView View { get; }

        /// <summary>
        /// A tree list prints its shown columns' headers, its expanded nodes' cells as shown and its totals.
        /// </summary>
        internal override IEnumerable<string> PrintedTexts()
        {
            if (!(this.View is TreeListView view) || view.Control == null)
            {
                yield break;
            }

            var columns = view.Control.Columns.Where(c => c.Visible).OrderBy(c => c.ActualVisibleIndex).ToList();
            yield return string.Join("\t", columns.Select(c => c.Header ?? c.FieldName));
            var iterator = new TreeListNodeIterator(view.Nodes, true);
            while (iterator.MoveNext())
            {
                yield return string.Join("\t", columns.Select(c => view.GetDisplayText(iterator.Current, c)));
            }

            if (view.PrintTotalSummary)
            {
                view.Control.UpdateTotalSummary();
                foreach (var item in view.Control.TotalSummary)
                {
                    yield return string.Format(item.DisplayFormat ?? "{0}", view.Control.GetTotalSummaryValue(item));
                }
            }
        }
    }

    /// <summary>
    /// Prints its links one after another; a page break after a link starts a new page.
    /// </summary>
    public class CompositeLink : TemplatedLink
    {
        public CompositeLink(IEnumerable<TemplatedLink> links)
        {
            this.Links = links.ToList();
        }

        public List<TemplatedLink> Links { get; }

        public List<PageBreakInfo> PageBreaks { get; } = new List<PageBreakInfo>();

        protected override int CountPages() => this.PageBreaks.Count(pageBreak => pageBreak.PageBreakAfter && this.Links.Contains(pageBreak.Link)) + 1;

        /// <summary>
        /// The report header, the links' texts one after another and the page footer.
        /// </summary>
        internal override IEnumerable<string> PrintedTexts()
            => Texts(this.ReportHeaderData).Concat(this.Links.SelectMany(link => link.PrintedTexts())).Concat(Texts(this.PageFooterData));
    }

    public class PageBreakInfo
    {
        public PageBreakInfo(LinkBase link)
        {
            this.Link = link;
        }

        public LinkBase Link { get; }

        public bool PageBreakAfter { get; set; }
    }
}
