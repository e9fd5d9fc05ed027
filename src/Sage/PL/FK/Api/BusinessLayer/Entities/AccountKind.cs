namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Rodzaj konta niepodatkowego: koszt albo przychód
    /// </summary>
    public enum AccountKind
    {
        AccountKindNone = 0,
        AccountKindCost = 1,
        AccountKindProfit = 2
    }
}
