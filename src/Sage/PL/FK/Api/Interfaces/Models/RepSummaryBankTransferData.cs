/*
 * One plain row of a bank-transfer summary, with no logic. The transfer-summary helper's methods
 * take WhiteListAccountsVerificationData2 items plus a source account, bank name and transfer
 * date.
 */
using System;

namespace Sage.PL.FK.Api.Interfaces.Models
{
    /// <summary>
    /// Wiersz zestawienia przelewów
    /// </summary>
    public class RepSummaryBankTransferData
    {
        /// <summary>
        /// Numer przelewu, wspólny dla pozycji jednego kontrahenta
        /// </summary>
        public int NoBankTransfer { get; set; }

        public string ContractorNumber { get; set; }

        public string ContractorName { get; set; }

        public string BankAccount { get; set; }

        public string DocumentNumber { get; set; }

        public decimal Amount { get; set; }

        public decimal VATAmount { get; set; }

        public string SourceBankAccount { get; set; }

        public string BankName { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so a row whose date is never set holds
        /// default(DateTime).
        /// </summary>
        public DateTime BankTransferDate { get; set; }
    }
}
