namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// Budowa układu sprawozdania
    /// </summary>
    public enum _BRWTypUkladu
    {
        /// <summary>
        /// Bilans: każda strona zaczyna się pozycją ogólną (np. "Aktywa razem"), pod którą leżą pozycje A, B, ...
        /// </summary>
        brwtuBilans_RZiS,

        /// <summary>
        /// Zestawienie: pozycje A, B, ... bez pozycji ogólnej (nagłówek strony nie jest pozycją)
        /// </summary>
        brwtuZestawienie
    }
}
