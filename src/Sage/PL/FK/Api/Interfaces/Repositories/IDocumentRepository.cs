namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Dokumenty księgowe; okno wpisu EDP nie woła żadnej operacji
    /// </summary>
    public interface IDocumentRepository
    {
    }
}
