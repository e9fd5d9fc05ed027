/*
 * Serves dictionary elements from the company data's map keyed by dictionary name. An unknown name
 * yields an empty sequence, so GetElement then returns null instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Słowniki FK z danych firmy
    /// </summary>
    public class FKDictionaryElementsService : IFKDictionaryElementsService
    {
        private readonly CompanyData companyData;

        public FKDictionaryElementsService(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public DictionaryElement GetElement(string dictionaryName, int id)
        {
            // If the list holds duplicate ids, the first one is returned.
            return this.GetElements(dictionaryName).FirstOrDefault(e => e.Id == id);
        }

        public IEnumerable<DictionaryElement> GetElements(string dictionaryName)
        {
            // The stored list is returned as is, so a caller holding it sees later changes to that
            // dictionary.
            return this.companyData.DictionaryElements.TryGetValue(dictionaryName, out List<DictionaryElement> elements) ? elements : Enumerable.Empty<DictionaryElement>();
        }
    }
}
