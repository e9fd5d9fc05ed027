namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// Rodzaj układu sprawozdania finansowego
    /// </summary>
    public enum AccountingArrangementType
    {
        /// <summary>
        /// Bilans: aktywa i pasywa
        /// </summary>
        balance,

        /// <summary>
        /// Rachunek zysków i strat
        /// </summary>
        profitAndLoss
    }
}
