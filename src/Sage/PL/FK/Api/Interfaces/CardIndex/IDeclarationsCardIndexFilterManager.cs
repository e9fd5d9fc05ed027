/*
 * Holds the declarations card index's current period filter model, turns a model into a filter
 * string, builds the side-bar text and saves the last used period.
 */
using Sage.PL.FK.Api.BusinessLayer.Models;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Menadżer filtra okresu kartoteki deklaracji
    /// </summary>
    public interface IDeclarationsCardIndexFilterManager
    {
        DeclarationsFilterModel ActualFilterModel { get; set; }

        string CreateFilterString(DeclarationsFilterModel model);

        string CreateSideBarEntryString();

        void SaveLastUsedPeriodFilterModel();
    }
}
