using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Dokumenty księgowe
    /// </summary>
    public class DocumentRepository : IDocumentRepository
    {
    }
}
