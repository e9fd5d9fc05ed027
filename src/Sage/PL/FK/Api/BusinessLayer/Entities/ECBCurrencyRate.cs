namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Kurs EBC waluty (jednostek waluty za 1 EUR) na kwartał procedury OSS
    /// </summary>
    public class ECBCurrencyRate
    {
        public int Year { get; set; }

        /// <summary>
        /// Kwartał 1-4
        /// </summary>
        public int Quarter { get; set; }

        public string Currency { get; set; }

        public double Rate { get; set; }
    }
}
