namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki obrotów rozpoczęcia (bilansu otwarcia) konta
    /// </summary>
    public class OpeningTurnoversCardIndexDTO
    {
        public int Id { get; set; }

        public string Account { get; set; }

        public string AccountName { get; set; }

        public decimal Debit { get; set; }

        public decimal Credit { get; set; }

        /// <summary>
        /// Konto syntetyczne: jego kwoty obejmują kwoty jego kont analitycznych
        /// </summary>
        public bool IsSyntheticAccount { get; set; }

        /// <summary>
        /// Konto pozabilansowe
        /// </summary>
        public bool IsOffBalance { get; set; }
    }
}
