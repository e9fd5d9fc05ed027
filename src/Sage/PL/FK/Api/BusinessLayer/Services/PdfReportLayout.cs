/*
 * Builds the shared pieces of A4 reports: fixed fonts, paddings, page widths and row height, plus
 * top and bottom margin bands for portrait and landscape pages. The four public band getters only
 * choose the page width and hand off to two private builders. Each builder returns a new 30-unit
 * band holding one right-aligned label as wide as the page. The top label shows the financial
 * year's name, read through the period repository. The bottom label shows the local print time.
 * Every call therefore creates a fresh band, and each top band does a fresh repository read.
 */
using System;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Układ wydruków A4 (marginesy 10 w pionie, 20 w poziomie): w górnym marginesie rok obrachunkowy, w dolnym data wydruku
    /// </summary>
    public class PdfReportLayout : IPdfReportLayout
    {
        /// <summary>
        /// Used only when building the top band, to look up the year name on each call.
        /// </summary>
        private readonly IPeriodRepository periodRepository;

        public PdfReportLayout(IPeriodRepository periodRepository)
        {
            this.periodRepository = periodRepository;
        }

        public Font FontRegular { get; } = new Font("Calibri", 8);

        public Font FontBold { get; } = new Font("Calibri", 8, FontStyle.Bold);

        public PaddingInfo Padding { get; } = new PaddingInfo(2, 2, 0, 0);

        public PaddingInfo TitlePadding { get; } = new PaddingInfo(5, 5, 5, 5);

        public PointFloat TableHeaderLocationF { get; } = new PointFloat(0, 0);

        public PointFloat TableLocationF { get; } = new PointFloat(0, 0);

        /// <summary>
        /// Portrait 770 and landscape 1090 are the label widths, so right alignment puts the text
        /// at the right edge of the page.
        /// </summary>
        public float WidthFPortrait => 770F;

        public float WidthFLandscape => 1090F;

        public float RowHeightF => 20F;

        public TopMarginBand GetTopMarginBandPortrait(int yearId) => this.TopMargin(yearId, this.WidthFPortrait);

        public TopMarginBand GetTopMarginBandLandscape(int yearId) => this.TopMargin(yearId, this.WidthFLandscape);

        public BottomMarginBand GetBottomMarginBandPortrait() => this.BottomMargin(this.WidthFPortrait);

        public BottomMarginBand GetBottomMarginBandLandscape() => this.BottomMargin(this.WidthFLandscape);

        private TopMarginBand TopMargin(int yearId, float width)
        {
            var band = new TopMarginBand { HeightF = 30F };
            // When the repository returns null for yearId, the null-conditional makes the name
            // null and the label shows only the "Rok obrachunkowy: " caption.
            band.Controls.Add(new XRLabel { Text = "Rok obrachunkowy: " + this.periodRepository.ReadFinancialYear(yearId)?.Name, WidthF = width, HeightF = this.RowHeightF, Font = this.FontRegular, TextAlignment = TextAlignment.MiddleRight });
            return band;
        }

        private BottomMarginBand BottomMargin(float width)
        {
            var band = new BottomMarginBand { HeightF = 30F };
            // The time is read from the local clock when the band is built and formatted as
            // year-month-day followed by 24-hour hours:minutes.
            band.Controls.Add(new XRLabel { Text = "Data wydruku: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm"), WidthF = width, HeightF = this.RowHeightF, Font = this.FontRegular, TextAlignment = TextAlignment.MiddleRight });
            return band;
        }
    }
}
