using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.Models;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Słowniki FK
    /// </summary>
    public interface IFKDictionaryElementsService
    {
        /// <summary>
        /// Element słownika o identyfikatorze; null gdy go nie ma
        /// </summary>
        DictionaryElement GetElement(string dictionaryName, int id);

        /// <summary>
        /// Elementy słownika; pusto gdy słownika nie ma
        /// </summary>
        IEnumerable<DictionaryElement> GetElements(string dictionaryName);
    }
}
