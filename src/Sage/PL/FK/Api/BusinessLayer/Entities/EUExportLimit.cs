namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Limit sprzedaży wysyłkowej do kraju UE
    /// </summary>
    public class EUExportLimit
    {
        /// <summary>
        /// Symbol kraju, np. "DE"
        /// </summary>
        public string Symbol { get; set; }

        public string Nazwa { get; set; }

        public decimal Limit { get; set; }
    }
}
