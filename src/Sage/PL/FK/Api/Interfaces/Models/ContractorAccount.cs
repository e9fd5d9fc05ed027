using System;

namespace Sage.PL.FK.Api.Interfaces.Models
{
    /// <summary>
    /// Rachunek bankowy kontrahenta do wyboru w rozrachunkach
    /// </summary>
    public class ContractorAccount
    {
        public int ContractorId { get; set; }

        public int AccountId { get; set; }

        public string AccountNumber { get; set; }

        public bool? IsOnWhitelist { get; set; }

        public DateTime? VerificationDate { get; set; }
    }
}
