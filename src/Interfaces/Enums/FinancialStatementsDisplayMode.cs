namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Enums
{
    /// <summary>
    /// Sposób wyświetlania kwot sprawozdania finansowego
    /// </summary>
    public enum FinancialStatementsDisplayMode
    {
        /// <summary>
        /// Dane narastająco od początku roku
        /// </summary>
        Grupowe,

        /// <summary>
        /// Dane w okresach: kwota okresu bez poprzednich okresów
        /// </summary>
        InPeriods
    }
}
