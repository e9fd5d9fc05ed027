using System;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki zapisów na kontach; kwoty w złotych, kwoty walutowe w walucie zapisu
    /// </summary>
    public class AccountingRecordsCardIndexDTO
    {
        public int Id { get; set; }

        public short YearId { get; set; }

        /// <summary>
        /// Źródło zapisu; "B" - bufor
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Większe od 0 dla kwot wyksięgowanych na konto "Wynik finansowy"
        /// </summary>
        public int IncludeFinancialResult { get; set; }

        public DateTime PeriodDate { get; set; }

        public DateTime OperationDate { get; set; }

        public DateTime DocumentDate { get; set; }

        public DateTime CreationDate { get; set; }

        public string Account { get; set; }

        /// <summary>
        /// Numery segmentów konta do sortowania (Sort0 - segment syntetyczny, 0 - brak segmentu)
        /// </summary>
        public int Sort0 { get; set; }

        public int Sort1 { get; set; }

        public int Sort2 { get; set; }

        public int Sort3 { get; set; }

        public int Sort4 { get; set; }

        public int Sort5 { get; set; }

        public int DocumentNumber { get; set; }

        public string DocumentNumberText { get; set; }

        public decimal DebitAmount { get; set; }

        public decimal CreditAmount { get; set; }

        public decimal CurrencyDebitAmount { get; set; }

        public decimal CurrencyCreditAmount { get; set; }

        /// <summary>
        /// Symbol waluty zapisu, "zł" dla złotych
        /// </summary>
        public string Currency { get; set; }

        /// <summary>
        /// Zapis w buforze (niezaksięgowany)
        /// </summary>
        public bool Buffer { get; set; }
    }
}
