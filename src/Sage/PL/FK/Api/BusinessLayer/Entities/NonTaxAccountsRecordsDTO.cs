using System;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Zapis na koncie niepodatkowym (wydruki i eksport z zapisami)
    /// </summary>
    public class NonTaxAccountsRecordsDTO
    {
        public string Account { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// Opis rodzaju konta, np. "Koszty niepodatkowe"
        /// </summary>
        public string Kind { get; set; }

        /// <summary>
        /// Konto syntetyczne i kolejne poziomy analityki (do sortowania)
        /// </summary>
        public int Synt { get; set; }

        public int Poz1 { get; set; }

        public int Poz2 { get; set; }

        public int Poz3 { get; set; }

        public int Poz4 { get; set; }

        public int Poz5 { get; set; }

        /// <summary>
        /// Okres "yyyy-MM"
        /// </summary>
        public string Period { get; set; }

        public int PeriodNumber { get; set; }

        public string PeriodRomanNumber { get; set; }

        public int DocumentId { get; set; }

        public DateTime DocumentDate { get; set; }

        public DateTime OperationDate { get; set; }

        public string EvidenceNumber { get; set; }

        public string DocumentName { get; set; }

        public string Description { get; set; }

        public decimal DebitBalance { get; set; }

        public decimal CreditBalance { get; set; }
    }
}
