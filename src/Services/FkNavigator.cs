using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Nawigacja FK przez okna wyboru hosta: listy "AccountsPlan" (plan kont) i "Contractors" (kontrahenci)
    /// </summary>
    public class FkNavigator : IFkNavigator
    {
        private readonly IShellNavigator shellNavigator;
        private readonly IDateProvider dateProvider;

        public FkNavigator(IShellNavigator shellNavigator, IDateProvider dateProvider)
        {
            this.shellNavigator = shellNavigator;
            this.dateProvider = dateProvider;
        }

        public void ChooseAccountsFromPlan(object owner, Action<int, IList<string>> chosen, Action closed)
        {
            this.shellNavigator.Choose("AccountsPlan", owner, items => chosen(this.dateProvider.GetCurrentYearId(), items.Select(i => i.ToString()).ToList()), closed);
        }

        public void ChoseContractor(object owner, int contractorId, Action<int> chosen, Action closed = null)
        {
            this.shellNavigator.Choose("Contractors", owner, items => chosen(Convert.ToInt32(items.First())), closed);
        }
    }
}
