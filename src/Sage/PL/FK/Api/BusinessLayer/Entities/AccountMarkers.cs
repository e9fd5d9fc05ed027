namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Dane konta roku obrachunkowego do znaczników JPK_KR_PD: typ, podtyp, słownik i znaczniki
    /// </summary>
    public class AccountMarkers
    {
        public short YearId { get; set; }

        public string Account { get; set; }

        /// <summary>
        /// BILANSOWE, WYNIKOWE albo POZABILANSOWE
        /// </summary>
        public string AccountType { get; set; }

        /// <summary>
        /// 0 - konto jednostronne (jeden znacznik KR), inne - konto dwustronne (Znacznik1 i Znacznik2)
        /// </summary>
        public int AccountSubtype { get; set; }

        /// <summary>
        /// 0 - konto zwykłe, 1 - konto słownikowe, 2 - konto słownikowe kontrahentów
        /// </summary>
        public int IsDictionary { get; set; }

        public string JpkMarkerKR1 { get; set; }

        public string JpkMarkerKR2 { get; set; }

        public string JpkMarkerPD { get; set; }
    }
}
