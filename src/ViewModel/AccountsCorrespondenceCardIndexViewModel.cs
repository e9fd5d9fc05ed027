/*
 * Extends the base card index view model with one settable property that holds accounts
 * correspondence parameters, and adds no other behaviour.
 */
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class AccountsCorrespondenceCardIndexViewModel : CardIndexViewModel
    {
        public AccountsCorrespondenceParameters AccountsCorrespondenceParameters { get; set; }
    }
}
