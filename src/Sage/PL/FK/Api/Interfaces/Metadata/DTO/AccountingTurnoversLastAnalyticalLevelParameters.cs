namespace Sage.PL.FK.Api.Interfaces.Metadata.DTO
{
    /// <summary>
    /// Parametry okna obrotów na ostatnim poziomie analityki: te same pola co parametry obrotów kont
    /// </summary>
    public class AccountingTurnoversLastAnalyticalLevelParameters : AccountingTurnoverParameters
    {
    }
}
