namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// Strona układu sprawozdania (0: strona nie wskazana)
    /// </summary>
    public enum _BRWStrona
    {
        brwsAktywa = 1,
        brwsPasywa = 2,

        /// <summary>
        /// Pozycje rachunku zysków i strat
        /// </summary>
        brwsStraty = 3
    }
}
