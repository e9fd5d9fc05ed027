using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Dane deklaracji
    /// </summary>
    public interface IDeclarationDataRepository
    {
        /// <summary>
        /// Pola deklaracji
        /// </summary>
        IEnumerable<DeclarationDataFieldDTO> ReadDeclarationFields(long declarationId);
    }
}
