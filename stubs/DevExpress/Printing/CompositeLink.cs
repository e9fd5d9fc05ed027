// Stand-in for the DevExpress WPF printing links (DevExpress.Xpf.Printing): a document made of a
// report header, page headers and footers and the rows of the linked tree list. Nothing is drawn:
// the export writes the document's texts, a line each, to the file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/printing", "DevExpress.Xpf.Printing")]

namespace DevExpress.Xpf.Printing
{
    /// <summary>
    /// A part of a printed document.
    /// </summary>
    public abstract class TemplatedLink
    {
        internal abstract IEnumerable<string> Lines();
    }

    /// <summary>
    /// Prints a tree list (its shown rows as the columns show them, and its total summaries) or a grid (its rows).
    /// </summary>
    public class PrintableControlLink : TemplatedLink
    {
        private readonly TableView tableView;

        public PrintableControlLink(TreeListView view)
        {
            this.View = view;
        }

        public PrintableControlLink(TableView view)
        {
            this.tableView = view;
        }

        public TreeListView View { get; }

        internal override IEnumerable<string> Lines()
        {
            if (this.tableView != null)
            {
                var stream = new MemoryStream();
                this.tableView.ExportToXlsx(stream, null);
                foreach (string line in System.Text.Encoding.UTF8.GetString(stream.ToArray()).Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    yield return line;
                }

                yield break;
            }

            var control = this.View.Owner;
            var columns = control.Columns.Shown().ToList();
            yield return string.Join("\t", columns.Select(c => c.Header ?? c.FieldName));
            foreach (var node in this.View.ShownNodes())
            {
                yield return string.Join("\t", columns.Select(c => this.View.GetDisplayText(node, c)));
            }

            if (this.View.PrintTotalSummary)
            {
                control.UpdateTotalSummary();
                foreach (var item in control.TotalSummary)
                {
                    yield return string.Format(item.DisplayFormat ?? "{0}", control.GetTotalSummaryValue(item));
                }
            }
        }
    }

    public class CompositeLink
    {
        private readonly List<TemplatedLink> links;

        public CompositeLink(IEnumerable<TemplatedLink> links)
        {
            this.links = links.ToList();
        }

        public DataTemplate PageHeaderTemplate { get; set; }

        public object PageHeaderData { get; set; }

        public DataTemplate ReportHeaderTemplate { get; set; }

        public object ReportHeaderData { get; set; }

        public DataTemplate PageFooterTemplate { get; set; }

        public object PageFooterData { get; set; }

        public bool Landscape { get; set; }

        public System.Drawing.Printing.Margins Margins { get; set; }

        public PrintingSystemBase PrintingSystem { get; } = new PrintingSystemBase();

        /// <summary>
        /// Lays out the document (report header, the links' rows, page footer) and writes it.
        /// </summary>
        public void ExportToPdf(string path)
        {
            var root = this.PrintingSystem.PrintingDocument.Root;
            root.Bands.Clear();
            root.Bands.AddRange(new[] { DocumentBandKind.ReportHeader, DocumentBandKind.DetailReport, DocumentBandKind.PageFooter }.Select(k => new DocumentBand(k)));
            this.PrintingSystem.RaiseBeforeBuildPages();

            var lines = Texts(this.ReportHeaderData).Concat(this.links.SelectMany(l => l.Lines())).Concat(Texts(this.PageFooterData));
            File.WriteAllLines(path, lines);
        }

        private static IEnumerable<string> Texts(object data)
            => data is IEnumerable<string> texts ? texts.Where(t => !string.IsNullOrEmpty(t)) : new[] { data?.ToString() }.Where(t => t != null);
    }
}
