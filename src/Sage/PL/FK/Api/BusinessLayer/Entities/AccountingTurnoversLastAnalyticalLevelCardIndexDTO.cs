namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki obrotów na ostatnim poziomie analityki
    /// </summary>
    public class AccountingTurnoversLastAnalyticalLevelCardIndexDTO
    {
    }
}
