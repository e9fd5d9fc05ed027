/*
 * Opens the parameters window for accounting records on accounts. All the behaviour is inherited
 * from AccountsPlanChooserUIService. This class only passes the base a parameters key, a window
 * title and the filter manager of the accounting-records card index.
 */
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
        public AccountingRecordsViewUIService(IFkNavigator fkNavigator, IAccountingRecordsCardIndexFilterManager filterManager, IPopupUIService popupUIService, IContainerProvider container)
            : base(fkNavigator, "AccountingRecordParameters", "Parametry zapisów na kontach", filterManager, popupUIService, container)
        {
        }

        /// <summary>
        /// Hands the element to the inherited ShowParameters unchanged.
        /// </summary>
        public void ShowAccountingRecordsParameters(IUniqueElement uniqueElement) => this.ShowParameters(uniqueElement);
    }
}
