using System;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki korespondencji kont: kwoty dokumentu na kontach zespołów 4, 5 i 6 i różnice między nimi
    /// </summary>
    public class AccountsCorrespondenceCardIndexDTO
    {
        public int Id { get; set; }

        public string DocumentType { get; set; }

        public string DocumentNumber { get; set; }

        public DateTime PeriodDate { get; set; }

        public decimal DebitAmount4 { get; set; }

        public decimal CreditAmount4 { get; set; }

        public decimal DebitAmount5 { get; set; }

        public decimal CreditAmount5 { get; set; }

        public decimal DebitAmount6 { get; set; }

        public decimal CreditAmount6 { get; set; }

        /// <summary>
        /// Wn zespołu 4 pomniejszone o Wn zespołów 5 i 6
        /// </summary>
        public decimal DebitDifference { get; set; }

        /// <summary>
        /// Ma zespołu 4 pomniejszone o Ma zespołów 5 i 6
        /// </summary>
        public decimal CreditDifference { get; set; }
    }
}
