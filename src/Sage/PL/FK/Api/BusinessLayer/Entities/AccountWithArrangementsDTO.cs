namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Konto z przypisanymi znacznikami JPK
    /// </summary>
    public class AccountWithArrangementsDTO
    {
        public int AccountId { get; set; }

        public string Account { get; set; }

        public string JpkMarkerKR1 { get; set; }

        public string JpkMarkerKR2 { get; set; }

        public string JpkMarkerPD { get; set; }

        /// <summary>
        /// Konto ma już przypisane znaczniki
        /// </summary>
        public bool MarkersExist { get; set; }
    }
}
