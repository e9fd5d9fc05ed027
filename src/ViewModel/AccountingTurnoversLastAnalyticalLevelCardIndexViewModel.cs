/*
 * A card-index view model that joins the unique-id filter signalling. It uses its Source's
 * UniqueId as its own and handles only filter-applied events for its row type whose id matches. It
 * stores each such filter string and passes it to the base class. Direct filter-string changes can
 * be held back with IsFilterChanging.
 */
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using System;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class AccountingTurnoversLastAnalyticalLevelCardIndexViewModel : CardIndexViewModel, IUniqueElement
    {
        #region Fields
        string currentFilter;
        /// <summary>
        /// Reads Source on every access, so UniqueId always follows whatever Source currently is.
        /// </summary>
        IUniqueElement _uniqueSource => Source as IUniqueElement;
        #endregion Fields

        public string UniqueId
        {
            get => _uniqueSource.UniqueId;
            set => _uniqueSource.UniqueId = value;
        }
        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();
            SignalManager.Subscribe<UniqueFilterAppliedEvent<AccountingTurnoversLastAnalyticalLevelCardIndexDTO>>(OnFilterApplied, arg => arg.UniqueId == UniqueId);
        }
        private void OnFilterApplied(UniqueFilterAppliedEvent<AccountingTurnoversLastAnalyticalLevelCardIndexDTO> obj)
        {
            this.currentFilter = obj.FilterString;
            // Calls the base method directly, so an applied filter reaches the grid even while
            // IsFilterChanging is true.
            base.OnFilterStringChanged(obj.FilterString);
        }

        public bool IsFilterChanging { get; set; }
        public override void OnFilterStringChanged(string filterString)
        {
            if(!this.IsFilterChanging)
            base.OnFilterStringChanged(filterString);
        }
        public string CurrentFilter => currentFilter;
    }
}
