namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Waluta
    /// </summary>
    public class Currency
    {
        public int Id { get; set; }

        /// <summary>
        /// Symbol waluty, np. "EUR"
        /// </summary>
        public string Shortcut { get; set; }
    }
}
