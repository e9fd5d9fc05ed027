namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Sumy obrotów rozpoczęcia kont bilansowych i pozabilansowych
    /// </summary>
    public class OpeningTurnoversSummaryDTO
    {
        public decimal BalanceDebit { get; set; }

        public decimal BalanceCredit { get; set; }

        public decimal OffBalanceDebit { get; set; }

        public decimal OffBalanceCredit { get; set; }
    }
}
