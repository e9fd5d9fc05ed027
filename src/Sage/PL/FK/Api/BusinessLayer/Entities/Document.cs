using System;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Dokument księgowy z dekretami
    /// </summary>
    public class Document
    {
        public int Id { get; set; }

        public short YearId { get; set; }

        /// <summary>
        /// Skrót typu (definicji) dokumentu
        /// </summary>
        public string DocumentType { get; set; }

        /// <summary>
        /// Numer dokumentu, np. "FZ 1/2025"
        /// </summary>
        public string DocumentNumber { get; set; }

        public DateTime DocumentDate { get; set; }

        /// <summary>
        /// Data okresu, w którym dokument jest zaksięgowany
        /// </summary>
        public DateTime PeriodDate { get; set; }

        /// <summary>
        /// Czy dokument jest w buforze
        /// </summary>
        public bool Buffer { get; set; }

        public List<DocumentPosting> Postings { get; set; } = new List<DocumentPosting>();
    }

    /// <summary>
    /// Dekret dokumentu: kwota po stronie Wn lub Ma konta
    /// </summary>
    public class DocumentPosting
    {
        public string Account { get; set; }

        public decimal DebitAmount { get; set; }

        public decimal CreditAmount { get; set; }

        /// <summary>
        /// Rozliczenie dekretu na koncie rozrachunkowym: <c>null</c> gdy konto nie prowadzi rozrachunków
        /// </summary>
        public bool? Settled { get; set; }
    }
}
