/*
 * A card index view model for accounting records that takes its unique id from its Source and
 * applies filters sent for that id. Subscribing adds a global listener, run on the publisher
 * thread, for UniqueFilterAppliedEvent on accounting record DTOs. Only events whose UniqueId
 * matches this instance get through. A match stores the filter string and passes it to the base
 * filter handling. Other filter-string changes reach the base only while IsFilterChanging is
 * false.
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
    public class AccountingRecordsCardIndexViewModel : CardIndexViewModel, IUniqueElement
    {
        private string currentFilter;
        /// <summary>
        /// Source must implement IUniqueElement; otherwise this is null and reading or writing
        /// UniqueId throws.
        /// </summary>
        private IUniqueElement uniqueSource => Source as IUniqueElement;
        public string UniqueId
        {
            get => uniqueSource.UniqueId;
            set => uniqueSource.UniqueId = value;
        }

        
        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();
            // The predicate reads UniqueId each time it runs, so card indexes sharing this event
            // type react only to their own id.
            this.SignalManager.Subscribe<UniqueFilterAppliedEvent<BusinessLayer.Entities.AccountingRecordsCardIndexDTO>>(OnFilterApplied, arg => arg.UniqueId == UniqueId, EventPubSubScope.Global, ThreadOption.PublisherThread, false);
        }
        private void OnFilterApplied(UniqueFilterAppliedEvent<BusinessLayer.Entities.AccountingRecordsCardIndexDTO> obj)
        {
            this.currentFilter = obj.FilterString;
            // Calls the base directly so that the IsFilterChanging guard in the override cannot
            // drop an applied filter.
            base.OnFilterStringChanged(obj.FilterString);
        }

        public bool IsFilterChanging { get; set; }

        public override void OnFilterStringChanged(string filterString)
        {
            // While the flag is true, filter changes from the ordinary path are ignored.
            if (!IsFilterChanging)
                base.OnFilterStringChanged(filterString);
        }
        #region Methods
        public BusinessLayer.Entities.AccountingRecordsCardIndexDTO[] GetSelectedAccountingRecords()
        {
            return new BusinessLayer.Entities.AccountingRecordsCardIndexDTO[0];
        }
        /// <summary>
        /// Null until the first matching filter event arrives.
        /// </summary>
        public string CurrentFilter => this.currentFilter;
        #endregion Methods
    }
}
