namespace Sage.PL.FK.Api.Interfaces.Args
{
    /// <summary>
    /// Konto, któremu nadawane są znaczniki JPK_KR_PD: to, od czego zależy, czy można je nadać
    /// </summary>
    public class AccountMarkersAvailabilityArgs
    {
        public string Account { get; set; }

        /// <summary>
        /// Konto leży pod kontem słownikowym (jest elementem słownika lub kartoteki)
        /// </summary>
        public bool HasDictionaryAncestor { get; set; }

        /// <summary>
        /// Konto nieujmowane w podatku
        /// </summary>
        public bool NonTaxAccount { get; set; }
    }
}
