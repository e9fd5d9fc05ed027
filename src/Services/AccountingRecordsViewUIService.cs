using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okna parametrów zapisów na kontach
    /// </summary>
    public class AccountingRecordsViewUIService : AccountsPlanChooserUIService, IAccountingRecordsViewUIService
    {
        private readonly IAccountingRecordsCardIndexFilterManager filterManager;
        private readonly IPopupUIService popupUIService;
        private readonly IContainerProvider container;

        public AccountingRecordsViewUIService(IFkNavigator fkNavigator, IAccountingRecordsCardIndexFilterManager filterManager, IPopupUIService popupUIService, IContainerProvider container)
            : base(fkNavigator, "AccountingRecordParameters")
        {
            this.filterManager = filterManager;
            this.popupUIService = popupUIService;
            this.container = container;
        }

        public void ShowAccountingRecordsParameters(IUniqueElement uniqueElement)
            => this.ShowParameters(uniqueElement, this.filterManager, this.popupUIService, this.container, "Parametry zapisów na kontach");
    }
}
