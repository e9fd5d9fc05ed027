namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki obrotów na ostatnim poziomie analityki: bilans otwarcia, obroty okresu, obroty narastająco i salda
    /// </summary>
    public class AccountingTurnoversLastAnalyticalLevelCardIndexDTO
    {
        public int Id { get; set; }

        public short YearId { get; set; }

        public string Account { get; set; }

        public decimal BODebitAmount { get; set; }

        public decimal BOCreditAmount { get; set; }

        public decimal DebitAmount { get; set; }

        public decimal CreditAmount { get; set; }

        public decimal AccumulatedDebit { get; set; }

        public decimal AccumulatedCredit { get; set; }

        public decimal BalanceDebit { get; set; }

        public decimal BalanceCredit { get; set; }

        /// <summary>
        /// Liczba wierszy kartoteki (klucz sumy w zdarzeniu podsumowań)
        /// </summary>
        public int TotalRowsCount { get; set; }
    }
}
