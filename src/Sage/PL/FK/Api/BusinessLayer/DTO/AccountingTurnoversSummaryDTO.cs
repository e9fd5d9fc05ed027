namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// Kwoty obrotów: bilans otwarcia, obroty okresu, obroty narastająco i salda (sumy wierszy drzewa obrotów, wiersz obrotów miesięcznych)
    /// </summary>
    public class AccountingTurnoversSummaryDTO
    {
        public decimal DebitOpeningBalance { get; set; }

        public decimal CreditOpeningBalance { get; set; }

        public decimal DebitAmount { get; set; }

        public decimal CreditAmount { get; set; }

        public decimal DebitAmountYTD { get; set; }

        public decimal CreditAmountYTD { get; set; }

        public decimal DebitBalance { get; set; }

        public decimal CreditBalance { get; set; }
    }
}
