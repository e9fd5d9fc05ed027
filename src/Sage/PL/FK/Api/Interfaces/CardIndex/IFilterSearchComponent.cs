using Sage.PL.FK.Api.BusinessLayer.Models;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Składnik szybkiego filtra kartoteki deklaracji, osadzany w ramce filtra
    /// </summary>
    public interface IFilterSearchComponent
    {
        /// <summary>
        /// Przeniesienie wyboru użytkownika do modelu filtra
        /// </summary>
        void AddViewModelMappingToFilterModel(ref DeclarationsFilterModel model);
    }
}
