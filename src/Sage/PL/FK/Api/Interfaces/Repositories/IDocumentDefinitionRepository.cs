using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium definicji dokumentów
    /// </summary>
    public interface IDocumentDefinitionRepository
    {
        /// <summary>
        /// Aktywne definicje dokumentów roku obrachunkowego
        /// </summary>
        IList<DocumentDefinitionDTO> ReadActiveDocumentDefinitions(short yearId);
    }
}
