namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// Rodzaj deklaracji: okres rozliczenia (zaliczki CIT) albo wzór, do którego trafiają wpisy kategorii EDP
    /// </summary>
    public enum DeclarationType
    {
        None = 0,
        Miesieczny = 1,
        Kwartalny = 2,
        Count_P9R,
        Count_P9S
    }
}
