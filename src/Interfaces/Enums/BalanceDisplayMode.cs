namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Enums
{
    /// <summary>
    /// Sposób wyświetlania sald obrotów
    /// </summary>
    public enum BalanceDisplayMode
    {
        /// <summary>
        /// Saldo po obu stronach (Wn i Ma)
        /// </summary>
        TwoSided,

        /// <summary>
        /// Saldo po jednej stronie
        /// </summary>
        OneSided
    }
}
