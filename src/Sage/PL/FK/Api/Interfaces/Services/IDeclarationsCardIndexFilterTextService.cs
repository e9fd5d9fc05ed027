namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Teksty filtra kartoteki deklaracji
    /// </summary>
    public interface IDeclarationsCardIndexFilterTextService
    {
        /// <summary>
        /// Opis wybranego okresu: "---", "Wszystkie lata" albo rok
        /// </summary>
        string GetActualPeriodText();
    }
}
