namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Bilans otwarcia konta w roku obrachunkowym
    /// </summary>
    public class OpeningBalance
    {
        public short YearId { get; set; }

        public string Account { get; set; }

        public decimal DebitAmount { get; set; }

        public decimal CreditAmount { get; set; }
    }
}
