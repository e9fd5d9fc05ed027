namespace Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels
{
    /// <summary>
    /// Wiersz pozycji rozliczenia podatku dochodowego (RPD) z jej znacznikami PD
    /// </summary>
    public class AccountsMarkersRPDRow
    {
        public string Symbol { get; set; }

        public string Field { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Wiersz nagłówkowy grupy pozycji
        /// </summary>
        public bool IsMain { get; set; }

        public string JpkMarkerPD { get; set; }

        public string JpkMarkerPDPB { get; set; }

        public decimal? CalculatedAmount { get; set; }

        public decimal? CorrectionAmount { get; set; }

        public decimal? FinalAmount { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Etykieta notatki pokazywana w kolumnie
        /// </summary>
        public string NoteLabel => string.IsNullOrEmpty(this.Note) ? null : this.IsImportantNote ? "Notatka WAŻNA" : "Notatka";

        public bool IsImportantNote { get; set; }
    }
}
