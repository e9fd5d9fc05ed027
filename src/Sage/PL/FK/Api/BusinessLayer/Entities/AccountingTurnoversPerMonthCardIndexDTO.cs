namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki obrotów konta w miesiącach
    /// </summary>
    public class AccountingTurnoversPerMonthCardIndexDTO
    {
    }
}
