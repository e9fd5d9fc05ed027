/*
 * A per-month turnovers card-index view model that handles only filter-applied events whose
 * UniqueId equals its own. It keeps the filter string for CurrentFilter and applies it through the
 * base class.
 */
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using System;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class AccountingTurnoversPerMonthCardIndexViewModel : CardIndexViewModel, IUniqueElement
    {
        #region Fields     
        string currentFilter;
        #endregion Fields

        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();
            SignalManager.Subscribe<UniqueFilterAppliedEvent<AccountingTurnoversPerMonthCardIndexDTO>>(OnFilterApplied, arg => arg.UniqueId == UniqueId);
        }
        private void OnFilterApplied(UniqueFilterAppliedEvent<AccountingTurnoversPerMonthCardIndexDTO> obj)
        {
            this.currentFilter = obj.FilterString;
            base.OnFilterStringChanged(obj.FilterString);
        }
        public AccountingTurnoversPerMonthCardIndexDTO[] GetSelectedAccountingTurnovers()
        {
            return new AccountingTurnoversPerMonthCardIndexDTO[] { };
        }
        public string CurrentFilter => currentFilter;

        public string UniqueId
        {
            get
            {
                // Falls back to an empty string when Source is null or is not an IUniqueElement,
                // and the setter then drops the value. In that case only events carrying an empty
                // id pass the subscription filter.
                return (Source as IUniqueElement)?.UniqueId ?? string.Empty;
            }
            set
            {
                if (Source is IUniqueElement uniqueElement)
                {
                    uniqueElement.UniqueId = value;
                }
            }
        }
    }
}
