namespace Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels
{
    /// <summary>
    /// Wiersz drzewa znaczników kont
    /// </summary>
    public class AccountsMarkersTreeRow
    {
        public int Id { get; set; }

        public int? ParentId { get; set; }

        public short YearId { get; set; }

        public int AccountId { get; set; }

        public string Account { get; set; }

        public string AccountShortcut { get; set; }

        /// <summary>
        /// BILANSOWE, WYNIKOWE albo POZABILANSOWE
        /// </summary>
        public string AccountType { get; set; }

        public int AccountSubtype { get; set; }

        public bool LastLevel { get; set; }

        /// <summary>
        /// Węzła nie można rozwinąć (brak kont podrzędnych do doczytania)
        /// </summary>
        public bool CantExpand { get; set; }

        /// <summary>
        /// 0 - konto zwykłe, 1 - konto słownikowe, 2 - konto słownikowe kontrahentów
        /// </summary>
        public int IsDictionary { get; set; }

        public bool HasDictionaryAncestor { get; set; }

        public bool IsLoading { get; set; }

        public bool IsExpanded { get; set; }

        public bool NonTaxAccount { get; set; }

        public string JpkMarkerKR1 { get; set; }

        public string JpkMarkerKR1Description { get; set; }

        public string JpkMarkerKR2 { get; set; }

        public string JpkMarkerKR2Description { get; set; }

        public string JpkMarkerPD { get; set; }

        public string JpkMarkerPDDescription { get; set; }

        /// <summary>
        /// Znacznik1 z opisem
        /// </summary>
        public string Position1DescriptionExt => string.IsNullOrEmpty(this.JpkMarkerKR1) ? null : this.JpkMarkerKR1 + " - " + this.JpkMarkerKR1Description;

        /// <summary>
        /// Znacznik2 z opisem
        /// </summary>
        public string Position2DescriptionExt => string.IsNullOrEmpty(this.JpkMarkerKR2) ? null : this.JpkMarkerKR2 + " - " + this.JpkMarkerKR2Description;

        public string Note { get; set; }

        /// <summary>
        /// Etykieta notatki pokazywana w kolumnie
        /// </summary>
        public string NoteLabel => string.IsNullOrEmpty(this.Note) ? null : this.IsImportantNote ? "Notatka WAŻNA" : "Notatka";

        public bool IsImportantNote { get; set; }
    }
}
