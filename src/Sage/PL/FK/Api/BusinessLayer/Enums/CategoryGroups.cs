namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// Grupy kategorii EDP; wartości są identyfikatorami grup (ujemnymi)
    /// </summary>
    public enum CategoryGroups
    {
        /// <summary>
        /// Kategorie wpisów z rozrachunków bez dokumentu
        /// </summary>
        BOOR = -2
    }
}
