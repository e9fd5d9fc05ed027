using System.Collections.Generic;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Events
{
    /// <summary>
    /// Zapisano listę kont niepodatkowych: numery kont dodanych i usuniętych
    /// </summary>
    public class NonTaxAccountsChangedEvent
    {
        public NonTaxAccountsChangedEvent(IList<string> addedAccounts, IList<string> deletedAccounts)
        {
            this.AddedAccounts = addedAccounts;
            this.DeletedAccounts = deletedAccounts;
        }

        public IList<string> AddedAccounts { get; }

        public IList<string> DeletedAccounts { get; }
    }
}
