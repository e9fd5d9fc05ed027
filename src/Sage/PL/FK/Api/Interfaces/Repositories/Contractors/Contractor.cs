namespace Sage.PL.FK.Api.Interfaces.Repositories.Contractors
{
    /// <summary>
    /// Kontrahent FK
    /// </summary>
    public class Contractor
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Podatnik VAT UE
        /// </summary>
        public bool Vies { get; set; }

        /// <summary>
        /// NIP
        /// </summary>
        public string EvidenceNumber { get; set; }

        /// <summary>
        /// Numer VAT UE
        /// </summary>
        public string EvidenceNumberUE { get; set; }

        public string PESEL { get; set; }
    }
}
