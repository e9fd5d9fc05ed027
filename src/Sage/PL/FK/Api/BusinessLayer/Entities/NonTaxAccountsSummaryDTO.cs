namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Podsumowanie kont niepodatkowych
    /// </summary>
    public class NonTaxAccountsSummaryDTO
    {
        public decimal DebitBalance { get; set; }

        public decimal CreditBalance { get; set; }

        /// <summary>
        /// Koszty niepodatkowe: saldo Wn - Ma kont kosztowych
        /// </summary>
        public decimal Costs { get; set; }

        /// <summary>
        /// Przychody niepodatkowe: saldo Ma - Wn kont przychodowych
        /// </summary>
        public decimal Profits { get; set; }
    }
}
