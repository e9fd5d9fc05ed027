/*
 * Fills a card index with the repository's rows for the year id that the date provider gives as
 * current, and passes them to the base view model through a queryable source.
 */
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    /// <summary>
    /// Kartoteka obrotów rozpoczęcia bieżącego roku obrachunkowego
    /// </summary>
    public class OpeningTurnoversCardIndexViewModel : CardIndexViewModel
    {
        public OpeningTurnoversCardIndexViewModel(OpeningTurnoversCardIndexRepository repository, IDateProvider dateProvider)
        {
            // The year is read once, during construction, so the rows stay tied to that year even
            // if the current year changes later.
            this.Source = new CardIndexQueryableSource { Rows = repository.Read(dateProvider.GetCurrentYearId()) };
        }
    }
}
