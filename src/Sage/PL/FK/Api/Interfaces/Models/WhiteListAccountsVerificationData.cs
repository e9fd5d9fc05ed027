using System;

namespace Sage.PL.FK.Api.Interfaces.Models
{
    /// <summary>
    /// Rozrachunek kontrahenta do sprawdzenia rachunku bankowego na białej liście VAT
    /// </summary>
    public class WhiteListAccountsVerificationData
    {
        /// <summary>
        /// Numer dokumentu rozrachunku
        /// </summary>
        public string Number { get; set; }

        public int ContractorId { get; set; }

        public string AccountNumber { get; set; }

        /// <summary>
        /// Czy rozrachunek jest zaznaczony do sprawdzenia
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Wynik sprawdzenia; brak, gdy nie sprawdzono lub sprawdzenie zakończyło się błędem
        /// </summary>
        public bool? IsOnWhitelist { get; set; }

        public DateTime? VerificationDate { get; set; }
    }
}
