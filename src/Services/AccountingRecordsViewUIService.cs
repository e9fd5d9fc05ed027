using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okna parametrów zapisów na kontach
    /// </summary>
    public class AccountingRecordsViewUIService : AccountsPlanChooserUIService, IAccountingRecordsViewUIService
    {
        public AccountingRecordsViewUIService(IFkNavigator fkNavigator) : base(fkNavigator, "AccountingRecordParameters")
        {
        }
    }
}
