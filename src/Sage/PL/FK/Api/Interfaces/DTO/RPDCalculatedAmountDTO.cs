namespace Sage.PL.FK.Api.Interfaces.DTO
{
    /// <summary>
    /// Kwota wyliczona pozycji RPD z obrotów kont oznaczonych jej znacznikiem PD
    /// </summary>
    public class RPDCalculatedAmountDTO
    {
        public string Symbol { get; set; }

        public decimal CalculatedAmount { get; set; }
    }
}
