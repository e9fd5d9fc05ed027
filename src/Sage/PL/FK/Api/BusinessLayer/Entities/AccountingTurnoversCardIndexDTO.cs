namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki obrotów kont
    /// </summary>
    public class AccountingTurnoversCardIndexDTO
    {
        /// <summary>
        /// Numer konta
        /// </summary>
        public string Account { get; set; }
    }
}
