using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Wspólny układ wydruków PDF modułu: marginesy z nagłówkiem i stopką, czcionki, szerokości i odstępy
    /// </summary>
    public interface IPdfReportLayout
    {
        Font FontRegular { get; }

        Font FontBold { get; }

        PaddingInfo Padding { get; }

        PaddingInfo TitlePadding { get; }

        PointFloat TableHeaderLocationF { get; }

        PointFloat TableLocationF { get; }

        float WidthFPortrait { get; }

        float WidthFLandscape { get; }

        float RowHeightF { get; }

        /// <summary>
        /// Górny margines: nazwa roku obrachunkowego
        /// </summary>
        TopMarginBand GetTopMarginBandPortrait(int yearId);

        TopMarginBand GetTopMarginBandLandscape(int yearId);

        /// <summary>
        /// Dolny margines: numer strony
        /// </summary>
        BottomMarginBand GetBottomMarginBandPortrait();

        BottomMarginBand GetBottomMarginBandLandscape();
    }
}
