namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki deklaracji
    /// </summary>
    public class DeclarationsCardIndexDTO
    {
    }
}
