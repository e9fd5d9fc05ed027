namespace Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels
{
    /// <summary>
    /// Wiersz drzewa obrotów kont
    /// </summary>
    public class AccountingTurnoversTreeRow
    {
    }
}
