using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Nawigacja FK przez okna wyboru hosta: listy "AccountsPlan" (plan kont) i "Contractors" (kontrahenci), oraz przez formularze kartotek hosta
    /// </summary>
    public class FkNavigator : IFkNavigator
    {
        private readonly IShellNavigator shellNavigator;
        private readonly IDateProvider dateProvider;
        private readonly ICardIndexFormsNavigator cardIndexFormsNavigator;
        private readonly IContractorsUIService contractorsUIService;

        public FkNavigator(IShellNavigator shellNavigator, IDateProvider dateProvider, ICardIndexFormsNavigator cardIndexFormsNavigator, IContractorsUIService contractorsUIService)
        {
            this.shellNavigator = shellNavigator;
            this.dateProvider = dateProvider;
            this.cardIndexFormsNavigator = cardIndexFormsNavigator;
            this.contractorsUIService = contractorsUIService;
        }

        public void ChooseAccountsFromPlan(object owner, Action<int, IList<string>> chosen, Action closed)
        {
            this.shellNavigator.Choose("AccountsPlan", owner, items => chosen(this.dateProvider.GetCurrentYearId(), items.Select(i => i.ToString()).ToList()), closed);
        }

        public void ChoseContractor(object owner, int contractorId, Action<int> chosen)
        {
            this.shellNavigator.Choose("Contractors", owner, items => chosen(Convert.ToInt32(items.First())), null);
        }

        /// <summary>
        /// Formularz dokumentu "Document" do podglądu; rok, rejestr i pozycja idą w argumentach otwarcia
        /// </summary>
        public void OpenDocument(int yearId, int registerId, int documentId, int position)
        {
            this.cardIndexFormsNavigator.OpenForm(new OpenEditFormArgs("Document", FormState.View, documentId, new object[] { yearId, registerId, position }));
        }

        public void OpenContractor(int contractorId, bool edit)
        {
            this.contractorsUIService.ShowContractorForm(contractorId, edit ? FormState.Edit : FormState.View);
        }

        public void CloseCompany()
        {
            this.shellNavigator.CloseCompany();
        }
    }
}
