using System;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki dokumentów bez rozrachunków: nierozliczony dekret na koncie rozrachunkowym
    /// </summary>
    public class DocumentsWithoutSettlementCardIndexDTO
    {
        public int Id { get; set; }

        public string DocumentType { get; set; }

        public string DocumentNumber { get; set; }

        public DateTime DocumentDate { get; set; }

        public DateTime PeriodDate { get; set; }

        public string Account { get; set; }

        /// <summary>
        /// Człony konta jako liczby (Sort0 syntetyka, Sort1-Sort5 kolejne człony analityki) do sortowania wg konta
        /// </summary>
        public int Sort0 { get; set; }

        public int Sort1 { get; set; }

        public int Sort2 { get; set; }

        public int Sort3 { get; set; }

        public int Sort4 { get; set; }

        public int Sort5 { get; set; }

        public decimal DebitAmount { get; set; }

        public decimal CreditAmount { get; set; }

        public bool Buffer { get; set; }
    }
}
