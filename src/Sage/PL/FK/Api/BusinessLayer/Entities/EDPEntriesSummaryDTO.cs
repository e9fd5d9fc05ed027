namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Sumy wpisów EDP
    /// </summary>
    public class EDPEntriesSummaryDTO
    {
        /// <summary>
        /// Suma kwot wpisów
        /// </summary>
        public decimal NetValue { get; set; }

        /// <summary>
        /// Suma kwot wyliczonych automatycznie
        /// </summary>
        public decimal AutomaticValue { get; set; }

        /// <summary>
        /// Suma kwot wpisów bez kwoty wyliczonej automatycznie
        /// </summary>
        public decimal DocumentValue { get; set; }
    }
}
