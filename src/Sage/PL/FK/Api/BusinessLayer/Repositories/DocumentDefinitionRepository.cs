/*
 * Reads document definitions from the company data: the distinct document shortcuts assigned to
 * one user, and the active definitions of one financial year.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Definicje dokumentów z danych firmy
    /// </summary>
    public class DocumentDefinitionRepository : IDocumentDefinitionRepository
    {
        private readonly CompanyData companyData;

        public DocumentDefinitionRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public IEnumerable<string> ReadDocumentDefinitionsForUser(int userId)
        {
            // A shortcut that appears in several definitions listing the user is returned once;
            // ToList materialises the result, so the caller gets a fixed list rather than a live
            // query.
            return this.companyData.DocumentDefinitions.Where(d => d.UserIds.Contains(userId)).Select(d => d.DocumentShortcut).Distinct().ToList();
        }

        public IList<DocumentDefinitionDTO> ReadActiveDocumentDefinitions(short yearId)
        {
            return this.companyData.DocumentDefinitions.Where(d => d.YearId == yearId && d.Active).ToList();
        }
    }
}
