/*
 * A card index view model for accounting turnovers that takes its unique id from its Source and
 * listens for filters sent for that id. Subscribing adds a global listener, run on the publisher
 * thread, for UniqueFilterAppliedEvent on turnover tree rows. Only events with a matching UniqueId
 * are handled. A handled event keeps the filter string and hands it to the base filter handling.
 */
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Events;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Business.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.CardIndex;
using System;


namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class AccountingTurnoversCardIndexViewModel : CardIndexViewModel, IUniqueElement
    {
        private string currentFilter;
        /// <summary>
        /// Null when Source does not implement IUniqueElement.
        /// </summary>
        private IUniqueElement uniqueSource => Source as IUniqueElement;
        public string UniqueId
        {
            // Reads through the card index's Source, which must be set before UniqueId is read or written.
            get => uniqueSource.UniqueId;
            set => uniqueSource.UniqueId = value;
        }

        
        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();
            // The predicate compares each event's UniqueId with this instance's current id,
            // filtering out events meant for other card indexes.
            this.SignalManager.Subscribe<UniqueFilterAppliedEvent<Interfaces.ViewModels.AccountingTurnoversTreeRow>>(OnFilterApplied, arg => arg.UniqueId == UniqueId, EventPubSubScope.Global, ThreadOption.PublisherThread, false);
        }
        private void OnFilterApplied(UniqueFilterAppliedEvent<Interfaces.ViewModels.AccountingTurnoversTreeRow> obj)
        {
            this.currentFilter = obj.FilterString;
            base.OnFilterStringChanged(obj.FilterString);
        }

        #region Methods
        public BusinessLayer.Entities.AccountingTurnoversCardIndexDTO[] GetSelectedAccountingTurnovers()
        {
            return new BusinessLayer.Entities.AccountingTurnoversCardIndexDTO[0];
        }
        /// <summary>
        /// Returns the last applied filter, or null before any event.
        /// </summary>
        public string CurrentFilter => this.currentFilter;
        #endregion Methods
    }
}
