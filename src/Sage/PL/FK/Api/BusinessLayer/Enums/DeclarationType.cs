namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// Okres rozliczenia deklaracji
    /// </summary>
    public enum DeclarationType
    {
        Miesieczny = 1,
        Kwartalny = 2
    }
}
