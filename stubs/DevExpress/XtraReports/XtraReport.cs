// Plain stand-in for DevExpress.XtraReports.UI.XtraReport, a report renderer: it keeps the bands,
// controls, bindings and data source its callers set and loads a plain XML layout; its export
// writes the report's texts and data rows (one line a table row, cells split by tabs) to the file
// named, and draws nothing.
using System;
using System.Collections;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport : XRControl
    {
        public object DataSource { get; set; }

        public PaperKind PaperKind { get; set; }

        public Margins Margins { get; set; }

        public bool Landscape { get; set; }

        public BandCollection Bands { get; } = new BandCollection();

        /// <summary>
        /// Builds the pages; the stand-in draws none.
        /// </summary>
        public void CreateDocument()
        {
        }

        /// <summary>
        /// Writes the bands in print order; the detail band once for each data row.
        /// </summary>
        public void ExportToPdf(string path)
        {
            var rows = (this.DataSource as IEnumerable)?.Cast<object>().ToList();
            var lines = this.Bands.OrderBy(b => b.Kind)
                .SelectMany(b => b.Kind == BandKind.Detail && rows != null ? rows.SelectMany(b.Lines) : b.Lines(null));
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// Reads a layout: &lt;XtraReport&gt; with &lt;Band Kind="..."&gt; elements holding
        /// &lt;Label Name="..." Text="..." Expression="[Field]"/&gt; elements.
        /// </summary>
        public void LoadLayout(Stream stream)
        {
            XElement layout = XElement.Load(stream);
            this.Name = (string)layout.Attribute("Name");
            this.Bands.Clear();
            foreach (XElement bandElement in layout.Elements("Band"))
            {
                var kind = (BandKind)Enum.Parse(typeof(BandKind), (string)bandElement.Attribute("Kind"));
                Band band = kind switch
                {
                    BandKind.TopMargin => new TopMarginBand(),
                    BandKind.ReportHeader => new ReportHeaderBand(),
                    BandKind.PageHeader => new PageHeaderBand(),
                    BandKind.GroupHeader => new GroupHeaderBand(),
                    BandKind.Detail => new DetailBand(),
                    BandKind.GroupFooter => new GroupFooterBand(),
                    BandKind.ReportFooter => new ReportFooterBand(),
                    BandKind.PageFooter => new PageFooterBand(),
                    _ => new BottomMarginBand()
                };
                foreach (XElement labelElement in bandElement.Elements("Label"))
                {
                    var label = new XRLabel { Name = (string)labelElement.Attribute("Name"), Text = (string)labelElement.Attribute("Text") };
                    if (labelElement.Attribute("Expression") != null)
                    {
                        label.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", (string)labelElement.Attribute("Expression")));
                    }

                    band.Controls.Add(label);
                }

                this.Bands.Add(band);
            }
        }
    }
}
