using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium definicji (typów) dokumentów
    /// </summary>
    public interface IDocumentDefinitionRepository
    {
        /// <summary>
        /// Skróty typów dokumentów, do których użytkownik ma uprawnienia
        /// </summary>
        IEnumerable<string> ReadDocumentDefinitionsForUser(int userId);

        /// <summary>
        /// Aktywne definicje dokumentów roku obrachunkowego
        /// </summary>
        IList<DocumentDefinitionDTO> ReadActiveDocumentDefinitions(short yearId);
    }
}
