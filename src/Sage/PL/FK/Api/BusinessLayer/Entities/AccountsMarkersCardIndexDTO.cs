namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki znaczników kont (JPK)
    /// </summary>
    public class AccountsMarkersCardIndexDTO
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
        /// 0 - konto zwykłe, 1 - konto słownikowe, 2 - konto słownikowe kontrahentów
        /// </summary>
        public int IsDictionary { get; set; }

        public bool NonTaxAccount { get; set; }

        public string JpkMarkerKR1 { get; set; }

        public string JpkMarkerKR2 { get; set; }

        public string JpkMarkerPD { get; set; }

        public string Note { get; set; }

        public bool IsImportantNote { get; set; }
    }
}
