namespace Sage.PL.FK.Api.Interfaces.Enums
{
    /// <summary>
    /// Rodzaj wzoru deklaracji, do której trafiają wpisy kategorii EDP
    /// </summary>
    public enum DeclarationType
    {
        None,
        Count_P9R,
        Count_P9S
    }
}
